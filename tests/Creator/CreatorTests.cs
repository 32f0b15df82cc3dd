/*
 * Runs the installed Creator program end to end against a workbook template and a bill-of-material
 * XML, both written fresh into a work folder, then reads back what it produced. The first test
 * checks the filled XLS cell by cell, and again after the config loses its writemodelname line.
 * The second test checks HTML and PDF export, conversion of an existing XLS, the usage text and a
 * logged error for a missing template. Each test installs the program into a folder of its own, so
 * the config edit in the first cannot reach the second.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using GalbeRel.Tests.JobServer;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace GalbeRel.Tests.Creator
{
	public class CreatorTests
	{
		/// <summary>
		/// A template as the creator expects it on sheet STK: a title row numbered 1, the change
		/// notice row below it above its header and the end marker, the header area, the BOM
		/// marker, the column headers and the component row; page header and footer with
		/// placeholders.
		/// </summary>
		private static string Template(DirectoryInfo folder)
		{
			var book = new HSSFWorkbook();
			var sheet = book.CreateSheet("STK");
			string[][] rows =
			{
				new[] { "Sheet" },
				new[] { "%change%", "%date%" },
				new[] { "Change", "Date" },
				new[] { "%endofchange%" },
				new[] { "Title", "%title%", "%date%" },
				new[] { "%model%" },
				new[] { "Pos", "Name", "Qty", "Key" },
				new[] { "%pos%", "%name%", "%qty%", "%key%" },
				new[] { "end of list" },
			};
			// Only the cells named in rows are created, so Row later returns exactly these cells
			// per row, in order.
			for (int r = 0; r < rows.Length; r++)
			{
				var row = sheet.CreateRow(r);
				for (int c = 0; c < rows[r].Length; c++)
				{
					row.CreateCell(c).SetCellValue(rows[r][c]);
				}
			}
			// Replaces the text cell at row 0, column 1 with the number 1; DataFormatter later
			// renders it as "1".
			sheet.GetRow(0).CreateCell(1).SetCellValue(1);
			// Both placeholders must be filled inside the page header and footer, not only in
			// cells.
			sheet.Header.Left = "Rev.%rev%";
			sheet.Footer.Right = "%title%";
			string file = Path.Combine(folder.FullName, "template.xls");
			using (var stream = File.Create(file))
			{
				book.Write(stream);
			}
			return file;
		}

		private static string Bom(DirectoryInfo folder)
		{
			string file = Path.Combine(folder.FullName, "bom.xml");
			// Two changenotice elements against one template notice row make the creator add one
			// row, which shifts every later template row down by one.
			File.WriteAllText(file,
				"<bom id_name=\"Gearbox\"><top>" +
				"<parameter name=\"Title\" value=\"Gearbox assembly\"/><parameter name=\"rev\" value=\"C\"/><parameter name=\"date\" value=\"2026-12-01\"/>" +
				"<component name=\"Shaft\" qty=\"1\" pos=\"10\"><parameter name=\"key\" value=\"S-1\"/></component>" +
				"<component name=\"Gear\" qty=\"2\" pos=\"20\"><parameter name=\"key\" value=\"G-7\"/></component>" +
				"<component name=\"Bolt\" qty=\"8\" pos=\"30\"><parameter name=\"key\" value=\"B-3\"/></component>" +
				"<changenotice><parameter name=\"change\" value=\"ECN-42\"/><parameter name=\"date\" value=\"2026-11-30\"/></changenotice>" +
				"<changenotice><parameter name=\"change\" value=\"ECN-57\"/><parameter name=\"date\" value=\"2026-12-02\"/></changenotice>" +
				"</top></bom>");
			return file;
		}

		private static string[] Row(ISheet sheet, int index)
		{
			// DataFormatter returns the text as it would be displayed, so numbers and strings
			// compare alike as strings.
			var formatter = new DataFormatter();
			return sheet.GetRow(index).Cells.Select(c => formatter.FormatCellValue(c)).ToArray();
		}

		[Fact]
		public void BillOfMaterialIsFilledFromItsXml()
		{
			var program = ServiceProgramTests.Install("creator");
			var work = TestSupport.NewDirectory("bom");
			string template = Template(work), xml = Bom(work), target = Path.Combine(work.FullName, "out");
			string output;
			TestSupport.RunProgram(program, "Creator.exe", out output, "-template:" + template, "-xml:" + xml, "-targetdir:" + target, "-targetfile:gearbox.xls", "-targetformat:xls", "-logdir:" + work.FullName);

			// Row offsets: the title row moves from 4 to 5 after the extra notice row, the
			// component template row from 7 to 8, and the three components fill rows 8, 9 and 10.
			ISheet sheet = Sheet(Path.Combine(target, "gearbox.xls"));
			// Each further notice is inserted above the template row: the last notice stands first.
			Assert.Equal(new[] { "Sheet", "1" }, Row(sheet, 0));
			Assert.Equal(new[] { "ECN-57", "2026-12-02" }, Row(sheet, 1));
			Assert.Equal(new[] { "ECN-42", "2026-11-30" }, Row(sheet, 2));
			Assert.Equal(new[] { "Change", "Date" }, Row(sheet, 3));
			Assert.Equal(new[] { "Title", "Gearbox assembly", "2026-12-01" }, Row(sheet, 5));
			// The BOM's id_name lands in the model placeholder row, now row 6.
			Assert.Equal("Gearbox", Row(sheet, 6)[0]);
			Assert.Equal(new[] { "10", "Shaft", "1", "S-1" }, Row(sheet, 8));
			Assert.Equal(new[] { "20", "Gear", "2", "G-7" }, Row(sheet, 9));
			Assert.Equal(new[] { "30", "Bolt", "8", "B-3" }, Row(sheet, 10));
			// The expected header has a space after the dot that the template's "Rev.%rev%" lacks.
			Assert.Equal("Rev. C", sheet.Header.Left);
			Assert.Equal("Gearbox assembly", sheet.Footer.Right);

			// Without the writemodelname setting the model name is left out, and the rest is filled.
			string config = Path.Combine(program.FullName, "Creator.exe.config");
			// Strips the setting from the installed program's config file, so this and any later
			// run of this install go without it.
			File.WriteAllLines(config, File.ReadAllLines(config).Where(line => !line.Contains("writemodelname")));
			TestSupport.RunProgram(program, "Creator.exe", out output, "-template:" + template, "-xml:" + xml, "-targetdir:" + target, "-targetfile:unnamed.xls", "-targetformat:xls", "-logdir:" + work.FullName);
			sheet = Sheet(Path.Combine(target, "unnamed.xls"));
			Assert.Equal(new[] { "ECN-42", "2026-11-30" }, Row(sheet, 2));
			Assert.Equal(new[] { "Title", "Gearbox assembly", "2026-12-01" }, Row(sheet, 5));
			// The model cell is still present but left empty.
			Assert.Equal("", Row(sheet, 6)[0]);
			Assert.Equal(new[] { "30", "Bolt", "8", "B-3" }, Row(sheet, 10));
		}

		private static ISheet Sheet(string file)
		{
			using (var stream = File.OpenRead(file))
			{
				// The workbook is read in full when constructed, so the returned sheet stays
				// usable after the stream is closed.
				return new HSSFWorkbook(stream).GetSheet("STK");
			}
		}
	
		private static string PdfText(string file)
		{
			var document = PdfSharp.Pdf.IO.PdfReader.Open(file, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
			Assert.Equal(1, document.PageCount);
			// UnfilteredValue gives the decompressed content stream, in which the drawn cell texts
			// appear as plain ASCII.
			return System.Text.Encoding.ASCII.GetString(document.Pages[0].Contents.CreateSingleContent().Stream.UnfilteredValue);
		}

		[Fact]
		public void ExportsConversionUsageAndErrors()
		{
			var program = ServiceProgramTests.Install("creator-exports");
			var work = TestSupport.NewDirectory("bom-exports");
			string template = Template(work), xml = Bom(work), target = Path.Combine(work.FullName, "out");
			string output;

			TestSupport.RunProgram(program, "Creator.exe", out output, "-template:" + template, "-xml:" + xml, "-targetdir:" + target, "-targetfile:gearbox.htm", "-targetformat:htm", "-logdir:" + work.FullName);
			string html = File.ReadAllText(Path.Combine(target, "gearbox.htm"));
			Assert.Contains("Gearbox assembly", html);
			Assert.Contains("G-7", html);
			// An HTML export leaves no XLS file beside it in the target folder.
			Assert.False(File.Exists(Path.Combine(target, "gearbox.xls")));

			TestSupport.RunProgram(program, "Creator.exe", out output, "-template:" + template, "-xml:" + xml, "-targetdir:" + target, "-targetfile:gearbox.pdf", "-targetformat:pdf", "-logdir:" + work.FullName);
			string pdf = Path.Combine(target, "gearbox.pdf");
			string text = PdfText(pdf);
			Assert.Contains("Gearbox assembly", text);
			// The two spaces between cell values are how the PDF page's content text separates a
			// row's cells.
			Assert.Contains("30  Bolt  8  B-3", text);

			TestSupport.RunProgram(program, "Creator.exe", out output, "-template:" + template, "-xml:" + xml, "-targetdir:" + target, "-targetfile:kept.xls", "-targetformat:xls", "-logdir:" + work.FullName);
			string converted = Path.Combine(target, "converted.htm");
			// With -xls the existing workbook is converted in place of a template and XML, and the
			// source file must stay.
			TestSupport.RunProgram(program, "Creator.exe", out output, "-xls:" + Path.Combine(target, "kept.xls"), "-targetfile:" + converted, "-targetformat:htm", "-logdir:" + work.FullName);
			Assert.Contains("Bolt", File.ReadAllText(converted));
			Assert.True(File.Exists(Path.Combine(target, "kept.xls")));

			// Without template and target arguments the creator prints its usage text instead of
			// running.
			TestSupport.RunProgram(program, "Creator.exe", out output, "-xml:" + xml);
			Assert.Contains("usage:", output);

			TestSupport.RunProgram(program, "Creator.exe", out output, "-template:" + Path.Combine(work.FullName, "missing.xls"), "-xml:" + xml, "-targetdir:" + target, "-targetfile:x.xls", "-targetformat:xls", "-logdir:" + work.FullName);
			// This failure shows up in Creator.log in the -logdir folder, not in the console
			// output.
			Assert.Contains("missing.xls could not be resolved", File.ReadAllText(Path.Combine(work.FullName, "Creator.log")));
		}
	}
}
