using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Helper
{
    /// <summary>
    /// Values the window falls back on when the user has chosen nothing yet.
    /// </summary>
    internal static class DefaultValues
    {
        /// <summary>
        /// The logo embedded in the program, offered on the first run.
        /// </summary>
        internal static ImageSource imageLogoMain
        {
            get
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    Desktop.Properties.Resources.Jalnolin_Logo_ohneClaim_rgb_300dpi_transparent_png.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;
                    return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }
        }
    }
}
