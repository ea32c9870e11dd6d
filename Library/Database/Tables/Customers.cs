/*
 * Maps the customers table and defines Customer, an in-memory customer with a name, five address
 * values and a default flag that is not a column.
 */
using System.Collections.Generic;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
{
    /// <summary>The report's customers: a name and five address lines.</summary>
    public class Customers : BaseTable
    {
        public enum COLUMNS { ID, NAME, VALUE1, VALUE2, VALUE3, VALUE4, VALUE5 }

        public const string TABLE_NAME = "customers";
        private static readonly string[] Names = { "id", "name", "value1", "value2", "value3", "value4", "value5" };
        public static readonly Dictionary<COLUMNS, string> Columns = ColumnMap<COLUMNS>(Names);

        public Customers() : base(TABLE_NAME, Names)
        {
        }

        /// <summary>A customer; Value0..Value4 are the columns value1..value5. Id -1 = none.</summary>
        public class Customer
        {
            /// <summary>
            /// An empty customer: id -1, blank texts, not default.
            /// </summary>
            public Customer() : this(-1, "", "", "", "", "", "", false)
            {
            }

            /// <summary>
            /// Nulls become "", so the text properties never return null; value0..value4 fill
            /// Value0..Value4, which stand for the columns value1..value5.
            /// </summary>
            public Customer(long id, string name, string value0, string value1, string value2, string value3, string value4, bool isDefault)
            {
                Id = id;
                Name = name ?? "";
                Value0 = value0 ?? "";
                Value1 = value1 ?? "";
                Value2 = value2 ?? "";
                Value3 = value3 ?? "";
                Value4 = value4 ?? "";
                IsDefault = isDefault;
            }

            public long Id { get; }
            public string Name { get; }
            public string Value0 { get; }
            public string Value1 { get; }
            public string Value2 { get; }
            public string Value3 { get; }
            public string Value4 { get; }
            /// <summary>
            /// This is the only settable member, and changing it writes nothing to the database.
            /// </summary>
            public bool IsDefault { get; set; }
        }
    }
}
