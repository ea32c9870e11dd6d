using System;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.HintDialogs
{
    /// <summary>
    /// Small hint window placed by the caller (Left/Top). The hints 101..401 differ only in text and
    /// in which of the check box and the Next button they show.
    /// </summary>
    public partial class HintDlg : System.Windows.Window, IDisposable
    {
        /// <param name="showHint">initial state of "show at startup"; null hides the check box</param>
        protected HintDlg(string hintKey, bool? showHint, bool showNextButton)
        {
            InitializeComponent();
            tbHint.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty, hintKey);
            if (showHint.HasValue)
            {
                chkShowAtStartup.IsChecked = showHint.Value;
            }
            else
            {
                chkShowAtStartup.Visibility = Visibility.Collapsed;
            }
            btnNext.Visibility = showNextButton ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// True only when the user pressed Next.
        /// </summary>
        public bool ShowNext { get; private set; }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            ShowNext = true;
            Close();
        }

        public void Dispose()
        {
        }
    }

    public class HintDlg101 : HintDlg
    {
        public HintDlg101(bool showHint) : base("HintDlg101_Text", showHint, true) { }
    }

    public class HintDlg102 : HintDlg
    {
        public HintDlg102(bool showHint) : base("HintDlg102_Text", showHint, true) { }
    }

    public class HintDlg103 : HintDlg
    {
        public HintDlg103(bool showHint, bool showNextButton) : base("HintDlg103_Text", showHint, showNextButton) { }
    }

    public class HintDlg201 : HintDlg
    {
        public HintDlg201() : base("HintDlg201_Text", null, true) { }
    }

    public class HintDlg401 : HintDlg
    {
        public HintDlg401() : base("HintDlg401_Text", null, false) { }
    }
}
