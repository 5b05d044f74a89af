using System;
using System.IO;

namespace gallenex
{
    /// <summary>
    /// Appends timestamped lines to gallenex.log in the GALLENEX folder beside the membership
    /// database.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        public static void AppendLog(string message)
        {
            String logfilename = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GALLENEX\gallenex.log";

            lock (_lock)
            {
                File.AppendAllText(logfilename, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
