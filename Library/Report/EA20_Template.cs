/*
 * Renders a one-page A4 PDF from a parsed XML print template and a dictionary of placeholder
 * values. Generate walks the template's elements and sends each one, by its type, to DrawImage,
 * DrawText or a direct line draw. DrawImage picks the map picture, the logo, the quality circles
 * or the measurement graphic by source_type. DrawText resolves the font, substitutes placeholders
 * through ReplaceVariables and lays out the text. The constructor's flags choose unit conversion
 * and graph style, and AskPipeMaterialEvent lets the caller name pipe materials during
 * substitution.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using TYPE_OF_WAV = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Report
{
    /// <summary>
    /// Writes the one-page report of a measurement as a PDF: the print template's elements, in
    /// their order, placed and read the way the page preview does (ReportTemplate.PagePreview.cs), filled with
    /// the measurement's values.
    /// </summary>
    public class EA20_Template
    {
        /// <summary>
        /// The handler gets 0 for a section whose length, diameter and speed are all "0" and 1
        /// otherwise, along with the stored material value, and returns the text to print; with no
        /// handler or a null answer the stored value stays.
        /// </summary>
        public delegate string AskPipeMaterialEventHandler(int sectionUsed, string value);

        /// <summary>Asked for the name of a pipe section's material (0 = section unused).</summary>
        public event AskPipeMaterialEventHandler AskPipeMaterialEvent;

        /// <summary>
        /// When false, ReplaceVariables turns pipe lengths, speeds and transmitter distances into
        /// feet and diameters into inches before printing.
        /// </summary>
        private readonly bool _UsePdfWithMetricUnits;
        /// <summary>
        /// Chooses the C200 graph style: vertical bars from the baseline when true, two polylines
        /// when false.
        /// </summary>
        private readonly bool _ShowGraphicalDeviceIllustration;
        /// <summary>
        /// Moves the C200 graph baseline to the middle of the box, with maxima drawn downward,
        /// instead of drawing both lists up from the bottom.
        /// </summary>
        private readonly bool _ShowGasLeakDetected;
        private readonly PdfXmlTemplate _PdfXmlTemplate;
        /// <summary>
        /// Maps placeholder names to values; text keys are substituted into element text, while the
        /// four rectangle keys that ReplaceVariables skips feed the image elements.
        /// </summary>
        private readonly Dictionary<string, object> _DictOfVariableContent;
        private readonly bool _ShowGridLines;

        public EA20_Template(bool usePdfWithMetricUnits, bool showGraphicalDeviceIllustration, bool showGasLeakDetected,
                             PdfXmlTemplate pdfXmlTemplate, Dictionary<string, object> dictOfVariableContent, bool showGridLines)
        {
            this._UsePdfWithMetricUnits = usePdfWithMetricUnits;
            this._ShowGraphicalDeviceIllustration = showGraphicalDeviceIllustration;
            this._ShowGasLeakDetected = showGasLeakDetected;
            this._PdfXmlTemplate = pdfXmlTemplate;
            this._DictOfVariableContent = dictOfVariableContent;
            this._ShowGridLines = showGridLines;
        }

        /// <summary>The full path the PDF is written to; the folder is created. "" if it can't be.</summary>
        public string GetFilePdf(string directory, string fileName)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists; any failure, such
                // as an invalid path or missing rights, yields the empty string instead of an
                // exception.
                Directory.CreateDirectory(directory);
                return Path.Combine(directory, fileName);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>Writes the report to filePdf, with the logo if one is given, and opens it if asked.</summary>
        public void Generate(TYPE_OF_WAV typeOfWav, string filePdf, System.Drawing.Bitmap logo, bool openAfterCreate)
        {
            // App hands its font files to MyFontResolver only for ja, ko and zh-CN unless [FONTS]
            // SetAlways is on; without them Windows' own fonts serve.
            if (GlobalFontSettings.FontResolver == null && OperatingSystem.IsWindows())
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            }
            // The file is opened only after Save has run and the page graphics are disposed.
            using (var document = new PdfDocument())
            {
                var page = document.AddPage();
                // A4 is 595 by 842 points, and template coordinates are taken as points from the
                // top left, the XGraphics default.
                page.Size = PdfSharp.PageSize.A4;
                using (var gfx = XGraphics.FromPdfPage(page))
                {
                    if (this._ShowGridLines)
                    {
                        var pen = new XPen(XColors.LightGray, 0.1);
                        // The faint 10-point grid is drawn before any element, so everything else
                        // paints over it.
                        for (double x = 0; x < page.Width.Point; x += 10)
                        {
                            gfx.DrawLine(pen, x, 0, x, page.Height.Point);
                        }
                        for (double y = 0; y < page.Height.Point; y += 10)
                        {
                            gfx.DrawLine(pen, 0, y, page.Width.Point, y);
                        }
                    }
                    // Elements draw in the dictionary's enumeration order, so later ones cover
                    // earlier ones; an element with no type or an unknown type is skipped.
                    foreach (var element in this._PdfXmlTemplate.DictOfElements.Values)
                    {
                        if (!element.ContainsKey("type"))
                        {
                            continue;
                        }
                        string type = element["type"].ToLowerInvariant();
                        if (type == "image")
                        {
                            // An image missing left, top or source_type is skipped, so DrawImage
                            // can index those three attributes without a check.
                            if (element.ContainsKey("left") && element.ContainsKey("top") && element.ContainsKey("source_type"))
                            {
                                this.DrawImage(gfx, element, logo);
                            }
                        }
                        else if (type == "textbox" || type == "table_cell")
                        {
                            // Only C200 textboxes get coloured-span handling; table cells and all
                            // A200 text draw as plain lines.
                            this.DrawText(gfx, element, typeOfWav == TYPE_OF_WAV.C200 && type == "textbox");
                        }
                        else if (type == "line")
                        {
                            // Thickness has a floor of 0.2 points, so "0.05" draws as 0.2; x1, y1,
                            // x2 and y2 must all be present, or the lookup throws.
                            double thickness = element.ContainsKey("thickness") ? Math.Max(0.2, Number(element["thickness"])) : 0.2;
                            gfx.DrawLine(new XPen(XColors.Black, thickness), Number(element["x1"]), Number(element["y1"]), Number(element["x2"]), Number(element["y2"]));
                        }
                    }
                }
                document.Save(filePdf);
            }
            if (openAfterCreate)
            {
                // UseShellExecute hands the path to the shell, which opens it in the default PDF
                // viewer.
                Process.Start(new ProcessStartInfo(filePdf) { UseShellExecute = true });
            }
        }

        private void DrawImage(XGraphics gfx, Dictionary<string, string> element, System.Drawing.Bitmap logo)
        {
            // Upper-casing lets a template write the source name in any case.
            string source = element["source_type"].ToUpperInvariant();
            // A missing width or height counts as 0, which gives an empty box, and for the logo a
            // zero scale.
            double width = element.ContainsKey("width") ? Number(element["width"]) : 0;
            double height = element.ContainsKey("height") ? Number(element["height"]) : 0;
            bool right = element.ContainsKey("alignment") && string.Compare(element["alignment"], "right", true) == 0;
            // With alignment right, "left" is the right edge; the logo always reads it so.
            double left = Number(element["left"]) - (right || source == "___REPORT_RECT_LOGO___" ? width : 0);
            var rect = new XRect(left, Number(element["top"]), width, height);
            // A missing key leaves value null, and every branch below then draws nothing inside
            // the box.
            this._DictOfVariableContent.TryGetValue(source, out object value);

            if (source == "___DEVICE_RECT_MAP___")
            {
                // The map value is a file path; if the file is missing, only the frame below is
                // drawn.
                if (value != null && File.Exists(value.ToString()))
                {
                    using (var image = XImage.FromFile(value.ToString()))
                    {
                        gfx.DrawImage(image, rect);
                    }
                }
                // The map always gets a 0.1-point frame, whatever the element's border attribute
                // says.
                gfx.DrawRectangle(new XPen(XColors.Black, 0.1), rect);
            }
            else if (source == "___REPORT_RECT_LOGO___")
            {
                // System.Drawing is Windows-only, so the logo is drawn only on Windows 7 (NT 6.1)
                // or later and left out elsewhere.
                if (logo != null && OperatingSystem.IsWindowsVersionAtLeast(6, 1))
                {
                    using (var stream = new MemoryStream())
                    {
                        // The bitmap is re-encoded as PNG into memory for XImage, and the stream
                        // is rewound to 0 so reading starts at the image header.
                        logo.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        stream.Position = 0;
                        using (var image = XImage.FromStream(stream))
                        {
                            // Scaled uniformly into the box, at its right edge when aligned right.
                            double scale = Math.Min(width / image.PointWidth, height / image.PointHeight);
                            // Example: a 100 by 50 box and a 200 by 50 point image give scale
                            // min(0.5, 1) = 0.5, so the logo draws at 100 by 25.
                            double w = image.PointWidth * scale;
                            gfx.DrawImage(image, right ? rect.Right - w : rect.Left, rect.Top, w, image.PointHeight * scale);
                        }
                    }
                }
            }
            else if (source == "___DEVICE_RECT_QUALITY___")
            {
                // An empty or missing value counts as 0 and draws no circles; any other value must
                // convert to an int, or Convert throws.
                int quality = value == null || value.ToString() == string.Empty ? 0 : Convert.ToInt32(value);
                if (quality > 0)
                {
                    var pen = new XPen(XColors.DarkGray, 1);
                    // Five 15-point circles, filled up to the quality: quality 3 fills the first
                    // three and outlines the last two, spanning 75 points whatever the box width.
                    for (int i = 0; i < 5; i++)
                    {
                        // At the box's top left, as the preview's StackPanel sits in its Canvas.
                        var circle = new XRect(rect.Left + i * 15, rect.Top, 15, 15);
                        if (i < quality)
                        {
                            gfx.DrawEllipse(pen, XBrushes.DarkGray, circle);
                        }
                        else
                        {
                            gfx.DrawEllipse(pen, circle);
                        }
                    }
                }
                // Frame reads border without a check, so quality and graphic elements need that
                // attribute.
                Frame(gfx, element, rect);
            }
            else if (source == "___DEVICE_RECT_GRAPHIC___")
            {
                // The as-cast gives null for any value that is not an object array, and
                // DrawGraphic then draws nothing.
                this.DrawGraphic(gfx, rect, value as object[]);
                Frame(gfx, element, rect);
            }
        }

        private static void Frame(XGraphics gfx, Dictionary<string, string> element, XRect rect)
        {
            double border = Number(element["border"]);
            if (border > 0)
            {
                gfx.DrawRectangle(new XPen(XColors.Black, border), rect);
            }
        }

        /// <summary>
        /// A200: the FFT as a line over the box, scaled to its height less 10. C200: the 256 maxima
        /// and minima as the preview draws them (bars when filled, else lines; around the middle
        /// when a gas leak was detected, else from the bottom).
        /// </summary>
        private void DrawGraphic(XGraphics gfx, XRect rect, object[] graphic)
        {
            var pen = new XPen(XColors.DarkGray, 1);
            // The A200 form is a one-element array holding ushort values; any other shape falls
            // through to the C200 test.
            if (graphic != null && graphic.Length == 1 && graphic[0] is IEnumerable<ushort> fft)
            {
                var values = fft.ToList();
                double max = values.Count == 0 ? 0 : values.Max();
                // At least two points and a non-zero peak are needed, because step divides by
                // Count - 1 and the y scale divides by max.
                if (values.Count > 1 && max > 0)
                {
                    double step = rect.Width / (values.Count - 1);
                    double height = rect.Height - 10;
                    // Example: values 0, 5 and 10 in a box 100 wide and 60 high give step 50 and
                    // height 50, so the points sit 50, 25 and 0 below the top, leaving 10 points
                    // free at the bottom.
                    gfx.DrawLines(pen, values.Select((v, i) => new XPoint(rect.Left + i * step, rect.Top + height - v * height / max)).ToArray());
                }
            }
            else if (graphic != null && graphic.Length == 2 && graphic[0] is IEnumerable<short> listMax && graphic[1] is IEnumerable<short> listMin
                     && listMax.Count() / 2 == 256 && listMin.Count() / 2 == 256)
            {
                // Each list must hold 512 or 513 values, since integer division by 2 must give
                // 256, and only the first 256 are drawn; casting to int before Math.Abs keeps
                // -32768 from overflowing.
                int[] max = listMax.Take(256).Select(v => Math.Abs((int)v)).ToArray();
                int[] min = listMin.Take(256).Select(v => Math.Abs((int)v)).ToArray();
                double baseline = this._ShowGasLeakDetected ? rect.Height / 2 : rect.Height;
                // The largest absolute value of both lists maps to the full baseline distance; if
                // all values are zero, factor stays 1 and the lines lie flat on the baseline.
                int peak = Math.Max(max.Max(), min.Max());
                double factor = peak == 0 ? 1 : baseline / peak;
                // With 256 samples across the width, the last point sits one step short of the
                // right edge.
                double step = rect.Width / 256;
                // Minima go up from the baseline; maxima go down from the middle, or up from the bottom.
                double sign = this._ShowGasLeakDetected ? 1 : -1;
                // Example: box height 100 with a leak shown gives baseline 50, and a peak of 200
                // gives factor 0.25, so a minimum of 200 reaches the top and a maximum of 200
                // reaches the bottom.
                var top = min.Select((v, i) => new XPoint(rect.Left + i * step, rect.Top + baseline - v * factor)).ToArray();
                var bottom = max.Select((v, i) => new XPoint(rect.Left + i * step, rect.Top + baseline + sign * v * factor)).ToArray();
                if (this._ShowGraphicalDeviceIllustration)
                {
                    // Each point becomes a vertical line from the baseline, so the two lists
                    // together form bars above and below it.
                    foreach (var p in top.Concat(bottom))
                    {
                        gfx.DrawLine(pen, p.X, rect.Top + baseline, p.X, p.Y);
                    }
                }
                else
                {
                    gfx.DrawLines(pen, top);
                    gfx.DrawLines(pen, bottom);
                }
            }
        }

        private void DrawText(XGraphics gfx, Dictionary<string, string> element, bool spans)
        {
            // Left and top are required; width and height stay null when absent and then fall back
            // to measured text sizes.
            double left = Number(element["left"]);
            double top = Number(element["top"]);
            double? width = element.ContainsKey("width") ? Number(element["width"]) : (double?)null;
            double? height = element.ContainsKey("height") ? Number(element["height"]) : (double?)null;

            string family = "Arial";
            double size = 8;
            var style = XFontStyleEx.Regular;
            // An unknown font id keeps Arial at 8 points, regular; only "bold", in any case,
            // changes the style, and any other style value stays regular.
            if (element.ContainsKey("font") && this._PdfXmlTemplate.DictOfFonts.TryGetValue(element["font"], out var font))
            {
                family = font.ContainsKey("name") ? font["name"] : family;
                size = font.ContainsKey("size") ? Number(font["size"]) : size;
                style = font.ContainsKey("style") && string.Compare(font["style"], "bold", true) == 0 ? XFontStyleEx.Bold : style;
            }
            var xFont = new XFont(family, size, style);

            // A narrow no-break space (the time of some cultures, e.g. "7:08\u202FAM") has no glyph in the Arial file.
            string text = this.ReplaceVariables(element.ContainsKey("text") ? element["text"] : string.Empty).Replace('\u202F', ' ');
            if (text.IndexOf("<LineBreak />") > 0)
            {
                text = text.Replace("<LineBreak />", "\n");
            }
            bool wrap = element.ContainsKey("wrap") && string.Compare(element["wrap"], "wrap", true) == 0;
            string alignment = element.ContainsKey("alignment") ? element["alignment"].ToLowerInvariant() : "left";
            // Split always returns at least one entry, so the Max below never sees an empty
            // sequence.
            var lines = text.Split('\n');
            double lineHeight = xFont.GetHeight();
            // The widest line is the fallback width for wrapping and for the border.
            double textWidth = lines.Max(l => gfx.MeasureString(l, xFont).Width);

            if (wrap)
            {
                var formatter = new XTextFormatter(gfx)
                {
                    Alignment = alignment == "justify" ? XParagraphAlignment.Justify : alignment == "right" ? XParagraphAlignment.Right : XParagraphAlignment.Left
                };
                // Without a height, the box runs to the bottom of the page at 842 points, the A4
                // height.
                formatter.DrawString(text, xFont, XBrushes.Black, new XRect(left, top, width ?? textWidth, height ?? 842 - top), XStringFormats.TopLeft);
            }
            else if (spans && alignment == "left" && text.IndexOf("<Span Foreground=\"") > -1)
            {
                // One coloured span: the text before it plain, everything after its tag coloured.
                int start = text.IndexOf("<Span Foreground=\"");
                string before = text.Substring(0, start);
                string rest = text.Substring(start + "<Span Foreground=\"".Length);
                // Example: Leak: <Span Foreground="#FF0000">12 m</Span> gives before "Leak: ",
                // colour "#FF0000" and rest "12 m", drawn right after the measured width of
                // before; a tag without a closing quote and bracket makes Substring throw.
                string color = rest.Substring(0, rest.IndexOf("\">"));
                rest = rest.Substring(rest.IndexOf("\">") + 2).Replace("</Span>", string.Empty);
                gfx.DrawString(before, xFont, XBrushes.Black, left, top, XStringFormats.TopLeft);
                gfx.DrawString(rest, xFont, new XSolidBrush(GetColor(color)), left + gfx.MeasureString(before, xFont).Width, top, XStringFormats.TopLeft);
            }
            else
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    // Right alignment needs a width to align against; without one, the line draws
                    // left-aligned at left.
                    if (alignment == "right" && width.HasValue)
                    {
                        gfx.DrawString(lines[i], xFont, XBrushes.Black, new XRect(left, top + i * lineHeight, width.Value, lineHeight), XStringFormats.TopRight);
                    }
                    else
                    {
                        // Each line starts lineHeight further down, so with a 9.2-point line
                        // height the third line starts at top + 18.4.
                        gfx.DrawString(lines[i], xFont, XBrushes.Black, left, top + i * lineHeight, XStringFormats.TopLeft);
                    }
                }
            }
            // The border is drawn whenever the attribute exists, whatever its value, with a
            // 0.3-point pen in the colour attribute or in black.
            if (element.ContainsKey("border"))
            {
                var color = element.ContainsKey("color") ? GetColor(element["color"]) : XColors.Black;
                gfx.DrawRectangle(new XPen(color, 0.3), left, top, width ?? textWidth, height ?? lineHeight * lines.Length);
            }
        }

        /// <summary>
        /// The placeholders replaced as the preview replaces them (CheckTextVariable), with the
        /// lengths converted for inch when the report is not metric.
        /// </summary>
        private string ReplaceVariables(string text)
        {
            var d = this._DictOfVariableContent;
            foreach (var kvp in d)
            {
                // The image keys hold paths, numbers or arrays rather than text, and keys that are
                // absent from the text are skipped early.
                if (kvp.Key == "___DEVICE_RECT_GRAPHIC___" || kvp.Key == "___DEVICE_RECT_MAP___" || kvp.Key == "___DEVICE_RECT_QUALITY___"
                    || kvp.Key == "___REPORT_RECT_LOGO___" || text.IndexOf(kvp.Key) < 0)
                {
                    continue;
                }
                // A null value prints as nothing.
                string value = kvp.Value?.ToString() ?? string.Empty;
                // A value in year-month-day form, with the dash at index 4, becomes the current
                // culture's short date; other values under date keys print as stored.
                if (kvp.Key.Contains("_DATE_") && value.IndexOf("-") == 4 && value.Split('-').Length == 3)
                {
                    var p = value.Split('-');
                    value = new DateTime(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2])).ToShortDateString();
                }
                else if (kvp.Key.Contains("_TIME_") && value.IndexOf("-") == 2 && value.Split('-').Length == 3)
                {
                    // A value in hour-minute-second form, such as "14-05-00", becomes the
                    // culture's short time.
                    var p = value.Split('-');
                    value = new DateTime(1, 1, 1, int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2])).ToShortTimeString();
                }
                else if (kvp.Key.StartsWith("___DEVICE_PIPEDATA_R") && !kvp.Key.StartsWith("___DEVICE_PIPEDATA_R1"))
                {
                    // Rows 2 to 6 are pipe sections, while row 1 holds the header labels and is
                    // replaced as plain text; index 22 is the column digit, so only single-digit
                    // row numbers fit.
                    string row = kvp.Key.Substring(0, 22);  // "___DEVICE_PIPEDATA_R2C"
                    char column = kvp.Key[22];
                    if (column == '3')
                    {
                        // A section counts as unused only when length, diameter and speed all
                        // equal the string "0"; these sibling keys must exist, or the lookup
                        // throws.
                        bool unused = d[row + "2___"].Equals("0") && d[row + "4___"].Equals("0") && d[row + "5___"].Equals("0");
                        value = this.AskPipeMaterialEvent?.Invoke(unused ? 0 : 1, value) ?? value;
                        text = value;
                        continue;
                    }
                    if (!this._UsePdfWithMetricUnits && value != string.Empty && (column == '2' || column == '4' || column == '5'))
                    {
                        // Lengths and speeds go from metres to feet and diameters from millimetres
                        // to inches, parsed in the current culture: length "10" prints "32.8",
                        // diameter "100" prints "3.94" and speed "1200" prints "3937".
                        float number = Convert.ToSingle(value) * (column == '4' ? 0.0393701f : 3.2808f);
                        // A converted zero prints as "0" rather than "0.0" or "0.00".
                        value = number == 0 ? "0" : number.ToString(column == '2' ? "f1" : column == '4' ? "f2" : "f0");
                    }
                }
                else if (kvp.Key == "___DEVICE_DISTANCE_TRANSMITTER_A___" || kvp.Key == "___DEVICE_DISTANCE_TRANSMITTER_B___")
                {
                    // A distance prints with one decimal, in feet when not metric, so 12 becomes
                    // "39.4".
                    text = value == string.Empty ? value : (Convert.ToSingle(kvp.Value) * (this._UsePdfWithMetricUnits ? 1 : 3.2808f)).ToString("f1");
                    continue;
                }
                else if (kvp.Key == "___DEVICE_DURATION_OF_MEAS___")
                {
                    // Hours are dropped: 3725 seconds leaves 125, printed as "02:05".
                    int seconds = value == string.Empty ? 0 : Convert.ToInt32(kvp.Value) % 3600;
                    text = value == string.Empty ? value : $"{seconds / 60:d2}:{seconds % 60:d2}";
                    continue;
                }
                // Replace swaps every occurrence of the key in the text.
                text = text.Replace(kvp.Key, value);
            }
            return text;
        }

        /// <summary>"#RRGGBB" or "R;G;B"; anything else is black.</summary>
        private static XColor GetColor(string color)
        {
            if (color.StartsWith("#"))
            {
                // Example: "#FF8000" gives 255, 128, 0; a string shorter than seven characters or
                // with non-hex digits throws.
                return XColor.FromArgb(Convert.ToByte(color.Substring(1, 2), 16), Convert.ToByte(color.Substring(3, 2), 16), Convert.ToByte(color.Substring(5, 2), 16));
            }
            var parts = color.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Example: "0;128;255" gives that colour; any other part count gives black, and a
            // non-numeric part throws.
            return parts.Length == 3 ? XColor.FromArgb(Convert.ToByte(parts[0]), Convert.ToByte(parts[1]), Convert.ToByte(parts[2])) : XColors.Black;
        }

        private static double Number(string value)
        {
            // Parsing with the invariant culture means template numbers use a dot on every
            // machine; an empty or malformed value throws.
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A print template: its elements (key = id, or "element{n}"; attribute name to value, in
        /// document order, which is the drawing order) and its fonts (id to name, size, style).
        /// An empty template has neither; invalid XML throws.
        /// </summary>
        public sealed class PdfXmlTemplate
        {
            public Dictionary<string, Dictionary<string, string>> DictOfElements { get; } = new Dictionary<string, Dictionary<string, string>>();
            public Dictionary<string, Dictionary<string, string>> DictOfFonts { get; } = new Dictionary<string, Dictionary<string, string>>();

            public PdfXmlTemplate(string xml)
            {
                if (string.IsNullOrEmpty(xml))
                {
                    return;
                }
                // Fonts and elements are collected at any depth, not only as direct children of
                // the root.
                var root = XDocument.Parse(xml).Root;
                foreach (var font in root.Descendants("font"))
                {
                    // A font without an id is keyed by the current count, so the third entry
                    // becomes "font2"; a repeated id overwrites the earlier entry.
                    this.DictOfFonts[(string)font.Attribute("id") ?? "font" + this.DictOfFonts.Count] = Attributes(font);
                }
                foreach (var element in root.Descendants("element"))
                {
                    this.DictOfElements[(string)element.Attribute("id") ?? "element" + this.DictOfElements.Count] = Attributes(element);
                }
            }

            private static Dictionary<string, string> Attributes(XElement element)
            {
                // Keys are attribute local names, so namespace prefixes are dropped.
                return element.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
            }
        }
    }
}
