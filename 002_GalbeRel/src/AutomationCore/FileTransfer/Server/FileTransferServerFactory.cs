using System;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.AutomationCore.FileTransfer.Server
{
    /// <summary>A FileTransferServer factory.</summary>
    public class FileTransferServerFactory : IDisposable
    {

        /// <summary>The factory constructor.</summary>
        /// <param name="name">The FileTransferServer's name.</param>
        /// <param name="listenerFactory">The listener factory to use for the FileTransferServer.</param>
        /// <param name="messagePort">The message port the FileTransferServer should listen to.</param>
        /// <param name="fileManager">The file manager the FileTransferServer should read from and write to.</param>
        /// <param name="openFirewall">Should the firewall entry for the FileTransferServer be opened?</param>
        public FileTransferServerFactory(string name, IListenerFactory listenerFactory, MessagePort messagePort, IFileManager fileManager, bool openFirewall)
        {
            this.name = name;
            this.listenerFactory = listenerFactory;
            this.messagePort = messagePort;
            this.fileManager = fileManager;
            this.openFirewall = openFirewall;
        }

        /// <summary>Release the FileTransferServer created by this factory.</summary>
        public void Dispose()
        {
            // The lock is shared with Server, so a dispose cannot interleave with lazy creation.
            lock (this)
            {
                if (fileTransferServer != null)
                {
                    fileTransferServer.Dispose();
                    fileTransferServer = null;
                }
            }
        }

        /// <summary>Retrieve the FileTransferServer.</summary>
        public FileTransferServer Server
        {
            get
            {
                lock (this)
                {
                    // A port of -1 means no server is created; the getter then returns null on
                    // every call.
                    if ((fileTransferServer == null) && (messagePort.Port != -1))
                    {
                        IListener listener = listenerFactory.CreateListener(name, messagePort, openFirewall);
                        if (listener == null)
                        {
                            // A failed listener leaves the field null, so the next call tries
                            // again.
                            return null;
                        }
                        fileTransferServer = FileTransferServer.CreateInstance(name, listener, fileManager);
                        if (fileTransferServer != null)
                        {
                            // The server is started once, when it is created; later calls return
                            // the running instance.
                            fileTransferServer.Start();
                        }
                    }
                    return fileTransferServer;
                }
            }
        }

        private string name;
        private IListenerFactory listenerFactory;
        private MessagePort messagePort;
        private IFileManager fileManager;
        private bool openFirewall;

        private FileTransferServer fileTransferServer = null;
    }
}
