using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Briviro.Utils;

namespace Briviro.Tests
{
    /// <summary>
    /// The child process of the crash test: a host program that starts the crash SDK, adds two
    /// Crashed handlers and aborts.
    /// </summary>
    internal static class CrashProgram
    {
        [DllImport("libc")]
        private static extern void abort();

        private static void Main()
        {
            new BriviroAnalytics("CrashApp", "2.0", "crash-key");
            BriviroService.Crashed += (s, e) => e.CrashInfoList.Add("first");
            BriviroService.Crashed += (s, e) => e.CrashInfoList.Add("second");
            // The SDK starts in the background and creates its folder before it handles SIGABRT.
            SpinWait.SpinUntil(() => Directory.Exists(AppPath.CrashInfoFolder), 10000);
            Thread.Sleep(500);
            abort();
        }
    }
}
