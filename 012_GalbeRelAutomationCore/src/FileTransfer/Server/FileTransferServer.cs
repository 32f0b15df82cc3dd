/*
 * Binds an AbstractServer to a FileTransferChannelReader over the given file manager. Instances
 * come only from CreateInstance, because the constructor is private, and the parameterless Start
 * launches the listener thread with that reader.
 */
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.AutomationCore.FileTransfer.Server
{
    public class FileTransferServer : AbstractServer
    {
		private IFileManager fileManager;

		private FileTransferServer(string name, IListener listener, IFileManager fileManager)
			: base(name, listener)
		{
			this.fileManager = fileManager;
		}

		public static FileTransferServer CreateInstance( string name, IListener listener, IFileManager fileManager )
		{
			return new FileTransferServer( name, listener, fileManager );
		}

		public bool Start()
		{
			FileTransferChannelReader channelReader = new FileTransferChannelReader(fileManager);
			return Start( channelReader );
		}
	}
}
