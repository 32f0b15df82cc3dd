/*
 * Writes each XML message sent or received to one text file, each preceded by an XML comment that
 * names the direction, the local time and the remote endpoint. CreateInstance opens a fresh file
 * and stores the logger in a static field that Instance returns. LogReceived and LogSent both go
 * through LogMessage. LogMessage and Dispose lock the same object, so a message is never written
 * while the writer is being closed. Once Dispose has nulled the writer, later messages are dropped
 * without error.
 */
using System;
using System.IO;
using System.Xml;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Logging {
	public class FileXmlMessageLogger : IXmlMessageLogger, IDisposable {
		private static FileXmlMessageLogger instance;
		private TextWriter textWriter;

		private FileXmlMessageLogger(TextWriter textWriter) {
			this.textWriter = textWriter;
		}

		public void Dispose() {
			lock (this) {
				if (textWriter != null) {
					try {
						textWriter.Flush();
						textWriter.Close();
						textWriter = null;
					}
					catch (Exception e) {
						Logger.Error(e.ToString());
					}

				}
			}
		}

		/// <summary>
		/// Returns null instead of throwing in two cases: an empty path, or a failure to delete,
		/// create the directory or open the file. In the second case the error is logged and
		/// Instance keeps its previous value.
		/// </summary>
		public static FileXmlMessageLogger CreateInstance(string path) {
			if (Strings.IsEmpty(path)) {
				return null;
			}

			try {
				FileInfo info = new FileInfo(path);
				// An existing file is deleted, so each logger starts with an empty file rather
				// than appending to the old one.
				if (info.Exists) {
					info.Delete();
				}

				DirectoryInfo directoryInfo = info.Directory;
				if (!directoryInfo.Exists) {
					Directory.CreateDirectory(directoryInfo.FullName);
				}

				StreamWriter writer = new StreamWriter(info.FullName);
				// AutoFlush pushes every write through to the file at once, so the file is current
				// after each message.
				writer.AutoFlush = true;
				Logger.Information("Logging XML messages to " + info.FullName);
				instance = new FileXmlMessageLogger(writer);
				return instance;
			}
			catch (Exception exception) {
				Logger.Error("Can't log XML messages to path :\n" + exception.ToString());
				return null;
			}
		}

		public static FileXmlMessageLogger Instance {
			get {
				return instance;
			}
		}

		public void LogReceived(XmlMessage message, string localEndpointName, string remoteEndPointName) {
			LogMessage(message, "Received at " + DateTime.Now.ToString("G") + " from " + remoteEndPointName);
		}

		public void LogSent(XmlMessage message, string localEndpointName, string remoteEndPointName) {
			LogMessage(message, "Sent at " + DateTime.Now.ToString("G") + " to " + remoteEndPointName);
		}

		private void LogMessage(XmlMessage message, string comment) {
			lock (this) {
				if (textWriter == null) {
					return;
				}

				try {
					textWriter.WriteLine("<!-- " + comment + " -->");
					XmlWriterSettings xmlWriterSettings = XmlUtilities.CreateWriterSettings(true);
					// Leaves out the XML declaration, which would otherwise be repeated before
					// every message in the middle of the file.
					xmlWriterSettings.OmitXmlDeclaration = true;

					// Event log responses are not serialized; only a placeholder element is
					// written in their place.
					if (message is GetEventLogResponse) {
						textWriter.WriteLine("<GetEventLogResponse>");
						textWriter.WriteLine(" ... truncated ...");
						textWriter.Write("</GetEventLogResponse>");
					}
					else if (message is UnrecognizedRequest) {
						textWriter.WriteLine("<!-- WARNING : Unrecognized message -->");
						string prettyText = PrettyPrint(((UnrecognizedRequest)message).Text);
						textWriter.Write(prettyText);
					}
					else if (message is UnrecognizedResponse) {
						string prettyText = PrettyPrint(((UnrecognizedResponse)message).RequestText);
						textWriter.WriteLine("<UnrecognizedResponse>");
						textWriter.WriteLine(prettyText);
						textWriter.Write("</UnrecognizedResponse>");
					}
					else {
						using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, xmlWriterSettings)) {
							message.Serialize(xmlWriter);
						}
					}

					textWriter.WriteLine();
					textWriter.WriteLine();
				}
				catch (Exception exception) {
					Logger.Error(exception.ToString());
				}
			}
		}

		/// <summary>
		/// Falls back to the raw text when XmlUtilities.PrettyPrint throws, so input that cannot be
		/// parsed is still logged as it arrived.
		/// </summary>
		private static string PrettyPrint(string text) {
			string prettyText = text;
			try {
				prettyText = XmlUtilities.PrettyPrint(prettyText);
			}
			catch (Exception) { }

			return prettyText;
		}
	}
}
