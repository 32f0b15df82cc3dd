/*
 * Wires job server discovery together. A UDP message server provider receives status replies and
 * hands them to a JobServerPool, while a MessageBroadcaster periodically sends status requests
 * through that same provider. Instances come only from CreateInstance, which builds the provider
 * from a display name. Start must run before the pool can fill, and Dispose disposes the
 * broadcaster before the provider it sends through.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.JobServer.Proxies;

namespace GalbeRel.JobServer.ServerManager.Discovery
{
   public class JobServerFinder
   {
      private MessageBroadcaster serverFinder;
      private JobServerPool serverPool;
      private XmlMessageServerProvider messageServerProvider;

      private JobServerFinder(XmlMessageServerProvider messageServerProvider, int sleepIntervalInSeconds, int broadcastPort)
      {
         serverFinder = new MessageBroadcaster(messageServerProvider, sleepIntervalInSeconds, broadcastPort);
         this.messageServerProvider = messageServerProvider;
         serverPool = new JobServerPool(Singleton<DefaultProxyFactory<IJobServer, JobServerMessagingProxy>>.GetInstance());
      }

      public static JobServerFinder CreateInstance(int sleepIntervalInSeconds, int broadcastPort)
      {
         return CreateInstance("GalbeRel Job Server", sleepIntervalInSeconds, broadcastPort);
      }

      public static JobServerFinder CreateInstance(string displayName, int sleepIntervalInSeconds, int broadcastPort)
      {
         XmlMessageServerProvider messageServerProvider = new XmlMessageServerProvider(displayName);
         return new JobServerFinder(messageServerProvider, sleepIntervalInSeconds, broadcastPort);
      }

      public void Start()
      {
         if (messageServerProvider != null)
         {
            // The provider is started with the pool as its message handler before broadcasting
            // begins, so replies to the first broadcast already have a receiver.
            messageServerProvider.Start(serverPool);
         }
         serverFinder.Start();
      }

      public void Dispose()
      {
         serverFinder.Dispose();
         if (messageServerProvider != null)
         {
            messageServerProvider.Dispose();
            messageServerProvider = null;
         }
      }

      public JobServerPool JobServerPool
      {
         get
         {
            return serverPool;
         }
      }
   }
}
