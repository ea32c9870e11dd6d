/*
 * Handles the report window's language menu and Tools menu. Each language handler reads the GUI
 * "Language" value from the user INI file, stops if it already equals its own code, and otherwise
 * writes that code and shows a hint. The hint text is a string resource whose key ends in the same
 * code. The Tools handlers enable the upload item only in service mode, enable the PDF button, and
 * run the update check, storing a version to ignore when the user asks. They also collect the
 * files behind the chosen measurements into a path-to-MIME-type dictionary, which
 * ExecUploadOfFiles uploads behind a progress dialog before reporting cancel, failure or success.
 */
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ProgressDialogEx;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    /// <summary>
    /// Interaktionslogik für ReportTemplate.xaml
    /// </summary>
    internal sealed partial class ReportTemplate : Window
    {
        #region EVENT HANDLER -> LANGUAGE CHANGE

        /// <summary>
        /// Stores "zh" as the GUI language in the user INI file, but only when it differs from the
        /// stored value. None of the shown handlers reloads resources, so the window keeps its
        /// current texts and only the hint tells the user about the change.
        /// </summary>
        private void menuViewLanguagesChinese_Click(Object sender, RoutedEventArgs e)
        {
            // The read falls back to an empty string when no value is stored, and the empty string
            // never equals "zh", so the first click always writes. The comparison ignores case, so
            // a stored "ZH" counts as already set.
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "zh", true) == 0)
            {
                // Returning here skips both the INI write and the hint, so clicking the active
                // language does nothing.
                return;
            }

            // Overwrites whatever code was stored before; the same key is the one every other
            // language handler in this region reads and writes.
            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "zh");

            // The hint is looked up by a key that ends in the chosen language code. FindResource
            // throws if the key is missing, and the cast expects the resource to be a string.
            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_zh"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }


        /// <summary>
        /// Same steps as the Chinese handler, using the code "hr" both for the INI value and for
        /// the hint resource key.
        /// </summary>
        private void menuViewLanguagesCroatian_Click(Object sender, RoutedEventArgs e)
        {
            // Case-insensitive check against "hr"; a missing value reads as empty and so never
            // matches.
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "hr", true) == 0)
            {
                return;
            }

            // Persists "hr" only after the check above found a different or missing value.
            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "hr");

            // The hint resource key has the suffix "_hr", so that entry must exist in the
            // application resources.
            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_hr"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "cs".
        /// </summary>
        private void menuViewLanguagesCzech_Click(Object sender, RoutedEventArgs e)
        {
            // A stored "CS" or "cs" both match, because the comparison ignores case.
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "cs", true) == 0)
            {
                return;
            }

            // Writes "cs" into the GUI section of the user INI file, replacing the earlier code.
            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "cs");

            // Shows the "_cs" hint owned by this window, so the box stays modal to it.
            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_cs"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "nl".
        /// </summary>
        private void menuViewLanguagesDutch_Click(Object sender, RoutedEventArgs e)
        {
            // Skips everything when "nl" is already stored, ignoring case.
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "nl", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "nl");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_nl"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "en".
        /// </summary>
        private void menuViewLanguagesEnglish_Click(Object sender, RoutedEventArgs e)
        {
            // An empty or missing INI value does not match "en", so choosing English on a fresh
            // user file still writes "en" and shows the hint.
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "en", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "en");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_en"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "fr".
        /// </summary>
        private void menuViewLanguagesFrench_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "fr", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "fr");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_fr"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "de".
        /// </summary>
        private void menuViewLanguagesGerman_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "de", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "de");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_de"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "hu".
        /// </summary>
        private void menuViewLanguagesHungarian_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "hu", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "hu");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_hu"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "it".
        /// </summary>
        private void menuViewLanguagesItalian_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "it", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "it");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_it"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "ja".
        /// </summary>
        private void menuViewLanguagesJapanese_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "ja", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "ja");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_ja"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "ko".
        /// </summary>
        private void menuViewLanguagesKorean_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "ko", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "ko");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_ko"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "pl".
        /// </summary>
        private void menuViewLanguagesPolish_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "pl", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "pl");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_pl"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "pt".
        /// </summary>
        private void menuViewLanguagesPortuguese_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "pt", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "pt");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_pt"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "ru".
        /// </summary>
        private void menuViewLanguagesRussian_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "ru", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "ru");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_ru"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "sl".
        /// </summary>
        private void menuViewLanguagesSlovene_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "sl", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "sl");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_sl"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "sr".
        /// </summary>
        private void menuViewLanguagesSerbian_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "sr", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "sr");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_sr"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "es".
        /// </summary>
        private void menuViewLanguagesSpanish_Click(Object sender, RoutedEventArgs e)
        {
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "es", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "es");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_es"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        /// <summary>
        /// Same steps as the handlers above, with the language code "tr".
        /// </summary>
        private void menuViewLanguagesTurkish_Click(Object sender, RoutedEventArgs e)
        {
            // Like every other language handler here, the stored value is the lowercase two-letter
            // code, and the check ignores case.
            if (String.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User,
                                                    IniFile.INI_SECTION.GUI,
                                                    "Language",
                                                    String.Empty), "tr", true) == 0)
            {
                return;
            }

            IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                IniFile.INI_SECTION.GUI,
                                "Language",
                                "tr");

            MessageBox.Show(this,
                            (String)Application.Current.FindResource("MessageBox_Text_Hint_ReportTemplate_LanguageChange_tr"),
                            Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        #endregion // EVENT HANDLER -> LANGUAGE CHANGE

        #region EVENT HANDLER -> TOOLS

        /// <summary>
        /// Runs every time the Tools submenu opens, so the upload item always reflects the current
        /// value of _IsServiceMode rather than the value at startup.
        /// </summary>
        private void menuTools_SubmenuOpened(Object sender, RoutedEventArgs e)
        {
            // Outside service mode the upload item stays visible but cannot be clicked, so
            // menuToolsUpload_Click is reachable only in service mode.
            menuToolsUpload.IsEnabled = this._IsServiceMode;
        }

        /// <summary>
        /// Generates nothing itself; it only enables the PDF generation button so the user can
        /// start it from there.
        /// </summary>
        private void menuToolsPrintEmpty_Click(Object sender, RoutedEventArgs e)
        {
            tbGeneratePdf.IsEnabled = true;
        }

        /// <summary>
        /// Opens the update check dialog and, after it closes, may store the newly offered version
        /// as ignored and remove the new-version menu item.
        /// </summary>
        private void menuToolsUpdates_Click(Object sender, RoutedEventArgs e)
        {
            // The using block disposes the dialog only after its controls have been read below, so
            // the reads must stay inside the block.
            using (CheckForUpdatesDlg dlg = new CheckForUpdatesDlg(Title,
                                                                    App.IniFileValues.IniFile_Common,
                                                                    App.IniFileValues.IniFile_User))
            {
                // DIALOG
                dlg.Owner = this;
                // ShowDialog blocks until the user closes the dialog, so the checks below see the
                // final state of its controls.
                dlg.ShowDialog();

                // GET FLAG
                if (dlg.chkIgnore.Visibility == Visibility.Visible)
                {
                    // The ignore flag is stored only when the box is checked and the new version
                    // label differs from the current one, ignoring case. For example, with a new
                    // version of "2.1" and a current version of "2.0" the new version is written;
                    // with both at "2.1" nothing is written.
                    if (dlg.chkIgnore.IsChecked.Value == true &&
                        String.Compare(dlg.labVersionNew.Content.ToString(), dlg.labVersionCurrent.Content.ToString(), true) != 0 )

                    {
                        // Writes the offered version text under the UPDATE section key "Ignore",
                        // replacing any version ignored earlier.
                        IniFile.WriteToIni(App.IniFileValues.IniFile_User,
                                            IniFile.INI_SECTION.UPDATE,
                                            "Ignore",
                                            dlg.labVersionNew.Content.ToString());

                        // REMOVE MENU ITEM
                        if (this.menuMain.Items.Contains(this.menuNewVersion) == true)
                        {
                            // The Contains check limits removal to the case where the new-version
                            // item is still in the main menu, for example when it was already
                            // removed by an earlier ignore in the same session.
                            this.menuMain.Items.Remove(this.menuNewVersion);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// opens a new wnd to select measurements from data folder with .wav
        /// ask user if he really wants to upload
        /// uploads the wav AND sndA200 file to the server
        /// </summary>
        private void menuToolsUpload_Click(Object sender, RoutedEventArgs e)
        {
            // Lets the user pick measurements from the data folder. The upload starts only if the
            // dialog is accepted and the user then confirms.
            using (SelectMeasurementToOpenDlg dlg = new SelectMeasurementToOpenDlg(Title,
                                                                                    App.IniFileValues.IniFile_User))
            {
                // Connects this window's handler to the dialog's AskWavFileIsOpenEvent before the
                // dialog is shown, so the dialog can raise the event while it is open.
                dlg.AskWavFileIsOpenEvent += new SelectMeasurementToOpenDlg.AskWavFileIsOpenHandler(this.selectMeasurementToOpenDlg_AskWavFileIsOpenEvent);
                dlg.Owner = this;
                // ShowDialog returns a nullable bool; only an explicit true, meaning the dialog
                // was accepted, leads to the confirmation question.
                if (dlg.ShowDialog().Value == true)
                {
                    // Answering No here closes the flow without building a file list or uploading
                    // anything.
                    if (MessageBox.Show(this,
                                         (String)Application.Current.FindResource("MessageBox_Text_Ask_Measurements_Upload"),
                                         Title,
                                         MessageBoxButton.YesNo,
                                         MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // DETERMINATE DICT. RECORDING FILES
                        Dictionary<String, String> dictOfWavFiles = new Dictionary<String, String>();

                        // Every selected row is handled. Rows without a wav file name, or whose
                        // file is missing or does not end in ".wav", add nothing to the
                        // dictionary.
                        foreach (SelectMeasurementToOpenDlg.MeasurementFile measurementFile in dlg.lvData.SelectedItems)
                        {
                            // The dialog supplies only a file name, which is made into a full path
                            // below.
                            String wavFileName = measurementFile.WavFile;
                            if (String.IsNullOrEmpty(wavFileName) == false)
                            {
                                // The name is joined to the shared data folder, so the upload
                                // reads files from that folder and nowhere else.
                                String wavFile = Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES,
                                                             wavFileName);
                                // ADD TO DICTIONARY (RECORDING)
                                if (File.Exists(wavFile) == true &&
                                    wavFile.ToLower().EndsWith(".wav") == true)
                                {
                                    // The key is the full path and the value is its MIME type,
                                    // which ExecUploadOfFiles hands on to UploadJob.
                                    dictOfWavFiles.Add(wavFile, "audio/wav");

                                    // The companion file path is derived from the wav path and
                                    // added only if the file exists, so a recording without one is
                                    // still uploaded alone.
                                    String sndFile = WavAnalyzer.GetA200SndFromWavFileName(wavFile);
                                    if (File.Exists(sndFile) == true)
                                    {
                                        dictOfWavFiles.Add(sndFile, "text/plain");
                                    }

                                    // The second companion file is added only if it exists and is
                                    // not already a key. If two selected recordings map to the
                                    // same file, it goes into the dictionary once and is uploaded
                                    // once.
                                    String svmFile = WavAnalyzer.GetC200SvmFromWavFileName(wavFile);
                                    if (File.Exists(svmFile) == true &&
                                        dictOfWavFiles.ContainsKey(svmFile) == false)
                                    {
                                        // This file is sent with a generic binary MIME type,
                                        // unlike the text type used for the file added above.
                                        dictOfWavFiles.Add(svmFile, "application/octet-stream");
                                    }
                                }
                            }
                        }

                        // UPLOAD .WAV/.A200SND-FILES
                        ExecUploadOfFiles(dictOfWavFiles);
                    }
                }
            }
        }

        /// <summary>
        /// HANDLED WHILE UPLOADING THE WAV AND SNDA200 FILE TO THE SERVER
        /// </summary>
        private void ExecUploadOfFiles(Dictionary<String, String> dictOfUploadFiles)
        {
            // A null or empty dictionary returns before any dialog is shown, so selecting only
            // rows with no usable wav file uploads nothing and shows no message.
            if (dictOfUploadFiles == null ||
                dictOfUploadFiles.Count < 1)
            {
                return;
            }

            // DIALOG WITH PROGRESS
            Exception errorOfUpload = null;
            // Execute runs the lambda behind a progress dialog owned by this window and returns a
            // result that carries the Cancelled and OperationFailed flags checked below. The
            // lambda copies the job's error into the captured local, so the error is visible here
            // once the dialog has closed.
            ProgressDialogResult resultOfUpload = ProgressDialog.Execute(this, "Uploading selected measurements ...", () =>
            {
                // UploadJob reports problems by leaving an exception in errorOfUpload, and that
                // value is kept for the check after the dialog closes.
                UploadJob uploadJob = new UploadJob { dictOfUploadFiles = dictOfUploadFiles }; uploadJob.UploadFiles(); errorOfUpload = uploadJob.errorOfUpload;

            }, new ProgressDialogSettings(true, true, false));

            // CHECK WAS DIALOG CANCELLED
            if (resultOfUpload.Cancelled == true)
            {
                // A cancelled run shows only this warning, and the return skips the failure and
                // success checks that follow.
                MessageBox.Show(this,
                                "Upload cancelled!",
                                Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                return;
            }

            // CHECK WAS OPERATION SUCCESSFUL
            if (resultOfUpload.OperationFailed == true || errorOfUpload != null)
            {
                // When the dialog reports failure and the job also left an error, both boxes are
                // shown one after the other, the generic one first.
                if (resultOfUpload.OperationFailed == true)
                {
                    MessageBox.Show(this,
                                    "Upload failed!",
                                    Title,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }

                // The job's exception message is shown as is, so its text decides what the user
                // reads.
                if (errorOfUpload != null)
                {
                    MessageBox.Show(this,
                                    errorOfUpload.Message,
                                    Title,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                    // Ends the handler after the error message; without it control would simply
                    // reach the end of the method anyway, since the success message sits in the
                    // else branch.
                    return;
                }
            }
            else
            {
                // Shown only when the run was not cancelled, did not fail and left no error.
                MessageBox.Show(this,
                                "Measurements successfully uploaded.",
                                Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);
            }
        }

        #endregion // EVENT HANDLER -> TOOLS
    }
}
