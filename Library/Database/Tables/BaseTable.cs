using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
{
    /// <summary>
    /// One table of the database. Dictionary keys are column numbers (the table's COLUMNS values).
    /// Values to write are bound as parameters; where-dictionary values are SQL literals the
    /// caller formatted (Helper.GetStringValue, numbers) and go into the statement as they are.
    /// The transaction arguments name the pending transaction, which the connection attaches itself.
    /// </summary>
    public abstract class BaseTable : IDisposable
    {
        private readonly string _tableName;
        private readonly string[] _columns;

        /// <summary>The connection all tables share.</summary>
        public static DbConnection DbConnection { get; set; }

        protected BaseTable(string tableName, string[] columns)
        {
            _tableName = tableName;
            _columns = columns;
        }

        protected static Dictionary<T, string> ColumnMap<T>(string[] columns) where T : Enum
        {
            return Enumerable.Range(0, columns.Length).ToDictionary(i => (T)Enum.ToObject(typeof(T), i), i => columns[i]);
        }

        protected static DbConnection Connection
        {
            get { return DbConnection ?? throw new InvalidOperationException("BaseTable.DbConnection is not set."); }
        }

        public DataTable GetDataTable(string sql)
        {
            return Connection.GetDataTable(sql);
        }

        public IDataReader GetIDataReader(string sql)
        {
            return Connection.GetDataTable(sql).CreateDataReader();
        }

        public int ExecuteNonQuery(string sql, Dictionary<string, object> parameters = null)
        {
            return Connection.ExecuteNonQuery(sql, parameters);
        }

        public object ExecuteScalar(string sql)
        {
            return Connection.ExecuteScalar(sql);
        }

        public object ExecuteScalar(DbTransaction transaction, string sql)
        {
            return Connection.ExecuteScalar(sql);
        }

        /// <summary>Inserts one row and returns its row id.</summary>
        public long Insert(DbTransaction transaction, Dictionary<int, object> values)
        {
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT last_insert_rowid();", _tableName,
                string.Join(", ", values.Keys.Select(k => _columns[k])), string.Join(", ", values.Keys.Select(k => "@p" + k)));
            return Convert.ToInt64(Connection.ExecuteScalar(sql, Parameters(values)));
        }

        public int Update(Dictionary<int, object> values, Dictionary<int, string> where)
        {
            string set = string.Join(", ", values.Keys.Select(k => _columns[k] + " = @p" + k));
            return Connection.ExecuteNonQuery(UpdateSql(set, where), Parameters(values));
        }

        /// <summary>Values are SQL literals, like the where values.</summary>
        public int Update(Dictionary<int, string> values, Dictionary<int, string> where)
        {
            string set = string.Join(", ", values.Select(v => _columns[v.Key] + " = " + v.Value));
            return Connection.ExecuteNonQuery(UpdateSql(set, where), null);
        }

        public int Update(DbTransaction transaction, Dictionary<int, object> values, Dictionary<int, string> where)
        {
            return Update(values, where);
        }

        /// <summary>Deletes the rows the where text ("where ...") selects.</summary>
        public int Delete(object transaction, string whereClause)
        {
            return Connection.ExecuteNonQuery("DELETE FROM " + _tableName + " " + whereClause);
        }

        public void Dispose()
        {
        }

        private string UpdateSql(string set, Dictionary<int, string> where)
        {
            string sql = "UPDATE " + _tableName + " SET " + set;
            if (where != null && where.Count > 0)
            {
                sql += " WHERE " + string.Join(" AND ", where.Select(w => _columns[w.Key] + " = " + w.Value));
            }
            return sql;
        }

        // null becomes NULL; types the provider does not bind are stored as text.
        private static Dictionary<string, object> Parameters(Dictionary<int, object> values)
        {
            return values.ToDictionary(v => "@p" + v.Key, v => v.Value == null ? DBNull.Value : v.Value is IConvertible ? v.Value : (object)Convert.ToString(v.Value));
        }
    }
}
