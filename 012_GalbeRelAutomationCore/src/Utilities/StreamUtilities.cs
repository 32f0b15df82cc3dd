/*
 * Reads and writes newline-terminated text as UTF-16 (Encoding.Unicode, two bytes per char), and
 * reads a whole stream as text.
 */
using System;
using System.IO;
using GalbeRel.AutomationCore.Logging;
using System.Text;

namespace GalbeRel.AutomationCore.Utilities {
    public static class StreamUtilities {
        /// <summary>
        /// Reads two bytes at a time, tops up a short read once, and stops at a decoded "\n" or at
        /// end of stream. The newline is not included, so an immediately ended stream gives "".
        /// </summary>
        public static String ReadLine(Stream inStream) {
            String line = "";
            byte[] bbuf = new byte[2];
            int n;
            while (0 < (n = inStream.Read(bbuf, 0, bbuf.Length))) {
                if (n < bbuf.Length) {
                    n += inStream.Read(bbuf, n, bbuf.Length - n);
                }
                // An odd trailing byte at end of stream still decodes, on its own.
                String s = Encoding.Unicode.GetString(bbuf, 0, n);
                if (s.Equals("\n")) {
                    break;
                }
                line += s;
            }
            return line;
        }

        /// <summary>
        /// Writes in the same UTF-16 form that ReadLine expects and flushes, so the peer can read
        /// the line at once.
        /// </summary>
        public static void WriteLine(Stream outStream, String s) {
            byte[] bbuf = Encoding.Unicode.GetBytes(s + "\n");
            outStream.Write(bbuf, 0, bbuf.Length);
            outStream.Flush();
        }

        /// <summary>
        /// fromStart rewinds only seekable streams; otherwise it logs a warning and reads from the
        /// current position. The StreamReader defaults to UTF-8 unless a byte order mark says
        /// otherwise.
        /// </summary>
        public static String ReadText(Stream inStream, bool fromStart) {
            if (fromStart) {
                if (inStream.CanSeek) {
                    inStream.Position = 0;
                } else {
                    Logger.Warning("Cannot set position on stream type \'" +
                            inStream.GetType() + "\'");
                }
            }
            StreamReader sr = new StreamReader(inStream);
            return sr.ReadToEnd();
        }
    }
}
