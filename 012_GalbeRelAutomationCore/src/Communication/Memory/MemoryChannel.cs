/*
 * Implements an in-process request/response channel over two memory streams. The client writes a
 * request to OutputStream and calls Flush, which rewinds it and hands the channel to the owning
 * MemoryListener. The listener swaps the streams so its reader sees the request as input and
 * writes a reply into the other stream. It then swaps back, leaving the reply in the client's
 * InputStream.
 */
using System;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Collections;
using System.IO;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Communication.Memory
{
    public class MemoryChannel : AbstractChannel
    {
        #region Private members

        MemoryListener listener;
        MemoryStream inputStream;
        MemoryStream outputStream;
        bool streamsSwapped;

        #endregion

        #region Public methods

        internal MemoryChannel(string name, MemoryListener listener)
            : base(name)
        {
            this.listener = listener;
            inputStream = new MemoryStream();
            outputStream = new MemoryStream();
            streamsSwapped = false;
        }

        /// <summary>
        /// Wraps an already received buffer as the input; with no listener, Flush only rewinds the
        /// output.
        /// </summary>
        internal MemoryChannel(string name, byte[] incomingBuffer)
            : base(name)
        {
            this.listener = null;
            inputStream = new MemoryStream(incomingBuffer);
            outputStream = new MemoryStream();
            streamsSwapped = false;
        }

        public override string LocalEndPointName
        {
            get
            {
                return Name;
            }
        }

        public override string RemoteEndPointName
        {
            get
            {
                return Name;
            }
        }

        public override Stream InputStream
        {
            get
            {
                return inputStream;
            }
        }

        public override Stream OutputStream
        {
            get
            {
                return outputStream;
            }
        }

        public override void Flush()
        {
            outputStream.Position = 0;
            // While the streams are swapped, the flush comes from the reader, so it just rewinds
            // the reply stream instead of calling Receive again.
            if (!streamsSwapped && listener != null)
            {
                listener.Receive(this);
            }
        }

        public byte[] OutputBuffer
        {
            get
            {
                // GetBuffer returns the stream's underlying array, which can be longer than the
                // bytes written; the stream length marks the valid data.
                return outputStream.GetBuffer();
            }
        }

        internal static MemoryChannel CreateInstance(string name, MessageEndPoint remoteEndPoint)
        {
            // Returns null when no memory listener is registered on the port, and Connect returns
            // null when that listener has not started listening.
            MemoryListener listener = MemoryListenerRegistry.GetInstance().GetListener(remoteEndPoint.Port);
            if (listener == null)
            {
                return null;
            }
            return listener.Connect();
        }

        internal void SwapStreams()
        {
            MemoryStream hlp = inputStream;
            inputStream = outputStream;
            outputStream = hlp;
            streamsSwapped = !streamsSwapped;
        }

        #endregion
    }
}
