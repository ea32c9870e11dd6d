/*
 * Collects the client's signature place and date through a modal dialog and pushes the result into
 * the canvas text block, the PdfDataCommon and Clients tables, the per-file variable dictionaries,
 * the main form text box and the empty-file template, in that order. Which tables and entries are
 * touched depends on whether the last selected file entry was already prepared by the user, which
 * is read from _Last_UC_FileWavEntry. A separate routine runs the WAV analyzer for one list view
 * item and turns its findings into a single progress result. The remaining mouse handlers forward
 * double-clicks or clicks to existing button and menu handlers and bold status bar items while
 * hovered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Maps.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using static Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    /// <summary>
    /// Interaction logic for ReportTemplate.xaml
    /// </summary>
    internal sealed partial class ReportTemplate : Window
    {
        /// <summary>
        /// Runs only when the first client key is positive and the dialog closes with true and a
        /// non-empty place. In the first-report case the order is canvas, two bulk updates, a
        /// place-and-date update, then the in-memory dictionaries; otherwise it is canvas and one
        /// row update by PdfId. Both cases then refresh _SignaturePlace, _SignatureDate, the main
        /// form text and _WavFileContentEmpty.
        /// </summary>
        private void btnSignaturePlaceDate_Click(object sender, RoutedEventArgs e)
        {
            #region Client aus DB

            // -1 stays in place when _DictOfClients is empty, so the check below skips the whole
            // handler.
            long clientId = -1;

            // Only the first key the enumeration yields is used; the break stops after one pass,
            // and the value is never read.
            foreach (var kvp in _DictOfClients)
            {
                clientId = kvp.Key;
                break;
            }

            #endregion

            // Zero, negative or missing ids open no dialog and change nothing.
            if (clientId > 0)
            {
                // The using block disposes the dialog after all the updates below, so its text box
                // and date picker can still be read throughout.
                using (InputSignaturePlaceDate wnd = new InputSignaturePlaceDate(false, Title))
                {
                    #region Optionen Fenster mit Button Aktion Datum und Ort der Unterschrift des Kunden FESTLEGEN konfigurieren

                    // Setting the owner keeps the modal dialog tied to this window.
                    wnd.Owner = this;

                    // The dialog is prefilled from the members that are written back further down,
                    // so reopening shows the last accepted values.
                    wnd.txtPlace.Text = _SignaturePlace;
                    wnd.datePicker.SelectedDate = _SignatureDate;

                    #endregion

                    // Any result other than true leaves the canvas, database and dictionaries
                    // untouched.
                    if (wnd.ShowDialog().Value == true)
                    {
                        // An empty place discards the whole input, even when only the date was
                        // changed.
                        if (string.IsNullOrEmpty(wnd.txtPlace.Text) == false)
                        {
                            #region Bestehendes TextBlock "Auftraggerber > Datum" mit den neu erfassten Daten in der PDF Vorlage aktualiseren

                            // Only the canvas child named tbClientSignatureLocationDate is
                            // changed, compared ignoring case; other text blocks keep their text.
                            foreach (var obj in canvasPage.Children)
                            {
                                // The full-name comparison matches exactly TextBlock, so a type
                                // derived from TextBlock would be passed over.
                                if (obj.GetType().FullName.Equals("System.Windows.Controls.TextBlock") == true)
                                {
                                    TextBlock tb = (TextBlock)obj;

                                    if (string.Compare(tb.Name, "tbClientSignatureLocationDate", true) == 0)
                                    {
                                        // The text is the place, a comma and a space, then the
                                        // date in the current culture's short format, e.g. "Hall,
                                        // " followed by the short date.
                                        tb.Text = string.Format("{0}, {1}", wnd.txtPlace.Text, wnd.datePicker.SelectedDate.Value.ToShortDateString());

                                        // Stops at the first match, so a second block with the
                                        // same name would keep its old text.
                                        break;
                                    }
                                }
                            }

                            #endregion

                            // With no selected entry the input counts as a first report, and the
                            // bulk updates below run.
                            bool firstReport = true;

                            if (_Last_UC_FileWavEntry != null)
                            {
                                #region Wurden bereits Signatur Details vom Benutzer erfasst oder handelt sich um die Erste Eingabe

                                // An entry already marked ready by the user switches to the
                                // narrower single-row update in the else branch below.
                                firstReport = _Last_UC_FileWavEntry.IsReadyByUser == false;

                                #endregion
                            }

                            // This block must run before the place-and-date update below, because
                            // that update matches rows against Clients locations, which this block
                            // rewrites.
                            if (firstReport == true)
                            {
                                #region Erste / Einzige Eingabe der Signatur Details zum Auftraggeber bei dieser Dateipfad Selektion

                                using (global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon pdfDataCommon = new
                                    global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon())
                                {
                                    // Overwrites the signature place only on rows whose PDF has no
                                    // PDFFILE yet and whose current place equals some client's
                                    // location, so rows already holding a different place are left
                                    // alone.
                                    string query =
                                        "update {0} set {1} = {2} where {3} in (select {4} from {5} where {6} is null) and {1} in (select {7} from {8})";
                                    // Slot {1} appears twice, once as the column being set and
                                    // once in the filter; the place value goes in as the text
                                    // returned by GetStringValue.
                                    query = string.Format(
                                        query,
                                        // {0}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.TABLE_NAME,
                                        // {1}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.Columns[
                                            global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.COLUMNS
                                            .CLIENT_SIGNATURE_PLACE],
                                        // {2}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper.GetStringValue(
                                            wnd.txtPlace.Text),
                                        // {3}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.Columns[
                                            global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.COLUMNS
                                            .PDFID],
                                        // {4}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.Columns[global::Jalnolin
                                            .EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.COLUMNS.ID],
                                        // {5}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.TABLE_NAME,
                                        // {6}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.Columns[global::Jalnolin
                                            .EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.COLUMNS.PDFFILE],
                                        // {7}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.Columns[global::Jalnolin
                                            .EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.COLUMNS.LOCATION],
                                        // {8}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.TABLE_NAME
                                    );

                                    // This update must precede the Clients update: the subquery
                                    // compares with the old client locations, and once LOCATION is
                                    // rewritten it would only match the new place.
                                    pdfDataCommon.ExecuteNonQuery(query);
                                }

                                using (global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients clients = new
                                    global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients())
                                {
                                    // The statement has no WHERE clause, so LOCATION is set to the
                                    // new place on every Clients row, not only on the client found
                                    // above.
                                    string query = string.Format(
                                        "update {0} set {1} = {2}",
                                        // {0}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.TABLE_NAME,
                                        // {1}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.Columns[global::Jalnolin
                                            .EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.COLUMNS.LOCATION],
                                        // {2}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper.GetStringValue(
                                            wnd.txtPlace.Text)
                                    );

                                    // After this, "select LOCATION from Clients" yields the new
                                    // place, which the next update relies on to pick up the rows
                                    // changed above.
                                    clients.ExecuteNonQuery(query);
                                }
                                #endregion
                            }

                            if (firstReport == true)
                            {
                                #region Update vom Report mit neu per Label - Doppelklick Interaktion - zugewiesenen Wert "Ort der Unterschrift des Auftraggebers"

                                // The fragment opens a parenthesis that the format string closes
                                // after the subselect with "))"; the leading space is needed
                                // because the format string has "where{5}" with no space.
                                string queryPdfDataCommonPdfIdPart = string.Format(
                                    " ({0}",
                                    // {0}
                                    global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.Columns[
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.COLUMNS
                                        .PDFID]);

                                // Without a selected entry only rows of PDFs with no PDFFILE are
                                // matched.
                                if (_Last_UC_FileWavEntry != null)
                                {
                                    if (_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName) == true)
                                    {
                                        // With PdfId 17 the condition reads "(PDFID = 17 or PDFID
                                        // in (select ID from Pdf where PDFFILE is null))", so the
                                        // selected file's rows are included even when its PDF file
                                        // already exists.
                                        queryPdfDataCommonPdfIdPart = string.Format(
                                            " ({0} = {1} or {0}",
                                            // {0}
                                            global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.Columns[
                                                global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                    .COLUMNS.PDFID],
                                            // {1}
                                            _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].PdfId);
                                    }
                                }

                                using (global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                           pdfDataCommon = new
                                               global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon())
                                {
                                    // Sets place and date together on matched rows whose place is
                                    // null, empty, or any Clients location; since Clients now
                                    // holds the new place, the rows rewritten above also get the
                                    // new date.
                                    string query =
                                        "update {0} set {1} = {2}, {3} = {4} where{5} in (select {6} from {7} where {8} is null)) and ({1} is null or {1} = {9} or {1} in (select {10} from {11}))";
                                    query = string.Format(
                                        query,
                                        // {0}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.TABLE_NAME,
                                        // {1}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.Columns[
                                            global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                .COLUMNS.CLIENT_SIGNATURE_PLACE],
                                        // {2}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper.GetStringValue(
                                            wnd.txtPlace.Text),
                                        // {3}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon.Columns[
                                            global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                .COLUMNS.CLIENT_SIGNATURE_DATE],
                                        // {4}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper.GenerateDateTimeValue(
                                            wnd.datePicker.SelectedDate.Value),
                                        // {5}
                                        queryPdfDataCommonPdfIdPart,
                                        // {6}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.Columns[global::Jalnolin
                                            .EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.COLUMNS.ID],
                                        // {7}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.TABLE_NAME,
                                        // {8}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.Columns[global::Jalnolin
                                            .EA20.Storage.USB.Transfer.Library.Database.Tables.Pdf.COLUMNS.PDFFILE],
                                        // {9}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper.GetStringValue(string
                                            .Empty),
                                        // {10}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.Columns[global::Jalnolin
                                            .EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.COLUMNS.LOCATION],
                                        // {11}
                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.TABLE_NAME
                                    );

                                    // ExecuteScalar is used to run an UPDATE; whatever it returns
                                    // is ignored.
                                    pdfDataCommon.ExecuteScalar(query);
                                }
                                #endregion
                            }

                            // This in-memory pass mirrors the database change so that files not
                            // yet accepted produce the new place and date when their placeholders
                            // are filled.
                            if (firstReport == true)
                            {
                                #region Update der noch nicht vom Benutzer aufbereitet gewesenen Eintr{ge in _DictOfWavFileContent mit dem neu erfassten Wert - wenn kein anderer Wert vorhanden ist

                                // A null dictionary skips the in-memory update; the database
                                // changes above have already been made.
                                if (_DictOfWavFileContent != null)
                                {
                                    if (_Last_UC_FileWavEntry != null)
                                    {
                                        // The selected file's placeholders are replaced whether or
                                        // not its map was accepted; the loop below covers the
                                        // other files.
                                        if (_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName) == true)
                                        {
                                            // Only placeholders that already exist are
                                            // overwritten; missing keys are not added.
                                            if (_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent
                                                    .ContainsKey("___REPORT_SIGNATURE_PLACE___") == true)
                                            {
                                                _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName]
                                                        .DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] =
                                                    wnd.txtPlace.Text;
                                            }

                                            if (_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent
                                                    .ContainsKey("___REPORT_SIGNATURE_DATE___") == true)
                                            {
                                                // The date is stored as text in the current
                                                // culture's short format, the same form used on the
                                                // canvas.
                                                _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName]
                                                        .DictOfVariableContent["___REPORT_SIGNATURE_DATE___"] =
                                                    wnd.datePicker.SelectedDate.Value.ToShortDateString();
                                            }
                                        }
                                    }

                                    // Entries whose map viewer was accepted by the user keep their
                                    // values, apart from the selected entry handled just above.
                                    foreach (var kvp in _DictOfWavFileContent)
                                    {
                                        #region Ist die Karte vom Benutzer nicht ber{chtigt

                                        // An accepted map means the entry's placeholders are left
                                        // unchanged here.
                                        if (kvp.Value.MapViewerAcceptedByUser == false)
                                        {
                                            #region Die noch vorhandenen Unterschriften Platzhalter mit dem Benutzereingabewert pflegen

                                            if (kvp.Value.DictOfVariableContent
                                                    .ContainsKey("___REPORT_SIGNATURE_PLACE___") == true)
                                            {
                                                // Existing values are replaced unconditionally, even
                                                // if they hold a place entered earlier.
                                                kvp.Value.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] =
                                                    wnd.txtPlace.Text;
                                            }

                                            if (kvp.Value.DictOfVariableContent
                                                    .ContainsKey("___REPORT_SIGNATURE_DATE___") == true)
                                            {
                                                kvp.Value.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"] =
                                                    wnd.datePicker.SelectedDate.Value.ToShortDateString();
                                            }

                                            #endregion
                                        }
                                        #endregion
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                #region Eintrag muss nur f{r den entsprechenden Sender angepasst werden - Update vom Report mit neu per Label - Doppelklick Interaktion - zugewiesenen Wert "Ort der Unterschrift des Auftraggebers"

                                // In this branch only the selected file's PdfDataCommon rows
                                // change; Clients, other files and the in-memory dictionaries are
                                // not touched.
                                if (_Last_UC_FileWavEntry != null)
                                {
                                    // A file name missing from _DictOfWavFileContent means no
                                    // database change, though the canvas was already updated.
                                    if (_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName) == true)
                                    {
                                        using (global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                   pdfDataCommon = new
                                                       global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
                                                               .PdfDataCommon())
                                        {
                                            // Matching by PDFID alone updates the row regardless
                                            // of its current place or whether a PDF file exists.
                                            string query =
                                                "update {0} set {1} = {2}, {3} = {4} where {5} = {6}";
                                            query = string.Format(
                                                query,
                                                // {0}
                                                global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                    .TABLE_NAME,
                                                // {1}
                                                global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                    .Columns[
                                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
                                                            .PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_PLACE],
                                                // {2}
                                                global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper.GetStringValue(
                                                    wnd.txtPlace.Text),
                                                // {3}
                                                global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                    .Columns[
                                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
                                                            .PdfDataCommon.COLUMNS.CLIENT_SIGNATURE_DATE],
                                                // {4}
                                                global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper
                                                    .GenerateDateTimeValue(
                                                        wnd.datePicker.SelectedDate.Value),
                                                // {5}
                                                global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.PdfDataCommon
                                                    .Columns[
                                                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables
                                                            .PdfDataCommon.COLUMNS.PDFID],
                                                // {6}
                                                _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].PdfId
                                            );

                                            // As above, the scalar result of this UPDATE is
                                            // discarded.
                                            pdfDataCommon.ExecuteScalar(query);
                                        }
                                    }
                                }
                                #endregion
                            }

                            #region Eingegebene Werte in den dem Benutzer zur Verfuegung stehenden membern update

                            // These members prefill the dialog the next time it opens and feed the
                            // main form text below.
                            _SignaturePlace = wnd.txtPlace.Text;
                            _SignatureDate = wnd.datePicker.SelectedDate.Value;

                            #endregion

                            #region Anzeige im Hauptformular ebenfalls aktualiseren

                            // Uses the same "place, short date" pattern as the canvas text block,
                            // so both show identical text.
                            txtClientSignatureLocationDate.Text =
                                string.Format("{0}, {1}", _SignaturePlace, _SignatureDate.ToShortDateString());


                            #endregion

                            // Runs in both branches, so the template used when no valid file is
                            // selected always carries the latest place and date.
                            if (_WavFileContentEmpty != null)
                            {
                                #region BugFix: Update f{r den Fall, das ohne gl{ltiges File die Bearbeitung des Hauptfomulars beendet wird, so wird der Initwert aus _WavFileContentEmpty benutzt

                                // As with the file entries, only existing placeholder keys are
                                // replaced.
                                if (_WavFileContentEmpty.DictOfVariableContent.ContainsKey("___REPORT_SIGNATURE_PLACE___") ==
                                    true)
                                {
                                    _WavFileContentEmpty.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"] =
                                        _SignaturePlace;
                                }

                                if (_WavFileContentEmpty.DictOfVariableContent.ContainsKey("___REPORT_SIGNATURE_DATE___") ==
                                    true)
                                {
                                    _WavFileContentEmpty.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"] =
                                        _SignatureDate.ToShortDateString();
                                }

                                #endregion
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Analyzes the WAV file at Path combined with File and stores one outcome in
        /// ProgressResult, checked in this order: exception, missing structure, zero serial number,
        /// GPS flag, then zero transmitter coordinates. A TypeOfWav other than A200 or TYPE_200
        /// that passes the first checks gets no new result and keeps the earlier value. Every path
        /// ends by completing the progress bar.
        /// </summary>
        private void AddFileItems(ConnectedDevicesDlg.LvFileItem lvFileItem)
        {
            // A null MapProvider in the ini values falls back to GOOGLE.
            lvFileItem.WavAnalyzer = new global::Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer(
                App.IniFileValues.MapProvider == null
                    ? global::Jalnolin.EA20.Storage.USB.Transfer.Library.Tools.IniFile.MAP_PROVIDER.GOOGLE
                    : App.IniFileValues.MapProvider.Value, Path.Combine(lvFileItem.Path, lvFileItem.File));

            // Analyze must run before any analyzer property is read; an exception it records takes
            // priority over every other result.
            lvFileItem.WavAnalyzer.Analyze();
            if (lvFileItem.WavAnalyzer.LastException != null)
            {
                lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT
                    .EXCEPTION;
            }
            else
            {
                // A missing structure or header stops further checks, so serial and GPS are never
                // read.
                if (lvFileItem.WavAnalyzer.Structure == null || lvFileItem.WavAnalyzer.Structure.WavStructure_Header == null)
                {
                    lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT
                        .STRUCTURE_IS_NULL;
                }
                else
                {
                    // The structure check uses Structure.TypeOfWav, while the GPS checks below use
                    // the analyzer's own TypeOfWav.
                    if (lvFileItem.WavAnalyzer.Structure.TypeOfWav ==
                        global::Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                    {
                        // An A200 file needs both its Data and FFT blocks.
                        if (lvFileItem.WavAnalyzer.Structure.WavStructure_A200.Data == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_A200.FFT == null)
                        {
                            lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT
                                .STRUCTURE_IS_NULL;
                        }
                    }
                    else if (lvFileItem.WavAnalyzer.Structure.TypeOfWav ==
                             global::Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.TYPE_200)
                    {
                        // A TYPE_200 file needs all eighteen chunks: PCI0, SPC0 to SPC3 and item
                        // chunks 1 to 13; any single missing chunk marks the structure as null.
                        if (lvFileItem.WavAnalyzer.Structure.WavStructure_C200_PCI0_Chunk == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_SPC0_Chunk == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_SPC1_Chunk == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_SPC2_Chunk == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_SPC3_Chunk == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk1 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk2 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk3 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk4 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk5 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk6 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk7 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk8 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk9 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk10 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk11 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk12 == null ||
                            lvFileItem.WavAnalyzer.Structure.WavStructure_C200_ItemChunk13 == null)
                        {
                            lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT
                                .STRUCTURE_IS_NULL;
                        }
                    }

                    // The comparison reads the value set just above; if the item arrived already
                    // holding STRUCTURE_IS_NULL, the serial and GPS checks are skipped as well.
                    if (lvFileItem.ProgressResult !=
                        global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT.STRUCTURE_IS_NULL)
                    {
                        // A zero SerialNo counts as not set, and SerialNr is then left unchanged
                        // on the item.
                        if (lvFileItem.WavAnalyzer.SerialNo == 0)
                        {
                            lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT
                                .SERIALNO_NOT_SET;
                        }
                        else
                        {
                            lvFileItem.SerialNr = lvFileItem.WavAnalyzer.SerialNr;

                            // The analyzer's own GPS flag is checked before the coordinate checks
                            // below.
                            if (lvFileItem.WavAnalyzer.IsGpsNotSet)
                            {
                                lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT
                                    .GPS_NOT_SET;
                            }
                            else
                            {
                                if (lvFileItem.WavAnalyzer.TypeOfWav ==
                                    global::Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
                                {
                                    // Both coordinates must be exactly zero to count as missing;
                                    // latitude 0 with longitude 8.5 counts as set.
                                    if (lvFileItem.WavAnalyzer.Transmitter1_Latitude == 0
                                        && lvFileItem.WavAnalyzer.Transmitter1_Longitude == 0
                                       )
                                    {
                                        // Either command-line switch turns missing GPS into OK,
                                        // but LatLon_SenderA is then not assigned.
                                        if (App.ArgsContains("-ignoreMissingGPS") || App.ArgsContains("-iGPS"))
                                        {
                                            lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC
                                                .FileWavEntry.PROGRESS_RESULT.OK;
                                        }
                                        else
                                        {
                                            lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC
                                                .FileWavEntry.PROGRESS_RESULT.GPS_NOT_SET;
                                        }
                                    }
                                    else
                                    {
                                        #region Gear List View Item auf den jeweiligen Wert aufsetzen

                                        // The coordinates are stored only in this OK path, so
                                        // callers cannot rely on LatLon_SenderA for items accepted
                                        // by the switch.
                                        lvFileItem.LatLon_SenderA = new LatLon(
                                            lvFileItem.WavAnalyzer.Transmitter1_Latitude,
                                            lvFileItem.WavAnalyzer.Transmitter1_Longitude);
                                        lvFileItem.ProgressResult =
                                            global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT.OK;
                                        #endregion
                                    }
                                }
                                else if (lvFileItem.WavAnalyzer.TypeOfWav ==
                                         global::Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV
                                             .TYPE_200)
                                {
                                    // TYPE_200 needs both transmitters; either one at exactly (0,
                                    // 0) counts as missing GPS.
                                    if ((lvFileItem.WavAnalyzer.Transmitter1_Latitude == 0 && lvFileItem.WavAnalyzer.Transmitter1_Longitude == 0)
                                        || (lvFileItem.WavAnalyzer.Transmitter2_Latitude == 0
                                            &&
                                            lvFileItem.WavAnalyzer.Transmitter2_Longitude == 0))
                                    {
                                        // The same switches apply here, again leaving both sender
                                        // coordinates unassigned.
                                        if (App.ArgsContains("-ignoreMissingGPS") || App.ArgsContains("-iGPS"))
                                        {
                                            lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC
                                                .FileWavEntry.PROGRESS_RESULT.OK;
                                        }
                                        else
                                        {
                                            lvFileItem.ProgressResult = global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC
                                                .FileWavEntry.PROGRESS_RESULT.GPS_NOT_SET;
                                        }
                                    }
                                    else
                                    {
                                        #region Gear List View Item auf den jeweiligen Wert aufsetzen

                                        // Sender A comes from transmitter 1 and sender B from
                                        // transmitter 2.
                                        lvFileItem.LatLon_SenderA = new LatLon(lvFileItem.WavAnalyzer.Transmitter1_Latitude,
                                            lvFileItem.WavAnalyzer.Transmitter1_Longitude);
                                        lvFileItem.LatLon_SenderB = new LatLon(lvFileItem.WavAnalyzer.Transmitter2_Latitude,
                                            lvFileItem.WavAnalyzer.Transmitter2_Longitude);

                                        lvFileItem.ProgressResult =
                                            global::Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry.PROGRESS_RESULT.OK;
                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs for every outcome, including an exception: the bar jumps to its maximum and
            // stops being indeterminate.
            lvFileItem.ProgressValue = lvFileItem.ProgressMax;
            lvFileItem.IsIndeterminate = false;

            // The result indicator replaces the progress bar once analysis ends.
            lvFileItem.ProgressResultVisibility = Visibility.Visible;
            lvFileItem.ProgressVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// A double-click on the logo border acts like the logo button; single clicks pass on.
        /// </summary>
        private void borderImageLogo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // Handled stops the double-click from routing further once the button handler has
                // run.
                btnLogo_Click(btnLogo, new RoutedEventArgs(e.RoutedEvent));
                e.Handled = true;
            }
        }


        /// <summary>
        /// The language item reacts to no click.
        /// </summary>
        private void statusBarItemTextBlockLanguage_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Hovering the language item does not bold it, though leaving it still resets the weight.
        /// </summary>
        private void statusBarItemTextBlockLanguage_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void statusBarItemTextBlockLanguage_MouseLeave(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockLanguage.FontWeight = FontWeights.Regular;
        }

        /// <summary>
        /// A double-click on the unit system item opens the same handler as the Tools Options menu.
        /// </summary>
        private void statusBarItemTextBlockUnitSystem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                menuToolsOptions_Click(menuToolsOptions, new RoutedEventArgs(e.RoutedEvent));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Bold while hovered; the matching leave handler restores the regular weight.
        /// </summary>
        private void statusBarItemTextBlockUnitSystem_MouseEnter(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockUnitSystem.FontWeight = FontWeights.Bold;
        }

        private void statusBarItemTextBlockUnitSystem_MouseLeave(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockUnitSystem.FontWeight = FontWeights.Regular;
        }


        /// <summary>
        /// The graphics-filled item also routes its double-click to the Tools Options handler.
        /// </summary>
        private void statusBarItemTextBlockGraphicsFilled_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                menuToolsOptions_Click(menuToolsOptions, new RoutedEventArgs(e.RoutedEvent));
                e.Handled = true;
            }
        }

        private void statusBarItemTextBlockGraphicsFilled_MouseEnter(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockGraphicsFilled.FontWeight = FontWeights.Bold;
        }

        private void statusBarItemTextBlockGraphicsFilled_MouseLeave(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockGraphicsFilled.FontWeight = FontWeights.Regular;
        }

        /// <summary>
        /// A double-click on the geo location item runs the geo location menu handler.
        /// </summary>
        private void statusBarItemTextBlockGeoLocation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                menuDataGeoLocation_Click(menuDataGeoLocation, new RoutedEventArgs(e.RoutedEvent));
                e.Handled = true;
            }
        }

        private void statusBarItemTextBlockGeoLocation_MouseEnter(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockGeoLocation.FontWeight = FontWeights.Bold;
        }

        private void statusBarItemTextBlockGeoLocation_MouseLeave(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockGeoLocation.FontWeight = FontWeights.Regular;
        }

        /// <summary>
        /// A double-click on the customer item runs the customers button handler.
        /// </summary>
        private void statusBarItemTextBlockCustomer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                btnCustomers_Click(btnCustomers, new RoutedEventArgs(e.RoutedEvent));
                e.Handled = true;
            }
        }

        private void statusBarItemTextBlockCustomer_MouseEnter(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockCustomer.FontWeight = FontWeights.Bold;
        }

        private void statusBarItemTextBlockCustomer_MouseLeave(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockCustomer.FontWeight = FontWeights.Regular;
        }

        /// <summary>
        /// The map provider item reacts to no click and no hover.
        /// </summary>
        private void statusBarItemTextBlockMapProvider_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void statusBarItemTextBlockMapProvider_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void statusBarItemTextBlockMapProvider_MouseLeave(object sender, MouseEventArgs e)
        {
            statusBarItemTextBlockMapProvider.FontWeight = FontWeights.Regular;
        }

        /// <summary>
        /// The arguments carry no routed event, and the double-click is not marked handled.
        /// </summary>
        private void txtClientAddressOfSender_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnAddressOfSender_Click(btnAddressOfSender, new RoutedEventArgs());
        }

        /// <summary>
        /// The watermark reacts to a single release of the left button, not only to a double-click.
        /// </summary>
        private void txtClientAddressOfSenderWaterMark_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 0)
            {
                btnAddressOfSender_Click(btnAddressOfSender, new RoutedEventArgs());
                e.Handled = true;
            }
        }

        /// <summary>
        /// A double-click on the customer text opens the same customers handler as the status bar
        /// item.
        /// </summary>
        private void txtClientCustomer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnCustomers_Click(btnCustomers, new RoutedEventArgs());
        }

        /// <summary>
        /// The notice text needs a double-click to run the report notice handler.
        /// </summary>
        private void txtReportNotice_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                btnReportNotice_Click(btnReportNotice, new RoutedEventArgs(e.RoutedEvent));
                e.Handled = true;
            }
        }

        /// <summary>
        /// A single click on the signature watermark opens the place and date dialog through the
        /// button handler above.
        /// </summary>
        private void txtClientSignatureLocationDateWaterMark_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 0)
            {
                btnSignaturePlaceDate_Click(btnSignaturePlaceDate, new RoutedEventArgs());
                e.Handled = true;
            }
        }

        /// <summary>
        /// ClickCount is checked again so that only a count of exactly two opens the dialog.
        /// </summary>
        private void txtClientSignatureLocationDate_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                btnSignaturePlaceDate_Click(btnSignaturePlaceDate, new RoutedEventArgs(e.RoutedEvent));
                e.Handled = true;
            }
        }
    }
}
