/*
 * Defines the XML messages that manage the job servers known to a job server manager: adding one
 * by URI, removing one, enabling or disabling one, and reading the manager's configuration. Each
 * request's DoExecute runs on the receiving side against IJobServerManager and stores the call's
 * result in its response.
 */
using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Messaging;


namespace GalbeRel.JobServer.ServerManager.Messaging
{
[Serializable]
public class AddJobServer2Request : AbstractExecutableXmlRequest <IJobServerManager, AddJobServerResponse> 
{
    /// <summary>
    /// Parameterless constructors and public setters let XmlSerializer rebuild each message, and
    /// the other constructors fill the same fields.
    /// </summary>
    public AddJobServer2Request ()
    {
    }
    
    public AddJobServer2Request (string jobServerUri, bool persist)
    {
        this.jobServerUri = jobServerUri;
        this.persist = persist;
    }
    
    public string JobServerUri 
    {
        get { return this.jobServerUri; }
        set { this.jobServerUri = value; }
    }
    
    /// <summary>
    /// Persist is handed unchanged to AddJobServer, and the manager decides its effect.
    /// </summary>
    public bool Persist
    {
        get { return this.persist; }
        set { this.persist = value; }
    }
    
    protected override void DoExecute (IJobServerManager jobServerManager, AddJobServerResponse response)
    {
        // The URI travels as a string and is parsed only here, so a null or malformed value makes
        // new Uri throw inside DoExecute.
        response.AddJobServerResult = jobServerManager.AddJobServer (new Uri (jobServerUri), persist);
    }

    private string jobServerUri;

    private bool persist;
}

[Serializable]
public class GetServerManagerConfigurationRequest : AbstractExecutableXmlRequest <IJobServerManager, GetServerManagerConfigurationResponse> 
{
    public GetServerManagerConfigurationRequest ()
    {
    }
    
    protected override void DoExecute (IJobServerManager jobServerManager, GetServerManagerConfigurationResponse response)
    {
        // The response carries the manager's Configuration object as read when the request runs.
        response.Configuration = jobServerManager.Configuration;
    }
}

[Serializable]
public class GetServerManagerConfigurationResponse : XmlResponse 
{
    public GetServerManagerConfigurationResponse ()
    {
    }
    
    public JobServerManagerConfiguration Configuration
    {
        get { return this.configuration; }
        set { this.configuration = value; }
    }

    private JobServerManagerConfiguration configuration;
}

[Serializable]
public class RemoveJobServer2Request : AbstractExecutableXmlRequest <IJobServerManager, RemoveJobServerResponse> 
{
    public RemoveJobServer2Request ()
    {
    }
    
    public RemoveJobServer2Request (string jobServerUri)
    {
        this.jobServerUri = jobServerUri;
    }
    
    public string JobServerUri 
    {
        get { return this.jobServerUri; }
        set { this.jobServerUri = value; }
    }
        
    protected override void DoExecute (IJobServerManager jobServerManager, RemoveJobServerResponse response)
    {
        // Removed is the manager's RemoveJobServer result, and the URI is parsed here as in
        // AddJobServer2Request.
        response.Removed = jobServerManager.RemoveJobServer (new Uri (jobServerUri));
    }

    private string jobServerUri;
}

[Serializable]
public class SetJobServerEnabledResponse : XmlResponse
{
    public SetJobServerEnabledResponse ()
    {
    }

    /// <summary>
    /// This value is set from SetJobServerEnabled's return value, not copied from the request's
    /// Enabled flag.
    /// </summary>
    public bool IsEnabled 
    { 
        get { return this.isEnabled; }
        set { this.isEnabled = value; }
    }

    private bool isEnabled;
}

[Serializable]
public class SetJobServerEnabledRequest : AbstractExecutableXmlRequest <IJobServerManager, SetJobServerEnabledResponse> 
{
    public SetJobServerEnabledRequest ()
    {
    }
    
    public SetJobServerEnabledRequest (string jobServerUri, bool enabled)
    {
        this.jobServerUri = jobServerUri;
        this.enabled = enabled;
    }
    
    public string JobServerUri 
    {
        get { return this.jobServerUri; }
        set { this.jobServerUri = value; }
    }
    
    public bool Enabled
    { 
        get { return this.enabled; }
        set { this.enabled = value; }
    }
    
    protected override void DoExecute (IJobServerManager jobServerManager, SetJobServerEnabledResponse response)
    {
        response.IsEnabled = jobServerManager.SetJobServerEnabled (new Uri (jobServerUri), Enabled);
    }

    private string jobServerUri;

    private bool enabled;
}
}
