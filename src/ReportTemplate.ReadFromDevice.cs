/*
 * Reads measurements from a connected device into the report window, fills the pipe-data variables
 * of the selected measurement, and replaces the report logo. The read handler checks the limit on
 * open measurements and joins the two firmware dictionaries into a map for the device dialog. It
 * then splits the checked files into already stored and new ones, asks what to do with stored
 * ones, and handles each file inside a progress dialog. Afterwards it refreshes previews, the
 * files label, a one-time hint and the selected entry. The logo handler copies the chosen image
 * under a timestamped name, then updates the database and the in-memory variable content, either
 * for every measurement not marked ready or only for the selected one. All of this shares state
 * through _DictOfWavFileContent, _DictOfUcFileWavEntry and _Last_UC_FileWavEntry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Window = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using Localization = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization;
using WavAnalyzerLib = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer;
using WavStructure_C200_ItemChunk = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure_C200_ItemChunk;
using WavFileContent = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.WavFileContent;
using KIND_OF_MEAS_SYSTEM = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    internal sealed partial class ReportTemplate : System.Windows.Window
    {
        /// <summary>
        /// Everything after the device dialog runs only when that dialog returns true and at least
        /// one file item is checked. An exception thrown while the files are handled is shown in a
        /// message box and is not passed on.
        /// </summary>
        private void tbMeasurementReadFromDevice_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A negative MAX_WAV_ANALYZER switches the limit off. Otherwise no device reading
            // starts once that many measurements are open.
            if (Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.MAX_WAV_ANALYZER > -1 && _DictOfWavFileContent.Count >= Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.MAX_WAV_ANALYZER)
            {
                MessageBox.Show(this, (string)System.Windows.Application.Current.FindResource("MessageBox_Text_Hint_ToMuchMeasurements"), this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // This keeps the count of open measurements from before the reading. The first-use hint
            // further down appears only when none was open at this point.
            int count = _DictOfWavFileContent.Count;


            // Joins the two firmware dictionaries: the key of each version entry is compared,
            // ignoring case, with the values of _DictOfLastFwXmlNames, and the matching key
            // becomes the key of the result. Example: versions {"A.xml": "1.2"} and xml names
            // {"P1": "a.xml"} give {"P1": "1.2"}. The inner loop stops at the first match, so each
            // version feeds at most one key, and a key that is already present keeps its earlier
            // version.
            Dictionary<string, string> dictOfLastFwByDevicePrefix = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> kvpV in _DictOfLastFwVersions)
            {
                foreach (KeyValuePair<string, string> kvpX in _DictOfLastFwXmlNames)
                {
                    if (string.Compare(kvpX.Value, kvpV.Key, true) == 0)
                    {
                        if (dictOfLastFwByDevicePrefix.ContainsKey(kvpX.Key))
                        {
                            break;
                        }

                        dictOfLastFwByDevicePrefix.Add(kvpX.Key, kvpV.Value);

                        break;
                    }
                }
            }

            // The using block disposes the dialog once it closes. The four events are answered by
            // the handlers below, each of which returns a value from App.IniFileValues, so they
            // are attached before ShowDialog is called.
            using (Window.ConnectedDevicesDlg dlgConnectedDevicesDlg = new Window.ConnectedDevicesDlg(Title, _IsServiceMode, _SewBusParameter, dictOfLastFwByDevicePrefix))
            {
                dlgConnectedDevicesDlg.AskForIniFileCommonEvent += new Window.ConnectedDevicesDlg.AskForIniFileCommonHandler(DlgConnectedDevicesDlg_AskForIniFileCommonEvent);
                dlgConnectedDevicesDlg.AskForIniFileUserEvent += new Window.ConnectedDevicesDlg.AskForIniFileUserHandler(DlgConnectedDevicesDlg_AskForIniFileUserEvent);
                dlgConnectedDevicesDlg.AskForMapProviderEvent += new Window.ConnectedDevicesDlg.AskForMapProviderHandler(DlgConnectedDevicesDlg_AskForMapProviderEvent);
                dlgConnectedDevicesDlg.AskToSetHtmlFileToLocalEvent += new Window.ConnectedDevicesDlg.AskToSetHtmlFileToLocalHandler(DlgConnectedDevicesDlg_AskToSetHtmlFileToLocalEvent);

                dlgConnectedDevicesDlg.Owner = this;

                // ShowDialog returns a nullable bool whose Value is read directly; only true goes
                // on.
                if (dlgConnectedDevicesDlg.ShowDialog().Value)
                {
                    if (dlgConnectedDevicesDlg.lvFiles.ItemsSource != null && dlgConnectedDevicesDlg.CountOfCheckedFileItems > 0)
                    {
                        try
                        {
                            // Three collections are filled together: entries for the ask dialog,
                            // the plain names of stored files, and a flag for each selected item
                            // that says whether its target name already exists in the public data
                            // folder.
                            List<Window.AskToOpenAlreadyStoredMeasDlg.ListEntry> listOfFilesAlreadyExistingForDlg = new List<Window.AskToOpenAlreadyStoredMeasDlg.ListEntry>();
                            List<string> listOfFilesAlreadyExisting = new List<string>();
                            Dictionary<Window.ConnectedDevicesDlg.LvFileItem, bool> dictOfSelectedLvFileItems = new Dictionary<Window.ConnectedDevicesDlg.LvFileItem, bool>();

                            // Items that aren't selected or have no WavAnalyzer are left out here
                            // and so are never handled by the progress loop below.
                            foreach (Window.ConnectedDevicesDlg.LvFileItem lvFileItem in (IEnumerable<Window.ConnectedDevicesDlg.LvFileItem>)dlgConnectedDevicesDlg.lvFiles.ItemsSource)
                            {
                                if (lvFileItem.IsSelected && lvFileItem.WavAnalyzer != null)
                                {
                                    // The target name comes from the item's analyzer and the
                                    // dialog's first serial number. If a file of that name exists
                                    // in the data folder, the item is flagged true (already
                                    // stored), otherwise false.
                                    string newFileName = lvFileItem.WavAnalyzer.GenerateNewFileName(dlgConnectedDevicesDlg.FirstSerialNr);

                                    if (File.Exists(Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, newFileName)))
                                    {
                                        dictOfSelectedLvFileItems.Add(lvFileItem, true);

                                        listOfFilesAlreadyExisting.Add(newFileName);

                                        // The entry gets a running number starting at 1, because
                                        // Count is read before Add (1, 2, 3 ...). It also gets the
                                        // file name and whether a measurement of that name is open
                                        // in _DictOfWavFileContent right now.
                                        listOfFilesAlreadyExistingForDlg.Add(new Window.AskToOpenAlreadyStoredMeasDlg.ListEntry(listOfFilesAlreadyExistingForDlg.Count + 1, newFileName, _DictOfWavFileContent.ContainsKey(newFileName) ? true : false));
                                    }
                                    else
                                    {
                                        dictOfSelectedLvFileItems.Add(lvFileItem, false);
                                    }
                                }
                            }

                            // Both flags start false, so if the ask dialog is not shown or is
                            // cancelled, stored files are skipped in the loop below and none are
                            // deleted.
                            bool openExistingFiles = false;
                            bool deleteNotOpenExistingFiles = false;

                            if (listOfFilesAlreadyExisting.Count > 0)
                            {
                                string message = string.Format((string)System.Windows.Application.Current.FindResource("MessageBox_Text_Ask_ReportTemplate_DeviceReading_OpenFilesAlreadyExisting"), Environment.NewLine, "{0}");
                                string files = string.Empty;

                                foreach (string file in listOfFilesAlreadyExisting)
                                {
                                    files = string.Format("{0}{1}{2}", files, Environment.NewLine, file);
                                }

                                message = string.Format(message, files);

                                // Dispatcher.Invoke runs the ask dialog on the window's thread and
                                // waits for it, so both flags are set before the progress work
                                // reads them. Only an OK result copies the user's choices.
                                this.Dispatcher.Invoke(() =>
                                {
                                    using (Window.AskToOpenAlreadyStoredMeasDlg dlgAskToOpenAlreadyStoredMeas = new Window.AskToOpenAlreadyStoredMeasDlg(listOfFilesAlreadyExistingForDlg))
                                    {
                                        dlgAskToOpenAlreadyStoredMeas.Owner = this;

                                        if (dlgAskToOpenAlreadyStoredMeas.ShowDialog().Value)
                                        {
                                            openExistingFiles = dlgAskToOpenAlreadyStoredMeas.openExistingFiles;
                                            deleteNotOpenExistingFiles = dlgAskToOpenAlreadyStoredMeas.deleteNotOpenExistingFiles;
                                        }
                                    }
                                });
                            }

                            // Each selected item is handled inside the progress dialog. A stored
                            // item is opened again from its FileFullPath, and only when the user
                            // chose to open stored files. A new item goes through the measurement
                            // data dialog.
                            Window.ProgressDialog.ProgressDialog.Execute(this, (string)System.Windows.Application.Current.FindResource("ProgressDlg_Progress_DeviceFiles"), delegate ()
                            {
                                foreach (KeyValuePair<Window.ConnectedDevicesDlg.LvFileItem, bool> keyValue in dictOfSelectedLvFileItems)
                                {
                                    string newFileName = keyValue.Key.WavAnalyzer.GenerateNewFileName(dlgConnectedDevicesDlg.FirstSerialNr);
                                    
                                    if (keyValue.Value == true)
                                    {
                                        if (openExistingFiles == true)
                                        {
                                            WavAnalyzerLib wavAnalyzer = new WavAnalyzerLib(keyValue.Key.FileFullPath);

                                            // The report entry is built through Dispatcher.Invoke,
                                            // which runs it on the window's thread and blocks the
                                            // loop until it is done. The delete choice from the
                                            // ask dialog is passed along with it.
                                            Dispatcher.Invoke(delegate ()
                                            {
                                                tbMeasurementOpenFile_Click_Generate(wavAnalyzer, dlgConnectedDevicesDlg, "___TO_BE_DEFINED___", false, deleteNotOpenExistingFiles);
                                            });
                                        }
                                    }
                                    else
                                    {
                                        // The data dialog shows its close-after-download check
                                        // box. Only an OK result hands the chosen target path box,
                                        // the device dialog and the list item to FileMoveOk.
                                        using (Window.MeasurementDataDlg dlg = new Window.MeasurementDataDlg(keyValue.Key.WavAnalyzer))
                                        {
                                            dlg.checkBox_CloseAfterDownload.Visibility = System.Windows.Visibility.Visible;

                                            if (dlg.ShowDialog().Value)
                                            {
                                                FileMoveOk(true, dlg.comboBox_PathWhereToMoveFile, dlgConnectedDevicesDlg, keyValue.Key);
                                            }
                                        }
                                    }
                                }
                            }, new Window.ProgressDialog.ProgressDialogSettings(true, false, true));

                            // The A200 page preview is generated only when measurements are open
                            // and none of them is of type A201. A single A201 measurement is
                            // enough to skip it.
                            if (this._DictOfWavFileContent.Count > 0)
                            {
                                bool execute_A200_generation = true;
                                
                                foreach (KeyValuePair<string, WavFileContent> keyValue in this._DictOfWavFileContent)
                                {
                                    if (keyValue.Value.TypeOfWav == WavAnalyzerLib.WavStructure.TYPE_OF_WAV.A201)
                                    {
                                        execute_A200_generation = false;
                                        break;
                                    }
                                }

                                if (execute_A200_generation == true)
                                {
                                    this.GeneratePagePreview(WavAnalyzerLib.WavStructure.TYPE_OF_WAV.A200);
                                }
                            }

                            // The label counts the file entries in the side panel. The limit comes
                            // from lvFiles.Tag, as worked out in the overload below.
                            Set_LabelFiles_Content(stackPanelScrollViewerFiles.Children.Count);

                            // Hint 201 appears at most once. The INI value defaults to "True" when
                            // it is missing, and it is set to "False" before the dialog opens, so
                            // it stays off even if showing the dialog fails.
                            if (count == 0 && stackPanelScrollViewerFiles.Children.Count > 0)
                            {
                                if (Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ShowHints201", true.ToString()).Equals(true.ToString()))
                                {
                                    Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ShowHints201", false.ToString());

                                    using (Window.HintDialogs.HintDlg201 dlg = new Window.HintDialogs.HintDlg201())
                                    {
                                        dlg.Owner = this;
                                        // The hint sits at a fixed offset from the window. It
                                        // moves 15 units lower when the ToolbarSize setting is
                                        // LARGE, which is also its default when the key is
                                        // missing.
                                        dlg.Left = this.Left + 162;
                                        dlg.Top = this.Top + 235;

                                        if (Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString()).Equals(TOOLBAR_SIZE.LARGE.ToString()))
                                        {
                                            dlg.Top += 15;
                                        }

                                        dlg.ShowDialog();
                                    }
                                }
                            }

                            // The selected entry gets the selected background. Its preview and
                            // content are refreshed only if it is still in _DictOfWavFileContent,
                            // but the edit, play and close buttons are enabled in either case.
                            if (this._Last_UC_FileWavEntry != null)
                            {
                                this._Last_UC_FileWavEntry.SetBackground(FILE_SELECTED_BACKGROUND);

                                if (_DictOfWavFileContent.ContainsKey(this._Last_UC_FileWavEntry.FileOfWav_FileName))
                                {
                                    #region kanaldaten

                                    List<WavFileContent.PipeData> pipeDatas = new List<WavFileContent.PipeData>();

                                    // The pipe-data variables are rebuilt only when at least one
                                    // of the item chunks 4 to 8 is present.
                                    if (this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk4 != null ||
                                        this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk5 != null ||
                                        this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk6 != null ||
                                        this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk7 != null ||
                                        this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk8 != null)
                                    {
                                        // These hold the values of the last non-null chunk. A null
                                        // chunk still adds a row and repeats the previous
                                        // section's values, or zeros if no chunk came before it.
                                        // Example: chunks 4 and 5 present and chunk 6 null gives a
                                        // third row equal to the second. There are always five
                                        // rows.
                                        int sectionUsed = 0;
                                        float length = 0;
                                        int iMaterial = 0;
                                        float diameter = 0;
                                        float schallV = 0;

                                        // Any system other than INCH counts as metric.
                                        bool inMeter = (this._KindOfMeasSystem == KIND_OF_MEAS_SYSTEM.INCH ? false : true);

                                        // Chunks 5 to 8 have the type of chunk 4, so all five sections
                                        // are read through the same fields.
                                        List<WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4> listOfWavStructure_C200_ItemChunk4 = new List<WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4>();

                                        listOfWavStructure_C200_ItemChunk4.Add(this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk4);
                                        listOfWavStructure_C200_ItemChunk4.Add(this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk5);
                                        listOfWavStructure_C200_ItemChunk4.Add(this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk6);
                                        listOfWavStructure_C200_ItemChunk4.Add(this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk7);
                                        listOfWavStructure_C200_ItemChunk4.Add(this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.Structure.WavStructure_C200_ItemChunk8);

                                        foreach (WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4 wavStructure_C200_ItemChunk4 in listOfWavStructure_C200_ItemChunk4)
                                        {
                                            if (wavStructure_C200_ItemChunk4 != null)
                                            {
                                                sectionUsed = wavStructure_C200_ItemChunk4.sectionUsed;
                                                length = wavStructure_C200_ItemChunk4.fLaenge;
                                                iMaterial = wavStructure_C200_ItemChunk4.iMaterial;
                                                diameter = wavStructure_C200_ItemChunk4.fDurchmesser;
                                                // The speed goes through Convert.ToInt32, so the
                                                // float that is stored carries no fraction.
                                                schallV = (Convert.ToInt32(wavStructure_C200_ItemChunk4.fSchallV));
                                            }

                                            // The section index is the list count before Add, so
                                            // the rows get 0 to 4. The material text is looked up
                                            // from the section-used value and the material number
                                            // as a string.
                                            pipeDatas.Add(new WavFileContent.PipeData(inMeter, pipeDatas.Count, length, Localization.Helper.C200.GetPipeMaterial(sectionUsed, iMaterial.ToString()), diameter, schallV));
                                        }

                                        // Rows start at 2, so the five sections fill the template
                                        // rows R2 to R6. Column C1 gets the section plus 1, and C2
                                        // to C5 get length, material, diameter and speed. Example:
                                        // the first section writes "1" into
                                        // ___DEVICE_PIPEDATA_R2C1___.
                                        int cpPipeData = 2;

                                        foreach (WavFileContent.PipeData pipeData in pipeDatas)
                                        {
                                            #region Labels

                                            this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent[string.Format("___DEVICE_PIPEDATA_R{0}C1___", cpPipeData)] = (Convert.ToInt32(pipeData.Section) + 1).ToString();

                                            this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent[string.Format("___DEVICE_PIPEDATA_R{0}C2___", cpPipeData)] = pipeData.Length;
                                            this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent[string.Format("___DEVICE_PIPEDATA_R{0}C3___", cpPipeData)] = pipeData.Material;
                                            this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent[string.Format("___DEVICE_PIPEDATA_R{0}C4___", cpPipeData)] = pipeData.Diameter;
                                            this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent[string.Format("___DEVICE_PIPEDATA_R{0}C5___", cpPipeData)] = pipeData.VeloSpeed;

                                            #endregion

                                            cpPipeData++;
                                        }
                                    }

                                    #endregion

                                    // The preview uses the selected entry's own wav type, and then
                                    // its content is shown.
                                    GeneratePagePreview(this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].TypeOfWav);
                                    DisplayWavFileContent(this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName]);
                                }

                                this.tbMeasurementEdit.IsEnabled = true;
                                this.tbMeasurementPlayWav.IsEnabled = true;
                                this.tbMeasurementCloseFile.IsEnabled = true;
                            }

                            return;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
            }
        }

        private string DlgConnectedDevicesDlg_AskForIniFileCommonEvent()
        {
            return Desktop.App.IniFileValues.IniFile_Common;
        }

        private string DlgConnectedDevicesDlg_AskForIniFileUserEvent()
        {
            return Desktop.App.IniFileValues.IniFile_User;
        }

        private string DlgConnectedDevicesDlg_AskForMapProviderEvent()
        {
            return Desktop.App.IniFileValues.MapProvider.Value;
        }

        private bool DlgConnectedDevicesDlg_AskToSetHtmlFileToLocalEvent()
        {
            return Desktop.App.IniFileValues.SetHtmlFileToLocal.Value;
        }

        /// <summary>
        /// Reads the limit from lvFiles.Tag. A Tag that can't be converted to int gives -1, and
        /// negative values are clamped to -1, so -5 becomes -1 while 0 stays 0. The overload below
        /// treats any value up to 0 as no limit.
        /// </summary>
        private void Set_LabelFiles_Content(int count)
        {
            if (lvFiles.Tag != null)
            {
                try
                {
                    this.Set_LabelFiles_Content(count, Math.Max(-1, Convert.ToInt32(lvFiles.Tag)));
                }
                catch
                {
                    this.Set_LabelFiles_Content(count, -1);
                }
            }
            else
            {
                this.Set_LabelFiles_Content(count, -1);
            }
        }

        /// <summary>
        /// With a positive max and count below it, the label shows the Tag text with "(count/max)"
        /// in dark red, e.g. Tag "Files", 3 and 10 give "Files (3/10)". At or above the max, or
        /// with no max, it shows "Files (3)". With no max and a count of 0 it shows only the Tag
        /// text. A null labelFiles.Tag leaves the label unchanged.
        /// </summary>
        private void Set_LabelFiles_Content(int count, int max)
        {
            if (labelFiles.Tag != null)
            {
                if (max > 0)
                {
                    if (max > 0 && count < max)
                    {
                        labelFiles.Content = string.Format("{0} ({1})", labelFiles.Tag.ToString(), string.Format("{0}/{1}", count, max));
                        labelFiles.Foreground = System.Windows.Media.Brushes.DarkRed;
                    }
                    else
                    {
                        labelFiles.Content = string.Format("{0} ({1})", labelFiles.Tag.ToString(), count);
                    }
                }
                else
                {
                    if (count > 0)
                    {
                        labelFiles.Content = string.Format("{0} ({1})", labelFiles.Tag.ToString(), count);
                    }
                    else
                    {
                        labelFiles.Content = labelFiles.Tag.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// The map dialog opens only when an entry is selected and its file path is not empty.
        /// </summary>
        private void tbMeasurementEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this._Last_UC_FileWavEntry != null && string.IsNullOrEmpty(this._Last_UC_FileWavEntry.FileOfWav) == false)
            {
                GenerateMap(GENERATE_MAP_STATE.SHOW_DIALOG);
            }
        }

        /// <summary>
        /// The logo is replaced only when the dialog returns OK with a non-empty name that points
        /// to an existing file.
        /// </summary>
        private void btnLogo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            using (Window.SelectLogoDlg dlg = new Window.SelectLogoDlg(false, this.Title, imageLogo))
            {
                dlg.Owner = this;

                if (dlg.ShowDialog().Value)
                {
                    if (string.IsNullOrEmpty(dlg.FileName) == false)
                    {
                        if (File.Exists(dlg.FileName) == true)
                        {
                            do_btnLogo_Click(dlg.FileName);
                        }
                    }
                }
            }
        }

        private void do_btnLogo_Click(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || File.Exists(fileName) == false)
            {
                return;
            }

            // The target pattern is "logo_{0}" plus the source's extension, placed in the public
            // data folder. {0} becomes the current time as "yyyyMMddHHmmssfffff", whose five f
            // digits give fractions of a second.
            string fileName_logo_src = fileName;

            string fileExt = System.IO.Path.GetExtension(fileName_logo_src);

            fileExt = "logo_{0}" + fileExt;
            fileExt = System.IO.Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, fileExt);

            string fileName_logo_dest = string.Format(fileExt, DateTime.Now.ToString("yyyyMMddHHmmssfffff"));

            // While a file of that name exists, the loop waits 2 ms and takes a new timestamp, so
            // the copy below never targets a name that is already taken.
            while(File.Exists(fileName_logo_dest))
            {
                System.Threading.Thread.Sleep(2);
                fileName_logo_dest = string.Format(fileExt, DateTime.Now.ToString("yyyyMMddHHmmssfffff"));
            }

            File.Copy(fileName_logo_src, fileName_logo_dest);

            // The new logo applies to every measurement not marked ready when no entry is selected
            // or the selected one isn't ready by user. Otherwise it applies only to the selected
            // measurement.
            bool logoFileAtAllMeas = true;

            if (this._Last_UC_FileWavEntry != null)
            {
                logoFileAtAllMeas = !this._Last_UC_FileWavEntry.IsReadyByUser;
            }

            if (logoFileAtAllMeas)
            {
                #region Datenbank

                // First, common PDF rows whose PDF has no PDF file yet and whose logo matches any
                // client's logo get the new path. Then every client row gets it. The order
                // matters: with the clients updated first, the subquery would match the new path
                // instead of the old logos.
                using (Library.Database.Tables.PdfDataCommon pdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                {
                    string script = "update {0} set {1} = {2} where {3} in (select {4} from {5} where {6} is null) and {1} in (select {7} from {8})";
                    script = string.Format(script,
                        Library.Database.Tables.PdfDataCommon.TABLE_NAME,
                        Library.Database.Tables.PdfDataCommon.Columns[Library.Database.Tables.PdfDataCommon.COLUMNS.LOGOFILE],
                        Library.Database.Helper.GetStringValue(fileName_logo_dest),
                        Library.Database.Tables.PdfDataCommon.Columns[Library.Database.Tables.PdfDataCommon.COLUMNS.PDFID],
                        Library.Database.Tables.Pdf.Columns[Library.Database.Tables.Pdf.COLUMNS.ID],
                        Library.Database.Tables.Pdf.TABLE_NAME,
                        Library.Database.Tables.Pdf.Columns[Library.Database.Tables.Pdf.COLUMNS.PDFFILE],
                        Library.Database.Tables.Clients.Columns[Library.Database.Tables.Clients.COLUMNS.LOGOFILE],
                        Library.Database.Tables.Clients.TABLE_NAME);

                    pdfDataCommon.ExecuteNonQuery(script);
                }

                using (Library.Database.Tables.Clients clients = new Library.Database.Tables.Clients())
                {
                    string script = string.Format("update {0} set {1} = {2}",
                        Library.Database.Tables.Clients.TABLE_NAME,
                        Library.Database.Tables.Clients.Columns[Library.Database.Tables.Clients.COLUMNS.LOGOFILE],
                        Library.Database.Helper.GetStringValue(fileName_logo_dest));

                    clients.ExecuteNonQuery(script);
                }

                #endregion
            }

            // OnLoad caching reads the whole image at EndInit, so the bitmap doesn't keep the file
            // open afterwards.
            BitmapImage logoBitmapImage = new BitmapImage();

            logoBitmapImage.BeginInit();
            logoBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            logoBitmapImage.UriSource = new Uri(fileName, UriKind.Absolute);
            logoBitmapImage.EndInit();

            if (logoFileAtAllMeas)
            {
                imageLogo.Tag = fileName_logo_dest;
                imageLogo.Source = logoBitmapImage;
            }

            if (logoFileAtAllMeas)
            {
                // The filter supplies an opening parenthesis that the second ")" after the
                // subquery closes. With no open selected measurement the clause reads "where
                // (PDFID in (select ...)) and (...)". With one whose PdfId is 7 it reads "where
                // (PDFID = 7 or PDFID in (select ...)) and (...)", so that row is included even if
                // it already has a PDF file.
                string filter_PDFID = string.Format(" ({0}", Library.Database.Tables.PdfDataCommon.Columns[Library.Database.Tables.PdfDataCommon.COLUMNS.PDFID]);

                if (this._Last_UC_FileWavEntry != null)
                {
                    if (this._DictOfWavFileContent.ContainsKey(this._Last_UC_FileWavEntry.FileOfWav_FileName))
                    {
                        filter_PDFID = string.Format(" ({0} = {1} or {0}", Library.Database.Tables.PdfDataCommon.Columns[Library.Database.Tables.PdfDataCommon.COLUMNS.PDFID], this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].PdfId);
                    }
                }
              
                // The logo is replaced where it is null, equals the value GetStringValue makes
                // from an empty string, or is a client logo. Since the clients were updated above,
                // that last test now matches the new path.
                using (Library.Database.Tables.PdfDataCommon pdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                {
                    string script = "update {0} set {1} = {2} where{3} in (select {4} from {5} where {6} is null)) and ({1} is null or {1} = {7} or {1} in (select {8} from {9}))";
                    script = string.Format(script,
                        Library.Database.Tables.PdfDataCommon.TABLE_NAME,
                        Library.Database.Tables.PdfDataCommon.Columns[Library.Database.Tables.PdfDataCommon.COLUMNS.LOGOFILE],
                        Library.Database.Helper.GetStringValue(fileName_logo_dest),
                        filter_PDFID,
                        Library.Database.Tables.Pdf.Columns[Library.Database.Tables.Pdf.COLUMNS.ID],
                        Library.Database.Tables.Pdf.TABLE_NAME,
                        Library.Database.Tables.Pdf.Columns[Library.Database.Tables.Pdf.COLUMNS.PDFFILE],
                        Library.Database.Helper.GetStringValue(string.Empty),
                        Library.Database.Tables.Clients.Columns[Library.Database.Tables.Clients.COLUMNS.LOGOFILE],
                        Library.Database.Tables.Clients.TABLE_NAME);

                    pdfDataCommon.ExecuteScalar(script);
                }

                // For each open measurement not marked ready, the logo variable is updated in its
                // current form. If it holds an Image control, that control's Source is swapped.
                // Any other non-null value is replaced by the new path.
                foreach (KeyValuePair<string, WavFileContent> keyFiles in this._DictOfWavFileContent)
                {
                    bool logoFile = true;

                    if (this._DictOfUcFileWavEntry.ContainsKey(keyFiles.Key))
                    {
                        logoFile = !this._DictOfUcFileWavEntry[keyFiles.Key].IsReadyByUser;
                    }

                    if (logoFile)
                    {
                        if (keyFiles.Value.DictOfVariableContent.ContainsKey("___REPORT_RECT_LOGO___") && keyFiles.Value.DictOfVariableContent["___REPORT_RECT_LOGO___"] != null)
                        {
                            // The exact type name is compared, ignoring case, so a subclass of
                            // Image falls through to the path branch.
                            if (string.Compare(keyFiles.Value.DictOfVariableContent["___REPORT_RECT_LOGO___"].GetType().FullName, "System.Windows.Controls.Image", true) == 0)
                            {
                                ((System.Windows.Controls.Image)(keyFiles.Value.DictOfVariableContent["___REPORT_RECT_LOGO___"])).Source = logoBitmapImage;
                            }
                            else
                            {
                                keyFiles.Value.DictOfVariableContent["___REPORT_RECT_LOGO___"] = fileName_logo_dest;
                            }
                        }
                    }
                }
            }
            else
            {
                // Only the selected open measurement is changed: its logo variable gets the new
                // path, and its own common PDF row, chosen by PdfId, is updated.
                if (this._Last_UC_FileWavEntry != null)
                {
                    if (this._DictOfWavFileContent.ContainsKey(this._Last_UC_FileWavEntry.FileOfWav_FileName))
                    {
                        this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___REPORT_RECT_LOGO___"] = fileName_logo_dest;

                        using (Library.Database.Tables.PdfDataCommon pdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                        {
                            string script = "update {0} set {1} = {2} where {3} = {4}";
                            script = string.Format(script,
                                Library.Database.Tables.PdfDataCommon.TABLE_NAME,
                                Library.Database.Tables.PdfDataCommon.Columns[Library.Database.Tables.PdfDataCommon.COLUMNS.LOGOFILE],
                                Library.Database.Helper.GetStringValue(fileName_logo_dest),
                                Library.Database.Tables.PdfDataCommon.Columns[Library.Database.Tables.PdfDataCommon.COLUMNS.PDFID],
                                this._DictOfWavFileContent[this._Last_UC_FileWavEntry.FileOfWav_FileName].PdfId);

                            pdfDataCommon.ExecuteScalar(script);
                        }
                    }
                }
            }

            // With an open file, the logo on the page canvas is updated. Without one, the empty
            // template keeps the logo path.
            if (this._Last_UC_FileWavEntry != null && this._DictOfWavFileContent != null && this._DictOfWavFileContent.ContainsKey(this._Last_UC_FileWavEntry.FileOfWav_FileName))
            {
                ((System.Windows.Controls.Image)(this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"])).Source = logoBitmapImage;
            }
            else
            {
                if (this._WavFileContentEmpty.DictOfVariableContent["___REPORT_RECT_LOGO___"] == null)
                {
                    this._WavFileContentEmpty.DictOfVariableContent["___REPORT_RECT_LOGO___"] = fileName_logo_dest;
                }
                else
                {
                    this._WavFileContentEmpty.DictOfVariableContent["___REPORT_RECT_LOGO___"] = fileName_logo_dest;
                }
            }
        }
    }
}
