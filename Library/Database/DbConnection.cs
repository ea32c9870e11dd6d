using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database
{
    /// <summary>
    /// The SQLite database file of the program. The connection opens on first use and again after
    /// Close(). A pending transaction is attached to every command run while it lasts, so callers
    /// need not pass it on. One command runs at a time (the file list is read off the UI thread).
    /// </summary>
    public class DbConnection
    {
        private readonly string _file;
        private readonly object _lock = new object();
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;

        public DbConnection(string iniFileCommon, string directory, string fileName)
            : this(iniFileCommon, Path.Combine(directory, fileName))
        {
        }

        public DbConnection(string iniFileCommon, string fullPathOfDatabase)
        {
            _file = fullPathOfDatabase;
        }

        // Pooling is off so that Close() releases the file.
        private static string ConnectionString(string file)
        {
            return new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString();
        }

        /// <summary>Creates an empty database file (opening a connection creates it).</summary>
        public static void CreateDatabaseSQLite(string file)
        {
            using (SqliteConnection connection = new SqliteConnection(ConnectionString(file)))
            {
                connection.Open();
            }
        }

        public void Connect()
        {
            lock (_lock)
            {
                if (_connection == null)
                {
                    SqliteConnection connection = new SqliteConnection(ConnectionString(_file));
                    connection.Open();
                    _connection = connection;
                }
            }
        }

        /// <summary>Closes the file; a pending transaction is rolled back.</summary>
        public void Close()
        {
            lock (_lock)
            {
                _transaction = null;
                _connection?.Dispose();
                _connection = null;
            }
        }

        public DbTransaction BeginTransaction()
        {
            lock (_lock)
            {
                Connect();
                _transaction = _connection.BeginTransaction();
                return new DbTransaction(_transaction);
            }
        }

        /// <summary>Commits or rolls back the transaction if it is still the pending one.</summary>
        public void EndTransaction(DbTransaction transaction, bool commit)
        {
            lock (_lock)
            {
                if (transaction == null || transaction.Transaction != _transaction)
                {
                    return;
                }
                if (commit)
                {
                    _transaction.Commit();
                }
                else
                {
                    _transaction.Rollback();
                }
                _transaction.Dispose();
                _transaction = null;
            }
        }

        public void CommitTransaction(object transaction)
        {
            EndTransaction(transaction as DbTransaction, true);
        }

        public void RollbackTransaction(object transaction)
        {
            EndTransaction(transaction as DbTransaction, false);
        }

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, null);
        }

        /// <summary>Returns null for no row and for a NULL value.</summary>
        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, null);
        }

        internal int ExecuteNonQuery(string sql, Dictionary<string, object> parameters)
        {
            return Run(sql, parameters, command => command.ExecuteNonQuery());
        }

        internal object ExecuteScalar(string sql, Dictionary<string, object> parameters)
        {
            object value = Run(sql, parameters, command => command.ExecuteScalar());
            return value == DBNull.Value ? null : value;
        }

        /// <summary>
        /// Reads all rows into a table with untyped columns named as SQLite reports them. Filled by
        /// hand: DataTable.Load would copy key constraints and fail on joins that repeat a key.
        /// </summary>
        internal DataTable GetDataTable(string sql)
        {
            return Run(sql, null, command =>
            {
                DataTable table = new DataTable();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        table.Rows.Add(row);
                    }
                }
                return table;
            });
        }

        private T Run<T>(string sql, Dictionary<string, object> parameters, Func<SqliteCommand, T> run)
        {
            lock (_lock)
            {
                Connect();
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.Transaction = _transaction;
                    if (parameters != null)
                    {
                        foreach (KeyValuePair<string, object> parameter in parameters)
                        {
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        }
                    }
                    return run(command);
                }
            }
        }
    }

    /// <summary>A transaction begun by DbConnection.BeginTransaction.</summary>
    public class DbTransaction
    {
        internal DbTransaction(SqliteTransaction transaction)
        {
            Transaction = transaction;
        }

        internal SqliteTransaction Transaction { get; }
    }
}
