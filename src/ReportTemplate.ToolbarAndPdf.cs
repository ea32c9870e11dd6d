/*
 * Handles the report window's toolbar actions. It switches the sort order of the file list while
 * keeping the current selection, and it closes or deletes loaded measurement files together with
 * their database rows and companion files. It also generates a PDF report for the selected
 * measurement and steps the preview zoom. The handlers share the partial class's state:
 * _DictOfUcFileWavEntry maps file names to list entries, _DictOfWavFileContent maps the same names
 * to parsed content, and _Last_UC_FileWavEntry holds the selection. PDF generation picks an XML
 * template, fills placeholder values, updates the Pdf row, renders the file and may copy it to a
 * second folder.
 */
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Report;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UcWindow = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    /// <summary>
    /// Logique d'interaction pour ReportTemplate.xaml
    /// </summary>
    sealed partial class ReportTemplate : Window
    {
        #region Events

        /// <summary>
        /// Re-sorts only when the stored order is DESC, so a second click on ascending does
        /// nothing. The sort field read from the ini file is kept and only the direction changes.
        /// </summary>
        private void tbFilesSortingAsc_Click(object sender, RoutedEventArgs e)
        {
            if (ReadSortingOrderFromIni() == SORT_ORDER.DESC)
	        {
                // The selected file name is saved before sorting and used afterwards to select the
                // same entry again; with no selection nothing is reselected.
                string fileOfWavSaved = string.Empty;
                if (_Last_UC_FileWavEntry != null)
                {
                    fileOfWavSaved = _Last_UC_FileWavEntry.FileOfWav_FileName;
                }
                SortFileEntries(SORT_ORDER.ASC, ReadSortingFieldFromIni());

                if (!string.IsNullOrEmpty(fileOfWavSaved))
                {
                    // Entries with IsNew set are skipped, and the match is on the dictionary key
                    // compared with the saved FileOfWav_FileName; the first match is selected and
                    // the loop stops.
                    foreach (var item in _DictOfUcFileWavEntry)
                    {
                        if (!item.Value.IsNew)
                        {
                            if (item.Key.Equals(fileOfWavSaved))
                            {
                                item.Value.Select();
                                break;
                            }
                        }
                    }
                }
	        }
        }

        /// <summary>
        /// Mirror of the ascending handler: re-sorts only when the stored order is ASC, keeps the
        /// ini sort field and reselects the previously selected file by name afterwards.
        /// </summary>
        private void tbFilesSortingDesc_Click(object sender, RoutedEventArgs e)
        {
            if (ReadSortingOrderFromIni() == SORT_ORDER.ASC)
            {
                string fileOfWavSaved = string.Empty;
                if (_Last_UC_FileWavEntry != null)
                {
                    fileOfWavSaved = _Last_UC_FileWavEntry.FileOfWav_FileName;
                }
                SortFileEntries(SORT_ORDER.DESC, ReadSortingFieldFromIni());

                if (!string.IsNullOrEmpty(fileOfWavSaved))
                {
                    foreach (var item in _DictOfUcFileWavEntry)
                    {
                        if (!item.Value.IsNew)
                        {
                            if (item.Key.Equals(fileOfWavSaved))
                            {
                                item.Value.Select();
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <param name="fileWav">if null or empty and doItForAll is set, than all Controls will be closed</param>
        private void DoCloseOrDeleteFilesOfDevice(string fileWav, bool doClose, bool doDelete, bool doItForAll)
        {
            // A null or empty fileWav is accepted only together with doItForAll; without it the
            // call returns at once.
            if (string.IsNullOrEmpty(fileWav))
            {
                if (!doItForAll)
                {
                    return;
                }
            }

            string fileNameOfWavToDispose = string.Empty;
            // For a single file, the path must exist on disk and its file name must already be
            // loaded in _DictOfWavFileContent; if either check fails the method returns silently.
            if (!string.IsNullOrEmpty(fileWav))
            {
                if (!File.Exists(fileWav))
                {
                    return;
                }

                fileNameOfWavToDispose = Path.GetFileName(fileWav);
                if (!_DictOfWavFileContent.ContainsKey(fileNameOfWavToDispose))
                {
                    return;
                }
            }

            try
            {
                // The working list starts with the single file name, or stays empty when no file
                // was given.
                List<string> fileNamesToCloseOrDelete = new List<string>();
                if (!string.IsNullOrEmpty(fileNameOfWavToDispose))
                {
                    fileNamesToCloseOrDelete.Add(fileNameOfWavToDispose);
                }
                //Liste erstellen
                if (doDelete | doClose)
                {
                    // With doItForAll the list is replaced by every listed entry whose IsPdf is
                    // false. Entries that already have a generated report are neither closed nor
                    // deleted by a bulk action.
                    if (doItForAll)
                    {
                        fileNamesToCloseOrDelete.Clear();

                        foreach (KeyValuePair<string, FileWavEntry> item in _DictOfUcFileWavEntry)
                        {
                            if (!item.Value.IsPdf)
                            {
                                fileNamesToCloseOrDelete.Add(item.Key);
                            }
                        }
                    }
                }

                // Collects the ids whose Pdf row was actually deleted; the close loop below uses
                // this list as a filter.
                List<long> pdfIdsToDelete = new List<long>();
                if (doDelete)
                {
                    // All deletions run in one transaction. A successful commit sets transaction
                    // to null, so the rollback in finally runs only after an exception.
                    object transaction = null;
                    try
                    {
                        transaction = BaseTable.DbConnection.BeginTransaction();

                        long pdfId = -1;
                        foreach (var item in fileNamesToCloseOrDelete)
                        {
                            if (_DictOfUcFileWavEntry.ContainsKey(item))
                            {
                                // pdfId is taken from the content dictionary under the same key
                                // that was checked in the entry dictionary.
                                pdfId = _DictOfWavFileContent[item].PdfId;
                                using (Pdf pdf = new Pdf())
                                {
                                    // The Pdf row is removed only if its pdffile or printed column
                                    // is null. When at least one row goes, doClose becomes true so
                                    // the entry also leaves the list. When nothing is deleted, the
                                    // file is skipped and its child rows are left in place.
                                    if (pdf.Delete(transaction, string.Format("where id = {0} and (pdffile is null or printed is null)", pdfId)) > 0)
                                    {
                                        doClose = true;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                pdfIdsToDelete.Add(pdfId);
                                // Child rows are deleted values first, then device, then common.
                                // The values delete finds its rows through pdfdatadevice, so it
                                // has to run while those pdfdatadevice rows still exist.
                                using (PdfDataDeviceValues pdfDataDeviceValues = new PdfDataDeviceValues())
                                {
                                    pdfDataDeviceValues.Delete(transaction, string.Format("where pdfdatadeviceid in (select id from pdfdatadevice where pdfid = {0})", pdfId));
                                }
                                using (PdfDataDevice pdfDataDevice = new PdfDataDevice())
                                {
                                    pdfDataDevice.Delete(transaction, string.Format("where pdfid = {0}", pdfId));
                                }
                                using (PdfDataCommon pdfDataCommon = new PdfDataCommon())
                                {
                                    pdfDataCommon.Delete(transaction, string.Format("where pdfid = {0}", pdfId));
                                }
                            }
                        }

                        if (transaction != null)
                        {
                            BaseTable.DbConnection.CommitTransaction(transaction);
                        }
                        transaction = null;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        // The rollback below keeps every record, so no entry is closed and no
                        // file is deleted.
                        doClose = false;
                    }
                    finally
                    {
                        if (transaction != null)
                        {
                            BaseTable.DbConnection.RollbackTransaction(transaction);
                        }
                    }
                }

                if (doClose)
                {
                    // Each name is closed only if it still has a list entry.
                    foreach (var item in fileNamesToCloseOrDelete)
                    {
                        if (_DictOfUcFileWavEntry.ContainsKey(item))
                        {
                            // When any Pdf row was deleted, only entries whose PdfId is in that
                            // list are closed. For example, deleting A and B where only A's row
                            // qualifies closes A and leaves B. When the list is empty no filter
                            // applies.
                            if (pdfIdsToDelete != null && pdfIdsToDelete.Count > 0)
                            {
                                if (!pdfIdsToDelete.Contains(_DictOfWavFileContent[item].PdfId))
                                {
                                    continue;
                                }
                            }

                            // The control is removed from the panel only if it is there; the
                            // dictionaries are cleaned up below either way.
                            if (stackPanelScrollViewerFiles.Children.Contains(_DictOfUcFileWavEntry[item]))
                            {
                                stackPanelScrollViewerFiles.Children.Remove(_DictOfUcFileWavEntry[item]);

                                // lvFiles.Tag holds a count that drops by one per removed entry,
                                // only on delete, and never goes below zero: Tag 1 becomes 0, and
                                // Tag 0 stays 0.
                                if (lvFiles.Tag != null)
                                {
                                    if (doDelete)
                                    {
                                        lvFiles.Tag = Math.Max(0, Convert.ToInt32(lvFiles.Tag) - 1);
                                    }
                                }
                            }

                            // The selection is cleared when it refers to the same wav path as the
                            // entry being removed, so later code does not act on a removed
                            // control.
                            if (_Last_UC_FileWavEntry != null)
                            {
                                if (_Last_UC_FileWavEntry.FileOfWav.Equals(_DictOfUcFileWavEntry[item].FileOfWav))
                                {
                                    _Last_UC_FileWavEntry = null;
                                }
                            }

                            // The list entry is dropped first; the content entry is still needed
                            // below to find the files to delete.
                            _DictOfUcFileWavEntry.Remove(item);

                            if (_DictOfWavFileContent.ContainsKey(item))
                            {
                                // On delete, companion files go before the wav. An A200 wav has a
                                // SND file and a C200 wav an SVM file, each path derived from the
                                // wav name by WavAnalyzer. Files that do not exist are skipped.
                                if (doDelete)
                                {
                                    //A200 SND-File 
                                    if (_DictOfWavFileContent[item].TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                                    {
                                        string sndPath = WavAnalyzer.GetA200SndFromWavFileName(_DictOfWavFileContent[item].WavAnalyzer.FileOfWav);
                                        if (File.Exists(sndPath))
                                        {
                                            File.Delete(sndPath);
                                        }
                                    }

                                    // C200 SVM-File
                                    if (_DictOfWavFileContent[item].TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                                    {
                                        string svmPath = WavAnalyzer.GetC200SvmFromWavFileName(_DictOfWavFileContent[item].WavAnalyzer.FileOfWav);
                                        if (File.Exists(svmPath))
                                        {
                                            File.Delete(svmPath);
                                        }
                                    }

                                    // WAV-File
                                    if (File.Exists(_DictOfWavFileContent[item].FileOfWav))
                                    {
                                        File.Delete(_DictOfWavFileContent[item].FileOfWav);
                                    }
                                }

                                // The content entry is removed on close as well as on delete; on a
                                // plain close the files stay on disk.
                                _DictOfWavFileContent.Remove(item);
                            }
                        }
                    }
                    // The file count label is set from the number of children left in the panel.
                    Set_LabelFiles_Content(stackPanelScrollViewerFiles.Children.Count);

                    //Damit die Aufschrift "No files found ..." angezeigt werden kann	
                    if (stackPanelScrollViewerFiles.Children.Count < 1)
                    {
                        // The placeholder is added only once, even if this branch runs again while
                        // it is shown.
                        if (!stackPanelScrollViewerFiles.Children.Contains(ucNoFilesFoundEntry))
                        {
                            stackPanelScrollViewerFiles.Children.Add(ucNoFilesFoundEntry);
                        }
                    }

                    // Edit, play and close are disabled after any close or delete and are not
                    // enabled again here.
                    tbMeasurementEdit.IsEnabled = false;
                    tbMeasurementPlayWav.IsEnabled = false;
                    tbMeasurementCloseFile.IsEnabled = false;

                    // After a bulk action the displayed page is left as it is; only a single-file
                    // close can reset it.
                    if (!doItForAll)
                    {
                        // A closed selection was already dropped above, so null clears the page too.
                        if (_Last_UC_FileWavEntry == null || _Last_UC_FileWavEntry.FileOfWav_FileName.Equals(Path.GetFileName(fileWav)))
                        {
                            DisplayWavFileContent(_WavFileContentEmpty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the close loop or from file deletion are shown in a message box;
                // dictionary and disk changes made before the error stay in place.
                MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void tbGeneratePdf_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection, outside service mode the button is disabled and nothing is
            // generated. Service mode continues with _WavFileContentEmpty.
            if (_Last_UC_FileWavEntry == null)
            {
                if (!_IsServiceMode)
                {
                    tbGeneratePdf.IsEnabled = false;
                    return;
                }
            }

            // Starts from the empty content and switches to the selected file's content when that
            // name is loaded.
            UcWindow.ReportTemplate.WavFileContent wavFileContent = _WavFileContentEmpty;
            if (_Last_UC_FileWavEntry != null)
            {
                if (_DictOfWavFileContent != null)
                {
                    if (_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                    {
                        wavFileContent = _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName];

                        if (!_IsServiceMode)
                        {
                            // Outside service mode, content whose GPS is not set disables the
                            // button and stops.
                            if (wavFileContent.WavAnalyzer.IsGpsNotSet)
                            {
                                tbGeneratePdf.IsEnabled = false;
                                return;
                            }
                        }
                    }
                }
            }

            // The template for the wav type must be loaded: A200 has one, and C200 has one per
            // measurement system. A missing template shows a warning and stops. Other types, or a
            // C200 system other than METRIC or INCH, pass this check.
            if (wavFileContent.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
            {
                if (string.IsNullOrEmpty(this._TemplatePrintingSeCorrA200Xml))
                {
                    MessageBox.Show(this,
                        (string)Application.Current.FindResource("MessageBox_Text_Warning_PrintingTemplateNotFound"),
                        this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            else if (wavFileContent.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
            {
                if (_KindOfMeasSystem == UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.METRIC)
                {
                    if (string.IsNullOrEmpty(this._TemplatePrintingSeCorrC200MetricXml))
                    {
                        MessageBox.Show(this,
                            (string)Application.Current.FindResource("MessageBox_Text_Warning_PrintingTemplateNotFound"),
                            this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
                else if (_KindOfMeasSystem == UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH)
                {
                    if (string.IsNullOrEmpty(this._TemplatePrintingSeCorrC200InchXml))
                    {
                        MessageBox.Show(this,
                            (string)Application.Current.FindResource("MessageBox_Text_Warning_PrintingTemplateNotFound"),
                            this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }

            // Date and time placeholders are filled at click time; the time uses hyphens, so
            // 2:05:09 PM becomes 14-05-09.
            wavFileContent.DictOfVariableContent["___REPORT_CURRENT_DATE___"] = DateTime.Now.ToString("yyyy-MM-dd");
            wavFileContent.DictOfVariableContent["___REPORT_CURRENT_TIME___"] = DateTime.Now.ToString("HH-mm-ss");

            //Xml-Template laden
            EA20_Template.PdfXmlTemplate pdfXmlTemplate = null;
            // For C200 any system other than INCH loads the metric template. A type other than
            // A200 and C200 leaves pdfXmlTemplate null.
            if (wavFileContent.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
            {
                pdfXmlTemplate = new EA20_Template.PdfXmlTemplate(this._TemplatePrintingSeCorrA200Xml);
            }
            else if (wavFileContent.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
            {
                if (_KindOfMeasSystem == UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH)
                {
                    pdfXmlTemplate = new EA20_Template.PdfXmlTemplate(this._TemplatePrintingSeCorrC200InchXml);
                }
                else
                {
                    pdfXmlTemplate = new EA20_Template.PdfXmlTemplate(this._TemplatePrintingSeCorrC200MetricXml);
                }
            }

            // doPdf decides whether any report is made: always in service mode, and otherwise only
            // when the hidden map image has a Source or a Tag.
            bool doPdf = false;
            if (_IsServiceMode)
            {
                doPdf = true;
                // In service mode without a selection, the sender, signature and client
                // placeholders are blanked.
                if (_Last_UC_FileWavEntry == null)
                {
                    wavFileContent.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_2___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_3___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_4___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_5___"] = string.Empty;
                    wavFileContent.DictOfVariableContent["___REPORT_NOTICE___"] = string.Empty;
                }
            }
            else
            {
                if (imageMapCanvasPageHidden != null)
                {
                    if (imageMapCanvasPageHidden.Source != null || imageMapCanvasPageHidden.Tag != null)
                    {
                        doPdf = true;
                    }
                }
            }

            if (doPdf)
            {
                // A Tag on the hidden map image becomes the map placeholder through ToString.
                // Otherwise the image source is encoded as an interlaced PNG in a temp path with
                // .tmp replaced by .png, and that path becomes the map placeholder. Without a
                // source the placeholder is left unchanged.
                if (imageMapCanvasPageHidden.Tag != null)
                {
                    wavFileContent.DictOfVariableContent["___DEVICE_RECT_MAP___"] = imageMapCanvasPageHidden.Tag.ToString();
                }
                else
                {
                    FileStream filePng = new FileStream(Path.GetTempFileName().Replace(".tmp", ".png"), FileMode.Create);

                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Interlace = PngInterlaceOption.On;

                    BitmapSource BitmapSource = (BitmapSource)imageMapCanvasPageHidden.Source;
                    if (BitmapSource != null)
                    {
                        encoder.Frames.Add(BitmapFrame.Create(BitmapSource));
                        encoder.Save(filePng);
                        filePng.Close();

                        wavFileContent.DictOfVariableContent["___DEVICE_RECT_MAP___"] = filePng.Name;
                    }
                }

                //Grafische Abbildung ist zu sehen
                bool showGraphicalDeviceIllustration = false;
                bool showGasLeakDetected = false;
                try
                {
                    // The illustration flag is true only when the user ini value GRAPHICS/Filled
                    // equals "True", ignoring case; "False" is the default. Any exception in this
                    // block is swallowed, and each flag keeps the value it had when the exception
                    // was thrown.
                    showGraphicalDeviceIllustration = (string.Compare(true.ToString(), IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GRAPHICS, "Filled", false.ToString()), true) == 0);

                    if (wavFileContent.WavAnalyzer.Structure.WavStructure_C200_PCI0_Chunk != null)
                    {
                        // The gas leak mark is shown when bit 0x1 of the PCI0 chunk's Properties
                        // is set; without that chunk the flag stays false.
                        if ((wavFileContent.WavAnalyzer.Structure.WavStructure_C200_PCI0_Chunk.Properties & 0x1) == 0x1)
                        {
                            showGasLeakDetected = true;
                        }
                    }
                }
                catch (Exception)
                {}

                // An empty signature place is filled with _SignaturePlace. In service mode this
                // happens only with a selection, so the value blanked above for the no-selection
                // case stays blank.
                if (this._IsServiceMode)
                {
                    if (_Last_UC_FileWavEntry != null)
                    {
                        if (wavFileContent != null)
                        {
                            if (string.IsNullOrEmpty(wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"].ToString()))
                            {
                                wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] = this._SignaturePlace;
                            }
                        }
                    }
                }
                else
                {
                    if (wavFileContent != null)
                    {
                        if (string.IsNullOrEmpty(wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"].ToString()))
                        {
                            wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] = this._SignaturePlace;
                        }
                    }
                }

                // Metric units apply unless the system is INCH, or the system is METRIC but
                // JalnolinBus reports the serial number as an inch device. Any other system value
                // keeps metric.
                bool usePdfWithMetricUnits = true;
                if (_KindOfMeasSystem == UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH)
                {
                    usePdfWithMetricUnits = false;
                }
                else if (_KindOfMeasSystem == (UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.METRIC))
                {
                    if (JalnolinBus.DeviceUsesInchUnits(wavFileContent.SerialNr))
                    {
                        usePdfWithMetricUnits = false;
                    }
                }
                
                EA20_Template ea20Template = new EA20_Template(usePdfWithMetricUnits, showGraphicalDeviceIllustration, showGasLeakDetected, 
                    pdfXmlTemplate, wavFileContent.DictOfVariableContent, this._ShowGridLinesInPdf);
                // The template's pipe material questions are answered by the handler below.
                ea20Template.AskPipeMaterialEvent += new EA20_Template.AskPipeMaterialEventHandler(ea20Template_AskPipeMaterialEvent);

                string pdfDirectory = App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES;
                // The name is the generated file name without its extension, then an underscore
                // and a timestamp with five fraction digits. While that name exists in the data
                // folder, the loop waits one millisecond and builds it again, so the timestamp
                // moves on.
                string pdfFilePath = string.Format("{0}_{1}.pdf", System.IO.Path.GetFileNameWithoutExtension(wavFileContent.GenerateNewFileName(wavFileContent.SerialNr)), DateTime.Now.ToString("yyyyMMddHHmmssfffff"));
                while (File.Exists(Path.Combine(pdfDirectory, pdfFilePath)))
                {
                    System.Threading.Thread.Sleep(1);
                    pdfFilePath = string.Format("{0}_{1}.pdf", System.IO.Path.GetFileNameWithoutExtension(wavFileContent.GenerateNewFileName(wavFileContent.SerialNr)), DateTime.Now.ToString("yyyyMMddHHmmssfffff"));
                }
                // pdfFilePath is replaced by what GetFilePdf returns; an empty result turns doPdf
                // off below.
                pdfFilePath = ea20Template.GetFilePdf(pdfDirectory, pdfFilePath);

                string pathToStorePdf = string.Empty;
                // doPdf is reused from here on. The database update, the generation and the copy
                // below run only when the template returned a path; the copy also needs
                // App.PathToStorePdf to name an existing folder.
                doPdf = !string.IsNullOrEmpty(pdfFilePath);
                if (!string.IsNullOrEmpty(pdfFilePath) && !string.IsNullOrEmpty(App.PathToStorePdf))
                {
                    if (Directory.Exists(App.PathToStorePdf))
                    {
                        doPdf = true;

                        try
                        {
                            // The copy target is named after the wav file, so repeated reports for
                            // one measurement compete for the same name. If the target exists, the
                            // user can delete it to allow the copy. Declining stops generation and
                            // offers to open the existing file through the shell.
                            pathToStorePdf = Path.Combine(App.PathToStorePdf, System.IO.Path.GetFileNameWithoutExtension(wavFileContent.FileOfWav) + ".pdf");
                            if (File.Exists(pathToStorePdf))
                            {
                                if (MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_AskDeleteStoredPdfToOverride"), this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    File.Delete(pathToStorePdf);
                                }
                                else
                                {
                                    doPdf = false;
                                    if (MessageBox.Show(this, (string)Application.Current.FindResource("MessageBox_Text_AskOpenAlreadyExistingPdf"), this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                    {
                                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pathToStorePdf) { UseShellExecute = true })?.Dispose();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any error while checking or deleting the stored copy stops
                            // generation and is shown.
                            doPdf = false;
                            MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }

                //Wenn in der Datenbank der Pdf-Eintrag schon gespeichert wurde, löschen
                if (doPdf)
                {
                    // Runs only for content with a PdfId of 0 or more. The path of an earlier
                    // report is read from the Pdf row and that file is deleted, ignoring failures.
                    // The row then gets the new full path and the current time as printed, and
                    // common data is saved.
                    if (wavFileContent.PdfId > -1)
                    {
                        using (var pdf = new Pdf())
                        {
                            object rc = pdf.ExecuteScalar(string.Format("select {0} from {1} where {2} = {3}", new object[] {
                                Pdf.Columns[Pdf.COLUMNS.PDFFILE],
                                Pdf.TABLE_NAME,
                                Pdf.Columns[Pdf.COLUMNS.ID],
                                wavFileContent.PdfId}));
                            if (rc != null)
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(rc.ToString()))
                                    {
                                        File.Delete(rc.ToString());
                                    }
                                }
                                catch (Exception ex)
                                { string msg = ex.Message; }
                            }

                            pdf.Update(
                                new Dictionary<int, object>()
                                {
                                    { (int)Pdf.COLUMNS.PDFFILE, System.IO.Path.Combine(pdfDirectory, pdfFilePath) },
                                    { (int)Pdf.COLUMNS.PRINTED, DateTime.Now }
                                },
                                new Dictionary<int, string>() 
                                { 
                                    { (int)Pdf.COLUMNS.ID, wavFileContent.PdfId.ToString() } 
                                });

                            this.SavePdfDataCommon(wavFileContent);

                            // Marking the entry IsPdf also excludes it from bulk close and delete,
                            // and it blocks the single-file Pdf row delete because pdffile and
                            // printed are now set.
                            if (_DictOfUcFileWavEntry.ContainsKey(Path.GetFileName(_Last_UC_FileWavEntry.FileOfWav_FileName)))
                            {
                                _DictOfUcFileWavEntry[Path.GetFileName(_Last_UC_FileWavEntry.FileOfWav_FileName)].IsPdf = true;
                            }
                        }
                    }
                }

                //Pdf erzeugen
                if (doPdf)
                {
                    // With no logo placeholder, the user logo whose path is in imageLogo.Tag is
                    // used, otherwise the built-in resource logo. A placeholder naming an existing
                    // file uses that file, and any other placeholder value passes null. Bitmaps
                    // loaded from files are disposed after Generate returns.
                    if (wavFileContent.DictOfVariableContent["___REPORT_RECT_LOGO___"] == null)
                    {
                        if (imageLogo.Tag != null)
                        {
                            using (System.Drawing.Bitmap logo = new System.Drawing.Bitmap(imageLogo.Tag.ToString()))
                            {
                                ea20Template.Generate(wavFileContent.TypeOfWav, pdfFilePath, logo, true);
                            }
                        }
                        else
                        {
                            ea20Template.Generate(wavFileContent.TypeOfWav, pdfFilePath, Properties.Resources.Jalnolin_Logo_ohneClaim_rgb_300dpi_transparent_png, true);
                        }
                    }
                    else
                    {
                        if (File.Exists(wavFileContent.DictOfVariableContent["___REPORT_RECT_LOGO___"].ToString()))
                        {
                            using (System.Drawing.Bitmap logo = new System.Drawing.Bitmap(wavFileContent.DictOfVariableContent["___REPORT_RECT_LOGO___"].ToString()))
                            {
                                ea20Template.Generate(wavFileContent.TypeOfWav, pdfFilePath, logo, true);
                            }
                        }
                        else
                        {
                            ea20Template.Generate(wavFileContent.TypeOfWav, pdfFilePath, null, true);
                        }
                    }
                }

                //In alternativen Pfad kopieren
                if (doPdf)
                {
                    try
                    {
                        // The copy is made only when the generated file exists and the target is
                        // absent. If the user agreed earlier, the old target has already been
                        // deleted.
                        if (File.Exists(pdfFilePath))
                        {
                            if (!string.IsNullOrEmpty(pathToStorePdf))
                            {
                                if (!File.Exists(pathToStorePdf))
                                {
                                    File.Copy(pdfFilePath, pathToStorePdf);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Copy errors are shown but do not undo the generated report or the
                        // database update.
                        MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }


        private string ea20Template_AskPipeMaterialEvent(int sectionUsed, string value)
        {
            // sectionUsed and value are passed on unchanged, and the returned string goes back to
            // the template.
            return C200.GetPipeMaterial(sectionUsed, value);
        }

        private void tbZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Zoom in steps 50% to 100% to 150% to 200% to 300% on both axes, and reaching 300%
            // disables zoom in. Exact double comparison works because these handlers only ever
            // assign these literals; a scale outside the ladder is left unchanged.
            if (scaleTransform.ScaleX == 0.5) // 50%
            {
                scaleTransform.ScaleX = 1.0; // 100%
                scaleTransform.ScaleY = 1.0;  // 100%
            }
            else if (scaleTransform.ScaleX == 1.0) // 100%
            {
                scaleTransform.ScaleX = 1.5; // 1.5 => 150%
                scaleTransform.ScaleY = 1.5;  // 1.5 => 150%
            }
            else if (scaleTransform.ScaleX == 1.5) // 150%
            {
                scaleTransform.ScaleX = 2.0; // 200%
                scaleTransform.ScaleY = 2.0;  // 200%
            }
            else if (scaleTransform.ScaleX == 2.0) // 200%
            {
                scaleTransform.ScaleX = 3.0; // 300%
                scaleTransform.ScaleY = 3.0;  // 300%

                tbZoomIn.IsEnabled = false;
            }

            // Zoom out is enabled after every click, even when the scale did not change.
            tbZoomOut.IsEnabled = true;
        }

        private void tbZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Zoom out steps 300% to 200% to 150% to 100% to 50%, and reaching 50% disables zoom
            // out. Any other scale is left unchanged.
            if (scaleTransform.ScaleX == 3.0) // 300%
            {
                scaleTransform.ScaleX = 2.0; // 200%
                scaleTransform.ScaleY = 2.0;  // 200%
            }
            else if (scaleTransform.ScaleX == 2.0) // 200%
            {
                scaleTransform.ScaleX = 1.5; // 150%
                scaleTransform.ScaleY = 1.5;  // 150%
            }
            else if (scaleTransform.ScaleX == 1.5) // 150%
            {
                scaleTransform.ScaleX = 1.0; // 100%
                scaleTransform.ScaleY = 1.0;  // 100%
            }
            else if (scaleTransform.ScaleX == 1.0) // 100%
            {
                scaleTransform.ScaleX = 0.5; // 50%
                scaleTransform.ScaleY = 0.5;  // 50%

                tbZoomOut.IsEnabled = false;
            }

            // Zoom in is enabled after every click, which undoes the disabling done at 300%.
            tbZoomIn.IsEnabled = true;
        }

        #endregion
    }
}
