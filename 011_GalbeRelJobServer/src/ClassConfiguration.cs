/*
 * Holds the job server's pluggable factories. Each one is built lazily, on the first read of its
 * property, from a configurable provider whose class defaults to a Default implementation and can
 * be replaced through the matching Class property. A built factory is cached for the life of this
 * object, so class names must be set before the first read. The message sender factory is handed
 * the shared channel factory, and both proxy factories are handed that one message sender factory,
 * so the proxies all send through the same channel setup.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Factory;
using GalbeRel.AutomationCore.Mail;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager;

namespace GalbeRel.JobServer
{
	public class ClassConfiguration
	{
		/// <summary>
		/// Each provider starts with a fixed default implementation type; its ClassName decides
		/// which type CreateInstance builds.
		/// </summary>
		private IConfigurableFactory<IChannelFactory> channelFactoryProvider = new ConfigurableFactory<IChannelFactory, DefaultChannelFactory>();
		private IConfigurableFactory<IListenerFactory> listenerFactoryProvider = new ConfigurableFactory<IListenerFactory, DefaultListenerFactory>();
		private IConfigurableFactory<IXmlMessageSenderFactory> messageSenderFactoryProvider = new ConfigurableFactory<IXmlMessageSenderFactory, DefaultXmlMessageSenderFactory>();
		private IConfigurableFactory<IJobServerManagerFactory> jobServerManagerFactoryProvider = new ConfigurableFactory<IJobServerManagerFactory, DefaultJobServerManagerFactory>();
		private IConfigurableFactory<IMailerFactory> mailerFactoryProvider = new ConfigurableFactory<IMailerFactory, DefaultMailerFactory>();
		private IConfigurableFactory<IPrinterManagerFactory> printerManagerFactoryProvider = new ConfigurableFactory<IPrinterManagerFactory, DefaultPrinterManagerFactory>();

		/// <summary>
		/// Cache fields stay null until the matching property is first read, then keep that one
		/// instance for every later read.
		/// </summary>
		private IChannelFactory channelFactory = null;
		private IListenerFactory listenerFactory = null;
		private IXmlMessageSenderFactory messageSenderFactory = null;
		private IJobServerManagerFactory jobServerManagerFactory = null;
		private IMailerFactory mailerFactory = null;
		private IPrinterManagerFactory printerManagerFactory = null;

		private IProxyFactory<IJobServer> jobServerProxyFactory = null;
		private IProxyFactory<IJobStatusChangedHandler> jobStatusChangedHandlerProxyFactory = null;

		public string ChannelFactoryClass
		{
			get
			{
				return channelFactoryProvider.ClassName;
			}
			set
			{
				// This changes only instances created afterwards; if ChannelFactory was already
				// read, the cached factory keeps its old class.
				channelFactoryProvider.ClassName = value;
			}
		}

		public IChannelFactory ChannelFactory
		{
			get
			{
				// The null check makes repeated reads return the same object instead of creating a
				// new one each time.
				if (channelFactory == null)
				{
					channelFactory = channelFactoryProvider.CreateInstance();
				}
				return channelFactory;
			}
		}

		public string ListenerFactoryClass
		{
			get
			{
				return listenerFactoryProvider.ClassName;
			}
			set
			{
				listenerFactoryProvider.ClassName = value;
			}
		}

		public IListenerFactory ListenerFactory
		{
			get
			{
				if (listenerFactory == null)
				{
					listenerFactory = listenerFactoryProvider.CreateInstance();
				}
				return listenerFactory;
			}
		}

		public string MessageSenderFactoryClass
		{
			get
			{
				return messageSenderFactoryProvider.ClassName;
			}
			set
			{
				messageSenderFactoryProvider.ClassName = value;
			}
		}

		public IXmlMessageSenderFactory MessageSenderFactory
		{
			get
			{
				if (messageSenderFactory == null)
				{
					messageSenderFactory = messageSenderFactoryProvider.CreateInstance();
					// Reading ChannelFactory here creates and caches the channel factory if
					// needed, so the sender factory and any direct ChannelFactory caller share one
					// instance.
					messageSenderFactory.ChannelFactory = ChannelFactory;
				}
				return messageSenderFactory;
			}
		}

		public string JobServerManagerFactoryClass
		{
			get
			{
				return jobServerManagerFactoryProvider.ClassName;
			}
			set
			{
				jobServerManagerFactoryProvider.ClassName = value;
			}
		}

		public IJobServerManagerFactory JobServerManagerFactory
		{
			get
			{
				if (jobServerManagerFactory == null)
				{
					jobServerManagerFactory = jobServerManagerFactoryProvider.CreateInstance();
				}
				return jobServerManagerFactory;
			}
		}

		public string MailerFactoryClass
		{
			get
			{
				return mailerFactoryProvider.ClassName;
			}
			set
			{
				mailerFactoryProvider.ClassName = value;
			}
		}

		public IMailerFactory MailerFactory
		{
			get
			{
				if (mailerFactory == null)
				{
					mailerFactory = mailerFactoryProvider.CreateInstance();
				}
				return mailerFactory;
			}
		}

		public string PrinterManagerFactoryClass
		{
			get
			{
				return printerManagerFactoryProvider.ClassName;
			}
			set
			{
				printerManagerFactoryProvider.ClassName = value;
			}
		}

		public IPrinterManagerFactory PrinterManagerFactory
		{
			get
			{
				if (printerManagerFactory == null)
				{
					printerManagerFactory = printerManagerFactoryProvider.CreateInstance();
				}
				return printerManagerFactory;
			}
		}

		public IProxyFactory<IJobServer> JobServerProxyFactory
		{
			get
			{
				if (jobServerProxyFactory == null)
				{
					// Unlike the factories above, the proxy factory class is fixed here and cannot
					// be switched by a class name; only its message sender factory comes from this
					// configuration.
					jobServerProxyFactory = new DefaultJobServerProxyFactory();
					jobServerProxyFactory.MessageSenderFactory = MessageSenderFactory;
				}
				return jobServerProxyFactory;
			}
		}

		public IProxyFactory<IJobStatusChangedHandler> JobStatusChangedHandlerProxyFactory
		{
			get
			{
				if (jobStatusChangedHandlerProxyFactory == null)
				{
					jobStatusChangedHandlerProxyFactory = new DefaultJobStatusChangedHandlerProxyFactory();
					// Both proxy factories share the MessageSenderFactory instance, and through it
					// the same ChannelFactory.
					jobStatusChangedHandlerProxyFactory.MessageSenderFactory = MessageSenderFactory;
				}
				return jobStatusChangedHandlerProxyFactory;
			}
		}
	}
}
