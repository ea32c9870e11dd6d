/*
 * Starts the WPF report app and gets its environment ready before the first window opens. On
 * startup it picks the UI language and removes the merged resource dictionaries that do not match
 * it. A named mutex keeps a second copy from running, and the app can relaunch itself when given a
 * restart flag. The nested settings class builds folders, ini files and the SQLite file path under
 * %PUBLIC% and %LOCALAPPDATA%, and uses defaults where the common ini gives no path. OnStartup
 * then creates missing ini files, data folders, a logo and the database, replays an embedded XML
 * list of SQL actions, parses the command line, and writes the bundled fonts and driver files.
 * OnExit releases the mutex, and ArgsContains looks up the parsed arguments.
 */
using IWshRuntimeLibrary;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Database;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Report;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop
{
  /// <summary>
  /// Interaktionslogik für "App.xaml"
  /// </summary>
  public partial class App : Application
  {
    private static string _TMP_DIR_NAME = $"~{ExeNameWithoutExtension}.Maps";
    /// <summary>
    /// Subfolder of the user's temp path where WriteFontFiles writes the bundled fonts.
    /// </summary>
    private static string _TMP_SUB_DIR_NAME = "~Jalnolin.EA20.Storage.USB.Transfer";

    /// <summary>
    /// Base language codes that resource pruning accepts. The part of the chosen code before '-' is
    /// lowercased and looked up here, so "zh-CN" matches "zh" and "de-AT" matches "de". "en" never
    /// reaches this check, because it is emptied just before it.
    /// </summary>
    private static List<string> LIST_OF_VALID_TWO_LETTER_ISO_LANGUAGE = new()
    {
      "cs",    // Čeština, Czech, tschechisch
      "de",    // Deutsch, German, deutsch
      "en",    // English, English, englisch
      "es",    // Español, Spanish, spanisch
      "fr",    // Français, French, französisch
      "hr",    // Hrvatski, Croatian, kroatisch
      "hu",    // Magyar nyelv, Hungarian, ungarisch
      "it",    // Italiano, Italian, italienisch
      "ja",    // 日本語, Japanese, Japanisch
      "ko",    // 한국어, Korean, Koreanisch
      "nl",    // Nederlands, Dutch, Niederländisch
      "pl",    // Polski, Polish, polnisch
      "pt",    // Português, Portugese, portugisisch
      "ru",    // Pусский, Russian, Russisch
      "sl",    // Slovenščina, Slovene, Slowenisch
      "sr",    // Srpsko, Serbian, Serbisch
      "tr",    //Türkçe, Turkish, türkisch
      "zh"     //中国人、（汉语）、Chinese, Chinesisch
    };

    /// <summary>
    /// Command-line arguments parsed in OnStartup, as key to value; a switch without "=" maps to
    /// itself. The dictionary is filled only after the database step, so anything reading it
    /// earlier in startup finds it empty.
    /// </summary>
    internal static Dictionary<string, string> StartUpArguments = new();

    /// <summary>
    /// Owned named mutex while this process is the first instance. It is null when another instance
    /// already holds it or after a restart handoff, and OnExit checks for that before releasing.
    /// </summary>
    internal static Mutex Mutex = null;

    /// <summary>
    /// UI culture name the thread had before any override from the user ini, for example "de-DE".
    /// </summary>
    internal static string OriginalLanguageOs = string.Empty;

    /// <summary>
    /// Comes from the PDF section of the common ini and stays empty when that key is absent.
    /// </summary>
    internal static string PathToStorePdf = string.Empty;

    /// <summary>
    /// The ini files, the database file, message box titles and the desktop link are all named
    /// after this value, so renaming the exe moves or renames all of them.
    /// </summary>
    internal static string ExeNameWithoutExtension { get { return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location); } }
    internal static string ExeNameWithExtension { get { return Path.GetFileName(Assembly.GetExecutingAssembly().Location); } }

    internal static string ExePath { get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }

    internal static string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }

    /// <summary>
    /// Resolves storage locations and typed ini entries. The folder getters create missing
    /// directories as a side effect and are recomputed on every read, so a changed ini path takes
    /// effect at the next access.
    /// </summary>
    internal sealed class IniFileValues
    {
      /// <summary>
      /// Base folder under the all-users PUBLIC profile, computed once when the class is first
      /// used.
      /// </summary>
      internal static readonly string PATH_USERS_PUBLIC_JALNOLIN = Path.Combine(Environment.GetEnvironmentVariable("PUBLIC"), "JALNOLIN");

      internal static string PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB
      {
        get
        {
          // Fixed subfolder that is created on each read if missing, so callers can write into it
          // without checking.
          string path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN, "WaterCom");
          if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }
          return path;
        }
      }

      /// <summary>
      /// Data folder: DATA/Path from the common ini, with %PUBLIC% expanded, otherwise DATA under
      /// the base folder. If reading or creating throws, the default path is returned without being
      /// created.
      /// </summary>
      internal static string PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA
      {
        get
        {
          string path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB, "DATA");
          try
          {
            // The default here is empty, so an empty result after the Replace below means the key
            // is absent or blank. For example, "%PUBLIC%\X\Data" becomes "C:\Users\Public\X\Data".
            path = IniFile.ReadFromIni(IniFile_Common, IniFile.INI_SECTION.DATA, "Path", string.Empty);
            path = path.Replace("%PUBLIC%", Environment.GetEnvironmentVariable("PUBLIC"));

            if (string.IsNullOrEmpty(path)) { path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB, "DATA"); }

            if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }
          }
          catch { path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB, "DATA"); }

          return path;
        }
      }

      /// <summary>
      /// Same pattern for the FILES section. The default sits under the resolved data folder, so a
      /// custom data path also moves the default files folder.
      /// </summary>
      internal static string PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES
      {
        get
        {
          string path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA, "Files");
          try
          {
            path = IniFile.ReadFromIni(IniFile_Common, IniFile.INI_SECTION.FILES, "Path", string.Empty);
            path = path.Replace("%PUBLIC%", Environment.GetEnvironmentVariable("PUBLIC"));

            if (string.IsNullOrEmpty(path)) { path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA, "Files"); }

            if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }
          }
          catch { path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA, "Files"); }

          return path;
        }
      }

      /// <summary>
      /// Database file. A custom location needs both DATABASE/Path and DATABASE/File; if either is
      /// empty, "&lt;exe name&gt;.sqlite3" in the data folder is used. Only Path gets %PUBLIC%
      /// expanded. For example, Path "%PUBLIC%\db" with File "a.sqlite3" gives
      /// "C:\Users\Public\db\a.sqlite3".
      /// </summary>
      internal static string FileDatabaseSQLite
      {
        get
        {
          string path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA, $"{ExeNameWithoutExtension}.sqlite3");
          try
          {
            string tmpPATH = IniFile.ReadFromIni(IniFile_Common, IniFile.INI_SECTION.DATABASE, "Path", string.Empty);
            tmpPATH = tmpPATH.Replace("%PUBLIC%", Environment.GetEnvironmentVariable("PUBLIC"));

            string tmpFILE = IniFile.ReadFromIni(IniFile_Common, IniFile.INI_SECTION.DATABASE, "File", string.Empty);
            if (!string.IsNullOrEmpty(tmpPATH) && !string.IsNullOrEmpty(tmpFILE))
            {
              if (!Directory.Exists(tmpPATH)) { Directory.CreateDirectory(tmpPATH); }
              path = Path.Combine(tmpPATH, tmpFILE);
            }
            else { path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA, $"{ExeNameWithoutExtension}.sqlite3"); }
          }
          catch { path = Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA, $"{ExeNameWithoutExtension}.sqlite3"); }

          return path;
        }
      }

      /// <summary>
      /// Shared ini in the base folder. It depends only on the base folder, so the getters above
      /// can read it without any circular lookup.
      /// </summary>
      internal static string IniFile_Common
      {
        get { return Path.Combine(PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB, $"{ExeNameWithoutExtension}.ini"); }
      }

      internal static string IniFile_User
      {
        // Per-user ini under LOCALAPPDATA. This getter does not create it; OnStartup does.
        get { return Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"), Path.Combine("JALNOLIN", Path.Combine("WaterCom", $"{ExeNameWithoutExtension}.ini"))); }
      }

      internal sealed class Color
      {
        /// <summary>
        /// Same brush instances as the file entry control, so both draw the same colors.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush JALNOLIN_ORANGE = UC.FileWavEntry.Color.JALNOLIN_ORANGE;
        public static System.Windows.Media.SolidColorBrush JALNOLIN_BLUE = UC.FileWavEntry.Color.JALNOLIN_BLUE;
      }

      internal sealed class NetworkCredentials
      {
        internal static IniFile.IniFileString Password = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwd");
        internal static IniFile.IniFileString Password_sec = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwds");
        internal static IniFile.IniFileString Username = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "User");

        /// <summary>
        /// Replaces the three entries with new instances bound to the same PROXY keys. Proxy below
        /// binds Pwd, Pwds and User too, but refreshing one class does not replace the other's
        /// instances.
        /// </summary>
        internal static void Refresh()
        {
          Password = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwd");
          Password_sec = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwds");
          Username = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "User");
        }
      }

      internal sealed class Proxy
      {
        /// <summary>
        /// All proxy entries come from the PROXY section of the common ini; only Port is given an
        /// explicit empty default.
        /// </summary>
        internal static IniFile.IniFileBoolean UseProxyDefault = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "UseDefaultProxy");
        internal static IniFile.IniFileBoolean UseProxy = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "UseProxy");
        internal static IniFile.IniFileString Host = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Host");
        internal static IniFile.IniFileString Password = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwd");
        internal static IniFile.IniFileString Password_sec = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwds");
        internal static IniFile.IniFileString Port = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Port", string.Empty);
        internal static IniFile.IniFileString Username = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "User");

        internal static void Refresh()
        {
          UseProxyDefault = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "UseDefaultProxy");
          UseProxy = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "UseProxy");
          Host = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Host");
          Password = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwd");
          Password_sec = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Pwds");
          Port = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "Port", string.Empty);
          Username = new(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PROXY, "User");
        }
      }

      /// <summary>
      /// From here on, the entries are bound to the per-user ini, and the last argument is the
      /// default. Of the flags, only UsbAllowed and DevicesWithoutSimCardAllowed default to true.
      /// </summary>
      internal static IniFile.IniFileList ListOfFtpKnownServer = new(IniFile_User, IniFile.INI_SECTION.DATA, "FtpServer");

      internal static IniFile.IniFileBoolean FtpAllowed = new(IniFile_User, IniFile.INI_SECTION.DATA, "FtpAllowed", false);

      internal static IniFile.IniFileBoolean FtpDeleteFiles = new(IniFile_User, IniFile.INI_SECTION.DATA, "FtpDeleteFiles", false);

      internal static IniFile.IniFileBoolean SetHtmlFileToLocal = new(IniFile_User, IniFile.INI_SECTION.DATA, "SetHtmlFileToLocal", false);

      internal static IniFile.IniFileBoolean UsbAllowed = new(IniFile_User, IniFile.INI_SECTION.DATA, "UsbAllowed", true);

      internal static IniFile.IniFileBoolean UsbDeleteFiles = new(IniFile_User, IniFile.INI_SECTION.DATA, "UsbDeleteFiles", false);

      internal static IniFile.IniFileBoolean UseFirefox = new(IniFile_User, IniFile.INI_SECTION.DATA, "UseFirefox", false);

      internal static IniFile.IniFileBoolean WiFiAllowed = new(IniFile_User, IniFile.INI_SECTION.DATA, "WiFiAllowed", false);

      internal static IniFile.IniFileBoolean DevicesWithoutSimCardAllowed = new(IniFile_User, IniFile.INI_SECTION.DATA, "DevicesWithoutSimCardAllowed", true);

      internal static IniFile.IniFileString Cloud = new(IniFile_User, IniFile.INI_SECTION.DATA, "Cloud");

      internal static IniFile.IniFileString Customer = new(IniFile_User, IniFile.INI_SECTION.DATA, "Customer", "Customer_A");

      internal static IniFile.IniFileString MapProvider = new(IniFile_User, IniFile.INI_SECTION.MAPS, "Provider", IniFile.MAP_PROVIDER.GOOGLE);

      /// <summary>
      /// The default engine is stored as the integer value of the enum member.
      /// </summary>
      internal static IniFile.IniFileInt32 BrowserEngine = new(IniFile_User, IniFile.INI_SECTION.MAPS, "BrowserEngine", Convert.ToInt32(IniFile.BROWSER_ENGINE_All.BROWSER_ENGINE_EdgeWebView2));

      /// <summary>
      /// Two folder-name entries in the AC200 section, each defaulting to its own key name.
      /// </summary>
      internal static List<IniFile.IniFileString> C200_AC200_FolderNames = new()
      {
        new(IniFile_User, IniFile.INI_SECTION.AC200, "A200Sounds", "A200Sounds"),
        new(IniFile_User, IniFile.INI_SECTION.AC200, "C200Data", "C200Data")
      };

      /// <summary>
      /// Bound to the common ini rather than the user ini, so it applies to every user of the
      /// machine; it defaults to true.
      /// </summary>
      internal static IniFile.IniFileBoolean CheckNewVersion = new(IniFile_Common, IniFile.INI_SECTION.COMMON, "CheckNewVersion", true);
    }

    /// <summary>
    /// The order matters: theme, language and resource pruning run first, then the single-instance
    /// check, the restart check, the shortcut, the ini files, the database, argument parsing, fonts
    /// and drivers. StartupUri is set last, so the paths that return early never open the window.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
      System.Version operatingSystemVersion = OS.GetCurrentVersion();
      // When the OS version is at or below Windows 10 1507 and the app resources point at the
      // AeroLite theme dictionary, all application resources are cleared. A null version skips
      // this.
      if (operatingSystemVersion != null &&
          operatingSystemVersion <= OS.WINDOWS10_1507 &&
          string.Compare(Application.Current.Resources.Source.OriginalString, "/PresentationFramework.AeroLite;component/themes/aerolite.normalcolor.xaml", true) == 0)
      {
        Application.Current.Resources.Clear();
      }

      PathToStorePdf = IniFile.ReadFromIni(IniFileValues.IniFile_Common, IniFile.INI_SECTION.PDF, "Path", string.Empty);

      // An empty value or "auto" means the OS culture is followed.
      string twoLetterISOLanguageName = IniFile.ReadFromIni(IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "Language", string.Empty);
      // Read before CurrentUICulture may be replaced below.
      OriginalLanguageOs = Thread.CurrentThread.CurrentUICulture.Name;

      //HACK: Language zh-CN is not delivered @Windows 11 for example!!! Don't know why!!!
      //So e.g. it is not possible to run the prog in China with this language and so on ....
      if (OriginalLanguageOs.ToLower().StartsWith("zh") && OriginalLanguageOs.Length > 2 && string.Compare(OriginalLanguageOs, "zh-CN", true) != 0)
      {
        if (string.IsNullOrEmpty(twoLetterISOLanguageName) || string.Compare(twoLetterISOLanguageName, "auto", true) == 0)
        {
          twoLetterISOLanguageName = "en";
          //HACK: Saved as default value for next start!!!
          IniFile.WriteToIni(IniFileValues.IniFile_User, IniFile.INI_SECTION.GUI, "Language", twoLetterISOLanguageName);
        }
      }

      // An explicit choice replaces the thread's UI culture. "zh" is widened to "zh-CN" to match
      // the ".zh-CN.xaml" resource suffix; "de" gives CultureInfo("de").
      if (!string.IsNullOrEmpty(twoLetterISOLanguageName) && string.Compare(twoLetterISOLanguageName, "auto", true) != 0)
      {
        if (string.Compare(twoLetterISOLanguageName, "zh", true) == 0) { twoLetterISOLanguageName = "zh-CN"; }
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(twoLetterISOLanguageName);
      }

      //NOTE: Remove resource languages, not to read in
      string twoLetterISOLanguageNameFinal = twoLetterISOLanguageName;
      // For "auto", the pruning language comes from the OS culture. "zh-CN" is kept whole, and
      // anything else is cut to its first two letters, so "de-AT" gives "de".
      if (string.IsNullOrEmpty(twoLetterISOLanguageNameFinal) || string.Compare(twoLetterISOLanguageNameFinal, "auto", true) == 0)
      {
        if (string.Compare(OriginalLanguageOs, "zh-CN", true) == 0) { twoLetterISOLanguageNameFinal = OriginalLanguageOs; }
        else { twoLetterISOLanguageNameFinal = OriginalLanguageOs.Substring(0, 2); }
      }
      // For example, "en" becomes empty here, so the first branch below removes every language
      // dictionary.
      if (string.Compare(twoLetterISOLanguageNameFinal, "en", true) == 0) { twoLetterISOLanguageNameFinal = string.Empty; }//HACK: "en" will never be eliminated below!!!
      // An unsupported code such as "sv" also becomes empty and falls back to the same neutral
      // set.
      if (!string.IsNullOrEmpty(twoLetterISOLanguageNameFinal) && !LIST_OF_VALID_TWO_LETTER_ISO_LANGUAGE.Contains(twoLetterISOLanguageNameFinal.Split('-')[0].ToLower())) { twoLetterISOLanguageNameFinal = string.Empty; }//HACK: invalid languages will never be eliminated below!!!
      // Neutral case: every dictionary with one of the listed language suffixes is removed, and
      // the others stay.
      if (string.IsNullOrEmpty(twoLetterISOLanguageNameFinal) || string.Compare(twoLetterISOLanguageNameFinal, "auto", true) == 0)
      {
        // Loops over a copy, because removing items from MergedDictionaries while enumerating it
        // directly would invalidate the enumerator.
        foreach (ResourceDictionary rd in new List<ResourceDictionary>(Application.Current.Resources.MergedDictionaries))
        {
          if (rd.Source.ToString().ToLower().EndsWith(".cs.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".de.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".en.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".es.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".fr.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".hr.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".hu.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".it.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".ja.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".ko.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".nl.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".pl.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".pt.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".ru.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".sl.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".sr.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".tr.xaml".ToLower()) ||
              rd.Source.ToString().ToLower().EndsWith(".zh-CN.xaml".ToLower()))
          {
            Application.Current.Resources.MergedDictionaries.Remove(rd);
          }
        }
      }
      else
      {
        // Language case: only dictionaries ending in ".<lang>.xaml", "Languages.xaml" or
        // "PrintTemplate\AC200.xaml" stay, so non-language dictionaries are removed too, unlike in
        // the other branch. Both sides are lowercased, so "zh-CN" matches ".zh-cn.xaml".
        foreach (ResourceDictionary rd in new List<ResourceDictionary>(Application.Current.Resources.MergedDictionaries))
        {
          if (!rd.Source.ToString().ToLower().EndsWith($".{twoLetterISOLanguageNameFinal.ToLower()}.xaml") &&
              !rd.Source.ToString().ToLower().EndsWith("Languages.xaml".ToLower()) &&
              !rd.Source.ToString().ToLower().EndsWith("PrintTemplate\\AC200.xaml".ToLower()))
          {
            Application.Current.Resources.MergedDictionaries.Remove(rd);
          }
        }
      }

      //HACK: This abort must be at the end, cause merged dictionaries must be loaded and show langauge correctly!
      //      Don't put this method under "void Application_Startup(object sender, StartupEventArgs e)"
      //      It won't work
      Boolean firstStart;
      // With true for initiallyOwned, this process owns the mutex only if it created it;
      // firstStart reports whether it did. Without a "Global\" prefix the name lives in the
      // session's local namespace.
      Mutex = new Mutex(true, "Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.exe", out firstStart);
      if (!firstStart)
      {
        // Dropping the reference keeps OnExit from releasing a mutex this process does not own.
        // The message key must survive the pruning above, because FindResource throws when a key
        // is missing.
        Mutex = null;
        MessageBox.Show((string)Application.Current.FindResource("App_MsgBox_Hint_AppAlreadyRunning"), ExeNameWithoutExtension, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        Application.Current.Shutdown();
        return;
      }
      base.OnStartup(e);


      // When a relaunch is started, the old process returns before any setup, and the new process
      // does all of it.
      if (CheckFor_RestartFromCmd(e))
      {
        return;
      }

      CheckFor_DesktopIconFromPUBLIC();

      if (!Directory.Exists(Path.GetDirectoryName(IniFileValues.IniFile_Common)))
      {
        try { Directory.CreateDirectory(Path.GetDirectoryName(IniFileValues.IniFile_Common)); }
        catch (Exception ex) { MessageBox.Show(ex.Message, ExeNameWithoutExtension, MessageBoxButton.OK, MessageBoxImage.Warning); }
      }

      // The common ini is written from the embedded template only when missing; an existing file
      // is never overwritten.
      if (!File.Exists(IniFileValues.IniFile_Common)) { File.WriteAllText(IniFileValues.IniFile_Common, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.template_inifile_common_ini); }

      // When the user folder is missing, the folder and an empty file are created, so the check
      // below finds the file and writes no header. A missing file in an existing folder gets just
      // a "[COMMON]" header and a blank line.
      if (!Directory.Exists(Path.GetDirectoryName(IniFileValues.IniFile_User)))
      {
        try
        {
          Directory.CreateDirectory(Path.GetDirectoryName(IniFileValues.IniFile_User));
          File.Create(IniFileValues.IniFile_User).Dispose();
        }
        catch (Exception ex) { MessageBox.Show(ex.Message, ExeNameWithoutExtension, MessageBoxButton.OK, MessageBoxImage.Warning); }
      }
      if (!File.Exists(IniFileValues.IniFile_User)) { File.WriteAllText(IniFileValues.IniFile_User, $"[{IniFile.INI_SECTION.COMMON}]{Environment.NewLine}{Environment.NewLine}"); }

      // Stays null unless the template is applied; the finally block closes it even when an action
      // throws.
      DbConnection dbConnectionSQLite = null;
      try
      {
        //NOTE: Create necessary directory
        if (!Directory.Exists(IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA))
        {
          Directory.CreateDirectory(IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA);
        }
        if (!Directory.Exists(IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES))
        {
          Directory.CreateDirectory(IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES);
        }
        // The logo is written once into the files folder. Its path is also inserted into "update"
        // actions marked replace="logofile".
        String fileLogoJalnolin = Path.Combine(IniFileValues.PATH_USERS_PUBLIC_JALNOLIN_EA20_STORAGE_USB_DATA_FILES, "logo_2019010100000000000.png");
        if (!File.Exists(fileLogoJalnolin))
        {
          global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.Jalnolin_Logo_ohneClaim_rgb_300dpi_transparent_png.Save(fileLogoJalnolin);
        }

        //NOTE: Create database
        if (!File.Exists(IniFileValues.FileDatabaseSQLite))
        {
          DbConnection.CreateDatabaseSQLite(IniFileValues.FileDatabaseSQLite);
          IniFile.WriteToIni(IniFileValues.IniFile_Common, IniFile.INI_SECTION.COMMON, "FirstUse", true.ToString());
        }

        //NOTE: Check version of database and apply newest according to the resource file for database configuration
        Boolean jalnolinDatabase_FixVersion = true;
        // Only the literal "False", in any case, turns the check off. A missing key or any other
        // value, such as "no", keeps it on.
        if (string.Compare(IniFile.ReadFromIni(IniFileValues.IniFile_Common, IniFile.INI_SECTION.DATABASE, "DoNotCheck", true.ToString()), false.ToString(), true) == 0) { jalnolinDatabase_FixVersion = false; }
        if (jalnolinDatabase_FixVersion)
        {
          // The template runs on every start, so its actions are written to be repeatable:
          // "create" checks sqlite_master, "insert" can be guarded by a condition, and errors from
          // "alter" are ignored.
          String config = global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.template_database_sqlite_xml;
          if (!string.IsNullOrEmpty(config))
          {
            XmlDocument doc = new();
            doc.LoadXml(config);
            // The template is applied only when its root is "jalnolin" and that root has exactly
            // one child, "database". Otherwise no connection is opened and nothing is executed.
            if (string.Compare(doc.DocumentElement.Name, "jalnolin", true) == 0)
            {
              XmlNode nodeJalnolin = doc.DocumentElement;
              if (nodeJalnolin.ChildNodes != null && nodeJalnolin.ChildNodes.Count == 1 && string.Compare(nodeJalnolin.ChildNodes[0].Name, "database", true) == 0)
              {
                XmlNode nodeDatabase = nodeJalnolin.ChildNodes[0];
                if (nodeDatabase.ChildNodes != null)
                {
                  // The connection gets the common ini, plus the folder and file name of the
                  // resolved database path.
                  dbConnectionSQLite = new DbConnection(IniFileValues.IniFile_Common, Path.GetDirectoryName(IniFileValues.FileDatabaseSQLite), Path.GetFileName(IniFileValues.FileDatabaseSQLite));
                  // Only element children are handled. Comments, text nodes and elements other
                  // than table or sql are skipped.
                  foreach (XmlNode eNode in nodeDatabase.ChildNodes)
                  {
                    if (eNode.NodeType == XmlNodeType.Element)
                    {
                      //NOTE: Actions to execute
                      if (string.Compare(eNode.Name, "table", true) == 0 ||
                          string.Compare(eNode.Name, "sql", true) == 0)
                      {
                        if (eNode.Attributes != null && eNode.Attributes.Count > 0)
                        {
                          // Attribute names are compared without regard to case further down. A
                          // duplicate name keeps its first value.
                          Dictionary<String, String> attribList = new();
                          foreach (XmlAttribute attrib in eNode.Attributes)
                          {
                            if (!attribList.ContainsKey(attrib.Name)) { attribList.Add(attrib.Name, attrib.Value); }
                          }

                          String tagKind = string.Empty;
                          String tagName = string.Empty;
                          String tagReplace = string.Empty;
                          String tagConditionResult = string.Empty;
                          String tagConditionsql = string.Empty;
                          // The "value" attribute acts on kind, name, replace and the condition
                          // attributes already read in this loop. Those attributes take effect
                          // only when they are enumerated before value.
                          foreach (KeyValuePair<String, String> attrib in attribList)
                          {
                            if (string.Compare(attrib.Key, "kind", true) == 0) { tagKind = attrib.Value; ; continue; }
                            if (string.Compare(attrib.Key, "name", true) == 0) { tagName = attrib.Value; ; continue; }
                            if (string.Compare(attrib.Key, "replace", true) == 0) { tagReplace = attrib.Value; ; continue; }
                            if (string.Compare(attrib.Key, "condition_sql", true) == 0) { tagConditionsql = attrib.Value; continue; }
                            if (string.Compare(attrib.Key, "condition_result", true) == 0) { tagConditionResult = attrib.Value; ; continue; }

                            if (string.Compare(attrib.Key, "value", true) == 0)
                            {
                              // For "alter", any error is ignored. For example, an ALTER TABLE ...
                              // ADD COLUMN that already ran on an earlier start fails and is
                              // skipped.
                              if (string.Compare(tagKind, "alter", true) == 0)
                              {
                                try { dbConnectionSQLite.ExecuteNonQuery(attrib.Value); }
                                catch (Exception ex) { String test = ex.Message; }
                                continue;
                              }

                              // For "create", the table name is quoted by doubling single quotes,
                              // so O'Brien becomes 'O''Brien'. The statement runs only when no
                              // table of that name exists; without a name attribute, "create" does
                              // nothing.
                              if (string.Compare(tagKind, "create", true) == 0 && !string.IsNullOrEmpty(tagName))
                              {
                                String sql = $"SELECT name FROM sqlite_master WHERE type = 'table' AND name = '{tagName.Replace("'", "''")}'";
                                if (dbConnectionSQLite.ExecuteScalar(sql) == null) { dbConnectionSQLite.ExecuteNonQuery(attrib.Value); }
                                continue;
                              }

                              if (string.Compare(tagKind, "insert", true) == 0)
                              {
                                Boolean doInsert = true;
                                // For "insert", when both condition attributes are set, the
                                // condition query decides. For example, "SELECT COUNT(*) FROM t"
                                // with condition_result "0" inserts only into an empty table. A
                                // null scalar skips the insert, and a non-numeric result throws
                                // into the outer catch, which ends the remaining actions.
                                if (!string.IsNullOrEmpty(tagConditionResult) && !string.IsNullOrEmpty(tagConditionsql))
                                {
                                  doInsert = false;
                                  Object res = dbConnectionSQLite.ExecuteScalar(tagConditionsql);
                                  if (res != null)
                                  {
                                    doInsert = Convert.ToInt32(res) == Convert.ToInt32(tagConditionResult);
                                  }
                                }
                                if (doInsert) { dbConnectionSQLite.ExecuteNonQuery(attrib.Value); }
                                continue;
                              }

                              // For "trigger", the statement always runs. An error goes to the
                              // outer catch and stops every action after it.
                              if (string.Compare(tagKind, "trigger", true) == 0)
                              {
                                dbConnectionSQLite.ExecuteNonQuery(attrib.Value);
                                continue;
                              }

                              // For "update" with replace="logofile", the logo path is put in as
                              // {0}, so "UPDATE x SET f='{0}'" gets the path. Any other braces in
                              // that SQL would make string.Format throw.
                              if (string.Compare(tagKind, "update", true) == 0)
                              {
                                String sql = attrib.Value;
                                if (!string.IsNullOrEmpty(tagReplace) && string.Compare(tagReplace, "logofile", true) == 0) { sql = string.Format(sql, fileLogoJalnolin); }
                                dbConnectionSQLite.ExecuteNonQuery(sql);
                                continue;
                              }
                            }
                          }
                        }
                        continue;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception ex) { MessageBox.Show(ex.Message, ExeNameWithoutExtension, MessageBoxButton.OK, MessageBoxImage.Warning); }
      finally { if (dbConnectionSQLite != null) { dbConnectionSQLite.Close(); } }

      foreach (String item in e.Args)
      {
        String tmpItem = item;

        // Only one leading character is stripped, so "--x" becomes "-x". "-RestartFromCmd" never
        // gets here, because the old process returns earlier and the new one does not receive it.
        if (tmpItem.StartsWith("-") || tmpItem.StartsWith("/")) { tmpItem = tmpItem.Substring(1); }
        // A leading "-" or "/" is stripped, and the text is split at the first "=". For example,
        // "-Lang=de" gives key "Lang" and value "de", and "/Demo" gives key and value "Demo". An
        // "=" in first position is kept as part of the key. A repeated key keeps its first value.
        if (tmpItem.IndexOf("=") > 0) { StartUpArguments.TryAdd(tmpItem.Substring(0, tmpItem.IndexOf("=")), tmpItem.Substring(tmpItem.IndexOf("=") + "=".Length)); }
        else { StartUpArguments.TryAdd(tmpItem.Substring(0), tmpItem.Substring(0)); }
      }

      // Font writing defaults to on; only the literal "False" turns it off, and then
      // WriteFontFiles acts only for ja, ko or zh-CN.
      Boolean forceWriteFont = true;
      if (string.Compare(IniFile.ReadFromIni(IniFileValues.IniFile_Common, IniFile.INI_SECTION.FONTS, "SetAlways", forceWriteFont.ToString()), false.ToString(), true) == 0) { forceWriteFont = false; }

      // Gets the final pruning language, which is empty for English, unsupported languages and the
      // neutral case.
      WriteFontFiles(Path.Combine(Path.GetTempPath(), _TMP_SUB_DIR_NAME), twoLetterISOLanguageNameFinal, forceWriteFont);
      // Driver files go beside the common ini.
      WriteDriverFiles(Path.GetDirectoryName(IniFileValues.IniFile_Common));

      StartupUri = new Uri("ReportTemplate.xaml", UriKind.Relative);
    }

    /// <summary>
    /// Returns without setting any resolver when always is false and the language is not ja, ko or
    /// zh-CN. Each bundled font file is written only if absent; an existing one is reused.
    /// </summary>
    private void WriteFontFiles(String root, String twoLetterISOLanguageName, Boolean always)
    {
      if (!always)
      {
        if (string.Compare(twoLetterISOLanguageName, "ja", true) != 0 &&
            string.Compare(twoLetterISOLanguageName, "ko", true) != 0 &&
            string.Compare(twoLetterISOLanguageName, "zh-CN", true) != 0)
        { return; }
      }

      try
      {
        if (!Directory.Exists(root))
        {
          Directory.CreateDirectory(root);
        }

        Dictionary<String, String> resolver = new();
        if (!File.Exists(Path.Combine(root, "arial.ttf"))) { File.WriteAllBytes(Path.Combine(root, "arial.ttf"), global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.font_arial_ttf); }
        if (!File.Exists(Path.Combine(root, "NotoSansCJKjp-Regular.otf"))) { File.WriteAllBytes(Path.Combine(root, "NotoSansCJKjp-Regular.otf"), global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.font_NotoSansCJKjp_Regular_otf); }
        if (!File.Exists(Path.Combine(root, "NotoSansCJKkr-Regular.otf"))) { File.WriteAllBytes(Path.Combine(root, "NotoSansCJKkr-Regular.otf"), global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.font_NotoSansCJKkr_Regular_otf); }
        if (!File.Exists(Path.Combine(root, "NotoSansCJKsc-Regular.otf"))) { File.WriteAllBytes(Path.Combine(root, "NotoSansCJKsc-Regular.otf"), global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.font_NotoSansCJKsc_Regular_otf); }

        // Maps font family names to files. The dictionary uses the default ordinal comparer, so
        // "arial" and "Arial" are different keys.
        resolver.Add("arial", Path.Combine(root, "arial.ttf"));
        resolver.Add("Noto Sans CJK jp", Path.Combine(root, "NotoSansCJKjp-Regular.otf"));
        resolver.Add("Noto Sans CJK kr", Path.Combine(root, "NotoSansCJKkr-Regular.otf"));
        resolver.Add("Noto Sans CJK sc", Path.Combine(root, "NotoSansCJKsc-Regular.otf"));

        // Extra fonts come from Font0_Name/Font0_File up to Font{Count-1}. With Count=2, indexes 0
        // and 1 are read. A non-numeric Count throws, shows a message box and leaves the resolver
        // unset.
        Int32 countFonts = Convert.ToInt32(IniFile.ReadFromIni(IniFileValues.IniFile_Common, IniFile.INI_SECTION.FONTS, "Count", "0"));
        for (Int32 i = 0; i < countFonts; i++)
        {
          String tmpFontName = IniFile.ReadFromIni(IniFileValues.IniFile_Common, IniFile.INI_SECTION.FONTS, $"Font{i}_Name", string.Empty);
          String tmpFontFile = IniFile.ReadFromIni(IniFileValues.IniFile_Common, IniFile.INI_SECTION.FONTS, $"Font{i}_File", string.Empty);

          if (!string.IsNullOrEmpty(tmpFontName) && !string.IsNullOrEmpty(tmpFontFile) && File.Exists(tmpFontFile))
          {
            // An entry is used only when both values are set and the file exists. A name already
            // present keeps its first mapping, so the ini cannot override the four bundled fonts.
            if (!resolver.ContainsKey(tmpFontName)) { resolver.Add(tmpFontName, tmpFontFile); }
          }
        }

        // Reached only when every step above succeeded.
        MyFontResolver.SetFontResolver(resolver);
      }
      catch (Exception exc) { MessageBox.Show(exc.Message); }
    }

    /// <summary>
    /// Builds &lt;root&gt;\Drivers\A200 and writes seven embedded driver files, each only when
    /// missing. Any failure shows its message and skips the files that follow.
    /// </summary>
    private void WriteDriverFiles(String root)
    {
      try
      {
        if (!Directory.Exists(root))
        {
          Directory.CreateDirectory(root);
        }
        root = Path.Combine(root, "Drivers");
        if (!Directory.Exists(root))
        {
          Directory.CreateDirectory(root);
        }
        root = Path.Combine(root, "A200");
        if (!Directory.Exists(root))
        {
          Directory.CreateDirectory(root);
        }

        String fileToWrite;

        fileToWrite = Path.Combine(root, "cdcacm_ms_sew.cat");
        if (!File.Exists(fileToWrite)) { File.WriteAllBytes(fileToWrite, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.driver_a200_cdcacm_ms_sew_cat); }

        fileToWrite = Path.Combine(root, "cdcacm_ms_sew.inf");
        if (!File.Exists(fileToWrite)) { File.WriteAllBytes(fileToWrite, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.driver_a200_cdcacm_ms_sew_inf); }

        fileToWrite = Path.Combine(root, "cdcacm_ms_sew.sys");
        if (!File.Exists(fileToWrite)) { File.WriteAllBytes(fileToWrite, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.driver_a200_cdcacm_ms_sew_sys); }

        fileToWrite = Path.Combine(root, "cdcacm_ms_sew_x64.sys");
        if (!File.Exists(fileToWrite)) { File.WriteAllBytes(fileToWrite, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.driver_a200_cdcacm_ms_sew_x64_sys); }

        fileToWrite = Path.Combine(root, "setup.exe");
        if (!File.Exists(fileToWrite)) { File.WriteAllBytes(fileToWrite, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.driver_a200_setup_exe); }

        fileToWrite = Path.Combine(root, "setup.ini");
        if (!File.Exists(fileToWrite)) { File.WriteAllBytes(fileToWrite, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.driver_a200_setup_ini); }

        fileToWrite = Path.Combine(root, "vendor.cer");
        if (!File.Exists(fileToWrite)) { File.WriteAllBytes(fileToWrite, global::Jalnolin.EA20.Storage.USB.Transfer.Report.Desktop.Properties.Resources.driver_a200_vendor_cer); }
      }
      catch (Exception exc)
      {
        MessageBox.Show(exc.Message);
      }
    }

    protected override void OnExit(ExitEventArgs e)
    {
      // Releases only when this process still holds the mutex. It is null after a second-instance
      // refusal or a restart handoff.
      if (Mutex != null) { Mutex.ReleaseMutex(); }
      base.OnExit(e);
    }

    private void CheckFor_DesktopIconFromPUBLIC()
    {
      //NOTE: Create desktop icon, but only when run from the public JALNOLIN folder
      String exePathPUBLIC = Path.Combine(Environment.GetEnvironmentVariable("PUBLIC"), "JALNOLIN");
      // Every ".Desktop" is removed from the exe name, so an exe named "Foo.Desktop" must run from
      // PUBLIC\JALNOLIN\Foo. The comparison below ignores case.
      exePathPUBLIC = Path.Combine(exePathPUBLIC, ExeNameWithoutExtension.Replace(".Desktop", string.Empty));
      // The shortcut is made only when the exe runs from PUBLIC\JALNOLIN\<exe name without
      // ".Desktop"> and the install script lies beside it. The link starts that script, not the
      // exe.
      if (string.Compare(ExePath, exePathPUBLIC, true) == 0 && File.Exists(Path.Combine(ExePath, "InstallFromDtpExportToLocalPublic.cmd")))
      {
        String pathForLink = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        // The leading backslash is there because the name is appended to folder paths by plain
        // string concatenation.
        String nameOfLink = $"\\{ExeNameWithoutExtension} [PUBLIC].lnk";
        if (!File.Exists(pathForLink + nameOfLink))
        {
          Object shortcutLocation = "Desktop";

          WshShell wShell = new();
          // The COM Item call takes its argument by reference, so the folder name is passed
          // through an object variable.
          IWshShortcut shortcut = (IWshShortcut)wShell.CreateShortcut((String)wShell.SpecialFolders.Item(ref shortcutLocation) + nameOfLink);

          shortcut.Description = "Demo für A 200 / AC 200 / C 200 Dateien";
          // The link shows the exe's own icon even though its target is the script.
          shortcut.IconLocation = Path.Combine(ExePath, ExeNameWithExtension);
          shortcut.TargetPath = Path.Combine(ExePath, "InstallFromDtpExportToLocalPublic.cmd"); ;

          shortcut.Save();
        }
      }
    }

    private Boolean CheckFor_RestartFromCmd(StartupEventArgs e)
    {
      // Returns true only when the restart flag was found and a new process was started; the
      // caller then stops its own startup.
      if (e.Args != null && e.Args.Length > 0)
      {
        Boolean startAgain = false;
        List<String> args = new();
        foreach (String item in e.Args)
        {
          // The flag is matched case-insensitively and dropped. The other arguments are passed on
          // one by one, as they came.
          if (item.ToLower().Equals("-RestartFromCmd".ToLower())) { startAgain = true; continue; }
          args.Add(item);
        }

        if (startAgain)
        {
          // The mutex is given up and closed first, so that the new process is not refused as a second instance.
          Mutex.ReleaseMutex(); Mutex.Dispose(); Mutex = null;
          // The argument list overload passes each remaining argument separately to the same
          // executable.
          Process.Start(Environment.ProcessPath, args);
          // OnExit then finds Mutex null and skips the release.
          Current.Shutdown();
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Matches keys only, never values, case-insensitively, after removing one leading "-" or "/"
    /// from both sides. For example, ArgsContains("/demo") is true for "-Demo" or "Demo=1". A key
    /// parsed from "--Lang=de" is "-Lang", which matches "Lang" after this strip.
    /// </summary>
    internal static Boolean ArgsContains(String value)
    {
      Boolean foundArgValue = false;
      // StartUpArguments is filled late in OnStartup, so a call made earlier in startup returns
      // false.
      if (StartUpArguments != null)
      {
        if (value.StartsWith("-") || value.StartsWith("/"))
        {
          value = value.Substring(1);
        }
        value = value.ToLower();

        String tmpValue = string.Empty;
        foreach (KeyValuePair<String, String> item in StartUpArguments)
        {
          tmpValue = item.Key.ToLower();
          if (tmpValue.StartsWith("-") || tmpValue.StartsWith("/"))
          {
            tmpValue = tmpValue.Substring(1);
          }
          if (string.Compare(tmpValue, value, true) == 0)
          {
            foundArgValue = true;
            break;
          }
        }
      }
      return foundArgValue;
    }
  }
}
