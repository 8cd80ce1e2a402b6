/*
 * End-to-end tests run a copy of the JalroNor executable under Mono, once as a console program and
 * once under mono-service, then read the daily log it writes beside itself. A last test checks
 * StartupFlags directly. Each run gets its own temp folder, so logs from different tests never
 * mix.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Sollenix.Commons.Lang;
using Sollenix.Domain;
using Xunit;

namespace Sollenix.Tests
{
    public class JalroNorTests
    {
        private static string CopyHost()
        {
            var folder = Path.Combine(Path.GetTempPath(), "jalronor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The log folder is taken from the assembly's own location, so the copy logs into this
            // temp folder.
            File.Copy(typeof(Locations).Assembly.Location, Path.Combine(folder, "JalroNor.exe"));
            return folder;
        }

        private static string ReadLog(string folder)
        {
            // The name follows the logger's yyyy-MM-dd.log pattern; a missing file reads as empty,
            // so polling can go on.
            var path = Path.Combine(folder, "Logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        private static Process Run(string fileName, string arguments, string folder)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            return Process.Start(startInfo);
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times, 100 ms apart, about ten seconds in all, then checks one last
            // time.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            return condition();
        }

        [Fact]
        public void ConsoleModeRunsUntilClose()
        {
            var folder = CopyHost();
            using (var host = Run("mono", "JalroNor.exe /console", folder))
            {
                host.StandardInput.WriteLine("closed");
                host.StandardInput.WriteLine("close");
                // Reading all the output waits until the process closes its output, so it has to
                // come before WaitForExit.
                var output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(10000));

                Assert.Contains("Running.", output);
                Assert.Contains("Service has been stopped.", output);
            }

            var log = ReadLog(folder);
            Assert.Contains("Application version is 5.10.1167.5997", log);
            Assert.Contains("Base init: ", log);
            Assert.Contains("Engine started.", log);
            Assert.Contains("Engine stopped.", log);
        }

        [Fact]
        public void ServiceModeRunsUnderMonoService()
        {
            var folder = CopyHost();
            var lockFile = Path.Combine(folder, "service.lock");
            // The lock file holds the service's process id, which is read later to send it
            // SIGTERM.
            Run("mono-service", "-l:" + lockFile + " JalroNor.exe /debug", folder).WaitForExit(10000);

            Assert.True(WaitFor(() => ReadLog(folder).Contains("Service started")));
            Assert.Contains("Arguments for service: {/debug}", ReadLog(folder));
            Assert.Contains("Engine started.", ReadLog(folder));

            // SIGTERM asks mono-service to stop the service, and the stop should then appear in
            // the log.
            Run("kill", "-TERM " + File.ReadAllText(lockFile).Trim(), folder).WaitForExit(10000);

            Assert.True(WaitFor(() => ReadLog(folder).Contains("Service has been successfully stopped.")));
            Assert.Contains("Engine stopped.", ReadLog(folder));
        }

        [Fact]
        public void FlagsMatchWholeArgumentsExactly()
        {
            // Changed case, other prefixes, suffixes and a missing slash all fail to match.
            StartupFlags.Initialize(new[] { "/CONSOLE", "-console", "/console2", "debug" });
            Assert.False(StartupFlags.ConsoleMode);
            Assert.False(StartupFlags.DebugMode);

            StartupFlags.Initialize(new[] { "x", "/debug", "/console" });
            Assert.True(StartupFlags.ConsoleMode);
            Assert.True(StartupFlags.DebugMode);
        }
    }
}
