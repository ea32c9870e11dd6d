/*
 * Compares the running program's version with one read from a setup XML file on a server once the
 * window has loaded. ReadOfferedVersion runs on a worker thread, tries each configured base URL in
 * turn, and returns the first version it can parse or throws the last error. Window_Loaded then
 * shows the result or the error message on the UI thread. The user ini file is only read here, for
 * the version the check box marks as ignored.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Reads the version offered in the setup XML on the vendor server (common ini [UPDATE]
    /// SetupXmlUrls, first answer wins, through the [PROXY] settings) and shows it beside the
    /// installed one. chkIgnore is shown only for a newer version; the caller stores it.
    /// </summary>
    public partial class CheckForUpdatesDlg : System.Windows.Window, IDisposable
    {
        private const string SETUP_XML_URLS = "https://www.downloads.example/WaterCom/;http://update.vendor.example/SEnt/WaterCom/";
        private const string SETUP_XML_DOWNLOAD_FILE = "Setup.Jalnolin.WaterCom.xml";

        private readonly string _IniFileCommon;
        private readonly string _IniFileUser;
        private readonly Version _VersionCurrent;

        public CheckForUpdatesDlg(string title, string iniFileCommon, string iniFileUser)
        {
            InitializeComponent();
            Title = title;
            _IniFileCommon = iniFileCommon;
            _IniFileUser = iniFileUser;
            _VersionCurrent = Assembly.GetEntryAssembly().GetName().Version;
            labVersionCurrent.Content = _VersionCurrent.ToString();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string iniFileCommon = _IniFileCommon;
            try
            {
                // The blocking downloads run on the thread pool; await resumes on the UI thread,
                // so the labels can be set afterwards.
                Version versionNew = await Task.Run(() => ReadOfferedVersion(iniFileCommon));
                labVersionNew.Content = versionNew.ToString();
                if (versionNew > _VersionCurrent)
                {
                    tbStatus.Text = (string)FindResource("CheckForUpdatesDlg_tbStatus_NewVersion");
                    // The box starts checked only when the stored Ignore text equals this exact
                    // version string.
                    chkIgnore.IsChecked = IniFile.ReadFromIni(_IniFileUser, IniFile.INI_SECTION.UPDATE, "Ignore", string.Empty) == versionNew.ToString();
                    chkIgnore.Visibility = Visibility.Visible;
                }
                else
                {
                    tbStatus.Text = (string)FindResource("CheckForUpdatesDlg_tbStatus_NoNewVersion");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including every URL failing, ends here and shows only the exception
                // message.
                tbStatus.Text = ex.Message;
            }
        }

        private static Version ReadOfferedVersion(string iniFileCommon)
        {
            string urls = IniFile.ReadFromIni(iniFileCommon, IniFile.INI_SECTION.UPDATE, "SetupXmlUrls", string.Empty);
            // An empty or missing setting falls back to the built-in list.
            if (string.IsNullOrEmpty(urls))
            {
                urls = SETUP_XML_URLS;
            }

            Exception lastException = null;
            using (HttpClient client = Internet.CreateHttpClient(Proxy.Get(iniFileCommon)))
            {
                foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // The file name is appended directly, so each base URL needs a trailing
                        // '/'.
                        using (Stream stream = client.GetStreamAsync(url + SETUP_XML_DOWNLOAD_FILE).GetAwaiter().GetResult())
                        using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                        {
                            xmlDoc.Load(reader);
                        }
                        // The version element must be a direct child of the root. When it is
                        // missing, or its text is not a version, the exception moves the loop on
                        // to the next URL.
                        return new Version(xmlDoc.DocumentElement["version"].InnerText.Trim());
                    }
                    catch (Exception ex)
                    {
                        lastException = ex;
                    }
                }
            }
            // Reached only when no URL yielded a version.
            throw lastException;
        }

        public void Dispose()
        {
        }
    }
}
