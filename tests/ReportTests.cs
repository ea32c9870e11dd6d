/*
 * Renders measurement reports to PDF from generated WAV files and checks the printed text. It also
 * checks that the XML print templates hold every attribute and placeholder the preview reads, and
 * that font lookup falls back to the "arial" face. Resources are found by walking up from the test
 * binary to the folder holding src. Measurement tests first set two static hooks, the PDFsharp
 * font resolver and the WavFileContent text lookup. They then build WavFileContent from a WAV
 * written by the WavAnalyzerTests writers, generate the report, and let PdfText pull the first
 * page's content streams back out for string matching.
 */
using System.Text;
using System.Xml.Linq;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Report;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using static Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate;
using TYPE_OF_WAV = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Tests
{
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory gives a fresh, uniquely named folder per test instance, and
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string _Dir = Directory.CreateTempSubdirectory("reporttests").FullName;

        public void Dispose() => Directory.Delete(_Dir, true);

        /// <summary>A file the program embeds, below src/Resources.</summary>
        private static string Resource(params string[] path)
        {
            // Walks up from the binary's folder until one holds src. If no ancestor does, dir
            // becomes null and the next FullName throws.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src")))
            {
                dir = dir.Parent;
            }
            // Resource("Fonts", "x.ttf") gives <root>/src/Resources/Fonts/x.ttf; a leading ".."
            // (as Texts passes) lands in src itself.
            return Path.Combine(dir.FullName, "src", "Resources", Path.Combine(path));
        }

        private static string Template(string name) => File.ReadAllText(Resource("Templates", "Printing", name));

        /// <summary>The texts App keeps for a chosen language: the English base, that language's file over it.</summary>
        private static Func<string, string> Texts(string language)
        {
            var texts = new Dictionary<string, string>();
            // Order matters: later files overwrite keys from earlier ones. The language file wins
            // over the print-template texts, which win over the base file.
            foreach (var file in new[] { "Languages.xaml", Path.Combine("PrintTemplate", "AC200.xaml"), $"Languages.{language}.xaml" })
            {
                foreach (var element in XDocument.Load(Resource("..", file)).Root.Elements())
                {
                    // The key is the x:Key attribute in the XAML namespace; an element without it
                    // throws here.
                    texts[element.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")).Value] = element.Value;
                }
            }
            // Unknown keys give null rather than throwing.
            return key => texts.GetValueOrDefault(key);
        }

        /// <summary>The text of the page's content streams (PDFsharp writes Latin text as plain strings).</summary>
        private static string PdfText(string file, out int pages)
        {
            // Only page 0's contents are read, while pages reports the full count.
            using var document = PdfReader.Open(file, PdfDocumentOpenMode.Import);
            pages = document.PageCount;
            var text = new StringBuilder();
            foreach (var item in document.Pages[0].Contents.Elements)
            {
                // A content entry may be an indirect reference or an inline dictionary; either way
                // its stream is read.
                var stream = ((item as PdfSharp.Pdf.Advanced.PdfReference)?.Value as PdfDictionary ?? item as PdfDictionary).Stream;
                // UnfilteredValue undoes the stream filter. Latin-1 keeps one char per byte, so
                // string operands such as (12.5) appear as written.
                text.Append(Encoding.Latin1.GetString(stream.UnfilteredValue));
            }
            return text.ToString();
        }

        [Theory]
        [InlineData("C200", "C200_metric.xml", true, "(12.5)")]
        [InlineData("C200", "C200_inch.xml", false, "(41.0)")]
        [InlineData("A200", "A200.xml", true, "(100 - 1500 Hz)")]
        public void Measurement_GivesOnePagePdfWithItsValues(string device, string template, bool metric, string deviceValue)
        {
            // The resolver is global to PDFsharp, so it is set before every render; only the
            // "arial" face is mapped.
            MyFontResolver.SetFontResolver(new Dictionary<string, string> { { "arial", Resource("Fonts", "LiberationSans-Regular.ttf") } });
            // German texts are loaded, which is why the comment label is expected as "Kommentar:".
            WavFileContent.FindResource = Texts("de");
            // A200 needs the underscore date file name plus its .snd file; C200 keeps everything
            // in the WAV chunks.
            string wav = device == "A200"
                ? WavAnalyzerTests.WriteA200(_Dir, "2024_05_06_07_08_09.wav", WavAnalyzerTests.A200Snd())
                : WavAnalyzerTests.WriteC200(_Dir, "20240508101530.wav");
            var content = new WavFileContent(metric ? KIND_OF_MEAS_SYSTEM.METRIC : KIND_OF_MEAS_SYSTEM.INCH, "GOOGLE", wav);
            content.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = "Sender Ltd, 1 Main Street";
            // A narrow no-break space (some cultures' short time) has no glyph in the font: drawn as a space.
            content.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = "Water Works\u202FNorth";

            // The content's own dictionary is passed after filling, so the sender and customer
            // placeholders print the values set above.
            var report = new EA20_Template(metric, true, false, new EA20_Template.PdfXmlTemplate(Template(template)), content.DictOfVariableContent, true);
            // The handler supplies the printed material per pipe section and prints nothing for
            // unused sections. The C200 writer puts material 2 in its one used first section,
            // hence "(Material 2)".
            report.AskPipeMaterialEvent += (sectionUsed, value) => sectionUsed == 0 ? "" : "Material " + value;
            string pdf = report.GetFilePdf(Path.Combine(_Dir, "pdf"), "report.pdf");
            report.Generate(content.TypeOfWav, pdf, null, false);

            string text = PdfText(pdf, out int pages);
            Assert.Equal(1, pages);
            // Each value is searched for as a PDF string literal, hence the parentheses.
            Assert.Contains("(" + content.SerialNr + ")", text);
            Assert.Contains("(Sender Ltd, 1 Main Street)", text);
            // The narrow no-break space set above must come out as an ordinary space.
            Assert.Contains("(Water Works North)", text);
            // Per case: the first transmitter distance 12.5 in the metric template, 41.0 in the
            // inch template, and the .snd filter cuts for A200.
            Assert.Contains(deviceValue, text);
            Assert.Contains("(Kommentar:)", text);
            if (device == "C200")
            {
                Assert.Contains("(Material 2)", text);
            }
        }

        [Theory]
        [InlineData("A200.xml")]
        [InlineData("C200_metric.xml")]
        [InlineData("C200_inch.xml")]
        public void Template_HoldsWhatThePreviewReads(string name)
        {
            // Parses the template alone, without a report or content.
            var template = new EA20_Template.PdfXmlTemplate(Template(name));
            var texts = new List<string>();
            foreach (var element in template.DictOfElements.Values)
            {
                // Each Convert call only has to succeed. A missing key throws KeyNotFoundException
                // and a non-numeric value throws FormatException, either of which fails the test.
                switch (element["type"])
                {
                    case "image":
                        Convert.ToDouble(element["left"]);
                        Convert.ToDouble(element["top"]);
                        Convert.ToInt32(element["width"]);
                        Convert.ToInt32(element["height"]);
                        // Only the graphic and quality rectangles must carry a border value.
                        if (element["source_type"] == "___DEVICE_RECT_GRAPHIC___" || element["source_type"] == "___DEVICE_RECT_QUALITY___")
                        {
                            Convert.ToDouble(element["border"]);
                        }
                        texts.Add(element["source_type"]);
                        break;
                    case "textbox":
                    case "table_cell":
                        Convert.ToDouble(element["left"]);
                        Convert.ToDouble(element["top"]);
                        // Text boxes and cells may omit width and height, which are then read as
                        // 0.
                        Convert.ToInt32(element.GetValueOrDefault("width", "0"));
                        Convert.ToInt32(element.GetValueOrDefault("height", "0"));
                        // Each text element's font must be a key of the template's font table.
                        Assert.True(template.DictOfFonts.ContainsKey(element["font"]));
                        texts.Add(element["text"]);
                        break;
                    case "line":
                        Assert.All(new[] { "x1", "y1", "x2", "y2" }, k => Convert.ToInt32(element[k]));
                        break;
                    default:
                        // Any other element type fails, so a new type in a template must also be
                        // added to this switch.
                        Assert.Fail("Not implemented: " + element["type"]);
                        break;
                }
            }
            // Placeholders every template must contain. The signature entry is a single text
            // holding both placeholders separated by a comma.
            var required = new List<string> { "___REPORT_RECT_LOGO___", "___DEVICE_RECT_MAP___", "___DEVICE_RECT_GRAPHIC___", "___DEVICE_LOCATION___",
                "___DEVICE_COMMENT___", "___REPORT_NOTICE___", "___REPORT_SIGNATURE_PLACE___, ___REPORT_SIGNATURE_DATE___", "___CLIENT_ADDRESS_OF_SENDER___",
                "___DEVICE_DISTANCE_TRANSMITTER_A___", "___DEVICE_DISTANCE_TRANSMITTER_B___", "___DEVICE_DURATION_OF_MEAS___", "___DEVICE_NO_OF_CALCULATIONS___" };
            required.AddRange(Enumerable.Range(1, 5).Select(n => $"___CLIENT_CUSTOMER_{n}___"));
            if (name == "A200.xml")
            {
                // VOLUME is appended separately and matched exactly as written, with two closing
                // underscores.
                required.AddRange(new[] { "COORDINATE", "FILTER_LIMITS", "GROUND_SURFACE", "LEAK_INDICATION", "METHOD", "NOISE_LEVEL", "PIPE_MATERIAL", "SENSOR", "TYPE" }
                    .Select(k => $"___DEVICE_{k}___").Append("___DEVICE_VOLUME__"));
            }
            else
            {
                // C200 templates carry a 6-row by 5-column pipe grid: 30 placeholders, from R1C1
                // to R6C5.
                required.AddRange(from r in Enumerable.Range(1, 6) from c in Enumerable.Range(1, 5) select $"___DEVICE_PIPEDATA_R{r}C{c}___");
            }
            // Extra template texts are allowed; the test fails only when a required one is
            // missing.
            Assert.Empty(required.Except(texts));
        }

        [Fact]
        public void FontResolver_FallsBackToArial()
        {
            // App's map: the built-in "arial" first, then an ini font "Arial" (Font0_Name), which must not win.
            MyFontResolver.SetFontResolver(new Dictionary<string, string> { { "arial", Resource("Fonts", "LiberationSans-Regular.ttf") }, { "Arial", Path.Combine(_Dir, "none.ttf") } });
            // A family that is absent from the map. The test expects the face name "arial" and
            // real bytes from GetFont, which proves the lower-case entry's existing file was used.
            var info = PdfSharp.Fonts.GlobalFontSettings.FontResolver.ResolveTypeface("Noto Sans CJK jp", true, false);
            Assert.Equal("arial", info.FaceName);
            Assert.NotEmpty(PdfSharp.Fonts.GlobalFontSettings.FontResolver.GetFont(info.FaceName));
        }
    }
}
