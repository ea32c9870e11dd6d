/*
 * Queries every stored measurement joined with its report row, newest report id first, and binds
 * the rows to the list as MeasurementFile items. For each row it asks the subscriber of
 * AskWavFileIsOpenEvent whether that device file is already open. A row counts as finished when
 * its report has a PDF file name. OK closes the dialog only while at least one row is selected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Lists the measurements stored in the database (newest first) and marks the ones that are
    /// open in the main window.
    /// </summary>
    public partial class SelectMeasurementToOpenDlg : System.Windows.Window, IDisposable
    {
        /// <summary>
        /// Returns true when the named device file is currently open; with no subscriber every row
        /// is shown as not open.
        /// </summary>
        public delegate bool AskWavFileIsOpenHandler(string wavFileName);

        public event AskWavFileIsOpenHandler AskWavFileIsOpenEvent;

        public SelectMeasurementToOpenDlg(string title, string iniFileUser)
        {
            InitializeComponent();
            Title = title;
        }

        // The event is subscribed after the constructor, so the list is filled here.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The selected columns are, in order, device file, report id, PDF file and serial
            // number, and the reading loop below depends on that order. The join keeps only
            // reports that have a common-data row.
            string sql = string.Format("select pdc.{0}, p.{1}, p.{2}, pdc.{3} from {4} p, {5} pdc where p.{1} = pdc.{6} order by p.{1} desc",
                                       PdfDataCommon.Columns[PdfDataCommon.COLUMNS.WAVFILE],
                                       Pdf.Columns[Pdf.COLUMNS.ID],
                                       Pdf.Columns[Pdf.COLUMNS.PDFFILE],
                                       PdfDataCommon.Columns[PdfDataCommon.COLUMNS.SERIALNO],
                                       Pdf.TABLE_NAME,
                                       PdfDataCommon.TABLE_NAME,
                                       PdfDataCommon.Columns[PdfDataCommon.COLUMNS.PDFID]);

            List<MeasurementFile> files = new List<MeasurementFile>();
            using (Pdf pdf = new Pdf())
            {
                foreach (DataRow row in pdf.GetDataTable(sql).Rows)
                {
                    // Convert.ToString turns a database null into an empty string, so WavFile and
                    // SerialNr are never null and a null PDF name makes IsFinished false.
                    string wavFile = Convert.ToString(row[0]);
                    files.Add(new MeasurementFile
                    {
                        WavFile = wavFile,
                        PdfId = Convert.ToInt64(row[1]),
                        IsFinished = !string.IsNullOrEmpty(Convert.ToString(row[2])),
                        SerialNr = Convert.ToString(row[3]),
                        IsOpen = AskWavFileIsOpenEvent != null && AskWavFileIsOpenEvent(wavFile)
                    });
                }
            }
            // The list shows the rows in query order, newest report first.
            lvData.ItemsSource = files;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the click does nothing and the dialog stays open.
            if (lvData.SelectedItems.Count > 0)
            {
                DialogResult = true;
            }
        }

        public void Dispose()
        {
        }

        public class MeasurementFile
        {
            /// <summary>The file name in the data folder's Files folder.</summary>
            public string WavFile { get; set; }
            /// <summary>
            /// The id of the report row, which also decides the order of the list.
            /// </summary>
            public long PdfId { get; set; }
            /// <summary>A PDF has been generated.</summary>
            public bool IsFinished { get; set; }
            public string SerialNr { get; set; }
            /// <summary>
            /// Filled from AskWavFileIsOpenEvent when the list is loaded and not updated
            /// afterwards.
            /// </summary>
            public bool IsOpen { get; set; }
        }
    }
}
