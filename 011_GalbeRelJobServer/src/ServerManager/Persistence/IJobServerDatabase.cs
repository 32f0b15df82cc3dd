using System.Collections.Generic;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager.Persistence
{
    /// <summary>
    /// Records are keyed by message end point, so Remove, UpdateEndPoint and UpdateEnabled match on
    /// the end point.
    /// </summary>
    public interface IJobServerDatabase
    {
        /// <summary>
        /// Adds the specified job server record.
        /// </summary>
        /// <param name="jobServerRecord">The job server record.</param>
        /// <param name="persist">Whether this record should be persisted.</param>
        /// <returns>Whether the operation was successfull.</returns>
        bool Add(JobServerRecord jobServerRecord, bool persist);

        /// <summary>
        /// Removes the specified job server.
        /// </summary>
        /// <param name="endPoint">The job server end point.</param>
        /// <returns>Whether the operation was successfull.</returns>
        bool Remove(MessageEndPoint endPoint);

        /// <summary>
        /// Gets all records of the current database.
        /// </summary>
        /// <returns>The record list</returns>
        List<JobServerRecord> GetJobServerList();

        /// <summary>
        /// Updates the end point of a given record.
        /// </summary>
        /// <param name="oldEndPoint">The old end point.</param>
        /// <param name="newEndPoint">The new end point.</param>
        /// <returns>Whether the operation was successfull.</returns>
        bool UpdateEndPoint(MessageEndPoint oldEndPoint, MessageEndPoint newEndPoint);

        /// <summary>
        /// Updates the enabled state of a given record.
        /// </summary>
        /// <param name="endPoint">The job server's end point.</param>
        /// <param name="enabled">The new enabled state.</param>
        /// <returns>Whether the operation was successfull.</returns>
        bool UpdateEnabled(MessageEndPoint endPoint, bool enabled);
    }
}
