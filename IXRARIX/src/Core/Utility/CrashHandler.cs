using System;
using System.Diagnostics;
using System.IO;

namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// Unhandled exceptions: the program catches them itself unless a debugger is attached, and each
    /// report is written to a crash log in the temporary folder.
    /// </summary>
    public static class CrashHandler
    {
        public static bool HandleCrashes()
        {
            return !Debugger.IsAttached;
        }

        /// <summary>
        /// Writes the report without asking the user; returns the path of the crash log, or null when it
        /// could not be written.
        /// </summary>
        public static string SilentCrashReport(string message, Exception exception)
        {
            Log.Error(message + ": " + exception);
            string path = Path.Combine(Path.GetTempPath(), "Crash Report " + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            try
            {
                File.WriteAllText(path, DateTime.Now.ToString("u") + Environment.NewLine + message + Environment.NewLine + exception);
                return path;
            }
            catch (IOException e)
            {
                Log.Error("Unable to write the crash report: " + e.Message);
                return null;
            }
        }
    }
}
