/*
 * Copies measurement files from connected devices into the report window's data folder, reopens
 * measurements already stored there, and uploads files to a server. It also holds the shared
 * message texts and enums. DeviceReadingState works through the selected list items one at a time.
 * Each new file is copied, and its serial number is written in when needed. The device originals
 * may then be deleted, and the copy is re-analysed and added to the list. FileJob and
 * ExistingFileState carry per-file data into callbacks run through the window's Dispatcher.Invoke.
 * UploadJob stops at the first failed upload and keeps that error for the caller. Progress goes to
 * the static Current progress dialogs, so the matching dialog must exist while these methods run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;

using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Library.WebApi;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;

using DatabaseHelper       = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper;
using ProgressResult       = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT;
using ExProgressDialog     = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ProgressDialogEx.ProgressDialog;
using SimpleProgressDialog = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ProgressDialog.ProgressDialog;


namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
	#region Partial Class ReportTemplate
	internal sealed partial class ReportTemplate: Window
	{

    private delegate void      EmptyDelegate();

		#region Methods (private)
			#region Sorting
        /// <summary>
        /// Reads the sort order and field from the ini file and re-sorts the entries.
        /// ProcessSelectedFiles invokes it once on the dispatcher after its loop, so the list is
        /// sorted once and not after every added file.
        /// </summary>
        private void SortFileEntriesFromIni()
        {
          SortFileEntries(this.ReadSortingOrderFromIni(), this.ReadSortingFieldFromIni(), false );
        }
      #endregion
    #endregion

    #region UploadJob
    /// <summary>
    /// Uploads each dictionary entry: the key is the local file path, and the value is passed as
    /// the last argument of HttpUploadFile. errorOfUpload is only ever assigned on failure, so the
    /// caller checks it after UploadFiles returns. Files sent before a failure stay uploaded.
    /// </summary>
    private sealed class UploadJob
    {
      public Dictionary<string, string> dictOfUploadFiles;
      public Exception                  errorOfUpload;

      internal void UploadFiles()
      {
        // Starts at 1 so the last file reports 100 percent. With 4 files the steps are 25, 50, 75
        // and 100. An empty dictionary skips the loop, so the division never runs.
        int count = 1;

        foreach ( KeyValuePair<string, string> pair in dictOfUploadFiles )
        {
          // Integer arithmetic that multiplies before dividing. With 3 files the steps are 33, 66
          // and 100 rather than all zero.
          int percent = count * 100 / dictOfUploadFiles.Count;

          // count++ sits inside the format arguments: the text shows the current number, and the
          // counter is then ready for the next file.
          ExProgressDialog.Current.ReportWithCancellationCheck(percent, 
                                                               string.Format("Measurement {0}/{1}{2}{3}", 
                                                                             count++, dictOfUploadFiles.Count, Environment.NewLine, 
                                                                             Path.GetFileName(pair.Key)));

          // The upload URL is read from the ini file on every pass, with a built-in default. The
          // result is read as a two-element array: slot 0 holds the server's reply text and slot 1
          // holds an exception or null.
          object[] result = Upload.HttpUploadFile ( IniFile.ReadFromIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.UPDATE, "UploadUrl", "https://www.upload-server.example/WaterCom/upload/upload.php"),
                                                    pair.Key,
                                                    "image",
                                                    pair.Value );

          // The checks run in order. The first one that fails records an error and returns, so the
          // remaining files are not sent.
          if(result == null || result.Length != 2)
          {
            errorOfUpload = new Exception("Invalid result of upload!");
            return;
          }

          if(result[1] != null)
          {
            errorOfUpload = (Exception) result[1];
            return;
          }

          if(result[0] == null || string.IsNullOrEmpty(result[0].ToString()))
          {
            errorOfUpload = new Exception("Result of upload is empty!");
            return;
          }

          // Only a reply that begins with SUCCESS counts as a completed upload.
          if(!result[0].ToString().StartsWith("SUCCESS"))
          {
            errorOfUpload = new Exception("Result of upload doesn't report SUCCESS!");
            return;
          }
        }
      }
    }
    #endregion

    #region DeviceReadingState
    /// <summary>
    /// The caller fills these fields before use. AskToOpenExistingFiles must run before
    /// ProcessSelectedFiles, because only the former sets openExistingFiles. In
    /// dictOfSelectedLvFileItems, a true value marks a file already stored in the data folder.
    /// </summary>
    private sealed class DeviceReadingState
    {
      public ConnectedDevicesDlg                                   dlgConnectedDevicesDlg;
      public List<AskToOpenAlreadyStoredMeasDlg.ListEntry>         listOfFilesAlreadyExistingForDlg;
      public bool                                                  openExistingFiles;
      public Dictionary<ConnectedDevicesDlg.LvFileItem, bool>      dictOfSelectedLvFileItems;
      public bool                                                  deleteNotOpenExistingFiles;
      public ReportTemplate                                        reportTemplate;

      /// <summary>
      /// Shows a modal dialog owned by the report window that lists the already stored files.
      /// openExistingFiles is set only when the dialog returns true and is never reset to false
      /// here.
      /// </summary>
      internal void AskToOpenExistingFiles()
      {
        using ( AskToOpenAlreadyStoredMeasDlg dialog = new AskToOpenAlreadyStoredMeasDlg(reportTemplate.Title, listOfFilesAlreadyExistingForDlg) )
        {
          dialog.tbMessage.Text = string.Format((string) Application.Current.FindResource("AskToOpenAlreadyStoredMeasDlg_DeviceReading_OpenFilesAlreadyExisting"), 
                                                Environment.NewLine);
          dialog.Owner = reportTemplate;

          if(dialog.ShowDialog().Value)
          {
            openExistingFiles = true;
          }
        }
      }

      /// <summary>
      /// For each selected item, an already stored file is either reshown from its database row or
      /// just removed from the device. A new file is copied to the data folder, its serial number
      /// may be rewritten, and the original may be deleted. The entry is then re-analysed, added to
      /// the UI and, when wav content is present for its new name, turned into a PDF. The sort runs
      /// once at the end.
      /// </summary>
      internal void ProcessSelectedFiles()
      {
        foreach ( KeyValuePair<ConnectedDevicesDlg.LvFileItem, bool> selected in dictOfSelectedLvFileItems )
        {
          FileJob fileJob = new FileJob();
          fileJob.context = this;
          fileJob.pair    = selected;

          ConnectedDevicesDlg.LvFileItem item = fileJob.pair.Key;

          SimpleProgressDialog.Current.Report(Path.GetFileName(item.WavAnalyzer.FileOfWav));

          // The generated name serves three purposes: it is the target file name, the key into
          // _DictOfUcFileWavEntry and _DictOfWavFileContent, and the value matched against the wav
          // file column in the database.
          fileJob.fileName = item.WavAnalyzer.GenerateNewFileName(dlgConnectedDevicesDlg.FirstSerialNr);
          fileJob.target   = Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, fileJob.fileName);

          if(fileJob.pair.Value)
          {
            // File is already stored
            if(openExistingFiles)
            {
              // A pdfId of -1 means no database row was found; the check below depends on this.
              ExistingFileState existingFileState = new ExistingFileState();
              existingFileState.fileJob    = fileJob;
              existingFileState.isFinished = false;
              existingFileState.pdfId      = -1L;

              using ( Pdf pdf = new Pdf() )
              {
                // Joins the Pdf table with PdfDataCommon on the pdf id, filtering on the new file
                // name passed through DatabaseHelper.GetStringValue. Only the first returned row
                // is read.
                string sql = string.Format("select p.{0}, p.{1} from {2} p, {3} pdc where p.{4} = pdc.{5} and pdc.{6} = {7}",
                                           Pdf.Columns[Pdf.COLUMNS.ID],
                                           Pdf.Columns[Pdf.COLUMNS.PDFFILE],
                                           Pdf.TABLE_NAME,
                                           PdfDataCommon.TABLE_NAME,
                                           Pdf.Columns[Pdf.COLUMNS.ID],
                                           PdfDataCommon.Columns[PdfDataCommon.COLUMNS.PDFID],
                                           PdfDataCommon.Columns[PdfDataCommon.COLUMNS.WAVFILE],
                                           DatabaseHelper.GetStringValue(existingFileState.fileJob.fileName));

                using ( IDataReader reader = pdf.GetIDataReader(sql) )
                {
                  if(reader.Read())
                  {
                    existingFileState.pdfId      = reader.GetInt64(0);
                    existingFileState.isFinished = false;

                    // The measurement counts as finished only when the PDF file column is neither
                    // null nor empty.
                    if(!reader.IsDBNull(1) && !string.IsNullOrEmpty(reader.GetString(1)))
                    {
                      existingFileState.isFinished = true;
                    }
                  }
                }
              }

              // The entry is added only when a row was found and no entry with that name is on
              // screen yet, which keeps duplicates out of the list.
              if(existingFileState.pdfId > -1L && !reportTemplate._DictOfUcFileWavEntry.ContainsKey(existingFileState.fileJob.fileName))
              {
                existingFileState.fileOfWav = Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, existingFileState.fileJob.fileName);
                reportTemplate.Dispatcher.Invoke(new Action(existingFileState.AddExistingFileToUi));
              }
            }

            // Device copies of stored files are removed only when both flags are set. Errors are
            // swallowed, so the .wav may be gone while its companion file remains.
            if(dlgConnectedDevicesDlg.DeleteFilesOnOk && deleteNotOpenExistingFiles)
            {
              try
              {
                File.Delete(item.WavAnalyzer.FileOfWav);

                if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200 && 
                   File.Exists(WavAnalyzer.GetA200SndFromWavFileName(item.WavAnalyzer.FileOfWav)))
                {
                  File.Delete(WavAnalyzer.GetA200SndFromWavFileName(item.WavAnalyzer.FileOfWav));
                }

                if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                {
                  string svmFile = WavAnalyzer.GetC200SvmFromWavFileName(item.WavAnalyzer.FileOfWav);

                  if(File.Exists(svmFile))
                  {
                    File.Delete(svmFile);
                  }
                }
              }
              catch(Exception)
              {
              }
            }
          }
          else
          {
            // A serial number below 1 means the device file carries none. It is then either
            // written in or derived from the file name on the A200 .snd path.
            if(item.WavAnalyzer.SerialNo < 1)
            {
              if(dlgConnectedDevicesDlg.ChangeSerialNoOnOk)
              {
                // Write the serial number into the copied files
                try
                {
                  string     sndContent = string.Empty;
                  List<byte> wavBytes   = new List<byte>();
                  // changed starts true, so for a type that is neither A200 nor C200 the status
                  // may still move off SERIALNO_NOT_SET. The C200 result is combined with &=.
                  bool       changed    = true;

                  if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                  {
                    sndContent = File.ReadAllText(WavAnalyzer.GetA200SndFromWavFileName(item.WavAnalyzer.FileOfWav));
                    changed    = item.WavAnalyzer.ChangeSerialNr_A200(dlgConnectedDevicesDlg.FirstSerialNr, ref sndContent);
                  }

                  // The .wav bytes are read for every type, but only the C200 branch edits them
                  // before they are written to the target.
                  wavBytes.AddRange(File.ReadAllBytes(item.WavAnalyzer.FileOfWav));

                  if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                  {
                    changed &= item.WavAnalyzer.ChangeSerialNr_C200(ref wavBytes, dlgConnectedDevicesDlg.FirstSerialNr);
                  }

                  // Only a SERIALNO_NOT_SET status is upgraded, to GPS_NOT_SET when no GPS
                  // position is set and to OK otherwise. Other statuses are left alone.
                  if(changed && item.ProgressResult.Equals(ProgressResult.SERIALNO_NOT_SET))
                  {
                    if(item.WavAnalyzer.IsGpsNotSet)
                    {
                      item.ProgressResult = ProgressResult.GPS_NOT_SET;
                    }
                    else
                    {
                      item.ProgressResult = ProgressResult.OK;
                    }
                  }

                  if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                  {
                    // The edited .snd text is written beside the target before the .wav bytes.
                    // File.WriteAllText and File.WriteAllBytes replace an existing target file.
                    File.WriteAllText(WavAnalyzer.GetA200SndFromWavFileName(fileJob.target), sndContent);
                  }

                  File.WriteAllBytes(fileJob.target, wavBytes.ToArray());
                }
                catch(Exception)
                {
                  // Not stored in full: the originals stay and no entry is shown.
                  continue;
                }
              }
              else
              {
                // The file is copied unchanged. For A200, when the analyser has no serial number,
                // it is written into the copied .snd from the file name, and the status is
                // upgraded the same way as above.
                try
                {
                  if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                  {
                    string sndFile = WavAnalyzer.GetA200SndFromWavFileName(item.WavAnalyzer.FileOfWav);

                    if(!string.IsNullOrEmpty(sndFile) && File.Exists(sndFile))
                    {
                      string targetSndFile = WavAnalyzer.GetA200SndFromWavFileName(fileJob.target);

                      File.Copy(sndFile, targetSndFile);

                      if(string.IsNullOrEmpty(item.WavAnalyzer.SerialNr) && 
                         item.WavAnalyzer.ChangeSerialNr_A200_InSndFile_FromFileName(targetSndFile) && 
                         item.ProgressResult.Equals(ProgressResult.SERIALNO_NOT_SET))
                      {
                        if(item.WavAnalyzer.IsGpsNotSet)
                        {
                          item.ProgressResult = ProgressResult.GPS_NOT_SET;
                        }
                        else
                        {
                          item.ProgressResult = ProgressResult.OK;
                        }
                      }
                    }
                  }

                  // File.Copy without an overwrite flag throws when the target exists, which skips
                  // the entry through the catch below.
                  File.Copy(item.WavAnalyzer.FileOfWav, fileJob.target);
                }
                catch(Exception)
                {
                  // Not stored in full: the originals stay and no entry is shown.
                  continue;
                }
              }

              // The .svm goes along, as for a file with a serial number below.
              if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200 && File.Exists(WavAnalyzer.GetC200SvmFromWavFileName(item.WavAnalyzer.FileOfWav)))
              {
                // Runs for both serial-number-missing branches, after the .wav has been written.
                try
                {
                  File.Copy(WavAnalyzer.GetC200SvmFromWavFileName(item.WavAnalyzer.FileOfWav), WavAnalyzer.GetC200SvmFromWavFileName(fileJob.target));
                }
                catch(Exception)
                {
                  // Not stored in full: the originals stay and no entry is shown.
                  continue;
                }
              }
            }
            else
            {
              // Files that already have a serial number are copied as they are, together with
              // their .snd or .svm companion when one exists.
              try
              {
                File.Copy(item.WavAnalyzer.FileOfWav, fileJob.target);

                if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                {
                  string sndFile = WavAnalyzer.GetA200SndFromWavFileName(item.WavAnalyzer.FileOfWav);

                  if(!string.IsNullOrEmpty(sndFile) && File.Exists(sndFile))
                  {
                    File.Copy(sndFile, WavAnalyzer.GetA200SndFromWavFileName(fileJob.target));
                  }
                }

                if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                {
                  string svmFile = WavAnalyzer.GetC200SvmFromWavFileName(item.WavAnalyzer.FileOfWav);

                  if(!string.IsNullOrEmpty(svmFile) && File.Exists(svmFile))
                  {
                    File.Copy(svmFile, WavAnalyzer.GetC200SvmFromWavFileName(fileJob.target));
                  }
                }
              }
              catch(Exception)
              {
                // Not stored in full: the originals stay and no entry is shown.
                continue;
              }
            }

            // Reached only after a full copy, since every failed copy leaves the loop through
            // continue. Deletion errors are ignored.
            if(dlgConnectedDevicesDlg.DeleteFilesOnOk)
            {
              try
              {
                File.Delete(item.WavAnalyzer.FileOfWav);

                if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                {
                  string sndFile = WavAnalyzer.GetA200SndFromWavFileName(item.WavAnalyzer.FileOfWav);

                  if(!string.IsNullOrEmpty(sndFile) && File.Exists(sndFile))
                  {
                    File.Delete(sndFile);
                  }
                }

                if(item.WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                {
                  string svmFile = WavAnalyzer.GetC200SvmFromWavFileName(item.WavAnalyzer.FileOfWav);

                  if(!string.IsNullOrEmpty(svmFile) && File.Exists(svmFile))
                  {
                    File.Delete(svmFile);
                  }
                }
              }
              catch(Exception)
              {
              }
            }

            // Points the item at the stored copy and analyses it again, so the UI and PDF use the
            // target file rather than the device file.
            item.File        = fileJob.fileName;
            item.WavAnalyzer = new WavAnalyzer(App.IniFileValues.MapProvider ?? IniFile.MAP_PROVIDER.GOOGLE, fileJob.target);
            item.WavAnalyzer.Analyze();

            // Dispatcher.Invoke waits for the UI thread, so the entry exists before the PDF check
            // below.
            reportTemplate.Dispatcher.Invoke(new Action(fileJob.AddFileEntryToUi));

            // A PDF is built only when wav content was read for this new file name; this also
            // guarantees the lookup in CreatePdfForFile finds its key.
            if(reportTemplate._DictOfWavFileContent != null && reportTemplate._DictOfWavFileContent.ContainsKey(fileJob.fileName))
            {
              reportTemplate.Dispatcher.Invoke(new Action(fileJob.CreatePdfForFile));
            }
          }
        }

        reportTemplate.Dispatcher.Invoke(new Action(reportTemplate.SortFileEntriesFromIni));
      }
    }
    #endregion

    #region FileJob
    /// <summary>
    /// Carries one file's data into the UI callbacks. context gives access to the report window and
    /// to the device dialog's first serial number.
    /// </summary>
    private sealed class FileJob
    {
      public KeyValuePair<ConnectedDevicesDlg.LvFileItem, bool> pair;
      public string                                             target;
      public string                                             fileName;
      public DeviceReadingState                                 context;

      /// <summary>
      /// Clears the hover state and highlight of the last selected entry before the new entry is
      /// added.
      /// </summary>
      internal void AddFileEntryToUi()
      {
        ReportTemplate reportTemplate = context.reportTemplate;

        if(reportTemplate._Last_UC_FileWavEntry != null)
        {
          reportTemplate.ucFileWavEntry_UC_MouseLeave(reportTemplate._Last_UC_FileWavEntry);
          reportTemplate._Last_UC_FileWavEntry.SetBackground(ReportTemplate.FILE_NOT_SELECTED_BACKGROUND);
          reportTemplate._Last_UC_FileWavEntry = null;
        }

        reportTemplate.GenerateNewFileUI(target, pair.Key.ProgressResult, pair.Key.PdfId, true, false, 0);

        ((IList) reportTemplate.lvFiles.ItemsSource).Add(new ConnectedDevicesDlg.LvFileItem(pair.Key.Path, pair.Key.File));

        // Entries are keyed by bare file name. Path.GetFileName(target) equals fileName because
        // target is the data folder combined with fileName.
        if(reportTemplate._Last_UC_FileWavEntry == null && reportTemplate._DictOfUcFileWavEntry.ContainsKey(Path.GetFileName(target)))
        {
          reportTemplate._Last_UC_FileWavEntry = reportTemplate._DictOfUcFileWavEntry[Path.GetFileName(target)];
        }
      }

      /// <summary>
      /// Assumes _DictOfWavFileContent holds fileName. ProcessSelectedFiles checks this before
      /// invoking.
      /// </summary>
      internal void CreatePdfForFile()
      {
        context.reportTemplate.CreatePdf(context.reportTemplate._DictOfWavFileContent[fileName], pair.Key, context.dlgConnectedDevicesDlg.FirstSerialNr);
      }
    }
    #endregion

    #region ExistingFileState
    /// <summary>
    /// Result of the database lookup for a stored file. pdfId stays -1 when no row matched, and
    /// isFinished reflects whether a PDF file is recorded.
    /// </summary>
    private sealed class ExistingFileState
    {
      public long    pdfId;
      public bool    isFinished;
      public string  fileOfWav;
      public FileJob fileJob;

      /// <summary>
      /// Adds the stored file to the UI and list, then marks the entry's IsPdf from isFinished.
      /// fileOfWav is cut to the bare file name first, because entries are keyed by name.
      /// </summary>
      internal void AddExistingFileToUi()
      {
        ReportTemplate reportTemplate = fileJob.context.reportTemplate;

        reportTemplate.GenerateNewFileUI(fileOfWav, "", pdfId, false, true, 0);

        ((IList) reportTemplate.lvFiles.ItemsSource).Add(new ConnectedDevicesDlg.LvFileItem(Path.GetDirectoryName(fileOfWav), Path.GetFileName(fileOfWav)));

        fileOfWav = Path.GetFileName(fileOfWav);

        if(reportTemplate._DictOfUcFileWavEntry.ContainsKey(fileOfWav))
        {
          reportTemplate._DictOfUcFileWavEntry[fileOfWav].IsPdf = isFinished;
        }
      }
    }
    #endregion

        /// <summary>
        /// The message text is read from the application resources when the class is first used.
        /// FindResource throws if the key is missing, so the resource must exist by then.
        /// </summary>
        internal sealed class SEARCHING_FILES_RESULT
    {
      internal static readonly string NO_FILES_FOUND 
        = (string) Application.Current.FindResource ( "SEARCHING_FILES_RESULT_NO_FILES_FOUND" );
    }
    internal sealed class SEARCHING_DEVICES_RESULT
    {
      internal static readonly string NO_DEVICES_FOUND 
        = (string) Application.Current.FindResource ( "SEARCHING_DEVICES_RESULT_NO_DEVICES_FOUND" );
    }
    internal sealed class SEARCHING_DRIVES_RESULT
    {
      internal static readonly string NO_DRIVES_FOUND
        = (string) Application.Current.FindResource ( "SEARCHING_DRIVES_RESULT_NO_DRIVES_FOUND" );
    }

    internal enum SORT_FIELD
    {
      DATETIME = 0,
      FILENAME = 1
    }

    internal enum SORT_ORDER
    {
      ASC  = 0,
      DESC = 1
    }

    internal enum  TOOLBAR_SIZE
    {
      SMALL = 38,
      LARGE = 54
    }
    private enum GENERATE_MAP_STATE
    {
      SHOW_DIALOG,
      DO_NOT_SHOW_DIALOG,
      NO_DIALOG
    }
  }
	#endregion
}
