/*
 * Starts external programs. Through that it restarts the machine at once, and it registers a
 * program to start when the current user logs on.
 */
using System.Diagnostics;

namespace GarsaZa.Commons
{
    public static class WindowsTools
    {
        private const string RUN_KEY = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run";

        public static void Reboot()
        {
            ExecuteCommand("shutdown", "/r /t 0", false, 0, true);
        }

        /// <summary>
        /// Waits up to timeout milliseconds only when waitForExit is set.
        /// </summary>
        public static void ExecuteCommand(string fileName, string arguments, bool waitForExit, int timeout, bool hidden)
        {
            // Hidden runs need UseShellExecute off for CreateNoWindow to take effect; visible runs
            // go through the shell.
            var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = !hidden,
                CreateNoWindow = hidden,
                WindowStyle = hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
            };

            using (var process = Process.Start(startInfo))
            {
                // Process.Start can return null when the shell hands the start to a running
                // process, so the wait is skipped in that case.
                if (waitForExit && process != null)
                {
                    process.WaitForExit(timeout);
                }
            }
        }

        public static void AddToAutostart(string path, string name)
        {
            RegistryUtils.SetValue(RUN_KEY, name, "\"" + path + "\"");
        }
    }
}
