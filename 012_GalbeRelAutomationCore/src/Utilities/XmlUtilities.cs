using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Serialization; 
using System.Text;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities
{
	/// <summary>
	/// Other XML related utility methods.
	/// </summary>
	public class XmlUtilities
	{
		/// <summary>
		/// new UTF8Encoding() emits no byte-order mark, unlike Encoding.UTF8.
		/// </summary>
		private static System.Text.Encoding utf8Encoding = new UTF8Encoding();

		/// Settings

		public static XmlWriterSettings CreateWriterSettings(System.Text.Encoding encoding, bool indent)
		{
			XmlWriterSettings settings = new XmlWriterSettings();

			settings.Encoding = encoding;
			settings.Indent = indent;

			return settings;
		}

		public static XmlWriterSettings CreateWriterSettings(bool indent)
		{
			return CreateWriterSettings(utf8Encoding, indent);
		}

		public static XmlWriterSettings CreateWriterSettings()
		{
			return CreateWriterSettings(false);
		}

		/// <summary>
		/// Creates a writer stream
		/// </summary>
		/// <param name="stream">xml stream that has been opened for writing purposes</param>
		/// <returns>writer stream</returns>
		public static XmlWriter CreateDefaultWriter(Stream stream)
		{
			return XmlWriter.Create(stream, CreateWriterSettings());
		}

		/// <summary>
		/// Given an xml document, the method pretty prints it back to a string.
		/// </summary>
		/// <param name="document">The XML document to pretty print</param>
		/// <returns></returns>
		public static string PrettyPrint(XmlDocument document)
		{
			// To pretty print the xml string (insert proper indenting), we use an XmlWriter
			// that writes to a string builder.
			StringBuilder result = new StringBuilder();

			XmlWriterSettings settings = CreateWriterSettings(true);
			// Without the declaration the result is a fragment suitable for logs and display.
			// Writing to a StringBuilder would otherwise declare UTF-16.
			settings.OmitXmlDeclaration = true;

			using (XmlWriter writer = XmlWriter.Create(result, settings))
			{
				// Write everything out to the stream and flush.
				document.WriteTo(writer);
			}

			return result.ToString();
		}

		/// <summary>
		/// Given an xml string, the method pretty prints it back to the xml string.
		/// </summary>
		/// <param name="xmlString">The XML string to pretty print</param>
		/// <returns></returns>
		public static string PrettyPrint(string xmlString)
		{
			XmlDocument document = new XmlDocument();
			// A null resolver stops external DTDs and entities from being fetched while parsing.
			document.XmlResolver = null;
			document.LoadXml(xmlString);

			return PrettyPrint(document);
		}

		public static string CleanInvalidXmlChars(string text)
		{
			// From xml spec valid chars: 
			// #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
			// any Unicode character, excluding the surrogate blocks, FFFE, and FFFF.
			// Characters above #xFFFF are stored as surrogate pairs, so those are kept.
			string re = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";

			return Regex.Replace(text, re, "");
		}
	}
}
