using System; 
using System.Xml.Serialization;

namespace GalbeRel.JobServer.Types
{
	/// <summary>
	/// This class provides the following information about a managed file:
	///  - Identifier : Identifier of the file
	///  - Exists     : true if the file is available, false otherwise
	///  - Size       : size of file in bytes. Size = 0 if file does not exist
	/// </summary>
	[Serializable]
	public class ManagedFileInfo
	{
		private string	identifier;
		private bool	exists;
		private long	size;

		#region Construction

		/// <summary>
		/// A new info describes a file that is missing and has size 0.
		/// </summary>
		public ManagedFileInfo() 
		{
			identifier 	= null;
			exists		= false;
			size		= 0;
		}//ManagedFileInfo()

		/// <summary>
		/// Until Exists and Size are set, the file counts as missing, with size 0.
		/// </summary>
		public ManagedFileInfo( string identifier ) 
		{
			this.identifier = identifier;
			exists			= false;
			size			= 0;
		}//ManagedFileInfo()

		#endregion

		#region Properties

		public string Identifier
		{
			get { return this.identifier; }
			set { this.identifier = value; }
		}//Identifier

		public bool Exists
		{
			get { return this.exists; }
			set { this.exists = value; }
		}//Exists

		public long Size
		{
			get { return this.size; }
			set { this.size = value; }
		}//Size

		#endregion // Properties
	}//class ManagedFileInfo
}//namespace
