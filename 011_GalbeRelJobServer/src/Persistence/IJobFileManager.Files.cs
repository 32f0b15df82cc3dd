/*
 * Adds per-job lookups to a file manager: each job GUID maps to a directory, an input, output and
 * log file, and string identifiers for those three files.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Persistence
{
    public partial interface IJobFileManager : IFileManager
    {
        DirectoryInfo GetDirectory(Guid jobId);
        FileInfo GetInputFile(Guid jobId);
        FileInfo GetOutputFile(Guid jobId);
        FileInfo GetLogFile(Guid jobId);

        string GetInputFileIdentifier(Guid jobId);
        string GetOutputFileIdentifier(Guid jobId);
        string GetLogFileIdentifier(Guid jobId);
   }
}
