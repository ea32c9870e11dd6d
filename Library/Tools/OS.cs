using System;
using System.IO;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Tools
{
    public static class OS
    {
        public static readonly Version WINDOWS10_1507 = new Version(10, 0, 10240);

        /// <summary>The Windows version, or null on any other system.</summary>
        public static Version GetCurrentVersion()
        {
            return OperatingSystem.IsWindows() ? Environment.OSVersion.Version : null;
        }

        /// <summary>True when Windows Media Player is installed, so that recordings can be played.</summary>
        public static bool GetMediaPlayer()
        {
            return OperatingSystem.IsWindows() &&
                   File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Windows Media Player", "wmplayer.exe"));
        }
    }
}
