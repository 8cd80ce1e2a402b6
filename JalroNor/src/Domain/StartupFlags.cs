/*
 * Keeps the process's command-line arguments and answers whether the console or debug switch is
 * among them.
 */
using System;

namespace Sollenix.Domain
{
    public static class StartupFlags
    {
        private const string CONSOLE_ARG = "/console";

        private const string DEBUG_ARG = "/debug";

        private static string[] m_Args = new string[0];

        public static bool ConsoleMode
        {
            // Matches whole arguments, case-sensitively: /CONSOLE or /console2 do not count.
            get { return Array.IndexOf(m_Args, CONSOLE_ARG) >= 0; }
        }

        public static bool DebugMode
        {
            get { return Array.IndexOf(m_Args, DEBUG_ARG) >= 0; }
        }

        public static void Initialize(string[] args)
        {
            m_Args = args ?? new string[0];
        }
    }
}
