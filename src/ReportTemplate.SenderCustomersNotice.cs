/*
 * Handles three buttons of the report template window that change the sender address, the customer
 * block and the report notice of the report in view. Each handler opens a modal dialog owned by
 * this window and, on confirmation, writes the new value to places that must stay in step: the
 * text shown on the canvas page, the per-report variable cache (_DictOfWavFileContent, or
 * _WavFileContentEmpty when no cached report is selected) and the database tables PdfDataCommon,
 * Clients and PdfDataDevice. The report selected last, _Last_UC_FileWavEntry, decides which cached
 * entry and which PdfId are touched. Sender and customer changes can also spread to other reports.
 * For the sender this depends on whether the current report is marked ready by the user; for
 * customers it depends on whether the default customer changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Jalnolin.EA20.Storage.USB.Transfer.Library;
using Database = Jalnolin.EA20.Storage.USB.Transfer.Library.Database;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    internal sealed partial class ReportTemplate : Window
    {
        /// <summary>
        /// Lets the user edit the sender address and spreads it. Nothing happens unless the dialog
        /// returns true, the new address is non-empty and it differs from the old one ignoring
        /// case, so "Main St" changed to "MAIN ST" writes nothing. Any exception in the update
        /// steps is shown in a message box, and the database statements that already ran before it
        /// are not undone here.
        /// </summary>
        private void btnAddressOfSender_Click(object sender, RoutedEventArgs e)
        {
            string sOldAddressOfSender = txtClientAddressOfSender.Text;
            // The old address both seeds the dialog and serves as the value the new one is
            // compared against.
            using (UC.Window.InputClientAddressOfSenderDlg dlg = new UC.Window.InputClientAddressOfSenderDlg(false, this.Title, sOldAddressOfSender))
            {
                dlg.Owner = this;
                if (dlg.ShowDialog().Value)
                {
                    try
                    {
                        if (!String.IsNullOrEmpty(dlg.AddressOfSender) && String.Compare(sOldAddressOfSender, dlg.AddressOfSender, true) != 0)
                        {
                            // The text box is updated first, so it shows the new value even if a
                            // later database step fails.
                            txtClientAddressOfSender.Text = dlg.AddressOfSender;

                            // Searches the canvas for the page TextBlock named
                            // tpClientAddressOfSender. The type test compares the exact full type
                            // name, so a control derived from TextBlock would not match, and the
                            // loop stops at the first match.
                            foreach (FrameworkElement element in canvasPage.Children)
                            {
                                if (element.GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
                                {
                                    TextBlock tb = (TextBlock)element;
                                    if (tb.Name.Equals("tpClientAddressOfSender"))
                                    {
                                        tb.Text = dlg.AddressOfSender;
                                        break;
                                    }
                                }
                            }

                            // Handwritten mode sets the scope of the update. With no report
                            // selected it stays true; otherwise it is true only while the user has
                            // not marked the current report ready (IsReadyByUser). Ready reports
                            // only get their own row changed, in the else branch below.
                            bool bHandwritten = true;
                            if (_Last_UC_FileWavEntry != null)
                            {
                                bHandwritten = !_Last_UC_FileWavEntry.IsReadyByUser;
                            }

                            // Update platzhalter in table clients and pdfdatacommon
                            if (bHandwritten)
                            {
                                // Replaces the sender in PdfDataCommon rows whose Pdf row has no
                                // PDFFILE yet and whose sender equals an address currently held in
                                // Clients. This must run before the Clients update below: at this
                                // point Clients still holds the old address, so rows carrying it
                                // are found. If the two were swapped, the subquery would look for
                                // the new address and these rows would keep the old one.
                                using (Database.Tables.PdfDataCommon dbPdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                                {
                                    #region Update pdfdatecommon.sender
                                    // The address enters the SQL text as returned by
                                    // Database.Helper.GetStringValue; table and column names come
                                    // from the table classes' constants and column lookups.
                                    string sSql = String.Format(
                                        "update {0} set {1} = {2} where {3} in (select {4} from {5} where {6} is null) and {1} in (select {7} from {8})"
                                        , new object[] { 
                                                Database.Tables.PdfDataCommon.TABLE_NAME
                                                , Database.Tables.PdfDataCommon.Columns[Database.Tables.PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS]
                                                , Database.Helper.GetStringValue(dlg.AddressOfSender)
                                                , Database.Tables.PdfDataCommon.Columns[Database.Tables.PdfDataCommon.COLUMNS.PDFID]
                                                , Database.Tables.Pdf.Columns[Database.Tables.Pdf.COLUMNS.ID]
                                                , Database.Tables.Pdf.TABLE_NAME
                                                , Database.Tables.Pdf.Columns[Database.Tables.Pdf.COLUMNS.PDFFILE]
                                                , Database.Tables.Clients.Columns[Database.Tables.Clients.COLUMNS.SENDER_ADDRESS]
                                                , Database.Tables.Clients.TABLE_NAME
                                    });

                                    dbPdfDataCommon.ExecuteNonQuery(sSql);
                                    #endregion
                                }

                                // This statement has no where clause, so the SENDER_ADDRESS of
                                // every Clients row becomes the new address.
                                using (Database.Tables.Clients dbClients = new Library.Database.Tables.Clients())
                                {
                                    #region Update clients.sender_address
                                    string sSql = String.Format(
                                        "update {0} set {1} = {2}"
                                        , Database.Tables.Clients.TABLE_NAME
                                        , Database.Tables.Clients.Columns[Database.Tables.Clients.COLUMNS.SENDER_ADDRESS]
                                        , Database.Helper.GetStringValue(dlg.AddressOfSender)
                                    );

                                    dbClients.ExecuteNonQuery(sSql);
                                    #endregion
                                }
                            }

                            if (bHandwritten)
                            {
                                // With no cached current report, sWhere is only " (pdfid". The
                                // statement then reduces to "where (pdfid in (select ...)) and
                                // (...)" and touches only reports that have no PDF file yet.
                                string sWhere = String.Format(" ({0}"
                                    , Database.Tables.PdfDataCommon.Columns[Database.Tables.PdfDataCommon.COLUMNS.PDFID]);

                                // When the current report is cached, its PdfId is added with "or",
                                // so that row is updated even if its PDF file already exists.
                                if (_Last_UC_FileWavEntry != null && _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                                {
                                    sWhere = String.Format(" {0} = {1} or ({0}"
                                        , Database.Tables.PdfDataCommon.Columns[Database.Tables.PdfDataCommon.COLUMNS.PDFID]
                                        , _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].PdfId.ToString());
                                }

                                // Runs after the Clients update, so the "in (select ... from
                                // clients)" test now compares against the new address, not the old
                                // one.
                                using (Database.Tables.PdfDataCommon dbPdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                                {
                                    #region Client Sender Address
                                    // sWhere opens a parenthesis and this format closes it with
                                    // "))". For example " pdfid = 7 or (pdfid" becomes "where
                                    // pdfid = 7 or (pdfid in (select ...)) and (...)", and "and"
                                    // binds before "or", so the sender condition does not limit
                                    // the current report. Both places must change together, or
                                    // the statement breaks.
                                    string sSql = String.Format(
                                            "update {0} set {1} = {2} where{3} in (select {4} from {5} where {6} is null)) and ({1} is null or {1} = {7} or {1} in (select {8} from {9}))"
                                            , new object[] {
                                                    Database.Tables.PdfDataCommon.TABLE_NAME
                                                    , Database.Tables.PdfDataCommon.Columns[Database.Tables.PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS]
                                                    , Database.Helper.GetStringValue(dlg.AddressOfSender)
                                                    , sWhere
                                                    , Database.Tables.Pdf.Columns[Database.Tables.Pdf.COLUMNS.ID]
                                                    , Database.Tables.Pdf.TABLE_NAME
                                                    , Database.Tables.Pdf.Columns[Database.Tables.Pdf.COLUMNS.PDFFILE]
                                                    , Database.Helper.GetStringValue("")
                                                    , Database.Tables.Clients.Columns[Database.Tables.Clients.COLUMNS.SENDER_ADDRESS]
                                                    , Database.Tables.Clients.TABLE_NAME
                                    });
                                    
                                    // The condition also takes reports whose sender is null or
                                    // empty, so new reports receive the address. Other reports that
                                    // hold an individually typed sender are left alone.
                                    dbPdfDataCommon.ExecuteScalar(sSql);
                                    #endregion
                                }

                                #region update other pdf reports based on current client sender address
                                // Mirrors the database change in memory. Every cached report whose
                                // variables hold the sender placeholder with a null or empty value
                                // gets the new address. Reports with a typed-in sender, and
                                // reports without the placeholder key, keep theirs.
                                // Convert.ToString lets the emptiness test handle values that are
                                // not strings.
                                foreach (KeyValuePair<string, UC.Window.ReportTemplate.WavFileContent> pair in _DictOfWavFileContent)
                                {
                                    if (pair.Value.DictOfVariableContent.ContainsKey("___CLIENT_ADDRESS_OF_SENDER___"))
                                    {
                                        if (pair.Value.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] == null || String.IsNullOrEmpty(Convert.ToString(pair.Value.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"])))
                                        {
                                            pair.Value.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = dlg.AddressOfSender;
                                        }
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // update current file if it is not handwritten
                                if (_Last_UC_FileWavEntry != null && _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                                {
                                    // For a ready report only its own PdfDataCommon row, matched
                                    // by PdfId, receives the address; Clients and other reports
                                    // are left unchanged. With no cached current report this
                                    // branch writes nothing to the database.
                                    using (Database.Tables.PdfDataCommon dbPdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                                    {
                                        string sSql = String.Format(
                                                "update {0} set {1} = {2} where {3} = {4}"
                                                , new object[] {
                                                        Database.Tables.PdfDataCommon.TABLE_NAME
                                                        , Database.Tables.PdfDataCommon.Columns[Database.Tables.PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS]
                                                        , Database.Helper.GetStringValue(dlg.AddressOfSender)
                                                        , Database.Tables.PdfDataCommon.Columns[Database.Tables.PdfDataCommon.COLUMNS.PDFID]
                                                        , _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].PdfId
                                        });

                                        dbPdfDataCommon.ExecuteScalar(sSql);
                                    }
                                }
                            }

                            // In both modes the current report's cache entry is set last,
                            // overwriting any value the loop above gave it. When there is none,
                            // _WavFileContentEmpty is set instead.
                            if (_Last_UC_FileWavEntry != null && _DictOfWavFileContent != null && _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                            {
                                _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = dlg.AddressOfSender;
                            }
                            else
                            {
                                _WavFileContentEmpty.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = dlg.AddressOfSender;
                            }
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a customer and applies its name and five detail values. The dialog
        /// receives the customer dictionary and the name shown in labCustomerName, and only a
        /// confirmed dialog with a selected row proceeds. Errors in any later step are reported in
        /// a message box without undoing earlier writes.
        /// </summary>
        private void btnCustomers_Click(object sender, RoutedEventArgs e)
        {
            using (UC.Window.SelectCustomerDlg dlg = new UC.Window.SelectCustomerDlg(this.Title, _DictOfCustomers, labCustomerName.Content.ToString()))
            {
                dlg.Owner = this;
                if (dlg.ShowDialog().Value && dlg.lvCustomer.SelectedIndex > -1)
                {
                    try
                    {
                        // The dictionary returned by the dialog replaces the window's copy, so the
                        // default-customer search below reads the IsDefault flags from the
                        // dialog's dictionary.
                        _DictOfCustomers = dlg.DictOfCustomers;
                        List<UC.Window.SelectCustomerDlg.Customer> listOfCustomers = (List<UC.Window.SelectCustomerDlg.Customer>)dlg.lvCustomer.ItemsSource;
                        // Builds a Customer from the row at SelectedIndex in the list view's
                        // ItemsSource, which is read as a List of SelectCustomerDlg.Customer.
                        Database.Tables.Customers.Customer customer = new Database.Tables.Customers.Customer(
                            listOfCustomers[dlg.lvCustomer.SelectedIndex].Id
                            , listOfCustomers[dlg.lvCustomer.SelectedIndex].Name
                            , listOfCustomers[dlg.lvCustomer.SelectedIndex].Value0
                            , listOfCustomers[dlg.lvCustomer.SelectedIndex].Value1
                            , listOfCustomers[dlg.lvCustomer.SelectedIndex].Value2
                            , listOfCustomers[dlg.lvCustomer.SelectedIndex].Value3
                            , listOfCustomers[dlg.lvCustomer.SelectedIndex].Value4
                            , listOfCustomers[dlg.lvCustomer.SelectedIndex].IsDefault);

                        this.SetCustomerValues(customer);

                        // -1 stands for "there was no default customer before", and in that case
                        // the reset question below is skipped.
                        long iOldDefaultCustomerId = -1;

                        if (_DefaultCustomer != null)
                        {
                            iOldDefaultCustomerId = _DefaultCustomer.Id;
                        }

                        // Takes the first entry flagged IsDefault as the new default, stores a
                        // copy in _DefaultCustomer and writes its Id through
                        // Clients.WriteDefaultCustomer. If the default is the chosen customer, its
                        // values are applied again from that copy; otherwise only the status bar
                        // shows the default's name. If no entry is flagged, _DefaultCustomer and
                        // the stored default stay as they were.
                        foreach (KeyValuePair<long, Database.Tables.Customers.Customer> pair in _DictOfCustomers)
                        {
                            if (pair.Value.IsDefault)
                            {
                                _DefaultCustomer = new Database.Tables.Customers.Customer(
                                    pair.Value.Id
                                    , pair.Value.Name
                                    , pair.Value.Value0
                                    , pair.Value.Value1
                                    , pair.Value.Value2
                                    , pair.Value.Value3
                                    , pair.Value.Value4
                                    , pair.Value.IsDefault);

                                using (Database.Tables.Clients dbClients = new Database.Tables.Clients())
                                {
                                    dbClients.WriteDefaultCustomer(_DefaultCustomer.Id);
                                }

                                if (_DefaultCustomer.Id == customer.Id)
                                {
                                    this.SetCustomerValues(_DefaultCustomer);
                                }
                                else
                                {
                                    // The status bar names the default customer, which here
                                    // differs from the customer just chosen.
                                    statusBarItemTextBlockCustomer.Text = _DefaultCustomer.Name;
                                }

                                break;
                            }
                        }

                        #region Update UI label
                        // Customer values Value0 to Value4 map to the placeholders
                        // ___CLIENT_CUSTOMER_1___ to ___CLIENT_CUSTOMER_5___, one position higher.
                        // Each label is set only if the page has that placeholder.
                        if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_1___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_1___"]).Text = customer.Value0;
                        }
                        if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_2___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_2___"]).Text = customer.Value1;
                        }
                        if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_3___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_3___"]).Text = customer.Value2;
                        }
                        if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_4___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_4___"]).Text = customer.Value3;
                        }
                        if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_5___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_5___"]).Text = customer.Value4;
                        }
                        #endregion

                        // The reset question is asked only when a default existed before and its
                        // Id changed; because of the && order, the message box is not shown
                        // otherwise. For example, old default Id 3 and new default Id 5 asks,
                        // while an old Id of -1, or Id 5 staying 5, does not. The resource text
                        // gets Environment.NewLine as its {0}.
                        bool bResetAll = false;
                        if (iOldDefaultCustomerId > -1 && iOldDefaultCustomerId != _DefaultCustomer.Id
                            && MessageBox.Show(this, String.Format(Application.Current.FindResource("MessageBox_Text_AskResetAllDefaultCustomerValues") as String, new object[] { Environment.NewLine }), this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            bResetAll = true;
                        }

                        if (bResetAll)
                        {
                            // Reset path: every cached report not yet accepted in the map viewer
                            // (MapViewerAcceptedByUser false) gets the chosen customer's five
                            // values in its cache. Its PdfDataCommon row, selected by its PdfId,
                            // gets the name plus the five details. Accepted reports keep their
                            // customer, and unlike the single-report path below, PdfDataDevice
                            // rows are not written here.
                            using (Database.Tables.PdfDataCommon dbPdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                            {
                                foreach (KeyValuePair<string, UC.Window.ReportTemplate.WavFileContent> pair in _DictOfWavFileContent)
                                {
                                    if (!pair.Value.MapViewerAcceptedByUser)
                                    {
                                        pair.Value.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = customer.Value0;
                                        pair.Value.DictOfVariableContent["___CLIENT_CUSTOMER_2___"] = customer.Value1;
                                        pair.Value.DictOfVariableContent["___CLIENT_CUSTOMER_3___"] = customer.Value2;
                                        pair.Value.DictOfVariableContent["___CLIENT_CUSTOMER_4___"] = customer.Value3;
                                        pair.Value.DictOfVariableContent["___CLIENT_CUSTOMER_5___"] = customer.Value4;

                                        dbPdfDataCommon.Update(
                                            new Dictionary<int, object>() { 
                                                { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTNAME, customer.Name }
                                                , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL1, customer.Value0 }
                                                , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL2, customer.Value1 }
                                                , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL3, customer.Value2 }
                                                , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL4, customer.Value3 }
                                                , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL5, customer.Value4 }
                                            }
                                            , new Dictionary<int, string>() {
                                                { 1, pair.Value.PdfId.ToString() }
                                            }
                                        );
                                    }
                                }
                            }
                            // _WavFileContentEmpty takes the same five values, so it matches the
                            // chosen customer as well.
                            _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = customer.Value0;
                            _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_2___"] = customer.Value1;
                            _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_3___"] = customer.Value2;
                            _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_4___"] = customer.Value3;
                            _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_5___"] = customer.Value4;
                        }
                        else
                        {
                            // Without a reset, only the current cached report is changed. With no
                            // cached current report, nothing is stored beyond the labels and the
                            // earlier SetCustomerValues call.
                            if (_Last_UC_FileWavEntry != null && _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                            {
                                if (_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                                {
                                    _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = customer.Value0;
                                    _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_2___"] = customer.Value1;
                                    _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_3___"] = customer.Value2;
                                    _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_4___"] = customer.Value3;
                                    _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___CLIENT_CUSTOMER_5___"] = customer.Value4;
                                }

                                // Writes the name and the five details to the current report's
                                // PdfDataCommon row, selected by its PdfId.
                                using (Database.Tables.PdfDataCommon dbPdfDataCommon = new Library.Database.Tables.PdfDataCommon())
                                {
                                    dbPdfDataCommon.Update(
                                        new Dictionary<int, object>() {
                                            { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTNAME, customer.Name }
                                            , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL1, customer.Value0 }
                                            , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL2, customer.Value1 }
                                            , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL3, customer.Value2 }
                                            , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL4, customer.Value3 }
                                            , { (int)Database.Tables.PdfDataCommon.COLUMNS.CLIENTDETAIL5, customer.Value4 } }
                                        , new Dictionary<int, string>() {
                                            { 1, _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].PdfId.ToString() }
                                        }
                                    );
                                }

                                // Copies the customer placeholders of the current report into its
                                // PdfDataDevice rows, matched by placeholder name and PdfId. The
                                // key passes through GetStringValue, while the PdfId goes in as
                                // plain number text.
                                using (Database.Tables.PdfDataDevice dbPdfDataDevice = new Library.Database.Tables.PdfDataDevice())
                                {
                                    foreach (KeyValuePair<string, object> pair in _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent)
                                    {
                                        // The first 19 characters of "___CLIENT_CUSTOMER_1___" are
                                        // "___CLIENT_CUSTOMER_": three underscores, six letters of
                                        // CLIENT, one underscore, eight letters of CUSTOMER and
                                        // one underscore. All five keys from _1___ to _5___
                                        // therefore match, as would any other key with that
                                        // prefix. Each matched value is stored as its ToString
                                        // text.
                                        if (pair.Key.StartsWith("___CLIENT_CUSTOMER_1___".Substring(0, 19)))
                                        {
                                            dbPdfDataDevice.Update(
                                                new Dictionary<int, object>() { 
                                                    { (int)Database.Tables.PdfDataDevice.COLUMNS.VALUE, pair.Value.ToString() } }
                                                , new Dictionary<int, string>() { 
                                                    { (int)Database.Tables.PdfDataDevice.COLUMNS.PLACEHOLDER, Database.Helper.GetStringValue(pair.Key) }
                                                    , { (int)Database.Tables.PdfDataDevice.COLUMNS.PDFID, _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].PdfId.ToString() }
                                                }
                                             );
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                }
            }
        }

        /// <summary>
        /// Edits the report notice. The dialog is prefilled from txtReportNotice. After
        /// confirmation with non-empty text, the notice goes to the canvas TextBlock if the page
        /// has ___REPORT_NOTICE___, then to the text box and the cache. An empty entry changes
        /// nothing, so the old notice stays.
        /// </summary>
        private void btnReportNotice_Click(object sender, RoutedEventArgs e)
        {
            using (UC.Window.InputNoticeDlg dlg = new UC.Window.InputNoticeDlg(this.Title))
            {
                dlg.Owner = this;
                dlg.txtValue.Text = txtReportNotice.Text;

                if (dlg.ShowDialog().Value)
                {
                    if (!String.IsNullOrEmpty(dlg.txtValue.Text))
                    {
                        if (_DictOfCanvasPageObject.ContainsKey("___REPORT_NOTICE___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject["___REPORT_NOTICE___"]).Text = dlg.txtValue.Text;
                        }
                        txtReportNotice.Text = dlg.txtValue.Text;

                        // For a cached current report, the notice is saved at once through
                        // SavePdfDataCommon with that report's content. Otherwise it only lands in
                        // _WavFileContentEmpty, and no database write happens here.
                        if (_Last_UC_FileWavEntry != null && _DictOfWavFileContent != null && _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                        {
                            _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___REPORT_NOTICE___"] = dlg.txtValue.Text.ToString();

                            SavePdfDataCommon(_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName]);
                        }
                        else
                        {
                            _WavFileContentEmpty.DictOfVariableContent["___REPORT_NOTICE___"] = dlg.txtValue.Text.ToString();
                        }
                    }
                }
            }
        }
    }
}
