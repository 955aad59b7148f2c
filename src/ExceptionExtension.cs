/*
 * Computes a dedup key for an exception from its first five non-empty stack trace lines, joined
 * with no separator; out-of-memory errors all share one fixed key.
 */
using System;
using System.Linq;

namespace Briviro {
    internal static class ExceptionExtension {

        public static string GetHash(this Exception exception) {
            try {
                if (exception is OutOfMemoryException)
                    return "OutOfMemoryException";

                return string.Join(null,
                    exception.StackTrace.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Take(5));
            } catch (Exception) {
                return exception.StackTrace;
            }
        }
    }
}
