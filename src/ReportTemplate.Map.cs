/*
 * Drives the map step of the report preview: GenerateMap takes the measurement currently selected
 * in the file list, enables the toolbar to match, and either fills the page template directly or
 * opens the map viewer dialog. The dialog is seeded with a center, zoom, serial list and graphic
 * flags. On OK its location, comment, address, map image and pipe data are written back into the
 * measurement content, the database and the page canvas. On Cancel the transmitter positions and
 * the preview are restored. The handlers keep the preview and the lookup dictionaries in step
 * while the dialog is open, and SetPipeDataInPreview pushes key/value pairs into the canvas text
 * blocks. They share _Last_UC_FileWavEntry, _DictOfWavFileContent, _DictOfCanvasPageObject and
 * _DictOfSerialNrs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Tables = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using Database = Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using WavAnalyzer = Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer;
using UC = Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Localization = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization;

using WavFileContent = Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.WavFileContent;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    internal sealed partial class ReportTemplate : Window
    {
        #region Handled_Buttons

        #region GeneratePreview

        /// <summary>
        /// With NO_DIALOG the template is only refilled, from the content if the user accepted the
        /// map before or from blank values otherwise. With any other state an unaccepted
        /// measurement always ends in the map viewer dialog; an accepted one opens it only when
        /// state is SHOW_DIALOG. When nothing is selected or its file name has no entry in
        /// _DictOfWavFileContent, only the play, edit and close buttons are switched off.
        /// </summary>
        private void GenerateMap(GENERATE_MAP_STATE state)
        {
            // Start at zero and are only filled and used on the dialog path below; every other
            // path ignores them.
            decimal d_Latitude = decimal.Zero;
            decimal d_Longitude = decimal.Zero;

            if ((_Last_UC_FileWavEntry != null) &&
                (_DictOfWavFileContent != null) &&
                (_Last_UC_FileWavEntry != null) &&
                !string.IsNullOrEmpty(_Last_UC_FileWavEntry.FileOfWav_FileName) &&
                _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
            {
                // The content entry is keyed by the bare file name, not the full path, so two
                // files with the same name in different folders share one entry.
                WavFileContent wfc = _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName];

                // Structure is filled lazily; the C200 branch below reads its PCI0 chunk, so
                // analysis has to run before that read.
                if (wfc.WavAnalyzer.Structure == null)
                {
                    wfc.WavAnalyzer.Analyze(true);
                }

                // The content exists but its sound file is gone or has no path, so only a
                // type-specific page preview is built and the buttons that need the file stay off.
                if (string.IsNullOrEmpty(wfc.FileOfWav) || !File.Exists(wfc.FileOfWav))
                {
                    tbMeasurementPlayWav.IsEnabled =
                    tbMeasurementEdit.IsEnabled =
                    tbMeasurementCloseFile.IsEnabled = false;

                    GeneratePagePreview(wfc.TypeOfWav);
                }
                else
                {
                    // Reading from the device depends only on the expiry flag, not on the file;
                    // playback additionally needs a playable wav as reported by the analyzer.
                    tbMeasurementReadFromDevice.IsEnabled = !_Expired;
                    tbMeasurementPlayWav.IsEnabled = wfc.WavAnalyzer.HasPlayableWav;
                    tbMeasurementEdit.IsEnabled =
                    tbMeasurementCloseFile.IsEnabled = true;

                    // The string in the content decides what the page shows; with NO_DIALOG the
                    // dialog is never opened, whatever the acceptance state.
                    if (state == GENERATE_MAP_STATE.NO_DIALOG)
                    {
                        // [Reportpreview]
                        // State Nodialog: Wenn der Anwender (schon einmal akkzeptiert hat) wird das Template mit Inhalt gefüllt.
                        // Ansonsten wird das leere Template angezeigt.

                        if (wfc.MapViewerAcceptedByUser)
                        {
                            DisplayWavFileContent(wfc);     // Fülle Template_Page_Device
                        }
                        else
                        {
                            // _WavFileContentEmpty is a shared blank content, so unaccepted
                            // measurements never show partial data in the template.
                            DisplayWavFileContent(_WavFileContentEmpty);     // Fülle mit leeren Werten.
                        }
                    }
                    else
                    {
                        // [Reportpreview]
                        // State SHOW_DIALOG: Wenn der Anwender (schon einmal akkzeptiert hat) wird das Template mit Inhalt gefüllt.
                        // Ansonsten wird der MapViewerDlg aufgerufen.

                        if (wfc.MapViewerAcceptedByUser)
                        {
                            DisplayWavFileContent(wfc);     // Fülle Template_Page_Device
                        }
                        else
                        {
                            // The page is filled first so the preview behind the dialog already
                            // shows this measurement; forcing SHOW_DIALOG makes the block below
                            // open the dialog.
                            DisplayWavFileContent(wfc);     // Fülle Template_Page_Device
                            state = GENERATE_MAP_STATE.SHOW_DIALOG;
                        }
                    }

                    // From here on wfc.WavAnalyzer.Structure and the transmitter fields are read
                    // directly, relying on the analysis done above.
                    if (state == GENERATE_MAP_STATE.SHOW_DIALOG)
                    {
                        #region Berechnen IsPulsing, IsCheck110Hz für rechte Icon-Leiste im Graphic

                        // Both flags stay false for every type except C200; they only steer the
                        // icon bar on the right of the graphic inside the dialog.
                        bool b_IsPulsing = false;
                        bool b_IsCheck110Hz = false;

                        if (wfc.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                        {
                            // Any failure, such as a missing ini entry or a null chunk, is
                            // swallowed and leaves both flags at whatever value was reached, by
                            // default false.
                            try
                            {
                                // Pulsing?
                                b_IsPulsing = string.Compare(true.ToString(), Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GRAPHICS, "Filled", false.ToString()), true).Equals(0);

                                // Check 110 Hz?
                                if ((wfc.WavAnalyzer.Structure.WavStructure_C200_PCI0_Chunk.Properties & 1).Equals(1))       // 110 Hz enabled?
                                {
                                    // Bit 0 of the chunk's Properties decides the flag; for
                                    // example Properties 5 (binary 101) gives 5 & 1 = 1, so it is
                                    // set, while 4 gives 0.
                                    b_IsCheck110Hz = true;
                                }
                            }
                            catch { }
                        }

                        #endregion

                        #region Show Dialog

                        // String-Werte für die Ini-File
                        string s_Latitude = Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", Library.Maps.Location.LOCATION_JALNOLIN_GMBH.LatLon.LatitudeAsStringWithComma).Replace(".", ",");
                        // Dots are turned into commas so that ini values written with either
                        // separator reach ConvertToDecimal in the same comma form, which is also
                        // the form of the library's fallback location.
                        string s_Longitude = Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLongitude", Library.Maps.Location.LOCATION_JALNOLIN_GMBH.LatLon.LongitudeAsStringWithComma).Replace(".", ",");

                        // Decimal-Werte für die Ini-File
                        d_Latitude = Library.Tools.Helper.ConvertToDecimal(s_Latitude);
                        // This ini position is only the last fallback; the stored map center and
                        // the transmitter coordinates below override it.
                        d_Longitude = Library.Tools.Helper.ConvertToDecimal(s_Longitude);

                        // Default zoom when the measurement has never stored one; a stored zoom
                        // greater than zero replaces it.
                        int i_CurZoom = 12;

                        if (wfc.MapCurrentZoom > 0)
                        {
                            i_CurZoom = wfc.MapCurrentZoom;
                        }

                        // A stored center wins over the transmitters and brings its own zoom
                        // along, copied as is even when it is zero.
                        if (wfc.MapCurrentCenter != null)
                        {
                            d_Latitude = wfc.MapCurrentCenter.Latitude;
                            d_Longitude = wfc.MapCurrentCenter.Longitude;
                            i_CurZoom = wfc.MapCurrentZoom;
                        }
                        else if (wfc.WavAnalyzer != null && (wfc.WavAnalyzer.Transmitter1_Latitude != decimal.Zero && wfc.WavAnalyzer.Transmitter1_Longitude != decimal.Zero))
                        {
                            // Transmitter 1 is used only when both its latitude and longitude are
                            // non-zero; otherwise transmitter 2 is tried under the same rule.
                            d_Latitude = wfc.WavAnalyzer.Transmitter1_Latitude;
                            d_Longitude = wfc.WavAnalyzer.Transmitter1_Longitude;
                        }
                        else if (wfc.WavAnalyzer != null && (wfc.WavAnalyzer.Transmitter2_Latitude != decimal.Zero && wfc.WavAnalyzer.Transmitter2_Longitude != decimal.Zero))
                        {
                            d_Latitude = wfc.WavAnalyzer.Transmitter2_Latitude;
                            d_Longitude = wfc.WavAnalyzer.Transmitter2_Longitude;
                        }

                        #region Vorhandene SN aus Datenbank zusammentragen

                        // A real serial from the file is registered once in _DictOfSerialNrs; an
                        // empty serial or one equal to "000 00 000000" (compared
                        // case-insensitively) falls back to deriving one from the file name.
                        if (!string.IsNullOrEmpty(wfc.SerialNr) && string.Compare(wfc.SerialNr, "000 00 000000", true) != 0)
                        {
                            if (!_DictOfSerialNrs.ContainsKey(wfc.SerialNr))
                            {
                                _DictOfSerialNrs.Add(wfc.SerialNr, new Library.Helper.JalnolinBus.EA20Device(wfc.SerialNr));
                            }
                        }
                        else
                        {
                            #region Datum/Zeit

                            // The name must be longer than the bare timestamp pattern for its
                            // type, 23 characters for A200 and 18 for other types, so that a
                            // prefix exists in front of the timestamp to take the serial from.
                            if (wfc.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200 ? Path.GetFileName(wfc.FileOfWav).Length > "yyyy_MM_dd_HH_mm_ss.wav".Length : Path.GetFileName(wfc.FileOfWav).Length > "yyyyMMddHHmmss.wav".Length)
                            {
                                string s_FileOfWav = Path.GetFileName(wfc.FileOfWav);
                                // The first 11 characters are split 3/2/6 and joined with spaces;
                                // for example a name starting "ABCDEFGHIJK" yields "ABC DE
                                // FGHIJK", the same spacing as a serial read from the file.
                                s_FileOfWav = s_FileOfWav.Substring(0, "dddEEffffff".Length);
                                s_FileOfWav = string.Format("{0} {1} {2}", s_FileOfWav.Substring(0, "ddd".Length), s_FileOfWav.Substring("ddd".Length, "EE".Length), s_FileOfWav.Substring("dddEE".Length, "ffffff".Length));

                                if (!_DictOfSerialNrs.ContainsKey(s_FileOfWav))
                                {
                                    _DictOfSerialNrs.Add(s_FileOfWav, new Library.Helper.JalnolinBus.EA20Device(s_FileOfWav));
                                }
                            }

                            #endregion
                        }

                        Dictionary<string, Library.Helper.JalnolinBus.EA20Device> dictOfSerialNrs_Clone = new Dictionary<string, Library.Helper.JalnolinBus.EA20Device>();
                        foreach (string s_SiteSerialNo in _DictOfSerialNrs.Keys)
                        {
                            if (_DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("103 01"))
                            {
                                dictOfSerialNrs_Clone.Add(s_SiteSerialNo, _DictOfSerialNrs[s_SiteSerialNo]);
                            }
                            else if (_DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 01") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 02") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 03") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 04"))
                            {
                                dictOfSerialNrs_Clone.Add(s_SiteSerialNo, _DictOfSerialNrs[s_SiteSerialNo]);
                            }
                            else if (_DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 11") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 12") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 13") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 14") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 15") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 16") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 17") ||
                                     _DictOfSerialNrs[s_SiteSerialNo].SerialNr.StartsWith("104 18"))
                            {
                                dictOfSerialNrs_Clone.Add(s_SiteSerialNo, _DictOfSerialNrs[s_SiteSerialNo]);
                            }
                        }

                        #endregion
                        #region Ursprungswerte (GPS-Position vor dem Öffnen des Dialogs)

                        // Copies of both transmitter positions as they are before the dialog,
                        // because the dialog works on wfc directly and Cancel must put them back.
                        Library.Maps.Helper.LatLon l1_Ursprungswert = new Library.Maps.Helper.LatLon(wfc.WavAnalyzer.Transmitter1_Latitude, wfc.WavAnalyzer.Transmitter1_Longitude);
                        Library.Maps.Helper.LatLon l2_Ursprungswert = new Library.Maps.Helper.LatLon(wfc.WavAnalyzer.Transmitter2_Latitude, wfc.WavAnalyzer.Transmitter2_Longitude);

                        #endregion

                        // When both latitudes are positive the map centers between the two
                        // transmitters, overriding even a stored center. For example latitudes
                        // 50.0 and 52.0 give 51.0; longitudes are averaged the same way without
                        // their own check.
                        if (wfc.WavAnalyzer.Transmitter1_Latitude > decimal.Zero &&
                            wfc.WavAnalyzer.Transmitter2_Latitude > decimal.Zero)      // Liegen Koordinaten für Transmitter1 und Transmitter2 vor, dann Mitte zwischen beiden errechnen.
                        {
                            d_Latitude = Convert.ToDecimal(Convert.ToDouble(wfc.WavAnalyzer.Transmitter1_Latitude + wfc.WavAnalyzer.Transmitter2_Latitude) / 2d);
                            d_Longitude = Convert.ToDecimal(Convert.ToDouble(wfc.WavAnalyzer.Transmitter1_Longitude + wfc.WavAnalyzer.Transmitter2_Longitude) / 2d);
                        }

                        // The map provider falls back to GOOGLE when none is set in the ini;
                        // whether GPS and serial input are offered follows the "-gps" and "-sn"
                        // command-line switches.
                        using (UC.Window.MapViewerDlg dlgMapViewer = new UC.Window.MapViewerDlg(_KindOfMeasSystem, App.IniFileValues.MapProvider == null ? Library.Tools.IniFile.MAP_PROVIDER.GOOGLE : App.IniFileValues.MapProvider.Value,
                                                                        Title, App.IniFileValues.IniFile_Common, App.IniFileValues.IniFile_User,
                                                                        App.ArgsContains("-gps"), App.ArgsContains("-sn"), App.IniFileValues.SetHtmlFileToLocal.Value, d_Latitude, d_Longitude, i_CurZoom, b_IsPulsing, b_IsCheck110Hz, _DictOfSerialNrs,
                                                                        wfc))
                        {
                            // Both handlers are detached again after the dialog closes, so the
                            // dialog holds no reference to this window afterwards.
                            dlgMapViewer.ShowPreviewEvent += new UC.Window.MapViewerDlg.ShowPreviewHandler(dlgMapViewer_ShowPreviewEvent);
                            dlgMapViewer.WavFileChangedEvent += new UC.Window.MapViewerDlg.WavFileChangedHandler(dlgMapViewer_WavFileChangedEvent);
                            dlgMapViewer.Owner = this;

                            // ShowDialog returns a nullable bool; true means OK, anything else
                            // runs the Cancel branch.
                            if (dlgMapViewer.ShowDialog().Value)
                            {
                                // The wait cursor covers the database writes, file updates and
                                // online address lookup below; it is reset after the whole
                                // if/else.
                                Mouse.OverrideCursor = Cursors.Wait;

                                // The chosen view is stored on the content, so the next dialog for
                                // this measurement opens at the same center and zoom.
                                wfc.MapCurrentCenter = dlgMapViewer.MapCurrentCenter;
                                wfc.MapCurrentZoom = dlgMapViewer.MapCurrentZoom;

                                #region Update comment in DB (table pdfdatacommon)

                                // The comment is written to the pdfdatacommon row only if it
                                // changed and the measurement already has a stored report (PdfId
                                // greater than zero).
                                if (!_Last_UC_FileWavEntry.Comment.Equals(dlgMapViewer.Comment) && wfc.PdfId > 0)
                                {
                                    using (Tables.PdfDataCommon pdfDataCommon = new Tables.PdfDataCommon())
                                    {
                                        // Update returns the number of changed rows; only when at
                                        // least one row changed is the comment also written into
                                        // the sound file, the list entry, the content and the
                                        // page.
                                        if (pdfDataCommon.Update(new Dictionary<int, string>() { { (int)Tables.PdfDataCommon.COLUMNS.COMMENT, Database.Helper.GetStringValue(dlgMapViewer.Comment) } },
                                                                 new Dictionary<int, string>() { { (int)Tables.PdfDataCommon.COLUMNS.PDFID, wfc.PdfId.ToString() } }) > 0)
                                        {
                                            if (wfc.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                                            {
                                                wfc.WavAnalyzer.ChangeCommentInSnd(dlgMapViewer.Comment);
                                            }
                                            else if (wfc.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                                            {
                                                wfc.WavAnalyzer.ChangeCommentInWav(dlgMapViewer.Comment);
                                            }

                                            _Last_UC_FileWavEntry.Comment = dlgMapViewer.Comment;
                                            wfc.DictOfVariableContent["___DEVICE_COMMENT___"] = dlgMapViewer.Comment;
                                            ((TextBlock)_DictOfCanvasPageObject["___DEVICE_COMMENT___"]).Text = dlgMapViewer.Comment;
                                        }
                                    }
                                }

                                #endregion

                                // A200 keeps a single location and its comment in the Snd data;
                                // other types may move either transmitter, and a null position
                                // from the dialog leaves that transmitter untouched.
                                if (wfc.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                                {
                                    wfc.WavAnalyzer.ChangeLocation1(dlgMapViewer.LatLon_Transmitter1);
                                    // One assignment sets the page text block and the content
                                    // value together, as "latitude / longitude" in the analyzer's
                                    // string format.
                                    wfc.DictOfVariableContent["___DEVICE_COORDINATE___"] = ((TextBlock)_DictOfCanvasPageObject["___DEVICE_COORDINATE___"]).Text = string.Format("{0} / {1}", wfc.WavAnalyzer.Transmitter1_Latitude_AsString, wfc.WavAnalyzer.Transmitter1_Longitude_AsString);
                                    wfc.WavAnalyzer.ChangeCommentInSnd(dlgMapViewer.Comment);
                                }
                                else if (dlgMapViewer != null)
                                {
                                    if (dlgMapViewer.LatLon_Transmitter1 != null)
                                    {
                                        wfc.WavAnalyzer.ChangeLocation1(dlgMapViewer.LatLon_Transmitter1);
                                    }

                                    if (dlgMapViewer.LatLon_Transmitter2 != null)
                                    {
                                        wfc.WavAnalyzer.ChangeLocation2(dlgMapViewer.LatLon_Transmitter2);
                                    }

                                    wfc.WavAnalyzer.ChangeCommentInWav(dlgMapViewer.Comment);
                                }

                                #region Adresse holen und anzeigen

                                // The address lookup for transmitter 1 needs network access
                                // through the configured proxy; any failure only shows a warning
                                // and the rest of the accept path still runs.
                                try
                                {
                                    Library.Helper.Proxy proxy = Library.Helper.Proxy.Get(App.IniFileValues.IniFile_Common);

                                    string s_Adress = Library.Helper.Internet.GetAddressFromGeoCoding(App.IniFileValues.MapProvider == null ? Library.Tools.IniFile.MAP_PROVIDER.GOOGLE : App.IniFileValues.MapProvider.Value, dlgMapViewer.LatLon_Transmitter1, proxy);
                                    if (!string.IsNullOrEmpty(s_Adress))
                                    {
                                        // OpenStreetMap answers with JSON, so its "name" field is
                                        // tried first and "display_name" as a fallback; other
                                        // providers return text that is used unchanged.
                                        if (App.IniFileValues.MapProvider.Value.Equals(Library.Tools.IniFile.MAP_PROVIDER.OPENSTREETMAP))
                                        {
                                            string s_AdressJson = Library.Helper.Internet.GetValueFromJson(s_Adress, "name");

                                            if (!string.IsNullOrEmpty(s_AdressJson))
                                            {
                                                // The list entry and the page location field both
                                                // get the same address text.
                                                if (_Last_UC_FileWavEntry != null)
                                                {
                                                    _Last_UC_FileWavEntry.SetAddress(s_AdressJson);
                                                }

                                                ((TextBlock)_DictOfCanvasPageObject["___DEVICE_LOCATION___"]).Text = s_AdressJson;
                                            }
                                            else
                                            {
                                                s_AdressJson = Library.Helper.Internet.GetValueFromJson(s_Adress, "display_name");
                                                if (!string.IsNullOrEmpty(s_AdressJson))
                                                {
                                                    if (_Last_UC_FileWavEntry != null)
                                                    {
                                                        _Last_UC_FileWavEntry.SetAddress(s_AdressJson);
                                                    }

                                                    ((TextBlock)_DictOfCanvasPageObject["___DEVICE_LOCATION___"]).Text = s_AdressJson;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (_Last_UC_FileWavEntry != null)
                                            {
                                                _Last_UC_FileWavEntry.SetAddress(s_Adress);
                                            }

                                            ((TextBlock)_DictOfCanvasPageObject["___DEVICE_LOCATION___"]).Text = s_Adress;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The location text block keeps its previous text in this
                                    // case, and that text is what gets stored as the location
                                    // next.
                                    MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }

                                #endregion

                                // The accepted address is the measurement's own: the page, the PDF and the stored report take it from here.
                                wfc.DictOfVariableContent["___DEVICE_LOCATION___"] = wfc.WavAnalyzer.Location[0] = ((TextBlock)_DictOfCanvasPageObject["___DEVICE_LOCATION___"]).Text.Trim();
                                // The map bitmap path chosen in the dialog becomes the page's map
                                // image.
                                wfc.DictOfVariableContent["___DEVICE_RECT_MAP___"] = dlgMapViewer.FileBmp;
                                // The measurement counts as accepted only when the dialog confirms
                                // the serial and transmitter 1, and for C200 also transmitter 2;
                                // otherwise the values above are kept but nothing is marked ready
                                // or saved.
                                if (dlgMapViewer.IsOk_SerialNo && dlgMapViewer.IsOk_GpsTransmitter1 &&
                                   (wfc.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200 ? dlgMapViewer.IsOk_GpsTransmitter2 : true))
                                {
                                    #region Alles OK

                                    // Once set, later NO_DIALOG calls show this content instead of
                                    // the empty template.
                                    wfc.MapViewerAcceptedByUser = true;
                                    _Last_UC_FileWavEntry.IsReadyByUser = true;

                                    #region Pipedata

                                    Dictionary<string, string> dictOfPipedataInPreview = new Dictionary<string, string>();
                                    // The dialog's list view carries its rows in Tag as an object
                                    // array whose element 0 is the List of PipeData.
                                    if (dlgMapViewer.lvData.Tag != null)
                                    {
                                        List<WavFileContent.PipeData> pipeDataList = (List<WavFileContent.PipeData>)((object[])dlgMapViewer.lvData.Tag)[0];

                                        dictOfPipedataInPreview = new Dictionary<string, string>();
                                        // Table rows start at R2 and count up; C1 shows the
                                        // zero-based Section plus one, so sections 0 and 1 become
                                        // keys R2C1 = "1" and R3C1 = "2".
                                        int i_PipeRow = 2;
                                        foreach (WavFileContent.PipeData pipeDataTemp in pipeDataList)
                                        {
                                            dictOfPipedataInPreview.Add(string.Format("___DEVICE_PIPEDATA_R{0}C1___", i_PipeRow), (Convert.ToInt32(pipeDataTemp.Section) + 1).ToString());
                                            dictOfPipedataInPreview.Add(string.Format("___DEVICE_PIPEDATA_R{0}C2___", i_PipeRow), pipeDataTemp.Length);
                                            dictOfPipedataInPreview.Add(string.Format("___DEVICE_PIPEDATA_R{0}C3___", i_PipeRow), pipeDataTemp.Material);
                                            dictOfPipedataInPreview.Add(string.Format("___DEVICE_PIPEDATA_R{0}C4___", i_PipeRow), pipeDataTemp.Diameter);
                                            dictOfPipedataInPreview.Add(string.Format("___DEVICE_PIPEDATA_R{0}C5___", i_PipeRow), pipeDataTemp.VeloSpeed);

                                            ++i_PipeRow;
                                        }
                                    }

                                    // The new pipe data reaches the canvas and the content before
                                    // it becomes wfc.DataPdf below.
                                    SetPipeDataInPreview(wfc, dictOfPipedataInPreview);

                                    _Last_UC_FileWavEntry.SetStatusOk();

                                    #region Ersetzen "___DEVICE_RECT_MAP___" falls aus DB vorhanden ist, ansonsten Map aus Dlg genommen (s. Letztes mal)

                                    // A map image already stored with the report is carried over,
                                    // so the saved report keeps the image from the database rather
                                    // than the one from the dialog.
                                    if (wfc.DataPdf != null)
                                    {
                                        if (dictOfPipedataInPreview != null)
                                        {
                                            if (wfc.DataPdf.ContainsKey("___DEVICE_RECT_MAP___"))     // Image aus DB holen
                                            {
                                                if (dictOfPipedataInPreview.ContainsKey("___DEVICE_RECT_MAP___"))
                                                {
                                                    dictOfPipedataInPreview["___DEVICE_RECT_MAP___"] = wfc.DataPdf["___DEVICE_RECT_MAP___"];
                                                }
                                                else
                                                {
                                                    dictOfPipedataInPreview.Add("___DEVICE_RECT_MAP___", wfc.DataPdf["___DEVICE_RECT_MAP___"]);
                                                }
                                            }
                                        }
                                    }

                                    #endregion

                                    // DataPdf is replaced as a whole, so keys held only in the old
                                    // dictionary, apart from the map image, are dropped.
                                    wfc.DataPdf = dictOfPipedataInPreview;

                                    // Persists the content, now including DataPdf, as the device
                                    // data for this report.
                                    SavePdfDataDevice(wfc);

                                    tbGeneratePdf.IsEnabled = true;

                                    // The hint appears once per user: the ini flag is set to false
                                    // before the dialog opens, so it does not show again even if
                                    // this dialog is closed in an unusual way.
                                    if (Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ShowHints401", true.ToString()).Equals(true.ToString()))
                                    {
                                        Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ShowHints401", false.ToString());

                                        using (UC.Window.HintDialogs.HintDlg401 dlgHint = new UC.Window.HintDialogs.HintDlg401())
                                        {
                                            dlgHint.Owner = this;

                                            // Places the hint near the PDF button: window left
                                            // plus both left grid columns, the splitter, and eight
                                            // button widths; the top offset is 60, or 70 for the
                                            // large toolbar.
                                            dlgHint.Left = this.Left + colDefGridMainTopLeft1.Width.Value + colDefGridMainTopLeft2.Width.Value + gridSplitterMainTopLeft.Width + (4 * 2 * tbGeneratePdf.Width);
                                            dlgHint.Top = this.Top + 60D;
                                            if (Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.LARGE.ToString()).Equals(TOOLBAR_SIZE.LARGE.ToString()))
                                            {
                                                dlgHint.Top = this.Top + 70D;
                                            }

                                            dlgHint.ShowDialog();
                                        }
                                    }

                                    #endregion
                                }

                                #endregion
                            }
                            else
                            {
                                #region Cancel

                                #region Transmitter-Position auf Originalwert (BEVOR der Dialog geöffnet wurde) versetzen

                                // Location 1 is restored for every type, location 2 only for C200,
                                // matching the positions the dialog can change.
                                wfc.WavAnalyzer.ChangeLocation1(l1_Ursprungswert);

                                if (wfc.TypeOfWav == WavAnalyzer.WavStructure.TYPE_OF_WAV.C200)
                                {
                                    wfc.WavAnalyzer.ChangeLocation2(l2_Ursprungswert);
                                }

                                #endregion

                                #region Set Label "Preview-Map" wieder auf "Preview-Map" zurück, falls durch eine Operation der Pfad hinten angehangen worden ist.

                                // The label's Tag holds the plain caption; WavFileChangedEvent may
                                // have appended a file name to it.
                                labelPreviewMaps.Content = labelPreviewMaps.Tag.ToString();

                                #endregion

                                // An accepted measurement falls back to its earlier content; an
                                // unaccepted one goes back to the empty template.
                                if (wfc.MapViewerAcceptedByUser)
                                {
                                    string s_Map = wfc.DictOfVariableContent["___DEVICE_RECT_MAP___"].ToString();
                                    // A map in the temp folder that matches the hidden page image
                                    // is swapped for the path stored in pdfdatadevice, if that
                                    // file still exists; any other map path is left as it is.
                                    if (s_Map.StartsWith(Path.GetTempPath()))       // Image aus DB holen, ansonsten ist eine Map ausgewählt worden, die zwar grau dargestellt worden ist, aber abgebrochen wurde
                                    {
                                        if (s_Map.Equals(imageMapCanvasPageHidden.Tag))
                                        {
                                            using (Tables.PdfDataDevice pdd = new Tables.PdfDataDevice())
                                            {
                                                // Reads fieldvalue for this PdfId and the map field
                                                // name; a missing row gives null and leaves the map
                                                // path unchanged.
                                                object o_FileBmp = pdd.ExecuteScalar(string.Format("select fieldvalue from {0} where pdfid = {1} and fieldname = {2}", Tables.PdfDataDevice.TABLE_NAME, wfc.PdfId, Database.Helper.GetStringValue("___DEVICE_RECT_MAP___")));
                                                if (o_FileBmp != null)
                                                {
                                                    if (File.Exists(o_FileBmp.ToString()))
                                                    {
                                                        wfc.DictOfVariableContent["___DEVICE_RECT_MAP___"] = o_FileBmp.ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    DisplayWavFileContent(wfc);
                                }
                                else
                                {
                                    // The report notice the user typed is copied into the blank
                                    // content so it survives redrawing the empty template.
                                    _WavFileContentEmpty.DictOfVariableContent["___REPORT_NOTICE___"] = txtReportNotice.Text;
                                    DisplayWavFileContent(_WavFileContentEmpty);
                                }

                                #endregion
                            }

                            // Runs after both OK and Cancel, so the wait cursor set on OK is
                            // always cleared here.
                            Mouse.OverrideCursor = Cursors.Arrow;
                            dlgMapViewer.ShowPreviewEvent -= new UC.Window.MapViewerDlg.ShowPreviewHandler(dlgMapViewer_ShowPreviewEvent);
                            dlgMapViewer.WavFileChangedEvent -= new UC.Window.MapViewerDlg.WavFileChangedHandler(dlgMapViewer_WavFileChangedEvent);
                        }

                        #endregion
                    }
                }
            }
            else
            {
                // No selection, or a selection without loaded content, leaves only these three
                // buttons disabled; read-from-device and PDF generation are not touched.
                tbMeasurementPlayWav.IsEnabled =
                tbMeasurementEdit.IsEnabled =
                tbMeasurementCloseFile.IsEnabled = false;
            }                    
        }

        /// <summary>
        /// Shorthand that refreshes the table from the data already stored with the report.
        /// </summary>
        private void SetPipeDataInPreview(WavFileContent wfc)
        {
            SetPipeDataInPreview(wfc, wfc.DataPdf);
        }
        /// <summary>
        /// Copies each value in data into the canvas text block whose key matches
        /// case-insensitively, then into wfc's DictOfVariableContent if that key exists there.
        /// Image fields are skipped on the canvas but still reach the content. Whenever a row's C3
        /// key is present, data must also hold C2, C4 and C5 for that row.
        /// </summary>
        private void SetPipeDataInPreview(WavFileContent wfc, Dictionary<string, string> data)
        {
            // Templates without the pipe table have no R1C1 cell; then neither the canvas nor the
            // content is changed.
            if (!_DictOfCanvasPageObject.ContainsKey("___DEVICE_PIPEDATA_R1C1___"))
            {
                return;
            }

            // With no data, five blank rows R2 to R6 are made, numbered 1 to 5 in column C1, so
            // the table shows empty sections instead of old values.
            if (data == null)
            {
                data = new Dictionary<string, string>();
                data.Add("___DEVICE_PIPEDATA_R2C1___", "1"); data.Add("___DEVICE_PIPEDATA_R2C2___", string.Empty); data.Add("___DEVICE_PIPEDATA_R2C3___", string.Empty); data.Add("___DEVICE_PIPEDATA_R2C4___", string.Empty); data.Add("___DEVICE_PIPEDATA_R2C5___", string.Empty);
                data.Add("___DEVICE_PIPEDATA_R3C1___", "2"); data.Add("___DEVICE_PIPEDATA_R3C2___", string.Empty); data.Add("___DEVICE_PIPEDATA_R3C3___", string.Empty); data.Add("___DEVICE_PIPEDATA_R3C4___", string.Empty); data.Add("___DEVICE_PIPEDATA_R3C5___", string.Empty);
                data.Add("___DEVICE_PIPEDATA_R4C1___", "3"); data.Add("___DEVICE_PIPEDATA_R4C2___", string.Empty); data.Add("___DEVICE_PIPEDATA_R4C3___", string.Empty); data.Add("___DEVICE_PIPEDATA_R4C4___", string.Empty); data.Add("___DEVICE_PIPEDATA_R4C5___", string.Empty);
                data.Add("___DEVICE_PIPEDATA_R5C1___", "4"); data.Add("___DEVICE_PIPEDATA_R5C2___", string.Empty); data.Add("___DEVICE_PIPEDATA_R5C3___", string.Empty); data.Add("___DEVICE_PIPEDATA_R5C4___", string.Empty); data.Add("___DEVICE_PIPEDATA_R5C5___", string.Empty);
                data.Add("___DEVICE_PIPEDATA_R6C1___", "5"); data.Add("___DEVICE_PIPEDATA_R6C2___", string.Empty); data.Add("___DEVICE_PIPEDATA_R6C3___", string.Empty); data.Add("___DEVICE_PIPEDATA_R6C4___", string.Empty); data.Add("___DEVICE_PIPEDATA_R6C5___", string.Empty);
            }

            // Outer loop over the data, inner loop over the canvas objects; each break ends the
            // inner search after the first match, so a key fills at most one text block.
            foreach (string s_Key in data.Keys)
            {
                foreach (string s_Field in _DictOfCanvasPageObject.Keys)
                {
                    if (string.Compare(s_Key, s_Field, true) == 0)
                    {
                        // The graphic, quality, map and logo fields hold images, not text blocks,
                        // so they are left for the image display code.
                        if (s_Field.Equals("___DEVICE_RECT_GRAPHIC___"))
                        {
                            break;
                        }

                        // Images
                        if (s_Field.Equals("___DEVICE_RECT_QUALITY___"))
                        {
                            break;
                        }

                        if (s_Field.Equals("___DEVICE_RECT_MAP___"))
                        {
                            break;
                        }

                        if (s_Field.Equals("___REPORT_RECT_LOGO___"))
                        {
                            break;
                        }

                        // The material column is translated: GetPipeMaterial gets 0 when length,
                        // diameter and velocity of the same row are all "0" text, otherwise 1,
                        // together with the stored material value.
                        if (s_Field.Equals("___DEVICE_PIPEDATA_R2C3___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject[s_Field]).Text = Localization.Helper.C200.GetPipeMaterial(data["___DEVICE_PIPEDATA_R2C2___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R2C4___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R2C5___"].Equals("0") ? 0 : 1, data[s_Key]);
                            break;
                        }
                        else if (s_Field.Equals("___DEVICE_PIPEDATA_R3C3___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject[s_Field]).Text = Localization.Helper.C200.GetPipeMaterial(data["___DEVICE_PIPEDATA_R3C2___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R3C4___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R3C5___"].Equals("0") ? 0 : 1, data[s_Key]);
                            break;
                        }
                        else if (s_Field.Equals("___DEVICE_PIPEDATA_R4C3___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject[s_Field]).Text = Localization.Helper.C200.GetPipeMaterial(data["___DEVICE_PIPEDATA_R4C2___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R4C4___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R4C5___"].Equals("0") ? 0 : 1, data[s_Key]);
                            break;
                        }
                        else if (s_Field.Equals("___DEVICE_PIPEDATA_R5C3___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject[s_Field]).Text = Localization.Helper.C200.GetPipeMaterial(data["___DEVICE_PIPEDATA_R5C2___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R5C4___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R5C5___"].Equals("0") ? 0 : 1, data[s_Key]);
                            break;
                        }
                        else if (s_Field.Equals("___DEVICE_PIPEDATA_R6C3___"))
                        {
                            ((TextBlock)_DictOfCanvasPageObject[s_Field]).Text = Localization.Helper.C200.GetPipeMaterial(data["___DEVICE_PIPEDATA_R6C2___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R6C4___"].Equals("0") &&
                                                                                                                data["___DEVICE_PIPEDATA_R6C5___"].Equals("0") ? 0 : 1, data[s_Key]);
                            break;
                        }
                        else
                        {
                            ((TextBlock)_DictOfCanvasPageObject[s_Field]).Text = data[s_Key];
                            // Plain text columns are shown exactly as stored, with no formatting.
                            break;
                        }
                    }
                }

                // The content is updated only for keys it already contains, so unknown keys change
                // the canvas but never add entries to DictOfVariableContent.
                if (wfc != null)
                {
                    if (wfc.DictOfVariableContent.ContainsKey(s_Key))
                    {
                        wfc.DictOfVariableContent[s_Key] = data[s_Key];
                    }
                }
            }
        }

        #endregion

        // [Reportpreview]
        // Datengrundlage in dlgMapViewer immer, sobald der Anwender eine aussagekräftige Änderung durchgeführt hat.
        private void dlgMapViewer_ShowPreviewEvent(WavFileContent wfc)
        {
            // Redraws the page from the content the dialog is editing, so the preview follows the
            // dialog's changes while it stays open.
            DisplayWavFileContent(wfc);
        }

        /// <summary>
        /// Called when the dialog switches to another sound file: the content dictionary, the list
        /// entry and its lookup key are moved from the old file to the new one.
        /// </summary>
        private void dlgMapViewer_WavFileChangedEvent(WavFileContent wfc, string serialNr)
        {
            // Full paths are compared; reselecting the same file changes nothing.
            if (_Last_UC_FileWavEntry != null && !_Last_UC_FileWavEntry.FileOfWav.Equals(wfc.FileOfWav))
            {
                if (_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
                {
                    // The old content is dropped and a fresh one is built and analyzed for the new
                    // file, so nothing edited on the old entry carries over.
                    _DictOfWavFileContent.Remove(_Last_UC_FileWavEntry.FileOfWav_FileName);
                }
                _DictOfWavFileContent.Add(Path.GetFileName(wfc.FileOfWav), new WavFileContent(_KindOfMeasSystem, App.IniFileValues.MapProvider.Value, wfc.FileOfWav));
                _DictOfWavFileContent[Path.GetFileName(wfc.FileOfWav)].WavAnalyzer.Analyze();

                string s_OldFileOfWav = _Last_UC_FileWavEntry.FileOfWav;
                // The list entry now points to the new file, so FileOfWav_FileName below returns
                // the new name; the old name is kept to re-key the entry lookup.
                _Last_UC_FileWavEntry.SetFile(wfc.FileOfWav);

                // The entry is registered under the new name before the old key is removed, so the
                // same control object is reachable under the new key only.
                _DictOfUcFileWavEntry.Add(_Last_UC_FileWavEntry.FileOfWav_FileName, _DictOfUcFileWavEntry[Path.GetFileName(s_OldFileOfWav)]);
                if (_DictOfUcFileWavEntry.ContainsKey(Path.GetFileName(s_OldFileOfWav)))
                {
                    _DictOfUcFileWavEntry.Remove(Path.GetFileName(s_OldFileOfWav));
                }

                // Underscores are doubled because a WPF Label treats a single underscore as an
                // access-key marker; "a_b.wav" therefore shows as "a_b.wav".
                labelPreviewMaps.Content = string.Format("{0}{1}", labelPreviewMaps.Tag.ToString(), string.Format(": {0}", _Last_UC_FileWavEntry.FileOfWav_FileName.Replace("_", "__")));                        // Pfad für Datei in Label anhängen: z. B. MapPreview: Filename.csv

                // The entry turns to OK only when the new file already carries a serial and its
                // GPS position is set; otherwise its status stays as it was.
                if (!string.IsNullOrEmpty(_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.SerialNr) && !_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.IsGpsNotSet)
                {
                    _DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].SetStatusOk();
                }
            }
        }
        #endregion
   }
}
