using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization.Helper
{
    /// <summary>
    /// Display names of the A200 code values (.snd file): resource "A200_&lt;Field&gt;_&lt;code&gt;",
    /// the code itself when no such resource exists.
    /// </summary>
    public static class A200
    {
        public static string GetPipeMaterial(int value) => GetText("A200_PipeMaterial_", value);

        public static string GetGroundType(int value) => GetText("A200_GroundType_", value);

        public static string GetSensor(int value) => GetText("A200_Sensor_", value);

        public static string GetLeakIndication(int value) => GetText("A200_LeakIndication_", value);

        public static string GetMethod(int value) => GetText("A200_Method_", value);

        public static string GetType(int value) => GetText("A200_Type_", value);

        private static string GetText(string prefix, int value)
        {
            return Application.Current?.TryFindResource(prefix + value) as string ?? value.ToString();
        }
    }
}
