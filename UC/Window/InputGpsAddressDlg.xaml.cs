/*
 * OK closes with true only when the latitude is a number within ±90 and the longitude within ±180;
 * otherwise the window stays open without a message.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Input of the home position as latitude and longitude (decimal comma or point). The caller
    /// reads txtLatitude and txtLongitude.
    /// </summary>
    public partial class InputGpsAddressDlg : System.Windows.Window, IDisposable
    {
        public InputGpsAddressDlg(string mapProvider, string iniFileCommon, string title, string latitude, string longitude)
        {
            InitializeComponent();
            Title = title;
            txtLatitude.Text = latitude;
            txtLongitude.Text = longitude;
        }

        /// <summary>
        /// Commas become points before parsing with the invariant culture, so "47,5" reads as 47.5,
        /// while "1,234.5" turns into "1.234.5" and fails. The bound is inclusive: 90 passes and
        /// 90.1 fails.
        /// </summary>
        private static bool IsCoordinate(string text, decimal max)
        {
            decimal value;
            return decimal.TryParse(text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out value) && Math.Abs(value) <= max;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (IsCoordinate(txtLatitude.Text, 90) && IsCoordinate(txtLongitude.Text, 180))
            {
                DialogResult = true;
            }
        }

        public void Dispose()
        {
        }
    }
}
