using System.Collections.Generic;
using System.Linq;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Helper
{
    /// <summary>
    /// The device families, known by the first digits of the serial number "ddd EE ffffff".
    /// </summary>
    public static class JalnolinBus
    {
        private class DeviceFamily
        {
            public DeviceFamily(string name, bool usesInchUnits = false)
            {
                Name = name;
                UsesInchUnits = usesInchUnits;
            }

            public readonly string Name;
            public readonly bool UsesInchUnits;
        }

        // Serial prefix → family. No family is known to measure in inch.
        private static readonly Dictionary<string, DeviceFamily> _Families = new Dictionary<string, DeviceFamily>()
        {
            { "103 01", new DeviceFamily("A200") },
            { "104 01", new DeviceFamily("C200") },
            { "104 02", new DeviceFamily("C200") },
            { "104 03", new DeviceFamily("C200") },
            { "104 04", new DeviceFamily("C200") },
            { "104 11", new DeviceFamily("AC200") },
            { "104 12", new DeviceFamily("AC200") },
            { "104 13", new DeviceFamily("AC200") },
            { "104 14", new DeviceFamily("AC200") },
            { "104 15", new DeviceFamily("AC200") },
            { "104 16", new DeviceFamily("AC200") },
            { "104 17", new DeviceFamily("AC200") },
            { "104 18", new DeviceFamily("AC200") }
        };

        public static bool IsDevicePrefixValid(string serialNr)
        {
            return GetFamily(serialNr) != null;
        }

        /// <summary>"A200", "C200" or "AC200"; "" for an unknown serial.</summary>
        public static string GetDeviceName(string serialNr)
        {
            DeviceFamily family = GetFamily(serialNr);
            return family == null ? string.Empty : family.Name;
        }

        public static bool DeviceUsesInchUnits(string serialNr)
        {
            DeviceFamily family = GetFamily(serialNr);
            return family != null && family.UsesInchUnits;
        }

        /// <summary>Takes "ddd EE ffffff" or the 11 digits without spaces.</summary>
        private static DeviceFamily GetFamily(string serialNr)
        {
            string digits = new string((serialNr ?? string.Empty).Where(char.IsDigit).ToArray());
            DeviceFamily family;
            if (digits.Length < 5 || !_Families.TryGetValue(digits.Substring(0, 3) + " " + digits.Substring(3, 2), out family))
            {
                return null;
            }
            return family;
        }

        /// <summary>A device known by its serial number (from the measurements or the -SewBus start argument).</summary>
        public class EA20Device
        {
            public EA20Device(string serialNr) : this(serialNr, string.Empty, 0)
            {
            }

            public EA20Device(string serialNr, string deviceName, ushort version)
            {
                SerialNr = serialNr;
                DeviceName = deviceName;
                Version = version;
            }

            public string SerialNr { get; }
            public string DeviceName { get; }
            public ushort Version { get; }
        }
    }
}
