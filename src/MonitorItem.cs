using System;
using System.Runtime.Serialization;

namespace Briviro
{
    /// <summary>
    /// A named value that a caller hands to PostMonitor, with the local time it was created.
    /// </summary>
    [DataContract]
    public class MonitorItem
    {
        [DataMember(Order = 0, Name = "name")]
        public string Name;

        [DataMember(Order = 1, Name = "value")]
        public string Value;

        [DataMember(Order = 2, Name = "datetime")]
        public string Time;

        public MonitorItem(string name, string value)
        {
            Name = name;
            Value = value;
            Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
