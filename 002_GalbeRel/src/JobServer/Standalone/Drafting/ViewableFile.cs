/*
 * Holds one output-file entry from the conversion's result list and writes it out as a result-file
 * XML element. The format attribute is written unconditionally. The zipname, mimetype, name and
 * error attributes are written only when non-empty, so a missing optional field leaves no
 * attribute at all.
 */
using System.Xml;

using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Drafting
{
	internal class ViewableFile
	{
		public ViewableFile(string filename, string format, string mimetype, string name, string error)
		{
			this.filename = filename;
			this.format = format;
			this.mimetype = mimetype;
			this.name = name;
			this.error = error;
		}

		/// <summary>
		/// Used by the list builder for duplicate detection. It is null when the source path was
		/// empty.
		/// </summary>
		public string Filename
		{
			get { return filename; }
		}

		public XmlElement CreateXmlElement(XmlDocument document)
		{
			XmlElement resultFileElement = document.CreateElement("result-file");
			resultFileElement.SetAttribute("format", format);
			// The file name goes into the zipname attribute, not a name attribute; name holds the
			// separate display name.
			SetNonEmptyAttribute(resultFileElement, "zipname", filename);
			SetNonEmptyAttribute(resultFileElement, "mimetype", mimetype);
			SetNonEmptyAttribute(resultFileElement, "name", name);
			SetNonEmptyAttribute(resultFileElement, "error", error);
			return resultFileElement;
		}

		private static void SetNonEmptyAttribute(XmlElement xmlElement, string key, string value)
		{
			if (!Strings.IsEmpty(value))
			{
				xmlElement.SetAttribute(key, value);
			}
		}

		// Private data
		private string				filename;
		private string				format;
		private string				mimetype;
		private string				name;
		private string				error;
	}
}
