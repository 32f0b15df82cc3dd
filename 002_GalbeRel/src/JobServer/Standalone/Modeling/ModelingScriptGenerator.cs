using GalbeRel.JobServer.Standalone;
using System.IO;

namespace GalbeRel.JobServer.Standalone.Modeling
{
    /// <summary>
    /// A class that generates scripts for executing specific jobs.
    /// </summary>
    class ModelingScriptGenerator : ScriptGenerator
    {

        /// <summary>
        /// Adds nothing to the base generator; the input directory and index XML go straight to it.
        /// </summary>
        public ModelingScriptGenerator(DirectoryInfo inputDirectory, JobIndexXml indexXml)
            : base(inputDirectory, indexXml)
        {

        }
    }
}
