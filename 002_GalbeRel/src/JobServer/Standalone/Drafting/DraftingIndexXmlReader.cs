using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Standalone.Drafting
{
	/// <summary>
	/// Reads drafting job parameters from the job index xml
	/// </summary>
	public class DraftingIndexXmlReader
	{
		#region Construction

		public DraftingIndexXmlReader( JobIndexXml indexXml ) 
		{
			this.indexXml = indexXml;
		}//DraftingIndexXmlReader
		#endregion

		#region Properties
		internal string PrinterName
		{
			// Returns whatever GetJobParameter gives when the parameter is missing.
			get{ return indexXml.GetJobParameter("PrinterName"); }
		}//PrinterName

		internal string DrawingLanguage
		{
			get{ return indexXml.GetJobParameter("DrawingLanguage");}
		}//DrawingLanguage

		#endregion

		#region Member variables
		private JobIndexXml indexXml;
		#endregion
	}//class
}//namespace
