/*
 * Appends timestamped, level-tagged lines to one log file whose path comes from Standard. A shared
 * lock keeps concurrent writers within the process from interleaving.
 */
using System;
using System.IO;

namespace com.obrefen.mivatia.beautywall.core
{
    public static class Log
    {
        private static readonly object fileLock = new object();

        public static void Info(string text)
        {
            Write("INFO", text);
        }

        public static void Debug(string text)
        {
            Write("DEBUG", text);
        }

        public static void Error(string text)
        {
            Write("ERROR", text);
        }

        public static void Error(Exception ex)
        {
            Write("ERROR", ex.ToString());
        }

        private static void Write(string level, string text)
        {
            // The timestamp uses local time and a 24-hour clock.
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + text + Environment.NewLine;
            // The path is built by plain concatenation, so MainFolderPath must end with a
            // separator.
            lock (fileLock)
                File.AppendAllText(Standard.MainFolderPath + Standard.LogEventLogName + ".log", line);
        }
    }
}
