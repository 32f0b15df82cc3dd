/*
 * Provides an in-process channel backed by two memory streams: reads come from InputStream and
 * writes go to OutputStream. A channel created with a listener passes itself to that listener's
 * Receive on Flush, but only while its streams are not swapped. SwapStreams exchanges the two
 * streams and toggles that flag, so the same object can serve the other side of the exchange. The
 * byte-array constructor starts with the given bytes as input and has no listener, so its Flush
 * only rewinds the output. CreateInstance finds a listener by the remote end point's port and
 * returns the result of its Connect, or null when no listener is registered for that port.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Communication.Memory {
    public class MemoryChannel : AbstractChannel {
        private MemoryListener listener;
        private MemoryStream inputStream;
        private MemoryStream outputStream;        
        private bool streamsSwapped;

        internal MemoryChannel(string name, MemoryListener listener)
            : base(name) {
            this.listener = listener;
            this.inputStream = new MemoryStream();
            this.outputStream = new MemoryStream();
            this.streamsSwapped = false;
        }

        internal MemoryChannel(string name, byte[] incomingBuffer) 
            : base(name) {
            this.listener = null;
            this.inputStream = new MemoryStream(incomingBuffer);
            this.outputStream = new MemoryStream();
            this.streamsSwapped = false;
        }

        #region IChannel members
        public override string LocalEndPointName {
            get {
                return Name;
            }
        }

        public override string RemoteEndPointName {
            get {
                return Name;
            }
        }

        public override Stream InputStream {
            get {
                return this.inputStream;
            }
        }

        public override Stream OutputStream {
            get {
                return this.outputStream;
            }
        }

        /// <summary>
        /// Output is rewound first so that whoever reads it next, whether the listener or this side
        /// after a swap, starts at the first byte written.
        /// </summary>
        public override void Flush() {
            this.outputStream.Position = 0;
            if (!streamsSwapped && (null != listener)) {
                listener.Receive(this);
            }
        }
        #endregion

        public byte[] OutputBuffer {
            get {
                // GetBuffer returns the whole underlying array, which can be longer than the bytes
                // actually written.
                return this.outputStream.GetBuffer();
            }
        }

        internal static MemoryChannel CreateInstance(string name, MessageEndPoint remoteEndPoint) {
            MemoryListener listener = MemoryListenerRegistry.GetInstance().GetListener(remoteEndPoint.Port);
            if (null == listener) {
                return null;
            }
            return listener.Connect();
        }

        internal void SwapStreams() {
            MemoryStream tmp  = this.inputStream;
            this.inputStream   = this.outputStream;
            this.outputStream  = tmp;
            // Toggling instead of setting means a second swap restores both the original streams
            // and the original Flush behaviour.
            this.streamsSwapped = !this.streamsSwapped;
        }
    }
}
