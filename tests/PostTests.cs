/*
 * Drives BriviroAnalytics against a local TestServer and checks what reaches each endpoint. It
 * covers event batching by PostCountPerCycle, PostNow flushing, exception reports, monitor
 * batches, once-only channel actions, the app-key and IsEnabled switches and the UDP echo. Each
 * test creates the server before the analytics instance so that posts have somewhere to go. Most
 * tests end by asserting that server.Next with a short timeout returns null, which shows that no
 * further post was made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Briviro.Tests
{
    public class PostTests : TestBase
    {
        /// <summary>
        /// Asserts that the post went to the event endpoint before reading its event ids, so a
        /// stray monitor or channel post fails the test.
        /// </summary>
        private static string[] EventIds(Post post)
        {
            Assert.Equal("event", post.Endpoint);
            return EventIds(post.Json);
        }

        [Fact]
        public void EventsAreBatchedByPostCountPerCycle()
        {
            using (var server = new TestServer())
            using (var analytics = NewAnalytics())
            {
                // With two per cycle, the two events below go out together in one post.
                analytics.PostCountPerCycle = 2;
                analytics.PostEvent("valued", "value");
                analytics.PostEvent("params", new Dictionary<string, string> { { "key", "value" } });
                var batch = server.Next();
                Assert.Equal(new[] { "valued", "params" }, EventIds(batch));
                var events = batch.Json["body"]["event"];
                // Every event in the batch carries this instance's session id.
                Assert.All(events, e => Assert.Equal(analytics.HardwareInfo.SessionId, (string)e["session_id"]));
                Assert.Equal("value", (string)events[0]["event_value"]);
                // A string value serializes as a plain string, and a dictionary as a JSON object
                // keyed like the dictionary.
                Assert.Equal("value", (string)events[1]["event_value"]["key"]);

                // One per cycle: each event is posted alone, in order.
                analytics.PostCountPerCycle = 1;
                analytics.PostEvent("alone-1");
                analytics.PostEvent("alone-2");
                Assert.Equal(new[] { "alone-1" }, EventIds(server.Next()));
                Assert.Equal(new[] { "alone-2" }, EventIds(server.Next()));
            }
        }

        [Fact]
        public void PostNowSendsPendingEventsOnly()
        {
            using (var server = new TestServer())
            using (var analytics = NewAnalytics())
            {
                analytics.PostEvent("pending");
                analytics.PostNow();
                Assert.Equal(new[] { "pending" }, EventIds(server.Next()));
                // Nothing is pending after the first flush, so the second PostNow posts nothing.
                analytics.PostNow();
                Assert.Null(server.Next(1000));
            }
        }

        [Fact]
        public void ExceptionIsReportedOnceWithItsSummaryAndRecentOperations()
        {
            using (var server = new TestServer())
            using (var analytics = NewAnalytics())
            {
                analytics.PostEvent("before-the-error");
                Exception exception;
                try
                {
                    throw new InvalidOperationException("Saving failed");
                }
                catch (Exception e)
                {
                    exception = e;
                }
                analytics.PostException(exception, "the tips", "the context");
                // Same exception twice; only one report is expected.
                analytics.PostException(exception, "the tips", "the context");

                var report = server.Next();
                Assert.Equal("event", report.Endpoint);
                // An exception report is an event-endpoint body with an empty event list and
                // exactly one error.
                Assert.Empty(report.Json["body"]["event"]);
                var text = (string)report.Json["body"]["error"].Single()["context"];
                var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                // The context text's first line is the exception type and message. It is followed
                // by a line with the tips and session id, the caller's context, a stack trace
                // header and, after the operations header, the ids of events posted earlier.
                Assert.Equal("System.InvalidOperationException: Saving failed", lines[0]);
                Assert.Contains("tips=the tips; sessionId=" + analytics.HardwareInfo.SessionId, lines);
                Assert.Contains("the context", lines);
                Assert.Contains("【StackTrace】", lines);
                Assert.Contains("before-the-error", lines.Skip(Array.IndexOf(lines, "【Operations】")));
                Assert.Null(server.Next(1000));
            }
        }

        [Fact]
        public void UnhandledExceptionIsReportedWithTheGettersSummary()
        {
            using (var server = new TestServer())
            using (var analytics = NewAnalytics())
            {
                analytics.SetErrorSummaryGetter(() => "custom summary");
                var message = "Unhandled " + Guid.NewGuid();
                analytics.PostException(new UnhandledExceptionEventArgs(new Exception(message), true));

                var text = (string)server.Next().Json["body"]["error"].Single()["context"];
                // The getter's summary takes the first line, and an unhandled exception gets the
                // tips UnhandledException.
                Assert.StartsWith("custom summary" + Environment.NewLine, text);
                Assert.Contains("tips=UnhandledException;", text);
                Assert.Contains(message, text);
            }
        }

        [Fact]
        public void MonitorItemsNeedTheKeyAndGoInBatches()
        {
            using (var server = new TestServer())
            using (var analytics = NewAnalytics())
            {
                for (var i = 0; i < 5; i++)
                {
                    analytics.PostMonitor(new MonitorItem("without-key", i.ToString()));
                }
                // The five items before this line have no key and are expected to be dropped, not
                // queued.
                analytics.MonitorAppKey = "monitor-key";
                for (var i = 0; i < 5; i++)
                {
                    analytics.PostMonitor(new MonitorItem("with-key", i.ToString()));
                }

                var post = server.Next();
                Assert.Equal("monitor", post.Endpoint);
                Assert.Equal("monitor-key", (string)post.Json["appkey"]);
                Assert.Equal("pc", (string)post.Json["platform"]);
                // Only the five keyed items arrive, in one post, in the order given.
                Assert.Equal(new[] { "0", "1", "2", "3", "4" }, post.Json["items"].Select(item => (string)item["value"]));
                Assert.All(post.Json["items"], item => Assert.Equal("with-key", (string)item["name"]));
                Assert.Null(server.Next(1000));
            }
        }

        [Fact]
        public void ChannelActionIsPostedOnceWhenAsked()
        {
            using (var server = new TestServer())
            using (var analytics = NewAnalytics())
            {
                // A fresh channel name keeps a marker left in PostedChannels.txt by an earlier
                // test run from suppressing the first post.
                var channelName = "channel-" + Guid.NewGuid();
                analytics.PostChannel(ChannelActionType.Download, channelName, true, "user-1");
                // Same action again with post-only-once set; ChannelTaskItem.Do skips it once the
                // first post's marker is in the file, so it is expected not to be sent.
                analytics.PostChannel(ChannelActionType.Download, channelName, true, "user-1");

                var post = server.Next();
                Assert.Equal("channel", post.Endpoint);
                // Download maps to action type 1111003 here, and the body holds exactly these six
                // fields.
                Assert.True(JToken.DeepEquals(JObject.FromObject(new
                {
                    app_name = "TestApp",
                    app_version = "1.0",
                    action_type = 1111003,
                    channel_name = channelName,
                    deviceid_md5 = analytics.HardwareInfo.DeviceidMd5,
                    user_id = "user-1"
                }), post.Json));
                Assert.Null(server.Next(1000));
            }
        }

        [Fact]
        public void NothingIsPostedWithoutAnAppKeyOrWhenDisabled()
        {
            using (var server = new TestServer())
            using (var withoutKey = new BriviroAnalytics("TestApp", "1.0", ""))
            using (var disabled = NewAnalytics())
            {
                withoutKey.PostCountPerCycle = 1;
                withoutKey.PostEvent("without-key");
                withoutKey.PostException(new UnhandledExceptionEventArgs(new Exception("Without key " + Guid.NewGuid()), false));

                disabled.IsEnabled = false;
                disabled.PostCountPerCycle = 1;
                // The monitor key is set so that only IsEnabled can explain the missing monitor
                // post.
                disabled.MonitorAppKey = "monitor-key";
                disabled.PostEvent("disabled");
                disabled.PostException(new UnhandledExceptionEventArgs(new Exception("Disabled " + Guid.NewGuid()), false));
                disabled.PostChannel(ChannelActionType.Register, "disabled", false, "user-1");
                for (var i = 0; i < 5; i++)
                {
                    disabled.PostMonitor(new MonitorItem("disabled", i.ToString()));
                }

                Assert.Null(server.Next(2000));
            }
        }

        [Fact]
        public void EventsAreEchoedOverUdpUntilDispose()
        {
            using (var server = new TestServer())
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 50317)))
            {
                udp.Client.ReceiveTimeout = 5000;
                // Not in a using block, because the test disposes it midway.
                var analytics = NewAnalytics();
                analytics.IsEcho = true;
                analytics.PostCountPerCycle = 1;
                analytics.PostEvent("echoed", "value");
                IPEndPoint sender = null;
                // Each echoed event is one UTF-8 datagram that holds the event id and value with
                // these bracketed labels.
                Assert.Equal("【EventID】：echoed    【Value】：value", Encoding.UTF8.GetString(udp.Receive(ref sender)));
                Assert.NotNull(server.Next());

                analytics.Dispose();
                analytics.PostEvent("after-dispose");
                // After Dispose, further events are neither posted nor echoed, so the receive
                // below times out with SocketException.
                Assert.Null(server.Next(1000));
                udp.Client.ReceiveTimeout = 1000;
                Assert.Throws<SocketException>(() => udp.Receive(ref sender));
            }
        }
    }
}
