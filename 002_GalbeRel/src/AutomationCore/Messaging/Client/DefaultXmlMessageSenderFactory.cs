/*
 * Builds XML message senders for endpoints given as a string, a Uri or a MessageEndPoint, routing
 * all of them through the MessageEndPoint overload, which uses the configured channel factory and
 * the file message logger.
 */
using System;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Messaging.Client
{
	public class DefaultXmlMessageSenderFactory : Singleton<DefaultXmlMessageSenderFactory>, IInitializable, IXmlMessageSenderFactory
	{
		private IChannelFactory channelFactory;

		/// <summary>
		/// Initialize must run before senders are created unless ChannelFactory is set directly,
		/// because the field is otherwise still null when it is passed on.
		/// </summary>
		public void Initialize()
		{
			this.channelFactory = DefaultChannelFactory.GetInstance();
		}

		public IChannelFactory ChannelFactory
		{
			get { return this.channelFactory; }
			set { this.channelFactory = value; }
		}

		/// <summary>
		/// Creates a Xml Message Sender
		/// </summary>

		public IXmlMessageSender CreateMessageSender(string uriString)
		{
			return CreateMessageSender(MessageEndPoint.CreateInstance(uriString));
		}

		public IXmlMessageSender CreateMessageSender(Uri Uri)
		{
			return CreateMessageSender(MessageEndPoint.CreateInstance(Uri));
		}

		public virtual IXmlMessageSender CreateMessageSender(MessageEndPoint messageEndPoint)
		{
			return DefaultXmlMessageSender.CreateInstance(channelFactory, messageEndPoint, FileXmlMessageLogger.Instance);
		}
	}
}
