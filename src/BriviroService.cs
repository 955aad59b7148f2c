using System;

namespace Briviro
{
    /// <summary>
    /// Process-wide hooks for the host program.
    /// </summary>
    public static class BriviroService
    {
        /// <summary>
        /// Raised during a crash; handlers add lines to the dump through CrashInfoList.
        /// </summary>
        public static event EventHandler<CrashEventArgs> Crashed;

        internal static void OnCrashed(CrashEventArgs eventArgs)
        {
            Crashed?.Invoke(null, eventArgs);
        }
    }
}
