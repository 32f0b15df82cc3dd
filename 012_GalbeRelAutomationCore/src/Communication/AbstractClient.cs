/*
 * Opens a fresh channel to one fixed remote end point for each call and hands it to a writer
 * supplied by the subclass. It turns the writer's result, or any exception it throws, into a
 * single bool for the caller.
 */
using System;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Communication {
    public abstract class AbstractClient {
        private IChannelFactory channelFactory;
        private readonly MessageEndPoint remoteEndPoint;

        protected AbstractClient(IChannelFactory channelFactory, MessageEndPoint remoteEndPoint) {
            this.channelFactory = channelFactory;
            this.remoteEndPoint = remoteEndPoint;
        }
        
        public MessageEndPoint RemoteEndPoint {
            get {
                return this.remoteEndPoint;
            }
        }
        
        /// <summary>
        /// Each call creates and disposes its own channel. A null channel yields false without
        /// calling the writer. Exceptions from Write are logged rather than rethrown, and the
        /// method then returns false.
        /// </summary>
        protected bool Run(String channelName, IChannelWriter writer) {
            bool succeeded = false;
            using (IChannel channel = channelFactory.CreateChannel(channelName, remoteEndPoint)) {
                if (channel != null) {
                    try {
                        succeeded = writer.Write(channel);
                    } catch (Exception ex) {
                        // msg is filled only when the exception, or its immediate inner exception,
                        // is a SocketException, and it then carries the end point and error code;
                        // for other exceptions it stays null and only the exception is informative
                        // in the log.
                        String msg = null;
                        System.Net.Sockets.SocketException socketEx = ex as System.Net.Sockets.SocketException;
                        if ((socketEx == null)) {
                            socketEx = (ex.InnerException as System.Net.Sockets.SocketException);
                        }
                        if ((socketEx != null)) {
                            msg = ("Socket Exception when writing to " + (this.remoteEndPoint + (" - Error Code : " + socketEx.ErrorCode)));
                        }
                        Logger.Error(msg, ex);
                    }
                }
            }
            return succeeded;
        }
    }
}
