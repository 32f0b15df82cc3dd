/*
 * Reads an XML layout description and writes a PDF through PDFBuilder, adding U3D files, 3D views,
 * images and text to pages. Main works in two passes. First it builds a ViewTemplate from every
 * /document/u3d/view element, keyed by id and tied to the U3D context that PDFBuilder.addU3DFile
 * returns. Then it turns each /document/page into a U3DPageElement tree through the recursive
 * parse method. View elements look up templates by ref, so every u3d section is loaded before any
 * page. The static tables filled by init map paper names and units to PDF points, and they must be
 * filled before getPaperSize is used.
 */
using System.Xml;
using System.Collections.Generic;
using System;
using pdftron;
using pdftron.PDF;
using pdftron.SDF;
using pdftron.Common;

namespace com.GalbeRel.u3d.pdf
{
    class PDFGen
    {
        /// <summary>
        /// Maps a lower-case paper name to a portrait page rectangle in points, with its origin at
        /// 0,0 so that x2 is the width and y2 is the height; filled by init.
        /// </summary>
        static Dictionary<String, Rect> paperToRect = new Dictionary<String, Rect>();
        /// <summary>
        /// Maps a unit name to ten times its points-per-unit factor, e.g. "mm" maps to
        /// 28.346456664; filled by init.
        /// </summary>
        static Dictionary<String, double> unitsTo72thOfInch = new Dictionary<String, double>();
        /// <summary>
        /// Points per millimetre (72 / 25.4): a length in mm times this gives PDF points, e.g. 210
        /// mm is about 595.28.
        /// </summary>
        public readonly static double mmTo72thOfInch = 2.8346456664;
        public readonly static double inchTo72thOfInch = 72;

        /// <summary>
        /// Fills both lookup tables. Dictionary.Add throws on a duplicate key, so a second call
        /// would fail, and getPaperSize finds nothing until this has run.
        /// </summary>
        private static void init()
        {
            unitsTo72thOfInch.Add("mm", mmTo72thOfInch * 10);
            unitsTo72thOfInch.Add("inch", inchTo72thOfInch * 10);

            // ISO A series, given in millimetres and converted to points; e.g. a4 spans 0,0 to
            // about 595.28 x 841.89.
            paperToRect.Add("a0", new Rect(0, 0, 841 * mmTo72thOfInch, 1189 * mmTo72thOfInch));
            paperToRect.Add("a1", new Rect(0, 0, 594 * mmTo72thOfInch, 841 * mmTo72thOfInch));
            paperToRect.Add("a2", new Rect(0, 0, 420 * mmTo72thOfInch, 594 * mmTo72thOfInch));
            paperToRect.Add("a3", new Rect(0, 0, 297 * mmTo72thOfInch, 420 * mmTo72thOfInch));
            paperToRect.Add("a4", new Rect(0, 0, 210 * mmTo72thOfInch, 297 * mmTo72thOfInch));
            paperToRect.Add("a5", new Rect(0, 0, 148 * mmTo72thOfInch, 210 * mmTo72thOfInch));
            paperToRect.Add("a6", new Rect(0, 0, 105 * mmTo72thOfInch, 148 * mmTo72thOfInch));
            paperToRect.Add("a7", new Rect(0, 0, 74 * mmTo72thOfInch, 105 * mmTo72thOfInch));
            paperToRect.Add("a8", new Rect(0, 0, 52 * mmTo72thOfInch, 74 * mmTo72thOfInch));
            paperToRect.Add("a9", new Rect(0, 0, 37 * mmTo72thOfInch, 52 * mmTo72thOfInch));
            paperToRect.Add("a10", new Rect(0, 0, 26 * mmTo72thOfInch, 37 * mmTo72thOfInch));

            paperToRect.Add("b0", new Rect(0, 0, 1000 * mmTo72thOfInch, 1414 * mmTo72thOfInch));
            paperToRect.Add("b1", new Rect(0, 0, 707 * mmTo72thOfInch, 1000 * mmTo72thOfInch));
            paperToRect.Add("b2", new Rect(0, 0, 500 * mmTo72thOfInch, 707 * mmTo72thOfInch));
            paperToRect.Add("b3", new Rect(0, 0, 353 * mmTo72thOfInch, 500 * mmTo72thOfInch));
            paperToRect.Add("b4", new Rect(0, 0, 250 * mmTo72thOfInch, 353 * mmTo72thOfInch));
            paperToRect.Add("b5", new Rect(0, 0, 176 * mmTo72thOfInch, 250 * mmTo72thOfInch));
            paperToRect.Add("b6", new Rect(0, 0, 125 * mmTo72thOfInch, 176 * mmTo72thOfInch));
            paperToRect.Add("b7", new Rect(0, 0, 88 * mmTo72thOfInch, 125 * mmTo72thOfInch));
            paperToRect.Add("b8", new Rect(0, 0, 62 * mmTo72thOfInch, 88 * mmTo72thOfInch));
            paperToRect.Add("b9", new Rect(0, 0, 44 * mmTo72thOfInch, 62 * mmTo72thOfInch));
            paperToRect.Add("b10", new Rect(0, 0, 31 * mmTo72thOfInch, 44 * mmTo72thOfInch));

            paperToRect.Add("c0", new Rect(0, 0, 917 * mmTo72thOfInch, 1297 * mmTo72thOfInch));
            paperToRect.Add("c1", new Rect(0, 0, 648 * mmTo72thOfInch, 917 * mmTo72thOfInch));
            paperToRect.Add("c2", new Rect(0, 0, 458 * mmTo72thOfInch, 648 * mmTo72thOfInch));
            paperToRect.Add("c3", new Rect(0, 0, 324 * mmTo72thOfInch, 458 * mmTo72thOfInch));
            paperToRect.Add("c4", new Rect(0, 0, 229 * mmTo72thOfInch, 324 * mmTo72thOfInch));
            paperToRect.Add("c5", new Rect(0, 0, 162 * mmTo72thOfInch, 229 * mmTo72thOfInch));
            paperToRect.Add("c6", new Rect(0, 0, 114 * mmTo72thOfInch, 162 * mmTo72thOfInch));
            paperToRect.Add("c7", new Rect(0, 0, 81 * mmTo72thOfInch, 114 * mmTo72thOfInch));
            paperToRect.Add("c8", new Rect(0, 0, 57 * mmTo72thOfInch, 81 * mmTo72thOfInch));
            paperToRect.Add("c9", new Rect(0, 0, 40 * mmTo72thOfInch, 57 * mmTo72thOfInch));
            paperToRect.Add("c10", new Rect(0, 0, 28 * mmTo72thOfInch, 40 * mmTo72thOfInch));

            // US sizes are given in inches, so letter is 612 x 792 points and legal is 612 x 1008.
            paperToRect.Add("letter", new Rect(0, 0, 8.5 * inchTo72thOfInch, 11 * inchTo72thOfInch));
            paperToRect.Add("legal", new Rect(0, 0, 8.5 * inchTo72thOfInch, 14 * inchTo72thOfInch));
        }

