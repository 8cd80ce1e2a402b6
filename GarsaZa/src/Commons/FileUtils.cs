using System;
using System.IO;

namespace GarsaZa.Commons
{
    public static class FileUtils
    {
        /// <summary>
        /// Creates the file, or updates its last write time.
        /// </summary>
        public static void Touch(string path)
        {
            if (File.Exists(path))
            {
                File.SetLastWriteTime(path, DateTime.Now);
                return;
            }

            File.Create(path).Dispose();
        }
    }
}
