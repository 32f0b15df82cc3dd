/*
 * Defines XML request and response messages for a job server. Each request's DoExecute runs one
 * IJobServer call on the receiving side and copies its result into the matching response. Purging
 * returns no data, reconfiguring returns whether it succeeded, and getting the configuration
 * returns the server's current values.
 */
using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
[Serializable]
public class PurgeDatabaseRequest : AbstractExecutableXmlRequest <IJobServer, PurgeDatabaseResponse>
{
    /// <summary>
    /// Public parameterless constructors and read-write properties let XmlSerializer rebuild these
    /// messages.
    /// </summary>
    public PurgeDatabaseRequest ()
    {
    }

    protected override void DoExecute (IJobServer jobServer, PurgeDatabaseResponse response)
    {
        jobServer.PurgeDatabase ();
    }
}

[Serializable]
public class PurgeDatabaseResponse : XmlResponse
{
    public PurgeDatabaseResponse ()
    {
    }
}

[Serializable]
public class ReconfigureJobServerRequest : AbstractExecutableXmlRequest <IJobServer, ReconfigureJobServerResponse>
{
    public ReconfigureJobServerRequest ()
    {
    }

    /// <summary>
    /// The values travel inside the request and are applied only when DoExecute runs.
    /// </summary>
    public ReconfigureJobServerRequest (JobServerConfigurationValues configurationValues)
    {
        this.configurationValues = configurationValues;
    }

    public JobServerConfigurationValues ConfigurationValues
    {
        get { return this.configurationValues; }
        set { this.configurationValues = value; }
    }
    
    protected override void DoExecute (IJobServer jobServer, ReconfigureJobServerResponse response)
    {
        // Reconfigured holds exactly what Reconfigure returned, and a null ConfigurationValues is
        // passed on as null.
        response.Reconfigured = jobServer.Reconfigure (configurationValues);
    }

    private JobServerConfigurationValues configurationValues;
}

[Serializable]
public class ReconfigureJobServerResponse : XmlResponse
{
    public ReconfigureJobServerResponse ()
    {
    }
    
    public bool Reconfigured
    { 
        get { return this.reconfigured; }
        set { this.reconfigured = value; }
    }

    private bool reconfigured;
}

[Serializable]
public class GetConfigurationRequest : AbstractExecutableXmlRequest <IJobServer, GetConfigurationResponse> 
{
    public GetConfigurationRequest ()
    {
    }
    
    protected override void DoExecute (IJobServer jobServer, GetConfigurationResponse response)
    {
        // The response carries whatever ConfigurationValues the server object returns when the
        // request runs.
        response.ConfigurationValues = jobServer.ConfigurationValues;
    }
}

[Serializable]
public class GetConfigurationResponse : XmlResponse
{
    public GetConfigurationResponse ()
    {
    }
    
    public JobServerConfigurationValues ConfigurationValues
    {
        get { return this.configurationValues; }
        set { this.configurationValues = value; }
    }

    private JobServerConfigurationValues configurationValues;
}

[Serializable]
public class JobStatusChangedResponse : XmlResponse
{
    /// <summary>
    /// This response carries no fields beyond those of XmlResponse.
    /// </summary>
    public JobStatusChangedResponse ()
    {
    }
}
}
