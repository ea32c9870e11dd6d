/*
 * Loads, already in the constructor, every report that has a non-empty PDF file name together with
 * its device file, newest report id first. It binds them to the list as StoredPdf rows, each
 * starting unticked. OK closes with a true result whether or not anything is ticked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Lists the generated PDF reports (newest first); the user ticks the ones to open.
    /// </summary>
    public partial class SelectStoredPdfDlg : System.Windows.Window, IDisposable
    {
        public SelectStoredPdfDlg(string title, string iniFileUser)
        {
            InitializeComponent();
            Title = title;

            // "<> ''" also drops rows whose PDF file is null, because a comparison with null is
            // not true in SQL. Column 0 is the PDF file and column 1 the device file.
            string sql = string.Format("select p.{0}, pdc.{1} from {2} p, {3} pdc where p.{4} = pdc.{5} and p.{0} <> '' order by p.{4} desc",
                                       Pdf.Columns[Pdf.COLUMNS.PDFFILE],
                                       PdfDataCommon.Columns[PdfDataCommon.COLUMNS.WAVFILE],
                                       Pdf.TABLE_NAME,
                                       PdfDataCommon.TABLE_NAME,
                                       Pdf.Columns[Pdf.COLUMNS.ID],
                                       PdfDataCommon.Columns[PdfDataCommon.COLUMNS.PDFID]);

            List<StoredPdf> pdfs = new List<StoredPdf>();
            using (Pdf pdf = new Pdf())
            {
                foreach (DataRow row in pdf.GetDataTable(sql).Rows)
                {
                    // Database nulls become empty strings through Convert.ToString.
                    pdfs.Add(new StoredPdf { PdfFile = Convert.ToString(row[0]), WavFile = Convert.ToString(row[1]) });
                }
            }
            lvData.ItemsSource = pdfs;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public void Dispose()
        {
        }

        public class StoredPdf
        {
            /// <summary>
            /// Starts false for every row; it is the only per-row value that records the user's
            /// choice.
            /// </summary>
            public bool IsSelected { get; set; }
            public string PdfFile { get; set; }
            public string WavFile { get; set; }
        }
    }
}
