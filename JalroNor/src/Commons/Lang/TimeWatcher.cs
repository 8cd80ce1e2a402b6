using System;
using System.Diagnostics;

namespace Sollenix.Commons.Lang
{
    /// <summary>
    /// Logs how long a block took: the prefix plus the elapsed milliseconds, when disposed.
    /// </summary>
    public sealed class TimeWatcher : IDisposable
    {
        private readonly string m_Prefix;

        private readonly Stopwatch m_Watch = Stopwatch.StartNew();

        private TimeWatcher(string prefix)
        {
            m_Prefix = prefix;
        }

        public static IDisposable Start(string prefix)
        {
            return new TimeWatcher(prefix);
        }

        public void Dispose()
        {
            Logger.Info("{0}{1} ms", m_Prefix, m_Watch.ElapsedMilliseconds);
        }
    }
}
