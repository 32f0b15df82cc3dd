/*
 * Holds the output directory configuration used when processing job results.
 */
using System.Xml.Serialization;

using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Staging
{
	public class JobResultProcessorConfiguration
	{
		#region Members
		private DirectoryConfiguration outputDirectory;
		#endregion

		#region Construction

		public JobResultProcessorConfiguration( DirectoryConfiguration outputDirectory )
		{
			OutputDirectory = outputDirectory;
		}//JobResultProcessorConfiguration()

		#endregion

		#region Properties
		public DirectoryConfiguration OutputDirectory
		{
			get
			{
				return outputDirectory;
			}
			set
			{
				outputDirectory = value;
			}
		}//OutputDirectory

		#endregion

	}//class JobResultProcessorConfiguration
}// namespace
