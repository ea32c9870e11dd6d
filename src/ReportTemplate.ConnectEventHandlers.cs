/*
 * Wires events of the report window and its named elements to handler methods of the same partial
 * class, grouped by area: window lifetime and keys, each main menu, the status bar, both tool
 * bars, the page preview and five selectable-data group boxes. Several elements share one handler,
 * which must then tell them apart by its sender argument. The named fields must already be
 * assigned, or the first += on a null field throws NullReferenceException. Each call adds every
 * subscription again, so a second call would make each handler run twice per event.
 */
namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    using System.Windows;

    /// <summary>
    /// sealed class ReportTemplate.
    /// Inheritance: Window
    /// </summary>
    internal sealed partial class ReportTemplate : Window
    {
        /// <summary>
        /// Attaches the event handlers of the window and its named elements.
        /// </summary>
        private void ConnectEventHandlers()
        {
            // window
            this.ContentRendered += Window_ContentRendered;
            // Closing passes a CancelEventArgs, so Window_Closing is the one place here that can
            // still keep the window open; Unloaded further down runs only after the window has
            // already left the tree.
            this.Closing += Window_Closing;
            this.KeyDown += Window_KeyDown;
            // Loaded fires before ContentRendered, and neither fires again, so this method has to
            // run before the window is shown or Window_Loaded and Window_ContentRendered would
            // never be called.
            this.Loaded += Window_Loaded;
            // PreviewKeyDown tunnels and is raised before the bubbling KeyDown, so
            // Window_PreviewKeyDown sees each key first, and setting e.Handled there keeps
            // Window_KeyDown from receiving that key.
            this.PreviewKeyDown += Window_PreviewKeyDown;
            this.Unloaded += Window_Unloaded;

            // menu: file
            menuFile.SubmenuOpened += menuFile_SubmenuOpened;
            menuFileEnd.Click += menuFileEnd_Click;

            // menu: measurement
            menuMeasurement.SubmenuOpened += menuMeasurement_SubmenuOpened;
            // The read, edit, play, open and close actions also exist on the device tool bar
            // below, but each tool-bar button is wired to its own tb… handler; nothing in this
            // method routes one path to the other.
            menuMeasurementReadFromDevice.Click += menuMeasurementReadFromDevice_Click;
            menuMeasurementOpenFile.Click += menuMeasurementOpenFile_Click;
            menuMeasurementEdit.Click += menuMeasurementEdit_Click;
            menuMeasurementPlayWav.Click += menuMeasurementPlayWav_Click;
            menuMeasurementCloseFile.Click += menuMeasurementCloseFile_Click;
            menuMeasurementCloseAllFiles.Click += menuMeasurementCloseAllFiles_Click;
            menuMeasurementDeleteFile.Click += menuMeasurementDeleteFile_Click;
            menuMeasurementDeleteAllFiles.Click += menuMeasurementDeleteAllFiles_Click;

            // menu: data
            menuData.SubmenuOpened += menuData_SubmenuOpened;
            menuDataGeoLocation.Click += menuDataGeoLocation_Click;
            // SubmenuOpened is a bubbling routed event, so when a nested submenu opens, handlers
            // on enclosing menu items also receive it unless the inner handler marks it handled; a
            // refresh in an outer handler may therefore run more than once per menu visit.
            menuDataClient.SubmenuOpened += menuDataClient_SubmenuOpened;
            menuDataClientAddressOfSender.Click += menuDataClientAddressOfSender_Click;
            menuDataClientLogo.Click += menuDataClientLogo_Click;
            menuDataCustomers.Click += menuDataCustomers_Click;
            menuDataReportNotice.Click += menuDataReportNotice_Click;
            menuDataSignature.Click += menuDataSignature_Click;
            menuDataFirstUse.Click += menuDataFirstUse_Click;

            // menu: pdf
            menuPdf.SubmenuOpened += menuPdf_SubmenuOpened;
            menuPdfAvailable.Click += menuPdfAvailable_Click;
            menuPdfShowGridLines.Click += menuPdfShowGridLines_Click;
            menuPdfGenerate.Click += menuPdfGenerate_Click;
            menuPdfOpenPathToStore.Click += menuPdfOpenPathToStore_Click;

            // menu: view
            menuView.SubmenuOpened += menuView_SubmenuOpened;
            menuViewZoomIn.Click += menuViewZoomIn_Click;
            menuViewZoomOut.Click += menuViewZoomOut_Click;
            // The view menu has four nested submenus (toolbar, selectable data, measurements, map
            // provider), each with its own SubmenuOpened handler, plus the languages submenu wired
            // below.
            menuViewToolbar.SubmenuOpened += menuViewToolbar_SubmenuOpened;
            menuViewToolbarSmall.Click += menuViewToolbarSmall_Click;
            menuViewToolbarLarge.Click += menuViewToolbarLarge_Click;
            menuViewSelectableData.SubmenuOpened += menuViewSelectableData_SubmenuOpened;
            menuViewSelectableDataLogo.Click += menuViewSelectableDataLogo_Click;
            menuViewSelectableDataAddressOfSender.Click += menuViewSelectableDataAddressOfSender_Click;
            menuViewSelectableDataCustomers.Click += menuViewSelectableDataCustomers_Click;
            menuViewSelectableDataNotice.Click += menuViewSelectableDataNotice_Click;
            menuViewSelectableDataSignature.Click += menuViewSelectableDataSignature_Click;
            // All and None have their own handlers, separate from the five single toggles above
            // them.
            menuViewSelectableDataAll.Click += menuViewSelectableDataAll_Click;
            menuViewSelectableDataNone.Click += menuViewSelectableDataNone_Click;
            menuViewMeasurements.SubmenuOpened += menuViewMeasurements_SubmenuOpened;
            // The menu offers one sorting item, while the device tool bar has separate ascending
            // and descending buttons with their own handlers.
            menuViewMeasurementsSorting.Click += menuViewMeasurementsSorting_Click;
            menuViewMapProvider.SubmenuOpened += menuViewMapProvider_SubmenuOpened;
            menuViewMapProviderGoogle.Click += menuViewMapProviderGoogle_Click;
            menuViewMapProviderOpenStreetMap.Click += menuViewMapProviderOpenStreetMap_Click;

            // menu: view / languages
            menuViewLanguages.SubmenuOpened += menuViewLanguages_SubmenuOpened;
            // Automatic plus eighteen fixed languages each get their own click handler; a new
            // language needs its menu item and a matching line here.
            menuViewLanguagesAutomatic.Click += menuViewLanguagesAutomatic_Click;
            menuViewLanguagesCzech.Click += menuViewLanguagesCzech_Click;
            menuViewLanguagesGerman.Click += menuViewLanguagesGerman_Click;
            menuViewLanguagesEnglish.Click += menuViewLanguagesEnglish_Click;
            menuViewLanguagesSpanish.Click += menuViewLanguagesSpanish_Click;
            menuViewLanguagesFrench.Click += menuViewLanguagesFrench_Click;
            menuViewLanguagesCroatian.Click += menuViewLanguagesCroatian_Click;
            menuViewLanguagesHungarian.Click += menuViewLanguagesHungarian_Click;
            menuViewLanguagesItalian.Click += menuViewLanguagesItalian_Click;
            menuViewLanguagesJapanese.Click += menuViewLanguagesJapanese_Click;
            menuViewLanguagesKorean.Click += menuViewLanguagesKorean_Click;
            menuViewLanguagesDutch.Click += menuViewLanguagesDutch_Click;
            menuViewLanguagesPolish.Click += menuViewLanguagesPolish_Click;
            menuViewLanguagesPortuguese.Click += menuViewLanguagesPortuguese_Click;
            menuViewLanguagesRussian.Click += menuViewLanguagesRussian_Click;
            menuViewLanguagesSlovene.Click += menuViewLanguagesSlovene_Click;
            menuViewLanguagesSerbian.Click += menuViewLanguagesSerbian_Click;
            menuViewLanguagesTurkish.Click += menuViewLanguagesTurkish_Click;
            menuViewLanguagesChinese.Click += menuViewLanguagesChinese_Click;

            // menu: tools
            menuTools.SubmenuOpened += menuTools_SubmenuOpened;
            menuToolsPrintEmpty.Click += menuToolsPrintEmpty_Click;
            menuToolsUpdates.Click += menuToolsUpdates_Click;
            menuToolsUpload.Click += menuToolsUpload_Click;
            menuToolsOptions.Click += menuToolsOptions_Click;

            // menu: help
            menuHelpShowHint.Click += menuHelpShowHint_Click;
            menuHelpInfoAbout.Click += menuHelpInfoAbout_Click;
            menuNewVersion.Click += menuNewVersion_Click;

            // status bar
            statusBarItemTextBlockLanguage.MouseDown += statusBarItemTextBlockLanguage_MouseDown;
            // These status bar items take MouseDown, not Click, and each has a
            // MouseEnter/MouseLeave pair; all six items follow the same three-event pattern.
            statusBarItemTextBlockLanguage.MouseEnter += statusBarItemTextBlockLanguage_MouseEnter;
            statusBarItemTextBlockLanguage.MouseLeave += statusBarItemTextBlockLanguage_MouseLeave;
            statusBarItemTextBlockUnitSystem.MouseDown += statusBarItemTextBlockUnitSystem_MouseDown;
            statusBarItemTextBlockUnitSystem.MouseEnter += statusBarItemTextBlockUnitSystem_MouseEnter;
            statusBarItemTextBlockUnitSystem.MouseLeave += statusBarItemTextBlockUnitSystem_MouseLeave;
            statusBarItemTextBlockGraphicsFilled.MouseDown += statusBarItemTextBlockGraphicsFilled_MouseDown;
            statusBarItemTextBlockGraphicsFilled.MouseEnter += statusBarItemTextBlockGraphicsFilled_MouseEnter;
            statusBarItemTextBlockGraphicsFilled.MouseLeave += statusBarItemTextBlockGraphicsFilled_MouseLeave;
            statusBarItemTextBlockGeoLocation.MouseDown += statusBarItemTextBlockGeoLocation_MouseDown;
            statusBarItemTextBlockGeoLocation.MouseEnter += statusBarItemTextBlockGeoLocation_MouseEnter;
            statusBarItemTextBlockGeoLocation.MouseLeave += statusBarItemTextBlockGeoLocation_MouseLeave;
            statusBarItemTextBlockCustomer.MouseDown += statusBarItemTextBlockCustomer_MouseDown;
            statusBarItemTextBlockCustomer.MouseEnter += statusBarItemTextBlockCustomer_MouseEnter;
            statusBarItemTextBlockCustomer.MouseLeave += statusBarItemTextBlockCustomer_MouseLeave;
            statusBarItemTextBlockMapProvider.MouseDown += statusBarItemTextBlockMapProvider_MouseDown;
            statusBarItemTextBlockMapProvider.MouseEnter += statusBarItemTextBlockMapProvider_MouseEnter;
            statusBarItemTextBlockMapProvider.MouseLeave += statusBarItemTextBlockMapProvider_MouseLeave;

            // tool bar: device
            tbMeasurementReadFromDevice.Click += tbMeasurementReadFromDevice_Click;
            tbMeasurementEdit.Click += tbMeasurementEdit_Click;
            tbMeasurementPlayWav.Click += tbMeasurementPlayWav_Click;
            tbMeasurementOpenFile.Click += tbMeasurementOpenFile_Click;
            // Ascending and descending sorting are two buttons with two handlers, not one toggle.
            tbFilesSortingAsc.Click += tbFilesSortingAsc_Click;
            tbFilesSortingDesc.Click += tbFilesSortingDesc_Click;
            tbMeasurementCloseFile.Click += tbMeasurementCloseFile_Click;

            // tool bar: pdf
            tbZoomIn.Click += tbZoomIn_Click;
            tbZoomOut.Click += tbZoomOut_Click;
            tbDataLogo.Click += tbDataLogo_Click;
            // Hover events go to the separate tbImage… elements, while clicks go to the tbData…
            // buttons, so the two kinds of handler are attached to different elements.
            tbImageDataLogo.MouseEnter += tbImageDataLogo_MouseEnter;
            tbImageDataLogo.MouseLeave += tbImageDataLogo_MouseLeave;
            tbDataSenderAddress.Click += tbDataSenderAddress_Click;
            tbImageDataSenderAddress.MouseEnter += tbImageDataSenderAddress_MouseEnter;
            tbImageDataSenderAddress.MouseLeave += tbImageDataSenderAddress_MouseLeave;
            tbDataCustomer.Click += tbDataCustomer_Click;
            tbImageDataCustomer.MouseEnter += tbImageDataCustomer_MouseEnter;
            tbImageDataCustomer.MouseLeave += tbImageDataCustomer_MouseLeave;
            // The button is named tbDataNotice but its handler is tbDataReportNotice_Click,
            // matching menuDataReportNotice; search for both names when tracing it.
            tbDataNotice.Click += tbDataReportNotice_Click;
            tbImageDataNotice.MouseEnter += tbImageDataNotice_MouseEnter;
            tbImageDataNotice.MouseLeave += tbImageDataNotice_MouseLeave;
            tbDataSignature.Click += tbDataSignature_Click;
            tbImageDataSignature.MouseEnter += tbImageDataSignature_MouseEnter;
            tbImageDataSignature.MouseLeave += tbImageDataSignature_MouseLeave;
            tbGeneratePdf.Click += tbGeneratePdf_Click;

            // page preview
            imageLogoCanvasPageHidden.MouseEnter += imageLogoCanvasPageHidden_MouseEnter;
            imageLogoCanvasPageHidden.MouseLeave += imageLogoCanvasPageHidden_MouseLeave;
            // The hidden preview logo uses imageLogo_MouseLeftButtonDown for a left-button press;
            // imageLogo itself gets only MouseEnter and MouseLeave in this method.
            imageLogoCanvasPageHidden.MouseLeftButtonDown += imageLogo_MouseLeftButtonDown;

            // selectable data: logo
            gbLogo.MouseEnter += groupBox_MouseEnter;
            // All five group boxes share groupBox_MouseEnter and groupBox_MouseLeave, so those
            // handlers have to find the affected group from sender.
            gbLogo.MouseLeave += groupBox_MouseLeave;
            btnLogo.Click += btnLogo_Click;
            // The logo button and its image have their own hover handlers, whereas the other four
            // group buttons share button_ChangeText_* and image_ChangeText_*; changing the shared
            // pair leaves the logo group unchanged.
            btnLogo.MouseEnter += btnLogo_MouseEnter;
            btnLogo.MouseLeave += btnLogo_MouseLeave;
            btnImageLogo.MouseEnter += btnImageLogo_MouseEnter;
            btnImageLogo.MouseLeave += btnImageLogo_MouseLeave;
            // MouseDown fires for any mouse button, unlike the left-button-only handler on the
            // hidden preview logo.
            borderImageLogo.MouseDown += borderImageLogo_MouseDown;
            imageLogo.MouseEnter += imageLogo_MouseEnter;
            imageLogo.MouseLeave += imageLogo_MouseLeave;

            // selectable data: address of sender
            gbAddressOfSender.MouseEnter += groupBox_MouseEnter;
            gbAddressOfSender.MouseLeave += groupBox_MouseLeave;
            btnAddressOfSender.Click += btnAddressOfSender_Click;
            btnAddressOfSender.MouseEnter += button_ChangeText_MouseEnter;
            btnAddressOfSender.MouseLeave += button_ChangeText_MouseLeave;
            btnImageAddressOfSender.MouseEnter += image_ChangeText_MouseEnter;
            btnImageAddressOfSender.MouseLeave += image_ChangeText_MouseLeave;
            // The address box has its own double-click handler but shares textBox_MouseEnter and
            // textBox_MouseLeave with the customer and signature boxes.
            txtClientAddressOfSender.MouseDoubleClick += txtClientAddressOfSender_MouseDoubleClick;
            txtClientAddressOfSender.MouseEnter += textBox_MouseEnter;
            txtClientAddressOfSender.MouseLeave += textBox_MouseLeave;
            // The watermark reacts on MouseLeftButtonUp, that is on release of the left button
            // rather than on press.
            txtClientAddressOfSenderWaterMark.MouseLeftButtonUp += txtClientAddressOfSenderWaterMark_MouseLeftButtonUp;

            // selectable data: customers
            gbCustomers.MouseEnter += groupBox_MouseEnter;
            gbCustomers.MouseLeave += groupBox_MouseLeave;
            btnCustomers.Click += btnCustomers_Click;
            btnCustomers.MouseEnter += button_ChangeText_MouseEnter;
            btnCustomers.MouseLeave += button_ChangeText_MouseLeave;
            btnImageCustomers.MouseEnter += image_ChangeText_MouseEnter;
            btnImageCustomers.MouseLeave += image_ChangeText_MouseLeave;
            // The five customer boxes txtClientCustomer0 to txtClientCustomer4 share one
            // double-click handler, which must identify the row from sender; another box would
            // need three more lines like these.
            txtClientCustomer0.MouseDoubleClick += txtClientCustomer_MouseDoubleClick;
            txtClientCustomer0.MouseEnter += textBox_MouseEnter;
            txtClientCustomer0.MouseLeave += textBox_MouseLeave;
            txtClientCustomer1.MouseDoubleClick += txtClientCustomer_MouseDoubleClick;
            txtClientCustomer1.MouseEnter += textBox_MouseEnter;
            txtClientCustomer1.MouseLeave += textBox_MouseLeave;
            txtClientCustomer2.MouseDoubleClick += txtClientCustomer_MouseDoubleClick;
            txtClientCustomer2.MouseEnter += textBox_MouseEnter;
            txtClientCustomer2.MouseLeave += textBox_MouseLeave;
            txtClientCustomer3.MouseDoubleClick += txtClientCustomer_MouseDoubleClick;
            txtClientCustomer3.MouseEnter += textBox_MouseEnter;
            txtClientCustomer3.MouseLeave += textBox_MouseLeave;
            txtClientCustomer4.MouseDoubleClick += txtClientCustomer_MouseDoubleClick;
            txtClientCustomer4.MouseEnter += textBox_MouseEnter;
            txtClientCustomer4.MouseLeave += textBox_MouseLeave;

            // selectable data: notice
            gbNotice.MouseEnter += groupBox_MouseEnter;
            gbNotice.MouseLeave += groupBox_MouseLeave;
            btnReportNotice.Click += btnReportNotice_Click;
            btnReportNotice.MouseEnter += button_ChangeText_MouseEnter;
            btnReportNotice.MouseLeave += button_ChangeText_MouseLeave;
            btnImageReportNotice.MouseEnter += image_ChangeText_MouseEnter;
            btnImageReportNotice.MouseLeave += image_ChangeText_MouseLeave;
            // The notice field differs from the other fields: it takes MouseDown instead of
            // MouseDoubleClick, uses textBlock_* hover handlers instead of textBox_*, and has no
            // watermark wired here.
            txtReportNotice.MouseDown += txtReportNotice_MouseDown;
            txtReportNotice.MouseEnter += textBlock_MouseEnter;
            txtReportNotice.MouseLeave += textBlock_MouseLeave;

            // selectable data: signature, location and date
            gbSignatureLocationDate.MouseEnter += groupBox_MouseEnter;
            gbSignatureLocationDate.MouseLeave += groupBox_MouseLeave;
            // The button says Place while its group box and text box say Location; the names are
            // wired as they stand.
            btnSignaturePlaceDate.Click += btnSignaturePlaceDate_Click;
            btnSignaturePlaceDate.MouseEnter += button_ChangeText_MouseEnter;
            btnSignaturePlaceDate.MouseLeave += button_ChangeText_MouseLeave;
            btnImageSignatureLocationDate.MouseEnter += image_ChangeText_MouseEnter;
            btnImageSignatureLocationDate.MouseLeave += image_ChangeText_MouseLeave;
            txtClientSignatureLocationDate.MouseDoubleClick += txtClientSignatureLocationDate_MouseDoubleClick;
            txtClientSignatureLocationDate.MouseEnter += textBox_MouseEnter;
            txtClientSignatureLocationDate.MouseLeave += textBox_MouseLeave;
            // This watermark, like the one for the address of sender, reacts on release of the
            // left button.
            txtClientSignatureLocationDateWaterMark.MouseLeftButtonUp += txtClientSignatureLocationDateWaterMark_MouseLeftButtonUp;
        }
    }
}
