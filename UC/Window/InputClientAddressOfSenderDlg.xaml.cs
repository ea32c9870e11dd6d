/*
 * The constructor fills the box with the current address. After ShowDialog returns true, the
 * caller reads AddressOfSender, and OK accepts any text, including an empty one.
 */
using System;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Input of the sender address printed on the reports.
    /// </summary>
    public partial class InputClientAddressOfSenderDlg : System.Windows.Window, IDisposable
    {
        public InputClientAddressOfSenderDlg(bool isFirstUse, string title, string addressOfSender)
        {
            InitializeComponent();
            Title = title;
            txtAddressOfSender.Text = addressOfSender;
        }

        /// <summary>
        /// Returns the box's current text, so it also reflects edits made before a cancel.
        /// </summary>
        public string AddressOfSender
        {
            get { return txtAddressOfSender.Text; }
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
