/*
 * Tests for the static file logger; each test writes into its own temp folder. The constructor
 * resets the shared settings because the tests change them.
 */
using System;
using System.Diagnostics;
using System.IO;
using Sollenix.Commons.Lang;
using Xunit;

namespace Sollenix.Tests
{
    public class LoggerTests
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "logger-" + Guid.NewGuid().ToString("N"));

        private string TodayLog
        {
            get { return Path.Combine(m_Folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"); }
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with auto flush on, all
        /// levels allowed and no size limit.
        /// </summary>
        public LoggerTests()
        {
            Logger.Location = m_Folder;
            Logger.AutoFlush = true;
            Logger.Level = TraceLevel.Verbose;
            Logger.MaxSize = 0;
        }

        [Fact]
        public void LevelFiltersEntries()
        {
            // Warning lets Warn and Fatal through but drops Info; Error then drops Warn too.
            Logger.Level = TraceLevel.Warning;
            Logger.Info("info entry");
            Logger.Warn("warn entry");
            Logger.Fatal("fatal entry {0}", 1);
            Logger.Level = TraceLevel.Error;
            Logger.Warn("second warn entry");

            var log = File.ReadAllText(TodayLog);
            Assert.DoesNotContain("info entry", log);
            Assert.Contains("warn entry", log);
            Assert.Contains("fatal entry 1", log);
            Assert.DoesNotContain("second warn entry", log);
        }

        [Fact]
        public void EntriesWaitForFlushWithoutAutoFlush()
        {
            Logger.AutoFlush = false;
            Logger.Info("kept entry");
            // Held entries never reach the disk, so today's file does not exist yet.
            Assert.False(File.Exists(TodayLog));

            Logger.Flush();
            Assert.Contains("kept entry", File.ReadAllText(TodayLog));
        }

        [Fact]
        public void FullFileIsMovedAside()
        {
            // Each line runs to about 65 bytes with its time and level, so each entry after the
            // first passes 100. The second entry moves the first one's file aside, and the third
            // moves the second one's file aside over it.
            Logger.MaxSize = 100;
            Logger.Info("first entry, long enough to fill half the file");
            Logger.Info("second entry, long enough to pass the limit");
            Logger.Info("third entry, long enough to pass it again");

            var aside = Path.Combine(m_Folder, DateTime.Now.ToString("yyyy-MM-dd") + ".1.log");
            Assert.Contains("second entry", File.ReadAllText(aside));
            Assert.DoesNotContain("first entry", File.ReadAllText(aside));
            Assert.Contains("third entry", File.ReadAllText(TodayLog));
            Assert.True(new FileInfo(TodayLog).Length <= 100);
        }

        [Fact]
        public void ClearLogsDeletesOnlyOldLogs()
        {
            // Called first when no folder exists yet, it must simply return.
            Logger.ClearLogs(3);

            Directory.CreateDirectory(m_Folder);
            var old = Path.Combine(m_Folder, "old.log");
            var other = Path.Combine(m_Folder, "old.txt");
            var recent = Path.Combine(m_Folder, "recent.log");
            foreach (var path in new[] { old, other, recent })
            {
                File.WriteAllText(path, "entry");
            }

            // Only the four-day-old .log file is deleted with a three-day border; the .txt file
            // and the two-day-old log stay.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-4));
            File.SetLastWriteTime(other, DateTime.Now.AddDays(-4));
            File.SetLastWriteTime(recent, DateTime.Now.AddDays(-2));
            Logger.ClearLogs(3);

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(other));
            Assert.True(File.Exists(recent));
        }
    }
}
