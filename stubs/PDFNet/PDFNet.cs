// Stand-in for the commercial PDF library of namespace pdftron (pdftron, pdftron.Common,
// pdftron.SDF, pdftron.PDF), which no registry serves. It declares only the types and members
// that PDFGen calls and writes real PDF objects and content streams from what the caller builds,
// handing on to PDFsharp's PDF object model (documents, dictionaries, arrays, streams, pages) and,
// for text, to its font embedding.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace pdftron
{
	/// <summary>
	/// Imitates pdftron's PDFNet on top of PDFsharp. Doc and PDFDoc each own one PdfDocument, and
	/// Obj wraps the PDFsharp items placed in it. ElementBuilder makes Element records, which
	/// ElementWriter collects until End. End writes images and paths as content operators and hands
	/// text runs to PDFsharp's XGraphics, which relies on the font resolver that Initialize
	/// installs where none is set.
	/// </summary>
	public static class PDFNet
	{
		public static void Initialize()
		{
			if (GlobalFontSettings.FontResolver == null)
			{
				GlobalFontSettings.FontResolver = new PDF.SystemFontResolver();
			}
		}

		public static void Terminate()
		{
		}
	}
}

namespace pdftron.Common
{
	/// <summary>The namespace's one type: PDFGen names the namespace in a using line, and a namespace without types is not there.</summary>
	public class PDFNetException : Exception
	{
		public PDFNetException(string message) : base(message) { }
	}
}

namespace pdftron.SDF
{
	/// <summary>A PDF object: a name, number, string, array, dictionary or stream.</summary>
	public class Obj
	{
		internal readonly PdfItem Item;

		internal Obj(PdfItem item) { Item = item; }

		public static Obj CreateNumber(double value) { return new Obj(new PdfReal(value)); }
		public static Obj CreateName(string name) { return new Obj(new PdfName("/" + name)); }
		public static Obj CreateString(string value) { return new Obj(new PdfString(value)); }
		public static Obj CreateDict() { return new Obj(new PdfDictionary()); }
		public static Obj CreateArray() { return new Obj(new PdfArray()); }

		/// <summary>An indirect object goes in as its reference.</summary>
		public void Put(string key, Obj value)
		{
			((PdfDictionary)Item).Elements["/" + key] = value.Reference;
		}

		public void PushBack(Obj value)
		{
			((PdfArray)Item).Elements.Add(value.Reference);
		}

		internal PdfItem Reference
		{
			get
			{
				var obj = Item as PdfObject;
				return obj != null && obj.IsIndirect ? obj.Reference : Item;
			}
		}
	}

	public class Doc
	{
		public enum SaveOptions
		{
			e_linearized = 16
		}

		internal readonly PdfDocument Document = new PdfDocument();
		private int resources;

		internal T Indirect<T>(T obj) where T : PdfObject
		{
			Document.Internals.AddObject(obj);
			return obj;
		}

		public Obj CreateIndirectStream(byte[] data)
		{
			var stream = Indirect(new PdfDictionary(Document));
			stream.CreateStream(data);
			return new Obj(stream);
		}

		public Obj CreateIndirectDict() { return new Obj(Indirect(new PdfDictionary(Document))); }
		public Obj CreateIndirectArray() { return new Obj(Indirect(new PdfArray(Document))); }

		internal string NextResourceName(string prefix)
		{
			return "/" + prefix + (resources++).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Writes the whole file into buf; the options are taken as given.</summary>
		public void Save(ref byte[] buf, ref int size, SaveOptions flags)
		{
			using (var stream = new MemoryStream())
			{
				// The flags argument is ignored in this stub, so e_linearized yields an ordinary
				// file, whereas PDFNet writes a linearized one.
				Document.Save(stream, false);
				buf = stream.ToArray();
				size = buf.Length;
			}
		}
	}
}

namespace pdftron.PDF
{
	using pdftron.SDF;

	public class Rect
	{
		public double x1, y1, x2, y2;

		public Rect() { }

		public Rect(double x1, double y1, double x2, double y2)
		{
			this.x1 = x1;
			this.y1 = y1;
			this.x2 = x2;
			this.y2 = y2;
		}

