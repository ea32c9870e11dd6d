/*
 * Shows a modal progress window while an operation runs on a BackgroundWorker. The worker starts
 * only once the window has loaded, and ShowDialog blocks Execute until RunWorkerCompleted closes
 * the window. The operation reaches the window through Current and calls
 * ReportWithCancellationCheck. That method throws OperationCanceledException once Cancel or the
 * close box has requested cancellation, and DoWork turns it into a cancelled result. Any other
 * exception ends up as OperationFailed. The other ProgressDialog uses the internal constructor
 * without a worker, so cancellation never applies there.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ProgressDialogEx
{
    /// <summary>
    /// Modal progress window; Execute runs the operation on a BackgroundWorker. The operation
    /// ends early when ReportWithCancellationCheck finds that the user pressed Cancel.
    /// </summary>
    public partial class ProgressDialog : System.Windows.Window
    {
        /// <summary>
        /// Null when the window is built by the other ProgressDialog; the worker checks below then
        /// do nothing.
        /// </summary>
        private BackgroundWorker _Worker;

        public static ProgressDialog Current { get; private set; }

        internal ProgressDialog(System.Windows.Window owner, string label, bool showSubLabel, bool showCancelButton, bool indeterminate)
        {
            InitializeComponent();
            Owner = owner;
            // A null owner leaves the title null.
            Title = owner?.Title;
            tbLabel.Text = label;
            tbSubLabel.Visibility = showSubLabel ? Visibility.Visible : Visibility.Collapsed;
            btnCancel.Visibility = showCancelButton ? Visibility.Visible : Visibility.Collapsed;
            progressBar.IsIndeterminate = indeterminate;
        }

        public static ProgressDialogResult Execute(System.Windows.Window owner, string label, Action operation, ProgressDialogSettings settings)
        {
            ProgressDialogResult result = new ProgressDialogResult();
            ProgressDialog dlg = new ProgressDialog(owner, label, settings.ShowSubLabel, settings.ShowCancelButton, settings.Indeterminate);

            dlg._Worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            dlg._Worker.DoWork += (sender, e) =>
            {
                try
                {
                    operation();
                }
                catch (OperationCanceledException)
                {
                    // Only this path yields Cancelled; an operation that ignores the request and
                    // returns normally is reported as not cancelled.
                    e.Cancel = true;
                }
            };
            dlg._Worker.RunWorkerCompleted += (sender, e) =>
            {
                result.Cancelled = e.Cancelled;
                // By the time RunWorkerCompleted runs, IsBusy is already false, so the Close below
                // passes Window_Closing.
                result.OperationFailed = e.Error != null;
                dlg.Close();
            };
            // Starting on Loaded ensures the window exists before the operation can report to it.
            dlg.Loaded += (sender, e) => dlg._Worker.RunWorkerAsync();

            // Set before ShowDialog blocks, so the operation finds the window through Current for
            // its whole run.
            Current = dlg;
            try
            {
                dlg.ShowDialog();
            }
            finally
            {
                Current = null;
            }
            return result;
        }

        /// <summary>
        /// Shows the progress; throws OperationCanceledException (ending the operation as
        /// cancelled) when the user pressed Cancel.
        /// </summary>
        public void ReportWithCancellationCheck(int percent, string message)
        {
            // Called on the worker thread, and the check comes before any update, so a cancelled
            // run shows no further progress.
            if (_Worker != null && _Worker.CancellationPending)
            {
                throw new OperationCanceledException();
            }
            // Invoke is synchronous, so the worker waits until the UI thread has applied the
            // values.
            Dispatcher.Invoke(() =>
            {
                progressBar.Value = percent;
                tbSubLabel.Text = message;
            });
        }

        internal void SetSubLabel(string message)
        {
            // Used by the other ProgressDialog on the UI thread, where Invoke runs the update
            // directly.
            Dispatcher.Invoke(() => tbSubLabel.Text = message);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            btnCancel.IsEnabled = false;
            // CancelAsync only sets CancellationPending; the operation stops at its next
            // ReportWithCancellationCheck.
            _Worker?.CancelAsync();
        }

        // The window stays open until the operation has ended; closing it asks for cancellation.
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_Worker != null && _Worker.IsBusy)
            {
                e.Cancel = true;
                btnCancel.IsEnabled = false;
                _Worker.CancelAsync();
            }
        }
    }

    public class ProgressDialogResult
    {
        public bool Cancelled { get; internal set; }
        public bool OperationFailed { get; internal set; }
    }

    public class ProgressDialogSettings
    {
        public ProgressDialogSettings(bool showSubLabel, bool showCancelButton, bool indeterminate)
        {
            ShowSubLabel = showSubLabel;
            ShowCancelButton = showCancelButton;
            Indeterminate = indeterminate;
        }

        public bool ShowSubLabel { get; }
        public bool ShowCancelButton { get; }
        public bool Indeterminate { get; }
    }
}
