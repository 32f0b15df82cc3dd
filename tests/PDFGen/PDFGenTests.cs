using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GalbeRel.Tests.JobServer;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

namespace GalbeRel.Tests.PDFGen
{
	public class PDFGenTests
	{
		private const string Camera = "<x x=\"1\" y=\"0\" z=\"0\"/><eyeDir x=\"0\" y=\"0\" z=\"-1\"/><eyePt x=\"0\" y=\"0\" z=\"50\"/><up x=\"0\" y=\"1\" z=\"0\"/>";

		private static string Layout(DirectoryInfo work, string firstPaper)
		{
			File.WriteAllBytes(Path.Combine(work.FullName, "part.u3d"), Encoding.ASCII.GetBytes("U3D part data"));
			File.WriteAllBytes(Path.Combine(work.FullName, "assembly.u3d"), Encoding.ASCII.GetBytes("U3D assembly data, longer"));
			using (var logo = new Bitmap(8, 4))
			{
				logo.Save(Path.Combine(work.FullName, "logo.png"), System.Drawing.Imaging.ImageFormat.Png);
			}
			string file = Path.Combine(work.FullName, "layout.xml");
			File.WriteAllText(file,
				"<document>" +
				"<u3d src=\"" + Path.Combine(work.FullName, "part.u3d") + "\"><view id=\"front\" width=\"100\" height=\"80\">" +
				"<camera type=\"perspective\" eyeDist=\"50\" field-of-view=\"30\">" + Camera + "</camera></view></u3d>" +
				"<u3d src=\"" + Path.Combine(work.FullName, "assembly.u3d") + "\"><view id=\"top\" width=\"60\" height=\"60\">" +
				"<camera type=\"orthographic\" eyeDist=\"40\">" + Camera + "</camera><visibility><node nodeName=\"bolt\"/></visibility></view></u3d>" +
				"<page paper=\"" + firstPaper + "\" orientation=\"portrait\" layout=\"border\">" +
				"<text location=\"top\" halign=\"center\">Gearbox</text>" +
				"<view location=\"center\" ref=\"front\" name=\"Front\" scale=\"auto\"/>" +
				"<image location=\"bottom\" src=\"" + Path.Combine(work.FullName, "logo.png") + "\" width=\"40\" height=\"20\"/>" +
				"</page>" +
				"<page paper=\"A3\" orientation=\"landscape\" layout=\"absolute\">" +
				"<text location=\"20,20\">Assembly</text>" +
				"<view location=\"100,100\" ref=\"top\" name=\"Top\" scale=\"2\"/>" +
				"<container location=\"300,300\" layout=\"border\"><text location=\"center\">Inside</text></container>" +
				"</page></document>");
			return file;
		}

		/// <summary>
		/// The page's texts: the glyphs its Tj operators show, read back through the fonts' ToUnicode maps.
		/// </summary>
		private static string Texts(PdfPage page)
		{
			var map = new Dictionary<string, char>();
			var fonts = page.Resources.Elements.GetDictionary("/Font");
			foreach (var key in fonts.Elements.Keys)
			{
				var toUnicode = ((PdfReference)fonts.Elements.GetDictionary(key).Elements["/ToUnicode"])?.Value as PdfDictionary;
				if (toUnicode == null)
				{
					continue;
				}
				foreach (Match range in Regex.Matches(Encoding.ASCII.GetString(toUnicode.Stream.UnfilteredValue), "<([0-9A-Fa-f]{4})><([0-9A-Fa-f]{4})><([0-9A-Fa-f]{4})>"))
				{
					map[range.Groups[1].Value.ToUpperInvariant()] = (char)System.Convert.ToInt32(range.Groups[3].Value, 16);
				}
			}
			var text = new StringBuilder();
			string content = Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);
			foreach (Match run in Regex.Matches(content, "<([0-9A-Fa-f]+)>\\s*Tj"))
			{
				string hex = run.Groups[1].Value.ToUpperInvariant();
				for (int i = 0; i + 4 <= hex.Length; i += 4)
				{
					text.Append(map[hex.Substring(i, 4)]);
				}
				text.Append('|');
			}
			return text.ToString();
		}

		[Fact]
		public void LayoutBecomesPagesWith3DAnnotationsTextsAndImages()
		{
			var program = ServiceProgramTests.Install("pdfgen");
			var work = TestSupport.NewDirectory("pdfgen-layout");
			string pdf = Path.Combine(work.FullName, "out.pdf");
			string output;
			Assert.Equal(0, TestSupport.RunProgram(program, "PDFGen.exe", out output, Layout(work, "A4"), pdf));

			var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
			Assert.Equal(2, document.PageCount);
			Assert.Equal(595.3, document.Pages[0].Width.Point, 1);
			Assert.Equal(841.9, document.Pages[0].Height.Point, 1);
			Assert.Equal(1190.6, document.Pages[1].Width.Point, 1);
			Assert.Equal(841.9, document.Pages[1].Height.Point, 1);

			var annotation = (PdfDictionary)((PdfReference)document.Pages[0].Elements.GetArray("/Annots").Elements[0]).Value;
			Assert.Equal("/3D", annotation.Elements.GetName("/Subtype"));
			var data = (PdfDictionary)((PdfReference)annotation.Elements["/3DD"]).Value;
			Assert.Equal("/U3D", data.Elements.GetName("/Subtype"));
			Assert.Equal("U3D part data", Encoding.ASCII.GetString(data.Stream.Value));
			var view = (PdfDictionary)data.Elements.GetArray("/VA").Elements[0];
			Assert.Equal("Front", view.Elements.GetString("/XN"));
			Assert.Equal("/P", view.Elements.GetDictionary("/P").Elements.GetName("/Subtype"));
			Assert.Equal(30, view.Elements.GetDictionary("/P").Elements.GetReal("/FOV"));
			Assert.NotNull(((PdfReference)annotation.Elements.GetDictionary("/AP").Elements["/N"]).Value);

			var second = (PdfDictionary)((PdfReference)document.Pages[1].Elements.GetArray("/Annots").Elements[0]).Value;
			var orthographic = (PdfDictionary)((PdfDictionary)((PdfReference)second.Elements["/3DD"]).Value).Elements.GetArray("/VA").Elements[0];
			Assert.Equal("Top", orthographic.Elements.GetString("/XN"));
			Assert.Equal("/O", orthographic.Elements.GetDictionary("/P").Elements.GetName("/Subtype"));

			Assert.Contains("Gearbox|", Texts(document.Pages[0]));
			Assert.Contains("/Im", Encoding.ASCII.GetString(document.Pages[0].Contents.CreateSingleContent().Stream.UnfilteredValue));
			Assert.Equal("Assembly|Inside|", Texts(document.Pages[1]));
		}

		[Fact]
		public void UnknownPaperSizeEndsWithExitCodeOne()
		{
			var program = ServiceProgramTests.Install("pdfgen-bad");
			var work = TestSupport.NewDirectory("pdfgen-bad");
			string pdf = Path.Combine(work.FullName, "out.pdf");
			string output;
			Assert.Equal(1, TestSupport.RunProgram(program, "PDFGen.exe", out output, Layout(work, "Z9"), pdf));
			Assert.False(File.Exists(pdf));
		}
	}
}
