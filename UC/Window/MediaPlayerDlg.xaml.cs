using System;
using System.IO;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Plays a WAV file with play, stop and close. Playback starts when the window is loaded;
    /// Dispose stops it; closing the window unloads the player, which releases the file.
    /// </summary>
    public partial class MediaPlayerDlg : System.Windows.Window, IDisposable
    {
        public MediaPlayerDlg(string fileOfWav)
        {
            InitializeComponent();
            Title = Path.GetFileName(fileOfWav);
            mediaElement.Source = new Uri(fileOfWav);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mediaElement.Play();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Stop();
            mediaElement.Play();
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Stop();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void Dispose()
        {
            mediaElement.Stop();
        }
    }
}