		public double Width() { return x2 - x1; }
		public double Height() { return y2 - y1; }

		public static Obj CreateSDFRect(Rect rect) { return CreateSDFRect(rect.x1, rect.y1, rect.x2, rect.y2); }

		public static Obj CreateSDFRect(double x1, double y1, double x2, double y2)
		{
			var array = new PdfArray();
			foreach (double value in new[] { x1, y1, x2, y2 })
			{
				array.Elements.Add(new PdfReal(value));
			}
			return new Obj(array);
		}
	}

	public class PDFDocViewPrefs
	{
		private readonly PdfDocument document;

		internal PDFDocViewPrefs(PdfDocument document) { this.document = document; }

		public Obj GetSDFObj() { return new Obj(document.ViewerPreferences); }
	}

	public class PDFDoc : Doc
	{
		public PDFDocViewPrefs GetViewPrefs() { return new PDFDocViewPrefs(Document); }

		public Page PageCreate(Rect mediaBox)
		{
			var page = new PdfPage(Document);
			page.MediaBox = new PdfRectangle(new XPoint(mediaBox.x1, mediaBox.y1), new XPoint(mediaBox.x2, mediaBox.y2));
			return new Page(this, page);
		}

		public void PagePushBack(Page page) { Document.Pages.Add(page.PdfPage); }
	}

	public class Page
	{
		internal readonly PDFDoc Doc;
		internal readonly PdfPage PdfPage;

		internal Page(PDFDoc doc, PdfPage page)
		{
			Doc = doc;
			PdfPage = page;
		}

		public Obj GetSDFObj() { return new Obj(PdfPage); }
	}

	/// <summary>An image XObject: the picture's pixels as 8-bit RGB.</summary>
	public class Image
	{
		internal readonly PdfDictionary XObject;
		internal readonly string FileName;

		private Image(PdfDictionary xObject, string fileName)
		{
			XObject = xObject;
			FileName = fileName;
		}

		public static Image Create(Doc doc, string filename)
		{
			using (var bitmap = new System.Drawing.Bitmap(filename))
			{
				var pixels = new byte[bitmap.Width * bitmap.Height * 3];
				var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				var row = new byte[data.Stride];
				for (int y = 0; y < bitmap.Height; y++)
				{
					System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
					for (int x = 0; x < bitmap.Width; x++)
					{
						int target = (y * bitmap.Width + x) * 3;
						pixels[target] = row[x * 4 + 2];
						pixels[target + 1] = row[x * 4 + 1];
						pixels[target + 2] = row[x * 4];
					}
				}
				bitmap.UnlockBits(data);
				var xObject = doc.Indirect(new PdfDictionary(doc.Document));
				xObject.Elements["/Type"] = new PdfName("/XObject");
				xObject.Elements["/Subtype"] = new PdfName("/Image");
				xObject.Elements["/Width"] = new PdfInteger(bitmap.Width);
				xObject.Elements["/Height"] = new PdfInteger(bitmap.Height);
				xObject.Elements["/ColorSpace"] = new PdfName("/DeviceRGB");
				xObject.Elements["/BitsPerComponent"] = new PdfInteger(8);
				xObject.CreateStream(pixels);
				return new Image(xObject, filename);
			}
		}
	}

	/// <summary>A font: one of the standard ones, or a TrueType font of this machine.</summary>
	public class Font
	{
		public enum StandardType1Font
		{
			e_times_roman = 0
		}

		private readonly string family;
		private readonly XPdfFontOptions options;

		private Font(string family, XPdfFontOptions options)
		{
			this.family = family;
			this.options = options;
		}

		internal XFont At(double size) { return new XFont(family, size, XFontStyleEx.Regular, options); }

		public static Font Create(Doc doc, StandardType1Font type)
		{
			// The type argument is ignored in this stub, and the Times New Roman face goes through
			// PDFsharp as a TrueType font. PDFNet's standard Type 1 fonts are referred to by name,
			// not built from a system font file.
			return new Font("Times New Roman", new XPdfFontOptions(PdfFontEncoding.WinAnsi));
		}

