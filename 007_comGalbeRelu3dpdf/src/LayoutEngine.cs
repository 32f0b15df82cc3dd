/*
 * Positions child page elements inside a rectangle in PDF user space, where y grows upward. A
 * LayoutEngine pairs two operations: getPreferredSize reports how much room a list of children
 * wants, and layout writes a location Rect onto each child. AbsoluteLayout places each child at an
 * integer "x,y" offset from the lower-left corner of the given space. BorderLayout carves the
 * space edge by edge. U3DContainerElement owns a list of children and one engine picked by name,
 * and it hands its own location to that engine, so its location must be set before its layout is
 * called.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;

using pdftron.PDF;
using Point = System.Drawing.Point;

namespace com.GalbeRel.u3d.pdf
{
    /// <summary>
    /// Implements a layout strategy by which a page element's contents are laid out.
    /// </summary>
    public abstract class LayoutEngine
    {
        /// <summary>
        /// Layout the elements w/r/t \p availableSpace
        /// </summary>
        public abstract void layout(List<U3DPageElement> elements, Rect availableSpace);

        /// <summary>
        /// Returns what size would be prefered w/r/t \p availableSpace
        /// </summary>
        public abstract Size getPreferredSize(List<U3DPageElement> elements, Rect availableSpace);
    }

    /// <summary>
    /// Layout elements in an absolute fashion with respect to the
    /// containing elements origin.
    /// 
    /// Layout constraints should be strings in the form "x,y" 
    /// which will denote the x and y placement of an element
    /// within the containing element.
    /// </summary>
    public class AbsoluteLayout : LayoutEngine
    {
        /// <summary>
        /// Each child gets a box at its parsed offset from the lower-left corner of availableSpace.
        /// The box is sized by the child's own preferred size and is not clipped to the space, and
        /// insets are not read. For example, a space starting at (10,20), the constraint "5,7" and
        /// a preferred size of 100x50 give Rect(15,27,115,77).
        /// </summary>
        public override void layout(List<U3DPageElement> elements, Rect availableSpace)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            if (availableSpace == null)
                throw new ArgumentNullException("availableSpace");

            foreach (U3DPageElement e in elements)
            {
                if (e == null)
                    throw new ArgumentException("elements contains a null element");

                // The child is measured against the whole space, not against what earlier siblings
                // left over, so positions alone decide whether boxes overlap.
                Size preferedSize = e.getPreferredSize(availableSpace);
                Point location = parseLocation(e.layoutConstraint, availableSpace);
                e.location =
                    new Rect(availableSpace.x1 + location.X, availableSpace.y1 + location.Y,
                    availableSpace.x1 + location.X + preferedSize.Width, availableSpace.y1 + location.Y + preferedSize.Height);

                // Diagnostic trace written for each placed child.
                Console.WriteLine("Layout " + e + " to " + ToString(e.location));
            }
        }

        /// <summary>
        /// This is an overload taking a Rect, not an override of Object.ToString. It formats the
        /// four corners for the trace output and accepts null.
        /// </summary>
        public String ToString(Rect rect)
        {
            if (rect == null)
                return "RECT(null)";

            return "RECT(" + rect.x1 + " , " + rect.y1 + " , " + rect.x2 + " , " + rect.y2 + ")";
        }


        /// <summary>
        /// Turns a constraint such as "5,7" or "-3, 12" into a Point, because int.Parse with
        /// default styles accepts surrounding spaces and a sign. The constraint must be a string,
        /// otherwise the cast throws InvalidCastException. Anything that does not split into
        /// exactly two parts, such as "5" or "1,2,3", throws ArgumentException.
        /// </summary>
        Point parseLocation(object constraint, Rect availableSpace)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            String[] split = ((String)constraint).Split(',');
            if (split.Length != 2)
                throw new ArgumentException("constraint for absolute layout is not of form \"width,height\" --> " + constraint);

            Point widthHeight;
            try
            {
                // Both parts are parsed with the invariant culture, so a decimal such as "1.5" is
                // rejected rather than rounded. The parse error is kept as the inner exception.
                widthHeight = new Point(int.Parse(split[0], CultureInfo.InvariantCulture), Int32.Parse(split[1], CultureInfo.InvariantCulture));
            }
            catch (Exception exp)
            {
                throw new ArgumentException( "constraint for absolute layout could not be parsed as doubles in the form \"width,height\" --> " + constraint, exp );
            }

            return widthHeight;
        }

        /// <summary>
        /// Returns what size would be prefered w/r/t \p availableSpace
        /// </summary>
        public override Size getPreferredSize( List<U3DPageElement> elements, Rect availableSpace)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");

            // The result is the extent from the origin to the farthest child edge, starting at
            // 0x0, so an empty list gives 0x0. For a child at "0,0" sized 100x50 and one at
            // "80,30" sized 40x40, the width is max(100, 80+40) = 120 and the height is max(50,
            // 30+40) = 70.
            Size preferedSize = new Size();
            foreach (U3DPageElement element in elements)
            {
                if (element == null)
                    throw new ArgumentException("elements contains null element");

                Size childPreferredSize = element.getPreferredSize(availableSpace);
                Point childLocation = parseLocation(element.layoutConstraint, availableSpace);

                preferedSize.Width = Math.Max(childPreferredSize.Width + childLocation.X, preferedSize.Width);
                preferedSize.Height = Math.Max(childPreferredSize.Height + childLocation.Y, preferedSize.Height);
            }

            return preferedSize;
        }

    }

    /// <summary>
    /// Layout of elements Top, Bottom, Left, Right, Center
    /// 
    /// All element's are attempted to be laid out according
    /// their getPreferredSize() result.
    /// 
    /// Element's layout constraint should be set to one among
    /// "top", "bottom", "left", "right", "center"
    /// </summary>
    public class BorderLayout : LayoutEngine
    {
        /// <summary>
        /// Returns element with layout constraint \p constraint
        /// </summary>
        U3DPageElement getElement(List<U3DPageElement> elements, Object constraint)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            // A linear scan that returns the first match, so a second element with the same
            // constraint is never placed. The comparison is case-sensitive string equality, and a
            // null entry anywhere before the match throws.
            foreach (U3DPageElement element in elements)
            {
                if (element == null)
                    throw new ArgumentException("elements contains null element");

                if (constraint.Equals(element.layoutConstraint))
                    return element;
            }

            // Null means no child carries this constraint; layout and getPreferredSize then skip
            // that region.
            return null;
        }

        /// <summary>
        /// Clamps each dimension to the available rectangle, truncating the Rect's double width and
        /// height to int. A preferred 300x100 in a space 200 wide and 500 high becomes 200x100. The
        /// clamp uses the whole remaining space, not the space minus insets.
        /// </summary>
        Size restrictPreferredSize(Size prefSize, Rect avail)
        {
            if (avail == null)
                throw new ArgumentNullException("avail");

            Size newSize = new Size(Math.Min((int)avail.Width(), prefSize.Width),
                Math.Min((int)avail.Height(), prefSize.Height));

            return newSize;
        }

        /// <summary>
        /// Returns what size would be prefered w/r/t \p availableSpace
        /// </summary>
        public override Size getPreferredSize( List<U3DPageElement> elements, Rect availableSpace)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");

            // Top and bottom stack above and below a middle row of left, center and right, each
            // with its insets; this gives the smallest size that holds them all.
            Size minSize = new Size(0, 0);
            int middleWidth = 0;
            int middleHeight = 0;

            U3DPageElement e = null;
            // Every child is measured against the same availableSpace, unlike layout, which
            // measures each child against the space left by earlier regions. Each child found must
            // have non-null insets.
            if ((e = getElement(elements, "top")) != null)
            {
                Size s = e.getPreferredSize(availableSpace);
                minSize.Height += (int)(s.Height + e.insets.y1 + e.insets.y2);
                minSize.Width = Math.Max(minSize.Width, (int)(s.Width + e.insets.x1 + e.insets.x2));
            }
            if ((e = getElement(elements, "bottom")) != null)
            {
                Size s = e.getPreferredSize(availableSpace);
                minSize.Height += (int)(s.Height + e.insets.y1 + e.insets.y2);
                minSize.Width = Math.Max(minSize.Width, (int)(s.Width + e.insets.x1 + e.insets.x2));
            }
            if ((e = getElement(elements, "left")) != null)
            {
                Size s = e.getPreferredSize(availableSpace);
                middleWidth += (int)(s.Width + e.insets.x1 + e.insets.x2);
                middleHeight = Math.Max(middleHeight, (int)(s.Height + e.insets.y1 + e.insets.y2));
            }
            if ((e = getElement(elements, "right")) != null)
            {
                Size s = e.getPreferredSize(availableSpace);
                middleWidth += (int)(s.Width + e.insets.x1 + e.insets.x2);
                middleHeight = Math.Max(middleHeight, (int)(s.Height + e.insets.y1 + e.insets.y2));
            }
            if ((e = getElement(elements, "center")) != null)
            {
                Size s = e.getPreferredSize(availableSpace);
                middleWidth += (int)(s.Width + e.insets.x1 + e.insets.x2);
                middleHeight = Math.Max(middleHeight, (int)(s.Height + e.insets.y1 + e.insets.y2));
            }

            // Example: top 200x20, bottom 100x10, left 50x300 and center 400x200, all with zero
            // insets. The middle row is 450 wide and 300 high, so the result is max(200,100,450) =
            // 450 by 20+10+300 = 330.
            minSize.Width = Math.Max(minSize.Width, middleWidth);
            minSize.Height += middleHeight;

            return minSize;
        }

        /// <summary>
        /// The same Rect formatter as in AbsoluteLayout, used by the top-region trace.
        /// </summary>
        public String ToString(Rect rect)
        {
            if (rect == null)
                return "RECT(null)";

            return "RECT(" + rect.x1 + " , " + rect.y1 + " , " + rect.x2 + " , " + rect.y2 + ")";
        }


        /// <summary>
        /// Regions are filled in a fixed order: top, bottom, right, left, center. Each takes a band
        /// from spaceLeft and passes the rest on, so top and bottom span the full width while left
        /// and right span only the height between them. A preferred size decides only the depth of
        /// a band, and the other dimension stretches to fill the band. Moving a block changes which
        /// regions get the corners.
        /// </summary>
        public override void layout( List<U3DPageElement> elements, Rect origAvailableSpace )
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            if (origAvailableSpace == null)
                throw new ArgumentNullException("origAvailableSpace");

            U3DPageElement currentElement = null;

            // remainingSpace, we'll eventually use this to retrive the left over space
            // which will be allocated to the defaultLayout (center)
            // Any unused space in the other layouts will simply not be used
            Rect spaceLeft = new Rect( origAvailableSpace.x1, origAvailableSpace.y1,origAvailableSpace.x2,origAvailableSpace.y2 );

            // Top
            if ((currentElement = getElement(elements, "top")) != null)
            {
                Rect insets = currentElement.insets;

                // Measured against the current remaining space, then clamped to it.
                Size preferredSize = currentElement.getPreferredSize( spaceLeft );

                preferredSize = restrictPreferredSize(preferredSize, spaceLeft);

                // Trace output only; it does not affect the layout.
                Console.WriteLine("Pref Size for " + currentElement + " = " + preferredSize);
                Console.WriteLine("Insets for " + currentElement + " = " + ToString(insets));
                Console.WriteLine("Available space before " + currentElement + " = " + ToString(spaceLeft));

                // y grows upward, so the top band hangs from spaceLeft.y2. insets.y2 is the gap to
                // the top edge, the box is exactly the clamped height tall, and its width
                // stretches between the horizontal insets. With space (0,0,600,800), a preferred
                // height of 50 and all insets 5, this gives (5,745,595,795).
                currentElement.location =
                    new Rect(spaceLeft.x1 + insets.x1, spaceLeft.y2  - (preferredSize.Height + insets.y2), 
                        spaceLeft.x2 - insets.x2, 
                        spaceLeft.y2  - insets.y2);

                // The space consumed is the clamped height plus both vertical insets. In the
                // example above, spaceLeft shrinks to (0,0,600,740), which leaves insets.y1 clear
                // under the box.
                Console.WriteLine("Location for " + currentElement + " = " + ToString(currentElement.location));
                                                
                // RemainingSpace, reduce by occupied space
                spaceLeft = new Rect( spaceLeft.x1, spaceLeft.y1, spaceLeft.x2, 
                    spaceLeft.y2  - (preferredSize.Height + insets.y1 + insets.y2));
                    
                Console.WriteLine("Remaining Available space after " + currentElement + " = " + ToString(spaceLeft));
            }

            // Bottom
            if ((currentElement = getElement(elements, "bottom")) != null)
            {
                Rect insets = currentElement.insets;

                Size preferredSize = currentElement.getPreferredSize( spaceLeft );
                preferredSize = this.restrictPreferredSize(preferredSize, spaceLeft);

                // The bottom band sits on spaceLeft.y1 raised by insets.y1, again spanning the
                // full width between the horizontal insets.
                currentElement.location =
                    new Rect(spaceLeft.x1 + insets.x1, spaceLeft.y1 + insets.y1, spaceLeft.x2 - insets.x2,
                    spaceLeft.y1 + preferredSize.Height + insets.y1);

                // spaceLeft.y1 moves up by the height plus both vertical insets, so right and left
                // see only the strip between top and bottom.
                spaceLeft = new Rect( spaceLeft.x1,spaceLeft.y1 + preferredSize.Height + insets.y1 + insets.y2,spaceLeft.x2,spaceLeft.y2);
            }

            // Right
            if ((currentElement = getElement(elements, "right")) != null)
            {
                Rect insets = currentElement.insets;

                Size preferredSize = currentElement.getPreferredSize( spaceLeft );
                preferredSize = this.restrictPreferredSize(preferredSize, spaceLeft);

                // The right band is anchored to spaceLeft.x2 and spans the full remaining height
                // between the vertical insets; spaceLeft.x2 then moves left by the width plus both
                // horizontal insets. With spaceLeft (0,60,600,740), a width of 100 and insets of
                // 5, the box is (495,65,595,735) and spaceLeft becomes (0,60,490,740).
                currentElement.location = new Rect(spaceLeft.x2 - preferredSize.Width - insets.x2, spaceLeft.y1 + insets.y1,
                    spaceLeft.x2  - insets.x2, spaceLeft.y2 - insets.y2);

                spaceLeft = new Rect( spaceLeft.x1,spaceLeft.y1,spaceLeft.x2 - preferredSize.Width - insets.x1 - insets.x2,spaceLeft.y2);
            }

            // Left
            if ((currentElement = getElement(elements, "left")) != null)
            {
                Rect insets = currentElement.insets;

                Size preferredSize = currentElement.getPreferredSize( spaceLeft );
                preferredSize = this.restrictPreferredSize(preferredSize, spaceLeft);

                // The left band mirrors the right one, anchored at spaceLeft.x1 plus insets.x1,
                // and afterwards spaceLeft.x1 moves right by the width plus both horizontal
                // insets.
                currentElement.location = new Rect(spaceLeft.x1 + insets.x1, spaceLeft.y1 + insets.y1,
                    spaceLeft.x1 + preferredSize.Width + insets.x1, 
                    spaceLeft.y2  - insets.y2);

                spaceLeft = new Rect( spaceLeft.x1 + preferredSize.Width + insets.x1 + insets.x2,spaceLeft.y1,spaceLeft.x2,spaceLeft.y2 );
            }

            // Center
            if ((currentElement = getElement(elements, "center")) != null)
            {
                Rect insets = currentElement.insets;

                // The center's preferred size is never asked for. It takes whatever spaceLeft
                // holds after the other regions, minus its own insets.
                currentElement.location =
                    new Rect(spaceLeft.x1 + insets.x1, spaceLeft.y1 + insets.y1, spaceLeft.x2 - insets.x2, 
                    spaceLeft.y2 - insets.y2);
            }
        }
    }

    /// <summary>
    /// A page element comprising child page elements, laid out
    /// by the layout engine named at construction ("absolute" or "border").
    /// </summary>
    public class U3DContainerElement : U3DPageElement
    {
        /// <summary>
        /// Chosen once in the constructor and never replaced.
        /// </summary>
        LayoutEngine layoutEngine;
        /// <summary>
        /// Children in insertion order. AbsoluteLayout places them in this order, while
        /// BorderLayout looks them up by constraint.
        /// </summary>
        List<U3DPageElement> viewports = new List<U3DPageElement>();

        /// <summary>
        /// Names are matched case-sensitively, so "Border" or "ABSOLUTE" throw ArgumentException,
        /// and a null name throws ArgumentNullException.
        /// </summary>
        public U3DContainerElement(String layout)
        {
            if (layout == null)
                throw new ArgumentNullException("layout");

            switch (layout)
            {
                case "absolute":
                    layoutEngine = new AbsoluteLayout();
                    break;
                case "border":
                    layoutEngine = new BorderLayout();
                    break;
                default:
                    throw new ArgumentException("unknown layout type --> \"" + layout + "\"");
            }
        }

        /// <summary>
        /// Accumulates the preferred size of inner elements w/r/t the available space
        /// </summary>
        public override Size getPreferredSize(Rect availableSpace)
        {
            // Delegates entirely to the engine, so a nested container is sized by whatever its own
            // engine computes for its children.
            return layoutEngine.getPreferredSize(viewports, availableSpace);
        }

        /// <summary>
        /// Adds \p element to layout within this container
        /// </summary>
        public void Add(U3DPageElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            viewports.Add(element);
        }

        /// <summary>
        /// Returns the list field itself, so callers that add or remove entries change what the
        /// next layout places.
        /// </summary>
        public List<U3DPageElement> getContents()
        {
            return viewports;
        }

        /// <summary>
        /// Performs layout on child elements with respect to 
        /// this location of this element 
        /// </summary>
        public void layout()
        {
            // Lays out direct children only; nested containers are reached through U3DPage.layout,
            // which calls this before descending. Both engines throw ArgumentNullException while
            // location is still null.
            layoutEngine.layout(viewports, location);
        }

    }
}
