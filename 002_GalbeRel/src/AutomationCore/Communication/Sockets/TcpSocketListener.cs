using System;
using System.Net.Sockets;
using System.Threading;

using GalbeRel.AutomationCore.Communication.Sockets;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Communication.Sockets {

  /// <summary>
  /// Listens to a port on which IChannelReaders are expected to connect on
  /// Implements threads which can read from these connections and send replies
  /// </summary>
  public class TcpSocketListener : AbstractSocketListener {

    public TcpSocketListener(string name, Socket socket, bool openFirewall)
        : base(name, socket, openFirewall) {

      // Backlog of 100 is more than enough
      socket.Listen(100);
    }

    protected override void DoListen(IChannelReader reader) {
        // Accept blocks until a client connects; each connection is handed to its own worker
        // thread.
        Socket clientSocket = this.Socket.Accept();
        SocketChannel channel = SocketChannel.CreateInstance("TCP listener channel", clientSocket);
        if (channel != null) {
            SocketListenerWorkerThread thread = new SocketListenerWorkerThread(channel, reader);
            thread.Start();
        }
    }
  }

  /// <summary>
  /// Owns the accepted channel and always disposes it when Run ends, whether or not an error
  /// occurred.
  /// </summary>
  internal class SocketListenerWorkerThread {
    private SocketChannel channel;
    private IChannelReader reader;
    
    internal SocketListenerWorkerThread(SocketChannel channel, IChannelReader reader) {
        this.channel = channel;
        this.reader = reader;        
    }
    
    internal void Run() {
      try {
        reader.Read(channel);
      } catch(SocketException) {
        // HACK: Win32Error 997 appears in the log when closing the
        // broker while a socket client is connected (normal close, remote machine 
        // offline or network lost). It appears harmless so we will just skip it.
        if (null != channel && !channel.Disposed) {
          Logger.Verbose("Couldn't connect to " + channel.RemoteEndPointName);
        }
      } catch (Exception e) {
        // Errors are logged only while the channel is still open; errors on a channel that is
        // already disposed come from shutdown and are not logged.
        if (null != channel && !channel.Disposed) {
            Logger.Error("Error when reading message from " + channel.RemoteEndPointName + ":\n" + e.ToString());
        }
      } finally {
        if(null != channel) {
          channel.Dispose();
        }
      }
    }

    internal void Start () {
      Thread thread = ThreadFactory.GetInstance().CreateSafeThread("TCP Listener Worker Thread", new ThreadStart(Run));
      thread.Start();
    }
  }
}
