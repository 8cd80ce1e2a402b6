using System.Diagnostics;
using System.Linq;

namespace GarsaZa
{
    public static class HelpMethods
    {
        /// <summary>
        /// The first running process of that name, or null.
        /// </summary>
        public static Process GetProcessByName(string name)
        {
            return Process.GetProcessesByName(name).FirstOrDefault();
        }
    }
}
