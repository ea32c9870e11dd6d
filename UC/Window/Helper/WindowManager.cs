using System.Globalization;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Helper
{
    /// <summary>
    /// Keeps a window's position, size and state in the user ini, [GUI] &lt;name&gt;_WindowPos =
    /// "left;top;width;height;state" (invariant numbers).
    /// </summary>
    public static class WindowManager
    {
        /// <summary>
        /// Applies the stored position; without a valid stored value the window is left as it is.
        /// </summary>
        public static void ReadWindowPos(System.Windows.Window window, string iniFileUser, string name)
        {
            string[] values = IniFile.ReadFromIni(iniFileUser, IniFile.INI_SECTION.GUI, name + "_WindowPos", string.Empty).Split(';');
            double[] pos = new double[4];
            if (values.Length != 5)
            {
                return;
            }
            for (int i = 0; i < 4; i++)
            {
                if (!double.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out pos[i]))
                {
                    return;
                }
            }
            window.Left = pos[0];
            window.Top = pos[1];
            window.Width = pos[2];
            window.Height = pos[3];
            if (values[4] == WindowState.Maximized.ToString())
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Stores the normal (restored) bounds and whether the window is maximized.
        /// </summary>
        public static void WriteWindowPos(System.Windows.Window window, string iniFileUser, string name)
        {
            Rect r = window.WindowState == WindowState.Normal
                ? new Rect(window.Left, window.Top, window.Width, window.Height)
                : window.RestoreBounds;
            string value = string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4}",
                r.Left, r.Top, r.Width, r.Height, window.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal);
            IniFile.WriteToIni(iniFileUser, IniFile.INI_SECTION.GUI, name + "_WindowPos", value);
        }
    }
}
