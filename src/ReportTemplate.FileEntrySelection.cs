/*
 * Handles the per-recording entries in the report window's file list: opening a recording's PDF,
 * selecting an entry, and closing or deleting it. Selection stores the chosen entry in
 * _Last_UC_FileWavEntry, and the later handlers act on that entry. Both dictionaries are keyed by
 * the WAV's file name without its folder. Selection reads the parsed content to decide which
 * toolbar and status-bar controls are enabled. Removal detaches the entry's event handlers and
 * clears it from the dictionaries and the panel.
 */
using Jalnolin.EA20.Storage.USB.Transfer.Library;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Customers;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using UC = Jalnolin.EA20.Storage.USB.Transfer.Report.UC;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    using Helper = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper;
	internal sealed partial class ReportTemplate : Window
	{
		#region --- wav file entries ---

		/// <summary>
		/// Shows the PDF for one recording. A recording whose parsed content is marked as reopened
		/// gets a new PDF through the Generate PDF button handler. Otherwise the PDF path stored in
		/// the database is opened. Any exception is shown in a message box.
		/// </summary>
		private void ucFileWavEntry_UC_Pdf(FileWavEntry uc_FileWavEntry)
		{
			try
			{
				if (uc_FileWavEntry != null && !string.IsNullOrEmpty(uc_FileWavEntry.FileOfWav))
				{
					// The dictionary key is the bare file name, so the full path is reduced with
					// Path.GetFileName before the lookup.
					if (_DictOfWavFileContent.ContainsKey(Path.GetFileName(uc_FileWavEntry.FileOfWav)))
					{
						if (_DictOfWavFileContent[Path.GetFileName(uc_FileWavEntry.FileOfWav)].IsReopened)
						{
							tbGeneratePdf_Click(tbGeneratePdf, new RoutedEventArgs());
							return;
						}
					}
				}

				string filePdf = string.Empty;
				using (Pdf tblObj = new Pdf())
				{
					// Joins the Pdf table with PdfDataCommon on the PDF id and filters on the WAV
					// file name. This finds the PDF file recorded for that recording.
					string dbSql = string.Format
					(
						"select p.{0} from {1} p, {2} pdc where p.{3} = pdc.{4} and pdc.{5} = {6}",
						Pdf.Columns[Pdf.COLUMNS.PDFFILE], Pdf.TABLE_NAME, PdfDataCommon.TABLE_NAME,
						Pdf.Columns[Pdf.COLUMNS.ID], PdfDataCommon.Columns[PdfDataCommon.COLUMNS.PDFID], PdfDataCommon.Columns[PdfDataCommon.COLUMNS.WAVFILE], Helper.GetStringValue(Path.GetFileName(uc_FileWavEntry.FileOfWav))
					);
					using (DataTable dataTable = tblObj.GetDataTable(dbSql))
					{
						// Only the first matching row is used. With no rows, filePdf stays empty
						// and the "not found" message is shown.
						foreach (DataRow dataRow in dataTable.Rows)
                        {
							filePdf = dataRow[Pdf.Columns[Pdf.COLUMNS.PDFFILE]].ToString();
							break;
						}
					}
				};
				// The database path is also checked on disk, because a stored path can point to a
				// file that no longer exists.
				if (!string.IsNullOrEmpty(filePdf) && File.Exists(filePdf))
				{
					// UseShellExecute opens the PDF with the application the system has registered
					// for that file type. Disposing the Process object afterwards only releases
					// the handle and leaves the viewer running.
					using (Process process = new Process
					{
						StartInfo = new ProcessStartInfo()
						{
							FileName = filePdf, UseShellExecute = true,
							WindowStyle = ProcessWindowStyle.Maximized
						}
					})
					{
						process.Start();
					}
				}
				else
				{
					MessageBox.Show(this, "PDF file not found!", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// Makes uc_FileWavEntry the current selection, or clears the selection when it is null. It
		/// also refreshes the page preview, the map and the toolbar state to match.
		/// </summary>
		private void ucFileWavEntry_UC_Selected(FileWavEntry uc_FileWavEntry, bool showMap, bool highlightPdfValues)
		{
			// WPF treats an underscore in Label content as an access-key marker, so each "_" is
			// doubled to show it literally. For a null entry the ?. yields null and the label
			// reads "Tag: ".
			labelPreviewMaps.Content = $"{labelPreviewMaps.Tag.ToString()}{string.Format(": {0}", uc_FileWavEntry?.FileOfWav_FileName.Replace("_", "__"))}";
			SetCustomerValues(_DefaultCustomer);

			// The previous entry loses its highlight unless the same file is selected again.
			// Reselecting the same file keeps its highlight, because it stays the current entry.
			if (_Last_UC_FileWavEntry != null)
			{
				if (uc_FileWavEntry == null)
				{
					_Last_UC_FileWavEntry.SetBackground(FILE_NOT_SELECTED_BACKGROUND);
				}
				else
				{
					if (!uc_FileWavEntry.FileOfWav.Equals(_Last_UC_FileWavEntry.FileOfWav))
					{
						_Last_UC_FileWavEntry.SetBackground(FILE_NOT_SELECTED_BACKGROUND);
					}
				}
			}

			_Last_UC_FileWavEntry = uc_FileWavEntry;
			// A file with no parsed content gets the default preview rather than a type-specific
			// one.
			if (_Last_UC_FileWavEntry != null && _DictOfWavFileContent != null && _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
			{
				GeneratePagePreview(_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].TypeOfWav);
			}
			else
			{
				GeneratePagePreview();
			}

			// Cleared first so a map string from the previous selection cannot remain after
			// switching. Without a ___DEVICE_RECT_MAP___ value the Tag stays null and Generate PDF
			// stays disabled.
			imageMapCanvasPageHidden.Tag = null;
			if (_Last_UC_FileWavEntry != null && _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
			{
				// For A200 recordings the unit-system and filled-graphics switches are disabled.
				// All other types enable them.
				if (_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].TypeOfWav == WavStructure.TYPE_OF_WAV.A200)
				{
					statusBarItemUnitSystem.IsEnabled = false;
					statusBarItemGraphicsFilled.IsEnabled = false;
				}
				else
				{
					statusBarItemUnitSystem.IsEnabled = true;
					statusBarItemGraphicsFilled.IsEnabled = true;
				}

				tbMeasurementPlayWav.IsEnabled = _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].WavAnalyzer.HasPlayableWav;
				tbGeneratePdf.IsEnabled = false;

				if (_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent.ContainsKey("___DEVICE_RECT_MAP___") &&
					(_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___DEVICE_RECT_MAP___"] != null &&
					!string.IsNullOrEmpty(_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___DEVICE_RECT_MAP___"].ToString())))
                {
					imageMapCanvasPageHidden.Tag = _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___DEVICE_RECT_MAP___"].ToString();
					tbGeneratePdf.IsEnabled = true;
				}
			}
			// With showMap set, map errors are caught and shown here. With NO_DIALOG, any
			// exception from GenerateMap goes to the caller.
			if (showMap)
			{
				try
                {
					GenerateMap(GENERATE_MAP_STATE.DO_NOT_SHOW_DIALOG);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}

				// Calls the mouse-enter handler directly so the PDF values are highlighted as if
				// the pointer were over the entry.
				if (highlightPdfValues)
                {
					ucFileWavEntry_UC_MouseEnter(uc_FileWavEntry);
				}
			}
			else
			{
				GenerateMap(GENERATE_MAP_STATE.NO_DIALOG);
			}
		}

		/// <summary>
		/// Closes the selected recording: detaches its event handlers, drops it from both
		/// dictionaries and the file list, and with doDeleteFile deletes every file in its folder
		/// with the WAV's base name and any extension. Returns false when nothing is selected or an
		/// exception occurs.
		/// </summary>
		private bool RemoveFileUI(bool doDeleteFile)
		{
			bool result = false;
			if (_Last_UC_FileWavEntry == null)
			{
				return result;
			}

			try
			{
				// The buttons that act on the current entry are disabled before anything is
				// removed, so they are already off if a later step throws.
				tbMeasurementPlayWav.IsEnabled = false;
				tbMeasurementEdit.IsEnabled = false;
				tbMeasurementCloseFile.IsEnabled = false;
				tbGeneratePdf.IsEnabled = false;

				if (_DictOfUcFileWavEntry.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
				{
					// Unsubscribing all eight handlers means the removed control can no longer
					// call back into this window.
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_Ask_Selected -= new FileWavEntry.UC_Ask_Selected_EventHandler(ucFileWavEntry_UC_Ask_Selected);
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_CloseFile -= new FileWavEntry.UC_CloseFile_EventHandler(ucFileWavEntry_UC_CloseFile);
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_Map -= new FileWavEntry.UC_Map_EventHandler(ucFileWavEntry_UC_Map);
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_MouseEnter -= new FileWavEntry.UC_MouseEnter_EventHandler(ucFileWavEntry_UC_MouseEnter);
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_MouseLeave -= new FileWavEntry.UC_MouseLeave_EventHandler(ucFileWavEntry_UC_MouseLeave);
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_PlayWav -= new FileWavEntry.UC_PlayWav_EventHandler(ucFileWavEntry_UC_PlayWav);
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_Pdf -= new FileWavEntry.UC_Pdf_EventHandler(ucFileWavEntry_UC_Pdf);
					_DictOfUcFileWavEntry[_Last_UC_FileWavEntry.FileOfWav_FileName].UC_Selected -= new FileWavEntry.UC_Selected_EventHandler(ucFileWavEntry_UC_Selected);
					_DictOfUcFileWavEntry.Remove(_Last_UC_FileWavEntry.FileOfWav_FileName);
				}
				if (_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
				{
					_DictOfWavFileContent.Remove(_Last_UC_FileWavEntry.FileOfWav_FileName);
				}

				// Walks the panel from the end, so removing the child at j - 1 does not shift the
				// indexes still to be visited.
				for (int j = stackPanelScrollViewerFiles.Children.Count; j > 0; j--)
				{
					UIElement uiElement = stackPanelScrollViewerFiles.Children[j - 1];
					// Other kinds of children are skipped by comparing the runtime type's full
					// name. Only FileWavEntry controls are cast.
					if (uiElement.GetType().FullName.Equals("Jalnolin.EA20.Storage.USB.Transfer.Report.UC.FileWavEntry"))
					{
						FileWavEntry uc = (FileWavEntry)uiElement;
						// Entries are matched on the full path, and the loop stops after the first
						// match.
						if (uc.FileOfWav.Equals(_Last_UC_FileWavEntry.FileOfWav))
						{
							if (doDeleteFile)
							{
								if (File.Exists(_Last_UC_FileWavEntry.FileOfWav))
								{
									// The pattern "name.*" takes the WAV and its .snd/.svm side
									// file, not other recordings whose names begin with the same text.
									IEnumerable<string> files = Directory.EnumerateFiles(Path.GetDirectoryName(_Last_UC_FileWavEntry.FileOfWav), $"{Path.GetFileNameWithoutExtension(_Last_UC_FileWavEntry.FileOfWav)}.*");
									foreach (string fileChild in files)
									{
										if (File.Exists(fileChild))
										{
											// If the hidden map image refers to a file about to be
											// deleted, its Tag and Source are cleared first. This
											// leaves the canvas with no reference to the deleted
											// path.
											if (imageMapCanvasPageHidden.Tag != null && imageMapCanvasPageHidden.Tag.ToString().Equals(fileChild))
											{
												imageMapCanvasPageHidden.Tag = null;
												imageMapCanvasPageHidden.Source = null;
											}
											File.Delete(fileChild);
										}
									}
								}
							}
							// The entry is removed from the panel whether or not doDeleteFile is
							// set. Closing without deleting only takes it out of the UI and the
							// dictionaries.
							stackPanelScrollViewerFiles.Children.Remove(stackPanelScrollViewerFiles.Children[j - 1]);
							break;
						}
					}
				}

				// Set only once every step has finished, so the method returns false after any
				// exception, even if some state was already removed.
				result = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}

			return result;
		}

		#endregion
	}
}
