using System;
using System.IO;

namespace BLSoft
{
    public enum ErrorLogType
    {
        Error,
        Report
    }

    /// <summary>
    /// Appends a message as a line to errors.log beside settings.ini, from several threads at once.
    /// </summary>
    public static class ErrorLog
    {
        public static void Log(ErrorLogType type, string message)
        {
            lock (locker)
            {
                File.AppendAllText(Path.Combine(dummyReader.Globals.dataDir, "errors.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + type + ": " + message + Environment.NewLine);
            }
        }

        private static readonly object locker = new object();
    }
}
