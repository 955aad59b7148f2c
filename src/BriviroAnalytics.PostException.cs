/*
 * Turns exceptions into text reports and queues them for upload, and keeps a short trail of recent
 * event ids to attach to each report. Both public entry points record a key in a static list under
 * a shared lock and return if the key is already there, so one error is reported once per process.
 * A report holds a summary, session, OS and screen data, optional context, the stack trace and the
 * operation trail, and is queued as an error task unless posting is off or the app name, version
 * or key is empty.
 */
using Sytazo.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Briviro {
    public partial class BriviroAnalytics {
        /// <summary>
        /// 全局错误摘要生成器
        /// </summary>
        private Func<string> _errorSummaryGetter;

        /// <summary>
        /// Trail of event ids shared by all instances; trimmed by RecordOperation and read by
        /// GetOperations, both under LockObj.
        /// </summary>
        private static readonly IList<string> Operations = new List<string>();

        private static readonly object LockObj = new object();

        /// <summary>
        /// 设置全局错误摘要生成器
        /// </summary>
        /// <param name="getter"></param>
        public void SetErrorSummaryGetter(Func<string> getter) {
            _errorSummaryGetter = getter;
        }

        /// <summary>
        /// Dedupes on the whole exception text, so the same unhandled exception raised twice is
        /// sent once; the tips field is fixed to "UnhandledException".
        /// </summary>
        public void PostException(UnhandledExceptionEventArgs args) {
            var exceptionText = args.ExceptionObject.ToString();
            lock (LockObj) {
                if (PostedErrors.Contains(exceptionText))
                    return;
                PostedErrors.Add(exceptionText);
            }

            PostException(exceptionText, "UnhandledException", "");
        }

        private static readonly IList<string> PostedErrors = new List<string>();

        /// <summary>
        /// 上传捕获的异常(需要添加有教程时间的上下文)
        /// </summary>
        /// tips: 开发开人员提供的额外信息
        /// context: 自定义的异常上下文信息
        public void PostException(Exception exception, string tips = "", string context = "") {
            try {
                // The key is built from the first five stack lines, so throws from the same place
                // with different messages count as one error.
                var hash = exception.GetHash();
                lock (LockObj) {
                    if (PostedErrors.Contains(hash))
                        return;
                    PostedErrors.Add(hash);
                }

                PostException(exception.ToString(), tips, context);
            } catch (Exception e) {
                // Any failure while hashing or building the report is written to the console and
                // not rethrown to the caller.
                Console.WriteLine(e);
            }
        }

        private void PostException(string exception, string tips, string context) {
            var errorMessage = BuildExceptionMessage(exception, tips, context);
            PostErrorMessage(errorMessage);
        }

        internal void PostErrorMessage(string errorMessage) {
            if (!IsEnabled)
                return;
            if (!CheckPostInfoIntegrity())
                return;
            _taskQueue.Enqueue(new ErrorTaskItem(errorMessage) {
                Header = _header,
                Launch = _launch,
                CacheFolder = Utils.AppPath.UserAnalyzeFolder
            });
        }

        private string BuildExceptionMessage(string exception, string tips, string context) {
            var stringBuilder = new StringBuilder();

            // When no getter is set or it returns null, the summary is the first line of the
            // exception text, which for Exception.ToString is the type and message.
            var errorSummary = this._errorSummaryGetter?.Invoke() ??
                               (exception.Split(Environment.NewLine.ToCharArray()).FirstOrDefault() ?? exception);

            stringBuilder.AppendLine(errorSummary);
            stringBuilder.AppendLine("【Info】");
            stringBuilder.AppendLine("tips=" + tips + "; sessionId=" + _sessionId);

            stringBuilder.AppendLine("【Environment】");
            stringBuilder.AppendLine(string.Format("os={0}; primaryScreen={1}*{2}", Environment.OSVersion.VersionString,
                SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight));

            if (!string.IsNullOrEmpty(context)) {
                stringBuilder.AppendLine("【Context】");
                stringBuilder.AppendLine(context);
            }

            stringBuilder.AppendLine("【StackTrace】");
            stringBuilder.AppendLine(exception);

            stringBuilder.AppendLine("【Operations】");
            stringBuilder.AppendLine(GetOperations());

            return stringBuilder.ToString();
        }

        private const int SolidCount = 10;

        private static void RecordOperation(string eventId) {
            lock (LockObj) {
                // With DefaultMaxCacheCount 100 and SolidCount 10, once the list holds 211 ids the
                // 100 ids after the first 10 are removed, leaving 111 before the new id is added;
                // the first ten ids are never dropped.
                if (Operations.Count > DefaultMaxCacheCount * 2 + SolidCount) {
                    for (var i = SolidCount; i < SolidCount + DefaultMaxCacheCount; i++) {
                        Operations.RemoveAt(SolidCount);
                    }
                }
                Operations.Add(eventId.Trim());
            }
        }

        private static string GetOperations() {
            lock (LockObj) {
                var count = Operations.Count;
                // Lists the first 10 ids plus the newest, at most 100 in all: with 150 ids
                // redundantCount is 50 and indices 0–9 and 60–149 are kept; with 100 or fewer ids
                // all are kept.
                var redundantCount = Math.Max(count - DefaultMaxCacheCount, 0);
                var results = Operations.Where((value, index) => index < SolidCount || index >= (redundantCount + SolidCount));
                return string.Join(Environment.NewLine, results);
            }
        }
    }
}
