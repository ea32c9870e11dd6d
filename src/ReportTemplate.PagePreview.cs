/*
 * Builds an on-screen preview of a printed report page on canvasPage from an XML print template,
 * with placeholder values standing in for real measurement data. Only A200 and C200 wav types are
 * handled; C200 picks an inch or metric template from _KindOfMeasSystem. A fresh WavFileContent in
 * _WavFileContentEmpty is filled with sender, customer, date and blank device markers. Then each
 * template element becomes a WPF control according to its "type" attribute: images become
 * fixed-keyed borders, rectangles or the logo, table cells and textboxes become TextBlocks, and
 * lines become Line shapes. Controls that carry a marker are also kept in _DictOfCanvasPageObject,
 * which persists across calls, so existing entries are reconfigured rather than duplicated.
 * CleanUpCanvasPage always runs before the template is parsed and its elements are added.
 */
#pragma warning disable 1591

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using static Jalnolin.EA20.Storage.USB.Transfer.Library.Report.EA20_Template;

    using TYPE_OF_WAV = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV;
    using KIND_OF_MEAS_SYSTEM = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM;
    using WavFileContent = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.WavFileContent;

    internal sealed partial class ReportTemplate : System.Windows.Window, IComponentConnector {

        #region methods
        /// <summary>
        /// Runs in three phases: a guard that returns before anything changes when there is no
        /// template text, a fill of the placeholder dictionary, and one pass over the parsed
        /// template elements. Each element is turned into a control and appended to
        /// canvasPage.Children. Marker-bearing controls are stored in _DictOfCanvasPageObject under
        /// their marker string so they can be found again, as the Tag step at the end of each
        /// branch does.
        /// </summary>
        private void GeneratePagePreview(TYPE_OF_WAV typeOfWav) {
            // Only A200 and C200 produce a preview; any other type falls through to the final
            // return with canvas and fields unchanged.
            if(typeOfWav == TYPE_OF_WAV.A200) {
                // An empty A200 template string means there is nothing to parse, so the method
                // leaves the previous preview and _WavFileContentEmpty as they were.
                if(string.IsNullOrEmpty(this._TemplatePrintingSeCorrA200Xml)) {
                    return;
                }
            } else if(typeOfWav == TYPE_OF_WAV.C200) {
                // The C200 check looks at the template chosen further down: inch or metric.
                if(string.IsNullOrEmpty(this._KindOfMeasSystem == KIND_OF_MEAS_SYSTEM.INCH ? this._TemplatePrintingSeCorrC200InchXml : this._TemplatePrintingSeCorrC200MetricXml)) {
                    return;
                }
            } else {
                // Unsupported wav types leave the canvas untouched.
                return;
            }

            // A new content object is created on every call, replacing the one from the previous
            // preview, so no placeholder value carries over between calls.
            this._WavFileContentEmpty = new WavFileContent(this._KindOfMeasSystem, typeOfWav);
            // The sender text from the window is shown when present; otherwise the shared blank
            // marker keeps the slot visible in the preview.
            if(!string.IsNullOrEmpty(this.txtClientAddressOfSender.Text)) {
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = this.txtClientAddressOfSender.Text;
            } else {
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = BLANK_SENDER_OF_ADDRESS_FOR_MARKER;
            }
            // Only txtClientCustomer0 decides the case. When it has text, all five customer slots
            // take Value0 through Value4 of _DefaultCustomer, not the text of the other customer
            // boxes. When it is empty, all five slots get the blank customer marker.
            if(!string.IsNullOrEmpty(this.txtClientCustomer0.Text)) {
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = this._DefaultCustomer.Value0;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_2___"] = this._DefaultCustomer.Value1;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_3___"] = this._DefaultCustomer.Value2;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_4___"] = this._DefaultCustomer.Value3;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_5___"] = this._DefaultCustomer.Value4;
            } else {
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = BLANK_CUSTOMERX_FOR_MARKER;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_2___"] = BLANK_CUSTOMERX_FOR_MARKER;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_3___"] = BLANK_CUSTOMERX_FOR_MARKER;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_4___"] = BLANK_CUSTOMERX_FOR_MARKER;
                this._WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_5___"] = BLANK_CUSTOMERX_FOR_MARKER;
            }
            // DateTime.Now is read separately here and for the time below, and both use the
            // current culture's short formats. For example, a preview built at 14:05 shows that
            // day's short date and "14:05" in typical 24-hour cultures.
            this._WavFileContentEmpty.DictOfVariableContent["___REPORT_CURRENT_DATE___"] = DateTime.Now.ToShortDateString();
            // Signature date and place come from window fields, so the preview reflects whatever
            // the user last set there.
            this._WavFileContentEmpty.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"] = this._SignatureDate.ToShortDateString();
            this._WavFileContentEmpty.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] = this._SignaturePlace;
            this._WavFileContentEmpty.DictOfVariableContent["___REPORT_CURRENT_TIME___"] = DateTime.Now.ToShortTimeString();

            // The preview has no measurement behind it, so every device field listed here is
            // filled with the same blank device marker. The volume key has two trailing
            // underscores, and the A200 name lookup further down uses the same spelling, so the
            // two must change together.
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_DISTANCE_TRANSMITTER_A___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_DISTANCE_TRANSMITTER_B___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_DURATION_OF_MEAS___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_NO_OF_CALCULATIONS___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_COORDINATE___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_FILTER_LIMITS___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_GROUND_SURFACE___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_LEAK_INDICATION___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_METHOD___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_NOISE_LEVEL___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_PIPE_MATERIAL___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_SENSOR___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_TYPE___"] = BLANK_DEVICE_DATA_FOR_MARKER;
            this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_VOLUME__"] = BLANK_DEVICE_DATA_FOR_MARKER;
            // The A200 and C200 branches share most of their structure. C200 adds inch-specific
            // captions, a quality rectangle, extra textbox names and coloured span parsing.
            if(typeOfWav == TYPE_OF_WAV.A200) {
                // Called before the template is parsed, so anything it does to the canvas happens
                // before the new elements are added.
                this.CleanUpCanvasPage();
                // The template string was checked non-empty by the guard, so parsing only starts
                // with text present.
                var _PdfXmlTemplateA200 = new PdfXmlTemplate(this._TemplatePrintingSeCorrA200Xml);
                if(_PdfXmlTemplateA200 != null) {
                    // Elements are handled in the order DictOfElements yields them. Because each
                    // control is appended to canvasPage.Children, later elements are drawn above
                    // earlier ones when they overlap.
                    foreach(var kvpItem in _PdfXmlTemplateA200.DictOfElements) {
                        if(!kvpItem.Value.ContainsKey("type")) {
                            // An element without a "type" attribute raises a modal message box
                            // naming its key, then the loop continues with the next element. One
                            // box appears per such element.
                            MessageBox.Show("Not implemented: " + kvpItem.Key);
                        } else if(string.Compare(kvpItem.Value["type"], "image", ignoreCase: true) == 0) {
                            // Image elements without left, top and source_type are skipped
                            // silently. Height, width and border are read without a ContainsKey
                            // check, so the template must supply them for the graphic and quality
                            // borders.
                            if(kvpItem.Value.ContainsKey("left") && kvpItem.Value.ContainsKey("top") && kvpItem.Value.ContainsKey("source_type")) {
                                if(string.Compare(kvpItem.Value["source_type"], "___DEVICE_RECT_GRAPHIC___", ignoreCase: true) == 0) {
                                    // The Border is created once and kept in
                                    // _DictOfCanvasPageObject across calls. Later previews
                                    // reconfigure the same instance instead of making a new one.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_GRAPHIC___")) {
                                        this._DictOfCanvasPageObject.Add("___DEVICE_RECT_GRAPHIC___", new Border());
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Name = "canvasPageRectGraphicBorder";
                                    // A new inner Canvas is made on every call and replaces the
                                    // Border's Child below, so its event subscriptions never
                                    // accumulate.
                                    var _CanvasInner = new Canvas {
                                        Name = "canvasPageRectGraphic",
                                        Margin = new Thickness(0),
                                        Visibility = Visibility.Visible
                                    };
                                    // With alignment "right", "left" is treated as the right edge.
                                    // For left 500 and width 120, the margin's left becomes 500 −
                                    // 120 = 380, so the box ends at 500.
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    } else {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Height = Convert.ToInt32(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Width = Convert.ToInt32(kvpItem.Value["width"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).BorderThickness = new Thickness(0.1);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).BorderThickness = new Thickness(Convert.ToDouble(kvpItem.Value["border"]));
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).BorderBrush = Brushes.Black;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Visibility = Visibility.Visible;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Child = _CanvasInner;
                                    // Adding an element that is already a child of the panel would
                                    // fail in WPF, and the Border may survive from an earlier
                                    // call, so it is added only when not yet present.
                                    if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border))) {
                                        this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border));
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseEnter -= this.CanvasPageRectGraphicBorder_MouseEnter;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseLeave -= this.CanvasPageRectGraphicBorder_MouseLeave;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseEnter += this.CanvasPageRectGraphicBorder_MouseEnter;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseLeave += this.CanvasPageRectGraphicBorder_MouseLeave;
                                    // The inner canvas gets the same hover handlers as its border
                                    // plus the click handler. Clicks are therefore handled on the
                                    // drawing area itself.
                                    _CanvasInner.MouseEnter += this.CanvasPageRectGraphicBorder_MouseEnter;
                                    _CanvasInner.MouseLeave += this.CanvasPageRectGraphicBorder_MouseLeave;
                                    _CanvasInner.MouseLeftButtonDown += this.canvasPageRectGraphic_MouseLeftButtonDown;
                                } else if(string.Compare(kvpItem.Value["source_type"], "___DEVICE_RECT_HEADER___", ignoreCase: true) == 0) {
                                    // The header Rectangle is reused across calls like the graphic
                                    // Border. It gets position and size only: no stroke or
                                    // handlers are set in this branch.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_HEADER___")) {
                                        this._DictOfCanvasPageObject.Add("___DEVICE_RECT_HEADER___", new Rectangle());
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Name = "canvasPageRectDeviceHeader";
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    } else {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Height = Convert.ToDouble(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Width = Convert.ToDouble(kvpItem.Value["width"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Visibility = Visibility.Visible;
                                    if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle))) {
                                        this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle));
                                    }
                                } else if(string.Compare(kvpItem.Value["source_type"], "___DEVICE_RECT_MAP___", ignoreCase: true) == 0) {
                                    // Name and click handler are attached only when the rectangle
                                    // is first created. A rectangle reused from an earlier call
                                    // keeps exactly one subscription without the remove-then-add
                                    // step the borders need.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_MAP___")) {
                                        this._DictOfCanvasPageObject.Add("___DEVICE_RECT_MAP___", new Rectangle());
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Name = "canvasPageRectMap";
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).MouseLeftButtonDown += this.imageMapCanvasPageHidden_MouseLeftButtonDown;
                                    }
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    } else {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).StrokeThickness = 0.1;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Stroke = Brushes.Black;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Height = Convert.ToDouble(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Width = Convert.ToDouble(kvpItem.Value["width"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Visibility = Visibility.Visible;
                                    // Same guard as for the other reused shapes: the map rectangle
                                    // enters the panel once, and later calls only change its
                                    // geometry.
                                    if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle))) {
                                        this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle));
                                    }
                                } else if(string.Compare(kvpItem.Value["source_type"], "___REPORT_RECT_LOGO___", ignoreCase: true) == 0) {
                                    // A new Image is stored for the logo key when none exists, but
                                    // the assignment below replaces that entry.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___REPORT_RECT_LOGO___")) {
                                        this._DictOfCanvasPageObject.Add("___REPORT_RECT_LOGO___", new Image());
                                    }
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Name = "canvasPageImageLogo";
                                    // A non-null Tag on imageLogo is the condition for copying its
                                    // picture. Otherwise the hidden canvas image keeps whatever
                                    // Source it already had.
                                    if(imageLogo.Tag != null) {
                                        this.imageLogoCanvasPageHidden.Source = imageLogo.Source;
                                    }
                                    // From here on the logo entry refers to
                                    // imageLogoCanvasPageHidden, so the visibility, margin,
                                    // alignment and size below are applied to that control.
                                    this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] = this.imageLogoCanvasPageHidden;
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Visibility = Visibility.Visible;
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    // Unlike the rectangles, the logo's margin always subtracts
                                    // the width. Alignment here changes only HorizontalAlignment.
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).HorizontalAlignment = HorizontalAlignment.Right;
                                    } else {
                                        (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).HorizontalAlignment = HorizontalAlignment.Left;
                                    }
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).VerticalAlignment = VerticalAlignment.Top;
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Height = Convert.ToDouble(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Width = Convert.ToDouble(kvpItem.Value["width"]);
                                    if(string.Compare((this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Name, this.imageLogoCanvasPageHidden.Name, ignoreCase: true) != 0) {
                                        if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image))) {
                                            this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image));
                                        }
                                    }
                                }
                            }
                        } else if(string.Compare(kvpItem.Value["type"], "table_cell", ignoreCase: true) == 0 || string.Compare(kvpItem.Value["type"], "textbox", ignoreCase: true) == 0) {
                            // Each text element gets its own new TextBlock. Unlike the image
                            // controls, text controls are never reused between calls.
                            var tbCurrent = new TextBlock();
                            if(string.Compare(kvpItem.Value["type"], "table_cell", ignoreCase: true) == 0) {
                                // WPF element names must be valid identifiers, and a GUID string
                                // contains hyphens, so they are replaced with underscores. The
                                // prefix distinguishes table cells from free textboxes.
                                tbCurrent.Name = "canvasPageTableCellTb_" + Guid.NewGuid().ToString().Replace("-", "_");
                            } else {
                                tbCurrent.Name = "canvasPageTb_" + Guid.NewGuid().ToString().Replace("-", "_");
                            }

                            // Known markers replace the random name with a fixed one. Any other
                            // text, including plain labels, keeps the generated name but is still
                            // registered under its text below.
                            if(kvpItem.Value.ContainsKey("text")) {
                                if(string.Compare(kvpItem.Value["text"], "___DEVICE_COMMENT___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceComment";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_ADDRESS_OF_SENDER___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tpClientAddressOfSender";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_1___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer0";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_2___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer1";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_3___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer2";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_4___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer3";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_5___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer4";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_DATETIME_OF_MEAS___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceDateTimeOfMeas";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_DURATION_OF_MEAS___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceDurationOfMeas";
                                } else if(string.Compare(kvpItem.Value["text"], "___REPORT_NOTICE___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbReportNotice";
                                } else if(kvpItem.Value["text"].Contains("___REPORT_SIGNATURE_DATE___") && kvpItem.Value["text"].Contains("___REPORT_SIGNATURE_PLACE___")) {
                                    tbCurrent.Name = "tbClientSignatureLocationDate";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_FILTER_LIMITS___", ignoreCase: true) == 0) {
                                    // The tb_A200_ names exist only in this branch; the C200 chain
                                    // has no counterparts for these device fields.
                                    tbCurrent.Name = "tb_A200_DeviceFilterLimits";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_GROUND_SURFACE___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DeviceGroundSurface";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_LEAK_INDICATION___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DeviceLeakIndication";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_METHOD___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DeviceMethod";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_NOISE_LEVEL___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DeviceNoiseLevel";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_PIPE_MATERIAL___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DevicePipeMaterial";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_SENSOR___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DeviceSensor";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_TYPE___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DeviceType";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_VOLUME__", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tb_A200_DeviceVolume";
                                }
                                // The element's raw text is the key, so when two elements carry
                                // the same text, the later one replaces the earlier in the
                                // dictionary while both stay on the canvas.
                                if(this._DictOfCanvasPageObject.ContainsKey(kvpItem.Value["text"])) {
                                    this._DictOfCanvasPageObject[kvpItem.Value["text"]] = tbCurrent;
                                } else {
                                    this._DictOfCanvasPageObject.Add(kvpItem.Value["text"], tbCurrent);
                                }
                            }

                            // Textbox elements must provide left and top; unlike height and width
                            // they are read without a ContainsKey check.
                            tbCurrent.Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                            if(kvpItem.Value.ContainsKey("height")) {
                                // Convert.ToInt32 on a string parses an integer, so height and
                                // width here must be whole numbers in the template. A value like
                                // "12.5" would not parse.
                                tbCurrent.Height = Convert.ToInt32(kvpItem.Value["height"]);
                            }
                            if(kvpItem.Value.ContainsKey("width")) {
                                tbCurrent.Width = Convert.ToInt32(kvpItem.Value["width"]);
                            }
                            // Defaults come first so that a missing font attribute, an unknown
                            // font key or a font entry lacking name, size or style still leaves a
                            // complete font setting.
                            tbCurrent.FontFamily = DEFAULT_FONTFAMILY;
                            tbCurrent.FontSize = DEFAULT_FONTSIZE;
                            tbCurrent.FontWeight = FontWeights.Regular;
                            if(kvpItem.Value.ContainsKey("font")) {
                                // A font key that is not in DictOfFonts is ignored and the
                                // defaults remain. For an entry with size "9" and style "Bold",
                                // the block gets size 9 and bold weight; any other style stays
                                // regular.
                                if(_PdfXmlTemplateA200.DictOfFonts.ContainsKey(kvpItem.Value["font"])) {
                                    if(_PdfXmlTemplateA200.DictOfFonts[kvpItem.Value["font"]].ContainsKey("name")) {
                                        tbCurrent.FontFamily = new FontFamily(_PdfXmlTemplateA200.DictOfFonts[kvpItem.Value["font"]]["name"]);
                                    }
                                    if(_PdfXmlTemplateA200.DictOfFonts[kvpItem.Value["font"]].ContainsKey("size")) {
                                        tbCurrent.FontSize = Convert.ToDouble(_PdfXmlTemplateA200.DictOfFonts[kvpItem.Value["font"]]["size"]);
                                    }
                                    if(_PdfXmlTemplateA200.DictOfFonts[kvpItem.Value["font"]].ContainsKey("style") && string.Compare(_PdfXmlTemplateA200.DictOfFonts[kvpItem.Value["font"]]["style"], "bold", ignoreCase: true) == 0) {
                                        tbCurrent.FontWeight = FontWeights.Bold;
                                    }
                                }
                            }

                            // Elements without text start from an empty string, so
                            // CheckTextVariable and the later string operations always receive a
                            // non-null value.
                            var strTextBlockContent = string.Empty;
                            if(kvpItem.Value.ContainsKey("text")) {
                                strTextBlockContent = kvpItem.Value["text"];
                            }
                            var isVariable = false;
                            // The returned string becomes the displayed text. isVariable is set by
                            // the call and decides together with the two fixed names whether the
                            // block gets hover and click handlers.
                            strTextBlockContent = this.CheckTextVariable(this._WavFileContentEmpty, strTextBlockContent, ref isVariable);
                            // The notice and signature blocks are made interactive by name even
                            // when CheckTextVariable does not flag them.
                            if(isVariable || string.Compare(tbCurrent.Name, "tbReportNotice", ignoreCase: true) == 0 ||
                               string.Compare(tbCurrent.Name, "tbClientSignatureLocationDate", ignoreCase: true) == 0) {
                                tbCurrent.MouseEnter += this.canvasPage_TextBlock_MouseEnter;
                                tbCurrent.MouseLeave += this.canvasPage_TextBlock_MouseLeave;
                                tbCurrent.MouseLeftButtonDown += this.canvasPage_TextBlock_MouseLeftButtonDown;
                            }
                            // Template line-break markup is turned into real newlines. For
                            // example, "Street<LineBreak />Town" shows as two lines.
                            if(strTextBlockContent.IndexOf("<LineBreak />") > 0) {
                                strTextBlockContent = strTextBlockContent.Replace("<LineBreak />", Environment.NewLine);
                            }
                            tbCurrent.Text = strTextBlockContent;
                            // Text does not wrap unless the element's "wrap" attribute is exactly
                            // "wrap", ignoring case.
                            tbCurrent.TextWrapping = TextWrapping.NoWrap;
                            if(kvpItem.Value.ContainsKey("wrap") && string.Compare(kvpItem.Value["wrap"], "wrap", ignoreCase: true) == 0) {
                                tbCurrent.TextWrapping = TextWrapping.Wrap;
                            }
                            // Only justify, left and right are recognised. Any other value, such
                            // as "center", leaves the TextBlock's default alignment, which is left
                            // in WPF.
                            if(kvpItem.Value.ContainsKey("alignment")) {
                                if(string.Compare(kvpItem.Value["alignment"], "justify", ignoreCase: true) == 0) {
                                    tbCurrent.TextAlignment = TextAlignment.Justify;
                                } else if(string.Compare(kvpItem.Value["alignment"], "left", ignoreCase: true) == 0) {
                                    tbCurrent.TextAlignment = TextAlignment.Left;
                                } else if(string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                    tbCurrent.TextAlignment = TextAlignment.Right;
                                }
                            }
                            tbCurrent.Visibility = Visibility.Visible;

                            // With a "border" attribute the TextBlock is wrapped in a Border. The
                            // Border takes over the position, which is why the block's own margin
                            // is reset to zero below.
                            if(kvpItem.Value.ContainsKey("border")) {
                                var brdTB = new Border();
                                var width = 0.0;
                                var height = 0.0;
                                if(kvpItem.Value.ContainsKey("height")) {
                                    height = Convert.ToDouble(kvpItem.Value["height"]);
                                }
                                if(kvpItem.Value.ContainsKey("width")) {
                                    width = Convert.ToDouble(kvpItem.Value["width"]);
                                }
                                brdTB.Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), width, height);
                                // The frame is drawn 0.3 thick; the "border" attribute's presence
                                // is what selects the framed variant.
                                brdTB.BorderThickness = new Thickness(0.3);
                                try {
                                    var _Thickness = new Thickness(Convert.ToDouble(kvpItem.Value["border"]));
                                } catch {
                                    // only try
                                }
                                brdTB.BorderBrush = Brushes.Black;
                                // A "color" attribute replaces the default black frame with the
                                // colour GetColor returns for that value.
                                if(kvpItem.Value.ContainsKey("color")) {
                                    brdTB.BorderBrush = new SolidColorBrush(GetColor(kvpItem.Value["color"]));
                                }
                                brdTB.Visibility = Visibility.Visible;
                                // Without this reset the block would be offset twice, once by the
                                // Border's margin and once by its own.
                                tbCurrent.Margin = new Thickness(0);
                                brdTB.Child = tbCurrent;
                                if(!this.canvasPage.Children.Contains(brdTB)) {
                                    this.canvasPage.Children.Add(brdTB);
                                }
                            } else {
                                if(!this.canvasPage.Children.Contains(tbCurrent)) {
                                    this.canvasPage.Children.Add(tbCurrent);
                                }
                            }
                        } else if(string.Compare(kvpItem.Value["type"], "line", ignoreCase: true) == 0) {
                            // Every line gets the same name. Lines are not registered in
                            // _DictOfCanvasPageObject, so they are reached only through the
                            // panel's children.
                            var lineSignature = new Line();
                            lineSignature.Name = "canvasPageLineSignature";
                            if(kvpItem.Value.ContainsKey("thickness")) {
                                // The thickness is clamped from below. A template value of 0.1
                                // gives 0.2, while 0.5 stays 0.5.
                                lineSignature.StrokeThickness = Math.Max(0.2, Convert.ToDouble(kvpItem.Value["thickness"]));
                            } else {
                                lineSignature.StrokeThickness = 0.2;
                            }
                            lineSignature.Stroke = Brushes.Black;
                            // The coordinates are parsed as integers, so x1, y1, x2 and y2 must be
                            // whole numbers and must all be present.
                            lineSignature.X1 = Convert.ToInt32(kvpItem.Value["x1"]);
                            lineSignature.Y1 = Convert.ToInt32(kvpItem.Value["y1"]);
                            lineSignature.X2 = Convert.ToInt32(kvpItem.Value["x2"]);
                            lineSignature.Y2 = Convert.ToInt32(kvpItem.Value["y2"]);
                            lineSignature.Visibility = Visibility.Visible;
                            if(!this.canvasPage.Children.Contains(lineSignature)) {
                                this.canvasPage.Children.Add(lineSignature);
                            }
                        }
                    }
                }
                // This runs after all elements exist, so Tag holds the block's text as produced by
                // CheckTextVariable. In this method that key is filled only by the text branch, so
                // the entry is a TextBlock.
                if(this._DictOfCanvasPageObject.ContainsKey("___DEVICE_DATETIME_OF_MEAS___")) {
                    (this._DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as TextBlock).Tag = (this._DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as TextBlock).Text;
                }
            } else if(typeOfWav == TYPE_OF_WAV.C200) {
                // For inch templates these column headers and distance captions come from
                // application resources. FindResource throws when a key is missing, so each
                // resource must exist. Metric previews do not set these keys here.
                if(this._KindOfMeasSystem == KIND_OF_MEAS_SYSTEM.INCH) {
                    this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_PIPEDATA_R1C2___"] = Application.Current.FindResource("PrintTemplate_C200_Translate_PIPE_DATA_COL_HEADER_2_INCH").ToString();
                    this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_PIPEDATA_R1C4___"] = Application.Current.FindResource("PrintTemplate_C200_Translate_PIPE_DATA_COL_HEADER_4_INCH").ToString();
                    this._WavFileContentEmpty.DictOfVariableContent["___DEVICE_PIPEDATA_R1C5___"] = Application.Current.FindResource("PrintTemplate_C200_Translate_PIPE_DATA_COL_HEADER_5_INCH").ToString();
                    this._WavFileContentEmpty.DictOfVariableContent["___TRANSLATE_DEVICE_DISTANCE_TRANSMITTER_A___"] = Application.Current.FindResource("PrintTemplate_C200_Translate_DISTANCE_TRANSMITTER_A_INCH").ToString();
                    this._WavFileContentEmpty.DictOfVariableContent["___TRANSLATE_DEVICE_DISTANCE_TRANSMITTER_B___"] = Application.Current.FindResource("PrintTemplate_C200_Translate_DISTANCE_TRANSMITTER_B_INCH").ToString();
                }
                // As in the A200 branch, the canvas cleanup precedes parsing, and the placeholder
                // values are complete before any text is resolved.
                this.CleanUpCanvasPage();
                // The template is chosen by the same inch-or-metric test the guard used, so the
                // string parsed here is the one already checked non-empty.
                PdfXmlTemplate _PdfXmlTemplateC200 = null;
                if(this._KindOfMeasSystem == KIND_OF_MEAS_SYSTEM.INCH) {
                    _PdfXmlTemplateC200 = new PdfXmlTemplate(this._TemplatePrintingSeCorrC200InchXml);
                } else {
                    _PdfXmlTemplateC200 = new PdfXmlTemplate(this._TemplatePrintingSeCorrC200MetricXml);
                }
                if(_PdfXmlTemplateC200 != null) {
                    // The loop mirrors the A200 branch element for element. Differences are the
                    // quality rectangle, the extra textbox names and the coloured span handling.
                    foreach(var kvpItem in _PdfXmlTemplateC200.DictOfElements) {
                        if(!kvpItem.Value.ContainsKey("type")) {
                            MessageBox.Show("Not implemented: " + kvpItem.Key);
                        } else if(string.Compare(kvpItem.Value["type"], "image", ignoreCase: true) == 0) {
                            if(kvpItem.Value.ContainsKey("left") && kvpItem.Value.ContainsKey("top") && kvpItem.Value.ContainsKey("source_type")) {
                                // The graphic border behaves as in the A200 branch: one reused
                                // Border, a fresh inner Canvas per call, and handlers removed
                                // before being added so only one of each remains.
                                if(string.Compare(kvpItem.Value["source_type"], "___DEVICE_RECT_GRAPHIC___", ignoreCase: true) == 0) {
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_GRAPHIC___")) {
                                        this._DictOfCanvasPageObject.Add("___DEVICE_RECT_GRAPHIC___", new Border());
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Name = "canvasPageRectGraphicBorder";
                                    var _CanvasInner = new Canvas {
                                        Name = "canvasPageRectGraphic",
                                        Margin = new Thickness(0),
                                        Visibility = Visibility.Visible
                                    };
                                    // Right alignment subtracts the width from "left", as before:
                                    // left 500 and width 120 give a left margin of 380.
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    } else {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Height = Convert.ToInt32(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Width = Convert.ToInt32(kvpItem.Value["width"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).BorderThickness = new Thickness(0.1);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).BorderThickness = new Thickness(Convert.ToDouble(kvpItem.Value["border"]));
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).BorderBrush = Brushes.Black;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Visibility = Visibility.Visible;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).Child = _CanvasInner;
                                    if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border))) {
                                        this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border));
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseEnter -= this.CanvasPageRectGraphicBorder_MouseEnter;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseLeave -= this.CanvasPageRectGraphicBorder_MouseLeave;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseEnter += this.CanvasPageRectGraphicBorder_MouseEnter;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border).MouseLeave += this.CanvasPageRectGraphicBorder_MouseLeave;
                                    // Handlers on the new inner canvas need no removal because
                                    // that canvas did not exist before this call.
                                    _CanvasInner.MouseEnter += this.CanvasPageRectGraphicBorder_MouseEnter;
                                    _CanvasInner.MouseLeave += this.CanvasPageRectGraphicBorder_MouseLeave;
                                    _CanvasInner.MouseLeftButtonDown += this.canvasPageRectGraphic_MouseLeftButtonDown;
                                } else if(string.Compare(kvpItem.Value["source_type"], "___DEVICE_RECT_HEADER___", ignoreCase: true) == 0) {
                                    // Reused header rectangle with position and size only, as in
                                    // the A200 branch.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_HEADER___")) {
                                        this._DictOfCanvasPageObject.Add("___DEVICE_RECT_HEADER___", new Rectangle());
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Name = "canvasPageRectDeviceHeader";
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    } else {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Height = Convert.ToDouble(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Width = Convert.ToDouble(kvpItem.Value["width"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle).Visibility = Visibility.Visible;
                                    if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle))) {
                                        this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___DEVICE_RECT_HEADER___"] as Rectangle));
                                    }
                                } else if(string.Compare(kvpItem.Value["source_type"], "___DEVICE_RECT_MAP___", ignoreCase: true) == 0) {
                                    // The name and click handler are set on first creation only,
                                    // so a reused map rectangle keeps a single subscription.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_MAP___")) {
                                        this._DictOfCanvasPageObject.Add("___DEVICE_RECT_MAP___", new Rectangle());
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Name = "canvasPageRectMap";
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).MouseLeftButtonDown += this.imageMapCanvasPageHidden_MouseLeftButtonDown;
                                    }
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    } else {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).StrokeThickness = 0.1;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Stroke = Brushes.Black;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Height = Convert.ToDouble(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Width = Convert.ToDouble(kvpItem.Value["width"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle).Visibility = Visibility.Visible;
                                    if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle))) {
                                        this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as Rectangle));
                                    }
                                } else if(string.Compare(kvpItem.Value["source_type"], "___DEVICE_RECT_QUALITY___", ignoreCase: true) == 0) {
                                    // Only C200 templates show this quality area. It follows the
                                    // graphic border's pattern with its own hover and click
                                    // handlers.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_QUALITY___")) {
                                        this._DictOfCanvasPageObject.Add("___DEVICE_RECT_QUALITY___", new Border());
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).Name = "canvasPageRectQualityBorder";
                                    // A new inner canvas replaces the Border's child on each call.
                                    var _CanvasInner = new Canvas {
                                        Name = "canvasPageRectQuality",
                                        Margin = new Thickness(0),
                                        Visibility = Visibility.Visible
                                    };
                                    // Position and size rules match the graphic border: "right"
                                    // alignment shifts left by the width, and height and width
                                    // must be integer text.
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    } else {
                                        (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).Height = Convert.ToInt32(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).Width = Convert.ToInt32(kvpItem.Value["width"]);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).BorderThickness = new Thickness(0.1);
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).BorderThickness = new Thickness(Convert.ToDouble(kvpItem.Value["border"]));
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).BorderBrush = Brushes.Black;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).Visibility = Visibility.Visible;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).Child = _CanvasInner;
                                    // The quality border may be reused from an earlier call, so it
                                    // is added to the panel only once.
                                    if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border))) {
                                        this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border));
                                    }
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).MouseEnter -= this.CanvasPageRectQualityBorder_MouseEnter;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).MouseLeave -= this.CanvasPageRectQualityBorder_MouseLeave;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).MouseEnter += this.CanvasPageRectQualityBorder_MouseEnter;
                                    (this._DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as Border).MouseLeave += this.CanvasPageRectQualityBorder_MouseLeave;
                                    // The inner canvas carries the hover handlers and the quality
                                    // click handler.
                                    _CanvasInner.MouseEnter += this.CanvasPageRectQualityBorder_MouseEnter;
                                    _CanvasInner.MouseLeave += this.CanvasPageRectQualityBorder_MouseLeave;
                                    _CanvasInner.MouseLeftButtonDown += this.canvasPageRectQuality_MouseLeftButtonDown;
                                } else if(string.Compare(kvpItem.Value["source_type"], "___REPORT_RECT_LOGO___", ignoreCase: true) == 0) {
                                    // As in the A200 branch, the logo entry is soon replaced by
                                    // imageLogoCanvasPageHidden, which receives the settings that
                                    // follow.
                                    if(!this._DictOfCanvasPageObject.ContainsKey("___REPORT_RECT_LOGO___")) {
                                        this._DictOfCanvasPageObject.Add("___REPORT_RECT_LOGO___", new Image());
                                    }
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Name = "canvasPageImageLogo";
                                    // The source is copied only when imageLogo has a Tag.
                                    if(imageLogo.Tag != null) {
                                        this.imageLogoCanvasPageHidden.Source = imageLogo.Source;
                                    }
                                    this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] = this.imageLogoCanvasPageHidden;
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Visibility = Visibility.Visible;
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]) - Convert.ToDouble(kvpItem.Value["width"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                                    // Alignment affects only HorizontalAlignment; the margin
                                    // subtracts the width in both cases.
                                    if(kvpItem.Value.ContainsKey("alignment") && string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                        (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).HorizontalAlignment = HorizontalAlignment.Right;
                                    } else {
                                        (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).HorizontalAlignment = HorizontalAlignment.Left;
                                    }
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).VerticalAlignment = VerticalAlignment.Top;
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Height = Convert.ToDouble(kvpItem.Value["height"]);
                                    (this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Width = Convert.ToDouble(kvpItem.Value["width"]);
                                    if(string.Compare((this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image).Name, this.imageLogoCanvasPageHidden.Name, ignoreCase: true) != 0) {
                                        if(!this.canvasPage.Children.Contains((this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image))) {
                                            this.canvasPage.Children.Add((this._DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as Image));
                                        }
                                    }
                                }
                            }
                        } else if(string.Compare(kvpItem.Value["type"], "table_cell", ignoreCase: true) == 0 || string.Compare(kvpItem.Value["type"], "textbox", ignoreCase: true) == 0) {
                            // A new TextBlock per element, named by GUID with hyphens replaced so
                            // the name is a valid identifier.
                            var tbCurrent = new TextBlock();
                            if(string.Compare(kvpItem.Value["type"], "table_cell", ignoreCase: true) == 0) {
                                tbCurrent.Name = "canvasPageTableCellTb_" + Guid.NewGuid().ToString().Replace("-", "_");
                            } else {
                                tbCurrent.Name = "canvasPageTb_" + Guid.NewGuid().ToString().Replace("-", "_");
                            }

                            if(kvpItem.Value.ContainsKey("text")) {
                                // This test stands alone rather than opening the chain. A comment
                                // text matches none of the later tests, so its fixed name is kept.
                                if(string.Compare(kvpItem.Value["text"], "___DEVICE_COMMENT___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceComment";
                                }
                                if(string.Compare(kvpItem.Value["text"], "___CLIENT_ADDRESS_OF_SENDER___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tpClientAddressOfSender";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_1___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer0";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_2___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer1";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_3___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer2";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_4___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer3";
                                } else if(string.Compare(kvpItem.Value["text"], "___CLIENT_CUSTOMER_5___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbClientCustomer4";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_DATETIME_OF_MEAS___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceDateTimeOfMeas";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_DURATION_OF_MEAS___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceDurationOfMeas";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_NO_OF_CALCULATIONS___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceNumberOfCalculations";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_DISTANCE_TRANSMITTER_A___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceDistanceTransmitterA";
                                } else if(string.Compare(kvpItem.Value["text"], "___DEVICE_DISTANCE_TRANSMITTER_B___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbDeviceDistanceTransmitterB";
                                } else if(string.Compare(kvpItem.Value["text"], "___REPORT_NOTICE___", ignoreCase: true) == 0) {
                                    tbCurrent.Name = "tbReportNotice";
                                } else if(kvpItem.Value["text"].Contains("___REPORT_SIGNATURE_DATE___") && kvpItem.Value["text"].Contains("___REPORT_SIGNATURE_PLACE___")) {
                                    tbCurrent.Name = "tbClientSignatureLocationDate";
                                }
                                // Registered under the raw text; a repeated text makes the last
                                // element the dictionary's entry.
                                if(this._DictOfCanvasPageObject.ContainsKey(kvpItem.Value["text"])) {
                                    this._DictOfCanvasPageObject[kvpItem.Value["text"]] = tbCurrent;
                                } else {
                                    this._DictOfCanvasPageObject.Add(kvpItem.Value["text"], tbCurrent);
                                }
                            }

                            // left and top are required; height and width are optional and must be
                            // integer text when present.
                            tbCurrent.Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), 0, 0);
                            if(kvpItem.Value.ContainsKey("height")) {
                                tbCurrent.Height = Convert.ToInt32(kvpItem.Value["height"]);
                            }
                            if(kvpItem.Value.ContainsKey("width")) {
                                tbCurrent.Width = Convert.ToInt32(kvpItem.Value["width"]);
                            }
                            tbCurrent.FontFamily = DEFAULT_FONTFAMILY;
                            tbCurrent.FontSize = DEFAULT_FONTSIZE;
                            tbCurrent.FontWeight = FontWeights.Regular;
                            // Template fonts override the defaults only for keys found in
                            // DictOfFonts, with "bold" as the only style that changes the weight.
                            if(kvpItem.Value.ContainsKey("font")) {
                                if(_PdfXmlTemplateC200.DictOfFonts.ContainsKey(kvpItem.Value["font"])) {
                                    if(_PdfXmlTemplateC200.DictOfFonts[kvpItem.Value["font"]].ContainsKey("name")) {
                                        tbCurrent.FontFamily = new FontFamily(_PdfXmlTemplateC200.DictOfFonts[kvpItem.Value["font"]]["name"]);
                                    }
                                    if(_PdfXmlTemplateC200.DictOfFonts[kvpItem.Value["font"]].ContainsKey("size")) {
                                        tbCurrent.FontSize = Convert.ToDouble(_PdfXmlTemplateC200.DictOfFonts[kvpItem.Value["font"]]["size"]);
                                    }
                                    if(_PdfXmlTemplateC200.DictOfFonts[kvpItem.Value["font"]].ContainsKey("style") && string.Compare(_PdfXmlTemplateC200.DictOfFonts[kvpItem.Value["font"]]["style"], "bold", ignoreCase: true) == 0) {
                                        tbCurrent.FontWeight = FontWeights.Bold;
                                    }
                                }
                            }
                            var strTextBlockContent = string.Empty;
                            if(kvpItem.Value.ContainsKey("text")) {
                                strTextBlockContent = kvpItem.Value["text"];
                            }
                            var isVariable = false;
                            // The substituted text and the isVariable flag drive the display and
                            // the interactivity exactly as in the A200 branch.
                            strTextBlockContent = this.CheckTextVariable(this._WavFileContentEmpty, strTextBlockContent, ref isVariable);
                            if(isVariable || string.Compare(tbCurrent.Name, "tbReportNotice", ignoreCase: true) == 0 ||
                               string.Compare(tbCurrent.Name, "tbClientSignatureLocationDate", ignoreCase: true) == 0) {
                                tbCurrent.MouseEnter += this.canvasPage_TextBlock_MouseEnter;
                                tbCurrent.MouseLeave += this.canvasPage_TextBlock_MouseLeave;
                                tbCurrent.MouseLeftButtonDown += this.canvasPage_TextBlock_MouseLeftButtonDown;
                            }
                            // Line-break markup becomes newlines before the span check below, so a
                            // span can follow a line break.
                            if(strTextBlockContent.IndexOf("<LineBreak />") > 0) {
                                strTextBlockContent = strTextBlockContent.Replace("<LineBreak />", Environment.NewLine);
                            }
                            tbCurrent.Text = strTextBlockContent;
                            // No wrapping unless "wrap" equals "wrap", ignoring case.
                            tbCurrent.TextWrapping = TextWrapping.NoWrap;
                            if(kvpItem.Value.ContainsKey("wrap") && string.Compare(kvpItem.Value["wrap"], "wrap", ignoreCase: true) == 0) {
                                tbCurrent.TextWrapping = TextWrapping.Wrap;
                            }
                            // Unknown alignment values keep the default left alignment, which also
                            // qualifies the block for the span parsing below.
                            if(kvpItem.Value.ContainsKey("alignment")) {
                                if(string.Compare(kvpItem.Value["alignment"], "justify", ignoreCase: true) == 0) {
                                    tbCurrent.TextAlignment = TextAlignment.Justify;
                                } else if(string.Compare(kvpItem.Value["alignment"], "left", ignoreCase: true) == 0) {
                                    tbCurrent.TextAlignment = TextAlignment.Left;
                                } else if(string.Compare(kvpItem.Value["alignment"], "right", ignoreCase: true) == 0) {
                                    tbCurrent.TextAlignment = TextAlignment.Right;
                                }
                            }
                            tbCurrent.Visibility = Visibility.Visible;

                            // Coloured spans are parsed only for non-wrapping, left-aligned
                            // textboxes; table cells and wrapped or justified blocks keep the
                            // markup as plain text. Only the first span opening is processed, and
                            // every closing tag in the rest is removed. For "Zone <Span
                            // Foreground=\"abc\">high</Span>", the plain part is "Zone ", the
                            // colour text is "abc" and the coloured run is "high".
                            if(tbCurrent.TextWrapping == TextWrapping.NoWrap && tbCurrent.TextAlignment == TextAlignment.Left &&
                               string.Compare(kvpItem.Value["type"], "table_cell", ignoreCase: true) != 0) {
                                if(strTextBlockContent.IndexOf("<Span Foreground=\"") > -1) {
                                    // Text is cleared because the content is rebuilt as inlines;
                                    // leaving it would show the raw markup alongside the runs.
                                    tbCurrent.Text = string.Empty;
                                    var strBeforeChange = strTextBlockContent;
                                    var strChange = strTextBlockContent;
                                    strBeforeChange = strBeforeChange.Substring(0, strTextBlockContent.IndexOf("<Span Foreground=\""));
                                    strChange = strChange.Substring(strBeforeChange.Length + "<Span Foreground=\"".Length);
                                    // The colour text runs up to the first quote-and-angle-bracket
                                    // after the opening. The text must contain that closing
                                    // sequence for the substring lengths to be valid.
                                    var strParsedColorAs3Chars = strChange.Substring(0, strChange.IndexOf("\">"));
                                    strChange = strChange.Substring(strChange.IndexOf("\">") + "\">".Length);
                                    strChange = strChange.Replace("</Span>", string.Empty);
                                    // The colour text is passed to GetColor and the result becomes
                                    // the brush of the run. The preceding text is added as plain
                                    // inline content first so the order on screen matches the
                                    // template.
                                    var scbRunAreaViolation = new SolidColorBrush(GetColor(strParsedColorAs3Chars));
                                    tbCurrent.Inlines.Add(strBeforeChange);
                                    tbCurrent.Inlines.Add(new Run(strChange) { Foreground = scbRunAreaViolation });
                                }
                            }
                            // Framed variant: the Border gets the position and a 0.3 frame, and
                            // the TextBlock sits inside with zero margin.
                            if(kvpItem.Value.ContainsKey("border")) {
                                var brdTB = new Border();
                                var width = 0.0;
                                var height = 0.0;
                                if(kvpItem.Value.ContainsKey("height")) {
                                    height = Convert.ToDouble(kvpItem.Value["height"]);
                                }
                                if(kvpItem.Value.ContainsKey("width")) {
                                    width = Convert.ToDouble(kvpItem.Value["width"]);
                                }
                                brdTB.Margin = new Thickness(Convert.ToDouble(kvpItem.Value["left"]), Convert.ToDouble(kvpItem.Value["top"]), width, height);
                                brdTB.BorderThickness = new Thickness(0.3);
                                try {
                                    var _Thickness = new Thickness(Convert.ToDouble(kvpItem.Value["border"]));
                                } catch {
                                    // only try
                                }
                                brdTB.BorderBrush = Brushes.Black;
                                // A "color" attribute replaces the black frame with the colour
                                // GetColor returns.
                                if(kvpItem.Value.ContainsKey("color")) {
                                    brdTB.BorderBrush = new SolidColorBrush(GetColor(kvpItem.Value["color"]));
                                }
                                brdTB.Visibility = Visibility.Visible;
                                // The block's margin is cleared so it is not offset a second time
                                // inside the Border.
                                tbCurrent.Margin = new Thickness(0);
                                brdTB.Child = tbCurrent;
                                if(!this.canvasPage.Children.Contains(brdTB)) {
                                    this.canvasPage.Children.Add(brdTB);
                                }
                            } else {
                                if(!this.canvasPage.Children.Contains(tbCurrent)) {
                                    this.canvasPage.Children.Add(tbCurrent);
                                }
                            }
                        } else if(string.Compare(kvpItem.Value["type"], "line", ignoreCase: true) == 0) {
                            // Lines behave as in the A200 branch: one shared name, not registered
                            // by marker, and added straight to the panel.
                            var lineSignature = new Line();
                            lineSignature.Name = "canvasPageLineSignature";
                            if(kvpItem.Value.ContainsKey("thickness")) {
                                // Thickness is at least 0.2: a template value of 0.1 becomes 0.2,
                                // while 1 stays 1.
                                lineSignature.StrokeThickness = Math.Max(0.2, Convert.ToDouble(kvpItem.Value["thickness"]));
                            } else {
                                lineSignature.StrokeThickness = 0.2;
                            }
                            lineSignature.Stroke = Brushes.Black;
                            // All four coordinates must be present and parse as whole numbers.
                            lineSignature.X1 = Convert.ToInt32(kvpItem.Value["x1"]);
                            lineSignature.Y1 = Convert.ToInt32(kvpItem.Value["y1"]);
                            lineSignature.X2 = Convert.ToInt32(kvpItem.Value["x2"]);
                            lineSignature.Y2 = Convert.ToInt32(kvpItem.Value["y2"]);
                            lineSignature.Visibility = Visibility.Visible;
                            if(!this.canvasPage.Children.Contains(lineSignature)) {
                                this.canvasPage.Children.Add(lineSignature);
                            }
                        }
                    }
                }
                // After the loop, Tag holds the date-and-time block's final text. Only the text
                // branch fills this key in this method, so the cast yields a TextBlock.
                if(this._DictOfCanvasPageObject.ContainsKey("___DEVICE_DATETIME_OF_MEAS___")) {
                    (this._DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as TextBlock).Tag = (this._DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as TextBlock).Text;
                }
            }
        }
        #endregion

    }
}
