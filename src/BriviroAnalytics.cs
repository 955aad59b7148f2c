/*
 * Client for an analytics service: it buffers events and monitor items in memory, wraps them into
 * task items and feeds them to one async queue that a background loop, started in the constructor,
 * drains in order. Events are batched until PostCountPerCycle is reached and monitor items until
 * PostMonitorPerCycle, while channel and error reports go straight to the queue. After a batch
 * task succeeds, files cached by earlier runs in the user analysis folder are queued as well;
 * CacheDataToLocal writes pending work to that folder instead of sending it. Header, launch record
 * and session id are built once per instance and attached to each task.
 */
using Sytazo.IO;
using Sytazo.Threading;
using Sytazo.Windows;
using Briviro.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Briviro
{
    public partial class BriviroAnalytics : IDisposable
    {
        private UdpClient _udpClient;

        private readonly Header _header;
        private readonly Launch _launch;

        private readonly string _appKey;
        private readonly string _appName;
        private readonly string _sessionId;
        private readonly string _appVersion;

        public string MonitorAppKey { get; set; }

        /// <summary>
        /// Events waiting for the next batch; PostNow queues a copy and clears the list.
        /// </summary>
        private readonly IList<BodyEvent> _tempBodyEvents;
        private readonly IList<MonitorItem> _tempMonitorItems;

        public bool IsEcho { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// 每周期上报监控项个数，默认 5 个。
        /// </summary>
        public int PostMonitorPerCycle { get; set; }

        /// <summary>
        /// Single queue of upload work filled by every posting method; PostAsync runs the items,
        /// and CacheDataToLocal empties it by caching them instead.
        /// </summary>
        private readonly AsyncQueue<TaskItem> _taskQueue = new AsyncQueue<TaskItem>();

        public BriviroAnalytics(string appname, string appVersion, string appKey, bool isNeedCrashSdk = true)
        {
            _appKey = appKey;
            _appName = appname;
            _appVersion = appVersion;
            // Info.SessionId makes a new random id on each read, so it is read once here and the
            // same value goes into the launch record, events and error reports.
            _sessionId = Info.SessionId;
            this.IsEcho = false;
            this.IsEnabled = true;
            this.PostCountPerCycle = DefaultPostCountPerCycle;
            this.PostMonitorPerCycle = DefaultPostMonitorPerCycle;
            this.MaxCacheCount = DefaultMaxCacheCount;

            //确保每次打开程序后，不同的上报设备id【md5】始终一致
            _header = new Header(appname, appVersion, appKey, isNeedCrashSdk);

            _launch = new Launch(_sessionId);
            _tempBodyEvents = new List<BodyEvent>();
            _tempMonitorItems = new List<MonitorItem>();

            // Starts the upload loop, which runs until Dispose sets _isDisposed.
            Task.Factory.StartNew(PostAsync);
        }

        /// <summary>
        /// 尝试上传软件上次运行产生的数据缓存到服务器（依序尝试）
        /// </summary>
        public void PostCacheData()
        {
            if (!IsEnabled)
            {
                return;
            }
            try //以免没有文件夹时会抛异常
            {
                var di = new DirectoryInfo(AppPath.UserAnalyzeFolder);
                // The first check looks at any file, the second only at cache files; more than
                // MaxCacheCount cache files (default 100) deletes the whole folder instead of
                // uploading it.
                if (!di.GetFiles().Any())//没有可以发送的数据
                    return;
                var files = di.GetFiles("*" + CacheFileExtension);
                if (files.Count() > MaxCacheCount)
                {
                    Directory.Delete(di.FullName, true);
                    return;
                }
                foreach (var fileInfo in files)
                {
                    var file = fileInfo.FullName;
                    // Skips files removed after the directory listing was taken.
                    if (!File.Exists(file))
                        continue;
                    _taskQueue.Enqueue(new CacheDataTaskItem(file));
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// 把当前缓存在内存中的事件保存到本地
        /// </summary>
        public void CacheDataToLocal()
        {
            if (!IsEnabled)
            {
                return;
            }
            if (!CheckPostInfoIntegrity())
            {
                return;
            }
            // Buffered events are written as one batch; then the queue is emptied, calling Cache
            // on each item in place of Do.
            if (_tempBodyEvents.Any())
            {
                new BatchEventTaskItem(_tempBodyEvents.ToList())
                {
                    Header = _header,
                    Launch = _launch,
                    CacheFolder = AppPath.UserAnalyzeFolder
                }.Cache();
            }
            try
            {
                if (!_isDisposed)
                {
                    while (_taskQueue.TryDequeue(out var taskItem))
                    {
                        taskItem.Cache();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        public void PostMonitor(MonitorItem item)
        {
            if (!IsEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(MonitorAppKey))
            {
                return;
            }
            _tempMonitorItems.Add(item);
            // With the default of 5, the fifth item sends all five; the list is copied before
            // Clear so the queued task keeps its items.
            if (_tempMonitorItems.Count < PostMonitorPerCycle)
            {
                return;
            }
            var taskitem = new MonitorTaskItem(MonitorAppKey,
                "pc", _tempMonitorItems.ToList());
            _taskQueue.Enqueue(taskitem);
            _tempMonitorItems.Clear();
        }

        /// <summary>
        /// 每周期上报事件个数，默认 15 个。
        /// </summary>
        public int PostCountPerCycle { get; set; }

        /// <summary>
        /// Cache-file limit used by PostCacheData; RecordOperation and GetOperations use
        /// DefaultMaxCacheCount, not this property.
        /// </summary>
        public int MaxCacheCount { get; set; }

        /// <summary>
        /// 立刻上报一次
        /// </summary>
        public void PostNow()
        {
            if (_tempBodyEvents.Count == 0)
            {
                return;
            }
            if (!CheckPostInfoIntegrity())
            {
                return;
            }

            var taskitem = new BatchEventTaskItem(_tempBodyEvents.ToList())
            {
                Header = _header,
                Launch = _launch,
                CacheFolder = AppPath.UserAnalyzeFolder
            };
            // When the batch task raises Successed, PostCacheData queues leftover cache files from
            // earlier runs.
            taskitem.Successed += (s, e) => { this.PostCacheData(); };
            _taskQueue.Enqueue(taskitem);
            _tempBodyEvents.Clear();
        }

        /// <summary>
        /// 渠道统计
        /// </summary>
        /// <param name="channelActionType"></param>
        /// <param name="channelName"></param>
        /// <param name="isPostOnlyOnce"></param>
        /// <param name="userId"></param>
        public void PostChannel(ChannelActionType channelActionType, string channelName, bool isPostOnlyOnce, string userId)
        {
            if (!IsEnabled)
            {
                return;
            }
            // Unlike events, channel reports skip the app name, version and key check; the device
            // id is read from a fresh HardwareInfo snapshot.
            var taskitem = new ChannelTaskItem(_appName, _appVersion, (int) channelActionType, channelName, HardwareInfo.DeviceidMd5, userId)
            {
                IsPostOnlyOnce = isPostOnlyOnce
            };
            _taskQueue.Enqueue(taskitem);
        }

        #region 日志

        /// <summary>
        /// Builds a new snapshot on every read, copying the header fields plus the session id.
        /// </summary>
        public HardwareInfo HardwareInfo
        {
            get
            {
                return new HardwareInfo
                {
                    DeviceidMd5 = _header.DeviceidMd5,
                    SessionId = _sessionId,
                    Appkey = _header.Appkey,
                    AppVersion = _header.AppVersion,
                    Res = _header.Res,
                    Os = _header.Os,
                    Osbit = _header.Osbit,
                    OsVersion = _header.OsVersion,
                    Cpu = _header.CPU,
                    RamSiz = _header.RAMSiz,
                    Language = _header.Language,
                    Timezone = _header.Timezone,
                    Graphics = _header.Graphics
                };
            }
        }

        public void PostEvent(string eventId)
        {
            PostEvent(new BodyEvent(eventId));

            // The id is recorded for error reports even when posting is disabled, since this runs
            // after PostEvent returns early; it must not be null because RecordOperation trims it.
            RecordOperation(eventId);

            ShowInfo("【EventID】：" + eventId);
        }

        public void PostEvent(string eventId, string eventValue)
        {
            PostEvent(new BodyEventWithValue(eventId, eventValue));

            RecordOperation(eventId);

            ShowInfo("【EventID】：" + eventId + "    【Value】：" + eventValue);
        }

        public void PostEvent(string eventId, IDictionary<string, string> eventParams)
        {
            PostEvent(new BodyEventWithParams(eventId, eventParams));

            RecordOperation(eventId);

            // Echo text only: a map of "a"→"1" and "b"→"2" shows as [{"a":"1"},{"b":"2"}], and a
            // null map as null.
            string paramValue = "null";
            if (eventParams != null)
            {
                var list =
                    eventParams.Select(pair => "{\"" + pair.Key + "\":\"" + pair.Value + "\"}").ToArray();
                paramValue = "[" + string.Join(",", list) + "]";
            }
            ShowInfo("【EventID】：" + eventId + "    【Value】：" + paramValue);
        }

        private void PostEvent<T>(T bodyEvent) where T : BodyEvent
        {
            if (!IsEnabled)
            {
                return;
            }
            if (!CheckPostInfoIntegrity())
            {
                return;
            }
            // Each event gets this instance's session id, overwriting any value the caller set.
            bodyEvent.SessionId = _sessionId;
            // A cycle size of 1 sends each event alone as an EventTaskItem, bypassing the buffer.
            if (PostCountPerCycle == 1)
            {
                _taskQueue.Enqueue(new EventTaskItem<T>(bodyEvent)
                {
                    Header = _header,
                    Launch = _launch,
                    CacheFolder = AppPath.UserAnalyzeFolder
                });
                return;
            }
            _tempBodyEvents.Add(bodyEvent);
            // With the default 15, the 15th buffered event triggers PostNow; a size of 0 or less
            // also sends after every event, since the count is never below it.
            if (_tempBodyEvents.Count < PostCountPerCycle)
            {
                return;
            }
            PostNow();
        }
        #endregion


        #region -- 私有方法 --
        private async Task PostAsync()
        {
            // The flag is checked only before each dequeue, so Dispose does not interrupt an item
            // that is already running.
            while (!_isDisposed)
            {
                // An exception from one item is logged and the loop goes on to the next item.
                try
                {
                    (await _taskQueue.DequeueAsync()).Do();
                }
                catch (Exception e) // 以免等待数字过长导致线程退出
                {
                    Log.Warn(e);
                }
            }
        }

        private void ShowInfo(string str)
        {
            if (!IsEcho)
            {
                return;
            }
            try
            {
                if (_udpClient == null)
                {
                    // Lazily binds a client to a loopback port chosen by the OS; any failure while
                    // creating or sending is ignored.
                    _udpClient = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 0));
                }
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 50317);
                var bytes = Encoding.UTF8.GetBytes(str);
                _udpClient.Send(bytes, bytes.Length, endPoint);
            }
            catch (Exception)
            {
            }
        }

        private bool CheckPostInfoIntegrity()
        {
            // App name, version and key must all be non-empty for events, batches and error
            // reports to be queued.
            return !string.IsNullOrEmpty(_appName) && !string.IsNullOrEmpty(_appVersion) && !string.IsNullOrEmpty(_appKey);
        }
        #endregion


        #region -- IDisposable Support --

        private bool _isDisposed;

        public void Dispose()
        {
            // Setting the flag first stops the loop after its current item and makes
            // CacheDataToLocal skip draining the queue.
            _isDisposed = true;
            _udpClient?.Close();
            _taskQueue?.Dispose();
        }

        #endregion


        /// <summary>
        /// Also sets the size of the operation trail used by RecordOperation and GetOperations.
        /// </summary>
        private const int DefaultMaxCacheCount = 100;
        private const int DefaultPostCountPerCycle = 15;
        private const int DefaultPostMonitorPerCycle = 5;
        /// <summary>
        /// Extension of the cache files that PostCacheData looks for.
        /// </summary>
        internal const string CacheFileExtension = ".myd";
    }
}
