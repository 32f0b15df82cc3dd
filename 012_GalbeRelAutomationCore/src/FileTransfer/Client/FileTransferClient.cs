/*
 * Builds file-transfer clients from a URI string, using either the shared DefaultChannelFactory or
 * a given factory. Uploads and downloads both wrap a FileTransferChannelWriter and run it through
 * AbstractClient.Run on a channel named "File transfer". The bool each returns is the writer's
 * result, or false on a missing channel or an exception.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Net;
using System.IO;

namespace GalbeRel.AutomationCore.FileTransfer.Client {
    public class FileTransferClient : GalbeRel.AutomationCore.Communication.AbstractClient {
        private FileTransferClient(IChannelFactory channelFactory, MessageEndPoint endPoint)
            : base(channelFactory, endPoint) {
        }

        /// <summary>
        /// Only the first connection string is used, so ["a", "b"] builds a client for "a"; a null
        /// or empty list gives null.
        /// </summary>
        public static FileTransferClient CreateInstance(List<String> remoteConnections) {
            FileTransferClient ftClient = null;
            if (((remoteConnections != null) 
                        && (0 < remoteConnections.Count))) {
                ftClient = CreateInstance(remoteConnections[0]);
            }
            return ftClient;
        }

        public static FileTransferClient CreateInstance(String remoteUriString) {
            return CreateInstance(Singleton<DefaultChannelFactory>.GetInstance(), remoteUriString);
        }

        /// <summary>
        /// Returns null when MessageEndPoint cannot build an end point from the string, so callers
        /// must check before use.
        /// </summary>
        public static FileTransferClient CreateInstance(IChannelFactory channelFactory, String remoteUriString) {
            MessageEndPoint remoteEndPoint = MessageEndPoint.CreateInstance(remoteUriString);
            if ((remoteEndPoint == null)) {
                return null;
            }
            return new FileTransferClient(channelFactory, remoteEndPoint);
        }

        public bool UploadFile(String remotePath, FileInfo localFile) {
            return Run(remotePath, localFile, FileTransferAction.UPLOAD);
        }

        public bool DownloadFile(String remotePath, FileInfo localFile) {
            return Run(remotePath, localFile, FileTransferAction.DOWNLOAD);
        }

        /// <summary>
        /// One writer class serves both directions, and the action value selects upload or
        /// download; the result is whatever base.Run reports.
        /// </summary>
        private bool Run(String remotePath, FileInfo localFile, FileTransferAction action) {
            FileTransferChannelWriter writer = new FileTransferChannelWriter(action, remotePath, localFile);
            return base.Run("File transfer", writer);
        }
    }
}
