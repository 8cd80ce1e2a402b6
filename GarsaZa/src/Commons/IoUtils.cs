/*
 * Copies a stream into a byte array in 4096-byte reads, stopping at the end of the stream or at a
 * byte cap.
 */
using System;
using System.IO;

namespace GarsaZa.Commons
{
    public static class IoUtils
    {
        /// <summary>
        /// Reads until the peer closes, or until maxLength bytes; -1 sets no limit.
        /// </summary>
        public static byte[] ReadToEnd(Stream stream, int maxLength)
        {
            using (var result = new MemoryStream())
            {
                var buffer = new byte[4096];
                while (maxLength < 0 || result.Length < maxLength)
                {
                    // Each read asks for no more than the bytes still allowed: with maxLength 10
                    // and 8 already read, count is 2.
                    var count = maxLength < 0 ? buffer.Length : (int)Math.Min(buffer.Length, maxLength - result.Length);
                    var read = stream.Read(buffer, 0, count);
                    // A zero-byte read means the stream has ended.
                    if (read == 0)
                    {
                        break;
                    }

                    result.Write(buffer, 0, read);
                }

                return result.ToArray();
            }
        }
    }
}
