/*
 * Edits program options. The PDF folder is passed in and read back by the caller from txtPdf. The
 * media-player flag, the browser compatibility mode and the proxy fields are read here from the
 * common ini file. On OK only the proxy keys are written back, through WriteProxy, before the
 * dialog closes with DialogResult true.
 */
using System;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Microsoft.Win32;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Program options. The caller presets and reads units, graphics and the PDF folder and stores
    /// them; the dialog loads the media-player and browser settings itself and writes the proxy
    /// settings to the common ini on OK.
    /// </summary>
    public partial class OptionsDlg : System.Windows.Window, IDisposable
    {
        private readonly string _IniFileCommon;

        public OptionsDlg(string iniFileCommon, string title, string pathToStorePdf)
        {
            InitializeComponent();
            Title = title;
            _IniFileCommon = iniFileCommon;
            txtPdf.Text = pathToStorePdf;

            // Defaults to true when the key is absent.
            chkUseMediaPlayer.IsChecked = new IniFile.IniFileBoolean(iniFileCommon, IniFile.INI_SECTION.WAV, "UseMediaPlayer", true).Value;

            // Only these four exact strings select an IE mode; a missing or any other value
            // selects Edge.
            switch (IniFile.ReadFromIni(iniFileCommon, IniFile.INI_SECTION.MAPS, "X-UA-Compatible", string.Empty))
            {
                case "IE=10": rbIE10.IsChecked = true; break;
                case "IE=EmulateIE10": rbEmulateIE10.IsChecked = true; break;
                case "IE=11": rbIE11.IsChecked = true; break;
                case "IE=EmulateIE11": rbEmulateIE11.IsChecked = true; break;
                default: rbEdge.IsChecked = true; break;
            }

            // No default is passed here, unlike UseMediaPlayer above.
            chkUseDefaultProxy.IsChecked = new IniFile.IniFileBoolean(iniFileCommon, IniFile.INI_SECTION.PROXY, "UseDefaultProxy").Value;
            chkUseProxy.IsChecked = new IniFile.IniFileBoolean(iniFileCommon, IniFile.INI_SECTION.PROXY, "UseProxy").Value;
            txtProxyHost.Text = ReadProxy("Host");
            txtProxyPort.Text = ReadProxy("Port");
            txtProxyUser.Text = ReadProxy("User");
            pwdProxy.Password = ReadProxy("Pwd");
        }

        /// <summary>
        /// A missing key reads as an empty string, so the text boxes are never null.
        /// </summary>
        private string ReadProxy(string key)
        {
            return IniFile.ReadFromIni(_IniFileCommon, IniFile.INI_SECTION.PROXY, key, string.Empty);
        }

        private void WriteProxy(string key, string value)
        {
            IniFile.WriteToIni(_IniFileCommon, IniFile.INI_SECTION.PROXY, key, value);
        }

        private void btnPdf_Click(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog dlg = new OpenFolderDialog { InitialDirectory = txtPdf.Text };
            // ShowDialog returns bool?; only an explicit true takes the folder, while cancel
            // leaves the old text.
            if (dlg.ShowDialog(this) == true)
            {
                txtPdf.Text = dlg.FolderName;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Booleans are stored as their ToString form, "True" or "False".
            WriteProxy("UseDefaultProxy", chkUseDefaultProxy.IsChecked.Value.ToString());
            WriteProxy("UseProxy", chkUseProxy.IsChecked.Value.ToString());
            WriteProxy("Host", txtProxyHost.Text);
            WriteProxy("Port", txtProxyPort.Text);
            WriteProxy("User", txtProxyUser.Text);
            WriteProxy("Pwd", pwdProxy.Password);
            // Media-player and browser choices are not written here; only the proxy section
            // changes in the ini.
            DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}
