/*
 * Presets two radio-button pairs, sort order and sort field, from the constructor arguments; OK
 * confirms the dialog with DialogResult true.
 */
using System;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Choice of order and field for the measurement list; the caller reads the four radio buttons.
    /// </summary>
    public partial class SelectSortingOptionsDlg : System.Windows.Window, IDisposable
    {
        public enum SORT_ORDER { ASC, DESC }
        public enum SORT_FIELD { DATETIME, FILENAME }

        public SelectSortingOptionsDlg(string title, SORT_ORDER order, SORT_FIELD field)
        {
            InitializeComponent();
            Title = title;
            // Each enum has two named values, so a named value checks exactly one button of its
            // pair.
            rbAsc.IsChecked = order == SORT_ORDER.ASC;
            rbDesc.IsChecked = order == SORT_ORDER.DESC;
            rbFileName.IsChecked = field == SORT_FIELD.FILENAME;
            rbDateTime.IsChecked = field == SORT_FIELD.DATETIME;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, this closes it and makes ShowDialog return true.
            DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}
