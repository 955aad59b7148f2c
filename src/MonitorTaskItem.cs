/*
 * Wraps a batch of caller-made monitor items in one JSON object, with the monitor app key and
 * platform, and sends it to the monitor endpoint instead of the default event endpoint.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Briviro
{
    /// <summary>
    /// Posts a batch of monitor items to the monitor endpoint; not cached.
    /// </summary>
    internal class MonitorTaskItem : TaskItem
    {
        private readonly string _monitorAppKey;
        private readonly string _platform;
        private readonly List<MonitorItem> _items;

        public MonitorTaskItem(string monitorAppKey, string platform, List<MonitorItem> items)
        {
            _monitorAppKey = monitorAppKey;
            _platform = platform;
            // Kept by reference; the list is serialized only when ToJson runs.
            _items = items;
        }

        protected override string Endpoint => "monitor";

        protected override string ToJson()
        {
            return JsonConvert.SerializeObject(new { appkey = _monitorAppKey, platform = _platform, items = _items });
        }
    }
}
