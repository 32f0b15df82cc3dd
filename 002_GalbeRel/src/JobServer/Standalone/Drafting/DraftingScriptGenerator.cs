/*
 * Script generator for Drafting jobs. It keeps the base template lookup but always writes the
 * filled-in script to startup.m in the job's script directory, so the output file may differ from
 * the template.
 */
using System.IO;

using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    /// <summary>
    /// Generates the job startup script from the template script
    /// </summary>
    class DraftingScriptGenerator : ScriptGenerator
    {
        public DraftingScriptGenerator(DirectoryInfo inputDirectory, JobIndexXml indexXml)
            : base(inputDirectory, indexXml)
        {
        }
        
        protected override FileInfo GetStartScript()
        {
            DirectoryInfo scriptDirectory = JobWorkerUtilities.GetScriptDirectory(InputDirectory, IndexXml);

            return FileUtilities.FileInfo(scriptDirectory, "startup.m");
        }
    }
}
