// Stand-in for Excel's interop assemblies (Microsoft.Office.Interop.Excel and
// Microsoft.Office.Core). Excel is a host program these machines lack; this declares only the
// types and members that Creator's ExcelFileWriter calls, typed or through dynamic, and does
// their work by handing on to NPOI (which reads and writes .xls and .xlsx and turns a sheet into
// HTML) and to PDFsharp (which writes the sheet's cells as a plain PDF page).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Microsoft.Office.Core
{
	public enum MsoTriState
	{
		msoTrue = -1,
		msoFalse = 0
	}
}

namespace Microsoft.Office.Interop.Excel
{
	public enum XlCalculation { xlCalculationManual = -4135 }
	public enum XlSaveAsAccessMode { xlNoChange = 1 }
	public enum XlFixedFormatType { xlTypePDF = 0 }
	public enum XlFileFormat { xlHtml = 44 }
	public enum XlDeleteShiftDirection { xlShiftUp = -4162 }
	public enum XlSearchDirection { xlNext = 1 }

	public interface Application
	{
		bool Visible { get; set; }
		bool CalculateBeforeSave { get; set; }
		XlCalculation Calculation { get; set; }
		Workbooks Workbooks { get; }
		void Quit();
	}

	public class ApplicationClass : Application
	{
		private readonly Workbooks workbooks = new Workbooks();
		public bool Visible { get; set; }
		public bool CalculateBeforeSave { get; set; }
		/// <summary>
		/// Calculation is only stored here and nothing recalculates by it, unlike Excel, where
		/// manual mode stops automatic recalculation.
		/// </summary>
		public XlCalculation Calculation { get; set; }
		public Workbooks Workbooks { get { return workbooks; } }

		public void Quit()
		{
			workbooks.Clear();
		}
	}

	public class Workbooks : IEnumerable
	{
		private readonly List<Workbook> open = new List<Workbook>();

		/// <summary>
		/// Only Filename is used here; arguments such as ReadOnly and Password, which Excel
		/// honours, are ignored.
		/// </summary>
		public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
			object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
			object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
		{
			IWorkbook book;
			using (var stream = File.OpenRead(Filename))
			{
				book = WorkbookFactory.Create(stream);
			}
			var workbook = new Workbook(this, book);
			open.Add(workbook);
			return workbook;
		}

		internal void Remove(Workbook workbook) { open.Remove(workbook); }
		internal void Clear() { open.Clear(); }
		public IEnumerator GetEnumerator() { return open.ToList().GetEnumerator(); }
	}

	public class Workbook
	{
		private readonly Workbooks owner;
		internal readonly IWorkbook Book;

		internal Workbook(Workbooks owner, IWorkbook book)
		{
			this.owner = owner;
			Book = book;
			Worksheets = new Sheets(this);
		}

		public Sheets Worksheets { get; private set; }
		public bool CheckCompatibility { get; set; }
		public bool DoNotPromptForConvert { get; set; }

		/// <summary>
		/// FileFormat is ignored here, so the workbook is written in the format it was opened in,
		/// whereas Excel converts it to the format given.
		/// </summary>
		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
			object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
			object TextVisualLayout, object Local)
		{
			using (var stream = File.Create((string)Filename))
			{
				Book.Write(stream, false);
			}
		}

