/*
 * Lists the properties of one read measurement as label/value rows. Each label is a string
 * resource looked up by key through Row, and OK closes the dialog with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window
{
    /// <summary>
    /// Shows the data of one read measurement and where to move it. comboBox_PathWhereToMoveFile
    /// carries the measurement in its Tag and stays empty: the data folder, the only place where
    /// the program finds stored measurements.
    /// </summary>
    public partial class MeasurementDataDlg : System.Windows.Window, IDisposable
    {
        public MeasurementDataDlg(WavAnalyzer wavAnalyzer)
        {
            InitializeComponent();
            // Only the file name is used for the title; the full path appears in the first row.
            Title = Path.GetFileName(wavAnalyzer.FileOfWav);
            comboBox_PathWhereToMoveFile.Tag = wavAnalyzer;

            List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>
            {
                Row("MeasurementDataDlg_File", wavAnalyzer.FileOfWav),
                Row("MeasurementDataDlg_SerialNr", wavAnalyzer.SerialNr),
                Row("MeasurementDataDlg_Start", wavAnalyzer.StartDateTime.ToString()),
                Row("MeasurementDataDlg_Duration", wavAnalyzer.DurationAsString),
                Row("MeasurementDataDlg_Transmitter1", string.Format("{0} / {1}", wavAnalyzer.Transmitter1_Latitude, wavAnalyzer.Transmitter1_Longitude))
            };
            // Only C200-style files have a second transmitter, so A200 gets no row for it.
            if (wavAnalyzer.TypeOfWav != WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
            {
                rows.Add(Row("MeasurementDataDlg_Transmitter2", string.Format("{0} / {1}", wavAnalyzer.Transmitter2_Latitude, wavAnalyzer.Transmitter2_Longitude)));
            }
            rows.Add(Row("MeasurementDataDlg_Comment", wavAnalyzer.Comment));
            lvData.ItemsSource = rows;
        }

        private KeyValuePair<string, string> Row(string key, string value)
        {
            // FindResource throws when a key is missing, and the cast requires the resource to be
            // a string.
            return new KeyValuePair<string, string>((string)FindResource(key), value);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public void Dispose()
        {
        }
    }
}
