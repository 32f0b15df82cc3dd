/*
 * Base for clients that open a fresh channel to one fixed remote endpoint through a channel
 * factory on each Run call, hand it to a writer, and dispose it afterwards. Run returns the
 * writer's result, or false when the factory yields no channel or the write throws. Exceptions are
 * logged rather than propagated, with the socket error code added when the exception or its direct
 * inner exception is a SocketException.
 */
using System;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Communication
{
	public abstract class AbstractClient
	{
		// Constructor ////////////////////////////////////////////////////////

		protected AbstractClient(IChannelFactory channelFactory,
								 MessageEndPoint remoteEndPoint)																		
		{
			this.channelFactory  = channelFactory;
			this.remoteEndPoint = remoteEndPoint;
		}

		// Properties /////////////////////////////////////////////////////////

		public MessageEndPoint RemoteEndPoint
		{
			get { return remoteEndPoint; }
		}
		
		// Public interface ///////////////////////////////////////////////////

		protected bool Run(string channelName, IChannelWriter writer)
		{
			// Stays false when the factory returns null or the writer throws.
			bool result = false;
			// The using block disposes the channel even when Write throws; a null channel is
			// allowed by using and simply skips the body.
			using (IChannel channel = channelFactory.CreateChannel(channelName, remoteEndPoint))
			{
				if (channel != null)
				{
					try
					{
						result = writer.Write(channel);
					}
					catch (Exception exception)
					{
						string messageText = null;
						
						// Catch any SocketException
						SocketException socketException = exception as SocketException;
						// Stream layers often wrap socket errors, so one level of InnerException
						// is also checked, but no deeper.
						if (socketException == null)
						{
							socketException = exception.InnerException as SocketException;
						}

						if (socketException != null)
						{
							messageText = "Socket Exception when writing to " + remoteEndPoint +
										  " - Error Code : " + socketException.ErrorCode;
						}

						// For exceptions with no socket error, messageText is still null when it
						// is passed here.
						Logger.Error(messageText, exception);
					}
				}
			}
			return result;
		}

		// Member variables ///////////////////////////////////////////////////

		private IChannelFactory channelFactory;

		private readonly MessageEndPoint remoteEndPoint;		
	}
}
