namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Shows the program name (the main window title) and its version.
    /// </summary>
    public partial class InfoAboutDlg : System.Windows.Window
    {
        public InfoAboutDlg(string title, string version)
        {
            InitializeComponent();
            Title = title;
            tbProduct.Text = title;
            runVersion.Text = version;
        }
    }
}
