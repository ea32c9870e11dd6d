/*
 * Handles mouse hover highlighting and double-click editing on the report page, plus the
 * background check for a newer program version. Hovering over an edit box, a canvas text block or
 * a preview image tints the matching partner control; the partner's previous background is saved
 * in _DictOfTextBlockBackgroundBrushes under the hovered control's name, and the leave handler
 * restores it. The version check runs in two steps: _Bgw_NewVersion_DoWork downloads a setup XML
 * file on the worker thread and hands back a list of per-URL results.
 * _Bgw_NewVersion_RunWorkerCompleted then reads that list on the UI thread to show notices, mark
 * the application expired, record firmware versions and offer a new-version menu entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Jalnolin.EA20.Storage.USB.Transfer.Library;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Tools.IniFile;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.Proxy;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    /// <summary>
    /// Interaktionslogik für ReportTemplate.xaml
    /// </summary>
    internal sealed partial class ReportTemplate : Window
    {
        /// <summary>
        /// Shared hover tint used by every highlight handler below. Most leave handlers reset to
        /// plain White rather than back to this brush, so a control's original background survives
        /// only where the brush dictionary stores it.
        /// </summary>
        private static readonly Brush TEXT_HIGHLIGHTED_BACKGROUND = Brushes.LightGray;
        private static readonly Brush FILE_SELECTED_BACKGROUND = Brushes.LightBlue;
        private static readonly Brush FILE_NOT_SELECTED_BACKGROUND = Brushes.WhiteSmoke;
        /// <summary>
        /// These RGB colour values are fixed at type load and exposed internally so other parts of
        /// the window class can use them.
        /// </summary>
        internal static readonly System.Windows.Media.Color COLOR_JALNOLIN_ORANGE = System.Windows.Media.Color.FromRgb(238, 114, 2);
        internal static readonly System.Windows.Media.Color COLOR_JALNOLIN_BLUE = System.Windows.Media.Color.FromRgb(33, 92, 168);
        private static readonly FontFamily DEFAULT_FONTFAMILY = new FontFamily("Arial");
        /// <summary>
        /// Font size in WPF device-independent units, which WPF treats as 1/96 inch each.
        /// </summary>
        private static readonly double DEFAULT_FONTSIZE = 8;

        #region Canvas Report

        #region region_group_MouseEnter MouseLeave

        private void groupBox_MouseEnter(Object sender, MouseEventArgs e)
        {

        }

        private void groupBox_MouseLeave(Object sender, MouseEventArgs e)
        {

        }
        #endregion region_group_MouseEnter MouseLeave


        #region region_Button_MouseEnter MouseLeave

        private void button_ChangeText_MouseEnter(Object sender, MouseEventArgs e)
        {
        }

        private void button_ChangeText_MouseLeave(Object sender, MouseEventArgs e)
        {
        }

        private void image_ChangeText_MouseEnter(Object sender, MouseEventArgs e)
        {

        }

        private void image_ChangeText_MouseLeave(Object sender, MouseEventArgs e)
        {

        }
        #endregion region_Button_MouseEnter MouseLeave


        #region region_TextBox_MouseEnter MouseLeave

        /// <summary>
        /// Entry point for a TextBox hover; it delegates to do_TextBox_MouseEnter so the same logic
        /// can run without a MouseEventArgs.
        /// </summary>
        private void textBox_MouseEnter(Object sender, MouseEventArgs e)
        {
            do_TextBox_MouseEnter(sender);
        }

        /// <summary>
        /// Pairs the hovered TextBox with its canvas TextBlock by name: the TextBox name loses a
        /// three-character prefix and the TextBlock name loses a two-character prefix, compared
        /// ignoring case. For example, "txtClientCustomer0" becomes "ClientCustomer0", which
        /// matches "tbClientCustomer0". Only the first matching TextBlock is highlighted.
        /// </summary>
        private void do_TextBox_MouseEnter(Object sender)
        {
            ((TextBox)sender).Background = TEXT_HIGHLIGHTED_BACKGROUND;

            // The loop walks every child of the canvas; children that are not TextBlocks are
            // skipped by the exact type-name test.
            foreach (var child in canvasPage.Children)
            {
                // Substring(2) and Substring(3) throw if a child or sender name is shorter than
                // the prefix being cut, so every named child must be at least that long.
                if (((FrameworkElement)child).GetType().FullName.Equals("System.Windows.Controls.TextBlock") && 
                        String.Compare(((TextBlock)child).Name.Substring(2), ((TextBox)sender).Name.Substring(3), true) == 0)
                {
                    // The partner's current background is saved under the TextBox name before
                    // tinting, so textBox_MouseLeave can put it back. A second enter overwrites
                    // the saved brush rather than adding a duplicate key.
                    if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((TextBox)sender).Name))
                    {
                        _DictOfTextBlockBackgroundBrushes[((TextBox)sender).Name] = ((TextBlock)child).Background;
                    }
                    else
                    {
                        _DictOfTextBlockBackgroundBrushes.Add(((TextBox)sender).Name, ((TextBlock)child).Background);
                    }

                    ((TextBlock)child).Background = TEXT_HIGHLIGHTED_BACKGROUND;

                    // Stop at the first match so at most one partner is tinted per hover.
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of do_TextBox_MouseEnter. It uses the same name pairing and puts back the brush
        /// saved under the TextBox name, or White if nothing was saved for that name.
        /// </summary>
        private void textBox_MouseLeave(Object sender, MouseEventArgs e)
        {
            ((TextBox)sender).Background = Brushes.White;

            // It must find the same partner as the enter handler, so the pairing rule in both
            // methods has to stay identical.
            foreach (var child in canvasPage.Children)
            {
                if (((FrameworkElement)child).GetType().FullName.Equals("System.Windows.Controls.TextBlock") && 
                        String.Compare(((TextBlock)child).Name.Substring(2), ((TextBox)sender).Name.Substring(3), true) == 0)
                {
                    if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((TextBox)sender).Name))
                    {
                        ((TextBlock)child).Background = _DictOfTextBlockBackgroundBrushes[((TextBox)sender).Name];
                    }
                    else
                    {
                        ((TextBlock)child).Background = Brushes.White;
                    }

                    // Matching stops after the first partner, just as on enter.
                    break;
                }
            }
        }
        #endregion region_TextBox_MouseEnter MouseLeave


        #region region_TextBlock_MouseEnter MouseLeave

        /// <summary>
        /// Entry point for a TextBlock hover; the work is in do_TextBlock_MouseEnter.
        /// </summary>
        private void textBlock_MouseEnter(Object sender, MouseEventArgs e)
        {
            do_TextBlock_MouseEnter(sender);
        }

        /// <summary>
        /// Like the TextBox pairing, but the sender is a TextBlock whose name drops three
        /// characters and also loses any "WaterMark" text. The partner is a canvas TextBlock whose
        /// name, minus two characters, equals the result, ignoring case.
        /// </summary>
        private void do_TextBlock_MouseEnter(Object sender)
        {
            ((TextBlock)sender).Background = TEXT_HIGHLIGHTED_BACKGROUND;
            foreach (var child in canvasPage.Children)
            {
                if (((FrameworkElement)child).GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
                {
                    // The sender-derived key is recomputed for every child. It depends only on the
                    // sender, so each pass gives the same string.
                    string sSignaturePlaceDate_OR_DeviceComment = ((TextBlock)sender).Name.Substring(3);
                    // Replace removes every occurrence of "WaterMark", not only the trailing one,
                    // whenever the name ends with it.
                    if (sSignaturePlaceDate_OR_DeviceComment.EndsWith("WaterMark"))
                    {
                        sSignaturePlaceDate_OR_DeviceComment = sSignaturePlaceDate_OR_DeviceComment.Replace("WaterMark", string.Empty);
                    }
                    if (String.Compare(((TextBlock)child).Name.Substring(2), sSignaturePlaceDate_OR_DeviceComment, true) == 0)
                    {
                        // The partner's previous brush is stored under the sender's full name,
                        // which still includes any WaterMark suffix, so the leave handler must
                        // look it up the same way.
                        if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((TextBlock)sender).Name))
                        {
                            _DictOfTextBlockBackgroundBrushes[((TextBlock)sender).Name] = ((TextBlock)child).Background;
                        }
                        else
                        {
                            _DictOfTextBlockBackgroundBrushes.Add(((TextBlock)sender).Name, ((TextBlock)child).Background);
                        }

                        ((TextBlock)child).Background = TEXT_HIGHLIGHTED_BACKGROUND;

                        // This branch is only reached when the names already match, so the
                        // report-notice object is tinted whenever the "___REPORT_NOTICE___" key
                        // exists. The cast there requires that stored object to be a TextBlock.
                        if (String.Compare(((TextBlock)child).Name.Substring(2), sSignaturePlaceDate_OR_DeviceComment, true) == 0 &&
                                _DictOfCanvasPageObject.ContainsKey("___REPORT_NOTICE___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject["___REPORT_NOTICE___"]).Background = TEXT_HIGHLIGHTED_BACKGROUND;
                        }
                        // Only the first matching child is handled.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the partner found by the same sender-name rule as do_TextBlock_MouseEnter,
        /// using the brush saved under the sender's name, or White.
        /// </summary>
        private void textBlock_MouseLeave(Object sender, MouseEventArgs e)
        {
            ((TextBlock)sender).Background = Brushes.White;
            // The sender itself is reset to White before the search, whatever its background was
            // before the hover.
            foreach (var child in canvasPage.Children)
            {
                if (((FrameworkElement)child).GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
                {
                    string sSignaturePlaceDate_OR_DeviceComment = ((TextBlock)sender).Name.Substring(3);
                    if (sSignaturePlaceDate_OR_DeviceComment.EndsWith("WaterMark"))
                    {
                        sSignaturePlaceDate_OR_DeviceComment = sSignaturePlaceDate_OR_DeviceComment.Replace("WaterMark", string.Empty);
                    }
                    // The match must use exactly the same derived key as on enter, or the saved
                    // brush would be restored onto a different block.
                    if (String.Compare(((TextBlock)child).Name.Substring(2), sSignaturePlaceDate_OR_DeviceComment, true) == 0)
                    {
                        if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((TextBlock)sender).Name))
                        {
                            ((TextBlock)child).Background = _DictOfTextBlockBackgroundBrushes[((TextBlock)sender).Name];
                        }
                        else
                        {
                            ((TextBlock)child).Background = Brushes.White;
                        }

                        break;
                    }
                }
            }
        }

        #endregion region_TextBlock_MouseEnter MouseLeave


        #region region_CanvasPage_btnLogo_MouseEnter MouseLeave

        /// <summary>
        /// The logo-related handlers below either do nothing or tint the logo border and dim the
        /// hidden logo image; each leave handler undoes exactly what its enter handler set.
        /// </summary>
        private void btnLogo_MouseEnter(Object sender, MouseEventArgs e)
        {
        }

        private void btnLogo_MouseLeave(Object sender, MouseEventArgs e)
        {
        }

        private void btnImageLogo_MouseEnter(Object sender, MouseEventArgs e)
        {
        }

        private void btnImageLogo_MouseLeave(Object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Hovering the logo tints its border and makes the hidden canvas logo half transparent,
        /// which signals the hover.
        /// </summary>
        private void imageLogo_MouseEnter(Object sender, MouseEventArgs e)
        {
            borderImageLogo.Background = TEXT_HIGHLIGHTED_BACKGROUND;
            imageLogoCanvasPageHidden.Opacity = 0.5;
        }

        /// <summary>
        /// Resets the border to White and the image to full opacity, the same end state as
        /// tbImageDataLogo_MouseLeave.
        /// </summary>
        private void imageLogo_MouseLeave(Object sender, MouseEventArgs e)
        {
            borderImageLogo.Background = Brushes.White;
            imageLogoCanvasPageHidden.Opacity = 1;
        }

        private void txtLogo_MouseEnter(Object sender, MouseEventArgs e)
        {
        }

        private void txtLogo_MouseLeave(Object sender, MouseEventArgs e)
        {
        }
        #endregion region_CanvasPage_btnLogo_MouseEnter MouseLeave


        #region region_Border_CanvasPageRectQualityBorder_MouseEnter MouseLeave

        private void CanvasPageRectGraphicBorder_MouseEnter(Object sender, MouseEventArgs e)
        {
        }

        private void CanvasPageRectGraphicBorder_MouseLeave(Object sender, MouseEventArgs e)
        {
        }

        private void CanvasPageRectQualityBorder_MouseEnter(Object sender, MouseEventArgs e)
        {
        }

        private void CanvasPageRectQualityBorder_MouseLeave(Object sender, MouseEventArgs e)
        {
        }
        #endregion region_Border_CanvasPageRectQualityBorder_MouseEnter MouseLeave


        #region region_CanvasPage_TextBlock_MouseEnter MouseLeave

        /// <summary>
        /// Hovering a canvas TextBlock links it back to its edit box. All edit boxes are first
        /// reset to White so that only one link shows at a time. The block's own brush is then
        /// saved under its name and tinted, and the edit box whose placeholder key maps to this
        /// block is highlighted.
        /// </summary>
        private void canvasPage_TextBlock_MouseEnter(Object sender, MouseEventArgs e)
        {
            #region TextBox

            txtClientAddressOfSender.Background = Brushes.White;

            txtClientCustomer0.Background = Brushes.White;
            txtClientCustomer1.Background = Brushes.White;
            txtClientCustomer2.Background = Brushes.White;
            txtClientCustomer3.Background = Brushes.White;
            txtClientCustomer4.Background = Brushes.White;
            txtReportNotice.Background = Brushes.White;
            txtClientSignatureLocationDate.Background = Brushes.White;
            #endregion TextBox

            // The block's own background is saved here, not its partner's;
            // canvasPage_TextBlock_MouseLeave reads it back under the same name.
            if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((TextBlock)sender).Name))
            {
                _DictOfTextBlockBackgroundBrushes[((TextBlock)sender).Name] = ((TextBlock)sender).Background;
            }
            else
            {
                _DictOfTextBlockBackgroundBrushes.Add(((TextBlock)sender).Name, ((TextBlock)sender).Background);
            }

            ((TextBlock)sender).Background = TEXT_HIGHLIGHTED_BACKGROUND;

            // The body looks up fixed keys rather than using the entry, so every pass sets the
            // same backgrounds. With an empty dictionary, no customer box is highlighted.
            foreach (KeyValuePair<string, object> entry in _DictOfCanvasPageObject)
            {
                // The placeholder keys are numbered 1 to 5 while the edit boxes are numbered 0 to
                // 4. So "___CLIENT_CUSTOMER_1___" lights txtClientCustomer0, and so on up to 5
                // lighting txtClientCustomer4.
                if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_1___") &&
                        ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_1___"]).Name.Equals(((TextBlock)sender).Name))
                {
                    txtClientCustomer0.Background = TEXT_HIGHLIGHTED_BACKGROUND;
                }
                if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_2___") &&
                        ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_2___"]).Name.Equals(((TextBlock)sender).Name))
                {
                    txtClientCustomer1.Background = TEXT_HIGHLIGHTED_BACKGROUND;
                }
                if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_3___") &&
                        ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_3___"]).Name.Equals(((TextBlock)sender).Name))
                {
                    txtClientCustomer2.Background = TEXT_HIGHLIGHTED_BACKGROUND;
                }
                if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_4___") &&
                        ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_4___"]).Name.Equals(((TextBlock)sender).Name))
                {
                    txtClientCustomer3.Background = TEXT_HIGHLIGHTED_BACKGROUND;
                }
                if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_CUSTOMER_5___") &&
                        ((TextBlock)_DictOfCanvasPageObject["___CLIENT_CUSTOMER_5___"]).Name.Equals(((TextBlock)sender).Name))
                {
                    txtClientCustomer4.Background = TEXT_HIGHLIGHTED_BACKGROUND;
                }
            }
            // Each stored object is cast to TextBlock, so a different type under one of these keys
            // would throw here.
            if (_DictOfCanvasPageObject.ContainsKey("___CLIENT_ADDRESS_OF_SENDER___") &&
                    ((TextBlock)_DictOfCanvasPageObject["___CLIENT_ADDRESS_OF_SENDER___"]).Name.Equals(((TextBlock)sender).Name))
            {
                txtClientAddressOfSender.Background = TEXT_HIGHLIGHTED_BACKGROUND;
            }
            if (_DictOfCanvasPageObject.ContainsKey("___REPORT_NOTICE___") &&
                    ((TextBlock)_DictOfCanvasPageObject["___REPORT_NOTICE___"]).Name.Equals(((TextBlock)sender).Name))
            {
                txtReportNotice.Background = TEXT_HIGHLIGHTED_BACKGROUND;
            }
            // Signature place and date share one key, built by joining the two placeholder names
            // with ", ". That gives "___REPORT_SIGNATURE_PLACE___, ___REPORT_SIGNATURE_DATE___".
            if (_DictOfCanvasPageObject.ContainsKey(String.Format("{0}, {1}", "___REPORT_SIGNATURE_PLACE___", "___REPORT_SIGNATURE_DATE___")) &&
                    ((TextBlock)_DictOfCanvasPageObject[String.Format("{0}, {1}", "___REPORT_SIGNATURE_PLACE___", "___REPORT_SIGNATURE_DATE___")]).Name.Equals(((TextBlock)sender).Name))
            {
                txtClientSignatureLocationDate.Background = TEXT_HIGHLIGHTED_BACKGROUND;
            }
            if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_COMMENT___") && 
                    ((TextBlock)_DictOfCanvasPageObject["___DEVICE_COMMENT___"]).Name.Equals(((TextBlock)sender).Name))
            {
            }
        }

        /// <summary>
        /// Clears every edit-box highlight and gives the hovered block back the brush saved on
        /// enter, or White if none was saved.
        /// </summary>
        private void canvasPage_TextBlock_MouseLeave(Object sender, MouseEventArgs e)
        {
            #region TextBox

            txtClientAddressOfSender.Background = Brushes.White;

            txtClientCustomer0.Background = Brushes.White;
            txtClientCustomer1.Background = Brushes.White;
            txtClientCustomer2.Background = Brushes.White;
            txtClientCustomer3.Background = Brushes.White;
            txtClientCustomer4.Background = Brushes.White;

            txtClientSignatureLocationDate.Background = Brushes.White;
            txtReportNotice.Background = Brushes.White;

            #endregion TextBox

            if (_DictOfTextBlockBackgroundBrushes.ContainsKey(((TextBlock)sender).Name))
            {
                ((TextBlock)sender).Background = _DictOfTextBlockBackgroundBrushes[((TextBlock)sender).Name];
            }
            else
            {
                ((TextBlock)sender).Background = Brushes.White;
            }
        }

        /// <summary>
        /// A left double-click on a canvas TextBlock opens the same editor as the matching toolbar
        /// button. It does this by calling that button's click handler with the button as sender
        /// and new empty RoutedEventArgs.
        /// </summary>
        private void canvasPage_TextBlock_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // ClickCount greater than 1 limits this to double (or more) clicks. The exact
            // type-name test excludes other element types, even subclasses of TextBlock.
            if (e.ClickCount > 1 && ((FrameworkElement)sender).GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
            {
                #region Äüßer Doppelklick mit linker Maustaste
                // Names are compared ignoring case. All five customer blocks lead to the same
                // customers editor, and unmatched names do nothing.
                if (String.Compare(((TextBlock)sender).Name, "tpClientAddressOfSender", true) == 0)
                {
                    btnAddressOfSender_Click(btnAddressOfSender, new RoutedEventArgs());
                }
                else if (String.Compare(((TextBlock)sender).Name, "tbClientCustomer0", true) == 0)
                {
                    btnCustomers_Click(btnCustomers, new RoutedEventArgs());
                }
                else if (String.Compare(((TextBlock)sender).Name, "tbClientCustomer1", true) == 0)
                {
                    btnCustomers_Click(btnCustomers, new RoutedEventArgs());
                }
                else if (String.Compare(((TextBlock)sender).Name, "tbClientCustomer2", true) == 0)
                {
                    btnCustomers_Click(btnCustomers, new RoutedEventArgs());
                }
                else if (String.Compare(((TextBlock)sender).Name, "tbClientCustomer3", true) == 0)
                {
                    btnCustomers_Click(btnCustomers, new RoutedEventArgs());
                }
                else if (String.Compare(((TextBlock)sender).Name, "tbClientCustomer4", true) == 0)
                {
                    btnCustomers_Click(btnCustomers, new RoutedEventArgs());
                }
                else if (String.Compare(((TextBlock)sender).Name, "tbReportNotice", true) == 0)
                {
                    btnReportNotice_Click(btnReportNotice, new RoutedEventArgs());
                }
                else if (String.Compare(((TextBlock)sender).Name, "tbClientSignatureLocationDate", true) == 0)
                {
                    btnSignaturePlaceDate_Click(btnSignaturePlaceDate, new RoutedEventArgs());
                }
                #endregion Äüßer Doppelklick mit linker Maustaste
            }
        }

        #endregion region_CanvasPage_TextBlock_MouseEnter MouseLeave


        #region region_CanvasPage_Image_MouseEnter MouseLeave

        /// <summary>
        /// Same visual effect as imageLogo_MouseEnter, triggered from the logo's placeholder block.
        /// </summary>
        private void tbImageDataLogo_MouseEnter(Object sender, MouseEventArgs e)
        {
            borderImageLogo.Background = TEXT_HIGHLIGHTED_BACKGROUND;
            imageLogoCanvasPageHidden.Opacity = 0.5;
        }

        private void tbImageDataLogo_MouseLeave(Object sender, MouseEventArgs e)
        {
            borderImageLogo.Background = Brushes.White;
            imageLogoCanvasPageHidden.Opacity = 1;
        }

        /// <summary>
        /// Hovering the sender-address preview reuses the TextBox hover logic with the address edit
        /// box as sender, so that box's canvas partner gets tinted.
        /// </summary>
        private void tbImageDataSenderAddress_MouseEnter(Object sender, MouseEventArgs e)
        {
            textBox_MouseEnter(txtClientAddressOfSender, e);
        }

        private void tbImageDataSenderAddress_MouseLeave(Object sender, MouseEventArgs e)
        {
            textBox_MouseLeave(txtClientAddressOfSender, e);
        }


        /// <summary>
        /// Runs the TextBox hover once for each of the five customer boxes, so all five canvas
        /// customer blocks are tinted together. Each block's brush is saved under its own box name.
        /// </summary>
        private void tbImageDataCustomer_MouseEnter(Object sender, MouseEventArgs e)
        {
            textBox_MouseEnter(txtClientCustomer0, e);
            textBox_MouseEnter(txtClientCustomer1, e);
            textBox_MouseEnter(txtClientCustomer2, e);
            textBox_MouseEnter(txtClientCustomer3, e);
            textBox_MouseEnter(txtClientCustomer4, e);
        }

        /// <summary>
        /// Undoes the five customer highlights in the same order, using the brushes saved per box.
        /// </summary>
        private void tbImageDataCustomer_MouseLeave(Object sender, MouseEventArgs e)
        {
            textBox_MouseLeave(txtClientCustomer0, e);
            textBox_MouseLeave(txtClientCustomer1, e);
            textBox_MouseLeave(txtClientCustomer2, e);
            textBox_MouseLeave(txtClientCustomer3, e);
            textBox_MouseLeave(txtClientCustomer4, e);
        }

        /// <summary>
        /// txtReportNotice is routed through the TextBlock hover path, whose cast requires the
        /// sender to be a TextBlock. The WaterMark-stripping rule then decides which block is its
        /// partner.
        /// </summary>
        private void tbImageDataNotice_MouseEnter(Object sender, MouseEventArgs e)
        {
            textBlock_MouseEnter(txtReportNotice, e);
        }

        private void tbImageDataNotice_MouseLeave(Object sender, MouseEventArgs e)
        {
            textBlock_MouseLeave(txtReportNotice, e);
        }

        /// <summary>
        /// Signature preview hover reuses the TextBox path with the signature edit box as sender.
        /// </summary>
        private void tbImageDataSignature_MouseEnter(Object sender, MouseEventArgs e)
        {
            textBox_MouseEnter(txtClientSignatureLocationDate, e);
        }

        private void tbImageDataSignature_MouseLeave(Object sender, MouseEventArgs e)
        {
            textBox_MouseLeave(txtClientSignatureLocationDate, e);
        }

        /// <summary>
        /// Only the border is tinted here; the hidden image's opacity is left unchanged.
        /// </summary>
        private void imageLogoCanvasPageHidden_MouseEnter(Object sender, MouseEventArgs e)
        {
            borderImageLogo.Background = TEXT_HIGHLIGHTED_BACKGROUND;
        }

        private void imageLogoCanvasPageHidden_MouseLeave(Object sender, MouseEventArgs e)
        {
            borderImageLogo.Background = Brushes.White;
        }
        #endregion region_CanvasPage_Image_MouseEnter MouseLeave

        #endregion Canvas Report


        #region Background: NewVersion

        /// <summary>
        /// Runs on the worker thread. For each URL in _ListOfUrls it prepares a three-slot array:
        /// the full download address, an exception, and a loaded XmlDocument. It then tries the
        /// addresses in order until one loads.
        /// </summary>
        private void _Bgw_NewVersion_DoWork(object sender, DoWorkEventArgs e)
        {
            // The result list is created and filled before the connection check, so the completion
            // handler always gets one entry per URL. When offline, every entry's exception and
            // document slots are null.
            e.Result = new List<object[]>();

            foreach (string url in _ListOfUrls)
            {
                ((List<object[]>)e.Result).Add(new object[3] { (object)(url + SETUP_XML_DOWNLOAD_FILE),  //Url of file (xml)
                                                               null,                                      //Exception
                                                               null                                       //XmlDoc
                                                             });
            }
            // Without an Internet connection no download is attempted, and nothing is recorded as
            // an error.
            if (!Internet.IsConnectedToInternet())
            {
                return;
            }


            // i tracks the position of the current item, so the slots are written through the list
            // by index.
            int i = -1;
            foreach (object[] item in (List<object[]>)e.Result)
            {
                i++;

                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    string sXmlDownloadFile = (string)((List<object[]>)e.Result)[i][0];
                    // Proxy settings are read from the common INI file on every attempt. Their
                    // kind selects one of four ways to fetch the file.
                    Proxy proxy = Proxy.Get(App.IniFileValues.IniFile_Common);
                    // Default proxy: the request is sent with the current Windows user's
                    // credentials.
                    if (proxy.KindOfProxy == KIND_OF_PROXY.PROXY_DEFAULT)
                    {
                        using (WebClient _WebClient = new WebClient { UseDefaultCredentials = true })
                        {
                            byte[] myDataBuffer = _WebClient.DownloadData(sXmlDownloadFile);
                            XmlTextReader reader = new XmlTextReader(new MemoryStream(myDataBuffer));
                            // DTD processing is prohibited, so a file that contains a DTD makes
                            // Load throw. The error is recorded for that URL like any other
                            // failure.
                            reader.DtdProcessing = DtdProcessing.Prohibit;
                            xmlDoc.Load(reader);
                        }
                    }
                    else if (proxy.KindOfProxy == KIND_OF_PROXY.PROXY_SERVER)
                    {
                        // Explicit proxy server: an empty port becomes 0. A non-numeric port makes
                        // Convert.ToInt32 throw, which is caught and stored as this URL's error.
                        WebProxy myProxy = new WebProxy();
                        if (string.IsNullOrEmpty(proxy.Port))
                        {
                            myProxy = new WebProxy(proxy.Host, 0);
                        }
                        else
                        {
                            myProxy = new WebProxy(proxy.Host, Convert.ToInt32(proxy.Port));
                        }
                        myProxy.Credentials = new NetworkCredential(proxy.User, proxy.Password);
                        using (WebClient _WebClient = new WebClient { Proxy = myProxy })
                        {
                            byte[] myDataBuffer = _WebClient.DownloadData(sXmlDownloadFile);
                            XmlTextReader reader = new XmlTextReader(new MemoryStream(myDataBuffer));
                            reader.DtdProcessing = DtdProcessing.Prohibit;
                            xmlDoc.Load(reader);
                        }
                    }
                    else if (proxy.KindOfProxy == KIND_OF_PROXY.NETWORK)
                    {
                        // Network mode: no proxy is set; the configured user and password are sent
                        // as the request credentials.
                        using (WebClient _WebClient = new WebClient { Credentials = new NetworkCredential(proxy.User, proxy.Password) })
                        {
                            byte[] myDataBuffer = _WebClient.DownloadData(sXmlDownloadFile);
                            XmlTextReader reader = new XmlTextReader(new MemoryStream(myDataBuffer));
                            reader.DtdProcessing = DtdProcessing.Prohibit;
                            xmlDoc.Load(reader);
                        }
                    }
                    else
                    {
                        // Any other proxy kind lets XmlDocument load the address itself with
                        // default settings.
                        xmlDoc.Load(sXmlDownloadFile);
                    }
                    ((List<object[]>)e.Result)[i][2] = xmlDoc;
                    // On the first success the document is stored and the method returns. Later
                    // URLs are never tried and keep null in both slots, so at most one entry
                    // carries a document.
                    return;
                }
                catch (Exception ex)
                {
                    ((List<object[]>)e.Result)[i][1] = ex;
                }
            }
        }

        private void _Bgw_NewVersion_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread after the download. It compares the running assembly version with
        /// the one in the downloaded XML and shows any important notice. It may also mark the
        /// application expired and stores the latest firmware versions. Where the INI settings and
        /// arguments allow, it shows a menu entry for a newer version.
        /// </summary>
        private void _Bgw_NewVersion_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Version 0.0.0 serves throughout as the marker for "no newer version to offer".
            Version version = new Version(0, 0, 0);
            Version version_New = new Version(0, 0, 0);

            if (e.Result != null)
            {
                try
                {
                    // If reading the assembly version fails, the current version counts as 0.0.0,
                    // so any found version will be newer.
                    version = new Version(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                }
                catch
                {
                    version = new Version(0, 0, 0);
                }
                List<Exception> _ListOfExceptions = new List<Exception>();
                bool bBreak = false;
                // The loop stops at the first item whose version tag was found. Exceptions from
                // items without a document are collected and shown only if no version was found at
                // all.
                foreach (object[] item in (List<object[]>)e.Result)
                {
                    if (item[2] != null)
                    {
                        // Parsing is plain text search on the serialized XML, not XML navigation.
                        // Each section cuts the string just past its closing tag, so later tags
                        // are only found if they come after earlier ones. A missing tag leaves the
                        // string unchanged for the next search.
                        string sXmlInnerXml = ((XmlDocument)item[2]).InnerXml;
                        int _Pos = -1;

                        #region vertsion

                        try
                        {
                            // Text between <version> and </version> is parsed by System.Version,
                            // which needs two to four numeric parts. For example, "2.4.1" gives
                            // Version 2.4.1, while "abc" falls back to 0.0.0.
                            _Pos = sXmlInnerXml.IndexOf("<version>");
                            if (_Pos > -1)
                            {
                                sXmlInnerXml = sXmlInnerXml.Substring(_Pos + "<version>".Length);
                                _Pos = sXmlInnerXml.IndexOf("</version>");
                                if (_Pos > -1)
                                {
                                    try
                                    {
                                        version_New = new Version(sXmlInnerXml.Substring(0, _Pos));
                                    }
                                    catch
                                    {
                                        version_New = new Version(0, 0, 0);
                                    }
                                    // bBreak is set once the closing tag is found, even if parsing
                                    // fell back to 0.0.0, so the exception list is then not shown.
                                    bBreak = true;
                                    sXmlInnerXml = sXmlInnerXml.Substring(_Pos + "</version>".Length);
                                }
                            }
                        }
                        catch
                        {
                        }
                        #endregion vertsion


                        #region important

                        try
                        {
                            // Text inside <important> is shown as is in a message box. Because it
                            // comes from InnerXml, escaped characters appear in their escaped
                            // form.
                            _Pos = sXmlInnerXml.IndexOf("<important>");
                            if (_Pos > -1)
                            {
                                sXmlInnerXml = sXmlInnerXml.Substring(_Pos + "<important>".Length);
                                _Pos = sXmlInnerXml.IndexOf("</important>");
                                if (_Pos > -1)
                                {
                                    string sImportant = sXmlInnerXml.Substring(0, _Pos);
                                    if (!string.IsNullOrEmpty(sImportant))
                                    {
                                        MessageBox.Show(this, sImportant, "WaterCom - IMPORTANT", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                    sXmlInnerXml = sXmlInnerXml.Substring(_Pos + "</important>".Length);
                                }
                            }
                        }
                        catch
                        {
                        }
                        #endregion important


                        #region expire

                        // Unlike the other sections, the cut past </expire> happens outside the
                        // try. A bad date only skips the expiry, and later sections still start
                        // after this tag.
                        _Pos = sXmlInnerXml.IndexOf("<expire>");
                        if (_Pos > -1)
                        {
                            sXmlInnerXml = sXmlInnerXml.Substring(_Pos + "<expire>".Length);
                            _Pos = sXmlInnerXml.IndexOf("</expire>");
                            if (_Pos > -1)
                            {
                                try
                                {
                                    string sExpire = sXmlInnerXml.Substring(0, _Pos);
                                    // The expiry needs a dash after the first character and
                                    // exactly three non-empty parts, read as year, month and day.
                                    // For example, "Y-M-D" gives new DateTime(Y, M, D).
                                    if (!string.IsNullOrEmpty(sExpire) && sExpire.IndexOf("-") > 0)
                                    {
                                        string[] sParts = sExpire.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (sParts.Length == 3)
                                        {
                                            DateTime _DateTime = new DateTime(Convert.ToInt32(sParts[0]), Convert.ToInt32(sParts[1]), Convert.ToInt32(sParts[2]));
                                            // The date is taken at midnight, so the application
                                            // counts as expired from the start of that day.
                                            // Invalid numbers or an impossible date throw and are
                                            // ignored.
                                            if (_DateTime.Ticks < DateTime.Now.Ticks)
                                            {
                                                // Expiry sets _Expired, disables reading
                                                // measurements from the device, and shows the
                                                // localized expiry hint in bold dark red in the
                                                // status bar.
                                                _Expired = true;
                                                tbMeasurementReadFromDevice.IsEnabled = false;
                                                statusBarItemTextBlockWorking.Text = ((string)Application.Current.FindResource("App_MsgBox_Hint_AppExpired"));
                                                statusBarItemTextBlockWorking.Foreground = Brushes.DarkRed;
                                                statusBarItemTextBlockWorking.FontWeight = FontWeights.Bold;
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                sXmlInnerXml = sXmlInnerXml.Substring(_Pos + "</expire>".Length);
                            }
                        }
                        #endregion expire


                        #region fw

                        try
                        {
                            // Each entry's Value is used as an XML tag name. Because each match
                            // cuts the string, tags are only found if they appear in the same
                            // order the dictionary enumerates them.
                            foreach (KeyValuePair<string, string> entry in _DictOfLastFwXmlNames)
                            {
                                _Pos = sXmlInnerXml.IndexOf(String.Format("<{0}>", entry.Value));
                                if (_Pos > -1)
                                {
                                    sXmlInnerXml = sXmlInnerXml.Substring(_Pos + String.Format("<{0}>", entry.Value).Length);
                                    _Pos = sXmlInnerXml.IndexOf(String.Format("</{0}>", entry.Value));
                                    if (_Pos > -1)
                                    {
                                        string sFwValue = sXmlInnerXml.Substring(0, _Pos);
                                        // A firmware value is kept only if it has the shape of
                                        // "1.105": five characters with the dot at index 1. For
                                        // example, "2.310" is accepted, while "12.31" or "2.31"
                                        // are not.
                                        if (!string.IsNullOrEmpty(sFwValue) && sFwValue.Length == "1.105".Length && sFwValue.IndexOf(".") == 1)
                                        {
                                            // The latest firmware version is stored or replaced
                                            // under the tag name, so repeated checks update it
                                            // rather than adding duplicates.
                                            if (_DictOfLastFwVersions.ContainsKey(entry.Value))
                                            {
                                                _DictOfLastFwVersions[entry.Value] = sFwValue;
                                            }
                                            else
                                            {
                                                _DictOfLastFwVersions.Add(entry.Value, sFwValue);
                                            }
                                        }
                                        sXmlInnerXml = sXmlInnerXml.Substring(_Pos + String.Format("</{0}>", entry.Value).Length);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        #endregion fw
                    }
                    else
                    {
                        // Items without a document contribute their exception, if any; offline
                        // entries have neither and add nothing.
                        if (item[1] != null)
                        {
                            _ListOfExceptions.Add((Exception)item[1]);
                        }
                    }
                    if (bBreak)
                    {
                        break;
                    }
                }
                if (!bBreak)
                {
                    // Each collected download error gets its own message box.
                    foreach (Exception item in _ListOfExceptions)
                    {
                        MessageBox.Show(this, item.Message, "WaterCom.xml download", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }


            // CheckNewVersion defaults to "True". Only an empty value or a case-insensitive "true"
            // keeps a found version; any other value suppresses the offer.
            string sCheckNewVersion = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.UPDATE, "CheckNewVersion", true.ToString());
            if (version_New != new Version(0, 0, 0))
            {
                if (string.IsNullOrEmpty(sCheckNewVersion) || String.Compare(sCheckNewVersion, true.ToString(), true) == 0)
                {
                    // The "NoNewVersion" program argument also suppresses the offer.
                    if (!App.ArgsContains("NoNewVersion"))
                    {
                        string sIgnore = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.UPDATE, "Ignore", string.Empty);
                        // If the user chose to ignore exactly this version, it is not offered. A
                        // stored ignore value for some other version is cleared, so a later
                        // release is offered again.
                        if (String.Compare(sIgnore, version_New.ToString(), true) == 0)
                        {
                            version_New = new Version(0, 0, 0);
                        }
                        else if (!string.IsNullOrEmpty(sIgnore))
                        {
                            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.UPDATE, "Ignore", string.Empty);
                        }
                    }
                    else
                    {
                        version_New = new Version(0, 0, 0);
                    }
                }
                else
                {
                    version_New = new Version(0, 0, 0);
                }
            }
            // Only a strictly newer version survives. For example, running 1.2.0 against a found
            // 1.3.0 gives CompareTo < 0, so it is offered; a found 1.2.0 or 1.1.0 is dropped.
            if (version_New != new Version(0, 0, 0))
            {
                int iCompare = version.CompareTo(version_New);
                if (iCompare > 0)
                {
                    version_New = new Version(0, 0, 0);
                }
                else if (iCompare == 0)
                {
                    version_New = new Version(0, 0, 0);
                }
            }
            if (version_New != new Version(0, 0, 0))
            {
                #region menuNewVersion
                // The menu item is added only if it is missing, so repeated checks do not
                // duplicate it.
                if (!menuMain.Items.Contains(menuNewVersion))
                {
                    menuMain.Items.Add(menuNewVersion);
                }
                if (menuNewVersion.Tag != null)
                {
                    // The Tag holds a format string; placeholder {0} receives the found version in
                    // parentheses with a leading space, for example " (1.3.0)".
                    menuNewVersion.Header = string.Format(menuNewVersion.Tag.ToString(), string.Format(" ({0})", version_New.ToString()));
                }

                menuNewVersion.Foreground = Brushes.DarkRed;
                menuNewVersion.FontWeight = FontWeights.Bold;
                menuNewVersion.IsEnabled = true;
                #endregion menuNewVersion
            }
        }
        #endregion Background: NewVersion


        #region Supporting Methods

        /// <summary>
        /// Parses either "#RRGGBB" hex or "R;G;B" decimal into an opaque colour; any other format
        /// yields black. For example, "#FF8000" gives 255, 128, 0, and "10;20;30" gives 10, 20, 30.
        /// </summary>
        private System.Windows.Media.Color GetColor(string color)
        {
            byte R = 0;
            byte G = 0;
            byte B = 0;
            // The hex form reads exactly three two-digit pairs after '#'. A shorter string throws,
            // and an eight-digit "#AARRGGBB" value would read its first pair as red.
            if (color.StartsWith("#"))
            {
                R = Convert.ToByte(color.Substring(1, 2), 16);
                G = Convert.ToByte(color.Substring(3, 2), 16);
                B = Convert.ToByte(color.Substring(5, 2), 16);
            }
            else if (color.IndexOf(";") > 0)
            {
                // The semicolon form needs the first ';' after index 0 and exactly three non-empty
                // parts. Otherwise it stays black, and values outside 0 to 255 make Convert.ToByte
                // throw.
                string[] sParts = color.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                if (sParts.Length == 3)
                {
                    R = Convert.ToByte(sParts[0]);
                    G = Convert.ToByte(sParts[1]);
                    B = Convert.ToByte(sParts[2]);
                }
            }

            return System.Windows.Media.Color.FromRgb(R, G, B);
        }


        /// <summary>
        /// The parameterless overload renders the preview for the C200 WAV type.
        /// </summary>
        private void GeneratePagePreview()
        {
            GeneratePagePreview(WavStructure.TYPE_OF_WAV.C200);
        }

        #endregion Supporting Methods
    }
}
