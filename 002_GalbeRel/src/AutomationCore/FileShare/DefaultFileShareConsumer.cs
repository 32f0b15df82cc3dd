/*
 * Default handler for file-share notifications. It logs each file or directory that is found, and
 * deletes it from the share once it is reported processed. Every method is virtual, so subclasses
 * can change either step.
 */
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare
{
	public class DefaultFileShareConsumer : IFileShareConsumer
	{
		public DefaultFileShareConsumer()
		{
		}

		public virtual void FileCreated( IFileShare fileShare, FileInfo file )
		{
			Logger.Information( "Found file " + file.FullName + " on share " + fileShare.Name );
		}

		public virtual void FileProcessed( IFileShare fileShare, FileInfo file )
		{
			Logger.Information( "Deleting file " + file.Name + " from share " + fileShare.Name );
			// Deletion happens only after processing is reported, so a file that is found but
			// never processed stays on the share.
			FileUtilities.DeleteFile( file );
		}

		public virtual void DirectoryCreated( IFileShare fileShare, DirectoryInfo directory )
		{
			Logger.Information( "Found directory " + directory.FullName + " on share " + fileShare.Name );
		}

		public virtual void DirectoryProcessed( IFileShare fileShare, DirectoryInfo directory )
		{
			Logger.Information( "Deleting directory " + directory.Name + " from share " + fileShare.Name );
			FileUtilities.DeleteDirectory( directory );   
		}
	}
}
