/*
 * Handles the report page canvas of the ReportTemplate window. It clears elements added at run
 * time, turns double-clicks on canvas areas and the logo into the measurement-edit and logo
 * actions, and fills template variables in text from a measurement content dictionary. It also
 * loads client and customer rows from the SQLite-backed tables into dictionaries keyed by row id.
 * Both readers use the shared static BaseTable.DbConnection. Only ReadCustomersFromDb creates that
 * connection when it is null, so ReadClientsFromDb relies on it already existing.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Data;


using Microsoft.Win32;

using Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using Client = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.Client;
using Customer = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Customers.Customer;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Localization.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window;



namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
   /// <summary>
   /// Interaction logic for ReportTemplate.xaml
   /// </summary>
   internal sealed partial class ReportTemplate : Window
   {
      /// <summary>
      /// Empties the page canvas except for the hidden logo image, the hidden map image and the
      /// hidden map border, whose names are compared case-insensitively. Every TextBlock is
      /// removed, and so is any element of another type.
      /// </summary>
      private void CleanUpCanvasPage()
      {
         // Walks from the last child to the first so that removing index i-1 never shifts a child
         // that has not been visited yet; a forward loop would skip the element after each
         // removal.
         for (int i = canvasPage.Children.Count; i > 0; i--)
         {
            // The match is on the exact runtime type name, so a subclass of Image, Border or
            // TextBlock does not match here and falls through to the final branch, which removes
            // it.
            if (canvasPage.Children[i - 1].GetType().FullName.Equals("System.Windows.Controls.Image"))
            {
               // Only an image named like one of the two hidden template images stays on the
               // canvas.
               if (string.Compare((canvasPage.Children[i - 1] as Image).Name, imageLogoCanvasPageHidden.Name, true) != 0
                   && string.Compare((canvasPage.Children[i - 1] as Image).Name, imageMapCanvasPageHidden.Name, true) != 0)
               {
                  canvasPage.Children.Remove(canvasPage.Children[i - 1]);
               }
            }
            else if (canvasPage.Children[i - 1].GetType().FullName.Equals("System.Windows.Controls.Border"))
            {
               // A Border survives only when it is the hidden map border.
               if (string.Compare((canvasPage.Children[i - 1] as Border).Name, borderMapCanvasPageHidden.Name, true) != 0)
               {
                  canvasPage.Children.Remove(canvasPage.Children[i - 1]);
               }
            }
            else if (canvasPage.Children[i - 1].GetType().FullName.Equals("System.Windows.Controls.TextBlock"))
            {
               if (string.Compare((canvasPage.Children[i - 1] as TextBlock).Name.Substring(2), txtClientAddressOfSender.Name.Substring(3)) == 0
                   || string.Compare((canvasPage.Children[i - 1] as TextBlock).Name.Substring(2), txtClientCustomer0.Name.Substring(3)) == 0
                   || string.Compare((canvasPage.Children[i - 1] as TextBlock).Name.Substring(2), txtClientCustomer1.Name.Substring(3)) == 0
                   || string.Compare((canvasPage.Children[i - 1] as TextBlock).Name.Substring(2), txtClientCustomer2.Name.Substring(3)) == 0
                   || string.Compare((canvasPage.Children[i - 1] as TextBlock).Name.Substring(2), txtClientCustomer3.Name.Substring(3)) == 0
                   || string.Compare((canvasPage.Children[i - 1] as TextBlock).Name.Substring(2), txtClientCustomer4.Name.Substring(3)) == 0)
               {
                  canvasPage.Children.Remove(canvasPage.Children[i - 1]);
               }
               else
               {
                  canvasPage.Children.Remove(canvasPage.Children[i - 1]);
               }
            }
            else
            {
               // Any element type not listed above, such as a Canvas or Rectangle, is always
               // removed.
               canvasPage.Children.Remove(canvasPage.Children[i - 1]);
            }
         }
      }

      /// <summary>
      /// Runs only on a double-click (ClickCount 2) and only for the element named
      /// canvasPageRectGraphic, compared case-insensitively. The sender is cast to Canvas.
      /// </summary>
      private void canvasPageRectGraphic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         if (e.ClickCount == 2)
         {
            if (string.Compare((sender as Canvas).Name, "canvasPageRectGraphic", true) == 0)
            {
               // Reuses the measurement-edit button's handler, passing the button as sender and a
               // RoutedEventArgs carrying the same routed event.
               this.tbMeasurementEdit_Click(this.tbMeasurementEdit, new RoutedEventArgs(e.RoutedEvent));
               // Marks the click handled so that it does not bubble further up the element tree.
               e.Handled = true;
            }
         }
      }

      /// <summary>
      /// Same double-click routing as the graphic area, but the sender here is cast to Rectangle
      /// and matched against canvasPageRectMap.
      /// </summary>
      private void canvasPageRectMap_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         if (e.ClickCount == 2)
         {
            if (string.Compare((sender as Rectangle).Name, "canvasPageRectMap", true) == 0)
            {
               this.tbMeasurementEdit_Click(this.tbMeasurementEdit, new RoutedEventArgs(e.RoutedEvent));
               e.Handled = true;
            }
         }
      }

      /// <summary>
      /// Double-click on the quality area, which the sender cast treats as a Canvas, also opens the
      /// measurement editor.
      /// </summary>
      private void canvasPageRectQuality_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         if (e.ClickCount == 2)
         {
            if (string.Compare((sender as Canvas).Name, "canvasPageRectQuality", true) == 0)
            {
               // Unlike the other two area handlers, the forwarded event args carry no routed
               // event.
               this.tbMeasurementEdit_Click(this.tbMeasurementEdit, new RoutedEventArgs());
               e.Handled = true;
            }
         }
      }

      /// <summary>
      /// A double-click on the image named like the hidden logo image forwards to the logo button's
      /// click handler.
      /// </summary>
      private void imageLogo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         if (e.ClickCount == 2)
         {
            if (string.Compare((sender as Image).Name, imageLogoCanvasPageHidden.Name, true) == 0)
            {
               this.btnLogo_Click(this.btnLogo, new RoutedEventArgs(e.RoutedEvent));
               e.Handled = true;
            }
         }
      }

      /// <summary>
      /// Replaces every variable key of the content dictionary that occurs in text and returns the
      /// result, or text unchanged when wavFileContent is null. The result accumulates across keys.
      /// Some keys, however, replace the whole result rather than only the key inside it. changed
      /// reports whether any key containing ___CLIENT_ was found in the text.
      /// </summary>
      private string CheckTextVariable(Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate.WavFileContent wavFileContent, string text, ref bool changed)
      {
         // changed is reset first, so it is false whenever no client key is found, including when
         // wavFileContent is null.
         changed = false;  // init
         string result = text;
         if (wavFileContent != null)
         {
            foreach (KeyValuePair<string, object> keyValue in wavFileContent.DictOfVariableContent)
            {
               // The four rectangle and logo keys are never substituted into text.
               if (!keyValue.Key.Equals("___DEVICE_RECT_GRAPHIC___")
                   && !keyValue.Key.Equals("___DEVICE_RECT_MAP___")
                   && !keyValue.Key.Equals("___DEVICE_RECT_QUALITY___")
                   && !keyValue.Key.Equals("___REPORT_RECT_LOGO___"))
               {
                  // A key is processed only when it still occurs in the accumulated result, which
                  // may already be changed by earlier keys.
                  if (result.IndexOf(keyValue.Key) > -1)
                  {
                     if (keyValue.Key.IndexOf("_DATE_") > -1)
                     {
                        // A date value is rebuilt only when its first hyphen is at index 4 and it
                        // splits into exactly three parts; other shapes are inserted as they are.
                        if (keyValue.Value.ToString().IndexOf("-") == 4)                                               // yyyy-mm-dd
                        {
                           string[] seperatedDate = keyValue.Value.ToString().Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                           if (seperatedDate.Length == 3)
                           {
                              // The three parts become year, month and day at midnight and are
                              // formatted with the current culture's short date pattern.
                              // Non-numeric parts or an impossible date make Convert or the
                              // DateTime constructor throw.
                              result = result.Replace(keyValue.Key, new DateTime(Convert.ToInt32(seperatedDate[0]),
                                                                                 Convert.ToInt32(seperatedDate[1]),
                                                                                 Convert.ToInt32(seperatedDate[2]), 0, 0, 0).ToShortDateString());
                           }
                           else
                           {
                              result = result.Replace(keyValue.Key, keyValue.Value.ToString());
                           }
                        }
                        else
                        {
                           result = result.Replace(keyValue.Key, keyValue.Value.ToString());
                        }
                     }
                     else if (keyValue.Key.IndexOf("_TIME_") > -1)
                     {
                        // A time value counts as hh-mm-ss when its first hyphen is at index 2, so
                        // a value like 09-05-30 qualifies.
                        if (keyValue.Value.ToString().IndexOf("-") == 2)         // hh-mm-ss
                        {
                           string[] seperatedDate = keyValue.Value.ToString().Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                           if (seperatedDate.Length == 3)
                           {
                              // Traced example: 09-05-30 splits into 9, 5 and 30, becomes 09:05:30
                              // on day one of year one, and is then formatted with the current
                              // culture's short time pattern.
                              result = result.Replace(keyValue.Key, new DateTime(1, 1, 1, Convert.ToInt32(seperatedDate[0]),
                                                                                 Convert.ToInt32(seperatedDate[1]),
                                                                                 Convert.ToInt32(seperatedDate[2])).ToShortTimeString());
                           }
                           else
                           {
                              result = result.Replace(keyValue.Key, keyValue.Value.ToString());
                           }
                        }
                        else
                        {
                           result = result.Replace(keyValue.Key, keyValue.Value.ToString());
                        }
                     }
                     else if (keyValue.Key.Equals("___DEVICE_PIPEDATA_R2C3___"))                                 // pipe material
                     {
                        // For pipe-data rows 2 to 6, column 3 makes the whole result become the
                        // return value of C200.GetPipeMaterial. The first argument is 0 when
                        // columns 2, 4 and 5 of the same row all equal "0", and 1 otherwise. All
                        // three companion keys must exist, or the indexer throws.
                        result = C200.GetPipeMaterial(wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R2C2___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R2C4___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R2C5___"].Equals("0") ? 0 : 1, keyValue.Value.ToString());
                     }
                     else if (keyValue.Key.Equals("___DEVICE_PIPEDATA_R3C3___"))
                     {
                        result = C200.GetPipeMaterial(wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R3C2___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R3C4___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R3C5___"].Equals("0") ? 0 : 1, keyValue.Value.ToString());
                     }
                     else if (keyValue.Key.Equals("___DEVICE_PIPEDATA_R4C3___"))
                     {
                        result = C200.GetPipeMaterial(wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R4C2___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R4C4___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R4C5___"].Equals("0") ? 0 : 1, keyValue.Value.ToString());
                     }
                     else if (keyValue.Key.Equals("___DEVICE_PIPEDATA_R5C3___"))
                     {
                        result = C200.GetPipeMaterial(wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R5C2___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R5C4___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R5C5___"].Equals("0") ? 0 : 1, keyValue.Value.ToString());
                     }
                     else if (keyValue.Key.Equals("___DEVICE_PIPEDATA_R6C3___"))
                     {
                        result = C200.GetPipeMaterial(wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R6C2___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R6C4___"].Equals("0") &&
                                                      wavFileContent.DictOfVariableContent["___DEVICE_PIPEDATA_R6C5___"].Equals("0") ? 0 : 1, keyValue.Value.ToString());
                     }
                     else if (keyValue.Key.Equals("___DEVICE_DISTANCE_TRANSMITTER_A___") || keyValue.Key.Equals("___DEVICE_DISTANCE_TRANSMITTER_B___"))
                     {
                        // A transmitter distance replaces the whole result with one of three
                        // values. It is empty for a null or empty value, the blank marker when the
                        // value equals the marker, and otherwise the number with one decimal.
                        result = string.Empty;
                        if (keyValue.Value != null && !string.IsNullOrEmpty(keyValue.Value.ToString()))
                        {
                           result = BLANK_DEVICE_DATA_FOR_MARKER;
                           if (!keyValue.Value.ToString().Equals(BLANK_DEVICE_DATA_FOR_MARKER))
                           {
                              // Convert.ToSingle parses with the current culture; for example,
                              // 12.345 is shown as 12.3.
                              result = $"{Convert.ToSingle(keyValue.Value):f1}";
                           }
                        }
                     }
                     else if (keyValue.Key.Equals("___DEVICE_DURATION_OF_MEAS___"))
                     {
                        result = string.Empty;
                        if (keyValue.Value != null && !string.IsNullOrEmpty(keyValue.Value.ToString()))
                        {
                           result = BLANK_DEVICE_DATA_FOR_MARKER;
                           if (!keyValue.Value.ToString().Equals(BLANK_DEVICE_DATA_FOR_MARKER))
                           {
                              // The value is taken as seconds, and any full hours are dropped by
                              // the modulo. Example: 3725 % 3600 = 125, which gives 2 minutes and
                              // 5 seconds, shown as 02:05.
                              int tmpSeconds = Convert.ToInt32(keyValue.Value) % 3600;
                              int minutes = tmpSeconds / 60;
                              int seconds = tmpSeconds % 60;

                              result = $"{minutes:d2}:{seconds:d2}";
                           }
                        }
                     }
                     else
                     {
                        // Any other key is replaced in place by its value's string form, and every
                        // occurrence of it is replaced.
                        result = result.Replace(keyValue.Key, keyValue.Value.ToString());
                     }

                     // changed is set for any client key that occurred in the text, whichever
                     // branch handled it.
                     if (keyValue.Key.IndexOf("___CLIENT_") > -1)
                     {
                        changed = true;
                     }
                  }
                  // Runs for every non-skipped key, even one not found, so text always holds the
                  // latest accumulated result when it is returned.
                  text = result;
               }
            }
         }
         return text;
      }

      /// <summary>
      /// Builds a dictionary of clients keyed by row id from a six-column select on the clients
      /// table. It returns an empty dictionary when GetDataTable yields null.
      /// </summary>
      private Dictionary<long, Client> ReadClientsFromDb()
      {
         Dictionary<long, Client> dictClients = new Dictionary<long, Client>();

         // Assumes BaseTable.DbConnection has already been created, for example by
         // ReadCustomersFromDb.
         BaseTable.DbConnection.Connect();
         string cmdText = string.Format("select {0}, {1}, {2}, {3}, {4}, {5} from {6}", Clients.Columns[Clients.COLUMNS.ID], Clients.Columns[Clients.COLUMNS.CUSTOMER_ID],
                            Clients.Columns[Clients.COLUMNS.LOCATION], Clients.Columns[Clients.COLUMNS.LOGOFILE], Clients.Columns[Clients.COLUMNS.NAME], Clients.Columns[Clients.COLUMNS.SENDER_ADDRESS], Clients.TABLE_NAME);
         using (Clients tabClients = new Clients())
         {
            DataTable dtClients = tabClients.GetDataTable(cmdText);
            if (dtClients != null)
            {
               // This provides the fallback keys -1, -2 and so on, counted per row, which are used
               // only if no column name matches the ID column.
               long tmpPriority = 0;
               foreach (DataRow drClients in dtClients.Rows)
               {
                  // rescue default priority
                  long priority = --tmpPriority;
                  foreach (DataColumn dcClients in dtClients.Columns)
                  {
                     // read out prioritiy
                     if (string.Compare(dcClients.ColumnName, Clients.Columns[Clients.COLUMNS.ID], true) == 0)
                     {
                        // The ID column is always selected, so in practice each row is keyed by
                        // its id. A duplicate id makes the later Dictionary.Add throw.
                        priority = Convert.ToInt64(drClients[dcClients.ColumnName]);
                     }
                  }
                  Dictionary<string, string> dict = new Dictionary<string, string>();
                  foreach (DataColumn dcClients in dtClients.Columns)
                  {
                     if (drClients.IsNull(dcClients))
                     {
                        // Null cells become empty strings. A null ID therefore reaches
                        // Convert.ToInt64 as an empty string and throws a FormatException.
                        dict.Add(dcClients.ColumnName, string.Empty);
                     }
                     else
                     {
                        dict.Add(dcClients.ColumnName, drClients[dcClients.ColumnName].ToString());
                     }
                  }
                  // A missing or empty customer id is stored as -1 in the client. All other text
                  // columns are passed through as read.
                  if (dict.ContainsKey(Clients.Columns[Clients.COLUMNS.CUSTOMER_ID]) && !string.IsNullOrEmpty(dict[Clients.Columns[Clients.COLUMNS.CUSTOMER_ID]]))
                  {
                     dictClients.Add(priority, new Client(Convert.ToInt64(dict[Clients.Columns[Clients.COLUMNS.ID]]), Convert.ToInt64(dict[Clients.Columns[Clients.COLUMNS.CUSTOMER_ID]]),
                                                          dict[Clients.Columns[Clients.COLUMNS.LOCATION]], dict[Clients.Columns[Clients.COLUMNS.LOGOFILE]],
                                                          dict[Clients.Columns[Clients.COLUMNS.NAME]], dict[Clients.Columns[Clients.COLUMNS.SENDER_ADDRESS]]));
                  }
                  else
                  {
                     dictClients.Add(priority, new Client(Convert.ToInt64(dict[Clients.Columns[Clients.COLUMNS.ID]]), -1,
                                                          dict[Clients.Columns[Clients.COLUMNS.LOCATION]], dict[Clients.Columns[Clients.COLUMNS.LOGOFILE]],
                                                          dict[Clients.Columns[Clients.COLUMNS.NAME]], dict[Clients.Columns[Clients.COLUMNS.SENDER_ADDRESS]]));
                  }
               }
            }
         }
         return dictClients;
      }

      /// <summary>
      /// Loads all customers keyed by id, writes the first row's name into the status bar, and
      /// copies the customer whose id equals the stored default customer id into defaultCustomer.
      /// If no row matches, defaultCustomer keeps the value the caller passed in.
      /// </summary>
      private Dictionary<long, Customer> ReadCustomersFromDb(ref Customer defaultCustomer)
      {
         Dictionary<long, Customer> dictCustomers = new Dictionary<long, Customer>();

         // Creates the shared connection from the common ini file and the SQLite database path on
         // first use. Later calls, including ReadClientsFromDb, reuse it.
         if (BaseTable.DbConnection == null)
         {
            BaseTable.DbConnection = new DbConnection(App.IniFileValues.IniFile_Common, App.IniFileValues.FileDatabaseSQLite);
         }
         BaseTable.DbConnection.Connect();

         long defaultCustomerId = -1;
         using (Clients tabClients = new Clients())
         {
            // The default id is read before the customer rows so that each row can be flagged as
            // it is built. It stays -1 only if the read returns -1.
            defaultCustomerId = tabClients.ReadDefaultCustomerId();
         }
         string cmdText = string.Format("select {0}, {1}, {2}, {3}, {4}, {5}, {6} from {7}", Customers.Columns[Customers.COLUMNS.ID], Customers.Columns[Customers.COLUMNS.NAME],
                                        Customers.Columns[Customers.COLUMNS.VALUE1], Customers.Columns[Customers.COLUMNS.VALUE2], Customers.Columns[Customers.COLUMNS.VALUE3],
                                        Customers.Columns[Customers.COLUMNS.VALUE4], Customers.Columns[Customers.COLUMNS.VALUE5],
                                        Customers.TABLE_NAME);
         using (Customers tabCustomers = new Customers())
         {
            DataTable dtCustomers = tabCustomers.GetDataTable(cmdText);
            if (dtCustomers != null)
            {
               long tmpPriority = 0;
               foreach (DataRow drCustomers in dtCustomers.Rows)
               {
                  // tmpPriority is still 0 only before the first decrement, so only the first
                  // row's name reaches the status bar.
                  if (tmpPriority == 0)
                  {
                     // put values of the first one into the statusbar
                     statusBarItemTextBlockCustomer.Text = drCustomers[Customers.Columns[Customers.COLUMNS.NAME]].ToString();
                  }
                  // rescue default priority
                  long priority = --tmpPriority;
                  // As with clients, the fallback key is replaced by the row's ID value once the
                  // ID column is found, compared case-insensitively.
                  foreach (DataColumn dcCustomers in dtCustomers.Columns)
                  {
                     // read out prioritiy
                     if (string.Compare(dcCustomers.ColumnName, Customers.Columns[Customers.COLUMNS.ID], true) == 0)
                     {
                        priority = Convert.ToInt64(drCustomers[dcCustomers.ColumnName]);
                     }
                  }
                  Dictionary<string, string> dict = new Dictionary<string, string>();
                  foreach (DataColumn dcCustomers in dtCustomers.Columns)
                  {
                     // There is no null check here: a null cell is a DBNull, whose ToString gives
                     // an empty string.
                     dict.Add(dcCustomers.ColumnName, drCustomers[dcCustomers.ColumnName].ToString());
                  }
                  // The IsDefault flag is true only when this row's id equals defaultCustomerId.
                  Customer cust = new Customer(Convert.ToInt64(dict[Customers.Columns[Customers.COLUMNS.ID]]),
                                               dict[Customers.Columns[Customers.COLUMNS.NAME]],
                                               dict[Customers.Columns[Customers.COLUMNS.VALUE1]],
                                               dict[Customers.Columns[Customers.COLUMNS.VALUE2]],
                                               dict[Customers.Columns[Customers.COLUMNS.VALUE3]],
                                               dict[Customers.Columns[Customers.COLUMNS.VALUE4]],
                                               dict[Customers.Columns[Customers.COLUMNS.VALUE5]],
                                               (Convert.ToInt64(dict[Customers.Columns[Customers.COLUMNS.ID]]) == defaultCustomerId));
                  // A duplicate id among the rows makes Dictionary.Add throw an ArgumentException.
                  dictCustomers.Add(priority, cust);
                  if (cust.IsDefault)
                  {
                     // A new Customer with the same fields is built for the caller instead of
                     // handing over the instance stored in the dictionary.
                     defaultCustomer = new Customer(cust.Id, cust.Name, cust.Value0, cust.Value1, cust.Value2, cust.Value3, cust.Value4, cust.IsDefault);
                  }
               }
            }
         }
         // An empty dictionary is returned when the table read gives null or no rows, and in that
         // case the status bar text is left unchanged.
         return dictCustomers;
      }
   }
}
