/*
 * Extension helpers that convert between strings and streams in both directions.
 */
using System.IO;
using System.Text;

namespace TaldeNex.Neurons.Framework.Helpers
{
    public static class StreamHelper
    {
        /// <summary>
        /// Disposing the reader also closes the underlying stream, so the stream can't be read
        /// again afterwards.
        /// </summary>
        public static string ReadToEnd(this Stream s)
        {
            using (var sr = new StreamReader(s))
                return sr.ReadToEnd();
        }

        public static void Write(this Stream s, string str)
        {
            // The writer flushes and closes the stream when disposed.
            using (var sw = new StreamWriter(s))
                sw.Write(str);
        }

        public static Stream ToStream(this string str)
        {
            // Encoding.Unicode is UTF-16 little-endian at two bytes per character, so "ab" becomes
            // 4 bytes.
            var requestDataBytes = Encoding.Unicode.GetBytes(str);
            return new MemoryStream(requestDataBytes);
        }
    }
}
