using System;
using System.IO;

namespace Briviro.Utils
{
    /// <summary>
    /// Folders under LocalApplicationData/Briviro; the getters create nothing.
    /// </summary>
    public static class AppPath
    {
        private static string RootFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Briviro");

        /// <summary>
        /// Cache files of unsent data.
        /// </summary>
        public static string UserAnalyzeFolder => Path.Combine(RootFolder, "Analyze");

        /// <summary>
        /// Dumps written by the crash SDK.
        /// </summary>
        public static string CrashInfoFolder => Path.Combine(RootFolder, "CrashInfo");
    }
}
