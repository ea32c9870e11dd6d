using System.Collections.Generic;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
{
    /// <summary>
    /// One placeholder value of a report. PLACEHOLDER and VALUE name the same columns as
    /// FIELDNAME and FIELDVALUE.
    /// </summary>
    public class PdfDataDevice : BaseTable
    {
        public enum COLUMNS { ID = 0, PDFID = 1, FIELDNAME = 2, PLACEHOLDER = 2, FIELDTYPE = 3, FIELDVALUE = 4, VALUE = 4 }

        public const string TABLE_NAME = "pdfdatadevice";
        private static readonly string[] Names = { "id", "pdfid", "fieldname", "fieldtype", "fieldvalue" };
        public static readonly Dictionary<COLUMNS, string> Columns = ColumnMap<COLUMNS>(Names);

        public PdfDataDevice() : base(TABLE_NAME, Names)
        {
        }
    }
}
