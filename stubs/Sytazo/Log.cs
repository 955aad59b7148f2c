// Stand-in for the maker's Sytazo library: the logger, writing warnings to standard error.
using System;

namespace Sytazo.IO
{
    /// <summary>
    /// Writes log entries to standard error.
    /// </summary>
    public static class Log
    {
        public static void Warn(Exception exception)
        {
            Console.Error.WriteLine("WARN " + exception);
        }
    }
}
