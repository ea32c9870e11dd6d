/*
 * Holds a fixed decimal latitude and longitude and prints each with six decimals and a comma
 * separator; formatting with the invariant culture first keeps the result the same on every
 * machine.
 */
using System.Globalization;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper
{
    public class LatLon
    {
        public LatLon(decimal latitude, decimal longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public decimal Latitude { get; }

        public decimal Longitude { get; }

        /// <summary>Six decimals with a comma as decimal point, e.g. "48,137154".</summary>
        public string LatitudeAsStringWithComma => Latitude.ToString("0.000000", CultureInfo.InvariantCulture).Replace('.', ',');

        public string LongitudeAsStringWithComma => Longitude.ToString("0.000000", CultureInfo.InvariantCulture).Replace('.', ',');
    }
}
