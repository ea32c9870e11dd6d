/*
 * Analyzes the given device file once in the constructor and puts its two transmitter positions on
 * a MapHost wrapped around the map control. It fills the serial number and the comment from that
 * analysis. Moving a transmitter on the map refreshes the coordinate texts, while the map itself
 * is only shown once the window has loaded. The public properties read the current control and map
 * values directly; the IsOk_* flags also require that OK was pressed. For A200 files only the
 * first transmitter counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Location;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Shows a device file on the map before it is read: the transmitters can be moved, the
    /// comment edited and, with -sn, a missing serial number chosen. Nothing is written to the
    /// file; after OK the caller takes the values, after Cancel every IsOk_* is false.
    /// </summary>
    public partial class WavViewerDlg : System.Windows.Window, IDisposable
    {
        private readonly MapHost _Map;
        private readonly string _MapProvider;
        private readonly string _IniFileCommon;
        private readonly bool _ArgGps;
        private readonly bool _IsA200;
        /// <summary>
        /// Set only by OK; it gates every IsOk_* flag, so closing the window any other way leaves
        /// them all false.
        /// </summary>
        private bool _Accepted;

        public WavViewerDlg(string title, string iniFileCommon, string iniFileUser, bool argGps, bool argSn, bool setHtmlFileToLocal, string mapProvider,
            bool useFilledGraphics, bool useBlackOrWhiteGraphics, Dictionary<string, JalnolinBus.EA20Device> dictOfSerialNrs, string fileName)
        {
            InitializeComponent();
            Title = title;
            _MapProvider = mapProvider;
            _IniFileCommon = iniFileCommon;
            _ArgGps = argGps;
            chkHtmlFileToLocal.IsChecked = setHtmlFileToLocal;

            WavAnalyzer wa = new WavAnalyzer(mapProvider, fileName);
            wa.Analyze();
            // With an A200 file, the second transmitter is left out of centring, shown as empty
            // text and always counted as set. The map is also given 1 instead of 2 when shown.
            _IsA200 = wa.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200;

            _Map = new MapHost(wvMap) { Zoom = 12 };
            _Map.Transmitters[0] = new LatLon(wa.Transmitter1_Latitude, wa.Transmitter1_Longitude);
            _Map.Transmitters[1] = new LatLon(wa.Transmitter2_Latitude, wa.Transmitter2_Longitude);
            // The moved index is ignored; any move rewrites both coordinate texts.
            _Map.TransmitterMoved += i => ShowTransmitters();
            ShowTransmitters();

            // Centre: between both transmitters, else the one that is set, else the home position.
            bool t1 = MapHost.IsSet(LatLon_Transmitter1);
            bool t2 = !_IsA200 && MapHost.IsSet(LatLon_Transmitter2);
            if (t1 && t2)
            {
                // A plain arithmetic midpoint: for example, latitudes 52.0 and 52.2 give a centre
                // latitude of 52.1.
                _Map.Center = new LatLon((LatLon_Transmitter1.Latitude + LatLon_Transmitter2.Latitude) / 2, (LatLon_Transmitter1.Longitude + LatLon_Transmitter2.Longitude) / 2);
            }
            else if (t1 || t2)
            {
                _Map.Center = t1 ? LatLon_Transmitter1 : LatLon_Transmitter2;
            }
            else
            {
                // The home position comes from the user INI as text. Dots are turned into commas
                // before ConvertToDecimal, so a value written with either separator reaches it in
                // comma form.
                _Map.Center = new LatLon(
                    Library.Tools.Helper.ConvertToDecimal(IniFile.ReadFromIni(iniFileUser, IniFile.INI_SECTION.GEO, "CurLatitude", LOCATION_JALNOLIN_GMBH.LatLon.LatitudeAsStringWithComma).Replace(".", ",")),
                    Library.Tools.Helper.ConvertToDecimal(IniFile.ReadFromIni(iniFileUser, IniFile.INI_SECTION.GEO, "CurLongitude", LOCATION_JALNOLIN_GMBH.LatLon.LongitudeAsStringWithComma).Replace(".", ",")));
            }

            // Offers each distinct serial number of the given devices; the file's own number is
            // put in the text even when it is not in that list.
            cbSerialNr.ItemsSource = dictOfSerialNrs.Values.Select(d => d.SerialNr).Distinct().ToList();
            cbSerialNr.Text = wa.SerialNr;
            // The serial number can only be edited with argSn and when the file carries no serial
            // number that MapHost.IsSerialNrSet accepts.
            cbSerialNr.IsEnabled = argSn && !MapHost.IsSerialNrSet(wa.SerialNr);
            txtComment.Text = wa.Comment;
        }

        public string SerialNr { get { return cbSerialNr.Text.Trim(); } }
        public string Comment { get { return txtComment.Text; } }
        public LatLon LatLon_Transmitter1 { get { return _Map.Transmitters[0]; } }
        public LatLon LatLon_Transmitter2 { get { return _Map.Transmitters[1]; } }
        public bool IsOk_SerialNo { get { return _Accepted && MapHost.IsSerialNrSet(SerialNr); } }
        public bool IsOk_GpsTransmitter1 { get { return _Accepted && MapHost.IsSet(LatLon_Transmitter1); } }
        /// <summary>
        /// For an A200 file this is true after OK, whatever the second position is.
        /// </summary>
        public bool IsOk_GpsTransmitter2 { get { return _Accepted && (_IsA200 || MapHost.IsSet(LatLon_Transmitter2)); } }
        public bool SetHtmlFileToLocal { get { return chkHtmlFileToLocal.IsChecked == true; } }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Awaited in the async Loaded handler, so the constructor does not wait for the map to
            // be shown.
            await _Map.ShowAsync(_MapProvider, _IniFileCommon, SetHtmlFileToLocal, _IsA200 ? 1 : 2, _ArgGps);
        }

        private void ShowTransmitters()
        {
            tbTransmitter1.Text = string.Format("1: {0} / {1}", LatLon_Transmitter1.Latitude, LatLon_Transmitter1.Longitude);
            tbTransmitter2.Text = _IsA200 ? string.Empty : string.Format("2: {0} / {1}", LatLon_Transmitter2.Latitude, LatLon_Transmitter2.Longitude);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _Accepted = true;
            // _Accepted is set before DialogResult, because setting DialogResult closes the
            // window.
            DialogResult = true;
        }

        public void Dispose()
        {
            // The map control is the one resource the dialog releases.
            wvMap.Dispose();
        }
    }
}
