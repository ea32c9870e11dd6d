using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Location
{
    /// <summary>Office position of the German company, the default home position.</summary>
    public static class LOCATION_JALNOLIN_GMBH
    {
        public static LatLon LatLon { get; } = new LatLon(48.137154m, 11.576124m);
    }

    /// <summary>Office position of the French company.</summary>
    public static class LOCATION_JALNOLIN_SARL
    {
        public static LatLon LatLon { get; } = new LatLon(48.856613m, 2.352222m);
    }
}
