/*
 * Bridge to a native crash SDK. The static constructor points the DLL search path at an x64 or x86
 * folder beside the entry assembly, so the native library loads from there, and stores the managed
 * dump callback. When the native side calls back, Crashed raises BriviroService.OnCrashed and
 * returns the collected lines joined by a separator line.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using Sytazo.IO;

namespace Briviro {
    internal class CrashApi {
        /// <summary>
        /// 设置 DLL 搜索路径
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Nonzero if the function succeeds or zero if the function fails</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool SetDllDirectory(string path);

        #region -- 结构体 AppInfo 进程内部信息　--

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AppInfo {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string AppKey;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Version;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string DeviceID;
        }

        #endregion

        #region -- 委托 DumpCallback 回调函数　--

        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays reachable and is not
        /// collected while the SDK may still call it.
        /// </summary>
        internal static DumpCallback BriviroDumpCallback;
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate string DumpCallback();

        private static readonly string Separator = Environment.NewLine + "-----------------------------------" +
                                                   Environment.NewLine;

        #endregion

        static CrashApi() {
            BriviroDumpCallback = Crashed;
            var directoryName = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (SetDllDirectory(Path.Combine(directoryName, Environment.Is64BitProcess ? "x64" : "x86"))) return;
            // A failure throws with the last Win32 error; from a static constructor this surfaces
            // as a TypeInitializationException on first use of the class.
            throw new Win32Exception();
        }

        [DllImport("CrashSDK.dll", CharSet = CharSet.Unicode, EntryPoint = "InitSDK")]
        public static extern bool InitCrashSDK(string dumpDir, AppInfo appInfo, DumpCallback callback);

        internal static string Crashed() {
            var eventArgs = new CrashEventArgs();
            BriviroService.OnCrashed(eventArgs);
            // If no handler adds text the list is empty and the result is an empty string.
            return string.Join(Separator, eventArgs.CrashInfoList);
        }

        public static bool InitSDK(string dumpDir, AppInfo appInfo, DumpCallback callback) {
            return InitCrashSDK(dumpDir, appInfo, callback);
        }
    }
}
