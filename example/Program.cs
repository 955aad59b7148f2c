/*
 * Walks one BriviroAnalytics instance through a host's life. It posts what earlier runs cached,
 * sends events, an exception report, a cycle of monitor items and a channel action, then flushes,
 * caches what is left and disposes. MonitorAppKey is set in the initializer so that monitor items
 * are posted at all, and the Crashed handler adds its line to any crash dump.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Briviro;

namespace Example
{
    /// <summary>
    /// Uses the library as a host program does, from start to shutdown.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var analytics = new BriviroAnalytics("Example", "1.0.0", "example-key") { MonitorAppKey = "example-monitor" };
            BriviroService.Crashed += (s, e) => e.CrashInfoList.Add("Example crashed");
            Console.WriteLine("Device: " + analytics.HardwareInfo.DeviceidMd5 + ", screen " + analytics.HardwareInfo.Res);
            analytics.PostCacheData();

            analytics.PostEvent("start");
            analytics.PostEvent("open", "file.txt");
            analytics.PostEvent("export", new Dictionary<string, string> { { "format", "pdf" } });
            analytics.PostEvent("load", 1234L.ConvertMilliseconds());
            try
            {
                throw new InvalidOperationException("Example failure");
            }
            catch (Exception e)
            {
                analytics.PostException(e, "while exporting");
            }
            // Exactly one cycle's worth of items, so one monitor batch is filled.
            for (var i = 0; i < analytics.PostMonitorPerCycle; i++)
            {
                analytics.PostMonitor(new MonitorItem("memory", (i * 10) + "MB"));
            }
            // false: the install action is sent on every run, not only until one post of it
            // succeeds.
            analytics.PostChannel(ChannelActionType.Install, "example-channel", false, "user-1");
            analytics.PostNow();

            // Gives the sender time to post; what is still queued at shutdown is cached.
            Thread.Sleep(3000);
            analytics.CacheDataToLocal();
            analytics.Dispose();
        }
    }
}
