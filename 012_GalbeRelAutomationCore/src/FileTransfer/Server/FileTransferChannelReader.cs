/*
 * Serves a line-based file transfer protocol on a channel. A command line, "Upload" or "Download",
 * is followed by a path line and, for uploads, a size line. Paths are resolved through the file
 * manager, and data moves through FileDataReceiver or FileDataSender. Read keeps the channel open
 * after either command and returns false for anything else.
 */
using System;
using System.IO;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileTransfer.Server
{
    internal class FileTransferChannelReader : IChannelReader
    {
        private IFileManager fileManager;

        internal FileTransferChannelReader(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        // Return true if connection stays open for more commands
        public bool Read(IChannel channel)
        {
            string cmd = StreamUtilities.ReadLine(channel.InputStream);
            if (cmd.Equals("Upload"))
            {
                // Upload file
                HandleUpload(channel.InputStream, channel.OutputStream);
            }
            else if (cmd.Equals("Download"))
            {
                // Download file
                HandleDownload(channel.InputStream, channel.OutputStream);
            }
            else
            {
                Logger.Error(string.Format("Unsupported file transfer command: {0}", cmd));
                return false;                
            }

            return true;
        }

        private void HandleUpload(Stream inStream, Stream outStream)
        {
            string path = StreamUtilities.ReadLine(inStream);
            // Int64.Parse throws on a non-numeric size line; nothing here catches it.
            long size = Int64.Parse(StreamUtilities.ReadLine(inStream));

            Logger.Information(string.Format("File upload request: Path={0}, Size={1}", path, size));

            FileInfo file = fileManager.GetFile(path);
            FileDataReceiver receiver = new FileDataReceiver(file);

            long received = receiver.Receive(inStream);
            if (received == size)
            {
                Logger.Information(string.Format("File upload complete : {0} ({1} Bytes)", file.FullName, received));
            }
            else
            {
                // A size mismatch is only logged; the upload is not rejected.
                Logger.Error(string.Format("File upload incomplete : {0} (expected {1} received {2} Bytes)", file.FullName, size, received));
            }

            // The reply is the file's length on disk, or 0 if the file is missing, rather than the
            // received byte count.
            long fileSize = (file.Exists) ? file.Length : 0;
            StreamUtilities.WriteLine(outStream, fileSize.ToString());
        }

        private void HandleDownload(Stream inStream, Stream outStream)
        {
            string path = StreamUtilities.ReadLine(inStream);

            Logger.Information(string.Format("File download request: Name={0}", path));

            FileInfo file = fileManager.GetFile(path);
            // A missing file is announced as size 0, and the sender is still called afterwards.
            long fileSize = (file.Exists) ? file.Length : 0;
            // Send file size first
            StreamUtilities.WriteLine(outStream, fileSize.ToString());
            // Send file contents
            FileDataSender sender = new FileDataSender(file);
            sender.Send(outStream);
        }
    }
}
