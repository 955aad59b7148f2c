using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Briviro.Tests
{
    public class StartTests
    {
        [Fact]
        public void HeaderIsStableAcrossInstancesAndDescribesThisMachine()
        {
            using (var first = new BriviroAnalytics("StartApp", "1.0", "key"))
            using (var second = new BriviroAnalytics("StartApp", "1.0", "key"))
            {
                Assert.Matches("^[0-9a-f]{32}$", first.HardwareInfo.DeviceidMd5);
                Assert.Equal(first.HardwareInfo.DeviceidMd5, second.HardwareInfo.DeviceidMd5);
                Assert.NotEqual(first.HardwareInfo.SessionId, second.HardwareInfo.SessionId);
                var screen = Screen.PrimaryScreen.Bounds;
                Assert.Equal(screen.Width + "*" + screen.Height, first.HardwareInfo.Res);
                var memTotalKb = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"))
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
                Assert.Equal((ulong.Parse(memTotalKb) / 1024.0 / 1024.0).ToString("F1") + "G", first.HardwareInfo.RamSiz);
            }
        }
    }
}
