using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Jalnolin.EA20.Storage.USB.Transfer.Library.WebApi;

[assembly: InternalsVisibleTo("Jalnolin.EA20.Storage.USB.Transfer.Library.Tests")]

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Helper
{
    public static class JalnolinUpload
    {
        /// <summary>Upload script; common ini [UPDATE] UploadUrl points elsewhere.</summary>
        public const string UPLOAD_URL = "https://www.upload-server.example/WaterCom/upload/upload.php";

        /// <summary>The program's common ini: %PUBLIC%\JALNOLIN\WaterCom\&lt;program name&gt;.ini, as App names it.</summary>
        internal static string IniFileCommon = Path.Combine(Environment.GetEnvironmentVariable("PUBLIC") ?? string.Empty, "JALNOLIN", "WaterCom",
                                                            (Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty) + ".ini");

        /// <summary>
        /// Uploads each file (key) with its content type (value) as form field "image". Returns null
        /// when every reply starts with SUCCESS, else the first failure; later files are not sent.
        /// </summary>
        public static Exception UploadFiles(Dictionary<string, string> dictOfUploadFiles)
        {
            string url = IniFile.ReadFromIni(IniFileCommon, IniFile.INI_SECTION.UPDATE, "UploadUrl", string.Empty);
            if (string.IsNullOrEmpty(url))
            {
                url = UPLOAD_URL;
            }

            foreach (KeyValuePair<string, string> pair in dictOfUploadFiles)
            {
                object[] result = Upload.HttpUploadFile(url, pair.Key, "image", pair.Value);

                if (result[1] != null)
                {
                    return (Exception)result[1];
                }
                if (result[0] == null || string.IsNullOrEmpty(result[0].ToString()))
                {
                    return new Exception("Result of upload is empty!");
                }
                if (!result[0].ToString().StartsWith("SUCCESS"))
                {
                    return new Exception("Result of upload doesn't report SUCCESS!");
                }
            }
            return null;
        }
    }
}
