using GalbeRel.AutomationCore.Net;
using System.Net;

namespace GalbeRel.AutomationCore.Communication
{
    /// <summary>
    /// An abstract <see cref="IListener"/> implementation which can be used as template 
    /// for specialized listener implementations.
    /// </summary>
    public abstract class AbstractListener : AbstractDisposable2, IListener
    {
        #region Private members

        private string name;
        private bool isListening;

        #endregion

        #region Public methods

        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">The listener name.</param>
        protected AbstractListener(string name)
            : base()
        {
            this.name = name;
        }

        protected override void DoDispose()
        { }

        /// <summary>
        /// Subclasses set this flag themselves; the base class never reads it.
        /// </summary>
        public bool IsListening
        {
            get
            {
                return isListening;
            }
            set
            {
                isListening = value;
            }
        }

        /// <summary>
        /// Client listeners implementing this method should connect to the message port
        /// provided in the constructor, read any available data and then close the
        /// connection. Server listeners implementing this method should start to
        /// listen for incoming connection establishments.
        /// 
        /// In either case, the provided <see cref="IChannelReader"/> is responsible 
        /// for evaluating incoming data.
        /// </summary>
        /// <param name="reader">The <see cref="IChannelReader"/>.</param>
        public abstract void Listen(IChannelReader reader);

        /// <summary>
        /// Provides information about the message port associated with this listener.
        /// </summary>
        public abstract MessageEndPoint EndPoint
        {
            get;
        }

        /// <summary>
        /// Sends the given data to the given remote host (= remote listener).
        /// 
        /// Note: This only applies to connectionless communication protocols like UDP.
        /// </summary>
        /// <param name="buffer">The data</param>
        /// <param name="length">Length of data in bytes to be sent</param>
        /// <param name="remoteEndPoint">The remote host (= remote listener).</param>
        /// <returns>The number of bytes that got transmitted, or -1 on error.</returns>
        public abstract int SendTo(byte[] buffer, int length, IPEndPoint remoteEndPoint);

        #endregion
    }
}
