/*
 * Draws the device graphic on the report page, keeps the sort settings in the user ini file, fills
 * in customer fields, shows or hides the service-mode menu entries and does the window's startup
 * work. DrawMaxMin checks its inputs and the canvas entry, stores the max/min pair with the
 * current wav file's variables, then hands off to a bar renderer or a trace renderer. Both
 * renderers clear the Canvas inside the "___DEVICE_RECT_GRAPHIC___" Border and draw only for a
 * full 256-sample set. Window_Loaded sizes the window, connects the database, prunes unreferenced
 * .bmp files and loads client and customer data. It copies the initial customer text into
 * _WavFileContentEmpty before GetSewBusAppParameter and GeneratePagePreview run, so a recreated
 * page can show it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables;
using Client = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Clients.Client;
using Customer = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Tables.Customers.Customer;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using static Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate;


namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    using Helper = Jalnolin.EA20.Storage.USB.Transfer.Library.Database.Helper;
internal sealed partial class ReportTemplate : Window, System.Windows.Markup.IComponentConnector
{
   #region ______________________ XAML ______________________

   /// <summary>
   /// Double-click handler for the hidden page image. A single click (ClickCount 1) does nothing,
   /// so single clicks stay free for other handlers.
   /// </summary>
   private void imageMapCanvasPageHidden_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
   {
      // IMPORTANT: make sure that the mouse has been clicked twice for a fast double-Click event
      if (e.ClickCount > 1)
      {
         // A double-click reuses the measurement-edit button's handler, so both routes run the
         // same edit code. Marking the event handled stops it from bubbling further.
         tbMeasurementEdit_Click(tbMeasurementEdit, new RoutedEventArgs());
         e.Handled = true;
         return;
      }
   }

   /// <summary>
   /// Renders the max/min sample lists into the device rectangle. filledGraphics picks vertical
   /// bars over connected traces. zeroCrossing puts the baseline at mid-height, so max and min
   /// extend in opposite directions.
   /// </summary>
   private void DrawMaxMin(List<Int16> listOfMax, List<Int16> listOfMin, Boolean filledGraphics, Boolean zeroCrossing)
   {
      // Either list being null cancels the drawing and leaves the canvas as it was.
      if (listOfMax == null || listOfMin == null)
      {
         return;
      }

      // The device graphic Border is looked up by this key in both renderers, so without it there
      // is nothing to draw into.
      if (_DictOfCanvasPageObject.ContainsKey("___DEVICE_RECT_GRAPHIC___") == false)
      {
         return;
      }

      // When no wav file is current or its content is not loaded, drawing goes on only if the
      // empty-page content exists. Nothing is stored in that case.
      if (_Last_UC_FileWavEntry == null || _DictOfWavFileContent == null || _DictOfWavFileContent.ContainsKey(_Last_UC_FileWavEntry.FileOfWav_FileName) == false)
      {
         if (_WavFileContentEmpty == null) return;
      }
      else
      {
         // The pair is stored only when the file's variables already hold this key, so the key is
         // never added here. The array holds references to the same two lists the caller passed.
         if (_DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent.ContainsKey("___DEVICE_RECT_GRAPHIC___"))
         {
            _DictOfWavFileContent[_Last_UC_FileWavEntry.FileOfWav_FileName].DictOfVariableContent["___DEVICE_RECT_GRAPHIC___"] = new Object[] { listOfMax, listOfMin };
         }
      }

      if (filledGraphics)
      {
         DrawMaxMin_Lines(zeroCrossing, listOfMax, listOfMin);
      }
      else
      {
         DrawMaxMin_Points(zeroCrossing, listOfMax, listOfMin);
      }
   }

   /// <summary>
   /// Bar-style renderer: each sample becomes a vertical line from the baseline, with bars for max
   /// and min drawn in the same dark gray.
   /// </summary>
   private void DrawMaxMin_Lines(Boolean zeroCrossing, List<Int16> listOfMax, List<Int16> listOfMin)
   {
      Border borderDevicePicture = _DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border;
      if (borderDevicePicture == null) return;

      Canvas canvasDeviceRect = borderDevicePicture.Child as Canvas;
      if (canvasDeviceRect == null) return;

      // Clearing first means a redraw replaces the old graphic. It also means an input of the
      // wrong size leaves the canvas empty.
      canvasDeviceRect.Children.Clear();

      // The Border's Width and Height set the drawing area. The Canvas children use the same
      // coordinates, with y growing downward.
      Double deviceRectWidth                                = borderDevicePicture.Width;
      Double deviceRectHeight                               = borderDevicePicture.Height;
      Int16[] arrayOfMax                                    = new Int16[ 256 ];
      Int16[] arrayOfMin                                    = new Int16[ 256 ];

      // Only the first half of each list is copied: a 512-entry list fills indices 0–255 from its
      // entries 0–255 and ignores entries 256–511. Math.Abs throws OverflowException for -32768.
      for (Int32 i = 0; i < Math.Min(arrayOfMax.Length, listOfMax.Count / 2); i++)
      {
         arrayOfMax[i] = Math.Abs(listOfMax[i]);
      }
      for (Int32 i = 0; i < Math.Min(arrayOfMin.Length, listOfMin.Count / 2); i++)
      {
         arrayOfMin[i] = Math.Abs(listOfMin[i]);
      }

      // Baseline y: the bottom edge by default, or mid-height when zeroCrossing is set (height 200
      // gives 100).
      Double pictureControlHeightCrossingValue              = deviceRectHeight;
      if (zeroCrossing)
      {
         pictureControlHeightCrossingValue                  = deviceRectHeight / 2.0;
      }

      // Drawing happens only when each list has 512 or 513 entries (Count / 2 == 256). Any other
      // size leaves the cleared canvas blank.
      if (listOfMax.Count / 2 == 256 && listOfMin.Count / 2 == 256)
      {
         // Both arrays hold absolute values at this point, so inputMax is the largest magnitude
         // across max and min, and inputMin stays 0.
         Int32 inputMax                                     = 0;
         Int32 inputMin                                     = 0;
         for (Int32 n = 0; n < Math.Min(arrayOfMin.Length, arrayOfMax.Length); n++)
         {
            inputMax                                        = Math.Max(inputMax, Math.Max(arrayOfMax[n], arrayOfMin[n]));
            inputMin                                        = Math.Min(inputMin, Math.Min(arrayOfMax[n], arrayOfMin[n]));
         }

         // Horizontal step per sample; a 512-wide rectangle gives 2 px per sample across the 256
         // samples.
         Double pixPerRow                                   = deviceRectWidth / Math.Min(arrayOfMax.Length, arrayOfMin.Length);
         // Scale from sample magnitude to pixels. Example: baseline 100 and inputMax 400 give
         // 0.25, so the largest sample reaches exactly the top or bottom edge. If every sample is
         // zero the factor stays 1 and all bars have zero length.
         Double heightFactor                                = 1;
         if (inputMax != 0 && inputMin != 0)
         {
            heightFactor                                    = pictureControlHeightCrossingValue / Math.Max(inputMax, Math.Abs(inputMin));
         }
         else if (inputMax != 0 && inputMin == 0)
         {
            heightFactor                                    = pictureControlHeightCrossingValue / inputMax;
         }
         else if (inputMax == 0 && inputMin != 0)
         {
            heightFactor                                    = pictureControlHeightCrossingValue / inputMin;
         }

         if (zeroCrossing)
         {
            // Runs i from 0 to 254 and draws columns i and i+1 each pass, so the last column (255)
            // is reached through i+1. Each pass adds four lines, 1020 in all.
            for ( Int32 i = 0; i < Math.Min(arrayOfMin.Length-1, arrayOfMax.Length-1); i++ )
            {
               Line linePointMin                            = new Line();
               linePointMin.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMin.StrokeThickness                 = 1;
               linePointMin.X1                              = i * pixPerRow;
               linePointMin.Y1                              = pictureControlHeightCrossingValue;
               linePointMin.X2                              = i * pixPerRow;
               // Subtracting moves upward in WPF coordinates, so min bars rise above the middle
               // line.
               linePointMin.Y2                              = (pictureControlHeightCrossingValue - arrayOfMin[i] * heightFactor);
               canvasDeviceRect.Children.Add(linePointMin);

               Line linePointMin2                           = new Line();
               linePointMin2.Stroke                         = new SolidColorBrush( Colors.DarkGray );
               linePointMin2.StrokeThickness                = 1;
               linePointMin2.X1                             = (i+1) * pixPerRow;
               linePointMin2.Y1                             = pictureControlHeightCrossingValue;
               linePointMin2.X2                             = (i+1) * pixPerRow;
               linePointMin2.Y2                             = (pictureControlHeightCrossingValue - arrayOfMin[i+1] * heightFactor);
               canvasDeviceRect.Children.Add(linePointMin2);

               Line linePointMax                            = new Line();
               linePointMax.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMax.StrokeThickness                 = 1;
               linePointMax.X1                              = i * pixPerRow;
               linePointMax.Y1                              = pictureControlHeightCrossingValue;
               linePointMax.X2                              = i * pixPerRow;
               // Adding moves downward, so max bars hang below the middle line and mirror the min
               // bars.
               linePointMax.Y2                              = arrayOfMax[i] * heightFactor + pictureControlHeightCrossingValue;
               canvasDeviceRect.Children.Add(linePointMax);

               Line linePointMax2                           = new Line();
               linePointMax2.Stroke                         = new SolidColorBrush( Colors.DarkGray );
               linePointMax2.StrokeThickness                = 1;
               linePointMax2.X1                             = (i+1) * pixPerRow;
               linePointMax2.Y1                             = pictureControlHeightCrossingValue;
               linePointMax2.X2                             = (i+1) * pixPerRow;
               linePointMax2.Y2                             = arrayOfMax[i+1] * heightFactor + pictureControlHeightCrossingValue;
               canvasDeviceRect.Children.Add(linePointMax2);
            }
         }
         else
         {
            // Without zero crossing both bars start at the bottom edge and grow upward. Because
            // they share the same color, the longer of max and min is what remains visible per
            // column.
            for ( Int32 i = 0; i < Math.Min(arrayOfMin.Length-1, arrayOfMax.Length-1); i++ )
            {
               Line linePointMin                            = new Line();
               linePointMin.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMin.StrokeThickness                 = 1;
               linePointMin.X1                              = i * pixPerRow;
               linePointMin.Y1                              = deviceRectHeight;
               linePointMin.X2                              = linePointMin.X1;
               linePointMin.Y2                              = deviceRectHeight - arrayOfMin[i] * heightFactor;
               canvasDeviceRect.Children.Add(linePointMin);

               Line linePointMin2                           = new Line();
               linePointMin2.Stroke                         = new SolidColorBrush( Colors.DarkGray );
               linePointMin2.StrokeThickness                = 1;
               linePointMin2.X1                             = (i+1) * pixPerRow;
               linePointMin2.Y1                             = deviceRectHeight;
               linePointMin2.X2                             = linePointMin2.X1;
               linePointMin2.Y2                             = deviceRectHeight - arrayOfMin[i+1] * heightFactor;
               canvasDeviceRect.Children.Add(linePointMin2);

               Line linePointMax                            = new Line();
               linePointMax.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMax.StrokeThickness                 = 1;
               linePointMax.X1                              = i * pixPerRow;
               linePointMax.Y1                              = deviceRectHeight;
               linePointMax.X2                              = linePointMax.X1;
               linePointMax.Y2                              = deviceRectHeight - arrayOfMax[i] * heightFactor;
               canvasDeviceRect.Children.Add(linePointMax);

               Line linePointMax2                           = new Line();
               linePointMax2.Stroke                         = new SolidColorBrush( Colors.DarkGray );
               linePointMax2.StrokeThickness                = 1;
               linePointMax2.X1                             = (i+1) * pixPerRow;
               linePointMax2.Y1                             = deviceRectHeight;
               linePointMax2.X2                             = linePointMax2.X1;
               linePointMax2.Y2                             = deviceRectHeight - arrayOfMax[i+1] * heightFactor;
               canvasDeviceRect.Children.Add(linePointMax2);
            }
         }
      }
   }

   /// <summary>
   /// Trace-style renderer: connects consecutive samples with line segments, giving one polyline
   /// for max and one for min. The guards, first-half copy, 256-sample size check and scaling match
   /// DrawMaxMin_Lines.
   /// </summary>
   private void DrawMaxMin_Points(Boolean zeroCrossing, List<Int16> listOfMax, List<Int16> listOfMin)
   {
      Border borderDevicePicture = _DictOfCanvasPageObject["___DEVICE_RECT_GRAPHIC___"] as Border;
      if (borderDevicePicture == null) return;

      Canvas canvasDeviceRect = borderDevicePicture.Child as Canvas;
      if (canvasDeviceRect == null) return;

      // Clearing before the size check means an input of the wrong size leaves the rectangle
      // empty.
      canvasDeviceRect.Children.Clear();

      Double deviceRectWidth                                = borderDevicePicture.Width;
      Double deviceRectHeight                               = borderDevicePicture.Height;

      Double pictureControlHeightCrossingValue              = deviceRectHeight;
      if (zeroCrossing)
      {
         pictureControlHeightCrossingValue                  = deviceRectHeight / 2.0;
      }

      Int16[] arrayOfMax                                    = new Int16[ 256 ];
      Int16[] arrayOfMin                                    = new Int16[ 256 ];
      for (Int32 i = 0; i < Math.Min(arrayOfMax.Length, listOfMax.Count / 2); i++)
      {
         arrayOfMax[i] = Math.Abs(listOfMax[i]);
      }
      for (Int32 i = 0; i < Math.Min(arrayOfMin.Length, listOfMin.Count / 2); i++)
      {
         arrayOfMin[i] = Math.Abs(listOfMin[i]);
      }

      // Segments are drawn only for a full set of 256 samples per list (512 or 513 entries).
      if (listOfMax.Count / 2 == 256 && listOfMin.Count / 2 == 256)
      {
         Int32 inputMax                                     = 0;
         Int32 inputMin                                     = 0;
         for (Int32 n = 0; n < Math.Min(arrayOfMin.Length, arrayOfMax.Length); n++)
         {
            inputMax                                        = Math.Max(inputMax, Math.Max(arrayOfMax[n], arrayOfMin[n]));
            inputMin                                        = Math.Min(inputMin, Math.Min(arrayOfMax[n], arrayOfMin[n]));
         }

         // Example: width 256 gives 1 px between neighboring points.
         Double pixPerRow                                   = deviceRectWidth / Math.Min(arrayOfMax.Length, arrayOfMin.Length);
         Double heightFactor                                = 1;
         if (inputMax != 0 && inputMin != 0)
         {
            heightFactor                                    = pictureControlHeightCrossingValue / Math.Max(inputMax, Math.Abs(inputMin));
         }
         else if (inputMax != 0 && inputMin == 0)
         {
            heightFactor                                    = pictureControlHeightCrossingValue / inputMax;
         }
         else if (inputMax == 0 && inputMin != 0)
         {
            heightFactor                                    = pictureControlHeightCrossingValue / inputMin;
         }

         if (zeroCrossing)
         {
            // 255 segments per trace join samples 0–255. Each segment runs from sample i to sample
            // i+1.
            for ( Int32 i = 0; i < Math.Min(arrayOfMin.Length - 1, arrayOfMax.Length - 1); i++ )
            {
               Line linePointMin                            = new Line();
               linePointMin.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMin.StrokeThickness                 = 1;
               linePointMin.X1                              = i * pixPerRow;
               // Min trace sits above the middle line, offset upward by the scaled magnitude.
               linePointMin.Y1                              = pictureControlHeightCrossingValue - arrayOfMin[i] * heightFactor;
               linePointMin.X2                              = (i + 1) * pixPerRow;
               linePointMin.Y2                              = pictureControlHeightCrossingValue - arrayOfMin[i + 1] * heightFactor;
               canvasDeviceRect.Children.Add(linePointMin);

               Line linePointMax                            = new Line();
               linePointMax.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMax.StrokeThickness                 = 1;
               linePointMax.X1                              = i * pixPerRow;
               // Max trace mirrors below the middle line, since adding to y moves down.
               linePointMax.Y1                              = arrayOfMax[i] * heightFactor + pictureControlHeightCrossingValue;
               linePointMax.X2                              = (i+1) * pixPerRow;
               linePointMax.Y2                              = arrayOfMax[i+1] * heightFactor + pictureControlHeightCrossingValue;
               canvasDeviceRect.Children.Add(linePointMax);
            }
         }
         else
         {
            // Here the baseline equals the full height, so both traces are measured upward from
            // the bottom edge and may cross each other.
            for ( Int32 i = 0; i < Math.Min(arrayOfMin.Length - 1, arrayOfMax.Length - 1); i++ )
            {
               Line linePointMin                            = new Line();
               linePointMin.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMin.StrokeThickness                 = 1;
               linePointMin.X1                              = i * pixPerRow;
               linePointMin.Y1                              = pictureControlHeightCrossingValue - arrayOfMin[i] * heightFactor;
               linePointMin.X2                              = (i + 1) * pixPerRow;
               linePointMin.Y2                              = pictureControlHeightCrossingValue - arrayOfMin[i + 1] * heightFactor;
               canvasDeviceRect.Children.Add(linePointMin);

               Line linePointMax                            = new Line();
               linePointMax.Stroke                          = new SolidColorBrush( Colors.DarkGray );
               linePointMax.StrokeThickness                 = 1;
               linePointMax.X1                              = i * pixPerRow;
               linePointMax.Y1                              = pictureControlHeightCrossingValue - arrayOfMax[i] * heightFactor;
               linePointMax.X2                              = (i+1) * pixPerRow;
               linePointMax.Y2                              = pictureControlHeightCrossingValue - arrayOfMax[i+1] * heightFactor;
               canvasDeviceRect.Children.Add(linePointMax);
            }
         }
      }
   }
   #endregion

   #region ______________________ ORDERING ______________________

   /// <summary>
   /// Reads the "Field" key of the SORTING section, defaulting to "datetime". Only a
   /// case-insensitive "filename" gives FILENAME. Empty, default or unknown text all fall back to
   /// DATETIME.
   /// </summary>
   private SORT_FIELD ReadSortingFieldFromIni()
   {
      String sortField                                      = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.SORTING, "Field", "datetime");

      if (!String.IsNullOrEmpty(sortField))
      {
         if ( String.Compare(sortField, "filename", true) == 0 )
         {
            return SORT_FIELD.FILENAME;
         }
      }

      return SORT_FIELD.DATETIME;
   }

   /// <summary>
   /// Writes the lowercase token that ReadSortingFieldFromIni recognizes, so a saved choice reads
   /// back unchanged. Any value other than FILENAME is stored as "datetime".
   /// </summary>
   private void WriteSortingFieldToIni(SORT_FIELD sortField)
   {
      if ( sortField == SORT_FIELD.FILENAME )
      {
         IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.SORTING, "Field", "filename");
      }
      else
      {
         IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.SORTING, "Field", "datetime");
      }
   }

   /// <summary>
   /// Reads the "Order" key with default "asc". Only a case-insensitive "desc" gives DESC, and
   /// everything else, including unrecognized text, yields ASC.
   /// </summary>
   private SORT_ORDER ReadSortingOrderFromIni()
   {
      String sortOrder                                      = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.SORTING, "Order", "asc");

      if (!String.IsNullOrEmpty(sortOrder))
      {
         if ( String.Compare(sortOrder, "desc", true) == 0 )
         {
            return SORT_ORDER.DESC;
         }
      }

      return SORT_ORDER.ASC;
   }

   /// <summary>
   /// Mirrors ReadSortingOrderFromIni: DESC is stored as "desc" and every other value as "asc".
   /// </summary>
   private void WriteSortingOrderToIni(SORT_ORDER sortOrder)
   {
      if ( sortOrder == SORT_ORDER.DESC )
      {
         IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.SORTING, "Order", "desc");
      }
      else
      {
         IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.SORTING, "Order", "asc");
      }
   }


   /// <summary>
   /// Copies a customer's name and five values into the customer labels and text boxes. A null
   /// customer changes nothing.
   /// </summary>
   private void SetCustomerValues(Customer customer)
   {
      if (customer != null)
      {
         labCustomerName.Content                            = customer.Name;
         txtClientCustomer0.Text                            = customer.Value0;
         txtClientCustomer1.Text                            = customer.Value1;
         txtClientCustomer2.Text                            = customer.Value2;
         txtClientCustomer3.Text                            = customer.Value3;
         txtClientCustomer4.Text                            = customer.Value4;

         // The status bar is updated only for the default customer. For other customers it keeps
         // whatever it showed before.
         if (customer.IsDefault)
         {
            statusBarItemTextBlockCustomer.Text             = customer.Name.ToString();
         }
      }
   }

   #endregion
   #region ____________________ OTHERS ______________________

   /// <summary>
   /// Invokes an empty delegate synchronously at Background priority on the current thread's
   /// dispatcher. Pending work at higher priority, such as input, layout and rendering, is
   /// processed before the call returns.
   /// </summary>
   protected void DoEvents()
   {
      System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (EmptyDelegate)delegate { });
   }

   /// <summary>
   /// Shows the additional menu entries in service mode and hides them otherwise
   /// </summary>
   private void SetServiceMode()
   {
      // Every add and remove below is guarded by a Contains or EndsWith check. Calling this
      // repeatedly with the same mode therefore changes nothing after the first call.
      if (_IsServiceMode)
      {
         if (!this.Title.EndsWith(" [Service mode]"))
         {
            // The suffix is appended once; the else branch removes exactly this text again by its
            // length.
            this.Title                                      = String.Concat(this.Title, " [Service mode]");
         }

         if (!menuPdf.Items.Contains(menuPdfShowGridLinesSep))
         {
            // Fixed indexes put the grid-lines separator and entry directly after the first item
            // of the PDF menu, in that order.
            menuPdf.Items.Insert(1, menuPdfShowGridLinesSep);
         }
         if (!menuPdf.Items.Contains(menuPdfShowGridLines))
         {
            menuPdf.Items.Insert(2, menuPdfShowGridLines);
         }
         if (!menuTools.Items.Contains(menuToolsPrintEmpty))
         {
            // Print-empty goes first in the Tools menu, followed by the updates separator at index
            // 1.
            menuTools.Items.Insert(0, menuToolsPrintEmpty);
         }
         if (!menuTools.Items.Contains(menuToolsUpdatesSep))
         {
            menuTools.Items.Insert(1, menuToolsUpdatesSep);
         }
         if (!menuTools.Items.Contains(menuToolsUploadSep))
         {
            // The upload separator is placed right after the updates entry. If that entry is
            // absent, IndexOf returns -1 and the separator goes to index 0.
            menuTools.Items.Insert(menuTools.Items.IndexOf(menuToolsUpdates) + 1, menuToolsUploadSep);
         }
         if (!menuTools.Items.Contains(menuToolsUpload))
         {
            // This must run after the separator insert, because its position is found by looking
            // the separator up.
            menuTools.Items.Insert(menuTools.Items.IndexOf(menuToolsUploadSep) + 1, menuToolsUpload);
         }
      }
      else
      {
         if (this.Title.EndsWith(" [Service mode]"))
         {
            // Cuts off only the trailing suffix length, leaving any other title text intact.
            this.Title                                      = this.Title.Substring(0, this.Title.Length - " [Service mode]".Length);
         }

         if (menuPdf.Items.Contains(menuPdfShowGridLinesSep))
         {
            menuPdf.Items.Remove(menuPdfShowGridLinesSep);
         }
         if (menuPdf.Items.Contains(menuPdfShowGridLines))
         {
            menuPdf.Items.Remove(menuPdfShowGridLines);
         }
         if (menuTools.Items.Contains(menuToolsPrintEmpty))
         {
            menuTools.Items.Remove(menuToolsPrintEmpty);
         }
         if (menuTools.Items.Contains(menuToolsUpdatesSep))
         {
            menuTools.Items.Remove(menuToolsUpdatesSep);
         }
         if (menuTools.Items.Contains(menuToolsUpload))
         {
            menuTools.Items.Remove(menuToolsUpload);
         }
         if (menuTools.Items.Contains(menuToolsUploadSep))
         {
            menuTools.Items.Remove(menuToolsUploadSep);
         }
      }
   }

   /// <summary>
   /// Startup sequence; the order matters, because the page preview at the end relies on the
   /// client, customer and empty-page values set before it.
   /// </summary>
   private void Window_Loaded(Object sender, RoutedEventArgs e)
   {
      // Default bounds: the work area less 100 px, but at least 800×600. A 1920×1040 work area
      // gives 1820×940.
      Left                                                  = 50;
      Top                                                   = 50;
      this.Width                                            = Math.Max(800, SystemParameters.WorkArea.Width - 100);
      this.Height                                           = Math.Max(600, SystemParameters.WorkArea.Height - 100);

      // A saved window position for this window type is applied after the defaults, so it takes
      // precedence over them.
      Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.Helper.WindowManager.ReadWindowPos(this, App.IniFileValues.IniFile_User, this.GetType().Name);
      
      // Any stored value other than the exact LARGE name (case-sensitive Equals), including a
      // missing key that yields SMALL, switches the toolbar to small.
      String toolbarSize                                    = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "ToolbarSize", TOOLBAR_SIZE.SMALL.ToString());
      if (toolbarSize.Equals(TOOLBAR_SIZE.LARGE.ToString()) == false)
      {
         menuViewToolbarSmall_Click(menuViewToolbarSmall, new RoutedEventArgs());
      }


      // The connection is static on BaseTable and created only once. Connect is still called on
      // every load.
      if (BaseTable.DbConnection == null)
      {
         BaseTable.DbConnection                             = new DbConnection(App.IniFileValues.IniFile_Common, App.IniFileValues.FileDatabaseSQLite);
      }
      BaseTable.DbConnection.Connect();

      using (PdfDataDevice pdfDataDevice          = new PdfDataDevice())
      {
         // Selects the field values of the PDF device table whose field name is
         // "___DEVICE_RECT_MAP___". These values are the files still in use.
         String query                                       = String.Format("select {0} from {1} where {2} = {3}", PdfDataDevice.Columns[PdfDataDevice.COLUMNS.FIELDVALUE], PdfDataDevice.TABLE_NAME, PdfDataDevice.Columns[PdfDataDevice.COLUMNS.FIELDNAME], Helper.GetStringValue("___DEVICE_RECT_MAP___"));
         using (System.Data.DataTable dataTable          = pdfDataDevice.GetDataTable(query))
         {
            List<String> listOfActiveFiles               = new List<String>();
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
               // The column is read by the literal name "fieldvalue", not through the Columns map
               // used to build the query.
               listOfActiveFiles.Add(row["fieldvalue"].ToString());
            }

            // DELETE INACTIVE FILES
            if (listOfActiveFiles.Count > 0)
            {
               // Pruning happens only when at least one active file is listed, so an empty table
               // never deletes anything.
               String[] inputDataFiles                      = System.IO.Directory.GetFiles(App.IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, "*.bmp");
               for (Int32 i = 0; i < inputDataFiles.Length; i++)
               {
                  String fileToCheck                        = inputDataFiles[i];
                  // GetFiles returns full paths, and List.Contains compares them character for
                  // character. A stored value kept only if it equals that path exactly.
                  if (listOfActiveFiles.Contains(fileToCheck) == false)
                  {
                     try
                     {
                        // A failed delete is ignored, and the loop goes on to the next file.
                        System.IO.File.Delete(fileToCheck);
                     }
                     catch { }
                  }
               }
            }
         }
      }

      // Only the first client in the dictionary is used; the loop breaks after it.
      _DictOfClients                                        = ReadClientsFromDb();
      if (_DictOfClients != null && _DictOfClients.Count > 0)
      {
         foreach ( KeyValuePair<Int64, Client> pairClient in _DictOfClients )
         {
            // The sender address and signature place are taken even if the client's logo file is
            // missing.
            txtClientAddressOfSender.Text                   = pairClient.Value.SenderAddress;
            _SignaturePlace                                 = pairClient.Value.Location;
            if (System.IO.File.Exists(pairClient.Value.LogoFile))
            {
               imageLogo.Tag                                = pairClient.Value.LogoFile;

               BitmapImage logoBitmap                       = new BitmapImage();
               logoBitmap.BeginInit();
               // OnLoad reads the whole image at EndInit, so the logo file is not held open by the
               // bitmap afterwards.
               logoBitmap.CacheOption                       = BitmapCacheOption.OnLoad;
               logoBitmap.UriSource                         = new Uri(pairClient.Value.LogoFile, System.UriKind.Absolute);
               logoBitmap.EndInit();

               imageLogo.Source                             = logoBitmap;
            }

            break;
         }
      }
      // If no client was read, _SignaturePlace keeps its earlier value. The date is shown in the
      // current culture's short date format.
      txtClientSignatureLocationDate.Text                   = String.Format("{0}, {1}", _SignaturePlace, _SignatureDate.ToShortDateString());


      Customer defaultCustomer                              = null;
      // The default customer comes back through the ref parameter and the full set through the
      // return value.
      _DictOfCustomers                                      = ReadCustomersFromDb(ref defaultCustomer);
      if (defaultCustomer != null)
      {
         _DefaultCustomer                                   = defaultCustomer;
         this.SetCustomerValues(_DefaultCustomer);
      }
      else
      {
         // Without a default in the database, a customer name saved under "LastUsedCustomer" is
         // looked up instead.
         String customerNameFromPrintCom                    = IniFile.ReadFromIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.DATA, "LastUsedCustomer", String.Empty);
         if (!String.IsNullOrEmpty(customerNameFromPrintCom))
         {
            foreach ( KeyValuePair<Int64, Customer> pairCustomer in _DictOfCustomers )
            {
               // Matching is case-insensitive, and the first match wins.
               if (String.Compare(pairCustomer.Value.Name, customerNameFromPrintCom, true) == 0)
               {
                  // The dictionary entry is flagged and the choice is written to the database.
                  // _DefaultCustomer then gets a separate Customer built from the same values.
                  pairCustomer.Value.IsDefault              = true;

                  // make it the default one
                  using (Clients clients           = new Clients())
                  {
                     clients.WriteDefaultCustomer(pairCustomer.Value.Id);
                  }

                  _DefaultCustomer                          = new Customer(pairCustomer.Value.Id, pairCustomer.Value.Name, pairCustomer.Value.Value0, pairCustomer.Value.Value1, pairCustomer.Value.Value2, pairCustomer.Value.Value3, pairCustomer.Value.Value4, pairCustomer.Value.IsDefault);
                  this.SetCustomerValues(_DefaultCustomer);
                  break;
               }
            }

            // IMPORTANT: we want to avoid that the same customer is shown every time we start up Datacom but we want to use this customer as default on the current session
            // this allows EA20-Select with some kind of presentation mode 
            IniFile.WriteToIni(App.IniFileValues.IniFile_User, IniFile.INI_SECTION.DATA, "LastUsedCustomer", String.Empty);
         }
      }

      // store the intial values for customer data to be able to show it once the page is recreated
      if (_WavFileContentEmpty != null)
      {
         // Text boxes 0–4 are stored under keys numbered 1–5. They capture whatever text the
         // customer steps above left in the boxes.
         _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_1___"]               = txtClientCustomer0.Text;
         _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_2___"]               = txtClientCustomer1.Text;
         _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_3___"]               = txtClientCustomer2.Text;
         _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_4___"]               = txtClientCustomer3.Text;
         _WavFileContentEmpty.DictOfVariableContent["___CLIENT_CUSTOMER_5___"]               = txtClientCustomer4.Text;
      }

      // Runs after the customer values are stored, directly before the preview is generated from
      // the state set up above.
      GetSewBusAppParameter();

      GeneratePagePreview();
   }

   #endregion
}
}
