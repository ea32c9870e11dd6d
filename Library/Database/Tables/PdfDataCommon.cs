/*
 * Maps the pdfdatacommon table. Each COLUMNS number indexes Names, and BaseTable uses these
 * numbers as dictionary keys to pick column names, so the enum and the array must stay in step.
 */
using System.Collections.Generic;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
{
    /// <summary>
    /// The report data of one measurement (one row per pdf row). The numbers are fixed by the
    /// callers' numeric keys; CLIENTDETAILn and CUSTOMER_VALUEn name the same columns.
    /// </summary>
    public class PdfDataCommon : BaseTable
    {
        /// <summary>
        /// Aliases share a value: CUSTOMER_VALUE1 and CLIENTDETAIL1 are both 8, i.e.
        /// customer_value1. ColumnMap walks 0..24, so the map has one entry per number, not per
        /// name.
        /// </summary>
        public enum COLUMNS
        {
            ID = 0, PDFID = 1, CLIENT_SENDER = 2, CLIENT_SENDER_ADDRESS = 3, CLIENT_SIGNATURE_DATE = 4,
            CLIENT_SIGNATURE_PLACE = 5, COMMENT = 6, CLIENTNAME = 7,
            CUSTOMER_VALUE1 = 8, CUSTOMER_VALUE2 = 9, CUSTOMER_VALUE3 = 10, CUSTOMER_VALUE4 = 11, CUSTOMER_VALUE5 = 12,
            CLIENTDETAIL1 = 8, CLIENTDETAIL2 = 9, CLIENTDETAIL3 = 10, CLIENTDETAIL4 = 11, CLIENTDETAIL5 = 12,
            LOGOFILE = 13, MAP_CENTER_LAT = 14, MAP_CENTER_LON = 15, MAP_ZOOM = 16, RECORDED_ON = 17, NOTICE = 18,
            SENDER1_LAT = 19, SENDER1_LON = 20, SENDER2_LAT = 21, SENDER2_LON = 22, SERIALNO = 23, WAVFILE = 24
        }

        public const string TABLE_NAME = "pdfdatacommon";
        /// <summary>
        /// There are exactly 25 names, and each position equals its enum number (Names[7] is
        /// client_name, Names[13] is logofile). Inserting a name shifts every later column.
        /// </summary>
        private static readonly string[] Names =
        {
            "id", "pdfid", "client_sender", "client_sender_address", "client_signature_date",
            "client_signature_place", "comment", "client_name",
            "customer_value1", "customer_value2", "customer_value3", "customer_value4", "customer_value5",
            "logofile", "map_center_lat", "map_center_lon", "map_zoom", "recorded_on", "notice",
            "sender1_lat", "sender1_lon", "sender2_lat", "sender2_lon", "serialno", "wavfile"
        };
        public static readonly Dictionary<COLUMNS, string> Columns = ColumnMap<COLUMNS>(Names);

        public PdfDataCommon() : base(TABLE_NAME, Names)
        {
        }
    }
}
