using System;
using System.IO;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Communication
{
    /// <summary>
    /// An adapter for Communication/IChannel.
    /// </summary>
    public abstract class AbstractChannel : IChannel
    {
        #region Private members

        /// <summary>
        /// The name of this channel.
        /// </summary>
        private String name;

        /// <summary>
        /// Indicates, whether this channel is disposed.
        /// </summary>
        private bool disposed;

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">The channel name.</param>
        public AbstractChannel(String name)
        {
            this.name = name;
            this.disposed = false;
        }

        #endregion

        #region IChannel Members

        /// <summary>
        /// Exposes the name defined in the constructor.
        /// </summary>
        public String Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Indicates, whether this channel is disposed.
        /// </summary>
        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        /// <summary>
        /// Implementors should overwrite this method to free all allocated
        /// resources, however calling the overwritten method from the implementing
        /// method.
        /// </summary>
        public virtual void Dispose()
        {
            // A second Dispose only logs a warning. Overrides should call this first and may still
            // run their own cleanup.
            if (Disposed)
            {
                Logger.Warning("Channel '" + Name + "' already disposed.");
                return;
            }
            this.disposed = true;
        }

        /// <summary>
        /// Returns the input stream of this channel.
        /// </summary>
        public abstract Stream InputStream
        {
            get;
        }

        /// <summary>
        /// Returns the output stream of this channel.
        /// </summary>
        public abstract Stream OutputStream
        {
            get;
        }

        /// <summary>
        /// Flushes the output stream.
        /// </summary>
        public abstract void Flush();

        /// <summary>
        /// Returns the name of the local end point. 
        /// </summary>
        public abstract string LocalEndPointName
        {
            get;
        }

        /// <summary>
        /// Returns the name of the remote end point.
        /// </summary>
        public abstract string RemoteEndPointName
        {
            get;
        }

        #endregion
    }
}
