/*
 * Holds the state for one part of a partial report window: the default measurement system, the
 * service-mode and PDF grid-line flags, blank padding strings for markers, and placeholders for
 * the last file entry and for empty WAV content.
 */
using Jalnolin.EA20.Storage.USB.Transfer.Report.UC;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static Jalnolin.EA20.Storage.USB.Transfer.Report.UC.Window.ReportTemplate;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
    sealed partial class ReportTemplate : Window
    {
        #region WaterCom Setup

        const string SETUP_XML_DOWNLOAD_FILE = "Setup.Jalnolin.WaterCom.xml";

        bool _Expired = false;

        #region New Version (Download) Helper

        BackgroundWorker _Bgw_NewVersion = null;

        #endregion

        #endregion

        /// <summary>
        /// Because it is a partial method returning void, any call to it is dropped at compile time
        /// if no part of the class supplies a body.
        /// </summary>
        static partial void StaticConstructor_Region_Markertexts();

        const string BLANK_SENDER_OF_ADDRESS_FOR_MARKER = "                                                            "; //  60 * ' '

        const string BLANK_CUSTOMERX_FOR_MARKER = "                              "; //  30 * ' '

        const string BLANK_DEVICE_DATA_FOR_MARKER = "        "; //   8 * ' '

        KIND_OF_MEAS_SYSTEM _KindOfMeasSystem = KIND_OF_MEAS_SYSTEM.WATERCOM_WITH_RF;

        const string SERVICE_MODE_NUMBER = "8246";
        bool _IsServiceMode = false;
        bool _ShowGridLinesInPdf = false;

        FileWavEntry _Last_UC_FileWavEntry = null;

        /// <summary>
        /// This object is created when the window is constructed, unlike the other reference
        /// fields, which start as null.
        /// </summary>
        WavFileContent _WavFileContentEmpty = new WavFileContent();
    }
}
