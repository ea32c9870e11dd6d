/*
 * Keeps program settings in plain ini files through static methods that share one lock.
 * ReadFromIni and WriteToIni each load the whole file into a list of lines and locate the key with
 * FindKey. Reading returns the text after '='. Writing changes the list and rewrites the entire
 * file. FindKey searches only the first section whose header matches, and it also tells WriteToIni
 * where a new key belongs. The nested IniFileString, IniFileBoolean, IniFileInt32 and IniFileList
 * classes read one key once in their constructor and convert it, falling back to a default; none
 * of them writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Tools
{
    /// <summary>
    /// Reads and writes ini files with the rules of the Win32 profile API: a missing file, section
    /// or key gives the default, section and key names match without case, values come back as
    /// written, and nothing throws. Section names are the INI_SECTION member names.
    /// </summary>
    public static class IniFile
    {
        /// <summary>
        /// Each member's ToString is the text between the brackets, so renaming a member means
        /// existing files no longer match and their keys read as defaults.
        /// </summary>
        public enum INI_SECTION { COMMON, DATA, FILES, DATABASE, PDF, GUI, PROXY, MAPS, AC200, FONTS, WAV, GRAPHICS, GEO, UPDATE, SORTING }

        public static class MAP_PROVIDER
        {
            public const string GOOGLE = "Google";
            public const string BING = "Bing";
            public const string HERE = "Here";
            public const string OPENSTREETMAP = "OpenStreetMap";
        }

        public enum BROWSER_ENGINE_All { BROWSER_ENGINE_EdgeWebView2 = 1 }

        // One lock for every file: the proxy settings are read from a background worker while the
        // UI thread may write.
        private static readonly object _Lock = new object();

        /// <summary>
        /// Any I/O or parse failure is swallowed and gives the default, exactly like a missing file
        /// or key; a null default becomes an empty string.
        /// </summary>
        public static string ReadFromIni(string iniFile, INI_SECTION section, string key, string defaultValue)
        {
            lock (_Lock)
            {
                try
                {
                    if (File.Exists(iniFile))
                    {
                        List<string> lines = ReadLines(iniFile);
                        int index = FindKey(lines, section.ToString(), key, out _);
                        if (index > -1)
                        {
                            // Everything after the first '=' is the value, trimmed: the line 'Key
                            // = "a=b" ' yields "a=b" here and a=b after the quote step.
                            string value = lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
                            // The length check keeps a lone '"' as it is, while "" becomes an
                            // empty string.
                            if (value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\""))
                            {
                                value = value.Substring(1, value.Length - 2);
                            }
                            return value;
                        }
                    }
                }
                catch
                {
                }
            }
            return defaultValue ?? string.Empty;
        }

        /// <summary>
        /// Replaces the key's line or adds one, then rewrites the whole file; returns false instead
        /// of throwing on any failure. The value is written unquoted, so a value that itself starts
        /// and ends with a double quote loses those quotes when read back.
        /// </summary>
        public static bool WriteToIni(string iniFile, INI_SECTION section, string key, string value)
        {
            lock (_Lock)
            {
                try
                {
                    List<string> lines = File.Exists(iniFile) ? ReadLines(iniFile) : new List<string>();
                    string line = key + "=" + (value ?? string.Empty);
                    // Three cases: the key exists, the section exists without the key, or the
                    // section is missing.
                    int index = FindKey(lines, section.ToString(), key, out int lastOfSection);
                    if (index > -1)
                    {
                        lines[index] = line;
                    }
                    else if (lastOfSection > -1)
                    {
                        // Inserting right after the section's last key or header keeps the new key
                        // inside its section even when blank lines or ';' comments follow.
                        lines.Insert(lastOfSection + 1, line);
                    }
                    else
                    {
                        // Without a matching section, a new header and the key are appended at the
                        // end of the file.
                        lines.Add("[" + section + "]");
                        lines.Add(line);
                    }
                    // Creates the folder if needed; taking the full path first lets a bare file
                    // name resolve to the current directory instead of an empty directory name.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(iniFile)));
                    // FileMode.Create truncates an existing file, so the file ends up holding
                    // exactly the list, written as UTF-8 without a byte order mark.
                    using (FileStream stream = new FileStream(iniFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
                    {
                        foreach (string l in lines)
                        {
                            writer.WriteLine(l);
                        }
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Other handles may keep the file open for reading or writing; the reader honours a byte
        /// order mark and otherwise assumes UTF-8.
        /// </summary>
        private static List<string> ReadLines(string iniFile)
        {
            List<string> lines = new List<string>();
            using (FileStream stream = new FileStream(iniFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        /// <summary>
        /// Index of the key's line in the first matching section, or -1. lastOfSection is the
        /// last header or key line of that section (-1 when the section is missing).
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int lastOfSection)
        {
            lastOfSection = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                // Lines are trimmed, so indented headers and keys still match.
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    // The next header ends the matching section, so a key that appears only in a
                    // later section of the same name is never found, and a write adds it to the
                    // first one.
                    if (inSection) { break; }
                    int end = line.IndexOf(']');
                    // '[PROXY]' gives PROXY, a header without ']' such as '[PROXY' also gives
                    // PROXY, and '[]' gives an empty name.
                    string name = (end > 0 ? line.Substring(1, end - 1) : line.Substring(1)).Trim();
                    inSection = string.Equals(name, section, StringComparison.OrdinalIgnoreCase);
                    if (inSection) { lastOfSection = i; }
                }
                else if (inSection && line.Length > 0 && !line.StartsWith(";"))
                {
                    // Every non-empty, non-comment line moves lastOfSection, even a line without
                    // '='.
                    lastOfSection = i;
                    int pos = line.IndexOf('=');
                    // Only the text before the first '=' is the key, trimmed and compared without
                    // case: ' proxy = x' matches Proxy.
                    if (pos > -1 && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>A string setting read once; empty or missing gives the default.</summary>
        public sealed class IniFileString
        {
            public IniFileString(string iniFile, INI_SECTION section, string key) : this(iniFile, section, key, string.Empty)
            {
            }

            public IniFileString(string iniFile, INI_SECTION section, string key, string defaultValue)
            {
                string value = ReadFromIni(iniFile, section, key, defaultValue);
                // ReadFromIni returns an empty string for a key that exists with no value, and
                // that case falls back to the default here too.
                Value = string.IsNullOrEmpty(value) ? defaultValue ?? string.Empty : value;
            }

            public string Value { get; }

            /// <summary>
            /// A null wrapper converts to null rather than throwing.
            /// </summary>
            public static implicit operator string(IniFileString value) => value?.Value;
        }

        /// <summary>A boolean setting read once; anything but True/False gives the default.</summary>
        public sealed class IniFileBoolean
        {
            public IniFileBoolean(string iniFile, INI_SECTION section, string key) : this(iniFile, section, key, false)
            {
            }

            public IniFileBoolean(string iniFile, INI_SECTION section, string key, bool defaultValue)
            {
                // bool.TryParse accepts True or False in any case; 1, yes or an empty value give
                // the default. Setting Value changes only this object, never the file.
                Value = bool.TryParse(ReadFromIni(iniFile, section, key, string.Empty), out bool value) ? value : defaultValue;
            }

            public bool Value { get; set; }
        }

        /// <summary>An integer setting read once; a value that is not a number gives the default.</summary>
        public sealed class IniFileInt32
        {
            public IniFileInt32(string iniFile, INI_SECTION section, string key, int defaultValue)
            {
                // Parsing uses the invariant culture and NumberStyles.Integer: ' -12 ' gives -12,
                // while '1,000' or '12.5' give the default.
                Value = int.TryParse(ReadFromIni(iniFile, section, key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
            }

            public int Value { get; }
        }

        /// <summary>A list setting read once, stored as one ';'-separated value.</summary>
        public sealed class IniFileList
        {
            public IniFileList(string iniFile, INI_SECTION section, string key)
            {
                // 'a; b;;c' gives a, b and c; a missing key gives an empty list, not null.
                Value = new List<string>(ReadFromIni(iniFile, section, key, string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            }

            public List<string> Value { get; }
        }
    }
}
