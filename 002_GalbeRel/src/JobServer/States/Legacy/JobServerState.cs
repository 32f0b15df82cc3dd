using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.JobServer.States.Legacy
{
	/// <summary>
	/// State class for EndPoint ... only used for serialization.
	/// </summary>
	[Serializable]
    public class SocketEndPoint
    {
        private string hostname;
        private int port;
		
		/// <summary>
		/// Creates a SocketEndPoint instance.
		/// </summary>
        public SocketEndPoint() : this(null, 0)
        {
        }

        /// <summary>
        /// Creates a SocketEndPoint instance.
        /// </summary>
        /// <param name="hostname"></param>
        /// <param name="port"></param>
        public SocketEndPoint(string hostname, int port)
        {
            this.hostname = hostname;
            this.port = port;
        }
        
        public string Hostname
        {
            get { return this.hostname; }
            set { this.hostname = value; }
        }
        
        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        public static SocketEndPoint CreateInstance(string uri)
        {
            if (uri == null)
                return null;
            
        	int startIndex = 0;
            int count = uri.Length;
            
            if (uri.StartsWith("socket://", StringComparison.OrdinalIgnoreCase))
                startIndex = 9;
                
            if (uri.EndsWith("/"))
                count--;
            
            string hostAndPort = uri.Substring(startIndex, count - startIndex);
            
            string[] hostAndPortArray = hostAndPort.Split(':');
            // Anything other than exactly one colon, such as a missing port or an extra colon,
            // gives null rather than an endpoint.
            if (hostAndPortArray.Length != 2)
                return null;
            
            string hostName = hostAndPortArray[0];
            int port = 0;
            try
            {
                // A port that is not a whole number, or that overflows int, is logged and gives
                // null.
                port = int.Parse(hostAndPortArray[1]);
            }
            catch (Exception)
            {
                Logger.Error("Illegal port specifier " +  hostAndPortArray[1]);
                return null;
            }
            
            return new SocketEndPoint(hostName, port);
        }
    }

	/// <summary>
	/// State class for JobServer states.
	/// </summary>
	[Serializable]
    public class JobServerState
    {
        private System.Version version;
		private SocketEndPoint endpoint;
		private ConnectionState connectionState;
		private List<ResourceState> resourceStates;
		private List<Job> jobs;
    	private List<PrinterInfo> installedPrinters;

		/// <summary>
		/// Initializes a new instance of the JobServerState class.
		/// </summary>
		public JobServerState() : this(null, ConnectionState.Unknown)
		{
	   	}
		
		/// <summary>
		/// Initializes a new instance of the JobServerState class.
		/// </summary>
		/// <param name="endpoint"></param>
		/// <param name="connectionState"></param>
		public JobServerState(SocketEndPoint endpoint, ConnectionState connectionState)
		{
    		// The lists start empty, so a state built without a status has no jobs, printers or
    		// resources, and its version stays null.
    		this.endpoint = endpoint;
            this.connectionState = connectionState;
			this.resourceStates = new List<ResourceState>();
			this.jobs = new List<Job>();
			this.installedPrinters = new List<PrinterInfo>();
	   	}
    	
    	/// <summary>
		/// Initializes a new instance of the JobServerState class.
    	/// </summary>
    	/// <param name="jobServerStatus"></param>
        public JobServerState(JobServerStatus jobServerStatus)
        {
            this.version = jobServerStatus.Version;
    		// The endpoint is parsed from the status's message endpoint text, and is null if that
    		// text is not in the host:port form that CreateInstance accepts.
    		this.endpoint = SocketEndPoint.CreateInstance(jobServerStatus.MessageEndPoint.ToString());
            this.connectionState = jobServerStatus.ConnectionState;
    		this.jobs = jobServerStatus.Jobs;
            this.installedPrinters = jobServerStatus.InstalledPrinters;
			this.resourceStates = new List<ResourceState>();
    		// Each available resource becomes one ResourceState that pairs its maximum instance
    		// count with the usage the status reports for that type. For example, a type allowing
    		// 4 instances with 1 in use gives (type, 4, 1).
    		foreach (ResourceStatus resourceStatus in jobServerStatus.AvailableResources) {
    			string resourceType = resourceStatus.ResourceType;
    			int maxNumberInstances = resourceStatus.MaxNumberInstances;
    			int numberAllocated = jobServerStatus.GetResourceUsage(resourceType);
    	   		resourceStates.Add(new ResourceState(resourceType, maxNumberInstances, numberAllocated));
    		}
        }

        public SocketEndPoint JobServerEndPoint
        {
            get { return this.endpoint; }
            set { this.endpoint = value; }
        }
        
        public ConnectionState ConnectionState
        {
            get { return this.connectionState; }
            set { this.connectionState = value; }
        }
        
        public List<ResourceState> ResourceStates
        {
            get { return this.resourceStates; }
            set { this.resourceStates = value; }
        }
        
        public List<Job> Jobs
        {
            get { return this.jobs; }
            set { this.jobs = value; }
        }
        
        public List<PrinterInfo> InstalledPrinters
        {
            get { return this.installedPrinters; }
            set { this.installedPrinters = value; }
        }
        
        public String VersionString
        {
            get { return (this.version != null) ? this.version.ToString() : null; }
    		set
    		{
    			try
    			{
    				this.version = new System.Version(value);
    			}
    			catch (Exception)
    			{
    				Logger.Error("Can't create Version object from " + value);
    				this.version = new System.Version("1.0.0.0");
    			}
    		}
        }
    }
}
