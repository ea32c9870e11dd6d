using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    sealed partial class ReportTemplate : Window
    {
        #region WaterCom Setup

        /// <summary>
        /// Changing this name changes which setup file is looked for, so it must match the file
        /// name used for the download.
        /// </summary>
        const string SETUP_XML_DOWNLOAD_FILE = "Setup.Jalnolin.WaterCom.xml";

        /// <summary>
        /// Starts false, so the window opens in the not-expired state until something sets this
        /// flag.
        /// </summary>
        bool _Expired = false;

        #region New Version (Download) Helper

        /// <summary>
        /// Stays null until a worker is created, so any code that reads it must check for null
        /// first.
        /// </summary>
        BackgroundWorker _Bgw_NewVersion = null;

        #endregion

        #endregion

        /// <summary>
        /// This is a partial method with no body here. If no part of the class implements it, calls
        /// to it are dropped from the build and do nothing. It also cannot return a value or have
        /// out parameters.
        /// </summary>
        static partial void StaticConstructor_Region_Markertexts();

        /// <summary>
        /// The width of this blank string is kept at exactly 60 spaces. Shortening or trimming it
        /// changes how much room the empty sender address marker takes.
        /// </summary>
        const string BLANK_SENDER_OF_ADDRESS_FOR_MARKER = "                                                            "; //  60 * ' '

        /// <summary>
        /// Kept at exactly 30 spaces for an empty customer marker. Its width differs from the
        /// sender address and device data markers, so they cannot share one constant.
        /// </summary>
        const string BLANK_CUSTOMERX_FOR_MARKER = "                              "; //  30 * ' '

        /// <summary>
        /// Kept at exactly 8 spaces for an empty device data marker.
        /// </summary>
        const string BLANK_DEVICE_DATA_FOR_MARKER = "        "; //   8 * ' '

        /// <summary>
        /// Sets the measurement system kind used when nothing else assigns one.
        /// </summary>
        KIND_OF_MEAS_SYSTEM _KindOfMeasSystem = KIND_OF_MEAS_SYSTEM.WATERCOM_WITH_RF;

        /// <summary>
        /// The exact string value matters, because any comparison against it is a plain string
        /// match.
        /// </summary>
        const string SERVICE_MODE_NUMBER = "8246";
        /// <summary>
        /// Service mode starts off and the PDF grid lines start hidden. Both flags stay false
        /// unless code sets them at run time.
        /// </summary>
        bool _IsServiceMode = false;
        bool _ShowGridLinesInPdf = false;

        /// <summary>
        /// Starts as null, so every use must allow for no entry having been recorded yet.
        /// </summary>
        FileWavEntry _Last_UC_FileWavEntry = null;

        /// <summary>
        /// Created once per window. Every reference to this field shares the same object, so a
        /// change made through one reference is seen through all of them.
        /// </summary>
        WavFileContent _WavFileContentEmpty = new WavFileContent();

        #region Controls

        /// <summary>
        /// These fields are filled in when the XAML for this window is loaded. Before
        /// InitializeComponent runs they are null. Each name must match the x:Name in the markup,
        /// or the field stays unset.
        /// </summary>
        internal DockPanel dockMain;
        internal Menu menuMain;
        internal MenuItem menuFile;
        internal MenuItem menuFileEnd;
        internal MenuItem menuMeasurement;
        internal MenuItem menuMeasurementReadFromDevice;
        internal MenuItem menuMeasurementOpenFile;
        internal MenuItem menuMeasurementEdit;
        internal MenuItem menuMeasurementPlayWav;
        internal MenuItem menuMeasurementCloseFile;
        internal MenuItem menuMeasurementCloseAllFiles;
        internal MenuItem menuMeasurementDeleteFile;
        internal MenuItem menuMeasurementDeleteAllFiles;
        internal MenuItem menuData;
        internal MenuItem menuDataGeoLocation;
        internal MenuItem menuDataClient;
        internal MenuItem menuDataClientAddressOfSender;
        internal MenuItem menuDataClientLogo;
        internal MenuItem menuDataCustomers;
        internal MenuItem menuDataReportNotice;
        internal MenuItem menuDataSignature;
        internal MenuItem menuDataFirstUse;
        internal MenuItem menuPdf;
        internal MenuItem menuPdfAvailable;
        internal Separator menuPdfShowGridLinesSep;
        internal MenuItem menuPdfShowGridLines;
        internal MenuItem menuPdfGenerate;
        internal MenuItem menuPdfOpenPathToStore;
        internal MenuItem menuView;
        internal MenuItem menuViewZoomIn;
        internal MenuItem menuViewZoomOut;
        internal MenuItem menuViewToolbar;
        internal MenuItem menuViewToolbarSmall;
        internal MenuItem menuViewToolbarLarge;
        internal MenuItem menuViewSelectableData;
        internal MenuItem menuViewSelectableDataLogo;
        internal MenuItem menuViewSelectableDataAddressOfSender;
        internal MenuItem menuViewSelectableDataCustomers;
        internal MenuItem menuViewSelectableDataNotice;
        internal MenuItem menuViewSelectableDataSignature;
        internal MenuItem menuViewSelectableDataAll;
        internal MenuItem menuViewSelectableDataNone;
        internal MenuItem menuViewMeasurements;
        internal MenuItem menuViewMeasurementsSorting;
        internal MenuItem menuViewMapProvider;
        internal MenuItem menuViewMapProviderGoogle;
        internal Separator menuViewMapProviderOpenStreetMapSep;
        internal MenuItem menuViewMapProviderOpenStreetMap;
        internal MenuItem menuViewLanguages;
        internal MenuItem menuViewLanguagesAutomatic;
        internal MenuItem menuViewLanguagesCzech;
        internal MenuItem menuViewLanguagesGerman;
        internal MenuItem menuViewLanguagesEnglish;
        internal MenuItem menuViewLanguagesSpanish;
        internal MenuItem menuViewLanguagesFrench;
        internal MenuItem menuViewLanguagesCroatian;
        internal MenuItem menuViewLanguagesHungarian;
        internal MenuItem menuViewLanguagesItalian;
        internal MenuItem menuViewLanguagesJapanese;
        internal MenuItem menuViewLanguagesKorean;
        internal MenuItem menuViewLanguagesDutch;
        internal MenuItem menuViewLanguagesPolish;
        internal MenuItem menuViewLanguagesPortuguese;
        internal MenuItem menuViewLanguagesRussian;
        internal MenuItem menuViewLanguagesSlovene;
        internal MenuItem menuViewLanguagesSerbian;
        internal MenuItem menuViewLanguagesTurkish;
        internal MenuItem menuViewLanguagesChinese;
        internal MenuItem menuTools;
        internal MenuItem menuToolsPrintEmpty;
        internal Separator menuToolsUpdatesSep;
        internal MenuItem menuToolsUpdates;
        internal Separator menuToolsUploadSep;
        internal MenuItem menuToolsUpload;
        internal Separator menuToolsOptionsSep;
        internal MenuItem menuToolsOptions;
        internal MenuItem menuHelp;
        internal MenuItem menuHelpShowHint;
        internal MenuItem menuHelpInfoAbout;
        internal MenuItem menuNewVersion;
        internal StatusBar statusBarMain;
        internal StatusBarItem statusBarItemLanguage;
        internal TextBlock statusBarItemTextBlockLanguage;
        internal StatusBarItem statusBarItemUnitSystem;
        internal TextBlock statusBarItemTextBlockUnitSystem;
        internal StatusBarItem statusBarItemGraphicsFilled;
        internal TextBlock statusBarItemTextBlockGraphicsFilled;
        internal StatusBarItem statusBarItemGeoLocation;
        internal TextBlock statusBarItemTextBlockGeoLocation;
        internal StatusBarItem statusBarItemCustomer;
        internal TextBlock statusBarItemTextBlockCustomer;
        internal StatusBarItem statusBarItemMapProvider;
        internal TextBlock statusBarItemTextBlockMapProvider;
        internal StatusBarItem statusBarItemProgress;
        internal ProgressBar statusBarItemProgressBarProgress;
        internal StatusBarItem statusBarItemWorking;
        internal TextBlock statusBarItemTextBlockWorking;
        internal Grid gridMainTop;
        internal ColumnDefinition colDefGridMainTopLeft1;
        internal ColumnDefinition colDefGridMainTopLeft2;
        internal DockPanel pdockPanelMainLeft;
        internal Border borderToolBarTrayDevice;
        internal ToolBarTray toolBarTrayDevice;
        internal ToolBar toolBarDevice;
        internal Button tbMeasurementReadFromDevice;
        internal Image tbImageDevice;
        internal Separator tbMeasurementEditSep;
        internal Button tbMeasurementEdit;
        internal Image tbImageShowWav;
        internal Separator tbMeasurementPlayWavSep;
        internal Button tbMeasurementPlayWav;
        internal Image tbImagePlayWav;
        internal Separator tbMeasurementOpenFileSep;
        internal Button tbMeasurementOpenFile;
        internal Image tbImageOpenFile;
        internal Separator tbFilesSortingSep;
        internal Button tbFilesSortingAsc;
        internal Image tbImageFilesSortingAsc;
        internal Button tbFilesSortingDesc;
        internal Image tbImageFilesSortingDesc;
        internal Separator tbMeasurementCloseFileSep;
        internal Button tbMeasurementCloseFile;
        internal Image tbImageCloseFile;
        internal Grid gridLeft;
        internal DockPanel dockLeftFiles;
        internal DockPanel dpFiles;
        internal Label labelFiles;
        internal ListView lvFiles;
        internal GridViewColumn gvcProgress;
        internal GridViewColumn gvcPreview;
        internal Border borderScrollViewerFiles;
        internal ScrollViewer scrollViewerFiles;
        internal StackPanel stackPanelScrollViewerFiles;
        /// <summary>
        /// Both of these are user controls in the file list. The template entry is declared in
        /// markup alongside the list, separate from the entries shown for files.
        /// </summary>
        internal NoFilesFoundEntry ucNoFilesFoundEntry;
        internal FileWavEntry ucFileWavEntryTemplate;
        internal GridSplitter gridSplitterLeft;
        internal DockPanel dockPanelLeftBottomEmpty;
        internal Border borderLeftBottomEmpty;
        internal GridSplitter gridSplitterMainTopLeft;
        internal DockPanel dockPanelMainRight;
        internal DockPanel dockPanelMiddleTop;
        internal Border borderToolBarTrayPDF;
        internal ToolBarTray toolBarTrayPDF;
        internal ToolBar toolBarPDF;
        internal Button tbZoomIn;
        internal Image tbImageZoomIn;
        internal Button tbZoomOut;
        internal Image tbImageZoomOut;
        internal Separator sepSelectableData;
        internal Button tbDataLogo;
        internal Image tbImageDataLogo;
        internal Button tbDataSenderAddress;
        internal Image tbImageDataSenderAddress;
        internal Button tbDataCustomer;
        internal Image tbImageDataCustomer;
        internal Button tbDataNotice;
        internal Image tbImageDataNotice;
        internal Button tbDataSignature;
        internal Image tbImageDataSignature;
        internal Separator sepGeneratePdf;
        internal Button tbGeneratePdf;
        internal Image tbImageGeneratePdf;
        internal Grid gridMiddleInner;
        internal ColumnDefinition colDefGridMiddleInnerLeft;
        internal ColumnDefinition colDefGridMiddleInnerSplitter;
        internal ColumnDefinition colDefGridMiddleInnerRight;
        internal DockPanel dockPanelMiddlePreview;
        internal Label labelPreviewMaps;
        internal Border borderScrollViewerPage;
        internal ScrollViewer scrollViewerPage;
        internal Grid gridPage;
        internal ScaleTransform scaleTransform;
        internal Canvas canvasScrollAreaPdf;
        internal Border borderCanvasPage;
        internal Canvas canvasPage;
        /// <summary>
        /// These hidden images and this border live on the page canvas. They are kept there even
        /// though they are not shown.
        /// </summary>
        internal Image imageLogoCanvasPageHidden;
        internal Border borderMapCanvasPageHidden;
        internal Image imageMapCanvasPageHidden;
        internal GridSplitter gridSplitterMiddleInner;
        internal DockPanel dockPanelRightSelectableData;
        internal DockPanel dockPanelSelectableData;
        internal Label labelSelectableData;
        internal Border borderScrollViewerSelectableData;
        internal ScrollViewer scrollViewerSelectableData;
        internal StackPanel stackPanelScrollViewerSelectableData;
        internal GroupBox gbLogo;
        internal DockPanel dockPanelSelectableDataLogo;
        internal Button btnLogo;
        internal Image btnImageLogo;
        internal Border borderImageLogo;
        internal Image imageLogo;
        internal GroupBox gbAddressOfSender;
        internal DockPanel dockPanelSelectableDataAddressOfSender;
        internal Button btnAddressOfSender;
        internal Image btnImageAddressOfSender;
        internal TextBox txtClientAddressOfSender;
        internal TextBlock txtClientAddressOfSenderWaterMark;
        internal GroupBox gbCustomers;
        internal StackPanel stackPanelSelectableDataCustomers;
        internal Label labCustomerName;
        internal TextBlock labCustomerNameWaterMark;
        internal DockPanel dockPanelSelectableDataCustomers;
        internal Button btnCustomers;
        internal Image btnImageCustomers;
        internal Border borderClientCustomer;
        internal DockPanel dockPanelSelectableDataCustomerValues;
        /// <summary>
        /// The five customer text boxes are numbered 0 to 4. Code that walks them by index must
        /// stay within that range.
        /// </summary>
        internal TextBox txtClientCustomer0;
        internal TextBox txtClientCustomer1;
        internal TextBox txtClientCustomer2;
        internal TextBox txtClientCustomer3;
        internal TextBox txtClientCustomer4;
        internal GroupBox gbNotice;
        internal DockPanel dockPanelSelectableDataNotice;
        internal Button btnReportNotice;
        internal Image btnImageReportNotice;
        internal Border borderTextBlockReportNotice;
        internal TextBlock txtReportNotice;
        internal GroupBox gbSignatureLocationDate;
        internal DockPanel dockPanelSelectableDataSignatureLocationDate;
        internal Button btnSignaturePlaceDate;
        internal Image btnImageSignatureLocationDate;
        internal TextBox txtClientSignatureLocationDate;
        internal TextBlock txtClientSignatureLocationDateWaterMark;

        #endregion
    }
}
