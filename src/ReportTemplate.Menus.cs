/*
 * Handles the report window's menu events and the data toolbar buttons. Most items forward to the
 * matching toolbar or button handler, passing that control as sender, so each action's logic lives
 * in one place. Submenu-opened handlers copy enabled or checked states from toolbar buttons and
 * fields just before the menu shows. Close and delete items ask for confirmation and then call
 * DoCloseOrDeleteFilesOfDevice. The geo-location and first-use handlers share one coordinate
 * lookup and write accepted values back to the INI files, the status bar, each file's placeholder
 * dictionary and the text blocks on canvasPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Jalnolin.EA20.Storage.USB.Transfer.Report.Helper;
using App=Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.App;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
	/// <summary>
	/// Logik-Interaktion für ReportTemplate.xaml
	/// </summary>
	internal sealed partial class ReportTemplate
	{
		#region Events: Menu-Items

		private void menuFile_SubmenuOpened(object sender, RoutedEventArgs e)
		{
		}

		private void menuFileEnd_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void menuMeasurement_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			// Menu items take the toolbar buttons' enabled state each time the submenu opens, so
			// they follow the current selection without separate bookkeeping.
			menuMeasurementReadFromDevice.IsEnabled=tbMeasurementReadFromDevice.IsEnabled;
			menuMeasurementEdit.IsEnabled=tbMeasurementEdit.IsEnabled;
			menuMeasurementPlayWav.IsEnabled=tbMeasurementPlayWav.IsEnabled;
			menuMeasurementCloseFile.IsEnabled=tbMeasurementCloseFile.IsEnabled;
			menuMeasurementDeleteFile.IsEnabled=tbMeasurementCloseFile.IsEnabled;
			// Opening a file is offered in every state.
			menuMeasurementOpenFile.IsEnabled=true;
		}

		private void menuMeasurementReadFromDevice_Click(object sender, RoutedEventArgs e)
		{
			// The toolbar button is passed as sender, so the toolbar handler sees the same sender
			// as on a real toolbar click.
			tbMeasurementReadFromDevice_Click(tbMeasurementReadFromDevice, new RoutedEventArgs());
		}

		private void menuMeasurementEdit_Click(object sender, RoutedEventArgs e)
		{
			tbMeasurementEdit_Click(tbMeasurementEdit, new RoutedEventArgs());
			// Marks the routed event handled so it stops bubbling up through the parent menu
			// items.
			e.Handled=true;
		}

		private void menuMeasurementPlayWav_Click(object sender, RoutedEventArgs e)
		{
			tbMeasurementPlayWav_Click(tbMeasurementPlayWav, new RoutedEventArgs());
		}

		private void menuMeasurementCloseFile_Click(object sender, RoutedEventArgs e)
		{
			// Acts on the last selected entry; with no entry selected the click does nothing.
			if (_Last_UC_FileWavEntry!=null)
			{
				DoCloseFileOfDevice(_Last_UC_FileWavEntry.FileOfWav);
			}
		}

		/// <summary>
		/// Asks with a localized text from the application resources and closes only on Yes. Close
		/// calls pass (true, false) as the middle flags, delete calls pass (false, true), and the
		/// last flag is true only for the all-files calls, which pass null instead of a file.
		/// </summary>
		private void DoCloseFileOfDevice(string fileWav)
		{
			if (MessageBox.Show(this, Application.Current.FindResource("MessageBox_Text_Ask_Measurement_Close").ToString(), Title, MessageBoxButton.YesNo, MessageBoxImage.Question)==MessageBoxResult.Yes)
			{
				DoCloseOrDeleteFilesOfDevice(fileWav, true, false, false);
			}
		}

		private void menuMeasurementCloseAllFiles_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show(this, Application.Current.FindResource("MessageBox_Text_Ask_Measurements_CloseAll").ToString(), Title, MessageBoxButton.YesNo, MessageBoxImage.Question)==MessageBoxResult.Yes)
			{
				// A null file together with the last flag set to true covers every open file.
				DoCloseOrDeleteFilesOfDevice(null, true, false, true);
			}
		}

		private void menuMeasurementDeleteFile_Click(object sender, RoutedEventArgs e)
		{
			if (_Last_UC_FileWavEntry!=null)
			{
				// No is the default button here, so pressing Enter does not delete.
				if (MessageBox.Show(this, Application.Current.FindResource("MessageBox_Text_Ask_Measurement_Delete").ToString(), Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)==MessageBoxResult.Yes)
				{
					DoCloseOrDeleteFilesOfDevice(_Last_UC_FileWavEntry.FileOfWav, false, true, false);
				}
			}
		}

		private void menuMeasurementDeleteAllFiles_Click(object sender, RoutedEventArgs e)
		{
			// Deleting all files needs two Yes answers in a row; the first question defaults to
			// No.
			if (MessageBox.Show(this, Application.Current.FindResource("MessageBox_Text_Ask_Measurements_DeleteAll").ToString(), Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)==MessageBoxResult.Yes)
			{
				if (MessageBox.Show(this, Application.Current.FindResource("MessageBox_Text_Ask_Measurements_DeleteAll2").ToString(), Title, MessageBoxButton.YesNo, MessageBoxImage.Question)==MessageBoxResult.Yes)
				{
					DoCloseOrDeleteFilesOfDevice(null, false, true, true);
				}
			}
		}

		private void menuMeasurementOpenFile_Click(object sender, RoutedEventArgs e)
		{
			tbMeasurementOpenFile_Click(tbMeasurementOpenFile, new RoutedEventArgs());
		}

		private void menuData_SubmenuOpened(object sender, RoutedEventArgs e)
		{
		}

		private void menuDataClient_SubmenuOpened(object sender, RoutedEventArgs e)
		{
		}

		private void menuDataGeoLocation_Click(object sender, RoutedEventArgs e)
		{
			// The GUI language only matters when no latitude is stored yet.
			var language=Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "Language", string.Empty);
			// In memory, coordinates use a comma as the decimal separator, and in the INI file
			// they use a dot (see the writes below). For example, "48.137" read from the INI
			// becomes "48,137".
			string latitude=Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", Library.Maps.Location.LOCATION_JALNOLIN_GMBH.LatLon.LatitudeAsStringWithComma).Replace(".", ",");
			string longitude=Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLongitude", Library.Maps.Location.LOCATION_JALNOLIN_GMBH.LatLon.LongitudeAsStringWithComma).Replace(".", ",");
			// The second read passes string.Empty as the last argument, so an empty result means
			// no latitude is stored. Only then, and only when the language equals "fr" ignoring
			// case, does the alternative built-in location replace the first.
			if (string.IsNullOrEmpty(Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", string.Empty)) && string.Compare(language, "fr", true)==0)
			{
				latitude=Library.Maps.Location.LOCATION_JALNOLIN_SARL.LatLon.LatitudeAsStringWithComma.Replace(".", ",");
				longitude=Library.Maps.Location.LOCATION_JALNOLIN_SARL.LatLon.LongitudeAsStringWithComma.Replace(".", ",");
			}

			// When set, the status bar Tag holds the last accepted pair as string[] { latitude,
			// longitude }, and it takes priority over the INI values and the built-in ones.
			if (statusBarItemTextBlockGeoLocation.Tag!=null)
			{
				latitude=((string[])(statusBarItemTextBlockGeoLocation.Tag))[0].Replace(".", ",");
				longitude=((string[])(statusBarItemTextBlockGeoLocation.Tag))[1].Replace(".", ",");
			}

			// The dialog is disposed by the using block, and Owner ties it to this window.
			using (UC.Window.InputGpsAddressDlg inputGpsAddressDlg=new UC.Window.InputGpsAddressDlg(App.IniFileValues.MapProvider.Value, App.IniFileValues.IniFile_Common, Title, latitude, longitude))
			{
				inputGpsAddressDlg.Owner=this;
				if (inputGpsAddressDlg.ShowDialog()==true)
				{
					// Both fields must be non-empty; otherwise nothing is stored, even after OK.
					if (!string.IsNullOrEmpty(inputGpsAddressDlg.txtLatitude.Text) && !string.IsNullOrEmpty(inputGpsAddressDlg.txtLongitude.Text))
					{
						latitude=inputGpsAddressDlg.txtLatitude.Text.Replace(".", ",");
						longitude=inputGpsAddressDlg.txtLongitude.Text.Replace(".", ",");
						Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", latitude.Replace(",", "."));
						Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLongitude", longitude.Replace(",", "."));
						statusBarItemTextBlockGeoLocation.Tag=new string[] { latitude, longitude };
						// Each part is cut to at most 7 characters, the length of "-xx,xxx". For
						// example, "48,1372919" shows as "48,1372", while shorter values stay
						// whole.
						statusBarItemTextBlockGeoLocation.Text=string.Format("{0} / {1}", latitude.Substring(0, Math.Min(latitude.Length, "-xx,xxx".Length)), longitude.Substring(0, Math.Min(longitude.Length, "-xx,xxx".Length)));
					}
				}
			}
		}

		private void menuDataClientLogo_Click(object sender, RoutedEventArgs e)
		{
			btnLogo_Click(btnLogo, new RoutedEventArgs());
		}

		private void menuDataClientAddressOfSender_Click(object sender, RoutedEventArgs e)
		{
			btnAddressOfSender_Click(btnAddressOfSender, new RoutedEventArgs());
		}

		private void menuDataCustomers_Click(object sender, RoutedEventArgs e)
		{
			btnCustomers_Click(btnCustomers, new RoutedEventArgs());
		}

		private void menuDataReportNotice_Click(object sender, RoutedEventArgs e)
		{
			btnReportNotice_Click(btnReportNotice, new RoutedEventArgs());
		}

		private void menuDataSignature_Click(object sender, RoutedEventArgs e)
		{
			btnSignaturePlaceDate_Click(btnSignaturePlaceDate, new RoutedEventArgs());
		}

		private void menuDataFirstUse_Click(object sender, RoutedEventArgs e)
		{
			// The menu path passes false, so the FirstUse value in the common INI is left
			// unchanged.
			do_menuDataFirstUse_Click(isFirstUse: false);
		}

		/// <summary>
		/// Shows the combined setup dialog, prefilled with the window's current values. Each
		/// section is copied back when the dialog returns true or when that section's Changed_ flag
		/// is set, so edits to a section can be kept without confirming the whole dialog. When
		/// isFirstUse is true, the outcome also updates _FirstUse and the stored FirstUse value.
		/// </summary>
		private void do_menuDataFirstUse_Click(bool isFirstUse)
		{
			var language=Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "Language", string.Empty);
			// The same coordinate lookup as in menuDataGeoLocation_Click (status bar Tag, then
			// user INI, then built-in locations). A change to its order must be made in both
			// places.
			string latitude=Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", Library.Maps.Location.LOCATION_JALNOLIN_GMBH.LatLon.LatitudeAsStringWithComma).Replace(".", ",");
			string longitude=Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLongitude", Library.Maps.Location.LOCATION_JALNOLIN_GMBH.LatLon.LongitudeAsStringWithComma).Replace(".", ",");
			if (string.IsNullOrEmpty(Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", string.Empty)) && string.Compare(language, "fr", true)==0)
			{
				latitude=Library.Maps.Location.LOCATION_JALNOLIN_SARL.LatLon.LatitudeAsStringWithComma.Replace(".", ",");
				longitude=Library.Maps.Location.LOCATION_JALNOLIN_SARL.LatLon.LongitudeAsStringWithComma.Replace(".", ",");
			}

			if (statusBarItemTextBlockGeoLocation.Tag!=null)
			{
				latitude=((string[])(statusBarItemTextBlockGeoLocation.Tag))[0].Replace(".", ",");
				longitude=((string[])(statusBarItemTextBlockGeoLocation.Tag))[1].Replace(".", ",");
			}

			// When the logo Tag is set, the current image is passed on. Without it, first use
			// passes the default image and the menu path passes the current image.
			var imageLogoSource=DefaultValues.imageLogoMain;
			if (imageLogo.Tag!=null)
			{ imageLogoSource=imageLogo.Source; }
			else
			{
				imageLogoSource=isFirstUse ? DefaultValues.imageLogoMain : imageLogo.Source;
			}

			// The last argument tells the dialog whether both latitude and longitude are stored in
			// the user INI.
			using (UC.Window.FirstUseDlg firstUseDlg=new UC.Window.FirstUseDlg(App.IniFileValues.MapProvider.Value, App.IniFileValues.IniFile_Common, _DictOfCustomers, latitude, longitude, txtClientAddressOfSender.Text, _SignaturePlace, _SignatureDate, App.PathToStorePdf, imageLogoSource, (!string.IsNullOrEmpty(Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", string.Empty)) && !string.IsNullOrEmpty(Library.Tools.IniFile.ReadFromIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLongitude", string.Empty)))))
			{
				firstUseDlg.Owner=this;
				// The dialog keeps the current logo's file unless another is picked.
				firstUseDlg.imageLogo.Tag=imageLogo.Tag;
				// One result drives every section below; dialogResult is true only when the dialog
				// was confirmed.
				bool dialogResult=firstUseDlg.ShowDialog().Value;
				if (dialogResult || firstUseDlg.Changed_Logo)
				{
					// Die im Logo-Dialog eingegebenen Daten in das Hauptfenster kopieren
					imageLogo.Tag=firstUseDlg.imageLogo.Tag;
					if (imageLogo.Tag != null) 
					{
						// The logo Tag is passed as text to do_btnLogo_Click; with no Tag the
						// shown image is left as it is.
						do_btnLogo_Click(imageLogo.Tag.ToString());				
					}
				}
				if (dialogResult || firstUseDlg.Changed_AddressOfSender)
				{
					// An empty sender address is ignored and the old one stays.
					if (!string.IsNullOrEmpty(firstUseDlg.txtAddressOfSender.Text))
					{
						// Die im AddressOfSender-Dialog eingegebenen Daten in das Hauptfenster kopieren
						txtClientAddressOfSender.Text=firstUseDlg.txtAddressOfSender.Text;
						// Stored as the sender dialog of the main window stores it, for the next start.
						using (var clients=new Library.Database.Tables.Clients())
						{ clients.ExecuteNonQuery("update clients set sender_address = @value", new System.Collections.Generic.Dictionary<string, object> { { "@value", txtClientAddressOfSender.Text } }); }
						// The ___CLIENT_ADDRESS_OF_SENDER___ placeholder is updated in the empty
						// template content and in each loaded file's content, so later reports use
						// the new text.
						_WavFileContentEmpty.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"]=txtClientAddressOfSender.Text;
						if (_DictOfWavFileContent!=null)
						{
							foreach (var entry in _DictOfWavFileContent)
							{ entry.Value.DictOfVariableContent["___CLIENT_ADDRESS_OF_SENDER___"]=txtClientAddressOfSender.Text; }
						}

						// The canvas text block is found by type full name and by the name of
						// tpClientAddressOfSender; the search stops at the first match.
						foreach (var child in canvasPage.Children)
						{
							if (((FrameworkElement)(child)).GetType().FullName.Equals(typeof(TextBlock).FullName) && ((TextBlock)(child)).Name.Equals(tpClientAddressOfSender.Name))
							{
								((TextBlock)(child)).Text=firstUseDlg.txtAddressOfSender.Text;
								break;
							}
						}
					}
				}
				if (dialogResult || firstUseDlg.Changed_Customer)
				{
					// Die im Kunden-Dialog eingegebenen Daten in das Hauptfenster kopieren
					_DictOfCustomers=firstUseDlg.DictOfCustomers;
					// The customer fields below change only when the dialog returns a dictionary.
					if (_DictOfCustomers!=null)
					{
						// The first entry with IsDefault becomes _DefaultCustomer as a new
						// Customer copy and fills the input fields through SetCustomerValues;
						// later default entries are not looked at.
						foreach (var entry in _DictOfCustomers)
						{
							if (entry.Value.IsDefault)
							{
								_DefaultCustomer=new Library.Database.Tables.Customers.Customer(entry.Value.Id, entry.Value.Name, entry.Value.Value0, entry.Value.Value1, entry.Value.Value2, entry.Value.Value3, entry.Value.Value4, entry.Value.IsDefault);
								SetCustomerValues(_DefaultCustomer);
								break;
							}
						}

						// Value0 to Value4 map to the placeholders ___CLIENT_CUSTOMER_1___ to
						// ___CLIENT_CUSTOMER_5___, in the empty content and in every loaded file.
						_WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_1___"]=_DefaultCustomer.Value0;
						_WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_2___"]=_DefaultCustomer.Value1;
						_WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_3___"]=_DefaultCustomer.Value2;
						_WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_4___"]=_DefaultCustomer.Value3;
						_WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_5___"]=_DefaultCustomer.Value4;
						if (_DictOfWavFileContent!=null)
						{
							foreach (var entry in _DictOfWavFileContent)
							{
								entry.Value.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"]=_SignatureDate.ToShortDateString();
								entry.Value.DictOfVariableContent["___CLIENT_CUSTOMER_1___"]=_DefaultCustomer.Value0;
								entry.Value.DictOfVariableContent["___CLIENT_CUSTOMER_2___"]=_DefaultCustomer.Value1;
								entry.Value.DictOfVariableContent["___CLIENT_CUSTOMER_3___"]=_DefaultCustomer.Value2;
								entry.Value.DictOfVariableContent["___CLIENT_CUSTOMER_4___"]=_DefaultCustomer.Value3;
								entry.Value.DictOfVariableContent["___CLIENT_CUSTOMER_5___"]=_DefaultCustomer.Value4;
							}
						}

						// Canvas text blocks named like tbClientCustomer0 to tbClientCustomer4
						// receive the text of the input boxes txtClientCustomer0 to
						// txtClientCustomer4 with the same digit.
						foreach (var child in canvasPage.Children)
						{
							var childElement=(FrameworkElement)(child);
							if (childElement.GetType().FullName.Equals(typeof(TextBlock).FullName))
							{
								if (((TextBlock)(childElement)).Name.Equals(tbClientCustomer0.Name))
								{
									((TextBlock)(childElement)).Text=txtClientCustomer0.Text;
								}
								else
								if (((TextBlock)(childElement)).Name.Equals(tbClientCustomer1.Name))
								{
									((TextBlock)(childElement)).Text=txtClientCustomer1.Text;
								}
								else
								if (((TextBlock)(childElement)).Name.Equals(tbClientCustomer2.Name))
								{
									((TextBlock)(childElement)).Text=txtClientCustomer2.Text;
								}
								else
								if (((TextBlock)(childElement)).Name.Equals(tbClientCustomer3.Name))
								{
									((TextBlock)(childElement)).Text=txtClientCustomer3.Text;
								}
								else
								if (((TextBlock)(childElement)).Name.Equals(tbClientCustomer4.Name))
								{
									((TextBlock)(childElement)).Text=txtClientCustomer4.Text;
								}
							}
						}
					}
				}
				if (dialogResult || firstUseDlg.Changed_Signature)
				{
					// Die im Siganture-Dialog eingegebenen Daten in das Hauptfenster kopieren
					_SignaturePlace=firstUseDlg.SignatureLocation;
					_SignatureDate=firstUseDlg.SignatureDate;
					// The update has no filter, so every row in clients gets the new location.
					using (var clients=new Library.Database.Tables.Clients())
					{ clients.ExecuteNonQuery("update clients set location = @value", new System.Collections.Generic.Dictionary<string, object> { { "@value", _SignaturePlace } }); }
					// Shown as "place, date", with the date in the current culture's short
					// pattern.
					txtClientSignatureLocationDate.Text=string.Format("{0}, {1}", _SignaturePlace, _SignatureDate.ToShortDateString());
					// Both signature placeholders are set in the empty content and in each loaded
					// file.
					_WavFileContentEmpty.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"]=_SignatureDate.ToShortDateString();
					_WavFileContentEmpty.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"]=_SignaturePlace;
					if (_DictOfWavFileContent!=null)
					{
						foreach (var entry in _DictOfWavFileContent)
						{
							entry.Value.DictOfVariableContent["___REPORT_SIGNATURE_DATE___"]=_SignatureDate.ToShortDateString();
							entry.Value.DictOfVariableContent["___REPORT_SIGNATURE_PLACE___"]=_SignaturePlace;
						}
					}

					foreach (var child in canvasPage.Children)
					{
						// Only the canvas block named like tbClientSignatureLocationDate is
						// updated; the loop stops at the first match.
						if (((FrameworkElement)(child)).GetType().FullName.Equals(typeof(TextBlock).FullName) && ((TextBlock)(child)).Name.Equals(tbClientSignatureLocationDate.Name))
						{
							((TextBlock)(child)).Text=txtClientSignatureLocationDate.Text;
							break;
						}
					}
				}
				if (dialogResult || firstUseDlg.Changed_Location)
				{
					// The location Tag holds string[] { latitude, longitude }. Without it, the
					// coordinates stay unchanged even when the section counts as changed.
					if (firstUseDlg.txtLocation.Tag!=null)
					{
						latitude=((string[])(firstUseDlg.txtLocation.Tag))[0].Replace(".", ",");
						longitude=((string[])(firstUseDlg.txtLocation.Tag))[1].Replace(".", ",");
						Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLatitude", latitude.Replace(",", "."));
						Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GEO, "CurLongitude", longitude.Replace(",", "."));
						statusBarItemTextBlockGeoLocation.Tag=new string[] { latitude, longitude };
						// Stored and shown exactly as in menuDataGeoLocation_Click: dot in the INI
						// file, comma in memory, and at most 7 characters per part in the status
						// bar.
						statusBarItemTextBlockGeoLocation.Text=string.Format("{0} / {1}", latitude.Substring(0, Math.Min(latitude.Length, "-xx,xxx".Length)), longitude.Substring(0, Math.Min(longitude.Length, "-xx,xxx".Length)));
					}
				}
				if (dialogResult || firstUseDlg.Changed_PathPdf)
				{
					// A PDF path is accepted only when the directory exists. It is then stored in
					// the common INI and becomes App.PathToStorePdf.
					if (!string.IsNullOrEmpty(firstUseDlg.txtPathToPdf.Text) && System.IO.Directory.Exists(firstUseDlg.txtPathToPdf.Text))
					{
						Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_Common, Library.Tools.IniFile.INI_SECTION.PDF, "Path", firstUseDlg.txtPathToPdf.Text);
						App.PathToStorePdf=firstUseDlg.txtPathToPdf.Text;
					}
				}

				if (isFirstUse)
				{
					// _FirstUse stays true when the dialog was not confirmed, so the first-use
					// state remains in effect. bool.ToString writes "True" or "False".
					_FirstUse=!dialogResult;
					Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_Common, Library.Tools.IniFile.INI_SECTION.COMMON, "FirstUse", _FirstUse.ToString());
				}
			}
		}

		private void menuPdf_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			// The check mark follows the field that menuPdfShowGridLines_Click toggles.
			menuPdfShowGridLines.IsChecked=_ShowGridLinesInPdf;
			if (_Last_UC_FileWavEntry!=null)
			{
				// PDF generation is offered only for a selected entry that IsReadyByUser marks as
				// ready.
				menuPdfGenerate.IsEnabled=_Last_UC_FileWavEntry.IsReadyByUser ? true : false;
			}
			else
			{
				menuPdfGenerate.IsEnabled=false;
			}
		}

		private void menuPdfAvailable_Click(object sender, RoutedEventArgs e)
		{
			using (UC.Window.SelectStoredPdfDlg selectStoredPdfDlg=new UC.Window.SelectStoredPdfDlg(Title, App.IniFileValues.IniFile_User))
			{
				selectStoredPdfDlg.Owner=this;
				if (selectStoredPdfDlg.ShowDialog().Value==true)
				{
					// The progress bar is shown while the files open, and its earlier visibility
					// is restored afterwards. DoEvents is called before the loop starts opening
					// files.
					var visibility=statusBarItemProgressBarProgress.Visibility;
					statusBarItemProgressBarProgress.Visibility=Visibility.Visible;
					DoEvents();

					// ItemsSource is cast to a list of StoredPdf. Each selected entry whose file
					// still exists is opened through the shell with its associated program,
					// maximized.
					foreach (var storedPdf in (System.Collections.Generic.IList<UC.Window.SelectStoredPdfDlg.StoredPdf>)(selectStoredPdfDlg.lvData.ItemsSource))
					{
						if (storedPdf.IsSelected && System.IO.File.Exists(storedPdf.PdfFile))
						{
							using (System.Diagnostics.Process process=new System.Diagnostics.Process { StartInfo={ FileName=storedPdf.PdfFile, UseShellExecute=true, WindowStyle=System.Diagnostics.ProcessWindowStyle.Maximized } })
							{
								// Disposing the Process object releases only the handle; the
								// started program keeps running.
								process.Start();
							}
						}
					}

					statusBarItemProgressBarProgress.Visibility=visibility;
				}
			}
		}

		private void menuPdfShowGridLines_Click(object sender, RoutedEventArgs e)
		{
			_ShowGridLinesInPdf=!_ShowGridLinesInPdf;
		}

		private void menuPdfGenerate_Click(object sender, RoutedEventArgs e)
		{
			tbGeneratePdf_Click(tbGeneratePdf, new RoutedEventArgs());
		}

		private void menuPdfOpenPathToStore_Click(object sender, RoutedEventArgs e)
		{
			// Explorer opens only when a storage path is set and the directory exists.
			if (!string.IsNullOrEmpty(App.PathToStorePdf) && System.IO.Directory.Exists(App.PathToStorePdf))
			{
				var process=System.Diagnostics.Process.Start("explorer.exe", App.PathToStorePdf);
			}
		}

		/// <summary>
		/// The toolbar data buttons forward to the same button handlers as the Data menu.
		/// </summary>
		private void tbDataLogo_Click(object sender, RoutedEventArgs e)
		{
			btnLogo_Click(btnLogo, new RoutedEventArgs());
		}

		private void tbDataSenderAddress_Click(object sender, RoutedEventArgs e)
		{
			btnAddressOfSender_Click(btnAddressOfSender, new RoutedEventArgs());
		}

		private void tbDataCustomer_Click(object sender, RoutedEventArgs e)
		{
			btnCustomers_Click(btnCustomers, new RoutedEventArgs());
		}

		private void tbDataReportNotice_Click(object sender, RoutedEventArgs e)
		{
			btnReportNotice_Click(btnReportNotice, new RoutedEventArgs());
		}

		private void tbDataSignature_Click(object sender, RoutedEventArgs e)
		{
			btnSignaturePlaceDate_Click(btnSignaturePlaceDate, new RoutedEventArgs());
		}

		private void menuView_SubmenuOpened(object sender, RoutedEventArgs e)
		{
		}

		private void menuViewZoomIn_Click(object sender, RoutedEventArgs e)
		{
			tbZoomIn_Click(tbZoomIn, new RoutedEventArgs());
		}

		private void menuViewZoomOut_Click(object sender, RoutedEventArgs e)
		{
			tbZoomOut_Click(tbZoomOut, new RoutedEventArgs());
		}

		private void menuViewSelectableData_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			// Each check mark shows whether its group box is currently in the selectable-data
			// panel.
			menuViewSelectableDataLogo.IsChecked=stackPanelScrollViewerSelectableData.Children.Contains(gbLogo);
			menuViewSelectableDataAddressOfSender.IsChecked=stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender);
			menuViewSelectableDataCustomers.IsChecked=stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers);
			menuViewSelectableDataNotice.IsChecked=stackPanelScrollViewerSelectableData.Children.Contains(gbNotice);
			menuViewSelectableDataSignature.IsChecked=stackPanelScrollViewerSelectableData.Children.Contains(gbSignatureLocationDate);
		}

		private void menuViewSelectableDataLogo_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is read as the wanted new state: checked inserts the box, unchecked
			// removes it, and both steps do nothing when the box is already in that state.
			if (menuViewSelectableDataLogo.IsChecked)
			{
				if (!stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
				{
					// The logo box always goes first.
					stackPanelScrollViewerSelectableData.Children.Insert(0, gbLogo);
				}
			}
			else
			{
				if (stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
				{
					stackPanelScrollViewerSelectableData.Children.Remove(gbLogo);
				}
			}

			// The choice is stored as "True" or "False" in the GUI section of the user INI.
			Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ShowSelectedLogo", menuViewSelectableDataLogo.IsChecked.ToString());
			// The splitter check runs after each change to the panel's children.
			CheckVisibilityOfGridMiddleInnerSpitter();
		}

		private void menuViewSelectableDataAddressOfSender_Click(object sender, RoutedEventArgs e)
		{
			if (menuViewSelectableDataAddressOfSender.IsChecked)
			{
				if (!stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender))
				{
					// The insert index counts the boxes that come before this one and are present,
					// which keeps the order logo, sender address, customers. For example, with the
					// logo shown the index is 1.
					int index=0;
					if (stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
					{ ++index; }
					stackPanelScrollViewerSelectableData.Children.Insert(index, gbAddressOfSender);
				}
			}
			else
			{
				if (stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender))
				{
					stackPanelScrollViewerSelectableData.Children.Remove(gbAddressOfSender);
				}
			}

			Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ShowSelectedAddressOfSender", menuViewSelectableDataAddressOfSender.IsChecked.ToString());
			CheckVisibilityOfGridMiddleInnerSpitter();
		}

		private void menuViewSelectableDataCustomers_Click(object sender, RoutedEventArgs e)
		{
			if (menuViewSelectableDataCustomers.IsChecked)
			{
				if (!stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers))
				{
					// Counts the logo and sender address boxes when present. For example, with
					// both shown the customers box goes to index 2, and with neither it goes to
					// index 0.
					int index=0;
					if (stackPanelScrollViewerSelectableData.Children.Contains(gbLogo))
					{ ++index; }
					if (stackPanelScrollViewerSelectableData.Children.Contains(gbAddressOfSender))
					{ ++index; }
					stackPanelScrollViewerSelectableData.Children.Insert(index, gbCustomers);
				}
			}
			else
			{
				if (stackPanelScrollViewerSelectableData.Children.Contains(gbCustomers))
				{
					stackPanelScrollViewerSelectableData.Children.Remove(gbCustomers);
				}
			}

			Library.Tools.IniFile.WriteToIni(App.IniFileValues.IniFile_User, Library.Tools.IniFile.INI_SECTION.GUI, "ShowSelectedCustomers", menuViewSelectableDataCustomers.IsChecked.ToString());
			CheckVisibilityOfGridMiddleInnerSpitter();
		}

		#endregion
		
	}
}
