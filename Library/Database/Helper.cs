using System;
using System.Globalization;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database
{
    /// <summary>SQL literals for the statements the program formats itself.</summary>
    public static class Helper
    {
        /// <summary>Quoted string literal, quotes doubled; null gives NULL.</summary>
        public static string GetStringValue(string value)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>Quoted 'yyyy-MM-dd HH:mm:ss', the form the program reads back as a date.</summary>
        public static string GenerateDateTimeValue(DateTime value)
        {
            return "'" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }
    }
}
