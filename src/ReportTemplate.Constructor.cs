/*
 * Sets up the report window's starting state from INI settings and the current culture, and
 * declares the per-window fields that the rest of the partial class reads and fills. The
 * constructor wires handlers, prunes menu items depending on service mode, carries the user INI's
 * FirstUse value over into the common INI, and fills the status bar with the map provider, unit
 * system, graphics fill, language and geo location. It then hides data group boxes the user turned
 * off and picks culture-specific print templates from embedded resources. Order matters: named
 * elements exist only after InitializeComponent, the service-mode check needs SetServiceMode
 * first, and the group-box hiding depends on the FirstUse value resolved earlier.
 */
using Conversions;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Customers;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.JalnolinBus;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Location;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using UcWindow = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    internal sealed partial class ReportTemplate : Window
    {
        /// <summary>
        /// Brush cache keyed by string; it starts empty and is filled elsewhere in the class.
        /// </summary>
        private Dictionary<string, System.Windows.Media.Brush> _DictOfShapesRectableFillBrushes = new Dictionary<string, System.Windows.Media.Brush>();
        /// <summary>
        /// Reads a semicolon-separated list from the common INI's UPDATE section, falling back to a
        /// built-in default of two entries. RemoveEmptyEntries drops blank segments, so "a;;b;"
        /// yields two items and an empty value yields an empty list. As a field initializer this
        /// runs before the constructor body, so App.IniFileValues must already be usable when the
        /// window is created.
        /// </summary>
        private List<string> _ListOfUrls = new List<string>(IniFile.ReadFromIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.UPDATE, "SetupXmlUrls", "https://www.downloads.example/WaterCom/;http://update.vendor.example/SEnt/WaterCom/").Split(';', StringSplitOptions.RemoveEmptyEntries));
        /// <summary>
        /// Lookup key to entry name; each name is also a key of _DictOfLastFwVersions, so lookups
        /// chain: "104 1" gives "LastFwAC200", which gives "1.105".
        /// </summary>
        private Dictionary<string, string> _DictOfLastFwXmlNames = new Dictionary<string, string>() { { "103 01", "LastFwA200" }, { "104 0", "LastFwC200" }, { "104 1", "LastFwAC200" } };
        /// <summary>
        /// Default version strings per entry name; all three start with the same value and are
        /// keyed by the names produced by _DictOfLastFwNames.
        /// </summary>
        private Dictionary<string, string> _DictOfLastFwVersions = new Dictionary<string, string>() { { "LastFwA200", "1.105" }, { "LastFwC200", "1.105" }, { "LastFwAC200", "1.105" } };

        public ReportTemplate()
        {
            // Must come first: the named elements used below are created here and are null before
            // it.
            InitializeComponent();
            ConnectEventHandlers();

            try
            {
                // The INI is read only when the OS check returns true, so the INI can switch the
                // player off but never on. Convert.ToBoolean accepts only True or False (ignoring
                // case and surrounding spaces) and throws on anything else; that exception, like
                // one from GetMediaPlayer, lands in the catch, which falls back to true.
                this._UseMediaPlayer = OS.GetMediaPlayer();

                if (this._UseMediaPlayer)
                {
                    string tmp = IniFile.ReadFromIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.WAV, "UseMediaPlayer", bool.TrueString);
                    if (!string.IsNullOrEmpty(tmp))
                    {
                        this._UseMediaPlayer = Convert.ToBoolean(tmp);
                    }
                }
            }
            catch (Exception) { this._UseMediaPlayer = true; }

            // The new-version item starts out detached from the main menu. Its designer header is
            // kept in Tag as a format string, and the visible header becomes that format with {0}
            // filled by an empty string.
            if (this.menuMain.Items.Contains(this.menuNewVersion))
                this.menuMain.Items.Remove(this.menuNewVersion);

            if (this.menuNewVersion.Header != null)
            {
                this.menuNewVersion.Tag = this.menuNewVersion.Header.ToString();
                this.menuNewVersion.Header = string.Format(this.menuNewVersion.Tag.ToString(), string.Empty);
            }

            // Sets _IsServiceMode, which the menu pruning below reads; moving this call lower
            // would make the pruning see the field's prior value.
            this.SetServiceMode();

            // Hooks the control's own mouse-enter and mouse-leave events only when the element
            // exists.
            if (null != this.ucNoFilesFoundEntry)
            {
                this.ucNoFilesFoundEntry.UC_MouseEnter += new NoFilesFoundEntry.UC_MouseEnter_EventHandler(this.ucNoFilesFoundEntry_UC_MouseEnter);
                this.ucNoFilesFoundEntry.UC_MouseLeave += new NoFilesFoundEntry.UC_MouseLeave_EventHandler(this.ucNoFilesFoundEntry_UC_MouseLeave);
            }

            this.txtReportNotice.Text = string.Empty;
            // Outside service mode, the PDF grid-line items and the tools items for empty printing
            // and upload are removed together with their separators. Each Contains check keeps a
            // removal harmless if the item is already gone.
            if (!this._IsServiceMode)
            {
                if (this.menuPdf.Items.Contains(this.menuPdfShowGridLinesSep)) this.menuPdf.Items.Remove(this.menuPdfShowGridLinesSep);
                if (this.menuPdf.Items.Contains(this.menuPdfShowGridLines)) this.menuPdf.Items.Remove(this.menuPdfShowGridLines);

                if (this.menuTools.Items.Contains(this.menuToolsPrintEmpty)) this.menuTools.Items.Remove(this.menuToolsPrintEmpty);

                if (this.menuTools.Items.Contains(this.menuToolsUpdatesSep)) this.menuTools.Items.Remove(this.menuToolsUpdatesSep);
                if (this.menuTools.Items.Contains(this.menuToolsUpload)) this.menuTools.Items.Remove(this.menuToolsUpload);
                if (this.menuTools.Items.Contains(this.menuToolsUploadSep)) this.menuTools.Items.Remove(this.menuToolsUploadSep);
            }

            // The OpenStreetMap provider item and its separator are removed in every mode, not
            // only outside service mode.
            if (this.menuView.Items.Contains(this.menuViewMapProviderOpenStreetMapSep)) this.menuView.Items.Remove(this.menuViewMapProviderOpenStreetMapSep);
            if (this.menuView.Items.Contains(this.menuViewMapProviderOpenStreetMap)) this.menuView.Items.Remove(this.menuViewMapProviderOpenStreetMap);
            // Stores each label's designer-set content in its Tag before any later code replaces
            // the content.
            this.labelFiles.Tag = this.labelFiles.Content;
            this.labelPreviewMaps.Tag = this.labelPreviewMaps.Content;

            // Fixed starting size of 800 by 600, set after the XAML has loaded so it overrides any
            // size given there.
            this.Height = 600;
            this.Width = 800;

            this.RemoveNewFileUI(true);
            
            // Carries the user INI's FirstUse value over into the common INI. Only True or False,
            // ignoring case, is copied, but any non-empty value is then cleared in the user INI,
            // so this step acts once per stored value.
            string tmpFirstUse = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.COMMON, "FirstUse", string.Empty);
            if (!string.IsNullOrEmpty(tmpFirstUse))
            {
                if (0 == string.Compare(tmpFirstUse, bool.TrueString, true))
                {
                    IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.COMMON, "FirstUse", bool.TrueString);
                }
                else if (0 == string.Compare(tmpFirstUse, bool.FalseString, true))
                {
                    IniFile.WriteToIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.COMMON, "FirstUse", bool.FalseString);
                }

                IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.COMMON, "FirstUse", string.Empty);
            }

            // This compare is case-sensitive, so only the exact text "False" clears _FirstUse;
            // "false" leaves it true. When the key is missing, the default is
            // _FirstUse.ToString(), which is "True" at this point.
            if (0 == string.Compare(IniFile.ReadFromIni(App.IniFileValues.IniFile_Common, IniFile.INI_SECTION.COMMON, "FirstUse", this._FirstUse.ToString()), bool.FalseString))
            {
                this._FirstUse = false;
            }

            if (this._FirstUse)
            {
                // On first use, hints are switched on in the user INI.
                IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowHints101", bool.TrueString);
            }

            // SystemParameters reports device-independent units, so a primary screen up to 800
            // units high, for example 768, gets the small toolbar; 801 or more keeps the current
            // size.
            if (SystemParameters.PrimaryScreenHeight < 801)
            {
                this.SetToolbarSize(TOOLBAR_SIZE.SMALL);
            }

            // The status bar shows the configured map provider, except that a BING value is
            // displayed as the GOOGLE text.
            this.statusBarItemTextBlockMapProvider.Text = App.IniFileValues.MapProvider.Value;

            if (StringIsEqual.IsEqual(this.statusBarItemTextBlockMapProvider.Text, global::Jalnolin.EA20.Storage.USB.Transfer.Library.Tools.IniFile.MAP_PROVIDER.BING))
            {
                this.statusBarItemTextBlockMapProvider.Text = global::Jalnolin.EA20.Storage.USB.Transfer.Library.Tools.IniFile.MAP_PROVIDER.GOOGLE;
            }

            // Accepts "metrisch" or "metric" for METRIC and "inch" for INCH, all ignoring case.
            // Anything else, including the default "auto" and an empty value, ends in AUTO, whose
            // status text is set just below.
            string iniUnitSystem = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "UnitSystem", "auto");
            if (!string.IsNullOrEmpty(iniUnitSystem))
            {
                if (0 == string.Compare(iniUnitSystem, "metrisch", true)
                    || 0 == string.Compare(iniUnitSystem, "metric", true))
                {
                    this._KindOfMeasSystem = UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.METRIC;
                    this.statusBarItemTextBlockUnitSystem.Text = CastToString.FromObject(Application.Current.FindResource("OptionsDlg_rbUnitsMetric_Content"));
                }
                else if (0 == string.Compare(iniUnitSystem, "inch", true))
                {
                    this._KindOfMeasSystem = UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH;
                    this.statusBarItemTextBlockUnitSystem.Text = CastToString.FromObject(Application.Current.FindResource("OptionsDlg_rbUnitsInch_Content"));
                }
                else this._KindOfMeasSystem = UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.AUTO;
            }
            else this._KindOfMeasSystem = UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.AUTO;

            // AUTO uses the short resource text, while METRIC and INCH get their texts inside the
            // branches above.
            if (this._KindOfMeasSystem == UcWindow.ReportTemplate.KIND_OF_MEAS_SYSTEM.AUTO)
            {
                this.statusBarItemTextBlockUnitSystem.Text = CastToString.FromObject(Application.Current.FindResource("OptionsDlg_rbUnitsAutomatic_Content_Short"));
            }

            // Only "true" (ignoring case) shows the filled label; a missing, empty or other value
            // shows the not-filled label.
            string iniGraphicsFilled = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GRAPHICS, "Filled", bool.FalseString);
            if (!string.IsNullOrEmpty(iniGraphicsFilled) && 0 == string.Compare(iniGraphicsFilled, bool.TrueString, true))
            {
                this.statusBarItemTextBlockGraphicsFilled.Text = CastToString.FromObject(Application.Current.FindResource("OptionsDlg_rbGraphicsFilled_Content"));
            }
            else
            {
                this.statusBarItemTextBlockGraphicsFilled.Text = CastToString.FromObject(Application.Current.FindResource("OptionsDlg_rbGraphicsNotFilled_Content"));
            }

            // An empty or "auto" language shows only the OS language. Any other value is shown
            // after it as "OS / value", for example "OS / fr".
            string iniLanguage = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "Language", string.Empty);
            if (string.IsNullOrEmpty(iniLanguage) || 0 == string.Compare(iniLanguage, "auto", true))
            {
                this.statusBarItemTextBlockLanguage.Text = string.Format("{0}", App.OriginalLanguageOs);
            }
            else
            {
                this.statusBarItemTextBlockLanguage.Text = string.Format("{0} / {1}", App.OriginalLanguageOs, iniLanguage);
            }

            // Latitude and longitude come from the user INI with built-in default coordinates, and
            // dots become commas so both strings use a comma as the decimal mark.
            string tmpCurLatitude = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GEO, "CurLatitude", LOCATION_JALNOLIN_GMBH.LatLon.LatitudeAsStringWithComma).Replace(".", ",");
            string tmpCurLongitude = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GEO, "CurLongitude", LOCATION_JALNOLIN_GMBH.LatLon.LongitudeAsStringWithComma).Replace(".", ",");
            // The alternative default location is used only when no latitude is stored in the user
            // INI and the language setting is "fr". An empty language never matches, because
            // comparing "" with "fr" is not 0.
            if (string.IsNullOrEmpty(IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GEO, "CurLatitude", string.Empty)) && 0 == string.Compare(iniLanguage, "fr", true))
            {
                tmpCurLatitude = LOCATION_JALNOLIN_SARL.LatLon.LatitudeAsStringWithComma.Replace(".", ",");
                tmpCurLongitude = LOCATION_JALNOLIN_SARL.LatLon.LongitudeAsStringWithComma.Replace(".", ",");
            }
            // Tag keeps the full-precision pair as a two-element array, latitude first. The Text
            // shows each value cut to at most seven characters, the length of "-xx,xxx":
            // "48,123456" becomes "48,1234" and "-48,123456" becomes "-48,123". Shorter values
            // such as "-3,5" stay whole.
            this.statusBarItemTextBlockGeoLocation.Tag = new string[] { tmpCurLatitude.Replace(".", ","), tmpCurLongitude.Replace(".", ",") };
            this.statusBarItemTextBlockGeoLocation.Text = string.Format("{0} / {1}", tmpCurLatitude.Substring(0, Math.Min(tmpCurLatitude.Length, "-xx,xxx".Length)).Replace(".", ","), tmpCurLongitude.Substring(0, Math.Min(tmpCurLongitude.Length, "-xx,xxx".Length)).Replace(".", ","));

            // Group-box hiding runs only when this is not the first use, so a first start shows
            // all five boxes whatever the INI says.
            if (!this._FirstUse)
            {
                // Counts the settings that are explicitly false. When the count reaches five, the
                // right-hand column is collapsed below.
                int remH = 0;

                string iniShowSelectedLogo = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedLogo", bool.TrueString);
                // A missing key returns "True" and keeps the box. A value other than True or False
                // makes Convert.ToBoolean throw a FormatException, which nothing in this
                // constructor catches.
                if (!string.IsNullOrEmpty(iniShowSelectedLogo) && !Convert.ToBoolean(iniShowSelectedLogo))
                {
                    remH++;
                    if (this.stackPanelScrollViewerSelectableData.Children.Contains(gbLogo)) this.stackPanelScrollViewerSelectableData.Children.Remove(this.gbLogo);
                }

                string iniShowSelectedAddressOfSender = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedAddressOfSender", bool.TrueString);
                if (!string.IsNullOrEmpty(iniShowSelectedAddressOfSender) && !Convert.ToBoolean(iniShowSelectedAddressOfSender))
                {
                    remH++;
                    if (this.stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender)) this.stackPanelScrollViewerSelectableData.Children.Remove(this.gbAddressOfSender);
                }

                string iniShowSelectedCustomers = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedCustomers", bool.TrueString);
                if (!string.IsNullOrEmpty(iniShowSelectedCustomers) && !Convert.ToBoolean(iniShowSelectedCustomers))
                {
                    remH++;
                    if (this.stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers)) this.stackPanelScrollViewerSelectableData.Children.Remove(this.gbCustomers);
                }

                string iniShowSelectedComment = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedComment", bool.TrueString);
                if (!string.IsNullOrEmpty(iniShowSelectedComment) && !Convert.ToBoolean(iniShowSelectedComment))
                {
                    remH++;
                    if (this.stackPanelScrollViewerSelectableData.Children.Contains(gbNotice)) this.stackPanelScrollViewerSelectableData.Children.Remove(this.gbNotice);
                }

                string iniShowSelectedSignatureLocationDate = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ShowSelectedSignatureLocationDate", bool.TrueString);
                if (!string.IsNullOrEmpty(iniShowSelectedSignatureLocationDate) && !Convert.ToBoolean(iniShowSelectedSignatureLocationDate))
                {
                    remH++;
                    if (this.stackPanelScrollViewerSelectableData.Children.Contains(gbSignatureLocationDate)) this.stackPanelScrollViewerSelectableData.Children.Remove(this.gbSignatureLocationDate);
                }

                // When all five settings are false, the right inner column and its splitter get
                // zero width, and MinWidth is cleared so the zero width can actually apply. remH
                // counts settings, not actual removals, so a box already missing from the panel
                // still counts.
                if (remH == 5)
                {
                    this.colDefGridMiddleInnerSplitter.Width = new GridLength(0);

                    this.colDefGridMiddleInnerRight.Width = new GridLength(0);
                    this.colDefGridMiddleInnerRight.MinWidth = 0;
                }
            }

            // Placeholder list item shown until the file list is loaded.
            this.lvFiles.ItemsSource = new List<UcWindow.ConnectedDevicesDlg.LvFileItem>()
            {
                new UcWindow.ConnectedDevicesDlg.LvFileItem("Reading data..."),
            };

            // The template fields start empty, so this runs on every construction. The choice uses
            // the UI culture's two-letter language name with an ordinal-case compare: "cs" picks
            // the resource suffixed cz, "zh" picks zh_CN, and any language not listed falls back
            // to the resource without a language suffix.
            if (string.IsNullOrEmpty(this._TemplatePrintingSeCorrA200Xml))
            {
                if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "cs"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_cz_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "de"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_de_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "en"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_en_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "es"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_es_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "fr"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_fr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hr"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_hr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hu"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_hu_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "it"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_it_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ja"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_ja_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ko"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_ko_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "nl"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_nl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pl"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_pl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pt"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_pt_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ru"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_ru_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sl"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_sl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sr"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_sr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "tr"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_tr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "zh"))
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_zh_CN_xml;
                }
                else
                {
                    this._TemplatePrintingSeCorrA200Xml = Properties.Resources.template_printing_a200_a200_xml;
                }
            }

            // Same language mapping and fallback as the template above, applied to the metric C200
            // resources.
            if (string.IsNullOrEmpty(this._TemplatePrintingSeCorrC200MetricXml))
            {
                if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "cs"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_cz_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "de"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_de_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "en"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_en_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "es"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_es_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "fr"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_fr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hr"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_hr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hu"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_hu_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "it"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_it_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ja"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_ja_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ko"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_ko_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "nl"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_nl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pl"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_pl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pt"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_pt_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ru"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_ru_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sl"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_sl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sr"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_sr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "tr"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_tr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "zh"))
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_zh_CN_xml;
                }
                else
                {
                    this._TemplatePrintingSeCorrC200MetricXml = Properties.Resources.template_printing_c200_metric_c200_xml;
                }
            }

            // Same mapping again for the inch C200 resources, so all three templates always come
            // from the same culture.
            if (string.IsNullOrEmpty(this._TemplatePrintingSeCorrC200InchXml))
            {
                if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "cs"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_cz_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "de"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_de_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "en"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_en_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "es"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_es_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "fr"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_fr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hr"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_hr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "hu"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_hu_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "it"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_it_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ja"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_ja_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ko"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_ko_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "nl"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_nl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pl"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_pl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "pt"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_pt_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "ru"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_ru_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sl"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_sl_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "sr"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_sr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "tr"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_tr_xml;
                }
                else if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "zh"))
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_zh_CN_xml;
                }
                else
                {
                    this._TemplatePrintingSeCorrC200InchXml = Properties.Resources.template_printing_c200_inch_c200_xml;
                }
            }
        }

        /// <summary>
        /// Brush caches keyed by string; they start empty and are filled elsewhere in the class.
        /// </summary>
        private Dictionary<string, System.Windows.Media.Brush> _DictOfCanvasBackgroundBrushes = new Dictionary<string, System.Windows.Media.Brush>();
        private Dictionary<string, System.Windows.Media.Brush> _DictOfTextBlockBackgroundBrushes = new Dictionary<string, System.Windows.Media.Brush>();

        /// <summary>
        /// Objects stored as object and keyed by string, so callers must cast on retrieval.
        /// </summary>
        private Dictionary<string, object> _DictOfCanvasPageObject = new Dictionary<string, object>();

        /// <summary>
        /// String-keyed map to device objects; duplicate keys are impossible, so one device is held
        /// per key.
        /// </summary>
        private Dictionary<string, EA20Device> _DictOfSerialNrs = new Dictionary<string, EA20Device>();

        /// <summary>
        /// A new, empty Customer instance created with the window.
        /// </summary>
        private Customer _DefaultCustomer = new Customer();

        /// <summary>
        /// String-keyed caches of wav content and their entry controls; both start empty.
        /// </summary>
        private Dictionary<string, UcWindow.ReportTemplate.WavFileContent> _DictOfWavFileContent = new Dictionary<string, UcWindow.ReportTemplate.WavFileContent>();
        private Dictionary<string, FileWavEntry> _DictOfUcFileWavEntry = new Dictionary<string, FileWavEntry>();
        /// <summary>
        /// Defaults to true; the constructor may set it to false only when both the OS check and
        /// the INI agree.
        /// </summary>
        private bool _UseMediaPlayer = true;

        /// <summary>
        /// String-to-string map, empty at construction.
        /// </summary>
        private Dictionary<string, string> _SewBusParameter = new Dictionary<string, string>();
        /// <summary>
        /// Stays true unless the common INI holds exactly "False". It decides whether hints are
        /// switched on and whether the group-box settings are applied.
        /// </summary>
        private bool _FirstUse = true;

        /// <summary>
        /// Task list, empty at construction; it is not touched in this constructor.
        /// </summary>
        private List<Task> _Tasks = new List<Task>();

        /// <summary>
        /// String-to-string map, empty at construction.
        /// </summary>
        private Dictionary<string, string> _PreviousStorageDevices = new Dictionary<string, string>();

        /// <summary>
        /// Each template starts empty, which makes the constructor pick a culture-specific resource
        /// for it.
        /// </summary>
        private string _TemplatePrintingSeCorrC200InchXml = string.Empty;
        private string _TemplatePrintingSeCorrC200MetricXml = string.Empty;
        private string _TemplatePrintingSeCorrA200Xml = string.Empty;
        /// <summary>
        /// Client and customer maps keyed by Int64, so each key holds at most one entry.
        /// </summary>
        private Dictionary<Int64, Client> _DictOfClients = new Dictionary<Int64, Client>();
        private Dictionary<Int64, Customer> _DictOfCustomers = new Dictionary<Int64, Customer>();

        /// <summary>
        /// The signature place starts empty.
        /// </summary>
        private string _SignaturePlace = string.Empty;
        /// <summary>
        /// As a field initializer, this captures the local time when the window object is created,
        /// not when a report is produced.
        /// </summary>
        private DateTime _SignatureDate = DateTime.Now;
    }
}
