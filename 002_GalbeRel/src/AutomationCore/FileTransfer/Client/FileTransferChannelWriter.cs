/*
 * Runs a single file upload or download over a channel with a line-based protocol: a command line,
 * the remote path, and for uploads the size followed by the raw file bytes. Each transfer ends by
 * comparing the announced size with the byte count from the other side, logging an error and
 * returning false on a mismatch.
 */
using System.IO;

using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileTransfer.Client
{
	internal class FileTransferChannelWriter : IChannelWriter
	{
		private FileTransferAction action;
		private string remotePath;
		private FileInfo localFile;

		internal FileTransferChannelWriter(FileTransferAction action, string remotePath, FileInfo localFile)
		{
			this.action = action;
			this.remotePath = remotePath;
			this.localFile = localFile;
		}

		public bool Write(IChannel channel)
		{
			bool ret = false;
			// Any other action value writes nothing and returns false.
			if(action == FileTransferAction.UPLOAD ) {
				ret = UploadFile(channel, remotePath, localFile);
			}
			else if(action == FileTransferAction.DOWNLOAD) {
				ret = DownloadFile(channel, remotePath, localFile);
			}
			return ret;
		}

		private bool UploadFile(IChannel channel, string remotePath, FileInfo localFile)
		{
			// check size
			long localFileSize = localFile.Exists ? localFile.Length : 0;

			// log
			Logger.Information(string.Format("File upload request: RemoteFile={0}, LocalFile={1}, Size={2}", remotePath, localFile.Name, localFileSize.ToString()));

			// send request
			StreamUtilities.WriteLine(channel.OutputStream, "Upload");                                // command
			// The request header is the "Upload" line, the remote path and the decimal size; a
			// missing local file is announced as 0 bytes.
			StreamUtilities.WriteLine(channel.OutputStream, remotePath);                              // remote path
			StreamUtilities.WriteLine(channel.OutputStream, localFileSize.ToString());                // local file size
			// no EOT because we pass the channel and the channel closes the stream

			// steam data
			FileDataSender fileDataSender = new FileDataSender(localFile);
			// The file bytes follow the header directly, and Flush pushes everything out before
			// the client blocks reading the reply.
			fileDataSender.Send(channel.OutputStream);
			channel.Flush();

			// check status
			long receivedBytes = long.Parse(StreamUtilities.ReadLine(channel.InputStream));
			// The server answers with one line holding the number of bytes it received, for
			// example 4096 sent and 4000 reported gives false; long.Parse throws on a non-numeric
			// line, and that is not caught here.
			if(localFileSize != receivedBytes) {
				Logger.Error(string.Format("File upload incomplete : {0} (send {1} received {2} Bytes)", remotePath, localFileSize, receivedBytes));
				return false;
			}
			
			// done
			Logger.Information(string.Format("File upload complete : {0} bytes confirmed", localFileSize));
			return true;
		}

		private bool DownloadFile(IChannel channel, string remotePath, FileInfo localFile)
		{
			// log
			Logger.Information(string.Format("File download request: RemoteFile={0}, LocalFile={1}", remotePath, localFile.Name));

			// send request
			StreamUtilities.WriteLine(channel.OutputStream, "Download");							// command
			StreamUtilities.WriteLine(channel.OutputStream, remotePath);							// remote path
			// no EOT because we pass the channel which closes the stream
			channel.Flush();

			// receive remote file size
			long remoteFileSize = long.Parse(StreamUtilities.ReadLine(channel.InputStream));

			// write into local file
			FileDataReceiver dataReceiver = new FileDataReceiver(localFile);
			// The server first sends the remote size as a line and then the file bytes; the
			// receiver's count is checked against that size.
			long receivedBytes = dataReceiver.Receive(channel.InputStream);
			if(remoteFileSize != receivedBytes) {
				Logger.Error("File download incomplete. Expected " + remoteFileSize + " bytes, Received " + receivedBytes + " bytes");
				return false;
			}

			// done 
			Logger.Information(string.Format("File download complete : {0} bytes confirmed", remoteFileSize));
			// FileInfo caches its state, so Refresh lets the caller see the new existence and
			// length of the file.
			localFile.Refresh();
			return true;
		}
	}
}
