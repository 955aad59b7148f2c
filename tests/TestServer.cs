/*
 * Test helpers: a local HTTP listener that answers requests and queues each body, parsed as JSON,
 * with its path so tests can take posts in arrival order with a timeout, and a base class that
 * sends the data folder to a freshly emptied temp directory. Parallel tests are turned off for the
 * assembly, so tests do not clash over the one listener URL or the shared environment variable.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Briviro.Tests
{
    /// <summary>
    /// Listens on the test config's BriviroServerUrl, answers 200 and records each post.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly BlockingCollection<Post> _posts = new BlockingCollection<Post>();

        public TestServer()
        {
            _listener.Prefixes.Add(ConfigurationManager.AppSettings["BriviroServerUrl"]);
            _listener.Start();
            // Serve runs on the thread pool, so the constructor returns as soon as the listener
            // has started.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Dispose closes the listener, which makes the pending GetContextAsync throw;
                    // returning here ends the loop.
                    return;
                }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    // Slashes are trimmed from both ends, so a request to "/events/" is recorded
                    // with endpoint "events".
                    _posts.Add(new Post(context.Request.Url.AbsolutePath.Trim('/'), JObject.Parse(reader.ReadToEnd())));
                }
                // Closing the response without setting a status sends the default 200 with an
                // empty body.
                context.Response.Close();
            }
        }

        /// <summary>
        /// The next post, or null when none comes within the time.
        /// </summary>
        public Post Next(int milliseconds = 10000)
        {
            // On timeout TryTake returns false and leaves post null.
            _posts.TryTake(out var post, milliseconds);
            return post;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    internal sealed class Post
    {
        public Post(string endpoint, JObject json)
        {
            Endpoint = endpoint;
            Json = json;
        }

        public string Endpoint { get; }

        public JObject Json { get; }
    }

    /// <summary>
    /// Points LocalApplicationData (XDG_DATA_HOME under Mono) at an empty folder of the tests'.
    /// </summary>
    public abstract class TestBase
    {
        protected TestBase()
        {
            var dataHome = Path.Combine(Path.GetTempPath(), "briviro-tests");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            if (Directory.Exists(dataHome))
            {
                // The folder is only removed, not recreated, so the code under test starts with no
                // data.
                Directory.Delete(dataHome, true);
            }
        }

        internal static BriviroAnalytics NewAnalytics()
        {
            return new BriviroAnalytics("TestApp", "1.0", "test-key");
        }

        internal static string[] EventIds(JObject payload)
        {
            // Returns the event_id of each element in the payload's body.event array, in order.
            return payload["body"]["event"].Select(e => (string)e["event_id"]).ToArray();
        }
    }
}