		/// <summary>Embedded as Unicode (CID) text; the size is given where the text begins.</summary>
		public static Font CreateCIDTrueTypeFont(Doc doc, System.Drawing.Font font, bool embed, bool subset)
		{
			// The embed and subset arguments are ignored in this stub, so PDFsharp alone decides
			// how the font is stored.
			return new Font(font.FontFamily.Name, new XPdfFontOptions(PdfFontEncoding.Unicode));
		}
	}

	public class ColorSpace
	{
		public static ColorSpace CreateDeviceRGB() { return new ColorSpace(); }
	}

	public class ColorPt
	{
		internal readonly double Red, Green, Blue;

		public ColorPt(double red, double green, double blue)
		{
			Red = red;
			Green = green;
			Blue = blue;
		}
	}

	public class GState
	{
		internal double Leading;
		internal double LineWidth = 1;
		internal ColorPt StrokeColor = new ColorPt(0, 0, 0);

		public void SetLeading(double leading) { Leading = leading; }
		/// <summary>
		/// This has an empty body in this stub: stroke colour is always written with the RG
		/// (DeviceRGB) operator, whereas PDFNet sets the graphics state's stroke colour space.
		/// </summary>
		public void SetStrokeColorSpace(ColorSpace space) { }
		public void SetStrokeColor(ColorPt color) { StrokeColor = color; }
		public void SetLineWidth(double width) { LineWidth = width; }
	}

	/// <summary>What an ElementBuilder made: an image, a text begin, run or end, or a path.</summary>
	public class Element
	{
		internal enum Kind { Image, TextBegin, TextRun, TextEnd, Path }

		internal Kind Type;
		internal Image Image;
		internal double X, Y, Width, Height;
		internal Font Font;
		internal double FontSize;
		internal string Text;
		internal List<XPoint> Points;
		internal bool Fill, Stroke;
		private readonly GState gState = new GState();

		public GState GetGState() { return gState; }
		public void SetPathFill(bool fill) { Fill = fill; }
		public void SetPathStroke(bool stroke) { Stroke = stroke; }

		/// <summary>Places a text run: only the translation of the matrix is used.</summary>
		public void SetTextMatrix(double a, double b, double c, double d, double h, double v)
		{
			X = h;
			Y = v;
		}

		/// <summary>The run's box at its position, measured with its font.</summary>
		public void GetBBox(Rect rect)
		{
			XSize size = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards).MeasureString(Text, Font.At(FontSize));
			rect.x1 = X;
			rect.y1 = Y;
			rect.x2 = X + size.Width;
			rect.y2 = Y + size.Height;
		}
	}

	public class ElementBuilder
	{
		private Font font;
		private double fontSize;
		private List<XPoint> path;

		public Element CreateImage(Image image, double x, double y, double width, double height)
		{
			return new Element { Type = Element.Kind.Image, Image = image, X = x, Y = y, Width = width, Height = height };
		}

		public Element CreateTextBegin(Font font, double fontSize)
		{
			this.font = font;
			this.fontSize = fontSize;
			return new Element { Type = Element.Kind.TextBegin, Font = font, FontSize = fontSize };
		}

		public Element CreateUnicodeTextRun(string text)
		{
			return new Element { Type = Element.Kind.TextRun, Font = font, FontSize = fontSize, Text = text };
		}

		public Element CreateTextEnd() { return new Element { Type = Element.Kind.TextEnd }; }

		public void PathBegin() { path = new List<XPoint>(); }
		public void MoveTo(double x, double y) { path.Add(new XPoint(x, y)); }
		public void LineTo(double x, double y) { path.Add(new XPoint(x, y)); }
		public void ClosePath() { path.Add(path[0]); }
		public Element PathEnd() { return new Element { Type = Element.Kind.Path, Points = path }; }
	}

	/// <summary>
	/// Writes elements into a page's content (appended, in page coordinates) or into a new form
	/// stream of the document, which End returns.
	/// </summary>
	public class ElementWriter
	{
		private Page page;
		private Doc doc;
		private readonly List<Element> elements = new List<Element>();

		public void Begin(Page page)
		{
			this.page = page;
			doc = page.Doc;
			elements.Clear();
		}

		public void Begin(Doc doc)
		{
			page = null;
			this.doc = doc;
			elements.Clear();
		}

