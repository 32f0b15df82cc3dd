/*
 * Provides the in-process listener side and its factory. The factory gives each listener a port,
 * generating one when the requested port is zero, and registers the listener so
 * MemoryChannel.CreateInstance can find it by port. Listen stores the reader that later serves
 * each connected channel, and Connect creates no channels until Listen has been called.
 */
using System;
using System.Net;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Communication.Memory
{
    public class MemoryListener : AbstractListener
    {
        #region Private members

        private MessageEndPoint endPoint;
        private IChannelReader channelReader;

        #endregion

        #region Public methods

        internal MemoryListener(string name, int port)
            : base(name)
        {
            endPoint = MessageEndPoint.CreateMemoryInstance("localhost", port);
        }

        public override MessageEndPoint EndPoint
        {
            get
            {
                return endPoint;
            }
        }

        public override int SendTo(byte[] buffer, int length, IPEndPoint remoteEndPoint)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void Listen(IChannelReader channelReader)
        {
            this.channelReader = channelReader;
            IsListening = true;
        }

        internal MemoryChannel Connect()
        {
            if (channelReader == null)
            {
                return null;
            }
            string channelName = (endPoint == null) ? "MemoryChannel" : endPoint.ToString();
            return new MemoryChannel(channelName, this);
        }

        internal void Receive(MemoryChannel channel)
        {
            // Swapping first lets the reader take the client's request from InputStream and write
            // its reply to OutputStream.
            channel.SwapStreams();
            try
            {
                channelReader.Read(channel);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                // Swapping back in finally restores the client's view even if the reader throws,
                // so the reply ends up in the client's InputStream.
                channel.SwapStreams();
            }
        }

        #endregion
    }

    #region Factory

    public class MemoryListenerFactory : Singleton<MemoryListenerFactory>
    {
        public MemoryListenerFactory()
        {
            // Generated ports start above this value: the first listener created for port zero
            // gets 1025, and the next gets 1026.
            freePort = 1024;
        }

        public bool IsSupported(MessagePort messagePort)
        {
            return ((messagePort != null) && (messagePort.IsMemoryPort));
        }

        public MemoryListener CreateListener(string name, MessagePort messagePort)
        {
            MemoryListener listener = null;
            if (IsSupported(messagePort))
            {
                int port = messagePort.Port;
                if (port == 0)
                {
                    port = ++freePort;
                }
                listener = new MemoryListener(name, port);
                MemoryListenerRegistry.GetInstance().RegisterListener(listener);
            }
            return listener;
        }

        #region Private members

        private int freePort;

        #endregion
    }

    #endregion
}
