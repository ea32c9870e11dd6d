/*
 * Maps the clients table for BaseTable's generic statements and reads or writes the default
 * customer of the client rows; Client is a read-only copy of one row.
 */
using System;
using System.Collections.Generic;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
{
    /// <summary>The user's own company (the schema creates one row): sender address, place, logo.</summary>
    public class Clients : BaseTable
    {
        public enum COLUMNS { ID, CUSTOMER_ID, NAME, SENDER_ADDRESS, LOCATION, LOGOFILE }

        public const string TABLE_NAME = "clients";
        /// <summary>
        /// The order must match COLUMNS, because ColumnMap pairs enum value i with Names[i] and
        /// BaseTable indexes this array by those same numbers.
        /// </summary>
        private static readonly string[] Names = { "id", "customer_id", "name", "sender_address", "location", "logofile" };
        public static readonly Dictionary<COLUMNS, string> Columns = ColumnMap<COLUMNS>(Names);

        public Clients() : base(TABLE_NAME, Names)
        {
        }

        /// <summary>The default customer id of the first client, -1 if none.</summary>
        public long ReadDefaultCustomerId()
        {
            // ExecuteScalar returns null both for an empty table and for a NULL customer_id, so
            // both cases give -1.
            object id = ExecuteScalar("SELECT customer_id FROM clients ORDER BY id LIMIT 1");
            return id == null ? -1 : Convert.ToInt64(id);
        }

        /// <summary>Makes the customer the default of every client.</summary>
        public void WriteDefaultCustomer(long customerId)
        {
            // There is no WHERE, so every row gets the id. The id is bound as a parameter, and the
            // statement runs inside any transaction the connection has pending.
            Connection.ExecuteNonQuery("UPDATE clients SET customer_id = @id", new Dictionary<string, object> { { "@id", customerId } });
        }

        public class Client
        {
            public Client(long id, long customerId, string location, string logoFile, string name, string senderAddress)
            {
                Id = id;
                CustomerId = customerId;
                Location = location;
                LogoFile = logoFile;
                Name = name;
                SenderAddress = senderAddress;
            }

            public long Id { get; }
            public long CustomerId { get; }
            public string Location { get; }
            public string LogoFile { get; }
            public string Name { get; }
            public string SenderAddress { get; }
        }
    }
}
