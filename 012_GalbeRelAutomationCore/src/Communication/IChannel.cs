using System;
using System.IO;

using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Communication
{
    /// <summary>
    /// An object that implements the IChannel interface represents a port
    /// of communication between two endpoints (such as a socket), but the
    /// amount of knowledge provided by an implementing object is minimal.
    /// It merely includes the notion of an Input and Output stream, which can
    /// be used to communicate with the other endpoint of the channel.
    /// </summary>
    public interface IChannel : IDisposable
    {
        /// <summary>
        /// The name of the channel.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Friendly name of the local endpoint for the channel.
        /// Typically consisting of machine name, IP address and port number.
        /// </summary>
        string LocalEndPointName { get; }

        /// <summary>
        /// Friendly name of the remote endpoint for the channel.
        /// Typically consisting of machine name, IP address and port number
        /// </summary>
        string RemoteEndPointName { get; }

        /// <summary>
        /// Input Stream for a channel has a byte level message stream that has
        /// been read by the listener from the Stream.
        /// </summary>
        Stream InputStream { get; }

        /// <summary>
        /// Output stream that is used by a channel to write out byte level messages
        /// that can then be sent over to a requestor or a socket.
        /// </summary>
        Stream OutputStream { get; }

        /// <summary>
        /// Indicates whether this channel is disposed.
        /// </summary>
        bool Disposed { get; }

        /// <summary>
        /// Flush the messages from the buffers to the sender stream's source.
        /// </summary>
        void Flush();
    }
}
