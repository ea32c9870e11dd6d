/*
 * Fills the report page's canvas elements from one WAV file content. Each placeholder key in
 * wfc.DictOfVariableContent is matched to an element in _DictOfCanvasPageObject, whose text,
 * image, shape or drawing is set from the dictionary value or from wfc.WavAnalyzer; missing data
 * is shown as marker text. The code branches on wfc.TypeOfWav (A200 or AIRTECH) and, for some
 * values, on _KindOfMeasSystem. Some results are written back into wfc.DictOfVariableContent and
 * wfc.DataPdf: the serial, location and measurement time, the quality, the FFT list and the map
 * path. Finally, matching values are copied into the stored content of _Last_UC_FileWavEntry and
 * the signature line is composed. The order of steps matters: marker defaults are set before the
 * device sections overwrite them, and the write-back reads texts that were set just before it.
 */
#region Imports and Namespaces

using Conversions;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Customers;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

#endregion // Imports and Namespaces
namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
	internal sealed partial class ReportTemplate : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		#region Internal Functions

		/// <summary>
		/// Browsing in items of given variable-dictionary and inserting into RecportData
		/// </summary>
		private void DisplayWavFileContent(Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.WavFileContent wfc)
		{
			// Returning here leaves every page element as it was; no marker text is set for a
			// missing content.
			if (wfc == null || wfc.DictOfVariableContent == null)
				return;

			#region Logo

			// The logo changes only when the variable holds a non-empty value and the page has a
			// logo element; otherwise the current image stays.
			if ( wfc.DictOfVariableContent.ContainsKey("___REPORT_RECT_LOGO___") &&
				wfc.DictOfVariableContent["___REPORT_RECT_LOGO___"] != null &&
				!string.IsNullOrEmpty(wfc.DictOfVariableContent["___REPORT_RECT_LOGO___"].ToString()) &&
				_DictOfCanvasPageObject.ContainsKey("___REPORT_RECT_LOGO___") &&
				_DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] != null )
			{
				System.Windows.Media.Imaging.BitmapImage objBitmapImageNew = new System.Windows.Media.Imaging.BitmapImage();
				objBitmapImageNew.BeginInit();
				// OnLoad makes the image decode fully into memory during EndInit, so the source
				// file is not kept open afterwards.
				objBitmapImageNew.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
				// The value's string form is parsed as an absolute URI; a relative path or
				// malformed text makes the Uri constructor throw UriFormatException.
				objBitmapImageNew.UriSource = new Uri(wfc.DictOfVariableContent["___REPORT_RECT_LOGO___"].ToString());
				objBitmapImageNew.EndInit();
				(_DictOfCanvasPageObject["___REPORT_RECT_LOGO___"] as System.Windows.Controls.Image).Source = objBitmapImageNew;
			}

			#endregion // Logo

			#region Sender Address

			// The sender text is copied only when both the variable dictionary and the page have
			// the key.
			if( wfc.DictOfVariableContent.ContainsKey("___CLIENT_ADDRESS_OF_SENDER___") &&
				_DictOfCanvasPageObject.ContainsKey("___CLIENT_ADDRESS_OF_SENDER___") )
			{
				(_DictOfCanvasPageObject["___CLIENT_ADDRESS_OF_SENDER___"] as System.Windows.Controls.TextBlock).Text = wfc.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"].ToString();

				// An empty sender address is replaced by BLANK_SENDER_OF_ADDRESS_FOR_MARKER so the
				// field still shows a marker.
				if( string.IsNullOrEmpty((_DictOfCanvasPageObject["___CLIENT_ADDRESS_OF_SENDER___"] as System.Windows.Controls.TextBlock).Text) )
					(_DictOfCanvasPageObject["___CLIENT_ADDRESS_OF_SENDER___"] as System.Windows.Controls.TextBlock).Text = BLANK_SENDER_OF_ADDRESS_FOR_MARKER;
			}

			// These four keys are indexed without ContainsKey, so the page must hold all four; a
			// missing one raises KeyNotFoundException. Each is filled only while its text is
			// empty, so text left from an earlier call stays until the device sections below
			// overwrite it.
			if (string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_A___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_A___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_B___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_B___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
			
			if (string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_DURATION_OF_MEAS___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_DURATION_OF_MEAS___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
			
			if (string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_NO_OF_CALCULATIONS___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_NO_OF_CALCULATIONS___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			// The remaining device fields are checked for presence first and follow the same
			// fill-if-empty rule. The volume key ends in two underscores, and every lookup in this
			// method uses that spelling.
			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_COORDINATE___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_COORDINATE___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_COORDINATE___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_FILTER_LIMITS___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_FILTER_LIMITS___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_FILTER_LIMITS___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_GROUND_SURFACE___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_GROUND_SURFACE___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_GROUND_SURFACE___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_LEAK_INDICATION___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_LEAK_INDICATION___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_LEAK_INDICATION___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_METHOD___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_METHOD___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_METHOD___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_NOISE_LEVEL___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_NOISE_LEVEL___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_NOISE_LEVEL___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_PIPE_MATERIAL___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_PIPE_MATERIAL___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_PIPE_MATERIAL___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_SENSOR___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_SENSOR___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_SENSOR___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_TYPE___") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_TYPE___"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_TYPE___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_VOLUME__") && string.IsNullOrEmpty((_DictOfCanvasPageObject["___DEVICE_VOLUME__"] as System.Windows.Controls.TextBlock).Text))
				(_DictOfCanvasPageObject["___DEVICE_VOLUME__"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;

			#endregion // Sender Address

			#region Customer Address

			// The flag stays true only if every customer line is empty; one non-empty line
			// switches the page to the real values.
			bool bIsCustomerAddressOfDefault = true;
			// Collects the customer lines by key for the database lookup below; a key seen twice
			// keeps its first value.
			Dictionary<string, string> customerOld = new Dictionary<string, string>();
			foreach (KeyValuePair<string, object> kvp in wfc.DictOfVariableContent)
			{
				// Substring(0, 19) gives "___CLIENT_CUSTOMER_", so every numbered customer key
				// matches this prefix.
				if (kvp.Key.StartsWith("___CLIENT_CUSTOMER_1___".Substring(0, 19)))
				{
					if (!string.IsNullOrEmpty(kvp.Value.ToString()))
						bIsCustomerAddressOfDefault = false;

					if (!customerOld.ContainsKey(kvp.Key))
						customerOld.Add(kvp.Key, kvp.Value.ToString());

					if( _DictOfCanvasPageObject.ContainsKey(kvp.Key))
						(_DictOfCanvasPageObject[kvp.Key] as System.Windows.Controls.TextBlock).Text = kvp.Value.ToString();
				}
			}

			// When all customer lines are empty, each matching page element shows
			// BLANK_CUSTOMERX_FOR_MARKER instead of empty text.
			if (bIsCustomerAddressOfDefault)
			{
				foreach (KeyValuePair<string, object> kvp in wfc.DictOfVariableContent)
				{
					if (kvp.Key.StartsWith("___CLIENT_CUSTOMER_1___".Substring(0, 19)) &&
						_DictOfCanvasPageObject.ContainsKey(kvp.Key))
						(_DictOfCanvasPageObject[kvp.Key] as System.Windows.Controls.TextBlock).Text = BLANK_CUSTOMERX_FOR_MARKER;
				}
			}
			else if (!bIsCustomerAddressOfDefault && customerOld.Count == 5 )
			{
				foreach (KeyValuePair<long, Customer> kvp in _DictOfCustomers)
				{
					if (kvp.Value.Value0.Equals(customerOld["___CLIENT_CUSTOMER_1___"]) &&
						kvp.Value.Value1.Equals(customerOld["___CLIENT_CUSTOMER_2___"]) &&
						kvp.Value.Value2.Equals(customerOld["___CLIENT_CUSTOMER_3___"]) &&
						kvp.Value.Value3.Equals(customerOld["___CLIENT_CUSTOMER_4___"]) &&
						kvp.Value.Value4.Equals(customerOld["___CLIENT_CUSTOMER_5___"]))
					{
						// Fill the Comboboxes with found dbData
						SetCustomerValues(kvp.Value);
						// The first matching customer wins, even if later entries match too.
						break;
					}
				}
			}

			#endregion // Customer Address

			#region Device Values Top for Correlaion

			// The pipe table is filled only for AIRTECH content; for other types, these page
			// elements keep their current text.
			if( wfc.TypeOfWav == Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.AIRTECH )
			{
				foreach (KeyValuePair<string, object> kvp in wfc.DictOfVariableContent)
				{
					// The prefix is "___DEVICE_PIPEDATA_", so every row and column key is taken,
					// but only if the page has that element.
					if (kvp.Key.StartsWith( "___DEVICE_PIPEDATA_R1C1___".Substring(0, 19)) &&
						_DictOfCanvasPageObject.ContainsKey(kvp.Key))
					{

						(_DictOfCanvasPageObject[kvp.Key] as System.Windows.Controls.TextBlock).Text = kvp.Value.ToString();

						// In INCH mode, columns 2, 4 and 5 of rows 2 to 6 are replaced by
						// converted numbers. Row 1 and the other columns keep the raw text; the
						// key comparison ignores case.
						if (_KindOfMeasSystem == Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH)
						{
							// DN
							if (  string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R2C2___", true) == 0 ||
								string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R3C2___", true) == 0 ||
								string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R4C2___", true) == 0 ||
								string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R5C2___", true) == 0 ||
								string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R6C2___", true) == 0 )
							{
								// Empty text stays 0 and prints as "0". Otherwise, for example,
								// "100" becomes 328.08 and is shown as "328.1". Convert.ToSingle
								// uses the current culture and throws FormatException on
								// non-numeric text.
								float fltMM = 0;
								if( !string.IsNullOrEmpty( kvp.Value.ToString()))
								{
									fltMM = Convert.ToSingle(kvp.Value.ToString());
									fltMM *= 3.2808f;
								}

								(_DictOfCanvasPageObject[kvp.Key] as System.Windows.Controls.TextBlock).Text = string.Format( fltMM == 0 ? "{0:f0}" : "{0:f1}", fltMM);
							}
							// Wall thickness (s)
							else if (	string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R2C4___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R3C4___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R4C4___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R5C4___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R6C4___", true) == 0 )
							{
								// For example, "5" becomes 0.1968505 and is shown as "0.20"; empty
								// text prints as "0".
								float fltMM = 0;
								if (!string.IsNullOrEmpty(kvp.Value.ToString()))
								{
									fltMM = Convert.ToSingle(kvp.Value.ToString());
									fltMM *= 0.0393701f;
								}

								(_DictOfCanvasPageObject[kvp.Key] as System.Windows.Controls.TextBlock).Text = string.Format(fltMM == 0 ? "{0:f0}" : "{0:f2}", fltMM);
							}
							else if ( string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R2C5___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R3C5___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R4C5___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R5C5___", true) == 0 ||
										string.Compare(kvp.Key, "___DEVICE_PIPEDATA_R6C5___", true) == 0 )
							{
								// Both format choices are "{0:f0}", so the result is always a
								// whole number: "2" becomes 6.5616 and is shown as "7".
								float fltMM = 0;
								if (!string.IsNullOrEmpty(kvp.Value.ToString()))
								{
									fltMM = Convert.ToSingle(kvp.Value.ToString());
									fltMM *= 3.2808f;
								}
								(_DictOfCanvasPageObject[kvp.Key] as System.Windows.Controls.TextBlock).Text = string.Format(fltMM == 0 ? "{0:f0}" : "{0:f0}", fltMM);
							}
						}
					}
				}
			}

			#endregion // Device Values Top

			#region Device Locarion, Serial.-No., Date-Time of Measurement

			// Location, serial number and start time come from the analyser only when a file name is
			// set. Otherwise they stay empty and the marker text is shown instead.
			string strDEVICE_LOCATION = string.Empty;
			// Only the first entry of the analyser's Location list is used.
			if (! string.IsNullOrEmpty(wfc.FileOfWav))
				strDEVICE_LOCATION = wfc.WavAnalyzer.Location[0];

			string strDEVICE_SERIALNO = string.Empty;
			if (!string.IsNullOrEmpty(wfc.FileOfWav))
				strDEVICE_SERIALNO = wfc.WavAnalyzer.SerialNr;

			string strDEVICE_DATETIME_OF_MEAS = string.Empty;
			// The date and time use the current culture's short patterns, joined by one space.
			if (!string.IsNullOrEmpty(wfc.FileOfWav))
				strDEVICE_DATETIME_OF_MEAS = string.Format("{0} {1}",
															wfc.WavAnalyzer.StartDateTime.ToShortDateString(),
															wfc.WavAnalyzer.StartDateTime.ToShortTimeString());

			// The three device values are gathered here so that one loop can both display them and
			// write them back.
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("___DEVICE_SERIALNO___", strDEVICE_SERIALNO);
			dict.Add("___DEVICE_LOCATION___", strDEVICE_LOCATION);
			dict.Add("___DEVICE_DATETIME_OF_MEAS___", strDEVICE_DATETIME_OF_MEAS);

			foreach (KeyValuePair<string, string> kvp in dict)
			{
				// A key is handled only if the variable dictionary already holds it; no new keys
				// are added to that dictionary here.
				if (wfc.DictOfVariableContent.ContainsKey(kvp.Key))
				{
					// SERIALNO
					if ( kvp.Key.Equals("___DEVICE_SERIALNO___") )
					{
						if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_SERIALNO___"))
						{
							// The serial is shown as "<device name> [<serial>]", with the name
							// looked up from the serial by GetDeviceName.
							if (! string.IsNullOrEmpty(strDEVICE_SERIALNO))
								(_DictOfCanvasPageObject["___DEVICE_SERIALNO___"] as System.Windows.Controls.TextBlock).Text = string.Format("{0} [{1}]",	JalnolinBus.GetDeviceName(strDEVICE_SERIALNO),
																										strDEVICE_SERIALNO);
							else
								(_DictOfCanvasPageObject["___DEVICE_SERIALNO___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
						}
					}
					// LOCATION
					else if ( kvp.Key.Equals("___DEVICE_LOCATION___") )
					{
						if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_LOCATION___"))
						{
							if (!string.IsNullOrEmpty(strDEVICE_LOCATION))
								(_DictOfCanvasPageObject["___DEVICE_LOCATION___"] as System.Windows.Controls.TextBlock).Text = string.Format("{0}",										strDEVICE_LOCATION);
							else
								(_DictOfCanvasPageObject["___DEVICE_LOCATION___"] as System.Windows.Controls.TextBlock).Text =											BLANK_DEVICE_DATA_FOR_MARKER;
						}
					}
					// DATETIME_OF_MEAS
					else if ( kvp.Key.Equals("___DEVICE_DATETIME_OF_MEAS___") )
					{
						// The TextBlock's Tag holds a prefix. When it is set, the text is reset to
						// that prefix before the time or marker is appended, so repeated calls do
						// not pile up. Without a Tag, the value is appended to whatever text is
						// already there.
						if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_DATETIME_OF_MEAS___"))
						{
							// Only at init, yet, cause of format of CTRL:TextBlock.Marker:Text)
							if ((_DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as System.Windows.Controls.TextBlock).Tag != null)
							{
								(_DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as System.Windows.Controls.TextBlock).Text = (_DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as TextBlock).Tag.ToString();
							}

							if (!string.IsNullOrEmpty(strDEVICE_DATETIME_OF_MEAS))
							{
								(_DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as TextBlock).Text += string.Format("{0}", strDEVICE_DATETIME_OF_MEAS);
							}
							else
							{
								(_DictOfCanvasPageObject["___DEVICE_DATETIME_OF_MEAS___"] as TextBlock).Text += BLANK_DEVICE_DATA_FOR_MARKER;
							}
						}
					}
				}

				// The write-back differs by key. The serial and location store the text just
				// displayed, including the device name or marker. The measurement time stores only
				// the formatted value, without the Tag prefix. When the page lacks the element,
				// the raw value is stored, which may be empty.
				if (wfc.DictOfVariableContent.ContainsKey(kvp.Key))
				{
					if (_DictOfCanvasPageObject.ContainsKey(kvp.Key))
					{
						// DATETIME_OF_MEAS
						if (kvp.Key.Equals("___DEVICE_DATETIME_OF_MEAS___"))
						{
							// Value=$value
							wfc.DictOfVariableContent[kvp.Key] = kvp.Value;
						}
						else
							wfc.DictOfVariableContent[kvp.Key] = (_DictOfCanvasPageObject[kvp.Key] as TextBlock).Text;
					}
					else
					{
						// DATETIME_OF_MEAS
						if (kvp.Key.Equals("___DEVICE_DATETIME_OF_MEAS___"))
						{
							wfc.DictOfVariableContent[kvp.Key] = kvp.Value;        // Value=$value
						}
						else
							wfc.DictOfVariableContent[kvp.Key] = kvp.Value;		// Value=$value
					}
				}
			}

			#endregion

			#region Device Values Bottom for Correlaion

			// With a non-empty map path, a separate map border is placed over the placeholder
			// rectangle and the rectangle is hidden.
			if( wfc.DictOfVariableContent.ContainsKey("___DEVICE_RECT_MAP___") &&
				wfc.DictOfVariableContent["___DEVICE_RECT_MAP___"] != null &&
				!string.IsNullOrEmpty(wfc.DictOfVariableContent["___DEVICE_RECT_MAP___"].ToString()) )
			{
				string strPath = wfc.DictOfVariableContent["___DEVICE_RECT_MAP___"].ToString();

				this.borderMapCanvasPageHidden.Visibility = Visibility.Visible;
				// The key is indexed and cast to Rectangle here, so the page must contain the map
				// element as a Rectangle.
				this.borderMapCanvasPageHidden.Margin = (_DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as System.Windows.Shapes.Rectangle).Margin;
				// The path is kept in the image's Tag for the click handler wired below.
				this.imageMapCanvasPageHidden.Tag = strPath;

				// If the file does not exist, the border is still shown but the image keeps its
				// previous Source.
				if( File.Exists(strPath) )
				{
					System.Windows.Media.Imaging.BitmapImage objBitmapImageNew = new System.Windows.Media.Imaging.BitmapImage();
					objBitmapImageNew.BeginInit();
					objBitmapImageNew.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
					objBitmapImageNew.UriSource = new Uri(strPath, UriKind.Absolute);
					objBitmapImageNew.EndInit();
					this.imageMapCanvasPageHidden.Source = objBitmapImageNew;
				}
				// Removing the handler before adding it keeps exactly one subscription across
				// repeated calls; removing a handler that was never added does nothing.
				this.imageMapCanvasPageHidden.MouseLeftButtonDown -= new MouseButtonEventHandler(this.imageMapCanvasPageHidden_MouseLeftButtonDown);
				this.imageMapCanvasPageHidden.MouseLeftButtonDown += new MouseButtonEventHandler(this.imageMapCanvasPageHidden_MouseLeftButtonDown);

				(_DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as System.Windows.Shapes.Rectangle).Visibility = Visibility.Hidden;

				// DataPdf is created on demand so that the map path can always be recorded for the
				// PDF.
				if (wfc.DataPdf == null)
					wfc.DataPdf = new Dictionary<string, string>();

				if( wfc.DataPdf != null )
				{
					if (wfc.DataPdf.ContainsKey("___DEVICE_RECT_MAP___"))
						wfc.DataPdf["___DEVICE_RECT_MAP___"] = strPath;
					else
						wfc.DataPdf.Add("___DEVICE_RECT_MAP___", strPath);

				}
			}
			else
			{
				(_DictOfCanvasPageObject["___DEVICE_RECT_MAP___"] as System.Windows.Shapes.Rectangle).Visibility = Visibility.Visible;
				// Without a map, the placeholder rectangle is shown and the map border hidden. The
				// PDF entry is cleared to empty, but only if DataPdf already exists.
				this.borderMapCanvasPageHidden.Visibility = Visibility.Hidden;

				if (wfc.DataPdf != null)
				{
					if (wfc.DataPdf.ContainsKey("___DEVICE_RECT_MAP___"))
						wfc.DataPdf["___DEVICE_RECT_MAP___"] = string.Empty;
					else
						wfc.DataPdf.Add("___DEVICE_RECT_MAP___", string.Empty);
				}
			}

			// A200 device fields. Without a file name or parsed A200 data, all eleven fields get
			// the marker text; these keys are indexed unchecked, so the page must contain each of
			// them.
			if (wfc.TypeOfWav == Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.A200)
			{
				if ( string.IsNullOrEmpty(wfc.FileOfWav) || wfc.WavAnalyzer.Structure == null || wfc.WavAnalyzer.Structure.WavStructure_A200 == null || wfc.WavAnalyzer.Structure.WavStructure_A200.Data == null)
				{
					(_DictOfCanvasPageObject["___DEVICE_COORDINATE___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_DURATION_OF_MEAS___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_FILTER_LIMITS___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_GROUND_SURFACE___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_LEAK_INDICATION___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_METHOD___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_NOISE_LEVEL___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_PIPE_MATERIAL___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_SENSOR___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_TYPE___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_VOLUME__"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
				}
				else
				{
					// The coordinate starts as the marker and is replaced by "latitude /
					// longitude" only when Position exists and both values are non-zero; a
					// latitude of 0 keeps the marker whatever the longitude is.
					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_COORDINATE___"))
					{
						(_DictOfCanvasPageObject["___DEVICE_COORDINATE___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
						if (wfc.WavAnalyzer.Structure.WavStructure_A200.Position != null &&
							!wfc.WavAnalyzer.Structure.WavStructure_A200.Position.Latitude.Equals(0.0M) &&
							!wfc.WavAnalyzer.Structure.WavStructure_A200.Position.Longitude.Equals(0.0M))
						{
							(_DictOfCanvasPageObject["___DEVICE_COORDINATE___"] as System.Windows.Controls.TextBlock).Text = string.Format("{0} / {1}", wfc.WavAnalyzer.Structure.WavStructure_A200.Position.Latitude,
																				wfc.WavAnalyzer.Structure.WavStructure_A200.Position.Longitude);
						}
					}
					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_DURATION_OF_MEAS___"))
						(_DictOfCanvasPageObject["___DEVICE_DURATION_OF_MEAS___"] as System.Windows.Controls.TextBlock).Text = wfc.WavAnalyzer.Structure.WavStructure_A200.Data.DurationAsString;

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_FILTER_LIMITS___"))
						(_DictOfCanvasPageObject["___DEVICE_FILTER_LIMITS___"] as System.Windows.Controls.TextBlock).Text = wfc.WavAnalyzer.Structure.WavStructure_A200.Data.FilterLimitsAsString;

					// The numeric codes for ground, leak indication, method, pipe material, sensor
					// and type are turned into display text by the A200 helper methods.
					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_GROUND_SURFACE___"))
						(_DictOfCanvasPageObject["___DEVICE_GROUND_SURFACE___"] as System.Windows.Controls.TextBlock).Text = A200.GetGroundType(wfc.WavAnalyzer.Structure.WavStructure_A200.Data.GroundTyp);

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_LEAK_INDICATION___"))
						(_DictOfCanvasPageObject["___DEVICE_LEAK_INDICATION___"] as System.Windows.Controls.TextBlock).Text = A200.GetLeakIndication(wfc.WavAnalyzer.Structure.WavStructure_A200.Data.LeakIndication);

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_METHOD___"))
						(_DictOfCanvasPageObject["___DEVICE_METHOD___"] as System.Windows.Controls.TextBlock).Text = A200.GetMethod(wfc.WavAnalyzer.Structure.WavStructure_A200.Data.Method);

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_NOISE_LEVEL___"))
						(_DictOfCanvasPageObject["___DEVICE_NOISE_LEVEL___"] as System.Windows.Controls.TextBlock).Text = wfc.WavAnalyzer.Structure.WavStructure_A200.Data.NoiseLevel.ToString();

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_PIPE_MATERIAL___"))
						(_DictOfCanvasPageObject["___DEVICE_PIPE_MATERIAL___"] as System.Windows.Controls.TextBlock).Text = A200.GetPipeMaterial(wfc.WavAnalyzer.Structure.WavStructure_A200.Data.PipeMaterial);

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_SENSOR___"))
						(_DictOfCanvasPageObject["___DEVICE_SENSOR___"] as System.Windows.Controls.TextBlock).Text = A200.GetSensor(wfc.WavAnalyzer.Structure.WavStructure_A200.Data.Sensor);

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_TYPE___"))
						(_DictOfCanvasPageObject["___DEVICE_TYPE___"] as System.Windows.Controls.TextBlock).Text = A200.GetType(wfc.WavAnalyzer.Structure.WavStructure_A200.Data.Type);

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_VOLUME__"))
						(_DictOfCanvasPageObject["___DEVICE_VOLUME__"] as System.Windows.Controls.TextBlock).Text = wfc.WavAnalyzer.Structure.WavStructure_A200.Data.VolumeAsString;
				}
			}

			else if (wfc.TypeOfWav == Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.AIRTECH)
			{
				// AIRTECH device fields. Without a file name, the four fields are set to the
				// marker by unchecked indexing.
				if ( string.IsNullOrEmpty(wfc.FileOfWav)  )
				{
					(_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_A___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_B___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_NO_OF_CALCULATIONS___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
					(_DictOfCanvasPageObject["___DEVICE_DURATION_OF_MEAS___"] as System.Windows.Controls.TextBlock).Text = BLANK_DEVICE_DATA_FOR_MARKER;
				}
				else
				{
					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_DISTANCE_TRANSMITTER_A___"))
					{
						// In INCH mode the distance is multiplied by 3.2808; for example, 12.5
						// becomes 41.01 and is shown as "41.0".
						float fltDistance = wfc.WavAnalyzer.Transmitter1_Distance;

						if (_KindOfMeasSystem == Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH)
						{
							fltDistance *= 3.2808f;
						}
							(_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_A___"] as System.Windows.Controls.TextBlock).Text = string.Format("{0:f1}", fltDistance);
					}

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_DISTANCE_TRANSMITTER_B___"))
					{
						float fltDistance = wfc.WavAnalyzer.Transmitter2_Distance;
						if (_KindOfMeasSystem == Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.KIND_OF_MEAS_SYSTEM.INCH)
						{
							fltDistance *= 3.2808f;
						}
						(_DictOfCanvasPageObject["___DEVICE_DISTANCE_TRANSMITTER_B___"] as System.Windows.Controls.TextBlock).Text = string.Format("{0:f1}", fltDistance);
					}

					// The number of calculations and the duration are copied as the analyser's own
					// text.
					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_NO_OF_CALCULATIONS___"))
						(_DictOfCanvasPageObject["___DEVICE_NO_OF_CALCULATIONS___"] as System.Windows.Controls.TextBlock).Text = wfc.WavAnalyzer.NumberOfCalculations.ToString();

					if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_DURATION_OF_MEAS___"))
						(_DictOfCanvasPageObject["___DEVICE_DURATION_OF_MEAS___"] as System.Windows.Controls.TextBlock).Text = wfc.WavAnalyzer.DurationAsString;
				}
			}

			#endregion // Device Values Bottom for Correlaion

			#region  Quality

			// The quality display is drawn only for AIRTECH content into a Canvas that is the
			// child of the quality Border; any other element type is skipped.
			if (wfc.TypeOfWav == Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.AIRTECH )
			{
				if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_QUALITY___"))
				{
					Border border = (_DictOfCanvasPageObject["___DEVICE_RECT_QUALITY___"] as System.Windows.Controls.Border);

					if (border != null)
					{
						Canvas canvas = (border.Child as Canvas);
						if (canvas != null)
						{
							// Clearing first keeps repeated calls from stacking older circles.
							canvas.Children.Clear();

							// A value of 0 or less leaves the canvas empty. Otherwise five circles
							// are drawn and the first QualityOfGraph of them are filled: 3 gives
							// three filled and two outlined, and any value above 5 fills all five.
							if (wfc.WavAnalyzer.QualityOfGraph > 0)
							{
								StackPanel stackPanelStars = new StackPanel();
								stackPanelStars.Orientation = System.Windows.Controls.Orientation.Horizontal;
								stackPanelStars.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
								stackPanelStars.VerticalAlignment = System.Windows.VerticalAlignment.Center;
								canvas.Children.Add(stackPanelStars);

								for (int nIdx = 0; nIdx < 5; nIdx++)
								{
									Ellipse ellipse = new Ellipse();
									ellipse.Stroke = System.Windows.Media.Brushes.DarkGray;

									if (nIdx < wfc.WavAnalyzer.QualityOfGraph)
										ellipse.Fill = System.Windows.Media.Brushes.DarkGray;

									ellipse.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
									ellipse.VerticalAlignment = System.Windows.VerticalAlignment.Center;
									ellipse.Width = 15;
									ellipse.Height = 15;
									stackPanelStars.Children.Add(ellipse);
								}
							}
						}
					}

					// The numeric quality replaces the previous variable value, for later copying
					// into the stored content.
					if (wfc.DictOfVariableContent.ContainsKey("___DEVICE_RECT_QUALITY___"))
						wfc.DictOfVariableContent["___DEVICE_RECT_QUALITY___"] = wfc.WavAnalyzer.QualityOfGraph;
				}
			}

			#endregion // Quality

			#region Graphic

			// For A200 content, the FFT spectrum is drawn with its filter bands and a scale row;
			// every other type draws the max/min curves instead.
			if (wfc.TypeOfWav == Jalnolin.EA20.Storage.USB.Transfer.Library.Helper.WavAnalyzer.WavStructure.TYPE_OF_WAV.A200 )
			{
				if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_GRAPHIC___"))
				{
					Border border = (_DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as System.Windows.Controls.Border);

					if (border != null)
					{
						// The spectrum gets the border height minus 10; the remaining 10 units
						// form the scale row below it.
						double dHeightGraphicFFT = border.Height - 10;

						Canvas canvas = (border.Child as Canvas);
						if (canvas != null)
						{
							canvas.Children.Clear();

							if (wfc.WavAnalyzer != null &&
								wfc.WavAnalyzer.Structure != null &&
								wfc.WavAnalyzer.Structure.WavStructure_A200 != null &&
								wfc.WavAnalyzer.Structure.WavStructure_A200.FFT != null)
							{
								// The FFT list is stored wrapped in a one-element object array.
								if (wfc.DictOfVariableContent.ContainsKey("___DEVICE_RECT_GRAPHIC___"))
									wfc.DictOfVariableContent["___DEVICE_RECT_GRAPHIC___"] = new object[] { wfc.WavAnalyzer.Structure.WavStructure_A200.FFT.ListOfFFTs };

								Grid mainGrid = new Grid();
								mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength() });
								mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(dHeightGraphicFFT) });
								mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(border.Height - dHeightGraphicFFT) });
								canvas.Children.Add(mainGrid);

								Canvas canvasFFT = new Canvas();
								mainGrid.Children.Add(canvasFFT);
								Grid.SetColumn(canvasFFT, 0);
								Grid.SetRow(canvasFFT, 0);

								StackPanel stackPanel = new StackPanel();
								stackPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
								canvasFFT.Children.Add(stackPanel);

								// The three filter values set the band widths as fractions of the
								// full range.
								int nFilterRange = wfc.WavAnalyzer.Structure.WavStructure_A200.Data.FilterRange;
								int nFilterLowCut = wfc.WavAnalyzer.Structure.WavStructure_A200.Data.FilterLowCut;
								int nFilterHighCut = wfc.WavAnalyzer.Structure.WavStructure_A200.Data.FilterHighCut;

								Rectangle rectangleLowCut = new Rectangle();
								rectangleLowCut.Fill = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
								// The three band widths add up to the border width. With width
								// 500, range 4000, low cut 200 and high cut 3000, the bands are
								// 25, 350 and 125. Both cut bands are light gray; the pass band
								// uses the canvas background.
								rectangleLowCut.Width = (border.Width * nFilterLowCut) / nFilterRange;
								rectangleLowCut.Height = dHeightGraphicFFT;
								stackPanel.Children.Add(rectangleLowCut);

								Rectangle rectanglePassBand = new Rectangle();
								rectanglePassBand.Fill = canvas.Background;
								rectanglePassBand.Width = border.Width * (nFilterHighCut - nFilterLowCut) / nFilterRange;
								rectanglePassBand.Height = dHeightGraphicFFT;
								stackPanel.Children.Add(rectanglePassBand);

								Rectangle rectangleHighCut = new Rectangle();
								rectangleHighCut.Fill = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
								rectangleHighCut.Width = border.Width * (nFilterRange - nFilterHighCut) / nFilterRange;
								rectangleHighCut.Height = dHeightGraphicFFT;
								stackPanel.Children.Add(rectangleHighCut);

								// A thin baseline runs along the bottom of the spectrum area.
								Line line = new Line();
								line.Stroke = new SolidColorBrush(System.Windows.Media.Colors.DarkGray);
								line.StrokeThickness = .5;
								line.X1 = 0;
								line.Y1 = dHeightGraphicFFT;
								line.X2 = border.Width;
								line.Y2 = dHeightGraphicFFT;
								canvasFFT.Children.Add(line);

								// The largest sample divided by the height gives a scale factor
								// that brings the peak to the top. With peak 900 and height 90,
								// the factor is 10, so a sample of 450 is drawn at y = 90 - 45 =
								// 45.
								double dHeightGraphicFFTMax = 0;
								foreach (UInt16 value in wfc.WavAnalyzer.Structure.WavStructure_A200.FFT.ListOfFFTs)
									dHeightGraphicFFTMax = Math.Max(dHeightGraphicFFTMax, value);

								dHeightGraphicFFTMax /= dHeightGraphicFFT;	

								// One segment joins each pair of adjacent samples, with x
								// advancing one unit per sample, so the curve's width follows the
								// sample count rather than the border width. When every sample is
								// 0, the points are placed at y = 0.
								for (int nIdx = 1; nIdx < wfc.WavAnalyzer.Structure.WavStructure_A200.FFT.ListOfFFTs.Count; nIdx++)
								{
									Line lineGraphicFFT = new Line();
									lineGraphicFFT.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black);
									lineGraphicFFT.StrokeThickness = .5;
									lineGraphicFFT.X1 = (nIdx - 1);
									if (dHeightGraphicFFTMax != 0)
										lineGraphicFFT.Y1 = dHeightGraphicFFT - (wfc.WavAnalyzer.Structure.WavStructure_A200.FFT.ListOfFFTs[nIdx - 1] / dHeightGraphicFFTMax);
									else
										lineGraphicFFT.Y1 = 0;
									lineGraphicFFT.X2 = nIdx;
									if (dHeightGraphicFFTMax != 0)
										lineGraphicFFT.Y2 = dHeightGraphicFFT - (wfc.WavAnalyzer.Structure.WavStructure_A200.FFT.ListOfFFTs[nIdx] / dHeightGraphicFFTMax);
									else
										lineGraphicFFT.Y2 = 0;
									canvasFFT.Children.Add(lineGraphicFFT);
								}

								// The scale row has two half-width columns. The "0" label is on
								// the left and the range label is right-aligned, with tick marks
								// spanning both columns.
								Grid gridFFT = new Grid();
								gridFFT.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(border.Width / 2) });
								gridFFT.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(border.Width / 2) });
								gridFFT.RowDefinitions.Add(new RowDefinition() { Height = new GridLength() });
								mainGrid.Children.Add(gridFFT);
								Grid.SetColumn(gridFFT, 0);
								Grid.SetRow(gridFFT, 1);

								Label labelOfMinFilter = new Label() { Content = "0", Margin = new System.Windows.Thickness(3, 0, 0, 0), Padding = new System.Windows.Thickness(0), FontSize = 8 };
								gridFFT.Children.Add(labelOfMinFilter);
								Grid.SetColumn(labelOfMinFilter, 0);
								Grid.SetRow(labelOfMinFilter, 0);

								Canvas canvasGraphicFFT = new Canvas();
								gridFFT.Children.Add(canvasGraphicFFT);
								Grid.SetColumn(canvasGraphicFFT, 0);
								Grid.SetColumnSpan(canvasGraphicFFT, 2);
								Grid.SetRow(canvasGraphicFFT, 0);

								// Four ticks sit at one to four fifths of the width, from y = 8 up
								// to y = 1; a width of 500 puts them at 100, 200, 300 and 400.
								for (int nIdx = 1; nIdx < 5; nIdx++)
								{ 
									Line line_Separator = new Line();
									line_Separator.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black);
									line_Separator.StrokeThickness = .5;
									line_Separator.X1 = (nIdx * border.Width) / 5;
									line_Separator.Y1 = 8;
									line_Separator.X2 = line_Separator.X1;
									line_Separator.Y2 = 1;
									canvasGraphicFFT.Children.Add(line_Separator);
								}

								Label labelOfMaxFilter = new Label() { Content = string.Format("{0}", nFilterRange), HorizontalContentAlignment = HorizontalAlignment.Right, Margin = new System.Windows.Thickness(0, 0, 3, 0), Padding = new System.Windows.Thickness(0), FontSize = 8 };
								gridFFT.Children.Add(labelOfMaxFilter);
								Grid.SetColumn(labelOfMaxFilter, 4);
								Grid.SetRow(labelOfMaxFilter, 0);
							}
						}
					}
				}
			}
			else
			{
				// The analyser's 512-point maximum and minimum series are copied into lists and
				// passed to DrawMaxMin.
				List<short> listMax = new List<short>();
				listMax.AddRange(wfc.WavAnalyzer.GraphicMax_512);

				List<short> listMin = new List<short>();
				listMin.AddRange(wfc.WavAnalyzer.GraphicMin_512);

				bool bFilled = false;
				bool bUnique = false;
				try
				{
					// "Filled" is read from the GRAPHICS section of the user INI file with "False"
					// as default, and compared to "True" ignoring case. Bit 0 of the chunk's
					// Properties sets bUnique. An exception keeps whatever flag values were
					// already set; both start as false.
					bFilled = (0 == string.Compare((bool.TrueString), IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GRAPHICS, "Filled", (bool.FalseString)), true));
					if (wfc.WavAnalyzer.Structure != null && (wfc.WavAnalyzer.Structure.WavStructure_C200_PCI0_Chunk.Properties & 0x01) == 0x01)
						bUnique = true;
				}
				catch { }

				DrawMaxMin(listMax, listMin, bFilled, bUnique);
			}

			#endregion // Graphic

			#region Comment

			// The analyser's comment is shown whenever the page has the comment element.
			if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_COMMENT___"))
				(_DictOfCanvasPageObject["___DEVICE_COMMENT___"] as System.Windows.Controls.TextBlock).Text = wfc.WavAnalyzer.Comment;

			if (_DictOfCanvasPageObject.ContainsKey("___REPORT_NOTICE___") && wfc.DictOfVariableContent.ContainsKey("___REPORT_NOTICE___"))
			{
				(_DictOfCanvasPageObject["___REPORT_NOTICE___"] as System.Windows.Controls.TextBlock).Text = wfc.DictOfVariableContent["___REPORT_NOTICE___"].ToString();
				// The notice also goes into the txtReportNotice text box, so the edit field and
				// the page show the same text.
				txtReportNotice.Text= wfc.DictOfVariableContent["___REPORT_NOTICE___"].ToString();
			}

			#endregion // Comment

			#region wfcSignature

			// Values from this content are copied into the stored content of the last selected
			// entry, but only for keys it already has; the empty content hands on only its client and
			// report keys. The graphic entry is skipped so it keeps its own value.
			if (_Last_UC_FileWavEntry != null &&
				_DictOfWavFileContent != null &&
				_DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName))
			{
				// The entry's address is set to the location found above, which is empty when
				// there is no file name.
				_Last_UC_FileWavEntry.SetAddress(strDEVICE_LOCATION);

				string strSignaturePlace = string.Empty;
				string strSignatureDate = string.Empty;
				// The stored content may be this same dictionary; iterating over a copy keeps the
				// writes into it from breaking the enumeration.
				foreach (KeyValuePair<string, object> kvp in new Dictionary<string, object>(wfc.DictOfVariableContent))
				{
					if ((wfc != _WavFileContentEmpty || kvp.Key.StartsWith("___CLIENT_") || kvp.Key.StartsWith("___REPORT_")) && _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent.ContainsKey(kvp.Key))
					{
						if( string.Compare(kvp.Key, "___DEVICE_RECT_GRAPHIC___", true ) == 0 )
							continue;
						_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent[kvp.Key] = kvp.Value;
					}

					// The signature place and date are read from this content whether or not the
					// copy condition above held.
					if( string.Compare(kvp.Key, "___REPORT_SIGNATURE_DATE___", true ) == 0 )
						strSignatureDate = kvp.Value.ToString();

					else if (string.Compare(kvp.Key, "___REPORT_SIGNATURE_PLACE___", true) == 0)
						strSignaturePlace = kvp.Value.ToString();
				}

				// The signature text is composed only when both the place and the date are
				// non-empty.
				if (!string.IsNullOrEmpty(strSignaturePlace) &&
					!string.IsNullOrEmpty(strSignatureDate))
				{
					// The first page key containing both placeholders serves as the format
					// template. Place and date replace the placeholders, so a key
					// "___REPORT_SIGNATURE_PLACE___, ___REPORT_SIGNATURE_DATE___" becomes
					// "<place>, <date>".
					foreach (KeyValuePair<string, object> kvp in _DictOfCanvasPageObject)
					{
						if (kvp.Key.Contains("___REPORT_SIGNATURE_DATE___") &&
							kvp.Key.Contains("___REPORT_SIGNATURE_PLACE___"))
						{
							(kvp.Value as TextBlock).Text = string.Format(kvp.Key.Replace("___REPORT_SIGNATURE_PLACE___", "{0}").
																				  Replace("___REPORT_SIGNATURE_DATE___", "{1}"),
																				  strSignaturePlace,			
																				  strSignatureDate);
							break;
						}
					}
				}
			}

			#endregion // wfcSignature
		}

		#endregion // Internal Functions
	}
}
