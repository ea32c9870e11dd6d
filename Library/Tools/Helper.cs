using System.Globalization;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Tools
{
    public static class Helper
    {
        /// <summary>Parses a number with a comma or a dot as decimal point, whatever the culture.</summary>
        public static decimal ConvertToDecimal(string value)
        {
            return decimal.Parse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
