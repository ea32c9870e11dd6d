/*
 * Shows one measurement file as an entry in a list and passes every click and mouse move to its
 * owner through events; the control opens nothing itself. The constructor sets the date and sort
 * field before SetFile so that title and subtitle come out in the chosen order; the owner adjusts
 * the entry later through properties such as IsPdf and IsReadyByUser. Selection is held by the
 * owner: the entry asks for it through UC_Ask_Selected when choosing a hover background, and a
 * click raises UC_Selected. The status text comes from a resource named after the progress result
 * and is hidden when the result is OK.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.UC
{
    /// <summary>
    /// One entry in the file list of the main window: file name, date, address, comment and
    /// status of one measurement, with buttons for the map, playback, the stored PDF and closing.
    /// </summary>
    public partial class FileWavEntry : UserControl
    {
        /// <summary>
        /// Any value other than OK is looked up as the resource FileWavEntry_ followed by the
        /// value, so each value needs a matching resource key.
        /// </summary>
        public static class PROGRESS_RESULT
        {
            public const string OK = "OK";
            public const string SERIALNO_NOT_SET = "SERIALNO_NOT_SET";
            public const string STRUCTURE_IS_NULL = "STRUCTURE_IS_NULL";
            public const string GPS_NOT_SET = "GPS_NOT_SET";
            public const string EXCEPTION = "EXCEPTION";
        }

        public static class Color
        {
            public static readonly SolidColorBrush JALNOLIN_ORANGE = new SolidColorBrush(System.Windows.Media.Color.FromRgb(238, 114, 2));
            public static readonly SolidColorBrush JALNOLIN_BLUE = new SolidColorBrush(System.Windows.Media.Color.FromRgb(33, 92, 168));
        }

        /// <summary>
        /// Filename puts the file name in the title and the date below it; Date swaps them.
        /// </summary>
        public enum SORTFIELD { Filename, Date }

        /// <summary>
        /// The owner answers with its selected entry; IsSelected compares that answer with this
        /// instance by reference.
        /// </summary>
        public delegate FileWavEntry UC_Ask_Selected_EventHandler();
        public delegate void UC_CloseFile_EventHandler(FileWavEntry sender);
        public delegate void UC_Map_EventHandler(FileWavEntry sender);
        public delegate void UC_MouseEnter_EventHandler(FileWavEntry sender);
        public delegate void UC_MouseLeave_EventHandler(FileWavEntry sender);
        public delegate void UC_PlayWav_EventHandler(FileWavEntry sender);
        public delegate void UC_Pdf_EventHandler(FileWavEntry sender);
        /// <summary>
        /// Select passes true for both flags.
        /// </summary>
        public delegate void UC_Selected_EventHandler(FileWavEntry sender, bool showMap, bool highlightPdfValues);

        public event UC_Ask_Selected_EventHandler UC_Ask_Selected;
        public event UC_CloseFile_EventHandler UC_CloseFile;
        public event UC_Map_EventHandler UC_Map;
        public event UC_MouseEnter_EventHandler UC_MouseEnter;
        public event UC_MouseLeave_EventHandler UC_MouseLeave;
        public event UC_PlayWav_EventHandler UC_PlayWav;
        public event UC_Pdf_EventHandler UC_Pdf;
        public event UC_Selected_EventHandler UC_Selected;

        // Same colours as the main window uses for a selected / not selected entry.
        private static readonly Brush SELECTED_BACKGROUND = Brushes.LightBlue;
        private static readonly Brush NOT_SELECTED_BACKGROUND = Brushes.WhiteSmoke;
        private static readonly Brush HOVER_BACKGROUND = Brushes.Gainsboro;

        /// <summary>
        /// Set only by the constructor; SetFile reads it on every call.
        /// </summary>
        private SORTFIELD _SortField;
        private bool _IsReadyByUser;
        private bool _IsPdf;

        public FileWavEntry()
        {
            InitializeComponent();
        }

        public FileWavEntry(string fileOfWav, DateTime startDateTime, string location, string comment, bool hasPlayableWav, SORTFIELD sortField, bool isNew)
            : this(fileOfWav, startDateTime, location, comment, hasPlayableWav, sortField, PROGRESS_RESULT.OK, isNew)
        {
        }

        public FileWavEntry(string fileOfWav, DateTime startDateTime, string location, string comment, bool hasPlayableWav, SORTFIELD sortField, string progressResult, bool isNew)
            : this()
        {
            // StartDateTime and _SortField must be set before SetFile, which formats the date and
            // picks the title from them.
            StartDateTime = startDateTime;
            _SortField = sortField;
            IsNew = isNew;
            SetFile(fileOfWav);
            SetAddress(location);
            Comment = comment;
            // Playback stays disabled unless the caller reports a playable recording.
            btnPlay.IsEnabled = hasPlayableWav;

            // An empty result counts as OK: GenerateNewFileUI leaves it empty when every check passed.
            if (string.IsNullOrEmpty(progressResult) || progressResult == PROGRESS_RESULT.OK)
            {
                SetStatusOk();
            }
            else
            {
                // A resource reference rather than a fixed string, so the text follows the
                // resource dictionary in effect: GPS_NOT_SET reads FileWavEntry_GPS_NOT_SET.
                tbStatus.SetResourceReference(TextBlock.TextProperty, "FileWavEntry_" + progressResult);
            }
        }

        public string FileOfWav { get; private set; }

        /// <summary>
        /// C:\Data\m1.wav gives m1.wav.
        /// </summary>
        public string FileOfWav_FileName => Path.GetFileName(FileOfWav);

        public DateTime StartDateTime { get; private set; }

        public bool IsNew { get; private set; }

        public string Comment
        {
            get => tbComment.Text;
            set => tbComment.Text = value ?? string.Empty;
        }

        /// <summary>
        /// Write-only: the device label is the only place the flag is kept.
        /// </summary>
        public bool IsA200
        {
            set => tbDevice.Text = value ? "A200" : "C200";
        }

        public bool IsReadyByUser
        {
            get => _IsReadyByUser;
            set
            {
                _IsReadyByUser = value;
                tbReady.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsPdf
        {
            get => _IsPdf;
            set
            {
                _IsPdf = value;
                btnPdf.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void SetFile(string fileOfWav)
        {
            FileOfWav = fileOfWav;
            // 'g' formats the date as the current culture's short date followed by short time.
            string date = StartDateTime.ToString("g");
            tbTitle.Text = _SortField == SORTFIELD.Filename ? FileOfWav_FileName : date;
            tbSubTitle.Text = _SortField == SORTFIELD.Filename ? date : FileOfWav_FileName;
        }

        public void SetAddress(string address)
        {
            tbAddress.Text = address ?? string.Empty;
        }

        public void SetStatusOk()
        {
            // Removes the resource reference the constructor may have set, so the status text no
            // longer follows a resource, and hides the status.
            tbStatus.ClearValue(TextBlock.TextProperty);
            tbStatus.Visibility = Visibility.Collapsed;
        }

        public void SetToolTip(string toolTip)
        {
            ToolTip = toolTip;
        }

        public void ClearToolTip()
        {
            ToolTip = null;
        }

        public void SetBackground(Brush brush)
        {
            Background = brush;
        }

        /// <summary>
        /// Selects the entry as a click on it does.
        /// </summary>
        public void Select()
        {
            // Only this entry's background changes here; the owner learns of the selection through
            // UC_Selected.
            Background = SELECTED_BACKGROUND;
            UC_Selected?.Invoke(this, true, true);
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Select();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // A selected entry keeps its selection colour while the mouse is over it.
            if (!IsSelected())
            {
                Background = HOVER_BACKGROUND;
            }
            UC_MouseEnter?.Invoke(this);
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores either the selection colour or the plain one, depending on the
            // owner's answer.
            Background = IsSelected() ? SELECTED_BACKGROUND : NOT_SELECTED_BACKGROUND;
            UC_MouseLeave?.Invoke(this);
        }

        private bool IsSelected()
        {
            // Without a handler, no entry counts as selected.
            return UC_Ask_Selected != null && UC_Ask_Selected() == this;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            UC_CloseFile?.Invoke(this);
        }

        private void btnMap_Click(object sender, RoutedEventArgs e)
        {
            UC_Map?.Invoke(this);
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            UC_PlayWav?.Invoke(this);
        }

        private void btnPdf_Click(object sender, RoutedEventArgs e)
        {
            UC_Pdf?.Invoke(this);
        }
    }
}
