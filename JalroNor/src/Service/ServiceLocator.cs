/*
 * A single shared instance tracks whether the engine runs. Start and Stop flip that state under a
 * lock and log each change, and a repeated call only logs a warning.
 */
using Sollenix.Commons.Lang;

namespace Sollenix.Service
{
    /// <summary>
    /// Owns the engine's lifetime: whether it runs, and each change of that.
    /// </summary>
    public sealed class ServiceLocator
    {
        /// <summary>
        /// Created when the class is first used; the private constructor prevents any other
        /// instance.
        /// </summary>
        private static readonly ServiceLocator m_Instance = new ServiceLocator();

        private readonly object m_Sync = new object();

        private bool m_IsRunning;

        private ServiceLocator()
        {
        }

        public static ServiceLocator Instance
        {
            get { return m_Instance; }
        }

        public void Start()
        {
            lock (m_Sync)
            {
                // A second Start leaves the state as it is, so calls need not be paired exactly.
                if (m_IsRunning)
                {
                    Logger.Warn("Engine is already running.");
                    return;
                }

                m_IsRunning = true;
                Logger.Info("Engine started.");
            }
        }

        public void Stop()
        {
            lock (m_Sync)
            {
                if (!m_IsRunning)
                {
                    Logger.Warn("Engine is not running.");
                    return;
                }

                m_IsRunning = false;
                Logger.Info("Engine stopped.");
            }
        }
    }
}
