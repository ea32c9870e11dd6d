/*
 * Loads stored report data for a WAV file from two database tables into a WavFileContent, so the
 * report template can be filled. ReadPdfDataCommon selects the shared row keyed by the WAV file
 * name. It copies signature, customer, notice and logo values into DictOfVariableContent, and sets
 * the map center, the zoom and up to two sender positions on the content and its WavAnalyzer.
 * ReadPdfDataDevice reads the name and value rows stored under wavFileContent.PdfId and overwrites
 * only placeholders that already exist in the dictionary, with special branches for the map, logo,
 * graphic, quality and location fields. Both methods report their outcome as a Boolean and absorb
 * exceptions. The two GenerateNewFileUI overloads supply default arguments to a fuller overload.
 */
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    using Helper = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper;
    /// <summary>
    /// Interaktionslogik für ReportTemplate.xaml
    /// </summary>
    internal sealed partial class ReportTemplate : Window
    {
        /// <summary>
        /// Returns true whenever the query and copying finish without an exception, including when
        /// no row matches fileName; in that case wavFileContent is left untouched. Any exception
        /// yields false.
        /// </summary>
        internal Boolean ReadPdfDataCommon(Report.UC.Window.ReportTemplate.WavFileContent wavFileContent, string fileName)
        {
            Boolean _return = false;
            try
            {
                using (PdfDataCommon pdfDataCommon = new PdfDataCommon())
                {
                    // Seventeen column names fill placeholders 0 to 16 and the table name fills
                    // 17. The WAVFILE column and fileName, passed through Helper.GetStringValue,
                    // form the where clause in 18 and 19, so the placeholder numbers must stay in
                    // step with the argument order.
                    string query = "select {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16} from {17} where {18} = {19}";
                    query = string.Format(query,
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_DATE],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_PLACE],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE1],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE2],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE3],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE4],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE5],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_CENTER_LAT],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_CENTER_LON],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_ZOOM],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.NOTICE],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER1_LAT],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER1_LON],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER2_LAT],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER2_LON],
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.LOGOFILE],
                        PdfDataCommon.TABLE_NAME,
                        PdfDataCommon.Columns[PdfDataCommon.COLUMNS.WAVFILE], Helper.GetStringValue(fileName));

                    // GetDataTable runs the built query through the PdfDataCommon instance; both
                    // the table and the instance are disposed when their using blocks end.
                    using (DataTable dataTable = pdfDataCommon.GetDataTable(query))
                    {
                        // Only the first row is used, because both exits at the end of the loop
                        // body break; further rows with the same file name are ignored.
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // A non-empty value containing a hyphen is parsed with
                            // Convert.ToDateTime and rewritten in the current culture's short date
                            // form. Any other value, including an empty one, is passed on as
                            // stored.
                            String signatureDate = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_DATE]].ToString();
                            if (signatureDate.Length > 0 && signatureDate.IndexOf("-") > -1)
                            {
                                signatureDate = Convert.ToDateTime(signatureDate).ToShortDateString();
                            }
                            // The signature, address and five customer values are always written,
                            // so a null column becomes an empty string and replaces any earlier
                            // placeholder value.
                            wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"] = signatureDate;
                            wavFileContent.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_PLACE]].ToString();
                            wavFileContent.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS]].ToString();
                            wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_1___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE1]].ToString();
                            wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_2___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE2]].ToString();
                            wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_3___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE3]].ToString();
                            wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_4___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE4]].ToString();
                            wavFileContent.DictOfVariableContent["___CLIENT_CUSTOMER_5___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE5]].ToString();
                            // The center is replaced only when both coordinates are present, and
                            // the zoom is read only in that case; otherwise MapCurrentCenter and
                            // MapCurrentZoom keep their previous values.
                            if (!dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_CENTER_LAT]) && !dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_CENTER_LON]) )
                            {
                                wavFileContent.MapCurrentCenter = new LatLon(
                                    Library.Tools.Helper.ConvertToDecimal(dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_CENTER_LAT]].ToString()),
                                    Library.Tools.Helper.ConvertToDecimal(dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_CENTER_LON]].ToString())
                                );
                                wavFileContent.MapCurrentZoom = Convert.ToInt32(dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_ZOOM]]);
                            }
                            // A null notice leaves ___REPORT_NOTICE___ unchanged rather than
                            // clearing it.
                            if (!dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.NOTICE]) )
                            {
                                wavFileContent.DictOfVariableContent["___REPORT_NOTICE___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.NOTICE]].ToString();
                            }
                            if (!dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER1_LAT]) && !dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER1_LON]) )
                            {
                                LatLon latLon1 = new LatLon(
                                    Library.Tools.Helper.ConvertToDecimal(dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER1_LAT]].ToString()),
                                    Library.Tools.Helper.ConvertToDecimal(dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER1_LON]].ToString())
                                );
                                // A zero in either coordinate counts as no position. For example,
                                // latitude 0 with longitude 12.5 skips ChangeLocation1 and leaves
                                // the analyzer's first location as it was.
                                if (latLon1.Latitude != 0m && latLon1.Longitude != 0m)
                                {
                                    wavFileContent.WavAnalyzer.ChangeLocation1(latLon1);
                                }
                            }
                            if (!dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER2_LAT]) && !dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER2_LON]) )
                            {
                                LatLon latLon2 = new LatLon(
                                    Library.Tools.Helper.ConvertToDecimal(dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER2_LAT]].ToString()),
                                    Library.Tools.Helper.ConvertToDecimal(dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SENDER2_LON]].ToString())
                                );
                                // Same zero check as for the first sender: ChangeLocation2 runs
                                // only when both parts are non-zero.
                                if (latLon2.Latitude != 0m && latLon2.Longitude != 0m)
                                {
                                    wavFileContent.WavAnalyzer.ChangeLocation2(latLon2);
                                }
                            }
                            // Without a stored logo the loop ends here, and ___REPORT_RECT_LOGO___
                            // keeps whatever value it already had.
                            if (dataRow.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.LOGOFILE]))
                            {
                                break;
                            }
                            wavFileContent.DictOfVariableContent["___REPORT_RECT_LOGO___"] = dataRow[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.LOGOFILE]].ToString();
                            break;
                        }
                    }

                    // Reached even when the table was empty, so success means only that nothing
                    // threw.
                    _return = true;
                }
            }
            catch (Exception ex)
            {
                String pTmpMsg = ex.Message;
                _return = false;
            }

            return _return;
        }

        /// <summary>
        /// Returns false without querying when wavFileContent is null or its PdfId is negative, and
        /// false when no row exists for that PdfId. It returns true once at least one row was read,
        /// even if every row is skipped. An exception during reading gives false.
        /// </summary>
        internal Boolean ReadPdfDataDevice(Report.UC.Window.ReportTemplate.WavFileContent wavFileContent)
        {
            Boolean _return = false;

            if (wavFileContent == null || wavFileContent.PdfId < 0)
            {
                return _return;
            }

            try
            {
                using (PdfDataDevice pdfDataDevice = new PdfDataDevice())
                {
                    // Rows are filtered by the numeric PdfId, which is formatted directly into
                    // placeholder 5 as the where value.
                    string query = "select {0}, {1}, {2} from {3} where {4} = {5}";
                    query = string.Format(query,
                        PdfDataDevice.Columns[PdfDataDevice.COLUMNS.FIELDNAME],
                        PdfDataDevice.Columns[PdfDataDevice.COLUMNS.FIELDTYPE],
                        PdfDataDevice.Columns[PdfDataDevice.COLUMNS.FIELDVALUE],
                        PdfDataDevice.TABLE_NAME,
                        PdfDataDevice.Columns[PdfDataDevice.COLUMNS.PDFID], wavFileContent.PdfId);

                    using (DataTable dataTable = pdfDataDevice.GetDataTable(query))
                    {
                        // Rows are applied in the order the query returns them, so if a field name
                        // appears twice the later row's value ends up in the dictionary.
                        foreach (DataRow dr in dataTable.Rows)
                        {
                            // Set before any skip, so reading a row counts as success regardless
                            // of how that row is handled.
                            _return = true;
                            // Only placeholders already present in DictOfVariableContent can be
                            // filled. Stored fields the current template does not know are
                            // dropped, never added as new keys.
                            if (!wavFileContent.DictOfVariableContent.ContainsKey(dr["fieldname"].ToString()))
                            {
                                continue;
                            }
                            // These name comparisons ignore case, so a stored name differing only
                            // in letter case still selects its branch once it has passed the key
                            // check above.
                            if (String.Compare(dr["fieldname"].ToString(), "___DEVICE_RECT_MAP___", true) == 0 ||
                                String.Compare(dr["fieldname"].ToString(), "___REPORT_RECT_LOGO___", true) == 0)
                            {
                                if (String.Compare(dr["fieldname"].ToString(), "___DEVICE_RECT_MAP___", true) == 0)
                                {
                                    // A stored map image path is applied only if that file still
                                    // exists on disk; otherwise the placeholder keeps its current
                                    // value.
                                    if (File.Exists(dr["fieldvalue"].ToString()))
                                    {
                                        wavFileContent.DictOfVariableContent[dr["fieldname"].ToString()] = dr["fieldvalue"].ToString();
                                    }
                                }
                                else if (String.Compare(dr["fieldname"].ToString(), "___REPORT_RECT_LOGO___", true) == 0)
                                {
                                    // Der Wert wurde schon belegt...
                                }
                            }
                            else if (String.Compare(dr["fieldname"].ToString(), "___DEVICE_RECT_GRAPHIC___", true) == 0)
                            {
                            }
                            else if (String.Compare(dr["fieldname"].ToString(), "___DEVICE_RECT_QUALITY___", true) == 0)
                            {
                                // The quality value is copied exactly as stored, without trimming.
                                wavFileContent.DictOfVariableContent[dr["fieldname"].ToString()] = dr["fieldvalue"].ToString();
                            }
                            else if (String.Compare(dr["fieldname"].ToString(), "___DEVICE_LOCATION___", true) == 0)
                            {
                                // The address accepted on the map is the measurement's own again.
                                wavFileContent.DictOfVariableContent[dr["fieldname"].ToString()] = wavFileContent.WavAnalyzer.Location[0] = dr["fieldvalue"].ToString().Trim();
                            }
                            else
                            {
                                // Wert des eigenen Verstärkers mit frischen Werten belegen...
                                wavFileContent.DictOfVariableContent[dr["fieldname"].ToString()] = dr["fieldvalue"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                String pTmpMsg = ex.Message;
                _return = false;
            }

            return _return;
        }

        /// <summary>
        /// Calls the six-argument overload with isNew false, the fifth argument false and -1 as the
        /// last argument.
        /// </summary>
        private void GenerateNewFileUI(String fileOfWav, String progressResult, Int64 pdfId)
        {
            GenerateNewFileUI(fileOfWav, progressResult, pdfId, false, false, -1);
        }

        /// <summary>
        /// Like the three-argument form, but the caller chooses isNew; the remaining two arguments
        /// stay false and -1.
        /// </summary>
        private void GenerateNewFileUI(String fileOfWav, String progressResult, Int64 pdfId, bool isNew)
        {
            GenerateNewFileUI(fileOfWav, progressResult, pdfId, isNew, false, -1);
        }

    }
}
