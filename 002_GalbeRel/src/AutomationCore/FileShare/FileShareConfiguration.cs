/*
 * Directory configuration for a file share that adds a name, a lock file name and a number of
 * seconds after which a lock may be forcibly released.
 */
using System.IO;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.FileShare
{
	public class FileShareConfiguration : DirectoryConfiguration
	{
		private string name;
		private string lockFileName;
		private int forceReleaseLockAfterSeconds;

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; this one chains down to the
		/// three-argument constructor, which sets the 300-second default.
		/// </summary>
		public FileShareConfiguration() : this(null, null)
		{
		}

		public FileShareConfiguration(string name, DirectoryInfo directoryInfo) : this(name, directoryInfo, "")
		{
		}

		public FileShareConfiguration(string name, DirectoryInfo directoryInfo, string lockFileName) : base(directoryInfo)
		{
			this.name = name;
			this.lockFileName = lockFileName;
			this.forceReleaseLockAfterSeconds = 300;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string LockFileName
		{
			get	{ return lockFileName; }
			set { lockFileName = value; }
		}

		public int ForceReleaseLockAfterSeconds
		{
			get { return forceReleaseLockAfterSeconds; }
			set { forceReleaseLockAfterSeconds = value; }
		}

		/// <summary>
		/// Hides the base IsValid, but validity rests only on the directory checks; the name and
		/// lock settings are not examined.
		/// </summary>
		public new static bool IsValid(FileShareConfiguration configuration)
		{
			return DirectoryConfiguration.IsValid(configuration);
		}

	}
}
