using System.Collections.Generic;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
{
    /// <summary>One report: created, its PDF file and when that was written.</summary>
    public class Pdf : BaseTable
    {
        public enum COLUMNS { ID, CREATED, PDFFILE, PRINTED }

        public const string TABLE_NAME = "pdf";
        private static readonly string[] Names = { "id", "created", "pdffile", "printed" };
        public static readonly Dictionary<COLUMNS, string> Columns = ColumnMap<COLUMNS>(Names);

        public Pdf() : base(TABLE_NAME, Names)
        {
        }
    }
}