		public void WriteElement(Element element) { elements.Add(element); }
		public void WritePlacedElement(Element element) { elements.Add(element); }

		public Obj End()
		{
			var content = new StringBuilder();
			var xObjects = new PdfDictionary();
			foreach (Element element in elements)
			{
				if (element.Type == Element.Kind.Image)
				{
					string name = doc.NextResourceName("Im");
					xObjects.Elements[name] = element.Image.XObject.Reference;
					content.Append("q ").Append(Number(element.Width)).Append(" 0 0 ").Append(Number(element.Height)).Append(' ')
						.Append(Number(element.X)).Append(' ').Append(Number(element.Y)).Append(" cm ").Append(name).Append(" Do Q\n");
				}
				else if (element.Type == Element.Kind.Path)
				{
					var state = element.GetGState();
					content.Append("q ").Append(Number(state.LineWidth)).Append(" w ")
						.Append(Number(state.StrokeColor.Red)).Append(' ').Append(Number(state.StrokeColor.Green)).Append(' ').Append(Number(state.StrokeColor.Blue)).Append(" RG ");
					for (int i = 0; i < element.Points.Count; i++)
					{
						content.Append(Number(element.Points[i].X)).Append(' ').Append(Number(element.Points[i].Y)).Append(i == 0 ? " m " : " l ");
					}
					content.Append(element.Fill && element.Stroke ? "B" : element.Fill ? "f" : element.Stroke ? "S" : "n").Append(" Q\n");
				}
			}

			if (page == null)
			{
				var form = doc.Indirect(new PdfDictionary(doc.Document));
				form.Elements["/Type"] = new PdfName("/XObject");
				var resources = new PdfDictionary();
				resources.Elements["/XObject"] = xObjects;
				form.Elements["/Resources"] = resources;
				form.CreateStream(Encoding.ASCII.GetBytes(content.ToString()));
				return new Obj(form);
			}

			if (content.Length > 0)
			{
				var resources = page.PdfPage.Elements.GetDictionary("/Resources") ?? new PdfDictionary();
				page.PdfPage.Elements["/Resources"] = resources;
				var pageXObjects = resources.Elements.GetDictionary("/XObject");
				if (pageXObjects == null)
				{
					resources.Elements["/XObject"] = pageXObjects = new PdfDictionary();
				}
				foreach (var key in xObjects.Elements.Keys)
				{
					pageXObjects.Elements[key] = xObjects.Elements[key];
				}
				page.PdfPage.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes(content.ToString()));
			}

			// Text goes through PDFsharp, which embeds the fonts; its y axis runs downwards.
			var runs = elements.Where(e => e.Type == Element.Kind.TextRun).ToList();
			if (runs.Count > 0)
			{
				using (var graphics = XGraphics.FromPdfPage(page.PdfPage, XGraphicsPdfPageOptions.Append))
				{
					foreach (Element run in runs)
					{
						// Runs are always drawn in black in this stub, ignoring the element's
						// graphics state, whereas PDFNet paints text with the state's fill colour.
						graphics.DrawString(run.Text, run.Font.At(run.FontSize), XBrushes.Black, run.X, page.PdfPage.Height.Point - run.Y);
					}
				}
			}
			return null;
		}

		private static string Number(double value)
		{
			return value.ToString("0.####", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// PDFsharp finds no fonts of its own off Windows: every face comes from the machine's
	/// DejaVu fonts (fontconfig's default), serif for the Times family, or the first TrueType font found.
	/// </summary>
	internal class SystemFontResolver : IFontResolver
	{
		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			return new FontResolverInfo(familyName.StartsWith("Times", StringComparison.OrdinalIgnoreCase) ? "DejaVuSerif.ttf" : "DejaVuSans.ttf");
		}

		public byte[] GetFont(string faceName)
		{
			const string fonts = "/usr/share/fonts";
			string file = Directory.GetFiles(fonts, faceName, SearchOption.AllDirectories).FirstOrDefault()
				?? Directory.GetFiles(fonts, "*.ttf", SearchOption.AllDirectories).First();
			return File.ReadAllBytes(file);
		}
	}
}
