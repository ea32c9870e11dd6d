/*
 * Shows one measurement on a map and lets the user correct it before it goes into the report. A
 * MapHost is built around the web view wvMap with the caller's center and zoom, and both
 * transmitter slots are filled from the measurement's WavAnalyzer. The map itself is only loaded
 * in Window_Loaded. Each transmitter the user drags comes back through Map_TransmitterMoved, which
 * writes it into the WavAnalyzer and raises ShowPreviewEvent. OK may first write a chosen serial
 * number into the measurement's file and reread it, then captures the map image, stores its path
 * in the page variables and closes the dialog. The caller reads center, zoom, comment, positions
 * and the IsOk_ flags afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using ItemChunk4 = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4;
using TYPE_OF_WAV = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Checks one measurement on the map: the transmitters can be moved, the comment edited and,
    /// with -sn, a missing serial number chosen. Moves go to the live WavFileContent at once (the
    /// caller restores them on Cancel) and redraw the preview. OK also saves the map as FileBmp
    /// and shows it on the page.
    /// </summary>
    public partial class MapViewerDlg : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// Raised with the same content object after every transmitter move and once more on OK, so
        /// the caller can redraw the page.
        /// </summary>
        public delegate void ShowPreviewHandler(ReportTemplate.WavFileContent wavFileContent);
        /// <summary>
        /// Raised only when OK wrote a chosen serial number; serialNr is the trimmed combo text.
        /// </summary>
        public delegate void WavFileChangedHandler(ReportTemplate.WavFileContent wavFileContent, string serialNr);

        public event ShowPreviewHandler ShowPreviewEvent;
        public event WavFileChangedHandler WavFileChangedEvent;

        /// <summary>
        /// Changed in place by Map_TransmitterMoved and btnOk_Click; this same object is handed to
        /// both events.
        /// </summary>
        private readonly ReportTemplate.WavFileContent _Wfc;
        private readonly MapHost _Map;
        private readonly string _MapProvider;
        private readonly string _IniFileCommon;
        private readonly bool _SetHtmlFileToLocal;
        private readonly bool _ArgGps;
        private readonly bool _IsA200;

        public MapViewerDlg(ReportTemplate.KIND_OF_MEAS_SYSTEM kindOfMeasSystem, string mapProvider, string title, string iniFileCommon, string iniFileUser,
            bool argGps, bool argSn, bool setHtmlFileToLocal, decimal latitude, decimal longitude, int zoom, bool isPulsing, bool isCheck110Hz,
            Dictionary<string, JalnolinBus.EA20Device> dictOfSerialNrs, ReportTemplate.WavFileContent wavFileContent)
        {
            InitializeComponent();
            Title = title;
            _Wfc = wavFileContent;
            _MapProvider = mapProvider;
            _IniFileCommon = iniFileCommon;
            _SetHtmlFileToLocal = setHtmlFileToLocal;
            _ArgGps = argGps;

            WavAnalyzer wa = wavFileContent.WavAnalyzer;
            _IsA200 = wavFileContent.TypeOfWav == TYPE_OF_WAV.A200;

            _Map = new MapHost(wvMap) { Center = new LatLon(latitude, longitude), Zoom = zoom };
            // Both slots are filled even for A200; there ShowAsync gets a count of 1, the second
            // label stays empty and IsOk_GpsTransmitter2 ignores this slot.
            _Map.Transmitters[0] = new LatLon(wa.Transmitter1_Latitude, wa.Transmitter1_Longitude);
            _Map.Transmitters[1] = new LatLon(wa.Transmitter2_Latitude, wa.Transmitter2_Longitude);
            // Every move the map reports is routed through Map_TransmitterMoved.
            _Map.TransmitterMoved += Map_TransmitterMoved;
            ShowTransmitters();

            // Several devices may carry the same serial number, so Distinct keeps one entry per
            // number.
            cbSerialNr.ItemsSource = dictOfSerialNrs.Values.Select(d => d.SerialNr).Distinct().ToList();
            cbSerialNr.Text = wavFileContent.SerialNr;
            // Editable only with -sn and while the file has no serial number yet; btnOk_Click
            // checks this enabled state before it writes anything.
            cbSerialNr.IsEnabled = argSn && !MapHost.IsSerialNrSet(wavFileContent.SerialNr);

            // A comment already set for the page takes precedence over the one stored in the file.
            txtComment.Text = wavFileContent.DictOfVariableContent.TryGetValue("___DEVICE_COMMENT___", out object comment) ? Convert.ToString(comment) : wa.Comment;

            // A200 files have no pipe sections, and a missing structure leaves lvData without
            // items.
            if (!_IsA200 && wa.Structure != null)
            {
                // Pipe sections 1-5 (item chunks 4-8), as the main window fills the page's table.
                WavAnalyzer.WavStructure s = wa.Structure;
                ItemChunk4[] chunks = { s.WavStructure_C200_ItemChunk4, s.WavStructure_C200_ItemChunk5, s.WavStructure_C200_ItemChunk6,
                                        s.WavStructure_C200_ItemChunk7, s.WavStructure_C200_ItemChunk8 };
                List<ReportTemplate.WavFileContent.PipeData> pipes = new List<ReportTemplate.WavFileContent.PipeData>();
                for (int i = 0; i < chunks.Length; i++)
                {
                    if (chunks[i] != null)
                    {
                        // i is the chunk's position 0..4, so a null chunk leaves a gap in the
                        // numbering, e.g. 0, 1, 3. The first argument is true for every system
                        // except INCH.
                        pipes.Add(new ReportTemplate.WavFileContent.PipeData(kindOfMeasSystem != ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH, i, chunks[i].fLaenge,
                            Localization.Helper.C200.GetPipeMaterial(chunks[i].sectionUsed, chunks[i].iMaterial.ToString()), chunks[i].fDurchmesser, Convert.ToInt32(chunks[i].fSchallV)));
                    }
                }
                lvData.ItemsSource = pipes;
                lvData.Tag = new object[] { pipes };
            }
        }

        public LatLon MapCurrentCenter { get { return _Map.Center; } }
        public int MapCurrentZoom { get { return _Map.Zoom; } }
        public string Comment { get { return txtComment.Text; } }
        public LatLon LatLon_Transmitter1 { get { return _Map.Transmitters[0]; } }
        public LatLon LatLon_Transmitter2 { get { return _Map.Transmitters[1]; } }

        /// <summary>The map image under the temp folder; "" when no map could be shown.</summary>
        public string FileBmp { get; private set; } = string.Empty;

        /// <summary>
        /// Uses the current combo text, so a serial number that was already present also counts as
        /// OK.
        /// </summary>
        public bool IsOk_SerialNo { get { return MapHost.IsSerialNrSet(cbSerialNr.Text); } }
        public bool IsOk_GpsTransmitter1 { get { return MapHost.IsSet(LatLon_Transmitter1); } }
        public bool IsOk_GpsTransmitter2 { get { return _IsA200 || MapHost.IsSet(LatLon_Transmitter2); } }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The last argument is the number of transmitters to show: 1 for A200, 2 otherwise.
            await _Map.ShowAsync(_MapProvider, _IniFileCommon, _SetHtmlFileToLocal, _IsA200 ? 1 : 2, _ArgGps);
        }

        private void ShowTransmitters()
        {
            tbTransmitter1.Text = string.Format("1: {0} / {1}", LatLon_Transmitter1.Latitude, LatLon_Transmitter1.Longitude);
            tbTransmitter2.Text = _IsA200 ? string.Empty : string.Format("2: {0} / {1}", LatLon_Transmitter2.Latitude, LatLon_Transmitter2.Longitude);
        }

        /// <summary>
        /// Index 0 is the first transmitter; any other index is treated as the second.
        /// </summary>
        private void Map_TransmitterMoved(int index)
        {
            if (index == 0)
            {
                _Wfc.WavAnalyzer.ChangeLocation1(LatLon_Transmitter1);
            }
            else
            {
                _Wfc.WavAnalyzer.ChangeLocation2(LatLon_Transmitter2);
            }
            ShowTransmitters();
            ShowPreviewEvent?.Invoke(_Wfc);
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Disabled at once, so a second click cannot start another write and capture while the
            // awaits below are pending.
            btnOk.IsEnabled = false;

            // A serial number chosen for a measurement without one is written into its file
            // (.snd for A200, the WAV itself otherwise).
            if (cbSerialNr.IsEnabled && IsOk_SerialNo)
            {
                string serialNr = cbSerialNr.Text.Trim();
                WavAnalyzer wa = _Wfc.WavAnalyzer;
                if (_IsA200)
                {
                    string sndFile = WavAnalyzer.GetA200SndFromWavFileName(wa.FileOfWav);
                    string snd = File.ReadAllText(sndFile);
                    // The .snd file is rewritten only when ChangeSerialNr_A200 reports success.
                    if (wa.ChangeSerialNr_A200(serialNr, ref snd))
                    {
                        File.WriteAllText(sndFile, snd);
                    }
                }
                else
                {
                    // The bytes are passed by ref, and the file is written back only when
                    // ChangeSerialNr_C200 returns true.
                    List<byte> bytes = new List<byte>(File.ReadAllBytes(wa.FileOfWav));
                    if (wa.ChangeSerialNr_C200(ref bytes, serialNr))
                    {
                        File.WriteAllBytes(wa.FileOfWav, bytes.ToArray());
                    }
                }
                // Rereading drops the moved positions; the caller sets them again after OK.
                wa.Analyze();
                // Raised after Analyze, so handlers already see the reread data.
                WavFileChangedEvent?.Invoke(_Wfc, serialNr);
            }

            // The WAV file name without its extension is passed to the capture.
            FileBmp = await _Map.CaptureBmpAsync(Path.GetFileNameWithoutExtension(_Wfc.FileOfWav));
            // Closed (Esc, close box) while the map was captured: DialogResult would throw now.
            if (IsVisible)
            {
                // The page shows the captured map at once, so that the PDF is made with it.
                _Wfc.DictOfVariableContent["___DEVICE_RECT_MAP___"] = FileBmp;
                ShowPreviewEvent?.Invoke(_Wfc);
                // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
                DialogResult = true;
            }
        }

        public void Dispose()
        {
            // Releases the web view that hosts the map.
            wvMap.Dispose();
        }
    }
}
