/*
 * Lets the user edit, delete and mark a default among the stored customers. The constructor copies
 * each stored customer into an editable Customer row shown in lvCustomer. The buttons first commit
 * any pending grid edit and act only if that succeeds. OK syncs the database with the rows: ids
 * that vanished are deleted, rows with Id 0 are inserted and all others are updated.
 * DictOfCustomers is then rebuilt from the saved rows and the default customer's id is written.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Lists the customers for editing (the grid's last row adds one), deletes them and marks the
    /// default. OK writes the list to the customers table and the default to the clients table;
    /// the caller then reads the selected row of lvCustomer and DictOfCustomers.
    /// </summary>
    public partial class SelectCustomerDlg : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// Editable copy of one customer row; Id 0 marks a row added in the grid that has no
        /// database id yet.
        /// </summary>
        public class Customer
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public string Value0 { get; set; }
            public string Value1 { get; set; }
            public string Value2 { get; set; }
            public string Value3 { get; set; }
            public string Value4 { get; set; }
            public bool IsDefault { get; set; }
        }

        private readonly List<Customer> _Customers = new List<Customer>();

        public SelectCustomerDlg(string title, Dictionary<long, Customers.Customer> customers, string customerName)
        {
            InitializeComponent();
            Title = title;
            DictOfCustomers = customers;
            foreach (Customers.Customer c in customers.Values)
            {
                _Customers.Add(new Customer { Id = c.Id, Name = c.Name, Value0 = c.Value0, Value1 = c.Value1, Value2 = c.Value2, Value3 = c.Value3, Value4 = c.Value4, IsDefault = c.IsDefault });
            }
            lvCustomer.ItemsSource = _Customers;
            // FindIndex returns -1 when no name matches, which leaves nothing selected.
            lvCustomer.SelectedIndex = _Customers.FindIndex(c => c.Name == customerName);
        }

        /// <summary>
        /// Still the caller's dictionary until OK replaces it with one rebuilt from the saved rows.
        /// </summary>
        public Dictionary<long, Customers.Customer> DictOfCustomers { get; private set; }

        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            Customer selected = lvCustomer.SelectedItem as Customer;
            // CommitEdit returns false when the pending row edit cannot be committed, and then
            // nothing changes.
            if (selected != null && lvCustomer.CommitEdit(DataGridEditingUnit.Row, true))
            {
                // Leaves exactly one row marked as default.
                _Customers.ForEach(c => c.IsDefault = c == selected);
                lvCustomer.Items.Refresh();
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            Customer selected = lvCustomer.SelectedItem as Customer;
            if (selected != null && lvCustomer.CommitEdit(DataGridEditingUnit.Row, true))
            {
                // Only the list changes here; the database delete happens on OK, where the id is
                // missing from the list.
                _Customers.Remove(selected);
                lvCustomer.Items.Refresh();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // If the pending edit cannot be committed, the dialog stays open and nothing is saved.
            if (!lvCustomer.CommitEdit(DataGridEditingUnit.Row, true))
            {
                return;
            }
            // The new-row placeholder is no customer: the caller indexes the list with SelectedIndex.
            if (!(lvCustomer.SelectedItem is Customer))
            {
                lvCustomer.SelectedIndex = -1;
            }

            Dictionary<long, Customers.Customer> dict = new Dictionary<long, Customers.Customer>();
            using (Customers table = new Customers())
            {
                // Deletes every original id that no longer appears in the list.
                foreach (long id in DictOfCustomers.Keys)
                {
                    if (!_Customers.Exists(c => c.Id == id))
                    {
                        table.ExecuteNonQuery(string.Format("delete from {0} where {1} = @id", Customers.TABLE_NAME, Customers.Columns[Customers.COLUMNS.ID]), new Dictionary<string, object>() { { "@id", id } });
                    }
                }
                foreach (Customer c in _Customers)
                {
                    // Value0..Value4 are stored in the columns VALUE1..VALUE5, shifted by one.
                    Dictionary<int, object> values = new Dictionary<int, object>()
                    {
                        { (int)Customers.COLUMNS.NAME, c.Name },
                        { (int)Customers.COLUMNS.VALUE1, c.Value0 },
                        { (int)Customers.COLUMNS.VALUE2, c.Value1 },
                        { (int)Customers.COLUMNS.VALUE3, c.Value2 },
                        { (int)Customers.COLUMNS.VALUE4, c.Value3 },
                        { (int)Customers.COLUMNS.VALUE5, c.Value4 },
                    };
                    if (c.Id == 0)
                    {
                        // The new database id replaces 0, so the rebuilt dictionary is keyed by
                        // real ids.
                        c.Id = table.Insert(null, values);
                    }
                    else
                    {
                        table.Update(values, new Dictionary<int, string>() { { (int)Customers.COLUMNS.ID, c.Id.ToString() } });
                    }
                    dict[c.Id] = new Customers.Customer(c.Id, c.Name, c.Value0, c.Value1, c.Value2, c.Value3, c.Value4, c.IsDefault);
                }
            }
            // Find returns the first row marked default; if there is none, the clients table is
            // not written.
            Customer defaultCustomer = _Customers.Find(c => c.IsDefault);
            if (defaultCustomer != null)
            {
                using (Clients clients = new Clients())
                {
                    clients.WriteDefaultCustomer(defaultCustomer.Id);
                }
            }
            // Replaced only after every row has been saved, so a failed write leaves the old
            // dictionary in place.
            DictOfCustomers = dict;
            DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}
