/*
 * Device and app description sent with each upload, serialized in the fixed order given by the
 * Order values. The full constructor derives a device id from the MAC address and app name, then
 * fills OS, screen, CPU, memory, language and time zone from Info and the platform. The first such
 * header built in the process also starts the native crash SDK on a background task with the same
 * key, device id and version.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Windows;
using Briviro.Utils;

namespace Briviro
{
    [DataContract]
    public class Header
    {
        /// <summary>
        /// deviceid_md5
        /// </summary>
        [DataMember(Order = 0, Name = "deviceid_md5")]
        public string DeviceidMd5 { get; set; }
        /// <summary>
        /// appkey
        /// </summary>
        [DataMember(Order = 1, Name = "appkey")]
        public string Appkey { get; set; }
        /// <summary>
        /// 软件版本号
        /// </summary>
        [DataMember(Order = 2, Name = "app_version")]
        public string AppVersion { get; set; }

        /// <summary>
        /// 分辨率
        /// </summary>
        [DataMember(Order = 3, Name = "res")]
        public string Res { get; set; }
        /// <summary>
        /// 操作系统
        /// </summary>
        [DataMember(Order = 4, Name = "os")]
        public string Os { get; set; }
        /// <summary>
        /// 操作系统的位数
        /// </summary>
        [DataMember(Order = 5, Name = "osbit")]
        public string Osbit { get; set; }
        /// <summary>
        /// 操作系统的版本
        /// </summary>
        [DataMember(Order = 6, Name = "os_version")]
        public string OsVersion { get; set; }
        /// <summary>
        /// CPU
        /// </summary>
        [DataMember(Order = 7, Name = "cpu")]
        public string CPU { get; set; }
        /// <summary>
        /// 内存大小
        /// </summary>
        [DataMember(Order = 8, Name = "ram_size")]
        public string RAMSiz { get; set; }
        /// <summary>
        /// 系统语言
        /// </summary>
        [DataMember(Order = 9, Name = "language")]
        public string Language { get; set; }
        /// <summary>
        /// 时区
        /// </summary>
        [DataMember(Order = 10, Name = "timezone")]
        public string Timezone { get; set; }
        /// <summary>
        /// 显卡
        /// </summary>
        [DataMember(Order = 11, Name = "graphics")]
        public string Graphics { get; set; }

        /// <summary>
        /// Process-wide flag that stops later headers from starting the crash SDK again.
        /// </summary>
        private static bool _isInitializedCrashSdk;

        /// <summary>
        /// Leaves every field null.
        /// </summary>
        public Header()
        {
        }

        public Header(string appName,string appVersion,string appKey,bool isNeedCrashSdk=true)
        {
            // Md5Str returns null only if hashing throws, and then a fixed id is used; the same
            // MAC and app name always give the same id.
            DeviceidMd5 = Info.Md5Str(Info.Mac + appName) ?? "9913fb755fc298e2c911c81b78ca9fc7";
            Appkey = appKey;
            AppVersion = appVersion;
            if (isNeedCrashSdk && !_isInitializedCrashSdk)
            {
                _isInitializedCrashSdk = true;
                // Runs on the thread pool and the task is not awaited, so the constructor does not
                // wait for the native init.
                Task.Run(() => CrashApi.InitSDK(AppPath.CrashInfoFolder, new CrashApi.AppInfo
                {
                    AppKey = Appkey,
                    DeviceID = DeviceidMd5,
                    Version = AppVersion
                }, CrashApi.BriviroDumpCallback));
            }

            Res = Info.ScreenSize;
            Os = Info.Os;
            Osbit = Info.Osbit;
            // Unlike Os, which holds the product name, this is the numeric version.
            OsVersion = Environment.OSVersion.Version.ToString();
            CPU = Info.CPU;
            RAMSiz = Info.RamSize;
            Language = CultureInfo.CurrentCulture.Name;
            Timezone = Info.TimeZone;
            Graphics = Info.ScreenType;
        }
    }
}
