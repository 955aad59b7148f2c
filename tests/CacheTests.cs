/*
 * Checks the offline cache from end to end. Pending or failed data becomes files in
 * UserAnalyzeFolder, and a later PostCacheData sends each file unchanged and deletes it after
 * success. When there are too many files, they are dropped unsent.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Briviro.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Briviro.Tests
{
    public class CacheTests : TestBase
    {
        private static string[] CacheFiles()
        {
            // An absent folder counts as no cache files; GetFiles would throw instead.
            return Directory.Exists(AppPath.UserAnalyzeFolder)
                ? Directory.GetFiles(AppPath.UserAnalyzeFolder, "*.myd")
                : new string[0];
        }

        [Fact]
        public void PendingEventsAreCachedAtShutdownAndSentOnTheNextRun()
        {
            using (var firstRun = NewAnalytics())
            {
                firstRun.PostEvent("cached-1");
                firstRun.PostEvent("cached-2");
                firstRun.CacheDataToLocal();
            }
            // Both pending events go into one file, hence Single.
            var file = CacheFiles().Single();
            var payload = File.ReadAllText(file);
            Assert.Equal(new[] { "cached-1", "cached-2" }, EventIds(JObject.Parse(payload)));

            using (var server = new TestServer())
            using (var nextRun = NewAnalytics())
            {
                nextRun.PostCacheData();
                var post = server.Next();
                Assert.Equal("event", post.Endpoint);
                Assert.True(JToken.DeepEquals(JObject.Parse(payload), post.Json));
                // The file is deleted by the success handler after the post returns, so the test
                // polls for up to five seconds.
                Assert.True(SpinWait.SpinUntil(() => !File.Exists(file), 5000));
            }
        }

        [Fact]
        public void FailedSendIsCachedAndRetriedAfterTheNextSuccess()
        {
            using (var analytics = NewAnalytics())
            {
                analytics.PostEvent("offline");
                analytics.PostNow();
                // No TestServer listens yet, so the post fails and the payload is cached.
                Assert.True(SpinWait.SpinUntil(() => CacheFiles().Length == 1, 10000));

                using (var server = new TestServer())
                {
                    analytics.PostEvent("online");
                    analytics.PostNow();
                    Assert.Equal(new[] { "online" }, EventIds(server.Next().Json));
                    // The test expects the cached file to be resent only after a later success, so
                    // the new event arrives first.
                    Assert.Equal(new[] { "offline" }, EventIds(server.Next().Json));
                    Assert.True(SpinWait.SpinUntil(() => CacheFiles().Length == 0, 5000));
                }
            }
        }

        [Fact]
        public void TooManyCacheFilesAreDeletedUnsent()
        {
            Directory.CreateDirectory(AppPath.UserAnalyzeFolder);
            for (var i = 0; i < 3; i++)
            {
                File.WriteAllText(Path.Combine(AppPath.UserAnalyzeFolder, i + ".myd"), "{}");
            }
            using (var server = new TestServer())
            using (var analytics = NewAnalytics())
            {
                analytics.MaxCacheCount = 2;
                analytics.PostCacheData();
                // Three files exceed a MaxCacheCount of 2, so the whole folder is expected to be
                // removed and nothing posted within a second.
                Assert.False(Directory.Exists(AppPath.UserAnalyzeFolder));
                Assert.Null(server.Next(1000));
            }
        }
    }
}
