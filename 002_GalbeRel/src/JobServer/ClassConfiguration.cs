/*
 * Holds the job server's pluggable factories and builds each one lazily on first request, then
 * caches it for the lifetime of this object. Each configurable factory has a provider, built with
 * a default implementation, whose ClassName can be read and replaced before the factory is first
 * fetched. Factories that depend on others are wired as they are created. Fetching either proxy
 * factory therefore also creates the message sender factory, which in turn creates the channel
 * factory. The two proxy factories always use their default classes and have no class-name
 * property.
 */
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Factory;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Mail;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.JobServer
{
	public class ClassConfiguration
	{
		#region class members
		/// <summary>
		/// Providers hold the class name to instantiate; each is paired with a cache field below
		/// that stays null until the matching property is first read.
		/// </summary>
		private IConfigurableFactory<IChannelFactory> channelFactoryProvider;
		private IConfigurableFactory<IListenerFactory> listenerFactoryProvider;
		private IConfigurableFactory<IXmlMessageSenderFactory> messageSenderFactoryProvider;
		private IConfigurableFactory<ServerManager.IJobServerManagerFactory> jobServerManagerFactoryProvider;
		private IConfigurableFactory<IMailerFactory> mailerFactoryProvider;
		private IConfigurableFactory<IPrinterManagerFactory> printerManagerFactoryProvider;
		/// <summary>
		/// Cached instances; once set they are never replaced, so a later change to a provider's
		/// ClassName no longer affects the instance already handed out.
		/// </summary>
		private IChannelFactory channelFactory;
		private IListenerFactory listenerFactory;
		private IXmlMessageSenderFactory messageSenderFactory;
		private ServerManager.IJobServerManagerFactory jobServerManagerFactory;
		private Proxies.IProxyFactory<IJobServer> jobServerProxyFactory;
		private Proxies.IProxyFactory<IJobStatusChangedHandler> jobStatusChangedHandlerProxyFactory;
		private IMailerFactory mailerFactory;
		private IPrinterManagerFactory printerManagerFactory;
		#endregion
		
		
		
		#region construction
		/// <summary>
		/// Every provider is paired with a default implementation type; nothing is instantiated
		/// here, so class names can still be changed after construction.
		/// </summary>
		public ClassConfiguration()
		{
			// Channel factory
			this.channelFactoryProvider = new ConfigurableFactory<IChannelFactory, DefaultChannelFactory>();
			
			// Listener factory
			this.listenerFactoryProvider = new ConfigurableFactory<IListenerFactory, DefaultListenerFactory>();

			// Message sender factory
			this.messageSenderFactoryProvider = new ConfigurableFactory<IXmlMessageSenderFactory, DefaultXmlMessageSenderFactory>();
			
			// JobServerManager factory
			this.jobServerManagerFactoryProvider = new ConfigurableFactory<ServerManager.IJobServerManagerFactory, ServerManager.DefaultJobServerManagerFactory>();
			
			// Mailer factory
			this.mailerFactoryProvider = new ConfigurableFactory<IMailerFactory, DefaultMailerFactory>();

			// Printer Manager factory
			this.printerManagerFactoryProvider = new ConfigurableFactory<IPrinterManagerFactory, DefaultPrinterManagerFactory>();

		}
		#endregion



		#region public properties
		/// <summary>
		/// Setting this after ChannelFactory has been read changes only the provider; the cached
		/// channel factory stays as it was.
		/// </summary>
		public string ChannelFactoryClass
		{
			set	{ this.channelFactoryProvider.ClassName = value; }
			get { return this.channelFactoryProvider.ClassName; }
		}
		
		/// <summary>
		/// Created on first read and reused afterwards; reading MessageSenderFactory or either
		/// proxy factory also triggers this creation.
		/// </summary>
		public IChannelFactory ChannelFactory
		{
			get
			{
				if (this.channelFactory == null)
				{
					this.channelFactory = this.channelFactoryProvider.CreateInstance();
				}
				
				return this.channelFactory;
			}
		}

		public string ListenerFactoryClass
		{
			set	{ this.listenerFactoryProvider.ClassName = value; }
			get { return this.listenerFactoryProvider.ClassName; }
		}
		
		public IListenerFactory ListenerFactory
		{
			get
			{
				if (this.listenerFactory == null)
				{
					this.listenerFactory = this.listenerFactoryProvider.CreateInstance();
				}

				return this.listenerFactory;
			}
		}
		
		public string MessageSenderFactoryClass
		{
			set	{ this.messageSenderFactoryProvider.ClassName = value; }
			get { return this.messageSenderFactoryProvider.ClassName; }
		}
		
		/// <summary>
		/// The new sender factory is given the shared ChannelFactory before it is cached, so
		/// callers never receive a sender factory without a channel factory.
		/// </summary>
		public IXmlMessageSenderFactory MessageSenderFactory
		{
			get
			{
				if (this.messageSenderFactory == null)
				{
					this.messageSenderFactory = this.messageSenderFactoryProvider.CreateInstance();
					// Reads the property rather than the field, so the channel factory is created
					// here if it does not exist yet.
					this.messageSenderFactory.ChannelFactory = this.ChannelFactory;
				}

				return this.messageSenderFactory;
			}
		}
		
		public string JobServerManagerFactoryClass
		{
			set	{ this.jobServerManagerFactoryProvider.ClassName = value; }
			get { return this.jobServerManagerFactoryProvider.ClassName; }
		}
		
		public ServerManager.IJobServerManagerFactory JobServerManagerFactory
		{
			get
			{
				if (this.jobServerManagerFactory == null)
				{
					this.jobServerManagerFactory = this.jobServerManagerFactoryProvider.CreateInstance();
				}

				return this.jobServerManagerFactory;
			}
		}
		
		public string MailerFactoryClass
		{
			set	{ this.mailerFactoryProvider.ClassName = value; }
			get { return this.mailerFactoryProvider.ClassName; }
		}
		
		public IMailerFactory MailerFactory
		{
			get
			{
				if (this.mailerFactory == null)
				{
					this.mailerFactory = this.mailerFactoryProvider.CreateInstance();
				}

				return this.mailerFactory;
			}
		}
		
		public string PrinterManagerFactoryClass
		{
			set	{ this.printerManagerFactoryProvider.ClassName = value; }
			get { return this.printerManagerFactoryProvider.ClassName; }
		}
		
		public IPrinterManagerFactory PrinterManagerFactory
		{
			get
			{
				if (this.printerManagerFactory == null)
				{
					this.printerManagerFactory = this.printerManagerFactoryProvider.CreateInstance();
				}

				return this.printerManagerFactory;
			}
		}
		
		/// <summary>
		/// Always built from DefaultJobServerProxyFactory, as no class-name property exists for it;
		/// the shared MessageSenderFactory is attached before caching.
		/// </summary>
		public Proxies.IProxyFactory<IJobServer> JobServerProxyFactory
		{
			get
			{
				if (this.jobServerProxyFactory == null)
				{
					this.jobServerProxyFactory = new Proxies.DefaultJobServerProxyFactory();
					this.jobServerProxyFactory.MessageSenderFactory = this.MessageSenderFactory;
				}
				
				return this.jobServerProxyFactory;
			}
		}
		
		/// <summary>
		/// Built the same way as JobServerProxyFactory and sharing the same MessageSenderFactory
		/// instance with it.
		/// </summary>
		public Proxies.IProxyFactory<IJobStatusChangedHandler> JobStatusChangedHandlerProxyFactory
		{
			get
			{
				if (this.jobStatusChangedHandlerProxyFactory == null)
				{
					this.jobStatusChangedHandlerProxyFactory = new Proxies.DefaultJobStatusChangedHandlerProxyFactory();
					this.jobStatusChangedHandlerProxyFactory.MessageSenderFactory = this.MessageSenderFactory;
				}
				
				return this.jobStatusChangedHandlerProxyFactory;
			}
		}

		#endregion
	}

}
