using System.IO;

namespace Sollenix.Domain
{
    public static class Locations
    {
        /// <summary>
        /// The Logs folder beside the executable, as an absolute path.
        /// </summary>
        public static string ServiceLogDirectory
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Locations).Assembly.Location), "Logs"); }
        }
    }
}
