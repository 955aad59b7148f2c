/*
 * Checks the hardware header an instance builds at start, the crash dump written by a separate
 * process, and the duration buckets of ConvertMilliseconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Briviro.Utils;
using Xunit;

namespace Briviro.Tests
{
    public class StartTests : TestBase
    {
        [Fact]
        public void HeaderIsStableAcrossInstancesAndDescribesThisMachine()
        {
            using (var first = new BriviroAnalytics("StartApp", "1.0", "key"))
            using (var second = new BriviroAnalytics("StartApp", "1.0", "key"))
            {
                Assert.Matches("^[0-9a-f]{32}$", first.HardwareInfo.DeviceidMd5);
                Assert.Equal(first.HardwareInfo.DeviceidMd5, second.HardwareInfo.DeviceidMd5);
                // The device hash is the same for two instances on one machine, while the session
                // id is new for each.
                Assert.NotEqual(first.HardwareInfo.SessionId, second.HardwareInfo.SessionId);
                var screen = Screen.PrimaryScreen.Bounds;
                Assert.Equal(screen.Width + "*" + screen.Height, first.HardwareInfo.Res);
                var memTotalKb = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"))
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
                // RAM is MemTotal from /proc/meminfo, in kB, turned into GB with one decimal:
                // 8388608 kB / 1024 / 1024 = 8, giving 8.0G.
                Assert.Equal((ulong.Parse(memTotalKb) / 1024.0 / 1024.0).ToString("F1") + "G", first.HardwareInfo.RamSiz);
            }
        }

        [Fact]
        public void CrashWritesADumpWithTheLinesOfEveryCrashedHandler()
        {
            // The crash runs in a child mono process so that its abort does not end the test run.
            var child = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(CrashProgram).Assembly.Location + "\"")
            {
                UseShellExecute = false
            });
            Assert.True(child.WaitForExit(60000));
            Assert.NotEqual(0, child.ExitCode);

            var dump = File.ReadAllText(Directory.GetFiles(AppPath.CrashInfoFolder).Single());
            Assert.Contains("appkey: crash-key", dump);
            Assert.Contains("version: 2.0", dump);
            var separator = Environment.NewLine + new string('-', 35) + Environment.NewLine;
            // Handler lines appear in subscription order, joined by a line of 35 dashes.
            Assert.Contains("first" + separator + "second", dump);
        }

        [Theory]
        [InlineData(99, "0.1秒以内")]
        [InlineData(100, "0.1~0.5秒")]
        [InlineData(499, "0.1~0.5秒")]
        [InlineData(500, "0.5~1秒")]
        [InlineData(179999, "120~180秒")]
        [InlineData(180000, "180秒以上")]
        public void DurationsFallIntoTheirBuckets(long milliseconds, string bucket)
        {
            // Lower bounds are inclusive: 99 ms is still in the first bucket, 100 ms opens the
            // next one, and 180000 ms is the first value of the top one.
            Assert.Equal(bucket, milliseconds.ConvertMilliseconds());
        }
    }
}
