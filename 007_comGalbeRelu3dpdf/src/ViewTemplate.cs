/*
 * Holds the camera settings and size read from one u3d view element, and creates ViewDefinition
 * objects that point back to it. Each call to createViewDefinition checks its arguments, builds a
 * definition and registers it with u3dContext, so u3dContext must be set before the first call.
 * Several definitions can share one template.
 */
using System;
using System.Collections.Generic;
namespace com.GalbeRel.u3d.pdf
{
    public class ViewTemplate
    {
        public PDFBuilder.U3DContext u3dContext;

        public List<String> visibleNodes = new List<String>();
        public bool perspective;
        public double eyeDist;
        public double fov;
        public Vector3 x;

        public Vector3 eyePt;
        public Vector3 eyeDir;
        public Vector3 up;

        /// <summary>
        /// Width and height are in millimetres; ViewDefinition converts them to points with
        /// PDFGen.mmTo72thOfInch.
        /// </summary>
        public double width;
        public double height;

        public ViewDefinition createViewDefinition(String name, double scale, String layoutConstraint, String renderMode)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // A scale of zero is allowed and means auto-fit; only infinite and NaN values are
            // rejected here.
            if (double.IsInfinity(scale))
            {
                throw new ArgumentOutOfRangeException("scale is infinity");
            }
            if (double.IsNaN(scale))
            {
                throw new ArgumentOutOfRangeException("scale is Nan");
            }
            if (layoutConstraint == null)
            {
                throw new ArgumentNullException("layoutConstraint");
            }
            if (renderMode == null)
            {
                throw new ArgumentNullException("renderMode");
            }
            ViewDefinition vd = new ViewDefinition();
            vd.viewTemplate = this;
            vd.name = name;
            vd.scale = scale;
            vd.layoutConstraint = layoutConstraint;
            vd.renderMode = renderMode;

            u3dContext.addView(vd);

            return vd;
        }
    }
}
