/*
 * Holds a data contract for competitor event values, a name and version pair serialized as "name"
 * then "version"; the outer class only groups it and has no members of its own.
 */
using Sytazo.Windows;
using Briviro.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Briviro {
    internal class BriviroAnalyzeData {
        #region -- 竞品事件打点 --

        [DataContract]
        public class CompetitorsEventKeyValue {
            /// <summary>
            /// name : 发现数据文件
            /// version : 1.3.0.12
            /// </summary>
            [DataMember(Order = 0, Name = "name")]
            public string Name;
            [DataMember(Order = 1, Name = "version")]
            public string Version;

            public CompetitorsEventKeyValue(string name, string version) {
                Name = name;
                Version = version;
            }
        }

        #endregion
    }
}
