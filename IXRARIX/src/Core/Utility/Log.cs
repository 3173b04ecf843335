using System;
using System.Diagnostics;

namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// The program's log: each entry goes to the trace listeners with its level and time.
    /// </summary>
    public static class Log
    {
        public static void Information(string message) => Write("Information", message);

        public static void Warning(string message) => Write("Warning", message);

        public static void Error(string message) => Write("Error", message);

        private static void Write(string level, string message)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level}: {message}");
        }
    }
}
