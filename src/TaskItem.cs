using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace Briviro
{
    /// <summary>
    /// One unit of work for the sender: posts its JSON to an endpoint below the server address
    /// (appSettings key BriviroServerUrl); a failed send is cached when CacheFolder is set.
    /// </summary>
    internal abstract class TaskItem
    {
        public Header Header { get; set; }

        public Launch Launch { get; set; }

        /// <summary>
        /// Where Cache() writes the payload; null for items that are not cached.
        /// </summary>
        public string CacheFolder { get; set; }

        /// <summary>
        /// Raised by Do() after a 2xx answer.
        /// </summary>
        public event EventHandler Successed;

        /// <summary>
        /// Endpoint below the server address.
        /// </summary>
        protected virtual string Endpoint => "event";

        /// <summary>
        /// The payload that Do() posts and Cache() writes.
        /// </summary>
        protected abstract string ToJson();

        public virtual void Do()
        {
            if (Post(ToJson()))
            {
                Successed?.Invoke(this, EventArgs.Empty);
                return;
            }
            // Data taken off the queue is kept for the next run.
            Cache();
        }

        /// <summary>
        /// Writes the payload to a new file in CacheFolder, for PostCacheData.
        /// </summary>
        public void Cache()
        {
            if (string.IsNullOrEmpty(CacheFolder))
            {
                return;
            }
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllText(Path.Combine(CacheFolder, Guid.NewGuid() + BriviroAnalytics.CacheFileExtension), ToJson());
        }

        /// <summary>
        /// True on a 2xx answer; false without a server setting, without an answer or on any other
        /// status.
        /// </summary>
        private bool Post(string json)
        {
            var serverUrl = ConfigurationManager.AppSettings["BriviroServerUrl"];
            if (string.IsNullOrEmpty(serverUrl))
            {
                return false;
            }
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(serverUrl.TrimEnd('/') + "/" + Endpoint, json);
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
