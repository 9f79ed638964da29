/*
 * Extension methods that turn a stream into a string and a string into a stream.
 */
using System.IO;
using System.Windows.Controls;
using TaldeNex.Neurons.ServerModel;
using System.Text;

namespace TaldeNex.Neurons.Framework.Helpers
{
    public static class StreamHelper
    {
        public static string ReadToEnd(this Stream s)
        {
            // Disposing the reader also closes the stream that was passed in.
            using (StreamReader sr = new StreamReader(s))
            {
                return sr.ReadToEnd();
            }
        }

        public static void Write(this Stream s, string str)
        {
            // Disposing the writer flushes the text and closes the target stream.
            using (StreamWriter sw = new StreamWriter(s))
            {
                sw.Write(str);
            }
        }

        public static Stream ToStream(this string str)
        {
            // Encodes as UTF-16 little-endian with no byte order mark, so "ab" becomes four bytes
            // in a stream positioned at its start.
            var bytes = Encoding.Unicode.GetBytes(str);
            return new MemoryStream(bytes);
        }
    }
}
