/*
 * Builds and drives the list of recording entries in the report window's file panel.
 * GenerateNewFileUI checks a .wav path and loads its content into _DictOfWavFileContent, keyed by
 * file name. It derives a progress result, fills the customer and signature fields, then creates a
 * FileWavEntry in _DictOfUcFileWavEntry, wires its events to the handlers below and places it in
 * stackPanelScrollViewerFiles. The handlers share _Last_UC_FileWavEntry as the selected entry:
 * hovering it highlights the report fields on canvasPage and leaving it restores them, while
 * hovering another entry shows a tooltip built from its content.
 */
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Report;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WindowReportEdit = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportEdit;
using WavFileContent = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.WavFileContent;
using KIND_OF_MEAS_SYSTEM = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM;
using A200 = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization.Helper.A200;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
  /// <summary>
  /// Interaktionslogik für ReportTemplate.xaml
  /// </summary>
  internal sealed partial class ReportTemplate : Window
  {

    /// <summary>
    /// Adds one recording to the file panel, or does nothing when the path is the no-files marker
    /// with no result, does not exist, or its file name is already loaded. A progressResult from
    /// the caller is kept; when it is null or empty the method derives one. pdfId above zero means
    /// report data is read back from a stored PDF, index above -1 puts the entry at the top of the
    /// list, and isNew and isReopened go to the entry and the content.
    /// </summary>
    private void GenerateNewFileUI
    (
      string fileOfWav,
      string progressResult,
      long pdfId,
      bool isNew,
      bool isReopened,
      int index
    )
    {
      // The marker matches case-insensitively and only stops the method when no result comes with
      // it; with a result it falls through to the existence check below.
      if (string.Compare(fileOfWav, SEARCHING_FILES_RESULT.NO_FILES_FOUND, true) == 0
          &&
          string.IsNullOrEmpty(progressResult) == true
         ) {
        return;
      }

      // A missing file is skipped without any message.
      if (File.Exists(fileOfWav) == false) {
        return;
      }


      string fileOfWav_FileName = Path.GetFileName(fileOfWav);


      // Content is keyed by bare file name, not full path, so a second path with the same file
      // name in another folder is not added.
      if (_DictOfWavFileContent.ContainsKey(fileOfWav_FileName)) {
        return;
      }

      if (stackPanelScrollViewerFiles.Children.Contains(ucNoFilesFoundEntry)) {
        // Get rid of the UC 'ucNoFilesFoundEntry' if any file|s being analyzed.
        stackPanelScrollViewerFiles.Children.Remove(ucNoFilesFoundEntry);
      }


      #region Collect variable content from file which should be readed

      // The map provider falls back to GOOGLE when the ini file sets none.
      _DictOfWavFileContent.Add
      (
        fileOfWav_FileName,
        new WavFileContent
        (
          _KindOfMeasSystem,
          App.IniFileValues.MapProvider == null
            ? IniFile.MAP_PROVIDER.GOOGLE
            : App.IniFileValues.MapProvider.Value,
          fileOfWav
        )
      );

      if (string.IsNullOrEmpty(progressResult) == true) {

        // The do/while(false) lets a failed check break out with its result; for example an empty
        // serial number yields SERIALNO_NOT_SET and skips the structure and GPS checks.
        do {
          // Null and empty serial numbers both count as unset.
          if (string.IsNullOrEmpty(_DictOfWavFileContent[fileOfWav_FileName].SerialNr) == true) {
            progressResult = FileWavEntry.PROGRESS_RESULT.SERIALNO_NOT_SET;
            break;
          }

          if (_DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer == null) {
            progressResult = FileWavEntry.PROGRESS_RESULT.STRUCTURE_IS_NULL;
            break;
          }

          // Analyze runs here only when no structure exists yet. The structure-null results do not
          // break, so the GPS check can replace them: a DEFAULT recording with no structure and no
          // GPS ends as GPS_NOT_SET.
          if (_DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer != null) {
            if (_DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Structure == null) {
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Analyze();
            }
            if (_DictOfWavFileContent[fileOfWav_FileName].TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200) {
              if (_DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Structure == null) {
                progressResult = FileWavEntry.PROGRESS_RESULT.STRUCTURE_IS_NULL;
              }
            } else if (_DictOfWavFileContent[fileOfWav_FileName].TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.DEFAULT) {
              if (_DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Structure == null) {
                progressResult = FileWavEntry.PROGRESS_RESULT.STRUCTURE_IS_NULL;
              }
            }
            if (_DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.IsGpsNotSet == true) {
              progressResult = FileWavEntry.PROGRESS_RESULT.GPS_NOT_SET;
              break;
            }
          }
        } while (false);
      }

      // These are stored whatever the progress result, so entries with a failed check still carry
      // their PDF id.
      _DictOfWavFileContent[fileOfWav_FileName].PdfId = pdfId;
      _DictOfWavFileContent[fileOfWav_FileName].IsReopened = isReopened;


      // Analyze runs here for every added file, after the conditional call above and also when the
      // caller supplied a result.
      _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Analyze();

      _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"]
        = txtClientAddressOfSender.Text;
      // Customer values are shifted by one: Value0 or txtClientCustomer0 goes to
      // ___CLIENT_CUSTOMER_1___, up to Value4 or txtClientCustomer4 into ___CLIENT_CUSTOMER_5___.
      // With a default customer, its values also overwrite the customer text boxes; without one,
      // the text boxes are read as they are.
      if (_DefaultCustomer != null) {
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_1___"]
          = _DefaultCustomer.Value0;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_2___"]
          = _DefaultCustomer.Value1;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_3___"]
          = _DefaultCustomer.Value2;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_4___"]
          = _DefaultCustomer.Value3;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_5___"]
          = _DefaultCustomer.Value4;

        // The report page lookups below cast to TextBlock, so each ___CLIENT_CUSTOMER_n___ object
        // in _DictOfCanvasPageObject must be a TextBlock.
        labCustomerName.Content = _DefaultCustomer.Name;
        txtClientCustomer0.Text = _DefaultCustomer.Value0;
        txtClientCustomer1.Text = _DefaultCustomer.Value1;
        txtClientCustomer2.Text = _DefaultCustomer.Value2;
        txtClientCustomer3.Text = _DefaultCustomer.Value3;
        txtClientCustomer4.Text = _DefaultCustomer.Value4;
        ((System.Windows.Controls.TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_1___"]).Text = _DefaultCustomer.Value0;
        ((System.Windows.Controls.TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_2___"]).Text = _DefaultCustomer.Value1;
        ((System.Windows.Controls.TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_3___"]).Text = _DefaultCustomer.Value2;
        ((System.Windows.Controls.TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_4___"]).Text = _DefaultCustomer.Value3;
        ((System.Windows.Controls.TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_5___"]).Text = _DefaultCustomer.Value4;
      } else {
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_1___"]
          = txtClientCustomer0.Text;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_2___"]
          = txtClientCustomer1.Text;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_3___"]
          = txtClientCustomer2.Text;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_4___"]
          = txtClientCustomer3.Text;
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_5___"]
          = txtClientCustomer4.Text;
      }

      // With a stored PDF, device and common values are read back from it and the map acceptance
      // flag comes from the device read. Otherwise a null or empty signature place is filled from
      // _SignaturePlace, and an existing one is kept.
      if (pdfId > 0) {
        _DictOfWavFileContent[fileOfWav_FileName].MapViewerAcceptedByUser = ReadPdfDataDevice(_DictOfWavFileContent[fileOfWav_FileName]);
        ReadPdfDataCommon(_DictOfWavFileContent[fileOfWav_FileName], fileOfWav_FileName);

      } else if (_DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] == null
                  || string.IsNullOrEmpty(_DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"].ToString())) {
        _DictOfWavFileContent[fileOfWav_FileName].DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"]
          = _SignaturePlace;
      }
      #endregion Collect variable content from file which should be readed


      #region Generate the new file entry
      // An entry is built only once per file name; an existing one is reused by the block below.
      if (_DictOfUcFileWavEntry.ContainsKey(fileOfWav_FileName) == false) {
        // Any sort setting other than FILENAME sorts the entry by date.
        SORT_FIELD sortField = ReadSortingFieldFromIni();

        // progressResult stays null when the caller passed none and every check above passed;
        // the entry then takes it as OK.
        if (FileWavEntry.PROGRESS_RESULT.OK.Equals(progressResult)) {
          _DictOfUcFileWavEntry.Add
          (
            fileOfWav_FileName,
            new FileWavEntry
            (
              fileOfWav,
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.StartDateTime,
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Location[0],
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Comment,
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.HasPlayableWav,
              (sortField == SORT_FIELD.FILENAME
                ? FileWavEntry.SORTFIELD.Filename
                : FileWavEntry.SORTFIELD.Date
              ),
              isNew
            )
          );
        } else {
          // Every value other than OK, null included, is passed to the entry unchanged. Both
          // constructors take the first element of the analyzer's Location.
          _DictOfUcFileWavEntry.Add
          (
            fileOfWav_FileName,
            new FileWavEntry
            (
              fileOfWav,
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.StartDateTime,
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Location[0],
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.Comment,
              _DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.HasPlayableWav,
              (sortField == SORT_FIELD.FILENAME
                ? FileWavEntry.SORTFIELD.Filename
                : FileWavEntry.SORTFIELD.Date
              ),
              progressResult,
              isNew
            )
          );
        }
      }


      if (_DictOfUcFileWavEntry.ContainsKey(fileOfWav_FileName)) {
        _DictOfUcFileWavEntry[fileOfWav_FileName].Visibility = Visibility.Visible;
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_Ask_Selected += new FileWavEntry.UC_Ask_Selected_EventHandler(ucFileWavEntry_UC_Ask_Selected);
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_CloseFile += new FileWavEntry.UC_CloseFile_EventHandler(ucFileWavEntry_UC_CloseFile);
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_Map += new FileWavEntry.UC_Map_EventHandler(ucFileWavEntry_UC_Map);
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_MouseEnter += new FileWavEntry.UC_MouseEnter_EventHandler(ucFileWavEntry_UC_MouseEnter);
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_MouseLeave += new FileWavEntry.UC_MouseLeave_EventHandler(ucFileWavEntry_UC_MouseLeave);
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_PlayWav += new FileWavEntry.UC_PlayWav_EventHandler(ucFileWavEntry_UC_PlayWav);
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_Pdf += new FileWavEntry.UC_Pdf_EventHandler(ucFileWavEntry_UC_Pdf);
        _DictOfUcFileWavEntry[fileOfWav_FileName].UC_Selected += new FileWavEntry.UC_Selected_EventHandler(ucFileWavEntry_UC_Selected);
        // IsA200 reads the analyzer's TypeOfWav, while the checks above read the content's
        // TypeOfWav.
        _DictOfUcFileWavEntry[fileOfWav_FileName].IsA200
          = (_DictOfWavFileContent[fileOfWav_FileName].WavAnalyzer.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200);

        // The entry is placed only if it is not in the panel yet. Any index from 0 upwards puts it
        // at position 0, not at that index, so index 3 still lands at the top; -1 or below appends
        // it at the end.
        if (stackPanelScrollViewerFiles.Children.Contains(_DictOfUcFileWavEntry[fileOfWav_FileName]) == false) {
          if (index > -1) {
            stackPanelScrollViewerFiles.Children.Insert(0, _DictOfUcFileWavEntry[fileOfWav_FileName]);
          } else {
            stackPanelScrollViewerFiles.Children.Add(_DictOfUcFileWavEntry[fileOfWav_FileName]);
          }
        }
        // This only ever sets IsReadyByUser to true; a false flag leaves the entry as it is.
        if (_DictOfWavFileContent[fileOfWav_FileName].MapViewerAcceptedByUser == true) {
          _DictOfUcFileWavEntry[fileOfWav_FileName].IsReadyByUser = true;
        }
      }
      #endregion Generate the new file entry
    }


    /// <summary>
    /// Lets an entry ask which entry is currently selected; returns null when none is.
    /// </summary>
    private FileWavEntry ucFileWavEntry_UC_Ask_Selected()
      => _Last_UC_FileWavEntry;


    
    /// <summary>
    /// The key check uses the bare file name, while the close call gets the full path.
    /// </summary>
    private void ucFileWavEntry_UC_CloseFile(FileWavEntry uc_FileWavEntry)
    {
      if (_DictOfUcFileWavEntry.ContainsKey(Path.GetFileName(uc_FileWavEntry.FileOfWav)))
        DoCloseFileOfDevice(uc_FileWavEntry.FileOfWav);
    }


    /// <summary>
    /// An existing selection is kept: the clicked entry becomes the selected one only when nothing
    /// is selected yet, and the map dialog opens in either case.
    /// </summary>
    private void ucFileWavEntry_UC_Map(FileWavEntry uc_FileWavEntry)
    {
      if (uc_FileWavEntry != null && _Last_UC_FileWavEntry == null) {
        _Last_UC_FileWavEntry = uc_FileWavEntry;
      }
      GenerateMap(GENERATE_MAP_STATE.SHOW_DIALOG);
    }


    /// <summary>
    /// The no-files placeholder highlights the same report fields as the selected entry does.
    /// </summary>
    private void ucNoFilesFoundEntry_UC_MouseEnter(NoFilesFoundEntry noFilesFoundEntry)
    {
      do_ucFileWavEntry_UC_MouseEnter();
    }


    /// <summary>
    /// Hovering the selected entry, compared by full path, highlights the report fields and shows
    /// no tooltip. Hovering any other entry shows a tooltip built from its loaded content. Its old
    /// tooltip is cleared first, so a recording of another type, or one whose content is not
    /// loaded, ends with none.
    /// </summary>
    private void ucFileWavEntry_UC_MouseEnter(FileWavEntry uc_FileWavEntry)
    {
      if (uc_FileWavEntry != null) {
        uc_FileWavEntry.ClearToolTip();
      }

      if (_Last_UC_FileWavEntry != null
            && uc_FileWavEntry != null
            && uc_FileWavEntry.FileOfWav.Equals(_Last_UC_FileWavEntry.FileOfWav) == true
         ) {
        do_ucFileWavEntry_UC_MouseEnter();
        return;
      }

      if (_DictOfWavFileContent != null && _DictOfWavFileContent.ContainsKey(uc_FileWavEntry.FileOfWav_FileName) == true) {
        
        WavFileContent wavFileContent = _DictOfWavFileContent[uc_FileWavEntry.FileOfWav_FileName];

        {
          // The first tooltip line is "<customers header>: <customer 1>", or empty when that
          // variable is missing or null, in which case the tooltip starts with a line break.
          string customer = string.Empty;
          if (wavFileContent.DictOfVariableContent.ContainsKey("___CLIENT_CUSTOMER_1___")
                && wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] != null) {
            customer
              = string.Format
                (
                  "{0}: {1}",
                  Application.Current.FindResource("ReportTemplate_gbCustomers_Header"),
                  wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_1___"]
                );
          }

          // The A200 tooltip reads the A200 data structure directly, so an A200 recording whose
          // structure or data could not be read gets no tooltip.
          if (wavFileContent.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200
                && wavFileContent.WavAnalyzer.Structure?.WavStructure_A200?.Data != null) {
            // Gives eight lines: customer, device caption with serial number, then duration, pipe
            // material, ground surface, sensor, volume and noise level. Each is a translated label
            // from the variable content followed by the value from the A200 data, and the three
            // coded fields are turned into text by the A200 helpers.
            uc_FileWavEntry.SetToolTip
            (
              string.Format
              (
                "{1}" +
                  "{0}{2} {3}" +
                  "{0}{4} {5}" +
                  "{0}{6} {7}" +
                  "{0}{8} {9}" +
                  "{0}{10} {11}" +
                  "{0}{12} {13}" +
                  "{0}{14} {15}",
                 Environment.NewLine,
                 customer,
                 Application.Current.FindResource("ReportTemplate_WavFileEntries_ToolTip_DeviceCaption"),
                 wavFileContent.SerialNr,  // {3}
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_DURATION_OF_MEAS___"],
                 wavFileContent.WavAnalyzer.Structure.WavStructure_A200.Data.DurationAsString,
                 // 6
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_PIPE_MATERIAL___"],
                 A200.GetPipeMaterial(wavFileContent.WavAnalyzer.Structure.WavStructure_A200.Data.PipeMaterial),
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_GROUND_SURFACE___"],  // {8}
                 A200.GetGroundType(wavFileContent.WavAnalyzer.Structure.WavStructure_A200.Data.GroundTyp),
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_SENSOR___"],  // {10}
                 A200.GetSensor(wavFileContent.WavAnalyzer.Structure.WavStructure_A200.Data.Sensor),
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_VOLUMNE___"],  // {12}
                 wavFileContent.WavAnalyzer.Structure.WavStructure_A200.Data.VolumeAsString,
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_NOISE_LEVEL___"],
                 wavFileContent.WavAnalyzer.Structure.WavStructure_A200.Data.NoiseLevel
               )
             );
          } else if (wavFileContent.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.DEFAULT) {

            // Both unit systems show one decimal. In INCH mode both distances are multiplied by
            // 3.2808 before formatting, so 12.5 becomes 41.01 and prints as 41.0, using the
            // current culture's decimal separator.
            string distanceTransmitterFormat = "{0:f1}";
            float distanceTransmitter1 = wavFileContent.WavAnalyzer.Transmitter1_Distance;
            float distanceTransmitter2 = wavFileContent.WavAnalyzer.Transmitter2_Distance;
            if (_KindOfMeasSystem == KIND_OF_MEAS_SYSTEM.INCH) {
              distanceTransmitterFormat = "{0:f1}";
              distanceTransmitter1 *= 3.2808f;
              distanceTransmitter2 *= 3.2808f;
            }

            // Gives seven lines: customer, device caption with serial number, the leak position
            // label alone, the distances to transmitters A and B, the duration, and the number of
            // calculations.
            uc_FileWavEntry.SetToolTip
            (
              string.Format
              (
                "{1}" +
                  "{0}{2} {3}" +
                  "{0}{4}" +
                  "{0}{5} {6}" +
                  "{0}{7} {8}" +
                  "{0}{9} {10}" +
                  "{0}{11} {12}",
                // 0
                 Environment.NewLine,
                // 1
                 customer,
                // 2
                 Application.Current.FindResource("ReportTemplate_WavFileEntries_ToolTip_DeviceCaption"),
                // 3
                 wavFileContent.SerialNr,
                // 4
                 wavFileContent.DictOfVariableContent["___TRANSLATE_REPORT_LEAK_POSITION___"],
                // 5
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_DISTANCE_TRANSMITTER_A___"],
                 string.Format(distanceTransmitterFormat, distanceTransmitter1),
                // 7
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_DISTANCE_TRANSMITTER_B___"],
                 string.Format(distanceTransmitterFormat, distanceTransmitter2),
                // 9
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_DURATION_OF_MEAS___"],
                 wavFileContent.WavAnalyzer.DurationAsString,
                // 11
                 wavFileContent.DictOfVariableContent["___TRANSLATE_DEVICE_NO_OF_CALCULATIONS___"],
                 wavFileContent.WavAnalyzer.NumberOfCalculations
               )
             );
          }
        }
      }
    }


    /// <summary>
    /// Highlights the report page elements that show device data by setting
    /// TEXT_HIGHLIGHTED_BACKGROUND. Before that it saves each rectangle's fill, or each canvas or
    /// cell background, by element name so the leave handler can put it back. Elements are matched
    /// by exact runtime type name, so subclasses are not touched, and every child of canvasPage is
    /// cast to FrameworkElement.
    /// </summary>
    private void do_ucFileWavEntry_UC_MouseEnter()
    {
      foreach (var item in canvasPage.Children) {
        FrameworkElement shape = (FrameworkElement)item;
        if (shape.GetType().FullName.Equals("System.Windows.Shapes.Rectangle")) {
          // Rectangle names compare case-insensitively, while the Canvas, table cell and tb_A200_
          // prefix checks below are case-sensitive StartsWith calls.
          if (string.Compare(shape.Name, "canvasPageRectDeviceHeader", true) == 0) {
            if (_DictOfShapesRectableFillBrushes.ContainsKey(shape.Name)) {
              // A brush is saved only when it is not already the highlight brush, compared by
              // reference. A second enter without a leave therefore keeps the real original
              // instead of storing the highlight.
              if (((Rectangle)shape).Fill != TEXT_HIGHLIGHTED_BACKGROUND) {
                _DictOfShapesRectableFillBrushes[shape.Name] = ((Rectangle)shape).Fill;
              }
            } else {
              _DictOfShapesRectableFillBrushes.Add(shape.Name, ((Rectangle)shape).Fill);
            }
            ((Rectangle)shape).Fill = TEXT_HIGHLIGHTED_BACKGROUND;
          }
          else if (string.Compare(shape.Name, "canvasPageRectMap", true) == 0) {
            if (_DictOfShapesRectableFillBrushes.ContainsKey(shape.Name)) {
              if (((Rectangle)shape).Fill != TEXT_HIGHLIGHTED_BACKGROUND) {
                _DictOfShapesRectableFillBrushes[shape.Name] = ((Rectangle)shape).Fill;
              }
            } else {
              _DictOfShapesRectableFillBrushes.Add(shape.Name, ((Rectangle)shape).Fill);
            }
            ((Rectangle)shape).Fill = TEXT_HIGHLIGHTED_BACKGROUND;
          }
        } else if (shape.GetType().FullName.Equals("System.Windows.Controls.Border")) {
          // Inside a Border, graphic and quality canvases share _DictOfCanvasBackgroundBrushes,
          // and table cell TextBlocks use _DictOfTextBlockBackgroundBrushes.
          if (((Border)shape).Child != null) {
            if (((Border)shape).Child.GetType().FullName.Equals("System.Windows.Controls.Canvas")
                  && ((Canvas)((Border)shape).Child).Name.StartsWith("canvasPageRectGraphic")) {
              if (_DictOfCanvasBackgroundBrushes.ContainsKey(((Canvas)((Border)shape).Child).Name)) {
                if (((Canvas)((Border)shape).Child).Background != TEXT_HIGHLIGHTED_BACKGROUND) {
                  _DictOfCanvasBackgroundBrushes[((Canvas)((Border)shape).Child).Name]
                    =((Canvas)((Border)shape).Child).Background;
                }
              } else {
                _DictOfCanvasBackgroundBrushes.Add(((Canvas)((Border)shape).Child).Name, ((Canvas)((Border)shape).Child).Background);
              }
              ((Canvas)((Border)shape).Child).Background = TEXT_HIGHLIGHTED_BACKGROUND;
            } else if (((Border)shape).Child.GetType().FullName.Equals("System.Windows.Controls.Canvas")
                  && ((Canvas)((Border)shape).Child).Name.StartsWith("canvasPageRectQuality")) {
              if (_DictOfCanvasBackgroundBrushes.ContainsKey(((Canvas)((Border)shape).Child).Name)) {
                if (((Canvas)((Border)shape).Child).Background != TEXT_HIGHLIGHTED_BACKGROUND) {
                  _DictOfCanvasBackgroundBrushes[((Canvas)((Border)shape).Child).Name]
                    = ((Canvas)((Border)shape).Child).Background;
                }
              } else {
                _DictOfCanvasBackgroundBrushes.Add(((Canvas)((Border)shape).Child).Name, ((Canvas)((Border)shape).Child).Background);
              }
              ((Canvas)((Border)shape).Child).Background = TEXT_HIGHLIGHTED_BACKGROUND;
            } else if (((Border)shape).Child.GetType().FullName.Equals("System.Windows.Controls.TextBlock")
                        && ((System.Windows.Controls.TextBlock)((Border)shape).Child).Name.StartsWith("canvasPageTableCellTb_")) {
              if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((System.Windows.Controls.TextBlock)((Border)shape).Child).Name)) {
                if (((System.Windows.Controls.TextBlock)((Border)shape).Child).Background != TEXT_HIGHLIGHTED_BACKGROUND) {
                  _DictOfTextBlockBackgroundBrushes[((System.Windows.Controls.TextBlock)((Border)shape).Child).Name]
                    = ((System.Windows.Controls.TextBlock)((Border)shape).Child).Background;
                }
              } else {
                _DictOfTextBlockBackgroundBrushes.Add(((System.Windows.Controls.TextBlock)((Border)shape).Child).Name, ((System.Windows.Controls.TextBlock)((Border)shape).Child).Background);
              }
              ((System.Windows.Controls.TextBlock)((Border)shape).Child).Background = TEXT_HIGHLIGHTED_BACKGROUND;
            }
          }
        } else if (shape.GetType().FullName.Equals("System.Windows.Controls.TextBlock")) {
          // Loose TextBlocks are highlighted without saving their background; the leave handler
          // sets them back to white.
          if (string.Compare(shape.Name, "tbDeviceComment", true) == 0) {
            ((System.Windows.Controls.TextBlock)shape).Background = TEXT_HIGHLIGHTED_BACKGROUND;
          } else if (string.Compare(shape.Name, "tbDeviceDateTimeOfMeas", true) == 0) {
            ((System.Windows.Controls.TextBlock)shape).Background = TEXT_HIGHLIGHTED_BACKGROUND;
          } else if (string.Compare(shape.Name, "tbDeviceDurationOfMeas", true) == 0
                      || string.Compare(shape.Name, "tbDeviceNumberOfCalculations", true) == 0
                      || string.Compare(shape.Name, "tbDeviceDistanceTransmitterA", true) == 0
                      || string.Compare(shape.Name, "tbDeviceDistanceTransmitterB", true) == 0
                    ) {
            ((System.Windows.Controls.TextBlock)shape).Background = TEXT_HIGHLIGHTED_BACKGROUND;
          } else if (shape.Name.StartsWith("tb_A200_")) {
            ((System.Windows.Controls.TextBlock)shape).Background = TEXT_HIGHLIGHTED_BACKGROUND;
          }
        }
      }
    }

    private void ucNoFilesFoundEntry_UC_MouseLeave(NoFilesFoundEntry noFilesFoundEntry)
    {
      do_ucFileWavEntry_UC_MouseLeave();
    }


    /// <summary>
    /// Only leaving the selected entry, compared by full path, clears the highlight, matching the
    /// enter handler that sets it only for that entry.
    /// </summary>
    private void ucFileWavEntry_UC_MouseLeave(FileWavEntry uc_FileWavEntry)
    {
      if (_Last_UC_FileWavEntry == null
            || uc_FileWavEntry == null
            || uc_FileWavEntry.FileOfWav.Equals(_Last_UC_FileWavEntry.FileOfWav) == false) {
        return;
      }
      do_ucFileWavEntry_UC_MouseLeave();
    }

    /// <summary>
    /// Reverses the enter highlight. Rectangle fills and canvas and cell backgrounds come back from
    /// their dictionaries, or white when none was saved. Loose device TextBlocks always become
    /// white. Saved brushes stay in the dictionaries after restoring.
    /// </summary>
    private void do_ucFileWavEntry_UC_MouseLeave()
    {
      foreach (var item in canvasPage.Children) {
        FrameworkElement shape = (FrameworkElement)item;
        if (shape.GetType().FullName.Equals("System.Windows.Shapes.Rectangle") == true) {
          if (string.Compare(shape.Name, "canvasPageRectDeviceHeader", true) == 0) {
            if (_DictOfShapesRectableFillBrushes.ContainsKey(shape.Name)) {
              ((Rectangle)shape).Fill = _DictOfShapesRectableFillBrushes[shape.Name];
            } else {
              ((Rectangle)shape).Fill = Brushes.White;
            }
          }
          else if (string.Compare(shape.Name, "canvasPageRectMap", true) == 0) {
            if (_DictOfShapesRectableFillBrushes.ContainsKey(shape.Name)) {
              ((Rectangle)shape).Fill = _DictOfShapesRectableFillBrushes[shape.Name];
            } else {
              ((Rectangle)shape).Fill = Brushes.White;
            }
          }
        } else if (shape.GetType().FullName.Equals("System.Windows.Controls.Border") == true) {
          if (((Border)shape).Child != null) {
            if (((Border)shape).Child.GetType().FullName.Equals("System.Windows.Controls.Canvas")
                  && ((Canvas)((Border)shape).Child).Name.StartsWith("canvasPageRectGraphic")) {
              if (_DictOfCanvasBackgroundBrushes.ContainsKey(((Canvas)((Border)shape).Child).Name)) {
                ((Canvas)((Border)shape).Child).Background = _DictOfCanvasBackgroundBrushes[((Canvas)((Border)shape).Child).Name];
              } else {
                ((Canvas)((Border)shape).Child).Background = Brushes.White;
              }
            } else if (((Border)shape).Child.GetType().FullName.Equals("System.Windows.Controls.Canvas")
                  && ((Canvas)((Border)shape).Child).Name.StartsWith("canvasPageRectQuality")) {
              if (_DictOfCanvasBackgroundBrushes.ContainsKey(((Canvas)((Border)shape).Child).Name)) {
                ((Canvas)((Border)shape).Child).Background
                  = _DictOfCanvasBackgroundBrushes[((Canvas)((Border)shape).Child).Name];
              } else {
                ((Canvas)((Border)shape).Child).Background = Brushes.White;
              }
            } else if (((Border)shape).Child.GetType().FullName.Equals("System.Windows.Controls.TextBlock")
                        && ((System.Windows.Controls.TextBlock)((Border)shape).Child).Name.StartsWith("canvasPageTableCellTb_")) {
              if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((System.Windows.Controls.TextBlock)((Border)shape).Child).Name)) {
                ((System.Windows.Controls.TextBlock)((Border)shape).Child).Background
                    = _DictOfTextBlockBackgroundBrushes[((System.Windows.Controls.TextBlock)((Border)shape).Child).Name];
              } else {
                ((System.Windows.Controls.TextBlock)((Border)shape).Child).Background = Brushes.White;
              }
            }
          }
        } else if (shape.GetType().FullName.Equals("System.Windows.Controls.TextBlock") == true) {
          if (string.Compare(shape.Name, "tbDeviceComment", true) == 0) {
            ((System.Windows.Controls.TextBlock)shape).Background = Brushes.White;
          } else if (string.Compare(shape.Name, "tbDeviceDateTimeOfMeas", true) == 0) {
            ((System.Windows.Controls.TextBlock)shape).Background = Brushes.White;
          } else if (string.Compare(shape.Name, "tbDeviceDurationOfMeas", true) == 0
                      || string.Compare(shape.Name, "tbDeviceNumberOfCalculations", true) == 0
                      || string.Compare(shape.Name, "tbDeviceDistanceTransmitterA", true) == 0
                      || string.Compare(shape.Name, "tbDeviceDistanceTransmitterB", true) == 0
                    ) {
            ((System.Windows.Controls.TextBlock)shape).Background = Brushes.White;
          } else if (shape.Name.StartsWith("tb_A200_")) { 
            ((System.Windows.Controls.TextBlock)shape).Background = Brushes.White;
          }
        }
      }
    }


    /// <summary>
    /// With the built-in player, three toolbar buttons are enabled and a modal player dialog owned
    /// by this window opens. The using block disposes the dialog once ShowDialog returns. Otherwise
    /// the file is opened by the shell's associated program.
    /// </summary>
    private void ucFileWavEntry_UC_PlayWav(FileWavEntry ucFileWavEnry)
    {
      if (_UseMediaPlayer) {
        tbMeasurementPlayWav.IsEnabled = true;
        tbMeasurementEdit.IsEnabled = true;
        tbMeasurementCloseFile.IsEnabled = true;

        using (MediaPlayerDlg dlg = new MediaPlayerDlg(ucFileWavEnry.FileOfWav)) {
          dlg.Owner = this;
          dlg.ShowDialog();
        }
      } else {
        try {
          // UseShellExecute must be true to open a data file through its associated program; with
          // false, Process.Start would try to run the .wav as an executable. Any failure, such as
          // no associated program, is shown as a warning with the window title and not rethrown.
          Process.Start(new ProcessStartInfo(ucFileWavEnry.FileOfWav) { UseShellExecute = true });
        } catch (Exception ex) {
          MessageBox.Show
          (
            this,
            ex.Message,
            Title,
            MessageBoxButton.OK,
            MessageBoxImage.Warning
          );
        }
      }
    }


  }
}
