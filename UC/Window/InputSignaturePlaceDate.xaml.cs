using System;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Input of the place and date of the signature. The caller fills and reads txtPlace and
    /// datePicker; OK needs a date because the caller reads SelectedDate.Value.
    /// </summary>
    public partial class InputSignaturePlaceDate : System.Windows.Window, IDisposable
    {
        public InputSignaturePlaceDate(bool isFirstUse, string title)
        {
            InitializeComponent();
            Title = title;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (datePicker.SelectedDate.HasValue)
            {
                DialogResult = true;
            }
        }

        public void Dispose()
        {
        }
    }
}
