/*
 * Reads one device measurement file into properties and lets callers patch its comment and serial
 * in the file or in the A200 .snd text. The constructor and Analyze both run Reset, which takes
 * the type and a first start time from the file name alone. Analyze then walks the RIFF chunks in
 * ReadStructure, whose PCI0 and SPC branches fill the C200 properties as side effects, and for
 * A200 adds the .snd values in ReadA200. The ChangeLocation methods only touch memory, so the next
 * Analyze discards them, while the ChangeComment and ChangeSerialNr methods write files or buffers
 * and keep no parsed state besides Comment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Helper
{
    /// <summary>
    /// Reads one measurement file of an A200 or C200 device. The file format lives here and nowhere else:
    ///
    /// Both kinds are RIFF/WAVE files ("RIFF" u32 "WAVE", then chunks: 4CC, u32 size, payload padded to an even
    /// length; little-endian). 'fmt ' (PCM) and 'data' hold the recording; unknown chunks are skipped.
    ///
    /// A200: the WAV holds only 'fmt ' and 'data'. The data sit in the sibling .snd file, UTF-8 text with one
    /// Key=Value per line, numbers in the invariant culture: SerialNr (ddd EE ffffff), StartDateTime
    /// (yyyyMMddHHmmss), Comment, Latitude, Longitude, DurationSeconds, NoiseLevel, FilterRange, FilterLowCut,
    /// FilterHighCut, GroundType, LeakIndication, Method, PipeMaterial, Sensor, Type, Volume, FFT (comma list of
    /// ushort).
    ///
    /// C200: 'PCI0' (196 bytes, see the PCI0_* offsets), 'SPC0'/'SPC1' (i16[512] max/min graph), 'SPC2'/'SPC3'
    /// (opaque), 'IT01'..'IT13' (items; IT04..IT08 are the pipe sections 1..5: i32 used, f32 length m, i32 material,
    /// f32 diameter mm, f32 sound velocity m/s). The .svm sibling is never read.
    ///
    /// A file is A200 when a .snd lies next to it or its name ends in the device stamp yyyy_MM_dd_HH_mm_ss;
    /// any other file is C200.
    /// </summary>
    public partial class WavAnalyzer
    {
        /// <summary>Most files read from a device at once; -1 means no limit.</summary>
        public static readonly int MAX_WAV_ANALYZER = -1;

        /// <summary>
        /// Offsets inside the PCI0 payload. The comment field ends at 68 + 128 = 196, which is why
        /// PCI0_LENGTH is the smallest PCI0 chunk that ReadStructure and FindPci0 accept.
        /// </summary>
        private const int PCI0_SERIAL = 0;          // char[11] digits, all '0' = not set
        private const int PCI0_START = 11;          // char[14] yyyyMMddHHmmss
        private const int PCI0_PROPERTIES = 28;     // i32
        private const int PCI0_DURATION = 32;       // i32 seconds
        private const int PCI0_CALCULATIONS = 36;   // i32
        private const int PCI0_QUALITY = 40;        // i32 0..5
        private const int PCI0_DISTANCE_A = 44;     // f32 m, then distance B at 48
        private const int PCI0_POSITIONS = 52;      // i32 T1 lat, T1 lon, T2 lat, T2 lon in 1e-7 degrees
        private const int PCI0_COMMENT = 68;        // char[128] UTF-8, NUL-padded
        private const int PCI0_COMMENT_LENGTH = 128;
        private const int PCI0_LENGTH = 196;
        /// <summary>
        /// Count of i16 values in SPC0/SPC1, so such a chunk must be exactly 1024 bytes for
        /// ReadGraphic to use it.
        /// </summary>
        private const int GRAPHIC_LENGTH = 512;
        /// <summary>
        /// Five 4-byte fields (used, length, material, diameter, velocity) make 20 bytes; a shorter
        /// IT04..IT08 chunk gives no section.
        /// </summary>
        private const int PIPE_SECTION_LENGTH = 20;
        private const string A200_DEVICE_STAMP = "yyyy_MM_dd_HH_mm_ss";
        private const string STAMP = "yyyyMMddHHmmss";

        /// <summary>
        /// Backs DurationAsString; set from PCI0, or from the .snd only when every numeric key
        /// there parses.
        /// </summary>
        private int _DurationSeconds;

        public WavAnalyzer(string fileOfWav) : this(null, fileOfWav)
        {
        }

        /// <summary>
        /// The map provider is accepted for the callers; no address is looked up here (Location stays empty until
        /// the main window sets the address accepted on the map, or the one stored with the report).
        /// </summary>
        public WavAnalyzer(string mapProvider, string fileOfWav)
        {
            // A null path becomes "", which makes GetTypeOfWav answer UNKNOWN and Analyze return
            // at once.
            FileOfWav = fileOfWav ?? string.Empty;
            // Runs here so every property already holds a default, and the name-based type and
            // start time, before Analyze is called.
            Reset();
        }

        #region Properties
        public string FileOfWav { get; }
        public Exception LastException { get; private set; }
        /// <summary>
        /// Stays null when the file is not RIFF/WAVE; ReadA200 then still fills the properties but
        /// has no structure to attach its record to.
        /// </summary>
        public WavStructure Structure { get; private set; }
        public WavStructure.TYPE_OF_WAV TypeOfWav { get; private set; }
        /// <summary>The 11 serial digits as a number; 0 = not set.</summary>
        public long SerialNo { get; private set; }
        /// <summary>"ddd EE ffffff", or "" when no serial is set.</summary>
        public string SerialNr
        {
            get
            {
                // ParseSerial gives 0 for anything but 11 digits, so an all-zero PCI0 serial also
                // lands here.
                if (SerialNo <= 0)
                {
                    return string.Empty;
                }
                // D11 restores leading zeros before splitting 3/2/6, e.g. 10401123456 becomes "104
                // 01 123456".
                string digits = SerialNo.ToString("D11", CultureInfo.InvariantCulture);
                return string.Format("{0} {1} {2}", digits.Substring(0, 3), digits.Substring(3, 2), digits.Substring(5));
            }
        }
        public DateTime StartDateTime { get; private set; }
        public string[] Location { get; private set; }
        public string Comment { get; private set; }
        public bool HasPlayableWav
        {
            // Format code 1 is PCM in the WAV 'fmt ' chunk; DataLength is filled after the chunk
            // walk, so both come from the same ReadStructure pass.
            get { return Structure != null && Structure.WavStructure_Header != null && Structure.WavStructure_Header.AudioFormat == 1 && Structure.WavStructure_Header.DataLength > 0; }
        }
        /// <summary>Transmitter 1 at (0, 0), or for C200 transmitter 2 at (0, 0).</summary>
        public bool IsGpsNotSet
        {
            get
            {
                // For A200 only transmitter 1 is checked, since ReadA200 never sets transmitter 2.
                return (Transmitter1_Latitude == 0 && Transmitter1_Longitude == 0) ||
                       (TypeOfWav == WavStructure.TYPE_OF_WAV.C200 && Transmitter2_Latitude == 0 && Transmitter2_Longitude == 0);
            }
        }
        public string DurationAsString
        {
            // Minutes and seconds from the total, e.g. 125 seconds gives "02:05".
            get { return string.Format("{0:00}:{1:00}", _DurationSeconds / 60, _DurationSeconds % 60); }
        }
        public int NumberOfCalculations { get; private set; }
        public int QualityOfGraph { get; private set; }
        public float Transmitter1_Distance { get; private set; }
        public float Transmitter2_Distance { get; private set; }
        public decimal Transmitter1_Latitude { get; private set; }
        public decimal Transmitter1_Longitude { get; private set; }
        public decimal Transmitter2_Latitude { get; private set; }
        public decimal Transmitter2_Longitude { get; private set; }
        public string Transmitter1_Latitude_AsString
        {
            get { return Transmitter1_Latitude.ToString(CultureInfo.InvariantCulture); }
        }
        public string Transmitter1_Longitude_AsString
        {
            get { return Transmitter1_Longitude.ToString(CultureInfo.InvariantCulture); }
        }
        /// <summary>512 values or empty.</summary>
        public short[] GraphicMax_512 { get; private set; }
        public short[] GraphicMin_512 { get; private set; }
        #endregion

        #region Analyze
        /// <summary>
        /// Reads the file again; earlier ChangeLocation calls are discarded. Never throws: an error is kept in
        /// LastException. Every call rereads, so <paramref name="reread"/> changes nothing.
        /// </summary>
        public void Analyze(bool reread = false)
        {
            // Clears values from an earlier read, including locations set by ChangeLocation1/2.
            Reset();

            if (FileOfWav.Length == 0)
            {
                return;
            }

            try
            {
                byte[] bytes = File.ReadAllBytes(FileOfWav);

                // A non-RIFF file leaves Structure null; for A200 the .snd may still supply the
                // values.
                if (IsRiff(bytes))
                {
                    Structure = ReadStructure(bytes);
                }

                // TypeOfWav was fixed by Reset from the file name and a sibling .snd, not from the
                // chunks read above.
                if (TypeOfWav == WavStructure.TYPE_OF_WAV.A200)
                {
                    ReadA200();
                }
            }
            catch (Exception ex)
            {
                // Whatever was set before the throw stays, e.g. the serial and comment when a bad
                // FFT entry makes ReadA200 fail late.
                LastException = ex;
            }
        }

        private void Reset()
        {
            LastException = null;
            Structure = null;
            TypeOfWav = GetTypeOfWav(FileOfWav);
            SerialNo = 0;
            StartDateTime = GetStartDateTimeFromFileName(FileOfWav);
            Location = new string[] { string.Empty, string.Empty };
            Comment = string.Empty;
            _DurationSeconds = 0;
            NumberOfCalculations = 0;
            QualityOfGraph = 0;
            Transmitter1_Distance = Transmitter2_Distance = 0;
            Transmitter1_Latitude = Transmitter1_Longitude = Transmitter2_Latitude = Transmitter2_Longitude = 0;
            GraphicMax_512 = new short[0];
            GraphicMin_512 = new short[0];
        }

        private static WavStructure.TYPE_OF_WAV GetTypeOfWav(string fileOfWav)
        {
            if (fileOfWav.Length == 0)
            {
                return WavStructure.TYPE_OF_WAV.UNKNOWN;
            }
            string name = Path.GetFileNameWithoutExtension(fileOfWav);
            // The .snd check comes first, so a name without the stamp still counts as A200 when
            // its .snd exists; the date-valid stamp must sit at the very end of the name.
            if (File.Exists(GetA200SndFromWavFileName(fileOfWav)) ||
                (name.Length >= A200_DEVICE_STAMP.Length && ParseStamp(name.Substring(name.Length - A200_DEVICE_STAMP.Length), A200_DEVICE_STAMP).HasValue))
            {
                return WavStructure.TYPE_OF_WAV.A200;
            }
            return WavStructure.TYPE_OF_WAV.C200;
        }

        /// <summary>The stamp at the end of the name: the A200 device form, else the compact form; else MinValue.</summary>
        private static DateTime GetStartDateTimeFromFileName(string fileOfWav)
        {
            string name = Path.GetFileNameWithoutExtension(fileOfWav);
            // The A200 form is tried first; the compact form matches the names GenerateNewFileName
            // writes.
            foreach (string format in new string[] { A200_DEVICE_STAMP, STAMP })
            {
                if (name.Length >= format.Length)
                {
                    DateTime? stamp = ParseStamp(name.Substring(name.Length - format.Length), format);
                    if (stamp.HasValue)
                    {
                        return stamp.Value;
                    }
                }
            }
            // MinValue marks "no stamp"; ReadPci0 or ReadA200 may still replace it with the time
            // stored in the file.
            return DateTime.MinValue;
        }

        private static DateTime? ParseStamp(string text, string format)
        {
            DateTime value;
            // Exact parse in the invariant culture, so text of the right length that is not a real
            // date and time still fails.
            return DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : (DateTime?)null;
        }

        private WavStructure ReadStructure(byte[] bytes)
        {
            WavStructure structure = new WavStructure() { TypeOfWav = TypeOfWav };
            long dataLength = 0;
            bool isC200 = TypeOfWav == WavStructure.TYPE_OF_WAV.C200;

            // Chunks come in file order; a repeated id overwrites the earlier one, and for 'data'
            // the last size wins.
            foreach (KeyValuePair<string, int[]> chunk in GetChunks(bytes))
            {
                int offset = chunk.Value[0];
                int size = chunk.Value[1];
                // A private copy of the payload, kept as Raw by SPC and item chunks so they do not
                // depend on the file buffer.
                byte[] raw = new byte[size];
                Array.Copy(bytes, offset, raw, 0, size);

                // AudioFormat is the first u16 of the fmt payload; 16 bytes is the least a PCM fmt
                // chunk holds.
                if (chunk.Key == "fmt " && size >= 16)
                {
                    structure.WavStructure_Header = new WavStructure_Header() { AudioFormat = BitConverter.ToUInt16(bytes, offset) };
                }
                else if (chunk.Key == "data")
                {
                    dataLength = size;
                }
                else if (isC200 && chunk.Key == "PCI0" && size >= PCI0_LENGTH)
                {
                    // ReadPci0 also sets SerialNo, StartDateTime, the distances, positions and
                    // Comment on this object.
                    structure.WavStructure_C200_PCI0_Chunk = ReadPci0(bytes, offset);
                }
                else if (isC200 && chunk.Key.StartsWith("SPC") && chunk.Key[3] >= '0' && chunk.Key[3] <= '3')
                {
                    WavStructure_C200_SPC_Chunk spc = new WavStructure_C200_SPC_Chunk() { Raw = raw };
                    switch (chunk.Key[3])
                    {
                        case '0': structure.WavStructure_C200_SPC0_Chunk = spc; GraphicMax_512 = ReadGraphic(raw); break;
                        case '1': structure.WavStructure_C200_SPC1_Chunk = spc; GraphicMin_512 = ReadGraphic(raw); break;
                        case '2': structure.WavStructure_C200_SPC2_Chunk = spc; break;
                        default: structure.WavStructure_C200_SPC3_Chunk = spc; break;
                    }
                }
                else if (isC200 && Regex.IsMatch(chunk.Key, "^IT(0[1-9]|1[0-3])$"))
                {
                    // The regex admits only IT01..IT13, so the parsed number is 1..13 and
                    // SetItemChunk's default case is IT13.
                    SetItemChunk(structure, int.Parse(chunk.Key.Substring(2), CultureInfo.InvariantCulture), raw);
                }
            }

            // DataLength can only be stored once a fmt chunk created the header, wherever 'data'
            // appeared.
            if (structure.WavStructure_Header != null)
            {
                structure.WavStructure_Header.DataLength = dataLength;
            }
            return structure;
        }

        private WavStructure_C200_PCI0_Chunk_Type ReadPci0(byte[] bytes, int offset)
        {
            SerialNo = ParseSerial(Encoding.ASCII.GetString(bytes, offset + PCI0_SERIAL, 11));
            // Only replaces the name-based start time when the 14 characters parse.
            DateTime? start = ParseStamp(Encoding.ASCII.GetString(bytes, offset + PCI0_START, STAMP.Length), STAMP);
            if (start.HasValue)
            {
                StartDateTime = start.Value;
            }
            _DurationSeconds = BitConverter.ToInt32(bytes, offset + PCI0_DURATION);
            NumberOfCalculations = BitConverter.ToInt32(bytes, offset + PCI0_CALCULATIONS);
            QualityOfGraph = BitConverter.ToInt32(bytes, offset + PCI0_QUALITY);
            Transmitter1_Distance = BitConverter.ToSingle(bytes, offset + PCI0_DISTANCE_A);
            Transmitter2_Distance = BitConverter.ToSingle(bytes, offset + PCI0_DISTANCE_A + 4);
            // Positions are signed integers in units of 1e-7 degrees, e.g. 523456789 gives
            // 52.3456789.
            Transmitter1_Latitude = BitConverter.ToInt32(bytes, offset + PCI0_POSITIONS) / 10000000m;
            Transmitter1_Longitude = BitConverter.ToInt32(bytes, offset + PCI0_POSITIONS + 4) / 10000000m;
            Transmitter2_Latitude = BitConverter.ToInt32(bytes, offset + PCI0_POSITIONS + 8) / 10000000m;
            Transmitter2_Longitude = BitConverter.ToInt32(bytes, offset + PCI0_POSITIONS + 12) / 10000000m;
            // The field is NUL-padded, so the text ends at the first NUL; a comment using all 128
            // bytes has none and is taken whole.
            Comment = Encoding.UTF8.GetString(bytes, offset + PCI0_COMMENT, PCI0_COMMENT_LENGTH).Split('\0')[0];

            return new WavStructure_C200_PCI0_Chunk_Type() { Properties = BitConverter.ToInt32(bytes, offset + PCI0_PROPERTIES) };
        }

        /// <summary>512 values, -32768 clamped to -32767 (the graph takes Math.Abs); empty for another size.</summary>
        private static short[] ReadGraphic(byte[] raw)
        {
            // Any other size yields an empty array, the same as when the chunk is absent.
            if (raw.Length != GRAPHIC_LENGTH * 2)
            {
                return new short[0];
            }
            short[] values = new short[GRAPHIC_LENGTH];
            for (int i = 0; i < GRAPHIC_LENGTH; i++)
            {
                // Math.Abs of short.MinValue would throw an OverflowException, hence the floor of
                // -32767.
                values[i] = Math.Max(BitConverter.ToInt16(raw, i * 2), (short)-32767);
            }
            return values;
        }

        private static void SetItemChunk(WavStructure structure, int number, byte[] raw)
        {
            string id = string.Format("IT{0:00}", number);
            WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4 section = null;

            // Only IT04..IT08 carry pipe sections; with fewer than 20 bytes the section stays null
            // and that slot is set to null below.
            if (number >= 4 && number <= 8 && raw.Length >= PIPE_SECTION_LENGTH)
            {
                section = new WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4()
                {
                    Id = id,
                    Raw = raw,
                    sectionUsed = BitConverter.ToInt32(raw, 0),
                    fLaenge = BitConverter.ToSingle(raw, 4),
                    iMaterial = BitConverter.ToInt32(raw, 8),
                    fDurchmesser = BitConverter.ToSingle(raw, 12),
                    fSchallV = BitConverter.ToSingle(raw, 16)
                };
            }
            // Items other than 4..8 keep just the id and raw bytes.
            WavStructure_C200_ItemChunk item = new WavStructure_C200_ItemChunk() { Id = id, Raw = raw };

            switch (number)
            {
                case 1: structure.WavStructure_C200_ItemChunk1 = item; break;
                case 2: structure.WavStructure_C200_ItemChunk2 = item; break;
                case 3: structure.WavStructure_C200_ItemChunk3 = item; break;
                case 4: structure.WavStructure_C200_ItemChunk4 = section; break;
                case 5: structure.WavStructure_C200_ItemChunk5 = section; break;
                case 6: structure.WavStructure_C200_ItemChunk6 = section; break;
                case 7: structure.WavStructure_C200_ItemChunk7 = section; break;
                case 8: structure.WavStructure_C200_ItemChunk8 = section; break;
                case 9: structure.WavStructure_C200_ItemChunk9 = item; break;
                case 10: structure.WavStructure_C200_ItemChunk10 = item; break;
                case 11: structure.WavStructure_C200_ItemChunk11 = item; break;
                case 12: structure.WavStructure_C200_ItemChunk12 = item; break;
                default: structure.WavStructure_C200_ItemChunk13 = item; break;
            }
        }

        /// <summary>Reads the .snd file: Data needs every numeric key, FFT needs FFT=; Position is always there.</summary>
        private void ReadA200()
        {
            // Position is created up front so callers find it even without a .snd; its values stay
            // 0 unless both coordinates parse.
            WavStructure_A200_Type a200 = new WavStructure_A200_Type() { Position = new A200Position() };
            if (Structure != null)
            {
                Structure.WavStructure_A200 = a200;
            }

            string sndFile = GetA200SndFromWavFileName(FileOfWav);
            if (!File.Exists(sndFile))
            {
                return;
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(sndFile))
            {
                // Splits at the first '='; lines without one or starting with it are skipped, and
                // a repeated key keeps its last value.
                int pos = line.IndexOf('=');
                if (pos > 0)
                {
                    values[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                }
            }
            string text;

            // A missing or malformed serial resets SerialNo to 0 rather than keeping an earlier
            // value.
            SerialNo = values.TryGetValue("SerialNr", out text) ? ParseSerial(text) : 0;
            DateTime? start = values.TryGetValue("StartDateTime", out text) ? ParseStamp(text, STAMP) : null;
            if (start.HasValue)
            {
                StartDateTime = start.Value;
            }
            Comment = values.TryGetValue("Comment", out text) ? text : string.Empty;

            decimal latitude, longitude;
            // Both coordinates must parse, otherwise transmitter 1 stays at (0, 0) and IsGpsNotSet
            // is true.
            if (values.TryGetValue("Latitude", out text) && decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out latitude) &&
                values.TryGetValue("Longitude", out text) && decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out longitude))
            {
                a200.Position.Latitude = Transmitter1_Latitude = latitude;
                a200.Position.Longitude = Transmitter1_Longitude = longitude;
            }

            // The position in this array is the index used for numbers[] below, so the order must
            // match the A200Data mapping.
            string[] keys = { "DurationSeconds", "NoiseLevel", "FilterRange", "FilterLowCut", "FilterHighCut", "GroundType",
                              "LeakIndication", "Method", "PipeMaterial", "Sensor", "Type", "Volume" };
            int[] numbers = new int[keys.Length];
            bool complete = true;
            for (int i = 0; i < keys.Length; i++)
            {
                // The &= keeps checking every key, but one failure anywhere makes the whole Data
                // record absent.
                complete &= values.TryGetValue(keys[i], out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out numbers[i]);
            }
            if (complete)
            {
                // Set before building Data because DurationAsString reads _DurationSeconds.
                _DurationSeconds = numbers[0];
                a200.Data = new A200Data()
                {
                    DurationAsString = DurationAsString,
                    NoiseLevel = numbers[1],
                    FilterRange = numbers[2],
                    FilterLowCut = numbers[3],
                    FilterHighCut = numbers[4],
                    FilterLimitsAsString = string.Format("{0} - {1} Hz", numbers[3], numbers[4]),
                    GroundTyp = numbers[5],
                    LeakIndication = numbers[6],
                    Method = numbers[7],
                    PipeMaterial = numbers[8],
                    Sensor = numbers[9],
                    Type = numbers[10],
                    VolumeAsString = numbers[11].ToString(CultureInfo.InvariantCulture)
                };
            }

            if (values.TryGetValue("FFT", out text))
            {
                a200.FFT = new A200FFT()
                {
                    ListOfFFTs = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                     .Select(v => ushort.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToList()
                };
            }
        }
        #endregion

        #region Changes
        public void ChangeLocation1(LatLon latLon)
        {
            if (latLon == null)
            {
                return;
            }
            Transmitter1_Latitude = latLon.Latitude;
            Transmitter1_Longitude = latLon.Longitude;

            // A200 keeps its own copy of the position, so both must change together for the report
            // to see the new point.
            if (Structure != null && Structure.WavStructure_A200 != null)
            {
                Structure.WavStructure_A200.Position.Latitude = latLon.Latitude;
                Structure.WavStructure_A200.Position.Longitude = latLon.Longitude;
            }
        }

        public void ChangeLocation2(LatLon latLon)
        {
            if (latLon == null)
            {
                return;
            }
            // Only the properties change; C200 has no separate position record and nothing is
            // written to the file.
            Transmitter2_Latitude = latLon.Latitude;
            Transmitter2_Longitude = latLon.Longitude;
        }

        /// <summary>A200: writes Comment= into the .snd file. An error is kept in LastException.</summary>
        public void ChangeCommentInSnd(string comment)
        {
            // The .snd holds one Key=Value per line, so each CR and LF becomes a space; "a\r\nb"
            // turns into "a  b".
            comment = (comment ?? string.Empty).Replace("\r", " ").Replace("\n", " ");
            try
            {
                string sndFile = GetA200SndFromWavFileName(FileOfWav);
                // A missing .snd makes ReadAllText throw, so Comment only changes after a
                // successful write.
                File.WriteAllText(sndFile, SetSndValue(File.ReadAllText(sndFile), "Comment", comment));
                Comment = comment;
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>C200: rewrites the PCI0 comment in place, cut to 128 bytes. An error is kept in LastException.</summary>
        public void ChangeCommentInWav(string comment)
        {
            comment = comment ?? string.Empty;
            // Characters are dropped from the end until the UTF-8 form fits the 128-byte field.
            while (Encoding.UTF8.GetByteCount(comment) > PCI0_COMMENT_LENGTH)
            {
                comment = comment.Substring(0, comment.Length - 1);
            }
            try
            {
                byte[] bytes = File.ReadAllBytes(FileOfWav);
                int offset = FindPci0(bytes);
                if (offset < 0)
                {
                    throw new InvalidDataException("No PCI0 chunk in " + FileOfWav);
                }
                // The fresh buffer is all zeros, so the bytes after the text become the NUL
                // padding that ReadPci0 splits on.
                byte[] text = new byte[PCI0_COMMENT_LENGTH];
                Encoding.UTF8.GetBytes(comment, 0, comment.Length, text, 0);
                Array.Copy(text, 0, bytes, offset + PCI0_COMMENT, PCI0_COMMENT_LENGTH);
                // The whole file is rewritten; only the 128 comment bytes differ from what was
                // read.
                File.WriteAllBytes(FileOfWav, bytes);
                Comment = comment;
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
        }

        /// <summary>Sets SerialNr= in the .snd text; false when the serial has not 11 digits.</summary>
        public bool ChangeSerialNr_A200(string serialNr, ref string sndContent)
        {
            // Spaces and other separators are ignored, so "104 01 123456" and "10401123456" both
            // pass.
            string digits = GetDigits(serialNr);
            if (digits.Length != 11)
            {
                return false;
            }
            // sndContent is only replaced on success; the caller writes it to disk.
            sndContent = SetSndValue(sndContent ?? string.Empty, "SerialNr",
                                     string.Format("{0} {1} {2}", digits.Substring(0, 3), digits.Substring(3, 2), digits.Substring(5)));
            return true;
        }

        /// <summary>Patches the 11 serial digits in the PCI0 chunk of the WAV bytes; false without PCI0 or a valid serial.</summary>
        public bool ChangeSerialNr_C200(ref List<byte> wavBytes, string serialNr)
        {
            string digits = GetDigits(serialNr);
            // ToArray copies the list just for the search; the digits are then written into the
            // caller's list in place.
            int offset = FindPci0(wavBytes.ToArray());
            if (digits.Length != 11 || offset < 0)
            {
                return false;
            }
            for (int i = 0; i < 11; i++)
            {
                // Each digit is stored as its ASCII character code, matching how ReadPci0 reads
                // the field.
                wavBytes[offset + PCI0_SERIAL + i] = (byte)digits[i];
            }
            return true;
        }

        /// <summary>Writes the first 11 digits of the .snd file's name as SerialNr= into that file.</summary>
        public bool ChangeSerialNr_A200_InSndFile_FromFileName(string sndFile)
        {
            string name = Path.GetFileName(sndFile);
            // All of the first 11 characters must be digits; the rest of the name is not checked.
            if (name.Length < 11 || GetDigits(name.Substring(0, 11)).Length != 11)
            {
                return false;
            }
            string content = File.ReadAllText(sndFile);
            if (!ChangeSerialNr_A200(name.Substring(0, 11), ref content))
            {
                return false;
            }
            File.WriteAllText(sndFile, content);
            return true;
        }
        #endregion

        #region File names
        /// <summary>
        /// "dddEEffffff_yyyyMMddHHmmss.wav": the file's own serial, or <paramref name="serialNr"/> when it has none
        /// (zeros when neither is set), and the start time. CreatePdf and GenerateMap read this layout back.
        /// </summary>
        public string GenerateNewFileName(string serialNr)
        {
            // The file's own serial wins over the argument; an argument without exactly 11 digits
            // falls back to zeros.
            string digits = SerialNo > 0 ? SerialNo.ToString("D11", CultureInfo.InvariantCulture) : GetDigits(serialNr);
            if (digits.Length != 11)
            {
                digits = new string('0', 11);
            }
            // StartDateTime comes from the file or its name; if neither had one, the MinValue time
            // is written.
            return string.Format("{0}_{1}.wav", digits, StartDateTime.ToString(STAMP, CultureInfo.InvariantCulture));
        }

        public static string GetA200SndFromWavFileName(string fileOfWav)
        {
            // Swaps the extension, so the .snd must share the WAV's name and folder.
            return Path.ChangeExtension(fileOfWav, ".snd");
        }

        public static string GetC200SvmFromWavFileName(string fileOfWav)
        {
            return Path.ChangeExtension(fileOfWav, ".svm");
        }
        #endregion

        #region Helpers
        private static bool IsRiff(byte[] bytes)
        {
            // Twelve bytes cover "RIFF", the u32 size and "WAVE"; GetChunks starts right after
            // them.
            return bytes.Length >= 12 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" && Encoding.ASCII.GetString(bytes, 8, 4) == "WAVE";
        }

        /// <summary>The chunks of a RIFF file as id → { payload offset, size }; a cut-off chunk ends the list.</summary>
        private static IEnumerable<KeyValuePair<string, int[]>> GetChunks(byte[] bytes)
        {
            int pos = 12;
            while (pos + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                // Read as unsigned into a long so the end check below cannot overflow; passing it
                // also keeps the int casts exact.
                long size = BitConverter.ToUInt32(bytes, pos + 4);
                if (pos + 8 + size > bytes.Length)
                {
                    yield break;
                }
                yield return new KeyValuePair<string, int[]>(id, new int[] { pos + 8, (int)size });
                // Payloads are padded to even length, e.g. a 5-byte chunk at 12 has its payload at
                // 20 and the next chunk at 12 + 8 + 5 + 1 = 26.
                pos += 8 + (int)size + (int)(size & 1);
            }
        }

        private static int FindPci0(byte[] bytes)
        {
            // Returns the payload offset of the first PCI0 chunk big enough to hold the comment
            // field, or -1.
            if (IsRiff(bytes))
            {
                foreach (KeyValuePair<string, int[]> chunk in GetChunks(bytes))
                {
                    if (chunk.Key == "PCI0" && chunk.Value[1] >= PCI0_LENGTH)
                    {
                        return chunk.Value[0];
                    }
                }
            }
            return -1;
        }

        private static string GetDigits(string text)
        {
            return new string((text ?? string.Empty).Where(c => c >= '0' && c <= '9').ToArray());
        }

        private static long ParseSerial(string text)
        {
            string digits = GetDigits(text);
            // Anything but exactly 11 digits counts as "not set"; eleven zeros also parse to 0.
            return digits.Length == 11 ? long.Parse(digits, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>Replaces the Key= line of a .snd text, or appends it.</summary>
        private static string SetSndValue(string content, string key, string value)
        {
            // Multiline makes ^ match each line start; the key is one of the fixed names used
            // here, inserted unescaped.
            Regex line = new Regex("^" + key + "=[^\r\n]*", RegexOptions.Multiline);
            if (line.IsMatch(content))
            {
                // Only the first matching line is replaced and its line ending is kept; the
                // evaluator stops '$' in the value from being read as a substitution.
                return line.Replace(content, m => key + "=" + value, 1);
            }
            // A CRLF is added first when the text lacks a final line break, so the new line never
            // joins the last one.
            return content + (content.Length == 0 || content.EndsWith("\n") ? string.Empty : "\r\n") + key + "=" + value + "\r\n";
        }
        #endregion
    }
}
