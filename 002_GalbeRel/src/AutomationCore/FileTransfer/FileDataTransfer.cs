/*
 * Copies a file's bytes out to a stream (FileDataSender) or copies a stream's bytes into a file
 * (FileDataReceiver), in 8192-byte chunks. Both classes share the FileInfo and the buffer factory
 * of the abstract base. Each public entry point just calls HandleStream, which logs and returns
 * the number of bytes copied. Exceptions are logged and swallowed, so a failure returns the
 * partial count rather than throwing. Only the FileStream opened here is closed; the stream passed
 * in is left open for the caller.
 */
using System;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.FileTransfer {
    using System.IO;

    internal abstract class FileDataTransfer {
        static readonly long BUFFER_SIZE = 8192L;

        private FileInfo file;

        protected FileDataTransfer(FileInfo file) {
            this.file = file;
        }

        protected FileInfo File {
            get { return file; }
        }

        protected abstract long HandleStream(Stream stream);

        protected static byte[] CreateBuffer() {
            return new byte[BUFFER_SIZE];
        }
    }

    internal class FileDataSender : FileDataTransfer {
        internal FileDataSender(FileInfo file) : base(file) {
        }

        public long Send(Stream outputStream) {
            return HandleStream(outputStream);
        }

        protected override long HandleStream(Stream outputStream) {
            long count = 0L;
            FileStream iStream = null;
            try {
                // A missing source file is logged as an error and the method returns 0 without
                // touching the output stream.
                if (File.Exists) {
                    Logger.Information("Sending " + File.Length + " bytes");
                    iStream = new FileStream(File.FullName, FileMode.Open, FileAccess.Read);
                    byte[] buffer = CreateBuffer();
                    // Reads until Read returns 0, adding each chunk size after it is written; for
                    // example, a 20000-byte file is sent as 8192, 8192 and 3616 bytes, and the
                    // method returns 20000.
                    for (int count2; (count2 = iStream.Read(buffer, 0, buffer.Length)) > 0; count += count2) {
                        outputStream.Write(buffer, 0, count2);
                    }
                } else {
                    Logger.Error("File not found : " + File.FullName);
                }
            } catch (Exception x) {
                Logger.Error("Error when sending data : " + x.ToString());
            } finally {
                // Closing in finally releases the file handle even when writing to the output
                // stream throws part way.
                if (iStream != null) {
                    iStream.Close();
                    iStream = null;
                }
            }
            Logger.Information("Sent " + count + " bytes");
            return count;
        }
    }

    internal class FileDataReceiver : FileDataTransfer {
        internal FileDataReceiver(FileInfo file) : base(file) {
        }

        public long Receive(Stream outputStream) {
            return HandleStream(outputStream);
        }

        protected override long HandleStream(Stream inputStream) {
            long count = 0L;
            // The parent directory is created first because FileStream cannot create a file in a
            // missing folder; this step is outside the try, so a failure here propagates to the
            // caller.
            DirectoryInfo direc = File.Directory;
            if (!direc.Exists) {
                direc.Create();
            }

            FileStream oStream = null;
            try {
                // FileMode.Create truncates an existing file, so a shorter transfer leaves no
                // stale bytes from an earlier one.
                oStream = new FileStream(File.FullName, FileMode.Create, FileAccess.Write);
                byte[] buffer = CreateBuffer();
                // Same chunked loop as the sender, but it reads from the passed stream until that
                // stream reports its end with 0.
                for (int count2; (count2 = inputStream.Read(buffer, 0, buffer.Length)) > 0; count += count2) {
                    oStream.Write(buffer, 0, count2);
                }
            } catch (Exception x) {
                Logger.Error("Error when receiving data : " + x.ToString());
            } finally {
                if (oStream != null) {
                    oStream.Close();
                    oStream = null;
                }
            }
            Logger.Information("Received " + count + " bytes");
            return count;
        }
    }
}
