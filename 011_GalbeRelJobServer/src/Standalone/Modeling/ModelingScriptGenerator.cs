using System.IO;

namespace GalbeRel.JobServer.Standalone.Modeling
{
    //============================================================
    // ModelingScriptGenerator
    //============================================================

    internal class ModelingScriptGenerator : ScriptGenerator
    {
        #region Construction

        //--------------------------------------------------------

		public ModelingScriptGenerator(DirectoryInfo inputDirectory, JobIndexXml indexXml)
			: base(inputDirectory, indexXml)
        {
		}

        #endregion Construction
    }
}