        /// <summary>
        /// Looks up a paper name case-insensitively, because the keys are stored in lower case, so
        /// "A4" and "a4" both match; throws ArgumentException for a name not in the table.
        /// </summary>
        public static Rect getPaperSize(String sizeString)
        {
            if (sizeString == null)
            {
                throw new ArgumentNullException("sizeString");
            }
            Rect size;
            // For a missing key TryGetValue leaves size at its default, and the next check reports
            // that as an unknown paper name.
            paperToRect.TryGetValue(sizeString.ToLowerInvariant(), out size);
            if ((object)size == null)
            {
                throw new ArgumentException("unknown paper size \"" + sizeString + "\"");
            }

            return size;
        }


        /// <summary>
        /// Recursively turns one layout XML node into a page element. Every element except page
        /// needs a location attribute, which becomes its layout constraint. Page and container
        /// elements recurse over their child nodes, passing the same template map down. It logs to
        /// standard error and returns null for nodes whose Attributes is null, such as text or
        /// comment nodes, and for element names it does not handle. Other malformed input throws
        /// ArgumentException.
        /// </summary>
        private static U3DPageElement parse(XmlNode elementNode, Dictionary<String, ViewTemplate> viewIdToViewTemplate)
        {
            if (elementNode == null)
            {
                throw new ArgumentNullException("elementNode");
            }
            if (elementNode.Attributes == null)
            {
                Console.Error.WriteLine("Unknown element node " + elementNode.Name);
                return null;
            }
            // Insets default to zero for every element except a page.
            Rect insets = new Rect(0, 0, 0, 0);
            String layoutConstraint = "";
            if (!elementNode.Name.Equals("page"))
            {
                if (elementNode.Attributes["location"] == null)
                {
                    throw new ArgumentException("elementNode has no location. " + elementNode.OuterXml);
                }
                layoutConstraint = elementNode.Attributes["location"].Value;
            }
            else
            {
                // pages have an inherant inset of 25 pixels on each side
                insets = new Rect(25, 25, 25, 25);
            }
            // An explicit insets attribute replaces all four defaults, including a page's 25. The
            // order is left,bottom,right,top into x1,y1,x2,y2, so "10,5,10,5" gives x1=10, y1=5,
            // x2=10, y2=5.
            if (elementNode.Attributes["insets"] != null)
            {
                string insetString = elementNode.Attributes["insets"].Value;
                String[] insetsStringA = insetString.Split(',');
                if (insetsStringA.Length != 4)
                {
                    throw new ArgumentException("elementNode insets cannot be parsed as \"left,bottom,right,top\" " + elementNode.OuterXml);
                }
                try
                {
                    // With the invariant culture the decimal separator is always '.', whatever the
                    // machine's locale.
                    insets.x1 = double.Parse(insetsStringA[0], System.Globalization.CultureInfo.InvariantCulture);
                    insets.y1 = double.Parse(insetsStringA[1], System.Globalization.CultureInfo.InvariantCulture);
                    insets.x2 = double.Parse(insetsStringA[2], System.Globalization.CultureInfo.InvariantCulture);
                    insets.y2 = double.Parse(insetsStringA[3], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    throw new ArgumentException("elementNode insets cannot be parsed as doubles \"left,bottom,right,top\" " + elementNode.OuterXml, e);
                }
            }
            if (elementNode.Name.Equals("image"))
            {
                if (elementNode.Attributes["src"] == null)
                {
                    throw new ArgumentException("image has no src. " + elementNode.OuterXml);
                }
                if (elementNode.Attributes["width"] == null)
                {
                    throw new ArgumentException("image has no width. " + elementNode.OuterXml);
                }
                if (elementNode.Attributes["height"] == null)
                {
                    throw new ArgumentException("image has no height. " + elementNode.OuterXml);
                }
                U3DImage image = new U3DImage();
                image.imageFile = elementNode.Attributes["src"].Value;
                // Width and height must be whole numbers: "12.5" fails int.Parse and is rethrown
                // as an ArgumentException that includes the element's XML.
                try
                {
                    image.width = int.Parse(elementNode.Attributes["width"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    image.height = int.Parse(elementNode.Attributes["height"].Value, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    throw new ArgumentException("could not parse width and height for image " + elementNode.OuterXml, e);
                }
                
                image.layoutConstraint = layoutConstraint;
                image.insets = insets;

                return image;
            }
            else if (elementNode.Name.Equals("container") || elementNode.Name.Equals("page"))
            {
                // Container and page both become a U3DContainerElement. A page differs only in
                // having an empty layout constraint and the 25-point default insets.
                if (elementNode.Attributes["layout"] == null)
                {
                    throw new ArgumentException("container has no layout. " + elementNode.OuterXml);
                }
                String layout = elementNode.Attributes["layout"].Value;
                U3DContainerElement container = new U3DContainerElement(layout);

                container.layoutConstraint = layoutConstraint;
                container.insets = insets;

                // ChildNodes also holds text and comment nodes. parse returns null for those, and
                // that null is passed to Add as it is.
                foreach (XmlNode childElementNode in elementNode.ChildNodes)
                {
                    container.Add(parse(childElementNode, viewIdToViewTemplate));
                }

                return container;
            }
            else if (elementNode.Name.Equals("view"))
            {
                if (elementNode.Attributes["ref"] == null)
                {
                    throw new ArgumentException("view has no ref. " + elementNode.OuterXml);
                }
                if (elementNode.Attributes["name"] == null)
                {
                    throw new ArgumentException("view has no name. " + elementNode.OuterXml);
                }
                String id = elementNode.Attributes["ref"].Value;

                String viewName = elementNode.Attributes["name"].Value;

                ViewTemplate vt;
                // The ref must match the id of a view declared under a u3d element; Main collects
                // those before it parses any page.
                viewIdToViewTemplate.TryGetValue(id, out vt);
                if (vt == null)
                {
                    throw new ArgumentException("view ref refers to non-existent view " + elementNode.OuterXml);
                }
                // Zero stands for scale="auto". ViewDefinition's location setter replaces it with
                // a fitted scale once the view is placed.
                double scale = 0;

                if (elementNode.Attributes["scale"] == null)
                {
                    throw new ArgumentException("view has no scale. " + elementNode.OuterXml);
                }
                String scaleString = elementNode.Attributes["scale"].Value;
                if (!scaleString.Equals("auto"))
                {
                    try
                    {
                        scale = double.Parse(scaleString, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        throw new ArgumentException("view could not parse scale. " + elementNode.OuterXml, e);
                    }
                }

                String renderMode = "solid";
                if (elementNode.Attributes["renderMode"] != null)
                {
                    renderMode = elementNode.Attributes["renderMode"].Value;
                }

                // createViewDefinition also registers the new definition with the template's U3D
                // context, so each view element parsed adds one view there, even when two elements
                // share a ref.
                ViewDefinition def = vt.createViewDefinition(viewName, scale, layoutConstraint, renderMode);
                def.insets = insets;

                return def;
            }
            else if (elementNode.Name.Equals("text"))
            {
                U3DText text = new U3DText();
                
                text.insets = insets;
                text.layoutConstraint = layoutConstraint;
                // InnerText joins the text of all descendants, so any markup inside the element is
                // flattened to plain text.
                text.textString = elementNode.InnerText;
                text.align = "left";
                if (elementNode.Attributes["halign"] != null)
                {
                    text.align = elementNode.Attributes["halign"].Value;
                }
                // Without an insets attribute, text gets a bottom inset (y1) of 6 instead of zero;
                // with one, the parsed values stay.
                if (elementNode.Attributes["insets"] == null)
                {
                    text.insets = new Rect(0, 6, 0, 0);
                }
                // Without a font attribute, font is not assigned here.
                if (elementNode.Attributes["font"] != null)
                {
                    text.font = elementNode.Attributes["font"].Value;
                }
                
                return text;
            }

            // Reached only for element names other than image, container, page, view and text.
            Console.Error.WriteLine("Unknown element node " + elementNode.Name);
            return null;
        }


        /// <param name="args">the command line arguments: input XML file, output PDF file</param>
        [STAThread]
        static void Main(String[] args)
        {
            try
            {
                // PDFNet is initialised before the builder is used, and init then fills the paper
                // and unit tables.
                PDFNet.Initialize();
                init();

                // args[0] is the input XML file. If it is missing, the resulting
                // IndexOutOfRangeException is caught below like any other failure.
                XmlTextReader reader = new XmlTextReader(new System.IO.FileStream(args[0], System.IO.FileMode.Open,
                                                                             System.IO.FileAccess.Read));
                // With no resolver set, external DTDs and entities that the input references are
                // not fetched.
                reader.XmlResolver = null;
                reader.MoveToContent();

                XmlDocument xmlDoc = new XmlDocument();

                xmlDoc.Load(reader);

                PDFBuilder builder = new PDFBuilder();

                Dictionary<String, ViewTemplate> viewIdToViewTemplate = new Dictionary<String, ViewTemplate>();
                
				// First pass: all view templates are built before any page is parsed, because a
				// page's view elements refer to them by id. The absolute path only matches if the
				// root element is named document.
				foreach (XmlNode u3dNode in xmlDoc.DocumentElement.SelectNodes("/document/u3d"))
				{
					// Every view under this u3d element shares the context returned for its src
					// file.
					PDFBuilder.U3DContext context = builder.addU3DFile(u3dNode.Attributes["src"].Value);

					XmlNodeList viewNodes = u3dNode.SelectNodes("./view");
					foreach (XmlNode viewNode in viewNodes)
					{
						XmlNode cameraNode = viewNode["camera"];
						if (cameraNode == null)
						{
							throw new System.ArgumentException("view contains no camera. " + viewNode.OuterXml);
						}
						ViewTemplate definition = new ViewTemplate();
						if (viewNode.Attributes["width"] == null)
						{
							throw new System.ArgumentException("view contains no width. " + viewNode.OuterXml);
						}
						if (viewNode.Attributes["height"] == null)
						{
							throw new System.ArgumentException("view contains no height. " + viewNode.OuterXml);
						}
						// These parses are not wrapped, so a malformed number escapes as a
						// FormatException to the outer catch.
						definition.width = double.Parse(viewNode.Attributes["width"].Value, System.Globalization.CultureInfo.InvariantCulture);
						definition.height = double.Parse(viewNode.Attributes["height"].Value, System.Globalization.CultureInfo.InvariantCulture);
						definition.u3dContext = context;
						
						// A camera needs x, eyeDir, eyePt and up as child elements, each read into
						// a Vector3, plus eyeDist and type as attributes.
						if (cameraNode["x"] == null)
						{
							throw new System.ArgumentException("camera contains no x. " + cameraNode.OuterXml);
						}

						if (cameraNode["eyeDir"] == null)
						{
							throw new System.ArgumentException("camera contains no eyeDir. " + cameraNode.OuterXml);
						}

						if (cameraNode["eyePt"] == null)
						{
							throw new System.ArgumentException("camera contains no eyePt. " + cameraNode.OuterXml);
						}

						if (cameraNode["up"] == null)
						{
							throw new System.ArgumentException("camera contains no up. " + cameraNode.OuterXml);
						}

						definition.x = new Vector3(cameraNode["x"]);

						// galberel uses eyeDir looking backwards but u3d expects eyeDir looking forwards
						definition.eyeDir = new Vector3(cameraNode["eyeDir"]).inverseInPlace();

						definition.eyePt = new Vector3(cameraNode["eyePt"]);

						definition.up = new Vector3(cameraNode["up"]);

						if (cameraNode.Attributes["eyeDist"] == null)
						{
							throw new System.ArgumentException("camera contains no eyeDist. " + cameraNode.OuterXml);
						}

						try
						{
							definition.eyeDist = double.Parse(cameraNode.Attributes["eyeDist"].Value, System.Globalization.CultureInfo.InvariantCulture);
						}
						catch (Exception)
						{
							throw new System.ArgumentException("camera could not parse eyeDist" + cameraNode.OuterXml);
						}


						if (cameraNode.Attributes["type"] == null)
						{
							throw new System.ArgumentException("camera contains no type. " + cameraNode.OuterXml);
						}
						// Only "perspective", in any letter case, gives a perspective camera. Any
						// other type value leaves perspective false and fov unset.
						definition.perspective = cameraNode.Attributes["type"].Value.Equals("perspective", System.StringComparison.OrdinalIgnoreCase);

						if (definition.perspective)
						{
							// A perspective camera must give field-of-view as an attribute.
							if (cameraNode.Attributes["field-of-view"] == null)
							{
								throw new System.ArgumentException("perspective camera contains no field-of-view. " + cameraNode.OuterXml);
							}

							try
							{
								definition.fov = double.Parse(cameraNode.Attributes["field-of-view"].Value, System.Globalization.CultureInfo.InvariantCulture);
							}
							catch (Exception)
							{
								throw new System.ArgumentException("camera could not parse field-of-view" + cameraNode.OuterXml);
							}
						}

						// Visibility is optional. Each ./node child adds its nodeName attribute to
						// visibleNodes, in document order.
						XmlNode visibilityNode = viewNode["visibility"];
						if (visibilityNode != null)
						{
							foreach (XmlNode visibleNode in visibilityNode.SelectNodes("./node"))
							{
								definition.visibleNodes.Add(visibleNode.Attributes["nodeName"].Value);
							}
						}

						if (viewNode.Attributes["id"] == null)
						{
							throw new System.ArgumentException("view contains no id. " + viewNode.OuterXml);
						}
						// Dictionary.Add throws on a repeated id, so view ids must be unique
						// across all u3d elements. The id is checked only after the rest of the
						// view has been read.
						viewIdToViewTemplate.Add(viewNode.Attributes["id"].Value, definition);
					}
				}
                // Second pass: each page must have paper and orientation attributes, which go to
                // addPage together with the element tree built by parse.
                foreach (XmlNode pageNode in xmlDoc.DocumentElement.SelectNodes("/document/page"))
                {
                    if (pageNode.Attributes["paper"] == null)
                    {
                        throw new System.ArgumentException("page has no paper attribute. " + pageNode.OuterXml);
                    }
                    if (pageNode.Attributes["orientation"] == null)
                    {
                        throw new System.ArgumentException("page has no orientation attribute. " + pageNode.OuterXml);
                    }

                    U3DPageElement element = parse(pageNode, viewIdToViewTemplate);                    
                    builder.addPage(pageNode.Attributes["paper"].Value, pageNode.Attributes["orientation"].Value, element);
                }

                // args[1] names the output PDF file.
                builder.toPDF(args[1]);

                PDFNet.Terminate();
            }
            catch (Exception e)
            {
                // Any exception from reading, parsing or writing ends here: it is printed to
                // standard error and the process exits with code 1.
                Console.Error.WriteLine(e);
                Environment.Exit(1);
            }
        }
    }
}
