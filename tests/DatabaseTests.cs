/*
 * Each test gets a fresh SQLite file in its own temporary folder. The schema comes from the XML
 * template, applied by ApplySchema, and the connection is stored in the static
 * BaseTable.DbConnection that the table classes use. Dispose closes that connection, clears it and
 * deletes the folder. The tests check that a second schema pass is harmless, that a report
 * round-trips through its tables up to the written PDF name, that a rolled-back insert leaves
 * nothing behind, and that the delete of unprinted reports takes their child rows and spares the
 * printed one.
 */
using System.Data;
using System.Globalization;
using System.Xml;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using Xunit;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Tests
{
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and
        /// database.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("dbtests").FullName;
        private readonly string _logo;

        public DatabaseTests()
        {
            // Only used as text that the template's logofile update puts into the database; no
            // file is created under this name.
            _logo = Path.Combine(_dir, "logo_2019010100000000000.png");
            string file = Path.Combine(_dir, "test.sqlite3");
            // The schema is applied through a separate connection that ApplySchema closes before
            // the shared connection is opened.
            DbConnection.CreateDatabaseSQLite(file);
            ApplySchema(file);
            BaseTable.DbConnection = new DbConnection("common.ini", file);
            BaseTable.DbConnection.Connect();
        }

        public void Dispose()
        {
            BaseTable.DbConnection.Close();
            BaseTable.DbConnection = null;
            Directory.Delete(_dir, true);
        }

        // The rules of App.OnStartup's schema pass, over the file it embeds.
        private void ApplySchema(string file)
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the test output folder to the first ancestor holding the templates. If
            // there is none, the loop ends with an exception once the parent of the root is null.
            while (!Directory.Exists(Path.Combine(dir, "src", "Resources", "Templates")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            XmlDocument doc = new();
            doc.Load(Path.Combine(dir, "src", "Resources", "Templates", "template_database_sqlite.xml"));
            // The template must have the expected root element and exactly one child named
            // database.
            Assert.Equal("jalnolin", doc.DocumentElement.Name);
            XmlNode database = Assert.Single(doc.DocumentElement.ChildNodes.Cast<XmlNode>());
            Assert.Equal("database", database.Name);

            DbConnection db = new("common.ini", Path.GetDirectoryName(file), Path.GetFileName(file));
            foreach (XmlElement e in database.ChildNodes.OfType<XmlElement>())
            {
                // Each element's last attribute must be value, so the reads below only accept
                // entries written in that layout.
                Assert.Equal("value", e.Attributes[e.Attributes.Count - 1].Name);
                string value = e.GetAttribute("value");
                switch (e.GetAttribute("kind"))
                {
                    case "create":
                        // A table is created only when sqlite_master has no table of that name, so
                        // a second pass skips it.
                        if (db.ExecuteScalar($"SELECT name FROM sqlite_master WHERE type = 'table' AND name = '{e.GetAttribute("name")}'") == null) { db.ExecuteNonQuery(value); }
                        break;
                    case "insert":
                        // Inserts when the condition query's scalar equals condition_result. For
                        // example, a count of 0 against an expected 0 inserts the row, and on the
                        // next pass a count of 1 skips it.
                        if (Convert.ToInt32(db.ExecuteScalar(e.GetAttribute("condition_sql"))) == Convert.ToInt32(e.GetAttribute("condition_result"))) { db.ExecuteNonQuery(value); }
                        break;
                    case "update":
                        // Updates run on every pass; the one marked logofile gets the logo path
                        // put into its {0}.
                        db.ExecuteNonQuery(e.GetAttribute("replace") == "logofile" ? string.Format(value, _logo) : value);
                        break;
                    default:
                        // Any other kind fails the test with the element's XML.
                        Assert.Fail(e.OuterXml);
                        break;
                }
            }
            db.Close();
        }

        private static long Count(string table, string where = "")
        {
            // SQLite returns count(*) as a 64-bit integer, hence the cast to long; the where text
            // is appended unchanged.
            return (long)BaseTable.DbConnection.ExecuteScalar($"select count(*) from {table} {where}");
        }

        // CreatePdf: the parent row and its common row in one transaction.
        private static long CreateReport(string wavFile)
        {
            // Both inserts share one transaction; the later tests find these rows, so the true end
            // keeps them.
            DbTransaction trans = BaseTable.DbConnection.BeginTransaction();
            long pdfId;
            using (Pdf pdf = new())
            {
                // Dictionary keys are column indices of the table class. Insert returns the new
                // row id, which becomes key 1 of the common row.
                pdfId = pdf.Insert(trans, new Dictionary<int, object> { { 1, DateTime.Now } });
            }
            using (PdfDataCommon t = new())
            {
                t.Insert(trans, new Dictionary<int, object> { { 1, pdfId }, { 3, "Sender" }, { 4, "14.12.2026" }, { 6, "notice" }, { 8, "Line 1" }, { 23, "1234" }, { 17, DateTime.Now }, { 24, wavFile } });
            }
            BaseTable.DbConnection.EndTransaction(trans, true);
            return pdfId;
        }

        [Fact]
        public void Schema_SecondStartChangesNothing_OneClientWithLogo()
        {
            // A second pass over the same file must leave exactly one client row, with id 1 and
            // the logo path.
            ApplySchema(Path.Combine(_dir, "test.sqlite3"));

            using Clients clients = new();
            DataTable table = clients.GetDataTable("select id, customer_id, location, logofile, name, sender_address from clients");
            DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
            Assert.Equal(1L, row["id"]);
            Assert.Equal(_logo, row["logofile"]);
            // Without a stored default the id reads as -1; after writing 7 it reads as 7.
            Assert.Equal(-1, clients.ReadDefaultCustomerId());
            clients.WriteDefaultCustomer(7);
            Assert.Equal(7, clients.ReadDefaultCustomerId());
        }

        [Fact]
        public void Report_CreatedSavedAndReadBack()
        {
            long pdfId = CreateReport("A200_1234_20260102030405.wav");
            BaseTable.DbConnection.Close(); // CreatePdf's finally; the next calls reopen.

            using (PdfDataCommon t = new())
            {
                Assert.Equal(pdfId, Convert.ToInt64(t.ExecuteScalar("select pdfid from pdfdatacommon where serialno = '1234' and wavfile = 'A200_1234_20260102030405.wav'")));
                // SavePdfDataCommon, the comment of the map viewer, the customer of btnCustomers_Click
                Assert.Equal(1, t.Update(new Dictionary<int, object> { { 2, "Client" }, { 16, 15 }, { 18, "notice" }, { 6, null }, { 14, "52,1" }, { 15, "13,4" } },
                                         new Dictionary<int, string> { { 1, pdfId.ToString() } }));
                // The string dictionary takes SQL literal text, so the value goes through
                // GetStringValue; reading back "it's" below shows that the apostrophe survived.
                Assert.Equal(1, t.Update(new Dictionary<int, string> { { 6, Database.Helper.GetStringValue("it's") } }, new Dictionary<int, string> { { 1, pdfId.ToString() } }));
                t.Update(new Dictionary<int, object> { { (int)PdfDataCommon.COLUMNS.CLIENTDETAIL1, "Customer" } }, new Dictionary<int, string> { { 1, pdfId.ToString() } });

                // ReadPdfDataCommon
                DataRow row = Assert.Single(t.GetDataTable("select client_sender_address, client_signature_date, customer_value1, map_center_lat, map_zoom, notice, comment, logofile from pdfdatacommon where wavfile = 'A200_1234_20260102030405.wav'").Rows.Cast<DataRow>());
                Assert.Equal("Sender", row[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SENDER_ADDRESS]]);
                Assert.Equal("14.12.2026", row[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_DATE]]);
                Assert.Equal("Customer", row[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.CUSTOMER_VALUE1]]);
                Assert.Equal("52,1", row[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_CENTER_LAT]]);
                // The zoom set under key 16 reads back as 15.
                Assert.Equal(15, Convert.ToInt32(row[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.MAP_ZOOM]]));
                Assert.Equal("notice", row[PdfDataCommon.Columns[PdfDataCommon.COLUMNS.NOTICE]]);
                Assert.Equal("it's", row["comment"]);
                // No step writes logofile for this report, so it stays null.
                Assert.True(row.IsNull(PdfDataCommon.Columns[PdfDataCommon.COLUMNS.LOGOFILE]));
            }

            // SavePdfDataDevice (insert path), then btnCustomers_Click's customer update through the aliases
            DbTransaction trans = BaseTable.DbConnection.BeginTransaction();
            long graphId;
            using (PdfDataDevice t = new())
            {
                // The count runs inside the open transaction and finds no device rows yet.
                Assert.Equal(0, Convert.ToInt32(t.ExecuteScalar(trans, $"select count(*) from pdfdatadevice where pdfid = {pdfId}")));
                t.Insert(trans, new Dictionary<int, object> { { 1, pdfId }, { 2, "___CLIENT_CUSTOMER_1___" }, { 3, "String" }, { 4, "Line 1" } });
                t.Insert(trans, new Dictionary<int, object> { { 1, pdfId }, { 2, "___DEVICE_DISTANCE_TRANSMITTER_A___" }, { 3, "String" }, { 4, 12.5f } });
                // The id of the graphic row becomes the parent of the three value rows inserted
                // next.
                graphId = t.Insert(trans, new Dictionary<int, object> { { 1, pdfId }, { 2, "___DEVICE_RECT_GRAPHIC___" }, { 3, "List`1" }, { 4, "array" } });
                using PdfDataDeviceValues values = new();
                foreach (ushort point in new ushort[] { 1, 2, 3 })
                {
                    values.Insert(trans, new Dictionary<int, object> { { 1, graphId }, { 2, point } });
                }
            }
            BaseTable.DbConnection.EndTransaction(trans, true);
            using (PdfDataDevice t = new())
            {
                // The where values are SQL text; the placeholder and the report id together match
                // one row, so Update returns 1.
                Assert.Equal(1, t.Update(new Dictionary<int, object> { { (int)PdfDataDevice.COLUMNS.VALUE, "Customer" } },
                                         new Dictionary<int, string> { { (int)PdfDataDevice.COLUMNS.PLACEHOLDER, Database.Helper.GetStringValue("___CLIENT_CUSTOMER_1___") }, { (int)PdfDataDevice.COLUMNS.PDFID, pdfId.ToString() } }));
                DataTable table = t.GetDataTable($"select fieldname, fieldtype, fieldvalue from pdfdatadevice where pdfid = {pdfId} order by id");
                Assert.Equal("Customer", table.Rows[0]["fieldvalue"]);
                // ReportTemplate.ReadPdfData.cs reads the value back as text, the report parses it in the user's culture (ReportTemplate.CanvasPage.cs:267)
                CultureInfo culture = CultureInfo.CurrentCulture;
                // The culture is switched before ToString, so formatting and parsing both use
                // de-DE; the finally restores the earlier culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try { Assert.Equal(12.5f, Convert.ToSingle(table.Rows[1]["fieldvalue"].ToString())); }
                finally { CultureInfo.CurrentCulture = culture; }
                Assert.Equal(3L, Count("pdfdatadevicevalues", $"where pdfdatadeviceid = {graphId}"));
            }

            // The file list's join (ReportTemplate.DeviceReadingState.cs) and the PDF written (ReportTemplate.ToolbarAndPdf.cs)
            using (Pdf pdf = new())
            {
                string join = "select p.id, p.pdffile from pdf p, pdfdatacommon pdc where p.id = pdc.pdfid and pdc.wavfile = 'A200_1234_20260102030405.wav'";
                using (IDataReader reader = pdf.GetIDataReader(join))
                {
                    Assert.True(reader.Read());
                    Assert.Equal(pdfId, reader.GetInt64(0));
                    // Before a PDF is written, pdffile is null for the new report.
                    Assert.True(reader.IsDBNull(1));
                }
                Assert.Null(pdf.ExecuteScalar($"select pdffile from pdf where id = {pdfId}"));
                pdf.Update(new Dictionary<int, object> { { (int)Pdf.COLUMNS.PDFFILE, "report.pdf" }, { (int)Pdf.COLUMNS.PRINTED, DateTime.Now } },
                           new Dictionary<int, string> { { (int)Pdf.COLUMNS.ID, pdfId.ToString() } });
                // Without "p.id, " the first column of the join is pdffile, and its name comes
                // back without the table alias.
                Assert.Equal("pdffile", pdf.GetDataTable(join.Replace("p.id, ", "")).Columns[0].ColumnName);
                Assert.Equal("report.pdf", pdf.ExecuteScalar($"select pdffile from pdf where id = {pdfId}"));
            }
        }

        [Fact]
        public void RolledBackTransaction_LeavesNothing()
        {
            // The transaction is kept as object and cast for Insert, the form the rollback call
            // takes.
            object transaction = BaseTable.DbConnection.BeginTransaction();
            using (Pdf pdf = new())
            {
                pdf.Insert((DbTransaction)transaction, new Dictionary<int, object> { { 1, DateTime.Now } });
            }
            BaseTable.DbConnection.RollbackTransaction(transaction);

            // The rollback removed the only inserted row.
            Assert.Equal(0L, Count("pdf"));
            Assert.Equal(1L, CreateReport("next.wav")); // the connection takes a new transaction
        }

        [Fact]
        public void Delete_RemovesOnlyTheRowsOfItsWhereText()
        {
            long keep = CreateReport("keep.wav");
            long drop = CreateReport("drop.wav");
            using (PdfDataDevice t = new())
            {
                foreach (long id in new[] { keep, drop })
                {
                    // With a null transaction, each report gets one graphic row and one value row
                    // beneath it.
                    long deviceId = t.Insert(null, new Dictionary<int, object> { { 1, id }, { 2, "___DEVICE_RECT_GRAPHIC___" }, { 4, "array" } });
                    new PdfDataDeviceValues().Insert(null, new Dictionary<int, object> { { 1, deviceId }, { 2, 5 } });
                }
            }
            // Only keep gets a PDF file and a print time; key 0 of the where dictionary is the id.
            new Pdf().Update(new Dictionary<int, object> { { 2, "keep.pdf" }, { 3, DateTime.Now } }, new Dictionary<int, string> { { 0, keep.ToString() } });

            // ReportTemplate.ToolbarAndPdf.cs: a printed report is kept, the other one goes with its rows
            object transaction = BaseTable.DbConnection.BeginTransaction();
            foreach (long pdfId in new[] { keep, drop })
            {
                // The report row is deleted only when it has no PDF file or no print time. Only
                // when that removes a row are its value, device and common rows deleted, values
                // first through the subquery while their device rows still exist.
                if (new Pdf().Delete(transaction, $"where id = {pdfId} and (pdffile is null or printed is null)") > 0)
                {
                    new PdfDataDeviceValues().Delete(transaction, $"where pdfdatadeviceid in (select id from pdfdatadevice where pdfid = {pdfId})");
                    new PdfDataDevice().Delete(transaction, $"where pdfid = {pdfId}");
                    new PdfDataCommon().Delete(transaction, $"where pdfid = {pdfId}");
                }
            }
            BaseTable.DbConnection.CommitTransaction(transaction);

            // One row is left in each table, and every one belongs to keep.
            Assert.Equal(new long[] { 1, 1, 1, 1 }, new[] { "pdf", "pdfdatacommon", "pdfdatadevice", "pdfdatadevicevalues" }.Select(t => Count(t)));
            Assert.Equal(keep, (long)BaseTable.DbConnection.ExecuteScalar("select id from pdf"));
            Assert.Equal(keep, (long)BaseTable.DbConnection.ExecuteScalar("select pdfid from pdfdatacommon"));
            Assert.Equal(keep, (long)BaseTable.DbConnection.ExecuteScalar("select pdfid from pdfdatadevice"));
            Assert.Equal(1L, Count("pdfdatadevicevalues", "where pdfdatadeviceid in (select id from pdfdatadevice)"));
        }
    }
}
