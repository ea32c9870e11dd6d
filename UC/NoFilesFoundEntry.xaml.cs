/*
 * Stands in the file list while no file is open and only forwards mouse enter and mouse leave to
 * its owner, passing itself as the sender.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC
{
    /// <summary>
    /// Placeholder shown in the file list while no file is open.
    /// </summary>
    public partial class NoFilesFoundEntry : UserControl
    {
        public delegate void UC_MouseEnter_EventHandler(NoFilesFoundEntry sender);
        public delegate void UC_MouseLeave_EventHandler(NoFilesFoundEntry sender);

        /// <summary>
        /// Each event is raised only when a handler is attached.
        /// </summary>
        public event UC_MouseEnter_EventHandler UC_MouseEnter;
        public event UC_MouseLeave_EventHandler UC_MouseLeave;

        public NoFilesFoundEntry()
        {
            InitializeComponent();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            UC_MouseEnter?.Invoke(this);
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            UC_MouseLeave?.Invoke(this);
        }
    }
}
