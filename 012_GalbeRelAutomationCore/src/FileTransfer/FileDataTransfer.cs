/*
 * Copies file contents to or from a stream in 8192-byte blocks and reports how many bytes moved.
 * FileDataSender reads the file and writes to the stream. FileDataReceiver reads the stream until
 * Read returns 0 and writes to the file. Errors during the copy are logged rather than thrown, and
 * the count reached so far is returned, so callers detect failure by comparing counts.
 */
using System.IO;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.FileTransfer
{
	internal abstract class FileDataTransfer
	{
		private static readonly long BUFFER_SIZE = 8192;
		private FileInfo file;

		protected static byte[] CreateBuffer()
		{
			return new byte[BUFFER_SIZE];
		}

		protected FileDataTransfer( FileInfo file )
		{
			this.file = file;
		}
		protected FileInfo File
		{
			get { return file; }
		}
		protected abstract long HandleStream( Stream stream );
	}

	internal class FileDataSender : FileDataTransfer
	{
		internal FileDataSender( FileInfo file )
			: base( file )
		{
		}

		public long Send( Stream outputStream )
		{
			return HandleStream( outputStream );
		}
		
		protected override long HandleStream( Stream outputStream )
		{
			long sentLength = 0;
			FileStream fileStream = null;
			try
			{
				if (File.Exists)
				{
					Logger.Information( "Sending " + File.Length + " bytes" );
					fileStream = new FileStream(File.FullName, FileMode.Open, FileAccess.Read);
					byte[] buffer = CreateBuffer();
					int byteRead;
					// For example, a 20000-byte file goes out as 8192, 8192 and 3616 bytes, and
					// the loop stops when Read returns 0, leaving sentLength at 20000.
					while( ( byteRead = fileStream.Read( buffer, 0, buffer.Length ) ) > 0 )
					{
						outputStream.Write( buffer, 0, byteRead );
						sentLength += byteRead;
					}
				}
				else
				{
					// A missing file sends nothing and returns 0.
					Logger.Error("File not found : " + File.FullName);
				}				
			}
			catch( System.Exception ex )
			{
				Logger.Error( "Error when sending data : " + ex.ToString() );
			}
			finally
			{
				if( fileStream != null )
				{
					fileStream.Close();
					fileStream = null;
				}
			}
			Logger.Information( "Sent " + sentLength + " bytes" );
			return sentLength;
		}
	}

	internal class FileDataReceiver : FileDataTransfer
	{
		internal FileDataReceiver( FileInfo file )
			: base( file )
		{
		}

		public long Receive( Stream outputStream )
		{
			return HandleStream( outputStream );
		}

		protected override long HandleStream( Stream inputStream )
		{
			long receivedLength = 0;
			DirectoryInfo directory = File.Directory;
			// Creates missing parent directories before opening the file; this step is outside the
			// try, so its errors reach the caller.
			if( !directory.Exists )
			{
				directory.Create();
			}
			FileStream fileStream = null;
			try
			{
				// FileMode.Create replaces any existing file, so after an error only the bytes
				// received so far remain.
				fileStream = new FileStream(File.FullName, FileMode.Create, FileAccess.Write);
				byte[] buffer = CreateBuffer();
				int byteRead = -1;
				// Only end of stream stops the copy, so everything the stream delivers until then
				// is written into the file.
				while( ( byteRead = inputStream.Read( buffer, 0, buffer.Length ) ) > 0 )
				{
					fileStream.Write( buffer, 0, byteRead );
					receivedLength += byteRead;
				}
			}
			catch( System.Exception ex )
			{
				Logger.Error("Error when receiving data : " + ex.ToString() );
			}
			finally
			{
				if( fileStream != null )
				{
					fileStream.Close();
					fileStream = null;
				}
			}
			Logger.Information( "Received " + receivedLength + " bytes" );
			return receivedLength;
		}
	}
}
