/*
 * Reads and writes newline-terminated lines as UTF-16 little-endian text (Encoding.Unicode, two
 * bytes per character), and reads the remaining text of a stream.
 */
using System;
using System.IO;
using System.Text;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities {
    public static class StreamUtilities {
        public static string ReadLine(Stream inStream) {
            string result = "";
            byte[] oneChar = new byte[2];
            int n;
            while ((n = inStream.Read(oneChar, 0, oneChar.Length)) > 0) {
                // Read may return a single byte of a pair, so a second read tries to complete it.
                // At the end of the stream the odd byte is decoded as it is.
                if (n < oneChar.Length)
                    n += inStream.Read(oneChar, n, oneChar.Length - n);
                string s = Encoding.Unicode.GetString(oneChar, 0, n);
                // A line ends only at an encoded "\n"; a preceding "\r" stays in the result.
                if (s.Equals("\n"))
                    break;
                result += s;
            }
            return result;
        }

        public static void WriteLine(Stream outStream, string s) {
            byte[] bytes = Encoding.Unicode.GetBytes(s + "\n");
            outStream.Write(bytes, 0, bytes.Length);
            outStream.Flush();
        }

        public static string ReadText(Stream inStream, bool fromStart) {
            // On a stream that cannot seek, fromStart only logs a warning and reading continues
            // from the current position.
            if (fromStart) {
                if (inStream.CanSeek) {
                    // Reset position in stream (MemoryStream allows this!)
                    inStream.Position = 0;
                } else {
                    Logger.Warning("Cannot set position on stream type '" + inStream.GetType() + "'");
                }
            }
            // This StreamReader decodes as UTF-8 unless the stream starts with a byte-order mark
            // that indicates another encoding.
            StreamReader reader = new StreamReader(inStream);
            return reader.ReadToEnd();
        }
    }
}
