/*
 * Writes small synthetic WAV files in the two layouts the analyzer reads, then checks what it
 * extracts and what its change methods write back. An A200 file is a minimal RIFF with a key=value
 * .snd text file beside it. A C200 file holds everything in chunks: PCI0 with serial, start time,
 * counters, distances, coordinates and a 128-byte comment; SPC0 to SPC3 for the graphs; and IT01
 * to IT13, of which IT04 to IT08 are pipe sections. The report tests reuse WriteA200, A200Snd and
 * WriteC200. Analyzed keeps the construct-then-Analyze order the tests rely on.
 */
using System.Text;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using Xunit;
using TYPE_OF_WAV = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Tests
{
    public class WavAnalyzerTests : IDisposable
    {
        private readonly string _Dir = Directory.CreateTempSubdirectory("wavtests").FullName;

        public void Dispose() => Directory.Delete(_Dir, true);

        #region Writer (the format described in WavAnalyzer)
        /// <summary>
        /// Each chunk is its id, a 32-bit length from BitConverter, then the data, padded to an
        /// even size with a zero byte that the length does not count. The RIFF size counts every
        /// byte after the size field, starting at WAVE.
        /// </summary>
        private static byte[] Riff(params (string Id, byte[] Data)[] chunks)
        {
            var body = new List<byte>(Encoding.ASCII.GetBytes("WAVE"));
            foreach (var (id, data) in chunks)
            {
                body.AddRange(Encoding.ASCII.GetBytes(id));
                body.AddRange(BitConverter.GetBytes(data.Length));
                body.AddRange(data);
                // E.g. a 5-byte IT chunk takes 4 + 4 + 5 + 1 = 14 bytes.
                if (data.Length % 2 == 1) body.Add(0);
            }
            return Encoding.ASCII.GetBytes("RIFF").Concat(BitConverter.GetBytes(body.Count)).Concat(body).ToArray();
        }

        private static byte[] Fmt() => new byte[] { 1, 0, 1, 0, 0x40, 0x1F, 0, 0, 0x80, 0x3E, 0, 0, 2, 0, 16, 0 };

        /// <summary>
        /// Packs floats and ints as 4 bytes each, in argument order; a boxed value of another type
        /// makes the int cast throw.
        /// </summary>
        private static byte[] Ints(params object[] values) => values.SelectMany(v => v is float f ? BitConverter.GetBytes(f) : BitConverter.GetBytes((int)v)).ToArray();

        internal static string WriteA200(string dir, string name, string snd)
        {
            string wav = Path.Combine(dir, name);
            // The data chunk is 100 zero bytes; every measurement value lives in the .snd file.
            File.WriteAllBytes(wav, Riff(("fmt ", Fmt()), ("data", new byte[100])));
            // A null snd writes no .snd file.
            if (snd != null) File.WriteAllText(Path.ChangeExtension(wav, ".snd"), snd);
            return wav;
        }

        /// <summary>
        /// The defaults give a complete A200 record that tests override to create missing values.
        /// DurationSeconds=75 is expected back as "01:15", and the two filter cuts as "100 - 1500
        /// Hz".
        /// </summary>
        internal static string A200Snd(string serial = "103 01 123456", string lat = "48.1234567", string lon = "11.7654321") =>
            $"SerialNr={serial}\r\nStartDateTime=20240506070809\r\nComment=a200 note\r\nLatitude={lat}\r\nLongitude={lon}\r\n" +
            "DurationSeconds=75\r\nNoiseLevel=123\r\nFilterRange=4000\r\nFilterLowCut=100\r\nFilterHighCut=1500\r\nGroundType=1\r\n" +
            "LeakIndication=2\r\nMethod=0\r\nPipeMaterial=3\r\nSensor=1\r\nType=0\r\nVolume=5\r\nFFT=0,12,34,65535\r\n";

        internal static string WriteC200(string dir, string name, string serial = "10401123456", int t2Lat = 481000000, int t2Lon = 117000000, string comment = "c200 note")
        {
            // PCI0 opens with the 11-digit serial and the 14-digit start time as ASCII, followed
            // by three zero bytes.
            var pci0 = new List<byte>(Encoding.ASCII.GetBytes(serial + "20240508101530"));
            pci0.AddRange(new byte[3]);
            // The assertions read these back as Properties 1, duration 125 s ("02:05"), 7
            // calculations and quality 4. Next come the two distances, then transmitter 1 and
            // transmitter 2 coordinates as integers scaled by 10^7 (481234567 → 48.1234567).
            pci0.AddRange(Ints(1, 125, 7, 4, 12.5f, 30.25f, 481234567, 117654321, t2Lat, t2Lon));
            // Fixed 128-byte comment field, zero-filled after the UTF-8 text.
            var text = new byte[128];
            Encoding.UTF8.GetBytes(comment).CopyTo(text, 0);
            pci0.AddRange(text);

            var chunks = new List<(string, byte[])> { ("fmt ", Fmt()), ("PCI0", pci0.ToArray()) };
            // 512 shorts 0, 10, …, 5110 form the max graph, with index 0 overwritten by
            // short.MinValue.
            short[] max = Enumerable.Range(0, 512).Select(i => (short)(i * 10)).ToArray();
            max[0] = short.MinValue;
            chunks.Add(("SPC0", max.SelectMany(BitConverter.GetBytes).ToArray()));
            // SPC1 is 512 zero shorts (1024 bytes).
            chunks.Add(("SPC1", new byte[1024]));
            chunks.Add(("SPC2", new byte[8]));
            chunks.Add(("SPC3", new byte[8]));
            for (int n = 1; n <= 13; n++)
            {
                // IT04 to IT08 each hold five values in the order sectionUsed, fLaenge, iMaterial,
                // fDurchmesser, fSchallV; only IT04 and IT05 are used. The other IT chunks are 5
                // zero bytes, so Riff pads each of them.
                chunks.Add(($"IT{n:00}", n >= 4 && n <= 8 ? Ints(n <= 5 ? 1 : 0, n == 4 ? 120.5f : n == 5 ? 80f : 0f, n == 4 ? 2 : 0, n == 4 ? 100f : 0f, n == 4 ? 1250f : 0f) : new byte[5]));
            }
            chunks.Add(("data", new byte[100]));
            string wav = Path.Combine(dir, name);
            File.WriteAllBytes(wav, Riff(chunks.ToArray()));
            return wav;
        }
        #endregion

        private static WavAnalyzer Analyzed(string file)
        {
            var analyzer = new WavAnalyzer("GOOGLE", file);
            analyzer.Analyze();
            return analyzer;
        }

        [Fact]
        public void A200_IsAnalyzedFromWavAndSnd()
        {
            // The A200 file name carries the start time in underscore form.
            var a = Analyzed(WriteA200(_Dir, "2024_05_06_07_08_09.wav", A200Snd()));

            Assert.Null(a.LastException);
            Assert.Equal(TYPE_OF_WAV.A200, a.TypeOfWav);
            Assert.Equal(TYPE_OF_WAV.A200, a.Structure.TypeOfWav);
            // SerialNo is the spaced serial's digits as one number.
            Assert.Equal(10301123456, a.SerialNo);
            Assert.Equal("103 01 123456", a.SerialNr);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), a.StartDateTime);
            Assert.Equal("a200 note", a.Comment);
            Assert.Equal(48.1234567m, a.Transmitter1_Latitude);
            Assert.Equal("11.7654321", a.Transmitter1_Longitude_AsString);
            Assert.Equal(48.1234567m, a.Structure.WavStructure_A200.Position.Latitude);
            Assert.False(a.IsGpsNotSet);
            Assert.True(a.HasPlayableWav);
            var data = a.Structure.WavStructure_A200.Data;
            Assert.Equal(("01:15", "100 - 1500 Hz", "5", 1, 3), (data.DurationAsString, data.FilterLimitsAsString, data.VolumeAsString, data.GroundTyp, data.PipeMaterial));
            // FFT values are read as unsigned 16-bit, so 65535 survives.
            Assert.Equal(new List<ushort> { 0, 12, 34, 65535 }, a.Structure.WavStructure_A200.FFT.ListOfFFTs);
        }

        [Fact]
        public void C200_IsAnalyzedFromItsChunks()
        {
            var a = Analyzed(WriteC200(_Dir, "20240508101530.wav"));
            var s = a.Structure;

            Assert.Null(a.LastException);
            Assert.Equal(TYPE_OF_WAV.C200, a.TypeOfWav);
            Assert.Equal("104 01 123456", a.SerialNr);
            Assert.Equal(new DateTime(2024, 5, 8, 10, 15, 30), a.StartDateTime);
            Assert.Equal("c200 note", a.Comment);
            // Transmitter 2's defaults 481000000 and 117000000 give 48.1 and 11.7.
            Assert.Equal((48.1234567m, 11.7654321m, 48.1m, 11.7m), (a.Transmitter1_Latitude, a.Transmitter1_Longitude, a.Transmitter2_Latitude, a.Transmitter2_Longitude));
            Assert.Equal((12.5f, 30.25f), (a.Transmitter1_Distance, a.Transmitter2_Distance));
            Assert.Equal(("02:05", 7, 4, 1), (a.DurationAsString, a.NumberOfCalculations, a.QualityOfGraph, s.WavStructure_C200_PCI0_Chunk.Properties));
            Assert.False(a.IsGpsNotSet);
            Assert.Equal(512, a.GraphicMax_512.Length);
            // The short.MinValue written at index 0 is expected as -32767; the last entry is 511 ×
            // 10.
            Assert.Equal(-32767, a.GraphicMax_512[0]);
            Assert.Equal(5110, a.GraphicMax_512[511]);
            // SPC1 of zeros still gives a full 512-entry min graph.
            Assert.Equal(512, a.GraphicMin_512.Length);
            Assert.All(new object[] { s.WavStructure_Header, s.WavStructure_C200_SPC0_Chunk, s.WavStructure_C200_SPC3_Chunk, s.WavStructure_C200_ItemChunk1, s.WavStructure_C200_ItemChunk13 }, Assert.NotNull);

            var pipes = new[] { s.WavStructure_C200_ItemChunk4, s.WavStructure_C200_ItemChunk5, s.WavStructure_C200_ItemChunk6, s.WavStructure_C200_ItemChunk7, s.WavStructure_C200_ItemChunk8 };
            Assert.Equal((1, 120.5f, 2, 100f, 1250f), (pipes[0].sectionUsed, pipes[0].fLaenge, pipes[0].iMaterial, pipes[0].fDurchmesser, pipes[0].fSchallV));
            Assert.Equal((1, 80f), (pipes[1].sectionUsed, pipes[1].fLaenge));
            Assert.All(pipes.Skip(2), p => Assert.Equal(0, p.sectionUsed));
        }

        [Theory]
        [InlineData("C200")]
        [InlineData("DEFAULT")]
        [InlineData("AIRTECH")]
        [InlineData("EA05")]
        [InlineData("TYPE_200")]
        [InlineData("A201")]
        public void C200_IsReachedUnderEveryNameTheCallersUse(string name)
        {
            var a = Analyzed(WriteC200(_Dir, "20240508101530.wav"));

            // The C200 file's type must equal each listed name, so all these names share one enum
            // value, and none of them equals A200.
            Assert.Equal(Enum.Parse<TYPE_OF_WAV>(name), a.TypeOfWav);
            Assert.NotEqual(TYPE_OF_WAV.A200, Enum.Parse<TYPE_OF_WAV>(name));
        }

        [Fact]
        public void MissingSerialOrGps_IsFlagged()
        {
            // A serial of zeros reads as 0 and an empty SerialNr.
            var noSerial = Analyzed(WriteC200(_Dir, "20240508101530.wav", serial: "00000000000"));
            // Transmitter 2 at 0/0 alone is enough to flag missing GPS.
            var noT2 = Analyzed(WriteC200(_Dir, "20240508101531.wav", t2Lat: 0, t2Lon: 0));
            var noGps = Analyzed(WriteA200(_Dir, "2024_05_07_09_15_00.wav", A200Snd(lat: "0", lon: "0")));
            // A .snd holding only a serial gives neither Data nor FFT.
            var noData = Analyzed(WriteA200(_Dir, "2024_05_07_09_15_01.wav", "SerialNr=103 01 123456\r\n"));

            Assert.Equal((0L, ""), (noSerial.SerialNo, noSerial.SerialNr));
            Assert.True(noT2.IsGpsNotSet);
            Assert.True(noGps.IsGpsNotSet);
            Assert.Null(noData.Structure.WavStructure_A200.Data);
            Assert.Null(noData.Structure.WavStructure_A200.FFT);
        }

        [Fact]
        public void UnreadableFiles_NeverThrow()
        {
            // With content that is not RIFF, the test expects no structure, no recorded exception
            // and still type C200.
            string notRiff = Path.Combine(_Dir, "20240508101530.wav");
            File.WriteAllText(notRiff, "no wave");
            var bad = Analyzed(notRiff);
            // A missing file is recorded in LastException instead of being thrown.
            var missing = Analyzed(Path.Combine(_Dir, "gone.wav"));
            // An empty path gives UNKNOWN with empty comment, location and graph values.
            var empty = Analyzed(string.Empty);

            Assert.Null(bad.Structure);
            Assert.Null(bad.LastException);
            Assert.Equal(TYPE_OF_WAV.C200, bad.TypeOfWav);
            Assert.IsType<FileNotFoundException>(missing.LastException);
            Assert.Equal((TYPE_OF_WAV.UNKNOWN, "", "", 0), (empty.TypeOfWav, empty.Comment, empty.Location[0], empty.GraphicMax_512.Length));
        }

        [Fact]
        public void C200_Changes_RoundTrip()
        {
            // Starts from a zero serial so the serial change is visible.
            string wav = WriteC200(_Dir, "20240508101530.wav", serial: "00000000000");
            var a = Analyzed(wav);

            // Writes to the file directly; the ä checks that non-ASCII text round-trips.
            a.ChangeCommentInWav("new ä comment");
            // The bytes are read after the comment write, so writing them back keeps the new
            // comment alongside the new serial.
            var bytes = File.ReadAllBytes(wav).ToList();
            Assert.True(a.ChangeSerialNr_C200(ref bytes, "104 02 654321"));
            File.WriteAllBytes(wav, bytes.ToArray());
            // The in-memory value changes at once, yet after Analyze the file's 48.1 returns, so
            // this change is not expected in the file.
            a.ChangeLocation2(new LatLon(1.5m, 2.5m));
            Assert.Equal(1.5m, a.Transmitter2_Latitude);

            a.Analyze();
            Assert.Equal(("new ä comment", "104 02 654321", 48.1m), (a.Comment, a.SerialNr, a.Transmitter2_Latitude));

            // A 200-character comment is cut to the 128-byte field.
            a.ChangeCommentInWav(new string('x', 200));
            Assert.Equal(new string('x', 128), Analyzed(wav).Comment);
        }

        [Fact]
        public void A200_Changes_RoundTrip()
        {
            // The serial appears in the file name before the underscore, while the .snd holds
            // zeros and 0/0.
            string wav = WriteA200(_Dir, "10301000777_20240506070809.wav", A200Snd(serial: "000 00 000000", lat: "0", lon: "0"));
            string snd = WavAnalyzer.GetA200SndFromWavFileName(wav);
            var a = Analyzed(wav);

            // Copies the serial from the file name into the .snd, giving "103 01 000777".
            Assert.True(a.ChangeSerialNr_A200_InSndFile_FromFileName(snd));
            // The CRLF inside the comment reads back as two spaces.
            a.ChangeCommentInSnd("line one\r\nline two");
            // Sets the position and clears the GPS flag in memory; after Analyze the file's 0/0
            // sets the flag again.
            a.ChangeLocation1(new LatLon(47.5m, 9.25m));
            Assert.Equal(47.5m, a.Structure.WavStructure_A200.Position.Latitude);
            Assert.False(a.IsGpsNotSet);

            a.Analyze();
            Assert.Equal(("103 01 000777", "line one  line two", true), (a.SerialNr, a.Comment, a.IsGpsNotSet));

            string content = File.ReadAllText(snd);
            // Works on the string in memory: an 11-digit serial is written spaced 3-2-6, and a
            // 2-digit one is refused.
            Assert.True(a.ChangeSerialNr_A200("10301999999", ref content));
            Assert.Contains("SerialNr=103 01 999999\r\n", content);
            Assert.False(a.ChangeSerialNr_A200("12", ref content));
        }

        [Fact]
        public void GenerateNewFileName_IsTheLayoutCreatePdfAndGenerateMapReadBack()
        {
            var own = Analyzed(WriteC200(_Dir, "20240508101530.wav"));
            var none = Analyzed(WriteA200(_Dir, "2024_05_06_07_08_09.wav", A200Snd(serial: "000 00 000000")));

            // The layout is 11 serial digits, '_', the yyyyMMddHHmmss start time, then .wav. The
            // C200 keeps its own serial over the argument; the A200 with a zero serial takes the
            // argument instead.
            string name = own.GenerateNewFileName("103 01 999999");
            Assert.Equal("10401123456_20240508101530.wav", name);
            Assert.Equal("10301999999_20240506070809.wav", none.GenerateNewFileName("103 01 999999"));
            // CreatePdf (ReportTemplate.PdfStorage.cs) and GenerateMap (ReportTemplate.Map.cs)
            Assert.True(name.Length >= "aaabbcccccc?yyyyMMddHHmmss.wav".Length);
            // Readers take the time from index 12, just after the 11 digits and the separator.
            Assert.Equal(new DateTime(2024, 5, 8, 10, 15, 30), DateTime.ParseExact(name.Substring(12, 14), "yyyyMMddHHmmss", null));
            Assert.Equal("104 01 123456", $"{name.Substring(0, 3)} {name.Substring(3, 2)} {name.Substring(5, 6)}");
            // Without a file: a zero serial and DateTime.MinValue's time stamp.
            Assert.Equal("00000000000_00010101000000.wav", new WavAnalyzer(string.Empty).GenerateNewFileName(null));
        }

        [Theory]
        [InlineData("103 01 123456", true, "A200")]
        [InlineData("10403123456", true, "C200")]
        [InlineData("104 18 123456", true, "AC200")]
        [InlineData("104 05 123456", false, "")]
        [InlineData("", false, "")]
        public void JalnolinBus_KnowsTheDeviceFamilies(string serialNr, bool valid, string name)
        {
            // The device comes from the leading digits, spaced or not: 103 01 is A200, 104 03 is
            // C200, 104 18 is AC200. The prefix 104 05 and the empty string are rejected with an
            // empty name.
            Assert.Equal(valid, JalnolinBus.IsDevicePrefixValid(serialNr));
            Assert.Equal(name, JalnolinBus.GetDeviceName(serialNr));
            // None of these prefixes is expected to use inch units.
            Assert.False(JalnolinBus.DeviceUsesInchUnits(serialNr));
        }
    }
}
