/*
 * When the window has loaded, it asks its owner through the events for the user ini and the map
 * provider. It then scans each ready drive for the two configured folders and binds one LvFileItem
 * row per .wav file found, each row showing a running progress bar. Check analyses the rows one
 * after another on a worker thread and sets each row's result, serial number and transmitter
 * positions. After that, the serial number box and the OK button are filled in. A row's preview
 * button can overwrite the row with what WavViewerDlg confirms. OK unticks rows whose file could
 * not be analysed and closes with DialogResult true, after which the caller reads the ticked rows
 * and the option properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using PROGRESS_RESULT = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT;
using TYPE_OF_WAV = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Lists the measurement files on every ready drive that holds the folders named in the user
    /// ini ([AC200] A200Sounds, C200Data), checks each one like AddFileItems in the main window
    /// and lets the user tick the files to read.
    /// </summary>
    public partial class ConnectedDevicesDlg : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// Each handler returns a value that the owner supplies. They are all invoked with ?., so
        /// an unsubscribed event gives null, and the callers replace that null with a default:
        /// Google for the map provider, false for the local HTML page.
        /// </summary>
        public delegate string AskForIniFileCommonHandler();
        public delegate string AskForIniFileUserHandler();
        public delegate string AskForMapProviderHandler();
        public delegate bool AskToSetHtmlFileToLocalHandler();

        public event AskForIniFileCommonHandler AskForIniFileCommonEvent;
        public event AskForIniFileUserHandler AskForIniFileUserEvent;
        public event AskForMapProviderHandler AskForMapProviderEvent;
        public event AskToSetHtmlFileToLocalHandler AskToSetHtmlFileToLocalEvent;

        /// <summary>
        /// Parameters of a device on the bus. Only the key "SN" is read, and the dictionary may be
        /// null.
        /// </summary>
        private readonly Dictionary<string, string> _SewBusParameter;

        public ConnectedDevicesDlg(string title, bool isServiceMode, Dictionary<string, string> sewBusParameter, Dictionary<string, string> lastFwByDevicePrefix)
        {
            InitializeComponent();
            Title = title;
            _SewBusParameter = sewBusParameter;
        }

        public int CountOfCheckedFileItems
        {
            // Counts the ticked rows. This is 0 until Window_Loaded binds the list, and the cast
            // relies on ItemsSource being that list of LvFileItem.
            get { return lvFiles.ItemsSource == null ? 0 : ((IEnumerable<LvFileItem>)lvFiles.ItemsSource).Count(i => i.IsSelected); }
        }

        /// <summary>
        /// The serial number the stored names are generated from, and the one written into files
        /// without a serial number when ChangeSerialNoOnOk is set.
        /// </summary>
        public string FirstSerialNr { get { return txtSerialNr.Text.Trim(); } }

        /// <summary>
        /// True only when the box is ticked, so an indeterminate (null) check state reads as false.
        /// Window_Loaded presets the box from UsbDeleteFiles.
        /// </summary>
        public bool DeleteFilesOnOk { get { return chkDeleteFiles.IsChecked == true; } }

        public bool ChangeSerialNoOnOk { get { return chkChangeSerialNo.IsChecked == true; } }

        // The events are subscribed after the constructor, so the search starts here.
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Null when no handler is subscribed, and it is then passed on to every ini read below
            // as it is.
            string iniUser = AskForIniFileUserEvent?.Invoke();
            string mapProvider = AskForMapProviderEvent?.Invoke() ?? IniFile.MAP_PROVIDER.GOOGLE;

            // The box starts from the user ini, [DATA] UsbDeleteFiles, with a default of false.
            chkDeleteFiles.IsChecked = new IniFile.IniFileBoolean(iniUser, IniFile.INI_SECTION.DATA, "UsbDeleteFiles", false).Value;

            // Rows are collected first and bound in one step afterwards.
            List<LvFileItem> items = new List<LvFileItem>();
            bool folderFound = false;

            // UsbAllowed defaults to true. When it is false, no drive is searched, folderFound
            // stays false and the status reports that no drives were found.
            if (new IniFile.IniFileBoolean(iniUser, IniFile.INI_SECTION.DATA, "UsbAllowed", true).Value)
            {
                // Folder names are relative to each drive root, and each defaults to its own key
                // name.
                string[] folders =
                {
                    IniFile.ReadFromIni(iniUser, IniFile.INI_SECTION.AC200, "A200Sounds", "A200Sounds"),
                    IniFile.ReadFromIni(iniUser, IniFile.INI_SECTION.AC200, "C200Data", "C200Data")
                };

                // Drives that are not ready, such as an empty card reader, are skipped before
                // their root is touched.
                foreach (DriveInfo drive in DriveInfo.GetDrives().Where(d => d.IsReady))
                {
                    foreach (string folder in folders)
                    {
                        // For example, root "E:\" and folder "A200Sounds" give "E:\A200Sounds".
                        string path = Path.Combine(drive.RootDirectory.FullName, folder);
                        if (Directory.Exists(path))
                        {
                            folderFound = true;
                            // Only files directly in the folder are listed; subfolders are not
                            // searched.
                            foreach (string file in Directory.GetFiles(path, "*.wav"))
                            {
                                // Each row starts with an indeterminate, visible progress bar, and
                                // Check later hides the bar and shows the result.
                                items.Add(new LvFileItem(path, Path.GetFileName(file)) { IsIndeterminate = true, ProgressVisibility = Visibility.Visible });
                            }
                        }
                    }
                }
            }

            // Picks the status text: "no drives" when no drive had either folder, "no files" when
            // folders existed but held no .wav, and the normal text otherwise. FindResource throws
            // if a key is missing.
            tbStatus.Text = (string)FindResource(!folderFound ? "SEARCHING_DRIVES_RESULT_NO_DRIVES_FOUND"
                : items.Count == 0 ? "SEARCHING_FILES_RESULT_NO_FILES_FOUND" : "ConnectedDevicesDlg_tbStatus_Text");
            // A plain List is bound, so rows are never added later; the displayed state changes
            // only through each row's PropertyChanged.
            lvFiles.ItemsSource = items;

            // Files are analysed one at a time on a thread-pool thread, so the window stays
            // responsive. The await resumes on the UI thread, which the control updates below
            // need.
            await Task.Run(() =>
            {
                foreach (LvFileItem item in items)
                {
                    Check(item, mapProvider);
                }
            });

            // A device on the bus gives the serial number, otherwise the first file that has one.
            if (_SewBusParameter != null && _SewBusParameter.ContainsKey("SN"))
            {
                // The bus value is taken as it is, even when the files carry other serial numbers.
                txtSerialNr.Text = _SewBusParameter["SN"];
            }
            else
            {
                // Takes the first non-empty serial number in list order. Only rows that passed the
                // structure and serial checks in Check have one, and the result is an empty string
                // when none does.
                txtSerialNr.Text = items.Select(i => i.SerialNr).FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? string.Empty;
            }

            // OK is enabled whenever at least one file is listed, even if every check failed;
            // btnOk_Click then unticks the failed rows.
            btnOk.IsEnabled = items.Count > 0;
        }

        /// <summary>
        /// Compares every command-line argument case-insensitively after stripping leading '-' and
        /// '/' characters, so "--iGPS", "/igps" and "iGPS" all match the name "iGPS".
        /// </summary>
        private static bool HasArg(params string[] names)
        {
            return Environment.GetCommandLineArgs().Any(a => names.Any(n => string.Compare(a.TrimStart('-', '/'), n, true) == 0));
        }

        /// <summary>
        /// The checks of AddFileItems (ReportTemplate.SignatureStatusBar.cs) in the same order: exception,
        /// structure, serial number, GPS flag, transmitter positions. A200 has one transmitter,
        /// the other types two.
        /// </summary>
        private static void Check(LvFileItem item, string mapProvider)
        {
            // The analyzer is kept on the row so that the preview can read its structure later.
            WavAnalyzer wa = new WavAnalyzer(mapProvider, item.FileFullPath);
            item.WavAnalyzer = wa;
            wa.Analyze();
            WavAnalyzer.WavStructure s = wa.Structure;

            // An exception during analysis decides the result before any structure is looked at.
            if (wa.LastException != null)
            {
                item.ProgressResult = PROGRESS_RESULT.EXCEPTION;
            }
            else if (s == null || s.WavStructure_Header == null
                || (s.TypeOfWav == TYPE_OF_WAV.A200 && (s.WavStructure_A200.Data == null || s.WavStructure_A200.FFT == null))
                || (s.TypeOfWav == TYPE_OF_WAV.TYPE_200 && new object[]
                {
                    s.WavStructure_C200_PCI0_Chunk, s.WavStructure_C200_SPC0_Chunk, s.WavStructure_C200_SPC1_Chunk, s.WavStructure_C200_SPC2_Chunk,
                    s.WavStructure_C200_SPC3_Chunk, s.WavStructure_C200_ItemChunk1, s.WavStructure_C200_ItemChunk2, s.WavStructure_C200_ItemChunk3,
                    s.WavStructure_C200_ItemChunk4, s.WavStructure_C200_ItemChunk5, s.WavStructure_C200_ItemChunk6, s.WavStructure_C200_ItemChunk7,
                    s.WavStructure_C200_ItemChunk8, s.WavStructure_C200_ItemChunk9, s.WavStructure_C200_ItemChunk10, s.WavStructure_C200_ItemChunk11,
                    s.WavStructure_C200_ItemChunk12, s.WavStructure_C200_ItemChunk13
                }.Contains(null)))
            {
                // Reached when the structure or header is missing, when an A200 file lacks Data or
                // FFT, or when a TYPE_200 file lacks the PCI0 chunk, any of the four SPC chunks or
                // any of the thirteen item chunks. Other wav types only need the header.
                item.ProgressResult = PROGRESS_RESULT.STRUCTURE_IS_NULL;
            }
            else if (wa.SerialNo == 0)
            {
                // A numeric serial number of 0 stops the checks here, so the row gets neither a
                // SerialNr nor positions.
                item.ProgressResult = PROGRESS_RESULT.SERIALNO_NOT_SET;
            }
            else
            {
                // The display serial number is copied only for files that passed the structure and
                // serial checks.
                item.SerialNr = wa.SerialNr;
                bool isA200 = wa.TypeOfWav == TYPE_OF_WAV.A200;
                // A transmitter counts as positioned when either coordinate is non-zero. For
                // example, (0, 12.5) counts, but (0, 0) does not.
                bool t1 = wa.Transmitter1_Latitude != 0 || wa.Transmitter1_Longitude != 0;
                bool t2 = wa.Transmitter2_Latitude != 0 || wa.Transmitter2_Longitude != 0;

                // The analyzer's GPS flag wins over any stored positions.
                if (wa.IsGpsNotSet)
                {
                    item.ProgressResult = PROGRESS_RESULT.GPS_NOT_SET;
                }
                else if (t1 && (isA200 || t2))
                {
                    // An A200 file needs only transmitter 1, while other types need both. An A200
                    // file with only t1 set is OK and gets only SenderA. A TYPE_200 file with only
                    // t1 set falls to the else branch below.
                    item.LatLon_SenderA = new LatLon(wa.Transmitter1_Latitude, wa.Transmitter1_Longitude);
                    if (!isA200)
                    {
                        item.LatLon_SenderB = new LatLon(wa.Transmitter2_Latitude, wa.Transmitter2_Longitude);
                    }
                    item.ProgressResult = PROGRESS_RESULT.OK;
                }
                else
                {
                    // -ignoreMissingGPS / -iGPS report a missing position as OK.
                    item.ProgressResult = HasArg("ignoreMissingGPS", "iGPS") ? PROGRESS_RESULT.OK : PROGRESS_RESULT.GPS_NOT_SET;
                }
            }

            // Runs for every outcome: the bar is filled to its maximum, then hidden, and the
            // result is shown instead.
            item.ProgressValue = item.ProgressMax;
            item.IsIndeterminate = false;
            item.ProgressResultVisibility = Visibility.Visible;
            item.ProgressVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the row's file in WavViewerDlg with the settings the events hand in, as the main
        /// window's file list does; a confirmed result puts serial number, positions and comment
        /// into the row.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            // The sender is the button inside a row template, so its DataContext is that row.
            LvFileItem item = (LvFileItem)((FrameworkElement)sender).DataContext;
            lvFiles.SelectedItem = item;
            string iniUser = AskForIniFileUserEvent?.Invoke();
            // Null only if Check has not reached this row yet, because Check assigns the analyzer
            // before analysing.
            WavAnalyzer.WavStructure s = item.WavAnalyzer?.Structure;
            // The "gps" and "sn" command-line switches are passed through, along with [GRAPHICS]
            // Filled from the user ini and an empty device dictionary. The flag before the
            // dictionary is true only when the PCI0 chunk exists and bit 0 of its Properties is
            // set.
            using (WavViewerDlg dlg = new WavViewerDlg(Title, AskForIniFileCommonEvent?.Invoke(), iniUser, HasArg("gps"), HasArg("sn"),
                AskToSetHtmlFileToLocalEvent?.Invoke() == true, AskForMapProviderEvent?.Invoke() ?? IniFile.MAP_PROVIDER.GOOGLE,
                new IniFile.IniFileBoolean(iniUser, IniFile.INI_SECTION.GRAPHICS, "Filled", false).Value,
                s?.WavStructure_C200_PCI0_Chunk != null && (s.WavStructure_C200_PCI0_Chunk.Properties & 1) == 1,
                new Dictionary<string, JalnolinBus.EA20Device>(), item.FileFullPath))
            {
                dlg.Owner = this;
                dlg.ShowDialog();
                // The row changes only when all three confirmations are true; otherwise it keeps
                // the result that Check gave it.
                if (dlg.IsOk_SerialNo && dlg.IsOk_GpsTransmitter1 && dlg.IsOk_GpsTransmitter2)
                {
                    item.ProgressResult = PROGRESS_RESULT.OK;
                    item.SerialNr = dlg.SerialNr;
                    item.LatLon_SenderA = dlg.LatLon_Transmitter1;
                    item.LatLon_SenderB = dlg.LatLon_Transmitter2;
                    item.Comment = dlg.Comment;
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Files that could not be analysed cannot be read.
            foreach (LvFileItem item in (IEnumerable<LvFileItem>)lvFiles.ItemsSource)
            {
                // Rows marked SERIALNO_NOT_SET or GPS_NOT_SET keep their tick.
                if (item.ProgressResult == PROGRESS_RESULT.EXCEPTION || item.ProgressResult == PROGRESS_RESULT.STRUCTURE_IS_NULL)
                {
                    item.IsSelected = false;
                }
            }

            // Setting DialogResult closes the modal window, and ShowDialog then returns true.
            DialogResult = true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// One measurement file; also the row type of the main window's file list.
        /// </summary>
        public class LvFileItem : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>A row that only shows a text, e.g. "Reading data...".</summary>
            public LvFileItem(string text)
            {
                Path = string.Empty;
                _File = text;
            }

            public LvFileItem(string path, string file)
            {
                Path = path;
                _File = file;
            }

            /// <summary>
            /// Always raises PropertyChanged, even when the value is unchanged. CallerMemberName
            /// supplies the name of the calling property.
            /// </summary>
            private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

            /// <summary>
            /// The plain auto-properties from here to Comment raise no PropertyChanged, so a bound
            /// view does not see later changes to them.
            /// </summary>
            public string Path { get; set; }
            public string DataPath { get; set; }
            public string DataFile { get; set; }
            public long PdfId { get; set; }
            public WavAnalyzer WavAnalyzer { get; set; }
            public LatLon LatLon_SenderA { get; set; }
            public LatLon LatLon_SenderB { get; set; }
            public string Comment { get; set; }

            /// <summary>
            /// Built on every read. For example, "E:\A200Sounds" and "x.wav" give
            /// "E:\A200Sounds\x.wav". For a text-only row, the empty Path leaves just the text.
            /// </summary>
            public string FileFullPath { get { return System.IO.Path.Combine(Path, File); } }

            private string _File;
            public string File { get { return _File; } set { Set(ref _File, value); } }

            private bool _IsSelected;
            public bool IsSelected { get { return _IsSelected; } set { Set(ref _IsSelected, value); } }

            private string _SerialNr;
            public string SerialNr { get { return _SerialNr; } set { Set(ref _SerialNr, value); } }

            private string _ProgressResult = string.Empty;
            /// <summary>
            /// Null is stored as an empty string, so comparisons with the PROGRESS_RESULT values
            /// never meet null.
            /// </summary>
            public string ProgressResult { get { return _ProgressResult; } set { Set(ref _ProgressResult, value ?? string.Empty); } }

            private double _ProgressValue;
            public double ProgressValue { get { return _ProgressValue; } set { Set(ref _ProgressValue, value); } }

            /// <summary>
            /// Defaults to 100, and Check fills the bar by copying this value into ProgressValue.
            /// </summary>
            private double _ProgressMax = 100;
            public double ProgressMax { get { return _ProgressMax; } set { Set(ref _ProgressMax, value); } }

            private bool _IsIndeterminate;
            public bool IsIndeterminate { get { return _IsIndeterminate; } set { Set(ref _IsIndeterminate, value); } }

            /// <summary>
            /// Hidden by default; the rows created for found files switch it to Visible.
            /// </summary>
            private Visibility _ProgressVisibility = Visibility.Hidden;
            public Visibility ProgressVisibility { get { return _ProgressVisibility; } set { Set(ref _ProgressVisibility, value); } }

            private Visibility _ProgressResultVisibility = Visibility.Hidden;
            public Visibility ProgressResultVisibility { get { return _ProgressResultVisibility; } set { Set(ref _ProgressResultVisibility, value); } }
        }
    }
}
