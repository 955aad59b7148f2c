using System;
using System.IO;
using System.Linq;
using Briviro.Utils;
using Newtonsoft.Json;

namespace Briviro
{
    /// <summary>
    /// Posts one channel action to the channel endpoint; not cached.
    /// </summary>
    internal class ChannelTaskItem : TaskItem
    {
        private readonly string _appName;
        private readonly string _appVersion;
        private readonly int _actionType;
        private readonly string _channelName;
        private readonly string _deviceIdMd5;
        private readonly string _userId;

        /// <summary>
        /// When true, the action is sent only until one post of it succeeds, in this run or an
        /// earlier one.
        /// </summary>
        public bool IsPostOnlyOnce { get; set; }

        public ChannelTaskItem(string appName, string appVersion, int actionType, string channelName, string deviceIdMd5, string userId)
        {
            _appName = appName;
            _appVersion = appVersion;
            _actionType = actionType;
            _channelName = channelName;
            _deviceIdMd5 = deviceIdMd5;
            _userId = userId;
        }

        protected override string Endpoint => "channel";

        /// <summary>
        /// One line per action posted once; beside the cache folder, whose files are all cache.
        /// </summary>
        private static string PostedOnceFile => Path.Combine(Path.GetDirectoryName(AppPath.UserAnalyzeFolder), "PostedChannels.txt");

        private string PostedOnceMarker => _appName + "|" + _actionType + "|" + _channelName;

        public override void Do()
        {
            if (IsPostOnlyOnce)
            {
                if (File.Exists(PostedOnceFile) && File.ReadAllLines(PostedOnceFile).Contains(PostedOnceMarker))
                {
                    return;
                }
                Successed += (s, e) =>
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(PostedOnceFile));
                    File.AppendAllText(PostedOnceFile, PostedOnceMarker + Environment.NewLine);
                };
            }
            base.Do();
        }

        protected override string ToJson()
        {
            return JsonConvert.SerializeObject(new
            {
                app_name = _appName,
                app_version = _appVersion,
                action_type = _actionType,
                channel_name = _channelName,
                deviceid_md5 = _deviceIdMd5,
                user_id = _userId
            });
        }
    }
}
