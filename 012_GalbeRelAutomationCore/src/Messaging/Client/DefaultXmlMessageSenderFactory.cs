/*
 * Creates message senders for an endpoint given as a string, a Uri or a MessageEndPoint; all three
 * end in the MessageEndPoint overload.
 */
using System;

using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging.Client {
	public class DefaultXmlMessageSenderFactory : Singleton<DefaultXmlMessageSenderFactory>, IInitializable, IXmlMessageSenderFactory 	{
		private IChannelFactory channelFactory;

		public DefaultXmlMessageSenderFactory() {
		}

		/// <summary>
		/// Must run before senders are created unless ChannelFactory is set directly; otherwise a
		/// null channel factory is passed on.
		/// </summary>
		public void Initialize() {
			channelFactory = Singleton<DefaultChannelFactory>.GetInstance();
		}

		public IChannelFactory ChannelFactory {
			get {
				return channelFactory;
			}
			set { 
				channelFactory = value;
			}
		}

		public IXmlMessageSender CreateMessageSender(string uriString) {
			return CreateMessageSender(MessageEndPoint.CreateInstance(uriString));
		}

		public IXmlMessageSender CreateMessageSender(Uri Uri) {
			return CreateMessageSender(MessageEndPoint.CreateInstance(Uri));
		}

		public virtual IXmlMessageSender CreateMessageSender(MessageEndPoint messageEndPoint) {
			// FileXmlMessageLogger.Instance is null until FileXmlMessageLogger.CreateInstance has
			// succeeded.
			return DefaultXmlMessageSender.CreateInstance(channelFactory, messageEndPoint, FileXmlMessageLogger.Instance);
		}
	}
}
