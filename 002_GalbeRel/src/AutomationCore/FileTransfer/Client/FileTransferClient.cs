/*
 * Client for file transfers: the factory methods build it from an endpoint URI, and UploadFile and
 * DownloadFile each wrap a FileTransferChannelWriter and pass it to the inherited Run.
 */
using System.IO;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.FileTransfer;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.FileTransfer.Client
{
	public class FileTransferClient : AbstractClient
	{
		private FileTransferClient(IChannelFactory channelFactory, MessageEndPoint endPoint) : base(channelFactory, endPoint) {}

		/// <summary>
		/// Only the first entry is used, and later entries are not tried as fallbacks; a null or
		/// empty list yields null.
		/// </summary>
		public static new FileTransferClient CreateInstance(List<string> remoteConnections)
		{
			FileTransferClient client = null;
			if(remoteConnections != null && remoteConnections.Count > 0) {
				client = CreateInstance(remoteConnections[0]);
			}
			return client;
		}

		public static new FileTransferClient CreateInstance(string remoteUriString)
		{
			return CreateInstance(DefaultChannelFactory.GetInstance(), remoteUriString);
		}

		public static FileTransferClient CreateInstance(IChannelFactory channelFactory, string remoteUriString)
		{
			MessageEndPoint messageEndPoint = MessageEndPoint.CreateInstance(remoteUriString);
			// When no endpoint can be created from the string, null is returned instead of a
			// client, so callers must check the result.
			if(messageEndPoint == null) {
				return null;
			}
			return new FileTransferClient(channelFactory, messageEndPoint);
		}

		public bool UploadFile(string remotePath, FileInfo localFile)
		{
			return Run(remotePath, localFile, FileTransferAction.UPLOAD);
		}

		public bool DownloadFile(string remotePath, FileInfo localFile)
		{
			return Run(remotePath, localFile, FileTransferAction.DOWNLOAD);
		}

		private bool Run(string remotePath, FileInfo localFile, FileTransferAction action)
		{
			// A new writer is created for each call to carry the action and paths; it goes to the
			// inherited Run under the label "File transfer", and that result is returned
			// unchanged.
			FileTransferChannelWriter channelWriter = new FileTransferChannelWriter(action, remotePath, localFile);
			return Run("File transfer", channelWriter);
		}

	}
}
