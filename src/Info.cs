/*
 * Gathers machine facts for the upload header and generates ids. The MAC address and monitor
 * description are read once and cached in Lazy fields; CPU, memory, OS name, screen size and time
 * zone are read again on every access. Registry and native failures turn into null, an empty
 * string or "-1G" instead of exceptions. SessionId returns a new random 32-character hex string on
 * each read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Briviro.Utils;
using System.Windows;
using Sytazo.IO;
using Sytazo.Windows.Devices;
using System.Security.Cryptography;

namespace Briviro
{
    static class Info
    {
        public static string SessionId => GenerateId(32);

        public static string Mac
        {
            get
            {
                return MacLazy.Value;
            }
        }
        private static readonly Lazy<string> MacLazy = new Lazy<string>(MacAddress.GetActiveMacAddress);


        public static string Md5Str(string str)
        {
            try
            {
                // ASCII encoding turns each non-ASCII character into '?', so names that differ
                // only in such characters hash the same.
                ASCIIEncoding ascii = new ASCIIEncoding();

                //要把字符串转换为字节数组才能计算哈希值
                byte[] data = ascii.GetBytes(str);

                using (MD5 m = new MD5CryptoServiceProvider())
                {
                    byte[] result = m.ComputeHash(data);
                    StringBuilder sb = new StringBuilder();
                    foreach (var t in result)
                    {
                        // Each byte becomes two lowercase hex digits, giving 32 characters for the
                        // 16-byte MD5.
                        sb.AppendFormat("{0:x2}", t);
                    }

                    return sb.ToString();

                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// CPU型号
        /// </summary>
        public static string CPU
        {
            get
            {
                return GetCpuInfo();
            }
        }

        private static string GetCpuInfo()
        {
            // Reads the first processor's name; a missing value yields the empty default and a
            // missing key yields null, and both are returned as an empty string.
            return Registry.GetValue("HKEY_LOCAL_MACHINE\\HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0", "ProcessorNameString", string.Empty)?.ToString() ?? string.Empty;
        }

        [DllImport("Kernel32.dll", EntryPoint = "GetPhysicallyInstalledSystemMemory")]
        static extern bool GetPhysicallyInstalledSystemMemory(out UInt64 TotalMemoryInKilobytes);
        /// <summary>
        /// 内存大小，单位 GB
        /// </summary>
        public static string RamSize
        {
            get
            {
                UInt64 totalMemory;
                if (GetPhysicallyInstalledSystemMemory(out totalMemory))
                {
                    // The API reports kilobytes, so 16777216 KB becomes "16.0G".
                    return (totalMemory / 1024.0 / 1024.0).ToString("F1") + "G";
                }
                return "-1G";
            }
        }
        /// <summary>
        /// 操作系统
        /// </summary>
        public static string Os
        {
            get
            {
                try
                {
                    var localm = Microsoft.Win32.Registry.LocalMachine;
                    var os_version = localm.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
                    if (os_version == null) return null;
                    // A missing ProductName makes ToString throw, which the catch turns into null.
                    var result = os_version.GetValue("ProductName").ToString();
                    os_version.Close();
                    return result;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 屏幕分辨率
        /// </summary>
        public static string ScreenSize
        {
            get
            {
                // WPF reports the primary screen in device-independent units, giving for example
                // "1920*1080".
                return SystemParameters.PrimaryScreenWidth + @"*" + SystemParameters.PrimaryScreenHeight;
            }
        }
        /// <summary>
        /// 显示器型号
        /// </summary>
        public static string ScreenType
        {
            get
            {
                return ScreenTypeLazy.Value;
            }
        }

        private static readonly Lazy<string> ScreenTypeLazy = new Lazy<string>(GetScreenType);

        private static string GetScreenType()
        {
            // Description of the first present monitor device, or a fixed default name when none
            // is found.
            return DeviceDetector.GetPresentDeviceInfoEnumerable(
                       DeviceSetupClasses.GUID_DEVCLASS_MONITOR, null).FirstOrDefault()?.Description
                   ?? "通用即插即用监视器";
        }
        /// <summary>
        /// 系统版本位数
        /// </summary>
        public static string Osbit
        {
            get
            {
                return Environment.Is64BitOperatingSystem ? "x64" : "x86";
            }
        }
        /// <summary>
        /// 时区信息
        /// </summary>
        public static string TimeZone
        {
            get
            {
                try
                {
                    // Uses the standard offset without daylight saving, rounded to whole hours: 8
                    // gives "+8", -5 gives "-5", 0 gives "0", and 5.5 rounds to even, giving "+6".
                    var i = Convert.ToInt16(TimeZoneInfo.Local.BaseUtcOffset.TotalHours);
                    return i > 0 ? "+" + i : i.ToString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }


        #region -- 随机 sessionid --

        /// <summary>
        /// Builds length / 8 pieces: for 32, four random ints each written as 8 hex digits give 32
        /// characters; a length not divisible by 8 is rounded down, so 20 gives 16.
        /// </summary>
        private static string GenerateId(int length)
        {
            StringBuilder id = new StringBuilder(length);
            Random random = new Random();
            //每次生成的随机数片段对应的字节数
            int intByteCount = 4;
            //每个字节对应两个十六进制字符
            int patternIterationCount = length / (intByteCount * 2);
            //循环生成
            for (var i = 0; i < patternIterationCount; i++)
            {
                int randomNumberNew = random.Next();
                id.Append(randomNumberNew.ToString("x8", CultureInfo.InvariantCulture));
            }
            return id.ToString();
        }
        #endregion
    }
}
