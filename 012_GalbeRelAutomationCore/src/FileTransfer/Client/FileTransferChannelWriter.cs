/*
 * Client side of a line-based file transfer exchange, run over a channel by Write. An upload sends
 * the word Upload, the remote path and the byte count as text lines, then streams the file
 * contents and flushes. It then reads one line holding the count the peer reports as received. A
 * download sends Download and the path, reads the announced size, and copies the rest of the input
 * stream into the local file. Each path returns true only when the two byte counts match.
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

		internal FileTransferChannelWriter( FileTransferAction action, string remotePath, FileInfo localFile )
		{
			this.action = action;
			this.remotePath = remotePath;
			this.localFile = localFile;
		}

		public bool Write( IChannel channel )
		{
			bool success = false;
			// Any other action value does nothing and returns false.
			if( action == FileTransferAction.UPLOAD )
			{
				success = UploadFile( channel, remotePath, localFile );
			}	
			else if( action == FileTransferAction.DOWNLOAD )
			{
				success = DownloadFile( channel, remotePath, localFile );
			}	
			return success;
		}

		private bool UploadFile( IChannel channel, string remotePath, FileInfo localFile )
		{
			// A missing local file is announced as 0 bytes, which matches what FileDataSender
			// sends for it.
			long fileSize = localFile.Exists ? localFile.Length : 0;
			Logger.Information( string.Format( "File upload request: RemoteFile={0}, LocalFile={1}, Size={2}", remotePath, localFile.Name, fileSize.ToString() ) );
			
			// Send request
			StreamUtilities.WriteLine( channel.OutputStream, "Upload" );
			StreamUtilities.WriteLine( channel.OutputStream, remotePath );
			StreamUtilities.WriteLine( channel.OutputStream, fileSize.ToString() );
		
			// Send File
			FileDataSender sender = new FileDataSender( localFile );
			sender.Send( channel.OutputStream );

			// Pushes the request and file data out before this side blocks waiting for the reply.
			channel.Flush();
		
			// Receive confirmation
			long receivedBytes = long.Parse( StreamUtilities.ReadLine( channel.InputStream ) );
			// A missing or non-numeric reply makes long.Parse throw out of Write. Otherwise a
			// mismatch returns false; for example, 1000 bytes sent against 800 confirmed returns
			// false.
			if( fileSize != receivedBytes )
			{
				Logger.Error( string.Format( "File upload incomplete : {0} (send {1} received {2} Bytes)", remotePath, fileSize, receivedBytes ) );
				return false;
			}
			Logger.Information( string.Format( "File upload complete : {0} bytes confirmed", fileSize ) );
			return true;
		}

		private bool DownloadFile( IChannel channel, string remotePath, FileInfo localFile )
		{
			Logger.Information( string.Format( "File download request: RemoteFile={0}, LocalFile={1}", remotePath, localFile.Name ) );
			
			// Send request
			StreamUtilities.WriteLine( channel.OutputStream, "Download" );
			StreamUtilities.WriteLine( channel.OutputStream, remotePath );
			// Flushes the request before reading the size line, for the same reason as the upload
			// path.
			channel.Flush();

			// Receive Fileinfo
			long fileSize = long.Parse( StreamUtilities.ReadLine( channel.InputStream ) );

			// Receive
			FileDataReceiver receiver = new FileDataReceiver( localFile );
			long receivedBytes = receiver.Receive( channel.InputStream );

			// Check reception
			if( receivedBytes != fileSize )
			{
				Logger.Error( "File download incomplete. Expected " + fileSize + " bytes, Received " + receivedBytes + " bytes" );
				return false;
			}
			Logger.Information( string.Format( "File download complete : {0} bytes confirmed", fileSize ) );
			// Refresh updates the cached FileInfo so that Exists and Length reflect the newly
			// written file.
			localFile.Refresh();
			return true;
		}
    }
}
