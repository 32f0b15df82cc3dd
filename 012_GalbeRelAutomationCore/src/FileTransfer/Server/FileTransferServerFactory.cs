/*
 * Lazily builds, starts and owns one FileTransferServer for a message port. Under a lock, the
 * Server getter creates a listener and server on first access and starts it. It then returns the
 * same instance until Dispose disposes and clears it, and a later access builds a new one. A port
 * of -1 never gets a server. A listener factory that returns null makes the getter return null
 * without caching anything, so the next access tries again.
 */
using System;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.AutomationCore.FileTransfer.Server
{
    public class FileTransferServerFactory : IDisposable
    {
		private string name;
		private IListenerFactory listenerFactory;
		private MessagePort messagePort;
		private IFileManager fileManager;
		private bool openFirewall;

		private FileTransferServer fileTransferServer;

		public FileTransferServerFactory(string name, IListenerFactory listenerFactory, MessagePort messagePort, IFileManager fileManager, bool openFirewall) {
			this.name = name;
			this.listenerFactory = listenerFactory;
			this.messagePort = messagePort;
			this.fileManager = fileManager;
			this.openFirewall = openFirewall;
		}
		
		public void Dispose()
		{
			lock(this)
			{
				if( fileTransferServer != null )
				{
					fileTransferServer.Dispose();
					fileTransferServer = null;
				}
			}
		}

		public FileTransferServer Server
		{
			get
			{
				lock(this)
				{
					if( fileTransferServer == null && messagePort.Port != -1 )
					{
						IListener listener = listenerFactory.CreateListener( name, messagePort, openFirewall );
						if( listener == null )
						{
							return null;
						}
						fileTransferServer = FileTransferServer.CreateInstance( name, listener, fileManager );
						if( fileTransferServer != null )
						{
							fileTransferServer.Start();
						}
					}
				}
				return fileTransferServer;
			}
		}
	}
}
