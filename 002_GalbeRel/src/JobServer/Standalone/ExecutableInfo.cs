/*
 * Describes an executable file together with optional product and internal version strings. It
 * also checks whether the file currently exists on disk.
 */
using System.IO;

namespace GalbeRel.JobServer.Standalone
{
	public class ExecutableInfo
	{
		private FileInfo executable;
		private string productVersion;
		private string internalVersion;
		
		#region construction
		/// <summary>
		/// Leaves both versions null; callers reading ProductVersion must allow for that.
		/// </summary>
		public ExecutableInfo(FileInfo executable)
			: this(executable, null, null)
		{
		}
		
		
		public ExecutableInfo(FileInfo executable, string productVersion, string internalVersion)
		{
			this.executable = executable;
			this.productVersion = productVersion;
			this.internalVersion = internalVersion;
		}
		#endregion



		#region public properties
		public FileInfo Executable
		{
			get { return this.executable; }
		}
		
		public string ProductVersion
		{
			get { return this.productVersion; }
		}
		
		public string InternalVersion
		{
			get { return this.internalVersion; }
		}
		#endregion


		#region public methods
		/// <summary>
		/// Refresh is needed because FileInfo caches its state; without it Exists could report a
		/// file that has since been deleted, or miss one created later.
		/// </summary>
		public bool IsValid()
		{
			if (this.executable == null)
				return false;
			this.executable.Refresh();
			return this.executable.Exists;
		}
		#endregion
	}

}
