/*
 * Keeps the installer's command-line arguments in a static list that Initialize fills at startup.
 * The Upgrade, Quiet and Reinstall flags are exact, case-sensitive membership tests on that list.
 * InstallationCulture is parsed from a culture=<name> argument. Until Initialize runs with
 * non-null args the list is empty, so every flag reads false and InstallationCulture stays null.
 */
namespace GarsaZa
{
    using System.Collections.Generic;
    using System.Globalization;
    using Commons;

    public static class StartupFlags
    {
        #region Fields and properties

        private const string UPGRADE_ARG = "-burn.related.upgrade";

        private const string QUIET_ARG = "-quiet";

        private const string REINSTALL_ARG = "-rnstl";

        private const string INSTALLATION_CULTURE_ARG = "culture";

        private static List<string> m_Args = new List<string>();

        private static Logger m_Logger;

        /// <summary>
        /// Returns a copy, so callers cannot change the stored arguments through it.
        /// </summary>
        public static string[] RawArgs
        {
            get
            {
                return m_Args.ToArray();
            }
        }

        public static bool Upgrade
        {
            get
            {
                return m_Args.Contains(UPGRADE_ARG);
            }
        }

        public static bool Quiet
        {
            get
            {
                return m_Args.Contains(QUIET_ARG);
            }
        }

        public static bool Reinstall
        {
            get
            {
                return m_Args.Contains(REINSTALL_ARG);
            }
        }

        public static CultureInfo InstallationCulture { get; private set; }

        #endregion

        #region Public methods

        public static void Initialize(string[] args, Logger logger)
        {
            m_Logger = logger;

            // On null args the previous list is kept and no culture is parsed; the logger must be
            // non-null, since it is used even on this path.
            if (args == null)
            {
                m_Logger.Message("args is null or empty, return.");
                return;
            }

            m_Args = new List<string>(args);

            SetLocaleFromArgs();

            m_Logger.Message("Startup parameters: {0}", string.Join(" ", args));
        }

        #endregion

        #region Private methods

        private static void SetLocaleFromArgs()
        {
            if (m_Args == null)
            {
                return;
            }
            
            foreach (var arg in m_Args)
            {
                // Any argument that begins with "culture" matches, and each match overwrites
                // InstallationCulture, so the last one wins.
                if (arg.StartsWith(INSTALLATION_CULTURE_ARG))
                {
                    m_Logger.Message("Try to set culture from args.");
                    
                    var splitted = arg.Split(new []
                    {
                        '='
                    });

                    // An argument with no '=' ends the whole scan and keeps any culture already
                    // set.
                    if (splitted.Length == 1)
                    {
                        return;
                    }

                    // Only the text between the first and second '=' is used: "culture=de-DE"
                    // gives de-DE.
                    var value = splitted[1];
                    m_Logger.Message("Culture value is: {0}.", value);

                    // An unknown culture name makes the CultureInfo constructor throw, and nothing
                    // in this method catches it.
                    InstallationCulture = new CultureInfo(value);
                }
            }
        }

        #endregion
    }
}
