/*
 * The constructor fills each section's display from the caller's values, and each button opens a
 * sub-dialog owned by this window. When the user confirms a sub-dialog, the handler copies its
 * result into the display and sets that section's flag; a cancelled sub-dialog leaves both
 * unchanged. The caller reads the results from the public properties and the controls:
 * imageLogo.Tag holds the chosen logo file, txtLocation.Tag the position pair, and
 * txtPathToPdf.Text the PDF folder. OK only closes the window with true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using Microsoft.Win32;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// First-use setup: logo, sender, customers, signature, home position and PDF folder on one
    /// page, each set through its own dialog. A section confirmed there counts as changed (its
    /// Changed_* flag), which the caller applies even when this dialog is cancelled.
    /// </summary>
    public partial class FirstUseDlg : System.Windows.Window, IDisposable
    {
        private readonly string _MapProvider;
        private readonly string _IniFileCommon;
        /// <summary>
        /// The position strings currently shown. They are handed to InputGpsAddressDlg and replaced
        /// when it is confirmed.
        /// </summary>
        private string _Latitude;
        private string _Longitude;

        public FirstUseDlg(string mapProvider, string iniFileCommon, Dictionary<long, Customers.Customer> customers, string latitude, string longitude,
            string addressOfSender, string signaturePlace, DateTime signatureDate, string pathToStorePdf, ImageSource imageLogoSource, bool geoIsSet)
        {
            InitializeComponent();
            _MapProvider = mapProvider;
            _IniFileCommon = iniFileCommon;
            imageLogo.Source = imageLogoSource;
            txtAddressOfSender.Text = addressOfSender;
            DictOfCustomers = customers;
            // DictOfCustomers must be set first, because ShowCustomer reads it, and a null
            // dictionary would throw.
            ShowCustomer();
            SignatureLocation = signaturePlace;
            SignatureDate = signatureDate;
            // Must follow the two assignments above, because the text is built from them.
            ShowSignature();
            // An unstored position is shown but only written back once the user sets it.
            _Latitude = latitude;
            _Longitude = longitude;
            txtLocation.Text = string.Format("{0} / {1}", latitude, longitude);
            // The Tag is the pair the caller can store. It is null here when geoIsSet is false and
            // is replaced by the entered pair in btnLocation_Click.
            txtLocation.Tag = geoIsSet ? new string[] { latitude, longitude } : null;
            txtPathToPdf.Text = pathToStorePdf;
        }

        public bool Changed_Logo { get; private set; }
        public bool Changed_AddressOfSender { get; private set; }
        public bool Changed_Customer { get; private set; }
        public bool Changed_Signature { get; private set; }
        public bool Changed_Location { get; private set; }
        public bool Changed_PathPdf { get; private set; }

        public Dictionary<long, Customers.Customer> DictOfCustomers { get; private set; }
        public string SignatureLocation { get; private set; }
        public DateTime SignatureDate { get; private set; }

        private void ShowCustomer()
        {
            // Shows the first customer flagged IsDefault, in dictionary order. With no default
            // customer the text is null and the box appears empty.
            txtCustomer.Text = DictOfCustomers.Values.FirstOrDefault(c => c.IsDefault)?.Name;
        }

        private void ShowSignature()
        {
            // The place followed by the date in the current culture's short date format.
            txtSignature.Text = string.Format("{0}, {1}", SignatureLocation, SignatureDate.ToShortDateString());
        }

        private void btnLogo_Click(object sender, RoutedEventArgs e)
        {
            using (SelectLogoDlg dlg = new SelectLogoDlg(true, Title, imageLogo))
            {
                dlg.Owner = this;
                // A confirmed dialog without a file name changes nothing. Both the image and its
                // file name (stored in Tag) are taken together.
                if (dlg.ShowDialog().Value && !string.IsNullOrEmpty(dlg.FileName))
                {
                    imageLogo.Source = dlg.imageLogo.Source;
                    imageLogo.Tag = dlg.FileName;
                    Changed_Logo = true;
                }
            }
        }

        private void btnAddressOfSender_Click(object sender, RoutedEventArgs e)
        {
            using (InputClientAddressOfSenderDlg dlg = new InputClientAddressOfSenderDlg(true, Title, txtAddressOfSender.Text))
            {
                dlg.Owner = this;
                if (dlg.ShowDialog().Value)
                {
                    txtAddressOfSender.Text = dlg.AddressOfSender;
                    Changed_AddressOfSender = true;
                }
            }
        }

        private void btnCustomer_Click(object sender, RoutedEventArgs e)
        {
            using (SelectCustomerDlg dlg = new SelectCustomerDlg(Title, DictOfCustomers, txtCustomer.Text))
            {
                dlg.Owner = this;
                if (dlg.ShowDialog().Value)
                {
                    // The dialog's dictionary replaces the whole set, and the default customer is
                    // shown again from it.
                    DictOfCustomers = dlg.DictOfCustomers;
                    ShowCustomer();
                    Changed_Customer = true;
                }
            }
        }

        private void btnSignature_Click(object sender, RoutedEventArgs e)
        {
            using (InputSignaturePlaceDate dlg = new InputSignaturePlaceDate(true, Title))
            {
                dlg.Owner = this;
                // The fields are preset before showing, so the dialog opens with the current
                // values.
                dlg.txtPlace.Text = SignatureLocation;
                dlg.datePicker.SelectedDate = SignatureDate;
                if (dlg.ShowDialog().Value)
                {
                    SignatureLocation = dlg.txtPlace.Text;
                    // .Value relies on InputSignaturePlaceDate closing with true only when a date
                    // is selected.
                    SignatureDate = dlg.datePicker.SelectedDate.Value;
                    ShowSignature();
                    Changed_Signature = true;
                }
            }
        }

        private void btnLocation_Click(object sender, RoutedEventArgs e)
        {
            // The last confirmed strings are passed in, so each new edit starts from the previous
            // one.
            using (InputGpsAddressDlg dlg = new InputGpsAddressDlg(_MapProvider, _IniFileCommon, Title, _Latitude, _Longitude))
            {
                dlg.Owner = this;
                if (dlg.ShowDialog().Value)
                {
                    _Latitude = dlg.txtLatitude.Text;
                    _Longitude = dlg.txtLongitude.Text;
                    // The Tag is set only here and in the constructor, and from now on it always
                    // holds the entered pair.
                    txtLocation.Tag = new string[] { _Latitude, _Longitude };
                    txtLocation.Text = string.Format("{0} / {1}", _Latitude, _Longitude);
                    Changed_Location = true;
                }
            }
        }

        private void btnPathToPdf_Click(object sender, RoutedEventArgs e)
        {
            // Starts in the folder currently shown. A cancelled dialog leaves the path and the
            // flag unchanged.
            OpenFolderDialog dlg = new OpenFolderDialog { InitialDirectory = txtPathToPdf.Text };
            if (dlg.ShowDialog(this) == true)
            {
                txtPathToPdf.Text = dlg.FolderName;
                Changed_PathPdf = true;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Changes are already recorded by the button handlers, so OK only closes the window.
            DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}
