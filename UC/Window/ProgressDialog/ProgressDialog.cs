using System;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ProgressDialog
{
    /// <summary>
    /// Progress window for operations that must run on the UI thread (they open dialogs): Execute
    /// shows the window modeless, runs the operation synchronously and closes the window.
    /// </summary>
    public class ProgressDialog
    {
        private ProgressDialogEx.ProgressDialog _Window;

        public static ProgressDialog Current { get; private set; }

        public static void Execute(System.Windows.Window owner, string label, Action operation, ProgressDialogSettings settings)
        {
            ProgressDialogEx.ProgressDialog window = new ProgressDialogEx.ProgressDialog(owner, label, settings.ShowSubLabel, settings.ShowCancelButton, settings.Indeterminate);
            Current = new ProgressDialog { _Window = window };
            window.Show();
            try
            {
                operation();
            }
            finally
            {
                Current = null;
                window.Close();
            }
        }

        public void Report(string message)
        {
            _Window.SetSubLabel(message);
        }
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
