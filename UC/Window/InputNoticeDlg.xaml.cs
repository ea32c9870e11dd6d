using System;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Multi-line input of the report notice. The caller fills and reads txtValue.
    /// </summary>
    public partial class InputNoticeDlg : System.Windows.Window, IDisposable
    {
        public InputNoticeDlg(string title)
        {
            InitializeComponent();
            Title = title;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}
