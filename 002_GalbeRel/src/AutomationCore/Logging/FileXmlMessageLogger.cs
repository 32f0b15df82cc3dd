/*
 * Writes sent and received XML messages to a text file, each one preceded by an XML comment giving
 * direction, local time and remote endpoint, and followed by a blank line. CreateInstance deletes
 * any existing file at the path, creates missing directories, opens an auto-flushing writer, and
 * stores the new logger in a static field that Instance returns. Each successful call replaces
 * that field. Writes and Dispose share a lock on the instance; once Dispose clears the writer,
 * further log calls return without doing anything. Event log responses are cut down to a
 * placeholder, unrecognized messages are pretty-printed from their raw text, and every other
 * message is serialized through an XmlWriter.
 */
using System;
using System.IO;
using System.Xml;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Logging
{
	public class FileXmlMessageLogger : IXmlMessageLogger, IDisposable
	{
		// Static members /////////////////////////////////////////////////////

		private static FileXmlMessageLogger instance;

		// Constructor ////////////////////////////////////////////////////////

		private FileXmlMessageLogger(TextWriter textWriter)
		{
			this.textWriter = textWriter;
		}

		// IDisposable ////////////////////////////////////////////////////////

		public void Dispose()
		{
			// Shares the lock with LogMessage, so the writer is never closed halfway through a
			// message.
			lock(this)
			{
				if (textWriter != null)
				{
					try
					{
						textWriter.Flush();
						textWriter.Close();	
						// Only cleared when Flush and Close both succeed; after a failure, later
						// messages still try to write and log their own errors.
						textWriter = null;
					}
					catch (Exception exception)
					{
						Logger.Error(exception.ToString());
					}
				}
			}
		}

		// Public interface ///////////////////////////////////////////////////

		public static FileXmlMessageLogger CreateInstance(string path)
		{
			// A path that Strings.IsEmpty rejects gives null without logging anything.
			if (Strings.IsEmpty(path))
			{
				return null;
			}
		
			try
			{
				FileInfo fileInfo = new FileInfo(path);
				if (fileInfo.Exists)
				{
					// Deleting the old file means each logger starts with an empty log.
					fileInfo.Delete();
				}
			
				DirectoryInfo directoryInfo = fileInfo.Directory;
				if (!directoryInfo.Exists)
				{
					Directory.CreateDirectory(directoryInfo.FullName);
				}
			
				StreamWriter textWriter = new StreamWriter(fileInfo.FullName);
				// Each write goes straight to the file, so the log stays current even if the
				// process ends without Dispose.
				textWriter.AutoFlush = true;
				Logger.Information("Logging XML messages to " + fileInfo.FullName);
				// Replaces any earlier instance; that earlier logger is not disposed here.
				instance = new FileXmlMessageLogger(textWriter);
				return instance;
			}
			catch (Exception exception)
			{
				// Failures such as a bad path or denied access give null and leave Instance
				// unchanged.
				Logger.Error("Can't log XML messages to path :\n" + exception.ToString());
				return null;
			}
		}
		
		public static FileXmlMessageLogger Instance
		{
			get { return instance; }
		}
		
		public void LogReceived(XmlMessage message, string localEndpointName, string remoteEndPointName)
		{
			// "G" is the general short date and long time pattern of the current culture, in local
			// time.
			LogMessage(message, "Received at " + DateTime.Now.ToString("G") + " from " + remoteEndPointName);
		}

		public void LogSent(XmlMessage message, string localEndpointName, string remoteEndPointName)
		{
			LogMessage(message, "Sent at " + DateTime.Now.ToString("G") + " to " + remoteEndPointName);
		}

		private void LogMessage(XmlMessage message, string comment)
		{
			lock(this)
			{
				if (textWriter == null)
				{
					return;
				}

				try
				{
					textWriter.WriteLine("<!-- " + comment + " -->");

					XmlWriterSettings settings = XmlUtilities.CreateWriterSettings(true);
					// Many messages share one file, so each fragment is written without an XML
					// declaration of its own.
					settings.OmitXmlDeclaration = true;

					// CR 49207 : Special case for event log response - just print the first line
					if (message is GetEventLogResponse)
					{
						// Only a placeholder element is written; none of the response's content
						// reaches the log.
						textWriter.WriteLine("<GetEventLogResponse>");
						textWriter.WriteLine(" ... truncated ...");
						textWriter.Write("</GetEventLogResponse>");
					}
					else if (message is UnrecognizedRequest)
					{
						// CR 47795
						// We use string concatenation, not XmlWriter, because we wrap the original
						// received message inside one element, leading to bad XML.
						textWriter.WriteLine("<!-- WARNING : Unrecognized message -->");
						
						string badText = ((UnrecognizedRequest) message).Text;
						// Falls back to the raw text when it is not well-formed XML.
						string prettyText = PrettyPrint(badText);
						textWriter.Write(prettyText);
					}
					else if (message is UnrecognizedResponse)
					{
						string badText = ((UnrecognizedResponse) message).RequestText;
						string prettyText = PrettyPrint(badText); 
						
						textWriter.WriteLine("<UnrecognizedResponse>");
						textWriter.WriteLine(prettyText);
						textWriter.Write("</UnrecognizedResponse>");
					}
					else
					{
						// Built for each message with the settings above and disposed right after
						// it.
						using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
						{
							message.Serialize(xmlWriter);
						}
					}

					// Add a pair of line feeds after a message (one after the output of the logged message,
					// one to create an empty line)
					textWriter.WriteLine(); 
					textWriter.WriteLine();
				}
				catch(Exception exception)
				{
					// A failed write is logged and the writer stays open for later messages.
					Logger.Error(exception.ToString());
				}
			}
		}

		private static string PrettyPrint(string text)
		{
			string prettyText = text;

			try
			{
				// If pretty-printing throws, for example on malformed XML, the original text is
				// returned unchanged.
				prettyText = XmlUtilities.PrettyPrint(prettyText);
			}
			catch(Exception)
			{
			}

			return prettyText;
		}

		// Member variables ///////////////////////////////////////////////////

		private TextWriter textWriter;
	}
}
