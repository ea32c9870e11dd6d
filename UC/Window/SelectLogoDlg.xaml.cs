/*
 * A dialog that previews the caller's current logo and lets the user browse for another image. The
 * chosen path is exposed through FileName only after a bitmap was created from it, and OK closes
 * the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Shows the current logo and lets the user pick another image file; FileName is that file.
    /// </summary>
    public partial class SelectLogoDlg : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// The preview starts from the caller's image source, so currentLogo must not be null.
        /// </summary>
        public SelectLogoDlg(bool isFirstUse, string title, Image currentLogo)
        {
            InitializeComponent();
            Title = title;
            imageLogo.Source = currentLogo.Source;
        }

        /// <summary>
        /// Stays null until a browsed file has been turned into a bitmap, so null after OK means no
        /// new image was chosen.
        /// </summary>
        public string FileName { get; private set; }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // The display text and the pattern are the same list, so only these four extensions
            // are offered.
            dlg.Filter = "*.png;*.jpg;*.jpeg;*.gif|*.png;*.jpg;*.jpeg;*.gif";
            if (dlg.ShowDialog(this) == true)
            {
                try
                {
                    // If creating the bitmap throws, FileName keeps its earlier value and the
                    // message is shown as a warning instead.
                    imageLogo.Source = new BitmapImage(new Uri(dlg.FileName));
                    FileName = dlg.FileName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}
