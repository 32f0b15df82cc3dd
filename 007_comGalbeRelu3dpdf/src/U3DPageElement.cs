/*
 * Base type for everything a page can hold. Each element has a layout constraint read by its
 * parent's engine, a location set by layout, and insets used as left, bottom, right and top
 * margins. Text and images report fixed preferred sizes.
 */
using System;
using System.Drawing;

using pdftron.PDF;

namespace com.GalbeRel.u3d.pdf
{
    public abstract class U3DPageElement
    {
        public object layoutConstraint;
        private Rect mLocation;
        public Rect insets;

        public abstract Size getPreferredSize(Rect availableSpace);

        public virtual Rect location
        {
            get { return mLocation; }
            set { mLocation = value; }
        }
    }

    /// <summary>
    /// Holds text
    /// </summary>
    public class U3DText : U3DPageElement
    {
        public String textString;
        public String align;    // right || center || left
        public String font;

        public override Size getPreferredSize(Rect availableSize)
        {
            // A rough estimate of 12 units per character and 12 high, so "Hello" asks for 60x12; a
            // null textString throws.
            return new Size(textString.Length * 12, 12);
        }

        public override String ToString()
        {
            return "U3DText:[" + textString + "]";
        }
    }

    /// <summary>
    /// Holds an image
    /// </summary>
    public class U3DImage : U3DPageElement
    {
        public String imageFile;
        public int width;
        public int height;

        public override Size getPreferredSize(Rect availableSize)
        {
            return new Size(width, height);
        }
    }
}
