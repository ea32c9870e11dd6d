using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization.Helper
{
    public static class C200
    {
        /// <summary>
        /// Display name of a C200 pipe material code (resource "C200_PipeMaterial_&lt;code&gt;");
        /// "" for an unused section (sectionUsed 0). Any other value, e.g. a name already
        /// translated, comes back unchanged.
        /// </summary>
        public static string GetPipeMaterial(int sectionUsed, string value)
        {
            if (sectionUsed == 0)
            {
                return string.Empty;
            }
            return Application.Current?.TryFindResource("C200_PipeMaterial_" + value) as string ?? value;
        }
    }
}
