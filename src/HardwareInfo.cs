using System.Runtime.Serialization.Json;
using Sytazo.IO;
using Microsoft.Win32;

namespace Briviro
{
    /// <summary>
    /// Flat copy of the header fields plus the session id for callers.
    /// </summary>
    public class HardwareInfo
    {
        /// <summary>
        /// deviceid_md5
        /// </summary>
        public string DeviceidMd5 { get; set; }
        public string SessionId { get; set; }
        /// <summary>
        /// appkey
        /// </summary>
        public string Appkey { get; set; }
        /// <summary>
        /// 软件版本号
        /// </summary>
        public string AppVersion { get; set; }
        /// <summary>
        /// 分辨率
        /// </summary>
        public string Res { get; set; }
        /// <summary>
        /// 操作系统
        /// </summary>
        public string Os { get; set; }
        /// <summary>
        /// 操作系统的位数
        /// </summary>
        public string Osbit { get; set; }
        /// <summary>
        /// 操作系统的版本
        /// </summary>
        public string OsVersion { get; set; }
        /// <summary>
        /// CPU
        /// </summary>
        public string Cpu { get; set; }
        /// <summary>
        /// 内存大小
        /// </summary>
        public string RamSiz { get; set; }
        /// <summary>
        /// 系统语言
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// 时区
        /// </summary>
        public string Timezone { get; set; }
        /// <summary>
        /// 显卡
        /// </summary>
        public string Graphics { get; set; }
    }
}
