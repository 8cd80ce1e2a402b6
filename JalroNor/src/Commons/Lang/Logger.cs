using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Sollenix.Commons.Lang
{
    /// <summary>
    /// Writes entries to one file per day (yyyy-MM-dd.log) in Location. Safe to call from several
    /// threads.
    /// </summary>
    public static class Logger
    {
        #region Fields and properties

        private static readonly object m_Sync = new object();

        private static readonly List<KeyValuePair<DateTime, string>> m_Pending = new List<KeyValuePair<DateTime, string>>();

        public static string Location { get; set; }

        /// <summary>
        /// True writes each entry at once; false keeps entries until Flush.
        /// </summary>
        public static bool AutoFlush { get; set; }

        public static TraceLevel Level { get; set; } = TraceLevel.Verbose;

        /// <summary>
        /// Bytes a day's file may hold before it is moved aside; 0 sets no limit.
        /// </summary>
        public static long MaxSize { get; set; }

        #endregion

        #region Public methods

        public static void Info(string format, params object[] args)
        {
            Write(TraceLevel.Info, format, args);
        }

        public static void Warn(string format, params object[] args)
        {
            Write(TraceLevel.Warning, format, args);
        }

        public static void Fatal(string format, params object[] args)
        {
            Write(TraceLevel.Error, format, args);
        }

        public static void Flush()
        {
            lock (m_Sync)
            {
                foreach (var entry in m_Pending)
                {
                    Append(entry.Key, entry.Value);
                }

                m_Pending.Clear();
            }
        }

        /// <summary>
        /// Deletes the .log files in Location last written more than days days ago.
        /// </summary>
        public static void ClearLogs(int days)
        {
            lock (m_Sync)
            {
                if (!Directory.Exists(Location))
                {
                    return;
                }

                var border = DateTime.Now.AddDays(-days);
                foreach (var file in Directory.GetFiles(Location, "*.log"))
                {
                    if (File.GetLastWriteTime(file) < border)
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        #endregion

        #region Private methods

        private static void Write(TraceLevel level, string format, object[] args)
        {
            if (level > Level)
            {
                return;
            }

            var now = DateTime.Now;
            var text = string.Format(CultureInfo.InvariantCulture, format, args);
            var line = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} [{1}] {2}{3}", now, level, text, Environment.NewLine);
            lock (m_Sync)
            {
                m_Pending.Add(new KeyValuePair<DateTime, string>(now, line));
                if (AutoFlush)
                {
                    Flush();
                }
            }
        }

        private static void Append(DateTime time, string line)
        {
            Directory.CreateDirectory(Location);
            var day = time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var path = Path.Combine(Location, day + ".log");
            var bytes = Encoding.UTF8.GetBytes(line);
            var file = new FileInfo(path);
            // The full file is moved aside, replacing an older one, before it passes MaxSize.
            if (MaxSize > 0 && file.Exists && file.Length + bytes.Length > MaxSize)
            {
                var aside = Path.Combine(Location, day + ".1.log");
                File.Delete(aside);
                File.Move(path, aside);
            }

            using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        #endregion
    }
}
