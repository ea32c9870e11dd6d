/*
 * Creates and updates the stored report data for one recording in three steps that share the
 * window's client, customer and file-entry dictionaries and the single connection
 * `BaseTable.DbConnection`. `CreatePdf` looks up the record by serial number and wav file name. If
 * none exists, it inserts a `Pdf` row and a `PdfDataCommon` row in one transaction and copies the
 * recording into the data folder. It then stores the id on the list item and on `wfc` and reloads
 * the report data. `SavePdfDataCommon` and `SavePdfDataDevice` both do nothing and return false
 * while `wfc.PdfId` is negative, so they depend on `CreatePdf` having set that id first.
 * `SavePdfDataCommon` rewrites the common row from the template values. `SavePdfDataDevice`
 * updates map and transmitter columns, then either updates existing per-field `PdfDataDevice` rows
 * or inserts them, storing each graphic point as its own `PdfDataDeviceValues` row.
 */
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Customers;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    using Helper = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper;
    /// <summary>
    /// Interaktionslogik für ReportTemplate.xaml
    /// </summary>
    internal sealed partial class ReportTemplate : Window
    {
        #region pdf
        #region create pdf
        /// <summary>
        /// Returns true once the record for this recording exists, whether found or newly created,
        /// and its data has been loaded back into `wfc`. Returns false on null input or on any
        /// exception, which is shown to the user in a message box. `serialNr` may be replaced by
        /// the serial number read from the recording.
        /// </summary>
        internal bool CreatePdf(UC.Window.ReportTemplate.WavFileContent wfc, UC.Window.ConnectedDevicesDlg.LvFileItem lvFileItem, string serialNr)
        {
            // These early returns happen before the try block, so the finally block does not run
            // and the connection is not closed on these paths.
            if (lvFileItem == null)
            {
                return false;
            }

            if (wfc == null)
            {
                return false;
            }

            // PdfId present?
            DbTransaction trans = null;
            // Any exception inside, including a rethrown copy failure, reaches the catch below.
            // The finally block then rolls back a transaction that is still open.
            try
            {
                #region verify values - sub

                // A positive serial number read from the recording takes precedence over the
                // caller's value. The check uses `SerialNo` and the assigned value is `SerialNr`,
                // exactly as named on `WavAnalyzer`.
                if (lvFileItem.WavAnalyzer != null && lvFileItem.WavAnalyzer.SerialNo > 0)
                {
                    serialNr = lvFileItem.WavAnalyzer.SerialNr;
                }

                // The list item keeps the serial number that is used for the lookup and the insert
                // below.
                lvFileItem.SerialNr = serialNr;
                #endregion

                #region get base values
                string fname = lvFileItem.File;
                string sSender = string.Empty;
                // `ToString` on a null template value throws, so a missing sender address, place
                // or date ends in the warning message box and false.
                string sSenderAddress = wfc.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"].ToString();
                string sIssuePlace = wfc.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"].ToString();
                string sIssueDate = wfc.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"].ToString();

                // Only the first entry the enumeration yields is used as the sender. With no
                // clients the sender stays empty.
                foreach (KeyValuePair<long, Client> t in _DictOfClients)
                {
                    sSender = t.Value.Name;
                    break;
                }

                /*
				 * -2- customer
				 */
                string sCustomer_1 = wfc.DictOfVariableContent["___CLIENT_CUSTOMER_1___"].ToString();
                // The five customer lines come from the template. They are matched against stored
                // customers below and also saved verbatim.
                string sCustomer_2 = wfc.DictOfVariableContent["___CLIENT_CUSTOMER_2___"].ToString();
                string sCustomer_3 = wfc.DictOfVariableContent["___CLIENT_CUSTOMER_3___"].ToString();
                string sCustomer_4 = wfc.DictOfVariableContent["___CLIENT_CUSTOMER_4___"].ToString();
                string sCustomer_5 = wfc.DictOfVariableContent["___CLIENT_CUSTOMER_5___"].ToString();
                string sComment    = wfc.DictOfVariableContent["___REPORT_NOTICE___"].ToString();
                string sCusto      = string.Empty;

                // A customer matches only when all five of its values equal the five template
                // lines in order. The first match supplies the name, and with no match the name
                // stays empty.
                foreach (KeyValuePair<long, Customer> t in _DictOfCustomers)
                {
                    if (t.Value.Value0.Equals(sCustomer_1) && t.Value.Value1.Equals(sCustomer_2) && t.Value.Value2.Equals(sCustomer_3) && t.Value.Value3.Equals(sCustomer_4) && t.Value.Value4.Equals(sCustomer_5))
                    {
                        sCusto = t.Value.Name;
                        break;
                    }
                }
                #endregion

                // One `PdfDataCommon` instance serves both the lookup and the insert, and it is
                // disposed when the block ends.
                using (PdfDataCommon t = new PdfDataCommon())
                {
                    long pdfId = -1;

                    // The lookup key is the pair of serial number and wav file name, so the same
                    // file name under another serial number gets a separate record. Both values
                    // pass through `Helper.GetStringValue` before being placed in the SQL text.
                    object o = t.ExecuteScalar(string.Format("select {0} from {1} where {2} = {3} and {4} = {5}",
                                                                PdfDataCommon.Columns[PdfDataCommon.COLUMNS.PDFID],
                                                                PdfDataCommon.TABLE_NAME,
                                                                PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SERIALNO],
                                                                Helper.GetStringValue(serialNr),
                                                                PdfDataCommon.Columns[PdfDataCommon.COLUMNS.WAVFILE],
                                                                Helper.GetStringValue(fname)));
                    // A null scalar means no row was found, so `pdfId` stays -1 and the record is
                    // created below.
                    if (o != null)
                    {
                        pdfId = Convert.ToInt64(o);
                    }

                    // The target path is built before the branch because the existing-record path
                    // also uses it to fill `DataPath` and `DataFile`.
                    string toFile = System.IO.Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, fname);
                    // The transaction is opened only when a new record must be created. An
                    // existing record is reused without any write.
                    if (pdfId < 0)
                    {
                        // This transaction is assigned to `trans`. It stays open until it is
                        // committed below or rolled back in the finally block.
                        trans = BaseTable.DbConnection.BeginTransaction();
                        using (Pdf pdfTbl = new Pdf())
                        {
                            // The `Pdf` row holds only its creation time. Its generated id becomes
                            // the key that links the `PdfDataCommon` row and the device rows.
                            pdfId = pdfTbl.Insert(trans, new Dictionary<int, object> 
                            { 
                                { (int)Pdf.COLUMNS.CREATED, DateTime.Now }
                            });
                        }

                        // If the insert yields no positive id, nothing more is written. `trans`
                        // stays set, so the finally block rolls the transaction back and the
                        // method still returns true.
                        if (pdfId > 0)
                        {
                            // The current time is the fallback whenever the file name does not
                            // carry a timestamp in the expected layout.
                            DateTime recordedOn = DateTime.Now;
                            // The template string is only a length ruler: 12 prefix characters,
                            // then yyyyMMddHHmmss, then ".wav", 30 characters in all. Year, month,
                            // day, hour and minute are read from offsets 12, 16, 18, 20 and 22.
                            // Seconds are not read, and the `EndsWith` check is case-sensitive, so
                            // ".WAV" keeps the current time.
                            if (!string.IsNullOrEmpty(fname)
                                && fname.EndsWith(".wav")
                                && fname.Length >= "aaabbcccccc?yyyyMMddHHmmss.wav".Length)
                            {
                                // Non-digit characters at these offsets, or an impossible date,
                                // throw here. The exception rolls back the new `Pdf` row and is
                                // shown in the message box.
                                recordedOn = new DateTime(Convert.ToInt32(fname.Substring("aaabbcccccc?".Length, 4)),
                                                          Convert.ToInt32(fname.Substring("aaabbcccccc?yyyy".Length, 2)),
                                                          Convert.ToInt32(fname.Substring("aaabbcccccc?yyyyMM".Length, 2)),
                                                          Convert.ToInt32(fname.Substring("aaabbcccccc?yyyyMMdd".Length, 2)),
                                                          Convert.ToInt32(fname.Substring("aaabbcccccc?yyyyMMddHH".Length, 2)),
                                                          Convert.ToInt32(fname.Substring("aaabbcccccc?yyyyMMddHHmm".Length, 2)));
                            }

                            // The common row is a snapshot of the sender, customer, signature and
                            // notice values as they are at creation time. `SavePdfDataCommon`
                            // later overwrites the editable columns.
                            t.Insert(trans, new Dictionary<int, object> 
                            { 
                                { (int)PdfDataCommon.COLUMNS.PDFID, pdfId },
                                { (int)PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_PLACE, sIssuePlace },
                                { (int)PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_DATE, sIssueDate },
                                { (int)PdfDataCommon.COLUMNS.CLIENT_SENDER, sSender },
                                { (int)PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS, sSenderAddress },
                                { (int)PdfDataCommon.COLUMNS.NOTICE, sComment },
                                { (int)PdfDataCommon.COLUMNS.CLIENTNAME, sCusto },
                                { (int)PdfDataCommon.COLUMNS.CUSTOMER_VALUE1, sCustomer_1 },
                                { (int)PdfDataCommon.COLUMNS.CUSTOMER_VALUE2, sCustomer_2 },
                                { (int)PdfDataCommon.COLUMNS.CUSTOMER_VALUE3, sCustomer_3 },
                                { (int)PdfDataCommon.COLUMNS.CUSTOMER_VALUE4, sCustomer_4 },
                                { (int)PdfDataCommon.COLUMNS.CUSTOMER_VALUE5, sCustomer_5 },
                                { (int)PdfDataCommon.COLUMNS.SERIALNO, serialNr },
                                { (int)PdfDataCommon.COLUMNS.RECORDED_ON, recordedOn },
                                { (int)PdfDataCommon.COLUMNS.WAVFILE, fname }
                            });

                            // The recording is copied only if it is not already in the data
                            // folder, so an existing copy is never overwritten. A failed copy
                            // rolls the new records back and is shown like any other error.
                            if (File.Exists(toFile) == false)
                            {
                                // The catch only reads the message and rethrows with `throw;`, so
                                // the original exception and its stack trace reach the outer catch
                                // unchanged.
                                try
                                {
                                    // The source is the list item's folder combined with its file
                                    // name. The target keeps the same file name inside the
                                    // configured data folder.
                                    File.Copy(System.IO.Path.Combine(lvFileItem.Path, lvFileItem.File), toFile);
                                }
                                catch (Exception ex)
                                {
                                    string tmp = ex.Message;
                                    throw;
                                }
                            }

                            // Commits both inserts, then clears `trans` so the finally block does
                            // not roll back a committed transaction.
                            BaseTable.DbConnection.EndTransaction(trans, true);
                            trans = null;
                        }
                    }

                    // This block runs for found and newly created records alike, and skipped only
                    // when no id could be obtained.
                    if (pdfId > 0)
                    {
                        // The list item is pointed at the copy in the data folder rather than at
                        // the original location on the device.
                        lvFileItem.DataPath = Path.GetDirectoryName(toFile);
                        lvFileItem.DataFile = Path.GetFileName(toFile);
                        // `wfc.PdfId` set here is what unlocks both save methods below, which
                        // refuse any negative id.
                        lvFileItem.PdfId    = pdfId;
                        wfc.PdfId           = pdfId;

                        // Reloads the stored common data and device data into `wfc`. The boolean
                        // returned by the device read becomes the map-accepted flag.
                        ReadPdfDataCommon(wfc, fname);
                        wfc.MapViewerAcceptedByUser = ReadPdfDataDevice(wfc);
                        // The matching on-screen entry, looked up by the wav file name, receives
                        // the accepted flag only when GPS is set for the recording. Otherwise the
                        // entry's `IsReadyByUser` is left untouched.
                        if (_DictOfUcFileWavEntry.ContainsKey(Path.GetFileName(wfc.FileOfWav)) && wfc.WavAnalyzer.IsGpsNotSet == false)
                        {
                            _DictOfUcFileWavEntry[Path.GetFileName(wfc.FileOfWav)].IsReadyByUser = wfc.MapViewerAcceptedByUser;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Every failure inside the try block ends here as a warning box owned by this
                // window, and the method returns false.
                _ = MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            finally
            {
                // A transaction that is still open at this point was neither committed nor
                // cleared, so it is rolled back.
                if (trans != null)
                {
                    BaseTable.DbConnection.EndTransaction(trans, false);
                }
                // The shared connection is closed on every path that entered the try block, both
                // success and failure.
                BaseTable.DbConnection.Close();
            }
        }
        #endregion

        #region save pdf-data-common
        /// <summary>
        /// Overwrites the editable columns of the common row for `wfc.PdfId` without a transaction.
        /// Returns true only when at least one row was updated, and false on a negative id or any
        /// exception, which is swallowed.
        /// </summary>
        internal bool SavePdfDataCommon(UC.Window.ReportTemplate.WavFileContent wfc)
        {
            bool ok = false;
            // A negative id means `CreatePdf` has not yet linked this content to a record, so
            // nothing is written.
            if (wfc == null || wfc.PdfId < 0)
            {
                return ok;
            }

            try
            {
                #region verify values - sub
                string sSender = string.Empty;

                // Chooses the sender the same way `CreatePdf` does: the first client the
                // enumeration yields, or empty when there are no clients.
                foreach (KeyValuePair<long, Client> t in _DictOfClients)
                {
                    sSender = t.Value.Name;
                    break;
                }


                // The customer name is found again so that a change to the customer lines in the
                // template updates the stored name. If no customer matches, the name stays empty.
                string sCusto = string.Empty;
                foreach (KeyValuePair<long, Customer> t in _DictOfCustomers)
                {
                    // Unlike `CreatePdf`, the raw template objects are compared here without
                    // converting them to strings first.
                    if (t.Value.Value0.Equals(wfc.DictOfVariableContent["___CLIENT_CUSTOMER_1___"]) &&
                        t.Value.Value1.Equals(wfc.DictOfVariableContent["___CLIENT_CUSTOMER_2___"]) &&
                        t.Value.Value2.Equals(wfc.DictOfVariableContent["___CLIENT_CUSTOMER_3___"]) &&
                        t.Value.Value3.Equals(wfc.DictOfVariableContent["___CLIENT_CUSTOMER_4___"]) &&
                        t.Value.Value4.Equals(wfc.DictOfVariableContent["___CLIENT_CUSTOMER_5___"]))
                    {
                        sCusto = t.Value.Name;
                        break;
                    }
                }
                #endregion

                using (PdfDataCommon t = new PdfDataCommon())
                {
                    // Sender and zoom are always written. Each template value below is added only
                    // when it is not null, so a null value leaves the stored column unchanged
                    // instead of clearing it.
                    Dictionary<int, object> values = new Dictionary<int, object>
                    {
                        { (int)PdfDataCommon.COLUMNS.CLIENT_SENDER, sSender },
                        { (int)PdfDataCommon.COLUMNS.MAP_ZOOM, wfc.MapCurrentZoom }
                    };
                    if (wfc.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] != null)
                    {
                        values.Add((int)PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS, wfc.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"]);
                    }
                    if (wfc.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"] != null)
                    {
                        values.Add((int)PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_DATE, wfc.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"]);
                    }
                    if (wfc.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] != null)
                    {
                        values.Add((int)PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_PLACE, wfc.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"]);
                    }
                    if (wfc.DictOfVariableContent["___REPORT_NOTICE___"] != null)
                    {
                        values.Add((int)PdfDataCommon.COLUMNS.NOTICE, wfc.DictOfVariableContent["___REPORT_NOTICE___"]);
                    }
                    if (wfc.DictOfVariableContent["___DEVICE_COMMENT___"] != null)
                    {
                        values.Add((int)PdfDataCommon.COLUMNS.COMMENT, wfc.DictOfVariableContent["___DEVICE_COMMENT___"]);
                    }
                    // Map center coordinates are stored as the comma-formatted strings from
                    // `LatLon`.
                    if (wfc.MapCurrentCenter != null)
                    {
                        values.Add((int)PdfDataCommon.COLUMNS.MAP_CENTER_LAT, wfc.MapCurrentCenter.LatitudeAsStringWithComma);
                        values.Add((int)PdfDataCommon.COLUMNS.MAP_CENTER_LON, wfc.MapCurrentCenter.LongitudeAsStringWithComma);
                    }
                    // A coordinate of exactly 0 on either axis counts as not set for this
                    // transmitter. Its stored columns are then left unchanged.
                    if (wfc.WavAnalyzer.Transmitter1_Latitude != 0 && wfc.WavAnalyzer.Transmitter1_Longitude != 0)
                    {
                        Library.Maps.Helper.LatLon latlon = new Library.Maps.Helper.LatLon(wfc.WavAnalyzer.Transmitter1_Latitude, wfc.WavAnalyzer.Transmitter1_Longitude);
                        values.Add((int)PdfDataCommon.COLUMNS.SENDER1_LAT, latlon.LatitudeAsStringWithComma);
                        values.Add((int)PdfDataCommon.COLUMNS.SENDER1_LON, latlon.LongitudeAsStringWithComma);
                    }
                    // Transmitter 2 follows the same rule and is written independently of
                    // transmitter 1.
                    if (wfc.WavAnalyzer.Transmitter2_Latitude != 0 && wfc.WavAnalyzer.Transmitter2_Longitude != 0)
                    {
                        Library.Maps.Helper.LatLon latlon = new Library.Maps.Helper.LatLon(wfc.WavAnalyzer.Transmitter2_Latitude, wfc.WavAnalyzer.Transmitter2_Longitude);
                        values.Add((int)PdfDataCommon.COLUMNS.SENDER2_LAT, latlon.LatitudeAsStringWithComma);
                        values.Add((int)PdfDataCommon.COLUMNS.SENDER2_LON, latlon.LongitudeAsStringWithComma);
                    }
                    // Success means at least one row changed.
                    ok = t.Update(values, new Dictionary<int, string> { { (int)PdfDataCommon.COLUMNS.PDFID, wfc.PdfId.ToString() } }) > 0;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here. `ok` keeps its false value because the assignment
                // from `Update` never completed.
                string tmp = ex.Message;
            }

            return ok;
        }
        #endregion

        #region save pdf-data-device
        /// <summary>
        /// Saves map state, transmitter positions and every template field as per-field device
        /// rows, all in one transaction. The first call for a record inserts the rows and later
        /// calls update them. Returns true after a commit, and false on a negative id or any
        /// exception, which rolls the transaction back.
        /// </summary>
        internal bool SavePdfDataDevice(UC.Window.ReportTemplate.WavFileContent wfc)
        {
            bool ok = false;
            // The same guard as `SavePdfDataCommon`: without a record id from `CreatePdf` nothing
            // is written.
            if (wfc == null || wfc.PdfId < 0)
            {
                return ok;
            }

            DbTransaction trans = null;
            try
            {
                // A single transaction covers the common-row updates and all device rows. Any
                // exception before a commit is undone by the finally block.
                trans = BaseTable.DbConnection.BeginTransaction();
                // Comment and map columns are written only when a map center exists. Without one,
                // even a changed comment is not saved here.
                if (wfc.MapCurrentCenter != null)
                {
                    using (PdfDataCommon t = new PdfDataCommon())
                    {
                        // The comment read from the device is the default. A template value
                        // overrides it whenever the key is present and not null.
                        string sComment = wfc.WavAnalyzer.Comment;
                        if (wfc.DictOfVariableContent != null && wfc.DictOfVariableContent.ContainsKey("___DEVICE_COMMENT___") && wfc.DictOfVariableContent["___DEVICE_COMMENT___"] != null)
                        {
                            sComment = wfc.DictOfVariableContent["___DEVICE_COMMENT___"].ToString();
                        }
                        t.Update(trans,
                                    new Dictionary<int, object> 
																{ 
																	{ (int)PdfDataCommon.COLUMNS.COMMENT, sComment },
																	{ (int)PdfDataCommon.COLUMNS.MAP_CENTER_LAT, wfc.MapCurrentCenter.LatitudeAsStringWithComma },
																	{ (int)PdfDataCommon.COLUMNS.MAP_CENTER_LON, wfc.MapCurrentCenter.LongitudeAsStringWithComma },
																	{ (int)PdfDataCommon.COLUMNS.MAP_ZOOM, wfc.MapCurrentZoom },
																},
                                    new Dictionary<int, string> { { (int)PdfDataCommon.COLUMNS.PDFID, wfc.PdfId.ToString() } });
                    }
                }

                // Transmitter positions are written only when GPS data is present. A200 recordings
                // write only transmitter 1 and EA05 recordings write both. Any other type writes
                // no positions.
                if (!wfc.WavAnalyzer.IsGpsNotSet)
                {
                    using (PdfDataCommon t = new PdfDataCommon())
                    {
                        if (wfc.TypeOfWav == WavStructure.TYPE_OF_WAV.A200)
                        {
                            Library.Maps.Helper.LatLon latLon1 = new Library.Maps.Helper.LatLon(wfc.WavAnalyzer.Transmitter1_Latitude, wfc.WavAnalyzer.Transmitter1_Longitude);
                            t.Update(trans,
                                            new Dictionary<int, object> 
																	{  
																		{ (int)PdfDataCommon.COLUMNS.SENDER1_LAT, latLon1.LatitudeAsStringWithComma },
																		{ (int)PdfDataCommon.COLUMNS.SENDER1_LON, latLon1.LongitudeAsStringWithComma },
																	},
                                            new Dictionary<int, string> { { (int)PdfDataCommon.COLUMNS.PDFID, wfc.PdfId.ToString() } });
                        }
                        else if (wfc.TypeOfWav == WavStructure.TYPE_OF_WAV.EA05)
                        {
                            Library.Maps.Helper.LatLon latLon1 = new Library.Maps.Helper.LatLon(wfc.WavAnalyzer.Transmitter1_Latitude, wfc.WavAnalyzer.Transmitter1_Longitude);
                            Library.Maps.Helper.LatLon latLon2 = new Library.Maps.Helper.LatLon(wfc.WavAnalyzer.Transmitter2_Latitude, wfc.WavAnalyzer.Transmitter2_Longitude);

                            t.Update(trans,
                                            new Dictionary<int, object> 
																	{  
																		{ (int)PdfDataCommon.COLUMNS.SENDER1_LAT, latLon1.LatitudeAsStringWithComma },
																		{ (int)PdfDataCommon.COLUMNS.SENDER1_LON, latLon1.LongitudeAsStringWithComma },
																		{ (int)PdfDataCommon.COLUMNS.SENDER2_LAT, latLon2.LatitudeAsStringWithComma },
																		{ (int)PdfDataCommon.COLUMNS.SENDER2_LON, latLon2.LongitudeAsStringWithComma }
																	},
                                            new Dictionary<int, string> { { (int)PdfDataCommon.COLUMNS.PDFID, wfc.PdfId.ToString() } });
                        }
                    }
                }

                // Device rows are keyed by record id and field name, one row per template key,
                // plus one row per graphic series.
                using (PdfDataDevice t = new PdfDataDevice())
                {

                    #region check if data exists - update them
                    // Counting the existing rows decides the mode. Any row at all means update in
                    // place, and zero rows means first-time insert.
                    object o = t.ExecuteScalar(trans, string.Format("select count(*) from {0} where {1} = {2}", PdfDataDevice.TABLE_NAME, PdfDataDevice.Columns[PdfDataDevice.COLUMNS.PDFID], wfc.PdfId.ToString()));
                    if (o != null && Convert.ToInt32(o) > 0)
                    {
                        // Update mode only changes rows whose id and field name match. A key that
                        // had no row at insert time does not gain one here.
                        foreach (KeyValuePair<string, object> pair in wfc.DictOfVariableContent)
                        {
                            // The logo key matches this branch but has no handling inside it, so
                            // the logo is never written in either mode.
                            if (string.Compare(pair.Key, "___DEVICE_RECT_MAP___", true) == 0 ||
                                string.Compare(pair.Key, "___REPORT_RECT_LOGO___", true) == 0)
                            {
                                if (string.Compare(pair.Key, "___DEVICE_RECT_MAP___", true) == 0)
                                {
                                    // Only a map image path that lies in the temp folder counts as
                                    // a newly rendered map. Any other path is assumed to be stored
                                    // already and is left as it is. A null value throws here and
                                    // rolls back all changes.
                                    if (pair.Value.ToString().StartsWith(System.IO.Path.GetTempPath()))
                                    {
                                        // The previously stored map image file is looked up so it
                                        // can be deleted before the new copy takes its place. A
                                        // failed delete is ignored.
                                        o = t.ExecuteScalar(trans, string.Format("select {0} from {1} where {2} = {3} and {4} = {5}", PdfDataDevice.Columns[PdfDataDevice.COLUMNS.FIELDVALUE], PdfDataDevice.TABLE_NAME,
                                                                                                                                                     PdfDataDevice.Columns[PdfDataDevice.COLUMNS.PDFID], wfc.PdfId,
                                                                                                                                                     PdfDataDevice.Columns[PdfDataDevice.COLUMNS.FIELDNAME], Helper.GetStringValue("___DEVICE_RECT_MAP___")));
                                        if (o != null && File.Exists(o.ToString()))
                                        {
                                            try
                                            {
                                                File.Delete(o.ToString());
                                            }
                                            catch (Exception ex)
                                            {
                                                string tmp = ex.Message;
                                            }
                                        }
                                        // The name combines the recording's base name with a
                                        // timestamp down to five fractional-second digits. The
                                        // loop sleeps 1 ms and builds a new timestamp until the
                                        // name is free, so an existing file is never overwritten.
                                        string mapImageFile = System.IO.Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES,
                                                                                       string.Format("{0}_{1}.bmp", System.IO.Path.GetFileNameWithoutExtension(wfc.FileOfWav), DateTime.Now.ToString("yyyyMMddHHmmssfffff")));
                                        while (File.Exists(mapImageFile))
                                        {
                                            Thread.Sleep(1);
                                            mapImageFile = System.IO.Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES,
                                                                                    string.Format("{0}_{1}.bmp", System.IO.Path.GetFileNameWithoutExtension(wfc.FileOfWav), DateTime.Now.ToString("yyyyMMddHHmmssfffff")));
                                        }
                                        // A failed copy is ignored, and the row update below still
                                        // runs with the new file name.
                                        try
                                        {
                                            File.Copy(pair.Value.ToString(), mapImageFile);
                                        }
                                        catch (Exception ex)
                                        {
                                            string tmp = ex.Message;
                                        }
                                        t.Update(trans, new Dictionary<int, object> { { (int)PdfDataDevice.COLUMNS.FIELDVALUE, mapImageFile } },
                                                        new Dictionary<int, string> { { (int)PdfDataDevice.COLUMNS.PDFID, wfc.PdfId.ToString() }, { (int)PdfDataDevice.COLUMNS.FIELDNAME, Helper.GetStringValue(pair.Key.ToString()) } });
                                    }
                                }
                            }
                            else if (string.Compare(pair.Key, "___DEVICE_RECT_QUALITY___", true) == 0)
                            {
                                // Quality rows are updated for every type except A200, matching
                                // the insert branch, which creates them only for EA05.
                                if (wfc.TypeOfWav != WavStructure.TYPE_OF_WAV.A200)
                                {
                                    t.Update(trans, new Dictionary<int, object> { { (int)PdfDataDevice.COLUMNS.FIELDVALUE, pair.Value } },
                                                    new Dictionary<int, string> { { (int)PdfDataDevice.COLUMNS.PDFID, wfc.PdfId.ToString() }, { (int)PdfDataDevice.COLUMNS.FIELDNAME, Helper.GetStringValue(pair.Key) } });
                                }
                            }
                            else if (string.Compare(pair.Key, "___DEVICE_RECT_GRAPHIC___", true) != 0 || pair.Value == null)
                            {
                                t.Update(trans, new Dictionary<int, object> { { (int)PdfDataDevice.COLUMNS.FIELDVALUE, pair.Value } },
                                                new Dictionary<int, string> { { (int)PdfDataDevice.COLUMNS.PDFID, wfc.PdfId.ToString() }, { (int)PdfDataDevice.COLUMNS.FIELDNAME, Helper.GetStringValue(pair.Key) } });
                            }
                        }
                        // Commit and clear `trans` so the finally block does not roll back. `ok`
                        // becomes true even when some per-key updates matched no rows.
                        if (trans != null)
                        {
                            BaseTable.DbConnection.EndTransaction(trans, true);
                        }
                        trans = null;
                        ok = true;
                    }
                    #endregion
                    else
                    {
                        #region we need to create entries in Datadevice, datadevicevalues
                        // Insert mode creates one row for each template key. Map and graphic keys
                        // get special storage and the logo key is skipped.
                        foreach (KeyValuePair<string, object> pair in wfc.DictOfVariableContent)
                        {
                            if (string.Compare(pair.Key, "___DEVICE_RECT_MAP___", true) == 0 ||
                                string.Compare(pair.Key, "___REPORT_RECT_LOGO___", true) == 0)
                            {
                                if (string.Compare(pair.Key, "___DEVICE_RECT_MAP___", true) == 0)
                                {
                                    if (pair.Value.ToString().StartsWith(System.IO.Path.GetTempPath()))
                                    {
                                        // Unlike update mode, the base name here comes from
                                        // `wfc.GenerateNewFileName(wfc.SerialNr)` rather than from
                                        // `FileOfWav`. The same collision loop follows.
                                        string mapImageFile = System.IO.Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES,
                                                                                       string.Format("{0}_{1}.bmp", System.IO.Path.GetFileNameWithoutExtension(wfc.GenerateNewFileName(wfc.SerialNr)), DateTime.Now.ToString("yyyyMMddHHmmssfffff")));
                                        while (File.Exists(mapImageFile))
                                        {
                                            Thread.Sleep(1);
                                            mapImageFile = System.IO.Path.Combine(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES,
                                                                                    string.Format("{0}_{1}.bmp", System.IO.Path.GetFileNameWithoutExtension(wfc.GenerateNewFileName(wfc.SerialNr)), DateTime.Now.ToString("yyyyMMddHHmmssfffff")));
                                        }
                                        // A failed copy is ignored, and the row below is inserted
                                        // with the new name anyway.
                                        try
                                        {
                                            File.Copy(pair.Value.ToString(), mapImageFile);
                                        }
                                        catch (Exception ex)
                                        {
                                            string tmp = ex.Message;
                                        }
                                        // The field type stored here is the type name of the key,
                                        // which for a string key is String, rather than the type
                                        // of the value.
                                        t.Insert(trans, new Dictionary<int, object> 
                                                        {   { (int)PdfDataDevice.COLUMNS.PDFID, wfc.PdfId }, 
                                                            { (int)PdfDataDevice.COLUMNS.FIELDNAME, pair.Key }, 
                                                            { (int)PdfDataDevice.COLUMNS.FIELDTYPE, pair.Key.GetType().Name }, 
                                                            { (int)PdfDataDevice.COLUMNS.FIELDVALUE, mapImageFile } 
                                                        });
                                    }
                                }
                            }
                            else if (string.Compare(pair.Key, "___DEVICE_RECT_GRAPHIC___", true) == 0 && pair.Value != null)
                            {
                                // Each element of the graphic array is one series. It gets a
                                // parent `PdfDataDevice` row with field value "array", and that
                                // row's id links one `PdfDataDeviceValues` row per point. For
                                // example, two series of 500 points give 2 parent rows and 1000
                                // value rows.
                                using (PdfDataDeviceValues ts = new PdfDataDeviceValues())
                                {
                                    long lValueID = -1;
                                    // The cast assumes the graphic value is an `object[]`. Any
                                    // other type throws and rolls back every insert made so far.
                                    object[] aGraphics = (object[])pair.Value;

                                    foreach (object oGraphic in aGraphics)
                                    {
                                        lValueID = t.Insert(trans, new Dictionary<int, object> { { (int)PdfDataDevice.COLUMNS.PDFID, wfc.PdfId }, 
                                                                                                 { (int)PdfDataDevice.COLUMNS.FIELDNAME, pair.Key }, 
                                                                                                 { (int)PdfDataDevice.COLUMNS.FIELDTYPE, oGraphic.GetType().Name }, 
                                                                                                 { (int)PdfDataDevice.COLUMNS.FIELDVALUE, "array" } });
                                        // A parent row without a positive id gets no point rows.
                                        // Parent rows for types other than A200 and EA05 also stay
                                        // without points.
                                        if (lValueID > 0)
                                        {
                                            if (wfc.TypeOfWav == WavStructure.TYPE_OF_WAV.A200)
                                            {
                                                // A200 series are cast to `List<ushort>` and EA05
                                                // series to `IEnumerable<short>`. A series of a
                                                // different element type throws and rolls back all
                                                // inserts.
                                                foreach (ushort point in (List<ushort>)oGraphic)
                                                {
                                                    ts.Insert(trans, new Dictionary<int, object> { { (int)PdfDataDeviceValues.COLUMNS.PDFDATADEVICEID, lValueID }, 
                                                                                                   { (int)PdfDataDeviceValues.COLUMNS.VALUE, point } 
                                                                                                 });
                                                }
                                            }
                                            else if (wfc.TypeOfWav == WavStructure.TYPE_OF_WAV.EA05)
                                            {
                                                foreach (short point in (IEnumerable<short>)oGraphic)
                                                {
                                                    ts.Insert(trans, new Dictionary<int, object> { { (int)PdfDataDeviceValues.COLUMNS.PDFDATADEVICEID, lValueID }, 
                                                                                                   { (int)PdfDataDeviceValues.COLUMNS.VALUE, point } 
                                                                                                 });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (string.Compare(pair.Key, "___DEVICE_RECT_QUALITY___", true) == 0)
                            {
                                // Quality data is inserted only for EA05. A200 and every other
                                // type get no quality row.
                                if (wfc.TypeOfWav != WavStructure.TYPE_OF_WAV.A200)
                                {
                                    if (wfc.TypeOfWav == WavStructure.TYPE_OF_WAV.EA05)
                                    {
                                        t.Insert(trans, new Dictionary<int, object> { { (int)PdfDataDevice.COLUMNS.PDFID, wfc.PdfId }, 
                                                                                      { (int)PdfDataDevice.COLUMNS.FIELDNAME, pair.Key }, 
                                                                                      { (int)PdfDataDevice.COLUMNS.FIELDTYPE, pair.Value?.GetType().Name }, 
                                                                                      { (int)PdfDataDevice.COLUMNS.FIELDVALUE, pair.Value } });
                                    }
                                }
                            }
                            else
                            {
                                // Every remaining key is stored with its value's type name, or
                                // null when the value is null. This also covers a graphic key
                                // whose value is null.
                                t.Insert(trans, new Dictionary<int, object> { { (int)PdfDataDevice.COLUMNS.PDFID, wfc.PdfId }, 
                                                                              { (int)PdfDataDevice.COLUMNS.FIELDNAME, pair.Key }, 
                                                                              { (int)PdfDataDevice.COLUMNS.FIELDTYPE, pair.Value?.GetType().Name }, 
                                                                              { (int)PdfDataDevice.COLUMNS.FIELDVALUE, pair.Value } });
                            }
                        }
                        // After a commit, clearing `trans` keeps the finally block from rolling it
                        // back.
                        if (trans != null)
                        {
                            BaseTable.DbConnection.EndTransaction(trans, true);
                        }
                        trans = null;
                        ok = true;
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed and the result is forced to false. The finally block
                // then rolls back any uncommitted work.
                string tmp = ex.Message;
                ok = false;
            }
            finally
            {
                // A transaction still open here was never committed, so all common and device
                // changes from this call are undone.
                if (trans != null)
                {
                    BaseTable.DbConnection.EndTransaction(trans, false);
                }
            }

            return ok;
        }
        #endregion

        #endregion
    }
}
