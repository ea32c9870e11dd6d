/*
 * Handles the report window's Tools, View and Help menu commands, its toolbar buttons and the
 * list-view preview button, and reads and writes settings in the user or common INI file through
 * IniFile. The options handler fills the options dialog from stored values. When the dialog is
 * confirmed, it writes each choice back and shows the unit and graphics choices in the status bar.
 * The stored toolbar size is written by the size handlers and read back by the hint sequence to
 * place its dialogs. At start-up, parsing fills _SewBusParameter and then _DictOfSerialNrs, which
 * the preview handler passes to the wav viewer. Opening measurements builds entries, adds rows to
 * lvFiles, re-sorts them and scrolls to the last entry found in _DictOfUcFileWavEntry.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;

using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using LvFileItem = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ConnectedDevicesDlg.LvFileItem;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    /// <summary>
    /// report window
    /// </summary>
    internal sealed partial class ReportTemplate : System.Windows.Window
    {
        #region MENUE - TOOLS

        /// <summary>
        /// Fills the options dialog from the INI files and writes the choices back only when the
        /// dialog returns true, so a cancelled dialog changes no setting and no status bar text.
        /// </summary>
        private void menuToolsOptions_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the common INI path, the window title and the current PDF path,
            // and the using block disposes it when the handler ends.
            using (OptionsDlg dlg = new OptionsDlg(App.IniFileValues.IniFile_Common, this.Title, App.PathToStorePdf))
            {
                // The stored unit system is matched ignoring case: "metrisch" or "metric"
                // pre-selects metric, "inch" pre-selects inch, and anything else pre-selects
                // automatic, including "auto", an empty value or an unknown word.
                string unitSystem = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "UnitSystem", "auto");
                if (!string.IsNullOrEmpty(unitSystem) && (string.Compare(unitSystem, "metrisch", true) == 0 || string.Compare(unitSystem, "metric", true) == 0))
                {
                    dlg.rbUnitsMetric.IsChecked = true;
                }
                else if (!string.IsNullOrEmpty(unitSystem) && string.Compare(unitSystem, "inch", true) == 0)
                {
                    dlg.rbUnitsInch.IsChecked = true;
                }
                else
                {
                    dlg.rbUntisAutomatic.IsChecked = true;
                }

                // Filled is stored as bool text and compared with true.ToString() ignoring case,
                // so "true" or "True" selects filled, while any other text or an empty value
                // selects not filled.
                string graphicFilled = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GRAPHICS, "Filled", false.ToString());
                if (!string.IsNullOrEmpty(graphicFilled))
                {
                    if (string.Compare(graphicFilled, true.ToString(), true) == 0)
                    {
                        dlg.rbGraphicsFilled.IsChecked = true;
                    }
                    else
                    {
                        dlg.rbGraphicsNotFilled.IsChecked = true;
                    }
                }
                else
                {
                    dlg.rbGraphicsNotFilled.IsChecked = true;
                }

                dlg.Owner = this;
                if (dlg.ShowDialog().Value)
                {
                    // The PDF path is stored only if it names an existing directory; an empty or
                    // missing path leaves the stored value unchanged.
                    if (!string.IsNullOrEmpty(dlg.txtPdf.Text))
                    {
                        if (Directory.Exists(dlg.txtPdf.Text))
                        {
                            IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.PDF, "Path", dlg.txtPdf.Text);
                            App.PathToStorePdf = dlg.txtPdf.Text;
                        }
                    }

                    // At most one unit branch runs. It sets _KindOfMeasSystem, stores the same
                    // lowercase word the setup comparison above accepts, and shows the matching
                    // resource text; automatic uses the short text resource.
                    if (dlg.rbUnitsMetric.IsChecked.Value)
                    {
                        _KindOfMeasSystem = UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM.METRIC;
                        IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "UnitSystem", "metric");
                        statusBarItemTextBlockUnitSystem.Text = (string)Application.Current.FindResource("OptionsDlg_rbUnitsMetric_Content");
                    }
                    else if (dlg.rbUnitsInch.IsChecked.Value)
                    {
                        _KindOfMeasSystem = UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH;
                        IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "UnitSystem", "inch");
                        statusBarItemTextBlockUnitSystem.Text = (string)Application.Current.FindResource("OptionsDlg_rbUnitsInch_Content");
                    }
                    else if (dlg.rbUntisAutomatic.IsChecked.Value)
                    {
                        _KindOfMeasSystem = UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM.AUTO;
                        IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "UnitSystem", "auto");
                        statusBarItemTextBlockUnitSystem.Text = (string)Application.Current.FindResource("OptionsDlg_rbUnitsAutomatic_Content_Short");
                    }

                    // The stored true.ToString() or false.ToString() round-trips through the
                    // case-insensitive comparison used when the dialog is filled.
                    if (dlg.rbGraphicsFilled.IsChecked.Value)
                    {
                        IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GRAPHICS, "Filled", true.ToString());
                        statusBarItemTextBlockGraphicsFilled.Text = (string)Application.Current.FindResource("OptionsDlg_rbGraphicsFilled_Content");
                    }
                    else if (dlg.rbGraphicsNotFilled.IsChecked.Value)
                    {
                        IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GRAPHICS, "Filled", false.ToString());
                        statusBarItemTextBlockGraphicsFilled.Text = (string)Application.Current.FindResource("OptionsDlg_rbGraphicsNotFilled_Content");
                    }

                    // Both objects are refreshed on every confirmed dialog, whether or not any
                    // setting changed.
                    App.IniFileValues.NetworkCredentials.Refresh();
                    App.IniFileValues.Proxy.Refresh();

                    // Unlike the radio groups, this checkbox is written on every confirmed dialog,
                    // and to the common INI file rather than the user one.
                    _UseMediaPlayer = dlg.chkUseMediaPlayer.IsChecked.Value;
                    IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.WAV, "UseMediaPlayer", _UseMediaPlayer.ToString());

                    // The first checked radio button decides the X-UA-Compatible value in the MAPS
                    // section. The last choice writes an empty string, and with none checked
                    // nothing is written.
                    if (dlg.rbIE10.IsChecked.Value)
                    {
                        IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.MAPS, "X-UA-Compatible", "IE=10");
                    }
                    else if (dlg.rbEmulateIE10.IsChecked.Value)
                    {
                        IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.MAPS, "X-UA-Compatible", "IE=EmulateIE10");
                    }
                    else if (dlg.rbIE11.IsChecked.Value)
                    {
                        IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.MAPS, "X-UA-Compatible", "IE=11");
                    }
                    else if (dlg.rbEmulateIE11.IsChecked.Value)
                    {
                        IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.MAPS, "X-UA-Compatible", "IE=EmulateIE11");
                    }
                    else if (dlg.rbEdge.IsChecked.Value)
                    {
                        IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.MAPS, "X-UA-Compatible", string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes both check marks each time the submenu opens, using one toolbar button's
        /// width as the reference. If that width matches neither size, both items stay unchecked.
        /// </summary>
        private void menuViewToolbar_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            menuViewToolbarSmall.IsChecked = false;
            menuViewToolbarLarge.IsChecked = false;

            if (tbMeasurementReadFromDevice.Width == (int)TOOLBAR_SIZE.SMALL)
            {
                menuViewToolbarSmall.IsChecked = true;
            }
            if (tbMeasurementReadFromDevice.Width == (int)TOOLBAR_SIZE.LARGE)
            {
                menuViewToolbarLarge.IsChecked = true;
            }
        }

        /// <summary>
        /// Applies the size first and then stores the enum name, such as "SMALL". The hint
        /// placement code compares that text with "LARGE".
        /// </summary>
        private void menuViewToolbarSmall_Click(object sender, RoutedEventArgs e)
        {
            SetToolbarSize(TOOLBAR_SIZE.SMALL);
            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.SMALL.ToString());
        }

        private void menuViewToolbarLarge_Click(object sender, RoutedEventArgs e)
        {
            SetToolbarSize(TOOLBAR_SIZE.LARGE);
            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString());
        }

        /// <summary>
        /// Uses the enum's integer value as both width and height, so each listed button becomes a
        /// square of that many device-independent units. A button left out of this list keeps its
        /// old size.
        /// </summary>
        private void SetToolbarSize(TOOLBAR_SIZE size)
        {
            tbMeasurementReadFromDevice.Width = (int)size;
            tbMeasurementReadFromDevice.Height = (int)size;

            tbMeasurementEdit.Width = (int)size;
            tbMeasurementEdit.Height = (int)size;

            tbMeasurementPlayWav.Width = (int)size;
            tbMeasurementPlayWav.Height = (int)size;

            tbMeasurementOpenFile.Width = (int)size;
            tbMeasurementOpenFile.Height = (int)size;

            tbFilesSortingAsc.Width = (int)size;
            tbFilesSortingAsc.Height = (int)size;

            tbFilesSortingDesc.Width = (int)size;
            tbFilesSortingDesc.Height = (int)size;

            tbMeasurementCloseFile.Width = (int)size;
            tbMeasurementCloseFile.Height = (int)size;

            tbZoomIn.Width = (int)size;
            tbZoomIn.Height = (int)size;

            tbZoomOut.Width = (int)size;
            tbZoomOut.Height = (int)size;

            tbGeneratePdf.Width = (int)size;
            tbGeneratePdf.Height = (int)size;

            tbDataLogo.Width = (int)size;
            tbDataLogo.Height = (int)size;

            tbDataSenderAddress.Width = (int)size;
            tbDataSenderAddress.Height = (int)size;

            tbDataCustomer.Width = (int)size;
            tbDataCustomer.Height = (int)size;

            tbDataNotice.Width = (int)size;
            tbDataNotice.Height = (int)size;

            tbDataSignature.Width = (int)size;
            tbDataSignature.Height = (int)size;
        }

        /// <summary>
        /// Shows the hint dialogs one after another. Each dialog's ShowNext decides whether the
        /// chain continues, so one that returns false ends the sequence.
        /// </summary>
        private void menuHelpShowHint_Click(object sender, RoutedEventArgs e)
        {
            // showHint starts true. A non-empty stored value is parsed with Convert.ToBoolean,
            // which accepts true or false in any case and throws on other text.
            bool showHint = true;
            string strShowHint = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints101", true.ToString());
            if (!string.IsNullOrEmpty(strShowHint))
            {
                showHint = Convert.ToBoolean(strShowHint);
            }
            // Because this starts true, the first hint dialog is always shown when the menu item
            // is chosen.
            bool showNextHintDlg = true;

            if (showNextHintDlg)
            {
                using (UC.Window.HintDialogs.HintDlg101 dlg = new UC.Window.HintDialogs.HintDlg101(showHint))
                {
                    dlg.Owner = this;
                    // Positions are offsets from this window's top-left corner. When the stored
                    // size is LARGE, which is also the default passed to the read, the dialog
                    // moves further: 30 and 55 become 45 and 65.
                    dlg.Left = this.Left + 30;
                    dlg.Top = this.Top + 55;
                    if (IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString()).Equals(TOOLBAR_SIZE.LARGE.ToString()))
                    {
                        dlg.Left += 15;
                        dlg.Top += 10;
                    }
                    dlg.ShowDialog();
                    showNextHintDlg = dlg.ShowNext;
                    // The first three dialogs all write their show-at-startup state to
                    // ShowHints101, so the last one shown decides the stored value. A null
                    // checkbox state writes an empty string, which the read above turns into true.
                    IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints101", dlg.chkShowAtStartup.IsChecked.ToString());
                }
            }

            if (showNextHintDlg)
            {
                using (UC.Window.HintDialogs.HintDlg102 dlg = new UC.Window.HintDialogs.HintDlg102(showHint))
                {
                    dlg.Owner = this;
                    // Anchored to the window's right edge: at Left 100 with Width 1200, the
                    // dialog's Left is 100 + 1200 - 350 - 10 = 940.
                    dlg.Left = this.Left + this.Width - 350 - 10;
                    dlg.Top = this.Top + 365;
                    if (IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString()).Equals(TOOLBAR_SIZE.LARGE.ToString()))
                    {
                        dlg.Top += 15;
                    }
                    dlg.ShowDialog();
                    showNextHintDlg = dlg.ShowNext;
                    IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints101", dlg.chkShowAtStartup.IsChecked.ToString());
                }
            }

            if (showNextHintDlg)
            {
                using (UC.Window.HintDialogs.HintDlg103 dlg = new UC.Window.HintDialogs.HintDlg103(showHint, true))
                {
                    dlg.Owner = this;
                    dlg.Left = this.Left + 155;
                    dlg.Top = this.Top + 55;
                    if (IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString()).Equals(TOOLBAR_SIZE.LARGE.ToString()))
                    {
                        dlg.Left += 65;
                        dlg.Top += 10;
                    }
                    dlg.ShowDialog();
                    showNextHintDlg = dlg.ShowNext;
                    IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints101", dlg.chkShowAtStartup.IsChecked.ToString());
                }
            }

            if (showNextHintDlg)
            {
                // The file hints appear only when the files panel has children,
                // ucFileWavEntryTemplate is set, and the first child is not the
                // ucNoFilesFoundEntry placeholder.
                if (stackPanelScrollViewerFiles.Children.Count > 0)
                {
                    if (ucFileWavEntryTemplate != null && stackPanelScrollViewerFiles.Children[0] != ucNoFilesFoundEntry)
                    {
                        using (UC.Window.HintDialogs.HintDlg201 dlg = new UC.Window.HintDialogs.HintDlg201())
                        {
                            // ShowHints201 is set to false before the dialog appears, so this hint
                            // counts as seen whatever the user does in it. ShowHints401 below is
                            // handled the same way.
                            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints201", false.ToString());
                            dlg.Owner = this;
                            dlg.Left = this.Left + 162;
                            dlg.Top = this.Top + 235;
                            if (IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString()).Equals(TOOLBAR_SIZE.LARGE.ToString()))
                            {
                                dlg.Top += 15;
                            }
                            dlg.ShowDialog();
                            showNextHintDlg = dlg.ShowNext;
                        }
                        if (showNextHintDlg)
                        {
                            using (UC.Window.HintDialogs.HintDlg401 dlg = new UC.Window.HintDialogs.HintDlg401())
                            {
                                IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints401", false.ToString());
                                dlg.Owner = this;
                                // Places the dialog right of the two left columns, the splitter
                                // and eight toolbar buttons. For example, columns 200 and 300,
                                // splitter 5 and button width 32 give 200 + 300 + 5 + 256 = 761
                                // from the window's left.
                                dlg.Left = this.Left + colDefGridMainTopLeft1.Width.Value + colDefGridMainTopLeft2.Width.Value + gridSplitterMainTopLeft.Width + (8 * tbGeneratePdf.Width);
                                dlg.Top = this.Top + 60;
                                if (IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString()).Equals(TOOLBAR_SIZE.LARGE.ToString()))
                                {
                                    dlg.Top += 10;
                                }
                                dlg.ShowDialog();
                            }
                        }
                    }
                }
            }
        }

        private void menuHelpInfoAbout_Click(object sender, RoutedEventArgs e)
        {
            InfoAboutDlg dlg = new InfoAboutDlg(this.Title, App.Version);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void menuNewVersion_Click(object sender, RoutedEventArgs e)
        {
            // Passes menuToolsUpdates as sender, so the updates handler runs as if that menu item
            // had been clicked.
            menuToolsUpdates_Click(menuToolsUpdates, new RoutedEventArgs());
        }

        #endregion MENUE - TOOLS

        #region Start
        /// <summary>
        /// Reads a "SewBus" start-up argument of the form SN#DN#V into _SewBusParameter. It then
        /// registers the SN value as a device in _DictOfSerialNrs unless that key is already there.
        /// </summary>
        private void GetSewBusAppParameter()
        {
            if (App.ArgsContains("SewBus"))
            {
                // The key match ignores case, and only the first matching argument is used because
                // every path out of a match breaks the loop.
                foreach (KeyValuePair<string, string> kv in App.StartUpArguments)
                {
                    if (string.Compare(kv.Key, "SewBus", true) == 0)
                    {
                        // StringSplitOptions.None keeps empty parts: "A1#" gives two values with
                        // the second empty, and "A1##5" gives an empty DN and a V of "5".
                        string[] values = kv.Value.Split(new string[] { "#" }, StringSplitOptions.None);
                        if (values.Length == 0)
                        {
                            break;
                        }
                        // If the first part fails the device prefix check, nothing is added here
                        // and no device is registered below.
                        if (!JalnolinBus.IsDevicePrefixValid(values[0]))
                        {
                            break;
                        }

                        // All three keys are added with empty DN and V first, so DN and V exist
                        // even when the argument has fewer parts. The optional parts then
                        // overwrite them.
                        _SewBusParameter.Add("SN", values[0]);
                        _SewBusParameter.Add("DN", string.Empty);
                        _SewBusParameter.Add("V", string.Empty);

                        if (values.Length > 1)
                        {
                            _SewBusParameter["DN"] = values[1];
                        }
                        if (values.Length > 2)
                        {
                            _SewBusParameter["V"] = values[2];
                        }
                        break;
                    }
                }
            }

            // All three keys are always added together above; without a version the constructor
            // with the serial number alone is used. A serial number that is already known is not
            // replaced.
            if (_SewBusParameter.ContainsKey("SN"))
            {
                if (!_DictOfSerialNrs.ContainsKey(_SewBusParameter["SN"]))
                {
                    if (!_SewBusParameter.ContainsKey("DN") || !_SewBusParameter.ContainsKey("V") || string.IsNullOrEmpty(_SewBusParameter["V"]))
                    {
                        _DictOfSerialNrs.Add(_SewBusParameter["SN"], new JalnolinBus.EA20Device(_SewBusParameter["SN"]));
                    }
                    else
                    {
                        // The version text has its dots and commas removed before it is parsed.
                        // For example, "1.2.3" becomes 123. A non-numeric version throws.
                        _DictOfSerialNrs.Add(_SewBusParameter["SN"], new JalnolinBus.EA20Device(_SewBusParameter["SN"],
                            _SewBusParameter["DN"], Convert.ToUInt16(_SewBusParameter["V"].Replace(".", string.Empty).Replace(",", string.Empty))));
                    }
                }
            }
        }
        #endregion Start

        #region LISTVIEW EVENTS

        /// <summary>
        /// Finds the row that holds the clicked button, selects the matching list item and opens
        /// its file in the wav viewer. Results confirmed in the viewer are written back to the
        /// row's data item.
        /// </summary>
        private void __cellBtn_Preview_Click(object sender, RoutedEventArgs e)
        {
            ListViewItem lvi = lvFiles.ContainerFromElement((DependencyObject)sender) as ListViewItem;

            // select => the current one
            foreach (LvFileItem lvFileItem in (IEnumerable)lvFiles.ItemsSource)
            {
                // Matching compares File values only, so the first item with the same file name is
                // selected even when its Path differs.
                if (lvFileItem.File.Equals(((LvFileItem)lvi.DataContext).File))
                {
                    lvFiles.SelectedItem = lvFileItem;
                    break;
                }
            }

            // SelectedIndex stays -1 only when nothing was selected before and no item matched.
            if (lvFiles.SelectedIndex > -1)
            {
                string fileName = Path.Combine(((LvFileItem)lvi.DataContext).Path, ((LvFileItem)lvi.DataContext).File);
                if (File.Exists(fileName))
                {
                    bool useFilledGraphics = false;
                    bool useBlackOrWhiteGraphics = false;
                    // Both flag reads sit in a try block whose empty catch leaves a flag false
                    // when an exception occurs before it is set.
                    try
                    {
                        if ((string.Compare(true.ToString(), IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GRAPHICS, "Filled", false.ToString()), true) == 0))
                        {
                            useFilledGraphics = true;
                        }
                        // Black-or-white mode comes from the lowest bit of the chunk's Properties.
                        // Properties 5 (binary 101) sets the flag, while 4 (binary 100) leaves it
                        // false. The lookup key is the bare file name.
                        if (_DictOfWavFileContent.ContainsKey(Path.GetFileName(fileName)) && ((_DictOfWavFileContent[Path.GetFileName(fileName)].WavAnalyzer.Structure.WavStructure_C200_PCI0_Chunk.Properties & 1) == 1))
                        {
                            useBlackOrWhiteGraphics = true;
                        }
                    }
                    catch
                    {
                    }

                    // The viewer receives both INI paths, the -gps and -sn argument flags, the map
                    // settings, the two graphic flags, the shared serial-number dictionary and the
                    // full file path.
                    using (WavViewerDlg dlg = new WavViewerDlg(Title, App.IniFileValues.IniFile_Common, App.IniFileValues.IniFile_User,
                        App.ArgsContains("-gps"), App.ArgsContains("-sn"),
                        App.IniFileValues.SetHtmlFileToLocal.Value, App.IniFileValues.MapProvider.Value, useFilledGraphics, useBlackOrWhiteGraphics, _DictOfSerialNrs, fileName))
                    {
                        dlg.Owner = this;
                        dlg.ShowDialog();

                        // The row's result, serial number, coordinates and comment are overwritten
                        // only when all three checks pass. Otherwise the row keeps its earlier
                        // values.
                        if (dlg.IsOk_SerialNo && dlg.IsOk_GpsTransmitter1 && dlg.IsOk_GpsTransmitter2)
                        {
                            ((LvFileItem)lvi.DataContext).ProgressResult = FileWavEntry.PROGRESS_RESULT.OK;
                            ((LvFileItem)lvi.DataContext).SerialNr = dlg.SerialNr;
                            ((LvFileItem)lvi.DataContext).LatLon_SenderA = dlg.LatLon_Transmitter1;
                            ((LvFileItem)lvi.DataContext).LatLon_SenderB = dlg.LatLon_Transmitter2;
                            ((LvFileItem)lvi.DataContext).Comment = dlg.Comment;
                        }
                        // The local-HTML setting is updated in App.IniFileValues and the user INI
                        // only when the viewer changed it, so an unchanged value causes no write.
                        if (dlg.SetHtmlFileToLocal != App.IniFileValues.SetHtmlFileToLocal.Value)
                        {
                            App.IniFileValues.SetHtmlFileToLocal.Value = dlg.SetHtmlFileToLocal;
                            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.DATA, "SetHtmlFileToLocal", App.IniFileValues.SetHtmlFileToLocal.Value.ToString());
                        }
                    }

                }
            }
        }

        #endregion LISTVIEW EVENTS

        #region BODY - TOOLBAR - EVENTS

        #region Play Media Player
        /// <summary>
        /// Does nothing unless an entry was last chosen and it names a wav file.
        /// </summary>
        private void tbMeasurementPlayWav_Click(object sender, RoutedEventArgs e)
        {
            if ((_Last_UC_FileWavEntry != null) && !string.IsNullOrEmpty(_Last_UC_FileWavEntry.FileOfWav))
            {
                using (MediaPlayerDlg dlg = new MediaPlayerDlg(_Last_UC_FileWavEntry.FileOfWav))
                {
                    dlg.Owner = this;
                    dlg.ShowDialog();
                }
            }
        }
        #endregion Play Media Player

        #region Open Measurement - TOOLBAR EVENT
        /// <summary>
        /// Records the scroll viewer's height before the dialog opens. For each selected
        /// measurement not already open, it builds an entry and a list row, re-sorts, and then
        /// selects and scrolls to the last entry found.
        /// </summary>
        private void tbMeasurementOpenFile_Click(object sender, RoutedEventArgs e)
        {
            double actualHeight = scrollViewerFiles.ActualHeight;
            using (SelectMeasurementToOpenDlg dlg = new SelectMeasurementToOpenDlg(this.Title, App.IniFileValues.IniFile_User))
            {
                // The dialog uses this handler to ask whether a wav file is already open, and the
                // answer comes from _DictOfWavFileContent.
                dlg.AskWavFileIsOpenEvent += selectMeasurementToOpenDlg_AskWavFileIsOpenEvent;

                dlg.Owner = this;
                if (dlg.ShowDialog().Value)
                {
                    // The progress bar is shown while files load, and its earlier visibility is
                    // restored after the loop.
                    Visibility visibility = statusBarItemProgressBarProgress.Visibility;
                    statusBarItemProgressBarProgress.Visibility = Visibility.Visible;
                    DoEvents();

                    UC.FileWavEntry ucFileWavEntry = null;

                    foreach (SelectMeasurementToOpenDlg.MeasurementFile measurementFile in dlg.lvData.SelectedItems)
                    {
                        string fileOfWav = measurementFile.WavFile;
                        long pdfId = measurementFile.PdfId;
                        bool isFinshed = measurementFile.IsFinished;

                        if (!string.IsNullOrEmpty(fileOfWav))
                        {
                            // The open check uses the name as the dialog gives it, before it is
                            // combined with the data-files folder. A file missing from that folder
                            // is skipped without notice.
                            if (!_DictOfUcFileWavEntry.ContainsKey(fileOfWav))
                            {
                                fileOfWav = Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, fileOfWav);
                                if (File.Exists(fileOfWav))
                                {
                                    GenerateNewFileUI(fileOfWav, string.Empty, pdfId, false, true, 0);
                                    ((IList)lvFiles.ItemsSource).Add(new LvFileItem(Path.GetDirectoryName(fileOfWav), Path.GetFileName(measurementFile.WavFile)));
                                    // re-order after adding
                                    SortFileEntries(ReadSortingOrderFromIni(), ReadSortingFieldFromIni(), false);

                                    // The name is reduced back to the bare file name to find the
                                    // entry registered by GenerateNewFileUI. Only entries found
                                    // this way take IsPdf from the measurement's finished state.
                                    fileOfWav = Path.GetFileName(fileOfWav);
                                    if (_DictOfUcFileWavEntry.ContainsKey(fileOfWav))
                                    {
                                        ucFileWavEntry = _DictOfUcFileWavEntry[fileOfWav];
                                        ucFileWavEntry.IsPdf = isFinshed;
                                    }
                                    // The files label is updated after every added file from the
                                    // panel's child count.
                                    Set_LabelFiles_Content(this.stackPanelScrollViewerFiles.Children.Count);
                                }
                            }
                        }
                    }

                    // ucFileWavEntry holds the last entry found, so with several files opened only
                    // that one is selected and scrolled to. With none found, nothing changes.
                    if (ucFileWavEntry != null)
                    {
                        ucFileWavEntry.Select();
                        // Leaving the mouse is simulated so the selected entry shows the right
                        // color.
                        ucFileWavEntry_UC_MouseLeave(ucFileWavEntry); // Simulate the mouse leave(ing) to set the correct color
                        ScrollToEntry(ucFileWavEntry, actualHeight);
                    }

                    statusBarItemProgressBarProgress.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Finds the entry's index among the panel's children by comparing wav file names without
        /// regard to case. It then scrolls so the entry sits near the bottom of the visible area,
        /// with each entry taken as 150 units tall.
        /// </summary>
        private void ScrollToEntry(UC.FileWavEntry uc_FileWavEntry, double actualHeight)
        {
            if (uc_FileWavEntry == null)
            {
                return;
            }

            int posInList = -1;
            for (int i = 0; i < this.stackPanelScrollViewerFiles.Children.Count; i++)
            {
                if (string.Compare(uc_FileWavEntry.FileOfWav, ((UC.FileWavEntry)this.stackPanelScrollViewerFiles.Children[i]).FileOfWav, true) == 0)
                {
                    posInList = i;
                    break;
                }
            }

            if (posInList > -1)
            {
                double itemHeight = 150;
                // The offset is index times 150, minus the viewport height less one item. At index
                // 6 with a 450 viewport this gives 900 - 300 = 600, and Math.Min caps it at the
                // child count times 150. Early entries give a negative value, such as index 1
                // giving -150, which is passed on as it is.
                scrollViewerFiles.ScrollToVerticalOffset(Math.Min(stackPanelScrollViewerFiles.Children.Count * itemHeight, (posInList * itemHeight) - (actualHeight - itemHeight)));
            }
        }

        /// <summary>
        /// Returns false while no content dictionary exists. Otherwise it reports whether the name,
        /// as the dialog passes it, is a key.
        /// </summary>
        private bool selectMeasurementToOpenDlg_AskWavFileIsOpenEvent(string wavFile)
        {
            if (_DictOfWavFileContent == null)
            {
                return false;
            }
            else
            {
                return _DictOfWavFileContent.ContainsKey(wavFile);
            }
        }
        #endregion Open Measurement - TOOLBAR EVENT

        #region Close Measurement - TOOLBAR EVENT
        private void tbMeasurementCloseFile_Click(object sender, RoutedEventArgs e)
        {
            // Passes menuMeasurementCloseFile as sender, so the toolbar button and the menu item
            // close a file through the same handler.
            menuMeasurementCloseFile_Click(menuMeasurementCloseFile, new RoutedEventArgs());
        }
        #endregion Close Measurement - TOOLBAR EVENT

        #endregion BODY - TOOLBAR - EVENTS

   }
}
