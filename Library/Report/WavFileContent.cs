/*
 * Builds the placeholder-to-value dictionary that the report page and the PDF writer fill their
 * text and images from. Both constructors first call Seed, which sets every text key to blank and
 * fills the label keys through the static FindResource lookup, so FindResource must be set before
 * construction for labels to appear. The file constructor then analyses the measurement and
 * overwrites the device keys by type: A200 files give coded texts and an FFT, and C200 files give
 * distances, quality, two graph lists and five pipe rows. The pipe numbers stay metric strings in
 * the current culture, and the PDF writer converts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using TYPE_OF_WAV = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// The non-visual report types of the main window: the unit setting and the content of one
    /// measurement (the values its report page and PDF are filled from).
    /// </summary>
    public static class ReportTemplate
    {
        /// <summary>
        /// Only INCH is tested in Seed; AUTO, METRIC and WATERCOM_WITH_RF all give the metric
        /// labels.
        /// </summary>
        public enum KIND_OF_MEAS_SYSTEM { AUTO, METRIC, INCH, WATERCOM_WITH_RF }

        public class WavFileContent
        {
            /// <summary>
            /// Looks up a text of the program's resources by key (set by the program to its
            /// TryFindResource). Without it, or for a missing key, labels are empty and A200 value
            /// texts show the device's number.
            /// </summary>
            public static Func<string, string> FindResource { get; set; }

            public Dictionary<string, object> DictOfVariableContent { get; } = new Dictionary<string, object>();
            public WavAnalyzer WavAnalyzer { get; }
            public TYPE_OF_WAV TypeOfWav { get; }
            /// <summary>
            /// The ?? fallbacks make both properties "" rather than null, as the preview
            /// constructor's analyser may leave them unset.
            /// </summary>
            public string SerialNr => this.WavAnalyzer.SerialNr ?? string.Empty;
            public string FileOfWav => this.WavAnalyzer.FileOfWav ?? string.Empty;
            public long PdfId { get; set; } = -1;
            public bool IsReopened { get; set; }
            public bool MapViewerAcceptedByUser { get; set; }
            public LatLon MapCurrentCenter { get; set; }
            public int MapCurrentZoom { get; set; }
            public Dictionary<string, string> DataPdf { get; set; }

            public WavFileContent() : this(KIND_OF_MEAS_SYSTEM.AUTO, TYPE_OF_WAV.UNKNOWN)
            {
            }

            /// <summary>The content without a measurement (page preview): every key seeded blank.</summary>
            public WavFileContent(KIND_OF_MEAS_SYSTEM kindOfMeasSystem, TYPE_OF_WAV typeOfWav)
            {
                this.WavAnalyzer = new WavAnalyzer(string.Empty);
                this.TypeOfWav = typeOfWav;
                this.Seed(kindOfMeasSystem);
            }

            /// <summary>
            /// The content of one measurement file: analyses it at once and seeds the device keys
            /// from it (all pipe sections for C200, metric numbers).
            /// </summary>
            public WavFileContent(KIND_OF_MEAS_SYSTEM kindOfMeasSystem, string mapProvider, string fileOfWav)
            {
                this.WavAnalyzer = new WavAnalyzer(mapProvider, fileOfWav);
                // TypeOfWav is read after Analyze, so the type comes from the analysed file.
                this.WavAnalyzer.Analyze();
                this.TypeOfWav = this.WavAnalyzer.TypeOfWav;
                // Seed runs before the device keys are set, so those values overwrite the blanks,
                // and a key the file's type never sets stays blank.
                this.Seed(kindOfMeasSystem);

                var wa = this.WavAnalyzer;
                var d = this.DictOfVariableContent;
                d["___DEVICE_SERIALNO___"] = this.SerialNr;
                // Only the first entry of Location is shown.
                d["___DEVICE_LOCATION___"] = wa.Location[0];
                d["___DEVICE_DATETIME_OF_MEAS___"] = wa.StartDateTime.ToShortDateString() + " " + wa.StartDateTime.ToShortTimeString();
                d["___DEVICE_COMMENT___"] = wa.Comment;
                if (this.TypeOfWav == TYPE_OF_WAV.A200)
                {
                    var a200 = wa.Structure?.WavStructure_A200;
                    // A zero latitude or longitude counts as no position, and the coordinate then
                    // stays blank.
                    if (a200?.Position != null && a200.Position.Latitude != 0 && a200.Position.Longitude != 0)
                    {
                        d["___DEVICE_COORDINATE___"] = string.Format("{0} / {1}", a200.Position.Latitude, a200.Position.Longitude);
                    }
                    if (a200?.Data != null)
                    {
                        // The duration text becomes seconds for the PDF writer to format, so
                        // "02:05" is stored as 125.
                        d["___DEVICE_DURATION_OF_MEAS___"] = Seconds(a200.Data.DurationAsString);
                        d["___DEVICE_FILTER_LIMITS___"] = a200.Data.FilterLimitsAsString;
                        // A200Text looks up a key such as "A200_GroundType_3" and falls back to
                        // "3".
                        d["___DEVICE_GROUND_SURFACE___"] = A200Text("GroundType", a200.Data.GroundTyp);
                        d["___DEVICE_LEAK_INDICATION___"] = A200Text("LeakIndication", a200.Data.LeakIndication);
                        d["___DEVICE_METHOD___"] = A200Text("Method", a200.Data.Method);
                        d["___DEVICE_NOISE_LEVEL___"] = a200.Data.NoiseLevel.ToString();
                        d["___DEVICE_PIPE_MATERIAL___"] = A200Text("PipeMaterial", a200.Data.PipeMaterial);
                        d["___DEVICE_SENSOR___"] = A200Text("Sensor", a200.Data.Sensor);
                        d["___DEVICE_TYPE___"] = A200Text("Type", a200.Data.Type);
                        // The key ends in two underscores, matching Seed, so templates must spell
                        // it the same way.
                        d["___DEVICE_VOLUME__"] = a200.Data.VolumeAsString;
                    }
                    if (a200?.FFT != null)
                    {
                        // A one-element array is the shape DrawGraphic treats as an A200 FFT, and
                        // it draws it only when that element is a sequence of ushort values.
                        d["___DEVICE_RECT_GRAPHIC___"] = new object[] { a200.FFT.ListOfFFTs };
                    }
                }
                else if (this.TypeOfWav == TYPE_OF_WAV.C200)
                {
                    // The distances stay raw objects; the PDF writer converts them with
                    // Convert.ToSingle.
                    d["___DEVICE_DISTANCE_TRANSMITTER_A___"] = wa.Transmitter1_Distance;
                    d["___DEVICE_DISTANCE_TRANSMITTER_B___"] = wa.Transmitter2_Distance;
                    d["___DEVICE_DURATION_OF_MEAS___"] = Seconds(wa.DurationAsString);
                    d["___DEVICE_NO_OF_CALCULATIONS___"] = wa.NumberOfCalculations;
                    d["___DEVICE_RECT_QUALITY___"] = wa.QualityOfGraph;
                    // DrawGraphic draws this pair only when each list holds 512 or 513 values, and
                    // it uses the first 256 of each.
                    d["___DEVICE_RECT_GRAPHIC___"] = new object[] { wa.GraphicMax_512.ToList(), wa.GraphicMin_512.ToList() };
                    var s = wa.Structure;
                    // Without a structure the array is empty, so no pipe row is filled and all
                    // rows keep Seed's blanks.
                    var sections = s == null ? new WavAnalyzer.WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4[0]
                        : new[] { s.WavStructure_C200_ItemChunk4, s.WavStructure_C200_ItemChunk5, s.WavStructure_C200_ItemChunk6, s.WavStructure_C200_ItemChunk7, s.WavStructure_C200_ItemChunk8 };
                    if (sections.Any(x => x != null))
                    {
                        // As the window does (ReportTemplate.ReadFromDevice.cs): a missing section repeats the one before.
                        // The material stays the device's number; the report translates it.
                        var last = new WavAnalyzer.WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4();
                        for (int i = 0; i < sections.Length; i++)
                        {
                            // Example: sections A, null, B, null, null fill rows 2 to 6 with A, A,
                            // B, B, B.
                            last = sections[i] ?? last;
                            // Convert.ToInt32 rounds the speed to the nearest integer, with halves
                            // going to the even number, so 1234.5 becomes 1234.
                            var pipeData = new PipeData(true, i, last.fLaenge, last.iMaterial.ToString(), last.fDurchmesser, Convert.ToInt32(last.fSchallV));
                            // Section index i fills row i + 2, so rows 2 to 6 hold sections 1 to
                            // 5.
                            d[$"___DEVICE_PIPEDATA_R{i + 2}C2___"] = pipeData.Length;
                            d[$"___DEVICE_PIPEDATA_R{i + 2}C3___"] = pipeData.Material;
                            d[$"___DEVICE_PIPEDATA_R{i + 2}C4___"] = pipeData.Diameter;
                            d[$"___DEVICE_PIPEDATA_R{i + 2}C5___"] = pipeData.VeloSpeed;
                        }
                    }
                }
            }

            public string GenerateNewFileName(string serialNr)
            {
                return this.WavAnalyzer.GenerateNewFileName(serialNr);
            }

            /// <summary>Every key a caller reads without a check, blank; labels from the resources.</summary>
            private void Seed(KIND_OF_MEAS_SYSTEM kind)
            {
                // Every key is written again on each call, so Seed is also the reset of the whole
                // dictionary.
                var d = this.DictOfVariableContent;
                foreach (var key in new[] { "___CLIENT_ADDRESS_OF_SENDER___", "___CLIENT_CUSTOMER_1___", "___CLIENT_CUSTOMER_2___",
                    "___CLIENT_CUSTOMER_3___", "___CLIENT_CUSTOMER_4___", "___CLIENT_CUSTOMER_5___", "___REPORT_SIGNATURE_DATE___",
                    "___REPORT_SIGNATURE_PLACE___", "___REPORT_NOTICE___", "___REPORT_CURRENT_DATE___", "___REPORT_CURRENT_TIME___",
                    "___DEVICE_SERIALNO___", "___DEVICE_LOCATION___", "___DEVICE_DATETIME_OF_MEAS___", "___DEVICE_COMMENT___",
                    "___DEVICE_DURATION_OF_MEAS___", "___DEVICE_DISTANCE_TRANSMITTER_A___", "___DEVICE_DISTANCE_TRANSMITTER_B___",
                    "___DEVICE_NO_OF_CALCULATIONS___", "___DEVICE_COORDINATE___", "___DEVICE_FILTER_LIMITS___", "___DEVICE_GROUND_SURFACE___",
                    "___DEVICE_LEAK_INDICATION___", "___DEVICE_METHOD___", "___DEVICE_NOISE_LEVEL___", "___DEVICE_PIPE_MATERIAL___",
                    "___DEVICE_SENSOR___", "___DEVICE_TYPE___", "___DEVICE_VOLUME__", "___DEVICE_RECT_MAP___" })
                {
                    d[key] = string.Empty;
                }
                // The image keys start as null or 0, which the PDF writer reads as nothing to
                // draw.
                d["___REPORT_RECT_LOGO___"] = null;
                d["___DEVICE_RECT_GRAPHIC___"] = null;
                d["___DEVICE_RECT_QUALITY___"] = 0;
                for (int r = 2; r <= 6; r++)
                {
                    for (int c = 1; c <= 5; c++)
                    {
                        // Column 1 numbers the sections "1" to "5"; the other columns start blank.
                        d[$"___DEVICE_PIPEDATA_R{r}C{c}___"] = c == 1 ? (r - 1).ToString() : string.Empty;
                    }
                }
                // The inch suffix goes only on the unit columns 2, 4 and 5 and on the two distance
                // labels, for example "PrintTemplate_C200_Translate_PIPE_DATA_COL_HEADER_2_INCH".
                string inch = kind == KIND_OF_MEAS_SYSTEM.INCH ? "_INCH" : string.Empty;
                for (int c = 1; c <= 5; c++)
                {
                    d[$"___DEVICE_PIPEDATA_R1C{c}___"] = Resource($"PrintTemplate_C200_Translate_PIPE_DATA_COL_HEADER_{c}" + (c == 2 || c == 4 || c == 5 ? inch : string.Empty));
                }
                d["___TRANSLATE_DEVICE_DISTANCE_TRANSMITTER_A___"] = Resource("PrintTemplate_C200_Translate_DISTANCE_TRANSMITTER_A" + inch);
                d["___TRANSLATE_DEVICE_DISTANCE_TRANSMITTER_B___"] = Resource("PrintTemplate_C200_Translate_DISTANCE_TRANSMITTER_B" + inch);
                // Each label becomes a key like "___TRANSLATE_DEVICE_SENSOR___" with the text of
                // "PrintTemplate_Translate_DEVICE_SENSOR".
                foreach (var label in new[] { "DEVICE_DURATION_OF_MEAS", "DEVICE_NO_OF_CALCULATIONS", "REPORT_LEAK_POSITION", "DEVICE_PIPE_MATERIAL",
                    "DEVICE_GROUND_SURFACE", "DEVICE_SENSOR", "DEVICE_VOLUMNE", "DEVICE_NOISE_LEVEL", "REPORT_TITLE_A200", "REPORT_TITLE_C200",
                    "DEVICE_SERIALNO", "DEVICE_DATETIME_OF_MEAS", "DEVICE_LOCATION", "DEVICE_COORDINATE", "DEVICE_FILTER_LIMITS",
                    "DEVICE_LEAK_INDICATION", "DEVICE_METHOD", "DEVICE_TYPE", "DEVICE_COMMENT", "REPORT_NOTICE", "DEVICE_QUALITY" })
                {
                    d[$"___TRANSLATE_{label}___"] = Resource("PrintTemplate_Translate_" + label);
                }
            }

            private static string Resource(string key)
            {
                // Without a lookup, or when the lookup returns null, the label is empty.
                return FindResource?.Invoke(key) ?? string.Empty;
            }

            private static string A200Text(string field, int value)
            {
                // Without a lookup, or for an unknown key, the device's number is shown as text.
                return FindResource?.Invoke($"A200_{field}_{value}") ?? value.ToString();
            }

            /// <summary>"mm:ss" (or "hh:mm:ss") as seconds, the form the report formats; 0 when unreadable.</summary>
            private static int Seconds(string duration)
            {
                // Each part shifts the total by 60, so "1:02:05" gives (1 × 60 + 2) × 60 + 5 =
                // 3725; an empty or null duration splits to one empty part, which fails to parse
                // and gives 0.
                int seconds = 0;
                foreach (var part in (duration ?? string.Empty).Split(':'))
                {
                    if (!int.TryParse(part, out int n))
                    {
                        return 0;
                    }
                    seconds = seconds * 60 + n;
                }
                return seconds;
            }

            public class PipeData
            {
                public string Section { get; }
                public string Length { get; }
                public string Material { get; }
                public string Diameter { get; }
                public string VeloSpeed { get; }

                /// <summary>
                /// One pipe section, numbers kept metric in the current culture (the report converts
                /// them for inch once), so a zero reads "0".
                /// </summary>
                public PipeData(bool inMeter, int section, float length, string material, float diameter, float veloSpeed)
                {
                    this.Section = section.ToString();
                    this.Length = length.ToString();
                    this.Material = material;
                    this.Diameter = diameter.ToString();
                    this.VeloSpeed = veloSpeed.ToString();
                }
            }
        }
    }
}
