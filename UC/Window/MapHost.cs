/*
 * ShowAsync builds one page from HEAD plus the OSM or Google part, fills in the marker, centre and
 * zoom values, loads the page in the WebView2 and subscribes to its messages. The page's script
 * sends two kinds of JSON message: view changes that carry a zoom, and marker drags that carry an
 * index. WebMessageReceived writes these into Center and Zoom or into Transmitters and then raises
 * TransmitterMoved. Callers set Center, Zoom and Transmitters before ShowAsync, and
 * CaptureBmpAsync later saves a snapshot of the view under TempDir.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// The map of MapViewerDlg and WavViewerDlg: a Leaflet (OpenStreetMap) or Google page in a
    /// WebView2 with one draggable marker per transmitter. The page posts every marker move and
    /// every view change back, so Transmitters, Center and Zoom always hold what is shown.
    /// </summary>
    internal sealed class MapHost
    {
        /// <summary>
        /// ShowAsync replaces %P%, %C% and %Z%. Everything passed to send arrives as JSON in
        /// WebMessageReceived.
        /// </summary>
        private const string HEAD = "<!DOCTYPE html><html><head><meta charset='utf-8'><style>html,body,#m{height:100%;margin:0}</style>"
            + "<script>var P=%P%,C=[%C%],Z=%Z%;function send(o){chrome.webview.postMessage(o);}</script>";

        /// <summary>
        /// Leaflet part. On moveend it sends the centre and zoom. A null entry in P gets no marker,
        /// tooltips are numbered from 1, and dragend sends the marker's index with its new
        /// position.
        /// </summary>
        private const string OSM = "<link rel='stylesheet' href='https://unpkg.com/leaflet@1.9.4/dist/leaflet.css'>"
            + "<script src='https://unpkg.com/leaflet@1.9.4/dist/leaflet.js'></script></head><body><div id='m'></div><script>"
            + "var map=L.map('m').setView(C,Z);"
            + "L.tileLayer('https://tile.openstreetmap.org/{z}/{x}/{y}.png',{attribution:'&copy; OpenStreetMap'}).addTo(map);"
            + "map.on('moveend',function(){var c=map.getCenter();send({lat:c.lat,lng:c.lng,z:map.getZoom()});});"
            + "P.forEach(function(p,i){if(!p)return;var m=L.marker(p,{draggable:true}).bindTooltip(''+(i+1),{permanent:true}).addTo(map);"
            + "m.on('dragend',function(){var q=m.getLatLng();send({i:i,lat:q.lat,lng:q.lng});});});</script></body></html>";

        /// <summary>
        /// Google part, with the same message shapes, sent on the idle event instead. The script
        /// loads asynchronously with the %K% key and calls init once it is ready.
        /// </summary>
        private const string GOOGLE = "</head><body><div id='m'></div><script>function init(){"
            + "var map=new google.maps.Map(document.getElementById('m'),{center:{lat:C[0],lng:C[1]},zoom:Z});"
            + "map.addListener('idle',function(){var c=map.getCenter();send({lat:c.lat(),lng:c.lng(),z:map.getZoom()});});"
            + "P.forEach(function(p,i){if(!p)return;var m=new google.maps.Marker({position:{lat:p[0],lng:p[1]},map:map,draggable:true,label:''+(i+1)});"
            + "m.addListener('dragend',function(){var q=m.getPosition();send({i:i,lat:q.lat(),lng:q.lng()});});});}</script>"
            + "<script async src='https://maps.googleapis.com/maps/api/js?key=%K%&callback=init'></script></body></html>";

        private readonly WebView2 _WebView;

        /// <summary>
        /// Must be set before ShowAsync, because ToJs dereferences it. Zoom stays 0 unless the
        /// caller sets it.
        /// </summary>
        internal LatLon Center;
        internal int Zoom;

        /// <summary>Transmitter 1 and 2; (0, 0) means no position.</summary>
        internal readonly LatLon[] Transmitters = new LatLon[2];

        /// <summary>Raised with the index (0 or 1) of the transmitter the user moved.</summary>
        internal event Action<int> TransmitterMoved;

        /// <summary>The temp folder of the map pages and images (App's "~&lt;exe&gt;.Maps").</summary>
        internal static string TempDir
        {
            // Also used as the WebView2 user data folder. For example, a process named
            // "Report.exe" gives "~Report.Maps" under the temp path.
            get { return Path.Combine(Path.GetTempPath(), "~" + Path.GetFileNameWithoutExtension(Environment.ProcessPath) + ".Maps"); }
        }

        internal MapHost(WebView2 webView)
        {
            _WebView = webView;
        }

        internal static bool IsSet(LatLon latLon)
        {
            // Both null and (0, 0) mean no position, so a point exactly at 0, 0 cannot be shown as
            // set.
            return latLon != null && (latLon.Latitude != 0 || latLon.Longitude != 0);
        }

        internal static bool IsSerialNrSet(string serialNr)
        {
            // Blank strings and "000 00 000000" both count as no serial number.
            return !string.IsNullOrWhiteSpace(serialNr) && serialNr.Trim() != "000 00 000000";
        }

        /// <summary>
        /// Shows the map. count is the number of transmitters (1 for A200). A transmitter
        /// without position gets a marker at the centre only when addMissing (-gps) is set.
        /// </summary>
        internal async Task ShowAsync(string mapProvider, string iniFileCommon, bool setHtmlFileToLocal, int count, bool addMissing)
        {
            // For example, count 1 with transmitter 1 set gives P = [[lat,lng],null]. With count 2
            // and addMissing, an unset transmitter 2 is placed at Center.
            string[] markers = new string[2];
            for (int i = 0; i < 2; i++)
            {
                LatLon p = IsSet(Transmitters[i]) ? Transmitters[i] : Center;
                markers[i] = i < count && (IsSet(Transmitters[i]) || addMissing) ? "[" + ToJs(p) + "]" : "null";
            }

            // The provider is compared case-insensitively, and any value other than OPENSTREETMAP
            // selects the Google page.
            string html = (HEAD + (string.Compare(mapProvider, IniFile.MAP_PROVIDER.OPENSTREETMAP, true) == 0 ? OSM : GOOGLE))
                .Replace("%P%", "[" + markers[0] + "," + markers[1] + "]")
                .Replace("%C%", ToJs(Center))
                .Replace("%Z%", Zoom.ToString(CultureInfo.InvariantCulture))
                .Replace("%K%", Uri.EscapeDataString(IniFile.ReadFromIni(iniFileCommon, IniFile.INI_SECTION.MAPS, "GoogleApiKey", string.Empty)));

            try
            {
                Directory.CreateDirectory(TempDir);
                // Creates the environment with TempDir as its data folder, and CoreWebView2 exists
                // only after this await succeeds.
                await _WebView.EnsureCoreWebView2Async(await CoreWebView2Environment.CreateAsync(null, TempDir));
                // Messages arrive only after this subscription, and they are raised on the UI
                // thread.
                _WebView.CoreWebView2.WebMessageReceived += WebMessageReceived;

                if (setHtmlFileToLocal)
                {
                    // Writes the page to a file and navigates to its file URI; otherwise the HTML
                    // is passed in directly.
                    string file = Path.Combine(TempDir, "map.html");
                    File.WriteAllText(file, html);
                    _WebView.CoreWebView2.Navigate(new Uri(file).AbsoluteUri);
                }
                else
                {
                    _WebView.NavigateToString(html);
                }
            }
            catch (Exception ex)
            {
                // Without the WebView2 runtime the dialog still works, only without a map.
                MessageBox.Show(System.Windows.Window.GetWindow(_WebView), ex.Message, System.Windows.Window.GetWindow(_WebView).Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private static string ToJs(LatLon latLon)
        {
            // The invariant culture gives a decimal point, because a comma would split the numbers
            // inside the JS array.
            return latLon.Latitude.ToString(CultureInfo.InvariantCulture) + "," + latLon.Longitude.ToString(CultureInfo.InvariantCulture);
        }

        private void WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            using (JsonDocument json = JsonDocument.Parse(e.WebMessageAsJson))
            {
                JsonElement message = json.RootElement;
                // Both messages carry lat and lng, which are rounded to six decimal places.
                // GetDecimal throws if a value is not a number.
                LatLon latLon = new LatLon(Math.Round(message.GetProperty("lat").GetDecimal(), 6), Math.Round(message.GetProperty("lng").GetDecimal(), 6));

                // The presence of "z" marks a view change; every other message is a marker drag.
                if (message.TryGetProperty("z", out JsonElement zoom))
                {
                    Center = latLon;
                    Zoom = zoom.GetInt32();
                }
                else
                {
                    // The index of the marker in P, which is 0 or 1 and used directly as the array
                    // index.
                    int i = message.GetProperty("i").GetInt32();
                    Transmitters[i] = latLon;
                    TransmitterMoved?.Invoke(i);
                }
            }
        }

        /// <summary>
        /// Saves what the map shows as a .bmp under TempDir and returns its path; "" without a map.
        /// </summary>
        internal async Task<string> CaptureBmpAsync(string name)
        {
            // CoreWebView2 is null until ShowAsync has succeeded.
            if (_WebView.CoreWebView2 == null)
            {
                return string.Empty;
            }

            using (MemoryStream png = new MemoryStream())
            {
                // The preview comes as PNG and is re-encoded to BMP. The stream is rewound so that
                // decoding starts at its first byte.
                await _WebView.CoreWebView2.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Png, png);
                png.Position = 0;

                BmpBitmapEncoder bmp = new BmpBitmapEncoder();
                // OnLoad decodes all pixels immediately, before the memory stream is disposed.
                bmp.Frames.Add(BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad));

                // The name is followed by a timestamp down to fractions of a second, so repeated
                // captures get different files.
                string file = Path.Combine(TempDir, string.Format("{0}_{1:yyyyMMddHHmmssfffff}.bmp", name, DateTime.Now));
                using (FileStream stream = File.Create(file))
                {
                    bmp.Save(stream);
                }
                return file;
            }
        }
    }
}
