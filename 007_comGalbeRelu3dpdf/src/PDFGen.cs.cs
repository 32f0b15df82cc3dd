/*
 * Assembles a PDF with embedded U3D 3D artwork from laid-out pages, using the PDFTron SDK.
 * PDFBuilder collects U3DContext objects, each wrapping one U3D file and its views, and U3DPage
 * objects, each holding a paper name, an orientation and a tree of page elements. Saving runs
 * three passes in a fixed order. First every page computes its element locations, then every
 * context writes its U3D stream and view array into the document, and then every page emits
 * images, text and 3D annotations that point back at those streams. The finished document is saved
 * linearized to memory and written to the given file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Drawing;
using pdftron.PDF;
using pdftron.SDF;
using com.GalbeRel.u3d.pdf;
using Image = pdftron.PDF.Image;
using Font = pdftron.PDF.Font;

namespace com.GalbeRel.u3d.pdf
{
    public class PDFBuilder
    {
        /// <summary>
        /// Both lists keep insertion order, which becomes the order in which streams are embedded
        /// and pages appear in the output.
        /// </summary>
        List<U3DContext> u3dContexts = new List<U3DContext>();
        List<U3DPage> pages = new List<U3DPage>();

        public PDFBuilder()
        {

        }

        /// <summary>
        /// Adds the 3D data contained within the u3d file called \p fileName
        /// </summary>
        public U3DContext addU3DFile(String fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            // The file name is only stored here. The file is read when toPDF runs, so it must
            // still exist at save time.
            U3DContext context = new U3DContext(fileName);
            u3dContexts.Add(context);

            return context;
        }

        /// <summary>
        /// One U3D file plus the views that look at it. Several 3D annotations can share its single
        /// embedded stream.
        /// </summary>
        public class U3DContext
        {
            String u3dFile;
            List<ViewDefinition> views = new List<ViewDefinition>();
            /// <summary>
            /// Set by toPDF and null until then. Every 3D annotation that shows one of this
            /// context's views reads it.
            /// </summary>
            public Obj u3d_data_dict;

            public U3DContext(String u3dFile)
            {
                if (u3dFile == null)
                    throw new ArgumentNullException("u3dFile");

                this.u3dFile = u3dFile;
            }

            public void addView(ViewDefinition view)
            {
                if (view == null)
                    throw new ArgumentNullException("view");

                // The index is the view's position in the VA array that toPDF builds, and the
                // annotation's 3DV entry selects a view by it. The first view added gets 0, the
                // second 1, and so on.
                view.index = views.Count;
                views.Add(view);
            }

            /// <summary>
            /// Reads the whole U3D file into an indirect stream tagged Subtype U3D. It then
            /// attaches a VA array with one view dictionary per added view, in addView order.
            /// Calling it twice creates a second stream and replaces u3d_data_dict.
            /// </summary>
            public void toPDF(Doc doc)
            {
                if (doc == null)
                    throw new ArgumentNullException("doc");

                Obj VAdict = Obj.CreateArray();

                FileStream data = new FileStream(u3dFile, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(data);
                // ReadBytes takes the stream length cast to int, so the entire file is held in
                // memory at once.
                byte[] fileData = reader.ReadBytes((int)reader.BaseStream.Length);

                // load U3D file
                u3d_data_dict = doc.CreateIndirectStream(fileData);
                u3d_data_dict.Put("Subtype", Obj.CreateName("U3D"));

                foreach (ViewDefinition view in views)
                {
                    Obj viewDict = Obj.CreateDict();
                    // The view name serves as both the external and the internal name.
                    viewDict.Put("XN", Obj.CreateString(view.name));
                    viewDict.Put("IN", Obj.CreateString(view.name));
                    // MS M tells the viewer to take the camera from the C2W matrix below. CO holds
                    // the template's eyeDist as the distance to the center of orbit.
                    viewDict.Put("MS", Obj.CreateName("M"));
                    viewDict.Put("CO", Obj.CreateNumber(view.viewTemplate.eyeDist));
                    // Twelve numbers in a fixed order: the x axis, the up vector, the eye
                    // direction and then the eye point, each as x, y, z. Reordering them changes
                    // the camera.
                    Obj q2 = Obj.CreateArray();
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.x.x));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.x.y));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.x.z));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.up.x));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.up.y));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.up.z));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.eyeDir.x));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.eyeDir.y));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.eyeDir.z));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.eyePt.x));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.eyePt.y));
                    q2.PushBack(Obj.CreateNumber(view.viewTemplate.eyePt.z));
                    viewDict.Put("C2W", q2);
                    Obj projDict = Obj.CreateDict();
                    // Perspective views store a field of view and orthographic ones store a scale.
                    // For a view scale of 2, OS is 0.5 times PDFGen.mmTo72thOfInch.
                    if (view.viewTemplate.perspective)
                    {
                        projDict.Put("Subtype", Obj.CreateName("P"));
                        projDict.Put("FOV", Obj.CreateNumber(view.viewTemplate.fov));
                    }
                    else
                    {
                        projDict.Put("Subtype", Obj.CreateName("O"));
                        projDict.Put("OS", Obj.CreateNumber((1 / view.scale) * PDFGen.mmTo72thOfInch));
                    }
                    viewDict.Put("P", projDict);
                    VAdict.PushBack(viewDict);
                }
                u3d_data_dict.Put("VA", VAdict);
            }

        }

        /// <summary>
        /// Creates a page built upon the layout of elements and their layout manager
        /// </summary>
        public U3DPage addPage(String paper, String orientation, U3DPageElement pageElement)
        {
            if (paper == null)
                throw new ArgumentNullException("paper");
            if (orientation == null)
                throw new ArgumentNullException("orientation");
            if (pageElement == null)
                throw new ArgumentNullException("pageElement");

            // The page is not laid out here; layout waits until the builder's toPDF runs.
            U3DPage page = new U3DPage(paper, orientation, pageElement);
            pages.Add(page);

            return page;
        }

        /// <summary>
        /// One output page. It holds the paper and orientation names and the root element, and it
        /// computes paperSize during layout.
        /// </summary>
        public class U3DPage
        {
            String paper;
            String orientation;
            U3DPageElement contents;
            /// <summary>
            /// Null until layout runs; toPDF(doc, defaultImage) creates the PDF page with it.
            /// </summary>
            Rect paperSize;

            public U3DPage(String paper, String orientation, U3DPageElement contents)
            {
                if (paper == null)
                    throw new ArgumentNullException("paper");
                if (orientation == null)
                    throw new ArgumentNullException("orientation");
                if (contents == null)
                    throw new ArgumentNullException("contents");

                this.paper = paper;
                this.orientation = orientation;
                this.contents = contents;
            }

            /// <summary>
            /// Computes relative layout (size and placement) of elements comprising the page's contents
            /// </summary>
            public void layout()
            {
                // Orientation names are matched case-sensitively. Any name other than the three
                // below leaves the paper as returned.
                paperSize = PDFGen.getPaperSize(paper);

                switch (orientation)
                {
                    case "portrait":
                        // no change, default is portrait
                        break;
                    case "landscape":
                        // Swapping the x and y of each corner turns a paper Rect (0,0,w,h) into
                        // (0,0,h,w).
                        paperSize = new Rect(paperSize.y1, paperSize.x1, paperSize.y2, paperSize.x2);
                        break;
                    case "auto":
                        // Measures the contents against the portrait paper and turns the page only
                        // when the preferred width exceeds the height. For example, 700x500 turns
                        // the page and 500x500 does not.
                        Size preferedSize = contents.getPreferredSize(paperSize);
                        if (preferedSize.Width > preferedSize.Height)
                            paperSize = new Rect(paperSize.y1, paperSize.x1, paperSize.y2, paperSize.x2);
                        break;
                }

                // The root box is the paper, measured from the origin and shrunk by the root's
                // insets. A 600 by 800 paper with insets of 10 gives (10,10,590,790). The root's
                // insets must be non-null.
                contents.location = new Rect(contents.insets.x1, contents.insets.y1,
                    paperSize.Width() - contents.insets.x2,
                    paperSize.Height() - contents.insets.y2);

                layout(contents);
            }

            /// <summary>
            /// Top-down recursion: each container places its children first, so a nested container
            /// already has its location when its own layout runs. Leaf elements need no work.
            /// </summary>
            public void layout(U3DPageElement element)
            {
                if (element == null)
                    throw new ArgumentNullException("element");

                if (element is U3DContainerElement)
                {
                    U3DContainerElement container = (U3DContainerElement)element;
                    container.layout();
                    foreach (U3DPageElement child in container.getContents())
                        layout(child);
                }
            }

            /// <summary>
            /// Emits one element onto the page, recursing through containers. Every element must
            /// already have a location from layout, otherwise InvalidOperationException is thrown.
            /// Types are tested in order, and any other type throws.
            /// </summary>
            void toPDF(U3DPageElement element, PDFDoc doc, Page page, Obj annots, Image defaultImage, Font font)
            {
                if (element == null)
                    throw new ArgumentNullException("element");
                if (doc == null)
                    throw new ArgumentNullException("doc");
                if (page == null)
                    throw new ArgumentNullException("page");
                if (annots == null)
                    throw new ArgumentNullException("annots");
                if (defaultImage == null)
                    throw new ArgumentNullException("defaultImage");
                if (font == null)
                    throw new ArgumentNullException("font");

                Rect loc = element.location;
                if (loc == null)
                    throw new InvalidOperationException("elements location is null");

                // This is ugly...but c# doesn't allow us to do the appropriate switch for explicit types
                if (element is U3DImage)
                {
                    U3DImage uimage = (U3DImage)element;

                    Console.WriteLine("Embedding image " + uimage.imageFile);

                    // Each image element loads its file anew. ElementWriter appends to the page's
                    // content, and the image is stretched to fill its location rather than drawn
                    // at its own width and height.
                    Image image = Image.Create((Doc)doc, uimage.imageFile);

                    ElementBuilder builder = new ElementBuilder();
                    ElementWriter writer = new ElementWriter();
                    writer.Begin(page);
                    writer.WritePlacedElement(builder.CreateImage(image, uimage.location.x1, uimage.location.y1,
                        uimage.location.Width(),
                        uimage.location.Height()));
                    writer.End();

                }
                else if (element is ViewDefinition)
                {
                    ViewDefinition view = (ViewDefinition)element;

                    // ViewDefinition elements become 3D annotations placed exactly at their
                    // location.
                    Create3DAnnotation(page, doc, annots, loc, (ViewDefinition)element, defaultImage);
                }
                else if (element is U3DText)
                {
                    String textString = ((U3DText)element).textString;
                    String align = ((U3DText)element).align;
                    String fontName = ((U3DText)element).font;

                    // Uses the page's default font unless the element names a font. In that case a
                    // CID TrueType font is built from that family at 12 points, for this element
                    // alone.
                    Font fontVar = font;
                    if (fontName != null)
                    {
                        System.Drawing.Font fontArg = new System.Drawing.Font(fontName, 12);
                        fontVar = Font.CreateCIDTrueTypeFont((Doc)doc, fontArg, false, true);
                    }

                    ElementBuilder builder = new ElementBuilder();
                    ElementWriter writer = new ElementWriter();
                    writer.Begin(page);
                    Element e = builder.CreateTextBegin(fontVar, 12);
                    writer.WriteElement(e);

                    // A leading of 15 is set on the run's graphics state, and the run is set in 12
                    // point.
                    Element text = builder.CreateUnicodeTextRun(textString);
                    text.GetGState().SetLeading(15);

                    double x = element.location.x1, y = element.location.y1;
                    // Only "center" shifts the text; every other value, including "right" and
                    // null, leaves it starting at location.x1. Centering measures the run's
                    // bounding box: a 200-wide location and an 80-wide run move x by 100 - 40 =
                    // 60.
                    switch (align)
                    {
                        case "center":
                            Rect bbox = new Rect();
                            text.GetBBox(bbox);
                            x += element.location.Width() / 2 - bbox.Width() / 2;
                            break;
                    }
                    // Identity scale with a translation, so the baseline starts at (x, y), where y
                    // is the bottom edge of the location.
                    text.SetTextMatrix(1, 0, 0, 1, x, y);
                    writer.WriteElement(text);
                    Element te = builder.CreateTextEnd();
                    writer.WriteElement(te);

                    writer.End();
                }
                else if (element is U3DContainerElement)
                {
                    U3DContainerElement container = (U3DContainerElement)element;

                    // Containers draw nothing themselves; only their children reach the page.
                    foreach (U3DPageElement e in container.getContents())
                        toPDF(e, doc, page, annots, defaultImage, font);
                } else
                    throw new InvalidOperationException("Unknown element cannot convert to PDF \"" + element.GetType() + "\"");
            }

            /// <summary>
            /// Writes the page: picks a default font, creates a page of paperSize, attaches an
            /// empty Annots array and emits the element tree. layout must have run first, because
            /// paperSize is null before that.
            /// </summary>
            public void toPDF(PDFDoc doc, Image defaultImage)
            {
                if (doc == null)
                    throw new ArgumentNullException("doc");
                if (defaultImage == null)
                    throw new ArgumentNullException("defaultImage");

                // Times Roman is kept if the Unicode-capable font cannot be created; the exception
                // is only logged.
                Font _font = Font.Create(doc, Font.StandardType1Font.e_times_roman);
                try
                {
                    System.Drawing.Font arialUnicode = new System.Drawing.Font("Arial Unicode MS", 12);
                    _font = Font.CreateCIDTrueTypeFont((Doc)doc, arialUnicode, false, true);
                }
                catch (Exception exp)
                {
                    Console.Error.WriteLine("Could not create Arial Unicode MS font defaultint to non unicode builtin font. " +
                        exp);
                }


                Page page = doc.PageCreate(paperSize);
                doc.PagePushBack(page);
                // An indirect array shared by every 3D annotation on this page, each of which
                // appends itself to it.
                Obj annots = doc.CreateIndirectArray();
                page.GetSDFObj().Put("Annots", annots);

                toPDF(contents, doc, page, annots, defaultImage, _font);
            }

            /// <summary>
            /// Strokes a black rectangle with a line width of 1, drawn one unit outside rect, onto
            /// the page content.
            /// </summary>
            void addFrame(Page page, Rect rect)
            {
                if (page == null)
                    throw new ArgumentNullException("page");
                if (rect == null)
                    throw new ArgumentNullException("rect");

                ElementBuilder too_large_eb = new ElementBuilder();
                too_large_eb.PathBegin();
                too_large_eb.MoveTo(rect.x1 - 1, rect.y1 - 1);
                too_large_eb.LineTo(rect.x2 + 1, rect.y1 - 1);
                too_large_eb.LineTo(rect.x2 + 1, rect.y2 + 1);
                too_large_eb.LineTo(rect.x1 - 1, rect.y2 + 1);
                too_large_eb.ClosePath();
                Element too_large = too_large_eb.PathEnd();
                too_large.SetPathFill(false);
                too_large.SetPathStroke(true);
                GState too_large_gs = too_large.GetGState();
                too_large_gs.SetStrokeColorSpace(ColorSpace.CreateDeviceRGB());
                too_large_gs.SetStrokeColor(new ColorPt(0, 0, 0));
                too_large_gs.SetLineWidth(1);

                ElementWriter writer = new ElementWriter();
                writer.Begin(page);
                writer.WritePlacedElement(too_large);
                writer.End();
            }

            /// <summary>
            /// Builds a 3D annotation covering link_3D_rect and pushes it onto the page's Annots
            /// array. The view's context must already have run toPDF, because 3DD takes its
            /// u3d_data_dict. 3DV picks the view by the index that addView gave it.
            /// </summary>
            void Create3DAnnotation(Page page, PDFDoc doc, Obj annots, Rect link_3D_rect, ViewDefinition viewDefinition, Image defaultImage)
            {
                if (page == null)
                    throw new ArgumentNullException("page");
                if (doc == null)
                    throw new ArgumentNullException("doc");
                if (annots == null)
                    throw new ArgumentNullException("annots");
                if (link_3D_rect == null)
                    throw new ArgumentNullException("link_3D_rect");
                if (viewDefinition == null)
                    throw new ArgumentNullException("viewDefinition");
                if (defaultImage == null)
                    throw new ArgumentNullException("defaultImage");

                Obj link_3D_annot = doc.CreateIndirectDict();
                link_3D_annot.Put("Subtype", Obj.CreateName("3D"));
                link_3D_annot.Put("Rect", Rect.CreateSDFRect(link_3D_rect));
                annots.PushBack(link_3D_annot);

                Obj A3 = Obj.CreateDict();
                link_3D_annot.Put("3DA", A3);
                // Activation PO activates the 3D artwork when the page is opened.
                A3.Put("A", Obj.CreateName("PO"));

                link_3D_annot.Put("3DD", viewDefinition.viewTemplate.u3dContext.u3d_data_dict);
                link_3D_annot.Put("3DV", Obj.CreateNumber(viewDefinition.index));

                // The normal appearance, shown before activation, is defaultImage stretched over
                // the annotation's size.
                Obj AP = Obj.CreateDict();
                link_3D_annot.Put("AP", AP);

                ElementBuilder eb = new ElementBuilder();
                ElementWriter writer = new ElementWriter();
                // Begin(doc) writes to a new standalone stream, returned by End, rather than to
                // page content. That stream is then tagged as a Form XObject with a BBox matching
                // the image, so it can serve as an appearance.
                writer.Begin(doc);
                writer.WritePlacedElement(eb.CreateImage(defaultImage, 0, 0, link_3D_rect.Width(), link_3D_rect.Height()));
                Obj imm = writer.End();

                imm.Put("Subtype", Obj.CreateName("Form"));
                imm.Put("BBox", Rect.CreateSDFRect(0, 0, link_3D_rect.Width(), link_3D_rect.Height()));
                AP.Put("N", imm);
            }

        }


        /// <summary>
        /// Builds the PDF and saves it as \p fileName
        /// </summary>
        public void toPDF(String fileName)
        {
            // Order matters here. Layout must come before page output because pages need paperSize
            // and locations. Contexts must be embedded before pages because annotations take each
            // context's u3d_data_dict.
            if (fileName == null)
                throw new ArgumentNullException("fileName is null");

            // instantiate the PDFDoc object
            PDFDoc doc = new PDFDoc();

            // set the viewer preferences to not scale the 3D artwork as it is placed
            Obj viewPrefs = doc.GetViewPrefs().GetSDFObj();
            // PrintScaling None asks viewers not to scale the page when printing.
            viewPrefs.Put("PrintScaling", Obj.CreateName("None"));

            // load our default image to use for annotation
            DirectoryInfo myDir = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory;
            String curDir = myDir.FullName;

            // default.jpg is looked up beside the executing assembly, not in the working
            // directory. It becomes the appearance of every 3D annotation.
            String defaultImageFile = curDir + "/default.jpg";
            Console.WriteLine("Loading preview image from " + defaultImageFile);
            Image defaultImage = Image.Create((Doc)doc, defaultImageFile);

            // work-out all layouts
            foreach (U3DPage page in pages)
            {
                page.layout();
            }

            // embed u3d contexts into pdf (each context is a data object holding a u3d file)
            foreach (U3DContext context in u3dContexts)
            {
                // Every context is embedded, even one whose views appear on no page.
                context.toPDF(doc);
            }

            // embed pages into pdf (which contains references to u3d artwork)
            foreach (U3DPage page in pages)
            {
                page.toPDF(doc, defaultImage);
            }

            // Save the PDF
            byte[] contentBuffer = new byte[1];
            int contentBufferSize = 1;
            // Saves linearized into memory; Save fills contentBuffer and its size through ref.
            doc.Save(ref contentBuffer, ref contentBufferSize, Doc.SaveOptions.e_linearized);

            // FileMode.Create overwrites any existing file with this name.
            FileStream pdfStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(pdfStream);
            writer.Write(contentBuffer);
            writer.Close();
        }


    }

}
