/*
 * Shows the given list of files in a dialog and reports the user's choice through two public
 * fields, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Lists the read files that are already stored and asks whether to open them.
    /// </summary>
    public partial class AskToOpenAlreadyStoredMeasDlg : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// Both stay false unless Open is clicked, so closing the dialog any other way means
        /// neither open nor delete.
        /// </summary>
        public bool openExistingFiles;
        public bool deleteNotOpenExistingFiles;

        public AskToOpenAlreadyStoredMeasDlg(List<ListEntry> listOfFiles) : this(null, listOfFiles)
        {
            // Without a title the owner's title is shown.
            Loaded += (s, e) => Title = Owner?.Title;
        }

        public AskToOpenAlreadyStoredMeasDlg(string title, List<ListEntry> listOfFiles)
        {
            InitializeComponent();
            Title = title;
            lvFiles.ItemsSource = listOfFiles;
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            openExistingFiles = true;
            // IsChecked is nullable; only a checked box counts, an indeterminate one does not.
            deleteNotOpenExistingFiles = chkDelete.IsChecked == true;
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Read-only rows bound to lvFiles.
        /// </summary>
        public class ListEntry
        {
            public ListEntry(int number, string fileName, bool isAlreadyOpen)
            {
                Number = number;
                FileName = fileName;
                IsAlreadyOpen = isAlreadyOpen;
            }

            public int Number { get; }
            public string FileName { get; }
            public bool IsAlreadyOpen { get; }
        }
    }
}
