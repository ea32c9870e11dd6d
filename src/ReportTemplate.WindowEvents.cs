using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    internal sealed partial class ReportTemplate : System.Windows.Window
    {
        /// <summary>
        /// The digits typed last, at most as many as SERVICE_MODE_NUMBER has.
        /// </summary>
        private string _ServiceModeKeys = string.Empty;

        /// <summary>
        /// The report content takes its labels and A200 value texts from the program's resources;
        /// set before the first WavFileContent, which a field initializer already creates.
        /// </summary>
        static ReportTemplate()
        {
            UC.Window.ReportTemplate.WavFileContent.FindResource = key => Application.Current.TryFindResource(key) as string;
        }

        #region Window events

        /// <summary>
        /// Runs once the window is first shown: the first-use wizard, the start hint and the
        /// background check of the setup XML (new version, notice, expiry).
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (this._FirstUse)
            {
                this.do_menuDataFirstUse_Click(isFirstUse: true);
            }

            if (0 == string.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints101", bool.TrueString), bool.TrueString, true))
            {
                this.menuHelpShowHint_Click(this, new RoutedEventArgs());
            }

            this._Bgw_NewVersion = new BackgroundWorker();
            this._Bgw_NewVersion.WorkerReportsProgress = true;
            this._Bgw_NewVersion.DoWork += _Bgw_NewVersion_DoWork;
            this._Bgw_NewVersion.ProgressChanged += _Bgw_NewVersion_ProgressChanged;
            this._Bgw_NewVersion.RunWorkerCompleted += _Bgw_NewVersion_RunWorkerCompleted;
            this._Bgw_NewVersion.RunWorkerAsync();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WindowManager.WriteWindowPos(this, App.IniFileValues.IniFile_User, this.GetType().Name);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Typing SERVICE_MODE_NUMBER anywhere in the window switches service mode on. Any key other
        /// than a digit starts the sequence again.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this._IsServiceMode)
            {
                return;
            }

            int digit = -1;
            if (e.Key >= Key.D0 && e.Key <= Key.D9) digit = e.Key - Key.D0;
            else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) digit = e.Key - Key.NumPad0;

            this._ServiceModeKeys = digit < 0 ? string.Empty : this._ServiceModeKeys + digit;
            if (this._ServiceModeKeys.Length > SERVICE_MODE_NUMBER.Length)
            {
                this._ServiceModeKeys = this._ServiceModeKeys.Substring(1);
            }

            if (this._ServiceModeKeys == SERVICE_MODE_NUMBER)
            {
                this._IsServiceMode = true;
                this.SetServiceMode();
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region File list

        /// <summary>
        /// Takes the design-time template entry out of the file list. With showNoFilesFound the
        /// "no files" entry is put first when it is missing.
        /// </summary>
        private void RemoveNewFileUI(bool showNoFilesFound)
        {
            this.stackPanelScrollViewerFiles.Children.Remove(this.ucFileWavEntryTemplate);

            if (showNoFilesFound && !this.stackPanelScrollViewerFiles.Children.Contains(this.ucNoFilesFoundEntry))
            {
                this.stackPanelScrollViewerFiles.Children.Insert(0, this.ucNoFilesFoundEntry);
            }
        }

        /// <summary>
        /// Sorts the entries and stores order and field in the user INI.
        /// </summary>
        private void SortFileEntries(SORT_ORDER order, SORT_FIELD field)
        {
            this.SortFileEntries(order, field, true);
        }

        /// <summary>
        /// Puts the file entries in the given order behind any other child of the list; with
        /// writeToIni, order and field are stored in the user INI.
        /// </summary>
        private void SortFileEntries(SORT_ORDER order, SORT_FIELD field, bool writeToIni)
        {
            IEnumerable<FileWavEntry> sorted = this.stackPanelScrollViewerFiles.Children.OfType<FileWavEntry>().ToList();

            if (field == SORT_FIELD.FILENAME)
            {
                sorted = sorted.OrderBy(entry => entry.FileOfWav_FileName, StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                sorted = sorted.OrderBy(entry => this._DictOfWavFileContent.TryGetValue(entry.FileOfWav_FileName, out UC.Window.ReportTemplate.WavFileContent wfc) && wfc.WavAnalyzer != null
                                                 ? wfc.WavAnalyzer.StartDateTime
                                                 : DateTime.MinValue);
            }

            if (order == SORT_ORDER.DESC)
            {
                sorted = sorted.Reverse();
            }

            foreach (FileWavEntry entry in sorted.ToList())
            {
                this.stackPanelScrollViewerFiles.Children.Remove(entry);
                this.stackPanelScrollViewerFiles.Children.Add(entry);
            }

            if (writeToIni)
            {
                this.WriteSortingOrderToIni(order);
                this.WriteSortingFieldToIni(field);
            }
        }

        #endregion

        #region Reading from device

        /// <summary>
        /// Reopens a measurement already stored in the data folder: the checked device file the
        /// analyzer was read from goes through DeviceReadingState as an already stored file, which
        /// also deletes its original when the user asked for it.
        /// </summary>
        private void tbMeasurementOpenFile_Click_Generate(WavAnalyzer wavAnalyzer, ConnectedDevicesDlg dlgConnectedDevicesDlg, string progressResult, bool isNew, bool deleteNotOpenExistingFiles)
        {
            foreach (ConnectedDevicesDlg.LvFileItem item in (IEnumerable<ConnectedDevicesDlg.LvFileItem>)dlgConnectedDevicesDlg.lvFiles.ItemsSource)
            {
                if (item.IsSelected && item.WavAnalyzer != null && string.Equals(item.FileFullPath, wavAnalyzer.FileOfWav, StringComparison.OrdinalIgnoreCase))
                {
                    this.ProcessDeviceFile(dlgConnectedDevicesDlg, item, true, deleteNotOpenExistingFiles);
                    return;
                }
            }
        }

        /// <summary>
        /// A new device file the user confirmed in MeasurementDataDlg is copied into the data
        /// folder (the only place the dialog offers), listed and given its database record by
        /// DeviceReadingState; with "close after download" ticked it is closed again at once.
        /// </summary>
        private void FileMoveOk(bool isOk, ComboBox comboBoxPathWhereToMoveFile, ConnectedDevicesDlg dlgConnectedDevicesDlg, ConnectedDevicesDlg.LvFileItem lvFileItem)
        {
            if (isOk)
            {
                this.ProcessDeviceFile(dlgConnectedDevicesDlg, lvFileItem, false, false);
                if (((MeasurementDataDlg)System.Windows.Window.GetWindow(comboBoxPathWhereToMoveFile)).checkBox_CloseAfterDownload.IsChecked == true)
                {
                    this.DoCloseOrDeleteFilesOfDevice(System.IO.Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, lvFileItem.File), true, false, false);
                }
            }
        }

        private void ProcessDeviceFile(ConnectedDevicesDlg dlgConnectedDevicesDlg, ConnectedDevicesDlg.LvFileItem lvFileItem, bool isStored, bool deleteNotOpenExistingFiles)
        {
            DeviceReadingState state = new DeviceReadingState();
            state.dlgConnectedDevicesDlg = dlgConnectedDevicesDlg;
            state.reportTemplate = this;
            state.openExistingFiles = isStored;
            state.deleteNotOpenExistingFiles = deleteNotOpenExistingFiles;
            state.dictOfSelectedLvFileItems = new Dictionary<ConnectedDevicesDlg.LvFileItem, bool>() { { lvFileItem, isStored } };
            state.ProcessSelectedFiles();
        }

        #endregion
    }
}