		/// <summary>
		/// SaveChanges is ignored and nothing is saved on close, while Excel saves the workbook
		/// when SaveChanges is true.
		/// </summary>
		public void Close(object SaveChanges, object Filename, object RouteWorkbook)
		{
			owner.Remove(this);
		}
	}

	public class Sheets
	{
		private readonly Workbook workbook;

		internal Sheets(Workbook workbook) { this.workbook = workbook; }

		/// <summary>A 1-based index or a sheet name; an unknown one throws, as Excel's does.</summary>
		public object this[object index]
		{
			get
			{
				ISheet sheet = index is int ? workbook.Book.GetSheetAt((int)index - 1) : workbook.Book.GetSheet((string)index);
				if (sheet == null)
				{
					throw new ArgumentException("No worksheet " + index);
				}
				return new Worksheet(workbook, sheet);
			}
		}
	}

	public class Worksheet
	{
		internal readonly Workbook Workbook;
		internal readonly ISheet Sheet;

		internal Worksheet(Workbook workbook, ISheet sheet)
		{
			Workbook = workbook;
			Sheet = sheet;
			PageSetup = new PageSetup(sheet);
			Shapes = new Shapes(this);
		}

		public Range Cells { get { return new Range(this, 0, 0); } }
		public Range Rows { get { return new Range(this, -1, 0); } }
		public PageSetup PageSetup { get; private set; }
		public Shapes Shapes { get; private set; }

		/// <summary>Writes the sheet's cells, row by row, as a plain PDF page.</summary>
		public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
			object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
		{
			// Only cell text is drawn here, one line per row, and From, To and Quality are
			// ignored; Excel's export keeps formatting, pictures, headers and page setup.
			if (GlobalFontSettings.FontResolver == null)
			{
				GlobalFontSettings.FontResolver = new SystemFontResolver();
			}
			var document = new PdfDocument();
			var page = document.AddPage();
			var graphics = XGraphics.FromPdfPage(page);
			var font = new XFont("Sans", 9, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
			double y = 40;
			var formatter = new DataFormatter();
			for (int r = Sheet.FirstRowNum; r <= Sheet.LastRowNum; r++)
			{
				IRow row = Sheet.GetRow(r);
				var texts = row == null ? new List<string>() : row.Cells.Select(cell => formatter.FormatCellValue(cell)).Where(text => text.Length > 0).ToList();
				if (texts.Count > 0)
				{
					graphics.DrawString(string.Join("  ", texts), font, XBrushes.Black, 40, y);
				}
				y += 12;
				if (y > page.Height.Point - 40)
				{
					page = document.AddPage();
					graphics = XGraphics.FromPdfPage(page);
					y = 40;
				}
			}
			document.Save((string)Filename);
		}

		/// <summary>Only the HTML format is asked for; NPOI's converter writes the sheet.</summary>
		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
			object CreateBackup, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
		{
			// FileFormat is ignored and HTML is always written, whereas Excel writes the format it
			// is given.
			var converter = new NPOI.SS.Converter.ExcelToHtmlConverter();
			converter.ProcessWorkbook(Workbook.Book as HSSFWorkbook ?? Reload());
			converter.Document.Save((string)Filename);
		}

		/// <summary>The converter reads the binary format: an .xlsx workbook is handed over as one.</summary>
		private HSSFWorkbook Reload()
		{
			var copy = new HSSFWorkbook();
			var sheet = copy.CreateSheet(Sheet.SheetName);
			var formatter = new DataFormatter();
			foreach (IRow row in Sheet)
			{
				var target = sheet.CreateRow(row.RowNum);
				foreach (ICell cell in row)
				{
					target.CreateCell(cell.ColumnIndex).SetCellValue(formatter.FormatCellValue(cell));
				}
			}
			return copy;
		}
	}

	public class PageSetup
	{
		private readonly ISheet sheet;

		internal PageSetup(ISheet sheet) { this.sheet = sheet; }

		public string LeftHeader { get { return sheet.Header.Left; } set { sheet.Header.Left = value; } }
		public string CenterHeader { get { return sheet.Header.Center; } set { sheet.Header.Center = value; } }
		public string RightHeader { get { return sheet.Header.Right; } set { sheet.Header.Right = value; } }
		public string LeftFooter { get { return sheet.Footer.Left; } set { sheet.Footer.Left = value; } }
		public string CenterFooter { get { return sheet.Footer.Center; } set { sheet.Footer.Center = value; } }
		public string RightFooter { get { return sheet.Footer.Right; } set { sheet.Footer.Right = value; } }
	}

	public class Shapes
	{
		private readonly Worksheet worksheet;

		internal Shapes(Worksheet worksheet) { this.worksheet = worksheet; }

		/// <summary>Anchors the picture at the cell that holds the given point (in points).</summary>
		public object AddPicture(string Filename, Core.MsoTriState LinkToFile, Core.MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
		{
			// Width and Height are ignored here, so the picture fills the one cell at Left and
			// Top; Excel sizes it to the given points.
			var sheet = worksheet.Sheet;
			int column = 0, row = 0;
			for (double x = 0; x + sheet.GetColumnWidthInPixels(column) * 0.75 <= Left; column++)
			{
				x += sheet.GetColumnWidthInPixels(column) * 0.75;
			}
			for (double y = 0; y + Range.RowHeight(sheet, row) <= Top; row++)
			{
				y += Range.RowHeight(sheet, row);
			}
			var type = Path.GetExtension(Filename).ToLowerInvariant() == ".png" ? PictureType.PNG : PictureType.JPEG;
			int picture = worksheet.Workbook.Book.AddPicture(File.ReadAllBytes(Filename), type);
			var helper = worksheet.Workbook.Book.GetCreationHelper();
			var anchor = helper.CreateClientAnchor();
			anchor.Col1 = column;
			anchor.Row1 = row;
			anchor.Col2 = column + 1;
			anchor.Row2 = row + 1;
			return sheet.CreateDrawingPatriarch().CreatePicture(anchor, picture);
		}
	}

	public class Font
	{
		private readonly Range range;

		internal Font(Range range) { this.range = range; }

		/// <summary>An OLE colour (0x00BBGGRR), as ColorTranslator.ToOle gives it.</summary>
		public object Color
		{
			// Color has only a setter here; in Excel it can also be read.
			set { range.SetFontColor(Convert.ToInt32(value)); }
		}
	}

	/// <summary>
	/// The whole sheet's cells (row 0, column 0), the sheet's rows (row -1), one row (column 0) or
	/// one cell; rows and columns count from 1 as in Excel.
	/// </summary>
	public class Range
	{
		private readonly Worksheet worksheet;
		private int row;
		private readonly int column;

		internal Range(Worksheet worksheet, int row, int column)
		{
			this.worksheet = worksheet;
			this.row = row;
			this.column = column;
		}

		private ISheet Sheet { get { return worksheet.Sheet; } }
		public Worksheet Worksheet { get { return worksheet; } }
		public int Row { get { return row; } }
		public int Column { get { return column; } }
		public Range Columns { get { return this; } }
		public Font Font { get { return new Font(this); } }

		public Range this[object index]
		{
			get { return row == -1 ? new Range(worksheet, Convert.ToInt32(index), 0) : new Range(worksheet, row, Convert.ToInt32(index)); }
		}

		public Range this[object rowIndex, object columnIndex]
		{
			get { return row == -1 ? new Range(worksheet, Convert.ToInt32(rowIndex), 0) : new Range(worksheet, Convert.ToInt32(rowIndex), Convert.ToInt32(columnIndex)); }
		}

		private ICell Cell(bool create)
		{
			IRow sheetRow = Sheet.GetRow(row - 1) ?? (create ? Sheet.CreateRow(row - 1) : null);
			if (sheetRow == null)
			{
				return null;
			}
			return sheetRow.GetCell(column - 1) ?? (create ? sheetRow.CreateCell(column - 1) : null);
		}

		/// <summary>Text as a string, a number as a double, an empty cell as null.</summary>
		public object Value
		{
			get
			{
				ICell cell = Cell(false);
				if (cell == null)
				{
					return null;
				}
				// A date cell comes back as its serial number, a double, here, while Excel's Value
				// gives a DateTime for it.
				CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
				switch (type)
				{
					case CellType.String: return cell.StringCellValue.Length > 0 ? cell.StringCellValue : null;
					case CellType.Numeric: return cell.NumericCellValue;
					case CellType.Boolean: return cell.BooleanCellValue;
					default: return null;
				}
			}
			set
			{
				ICell cell = Cell(true);
				// A numeric string is stored as text here, whereas Excel turns a value such as
				// "12" into a number.
				if (value is double || value is int)
				{
					cell.SetCellValue(Convert.ToDouble(value));
				}
				else
				{
					cell.SetCellValue(value == null ? "" : value.ToString());
				}
			}
		}

		public double Left
		{
			get { return Enumerable.Range(0, column - 1).Sum(c => Sheet.GetColumnWidthInPixels(c) * 0.75); }
		}

		public double Top
		{
			get { return Enumerable.Range(0, row - 1).Sum(r => RowHeight(Sheet, r)); }
		}

		public double Width { get { return Sheet.GetColumnWidthInPixels(column - 1) * 0.75; } }
		public double Height { get { return RowHeight(Sheet, row - 1); } }

		internal static double RowHeight(ISheet sheet, int index)
		{
			IRow sheetRow = sheet.GetRow(index);
			return sheetRow != null ? sheetRow.HeightInPoints : sheet.DefaultRowHeightInPoints;
		}

		/// <summary>
		/// The next used cell, row by row, whose text holds What, ignoring case: after the cell
		/// After, wrapping round to the top, or from the top without it; null when none.
		/// </summary>
		public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchDirection = null)
		{
			// LookIn, LookAt and SearchDirection are ignored, so a partial match is always
			// accepted, and without After the top-left cell is checked first, while Excel starts
			// after it and reaches it last.
			string what = What.ToString();
			var formatter = new DataFormatter();
			var hits = new List<Range>();
			foreach (IRow sheetRow in Sheet)
			{
				foreach (ICell cell in sheetRow.Cells.OrderBy(c => c.ColumnIndex))
				{
					if (formatter.FormatCellValue(cell).IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						hits.Add(new Range(worksheet, sheetRow.RowNum + 1, cell.ColumnIndex + 1));
					}
				}
			}
			var after = After as Range;
			if (after == null)
			{
				return hits.FirstOrDefault();
			}
			return hits.FirstOrDefault(hit => hit.row > after.row || (hit.row == after.row && hit.column > after.column)) ?? hits.FirstOrDefault();
		}

		/// <summary>Copies this row's cells, with their styles, over the destination row.</summary>
		public void Copy(object Destination)
		{
			var target = (Range)Destination;
			IRow source = Sheet.GetRow(row - 1);
			IRow copy = Sheet.GetRow(target.row - 1) ?? Sheet.CreateRow(target.row - 1);
			if (source == null)
			{
				return;
			}
			copy.Height = source.Height;
			foreach (ICell cell in source.Cells.ToList())
			{
				ICell to = copy.GetCell(cell.ColumnIndex) ?? copy.CreateCell(cell.ColumnIndex);
				to.CellStyle = cell.CellStyle;
				switch (cell.CellType)
				{
					case CellType.Numeric: to.SetCellValue(cell.NumericCellValue); break;
					case CellType.Boolean: to.SetCellValue(cell.BooleanCellValue); break;
					case CellType.Formula: to.SetCellFormula(cell.CellFormula); break;
					default: to.SetCellValue(cell.StringCellValue); break;
				}
			}
		}

		/// <summary>Removes this row; the rows below move up.</summary>
		public void Delete(object Shift)
		{
			IRow sheetRow = Sheet.GetRow(row - 1);
			if (sheetRow != null)
			{
				Sheet.RemoveRow(sheetRow);
			}
			if (row <= Sheet.LastRowNum)
			{
				Sheet.ShiftRows(row, Sheet.LastRowNum, -1);
			}
		}

		/// <summary>
		/// Inserts an empty row here; this row and the ones below move down, and this Range moves
		/// with its cells.
		/// </summary>
		public void Insert()
		{
			if (row - 1 <= Sheet.LastRowNum)
			{
				Sheet.ShiftRows(row - 1, Sheet.LastRowNum, 1);
			}
			Sheet.CreateRow(row - 1);
			row++;
		}

		internal void SetFontColor(int ole)
		{
			ICell cell = Cell(true);
			IWorkbook book = worksheet.Workbook.Book;
			ICellStyle style = book.CreateCellStyle();
			style.CloneStyleFrom(cell.CellStyle);
			IFont font = book.CreateFont();
			byte red = (byte)(ole & 0xFF), green = (byte)((ole >> 8) & 0xFF), blue = (byte)((ole >> 16) & 0xFF);
			var hssf = book as HSSFWorkbook;
			if (hssf != null)
			{
				font.Color = hssf.GetCustomPalette().FindSimilarColor(red, green, blue).Indexed;
			}
			else
			{
				((XSSFFont)font).SetColor(new XSSFColor(new[] { red, green, blue }));
			}
			style.SetFont(font);
			cell.CellStyle = style;
		}
	}

	/// <summary>
	/// PDFsharp finds no fonts of its own off Windows: every face comes from the machine's
	/// DejaVu Sans (fontconfig's default), or the first TrueType font found.
	/// </summary>
	internal class SystemFontResolver : IFontResolver
	{
		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			return new FontResolverInfo("system");
		}

		public byte[] GetFont(string faceName)
		{
			const string fonts = "/usr/share/fonts";
			string file = Directory.GetFiles(fonts, "DejaVuSans.ttf", SearchOption.AllDirectories).FirstOrDefault()
				?? Directory.GetFiles(fonts, "*.ttf", SearchOption.AllDirectories).First();
			return File.ReadAllBytes(file);
		}
	}
}
