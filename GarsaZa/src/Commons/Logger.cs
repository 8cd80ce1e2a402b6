using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GarsaZa.Commons
{
    /// <summary>
    /// Writes to the Burn log through the application's engine.
    /// </summary>
    public class Logger
    {
        private readonly BootstrapperApplication m_Application;

        public Logger(BootstrapperApplication application)
        {
            m_Application = application;
        }

        /// <summary>
        /// With no arguments the text is logged as it is, braces and all.
        /// </summary>
        public void Message(string format, params object[] args)
        {
            var text = args == null || args.Length == 0 ? format : string.Format(format, args);
            m_Application.Engine.Log(LogLevel.Standard, text);
        }
    }
}
