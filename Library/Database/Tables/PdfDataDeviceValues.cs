/*
 * Maps pdfdatadevicevalues, where each row holds one value and the id of its pdfdatadevice row.
 */
using System.Collections.Generic;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
{
    /// <summary>The points of a graph stored as a pdfdatadevice row.</summary>
    public class PdfDataDeviceValues : BaseTable
    {
        public enum COLUMNS { ID, PDFDATADEVICEID, VALUE }

        public const string TABLE_NAME = "pdfdatadevicevalues";
        /// <summary>
        /// Names[i] is the column for COLUMNS value i.
        /// </summary>
        private static readonly string[] Names = { "id", "pdfdatadeviceid", "value" };
        public static readonly Dictionary<COLUMNS, string> Columns = ColumnMap<COLUMNS>(Names);

        public PdfDataDeviceValues() : base(TABLE_NAME, Names)
        {
        }
    }
}
