#pragma warning disable 1591

namespace GalbeRel.Osdm
{
   using System;
   using System.ComponentModel;
   using System.Runtime.InteropServices;

   /// <summary>
   /// Interface pointer to the Modeler.
   /// </summary>
   [ComVisible (true), Guid ("EEFF28A7-3CC5-4a86-9E82-D5D29BAB6FAC")]
   [Description ("Modeler interface in GalbeRel Modeling.")]
   public interface IModeler
   {
      /// <summary>
      /// Creates a temporary line object
      /// </summary>
      [Description("Creates a temporary line object")]
      ILine CreateILine(double x1, double y1, double z1, double x2, double y2, double z2);

      /// <summary>
      /// Creates a temporary circle object
      /// </summary>
      [Description("Creates a temporary circle object")]
      ICircle CreateICircle(double cen_x, double cen_y, double cen_z, 
         double nor_x, double nor_y, double nor_z, double rad);
      /// <summary>
      /// Creates a temporary plane object
      /// </summary>
      [Description("Creates a temporary plane object")]
      IPlane CreateIPlane(double x, double y, double z, double nor_x, double nor_y, double nor_z);
      /// <summary>
      /// Creates a temporary cylinder object
      /// </summary>
      [Description("Creates a temporary cylinder object")]
      ICylinder CreateICylinder(double cen_x, double cen_y, double cen_z, 
         double dir_x, double dir_y, double dir_z,double rad);
      /// <summary>
      /// Creates a temporary edge object
      /// </summary>
      [Description("Creates a temporary edge object")]
      IEdge CreateLinearIEdge(double x1, double y1, double z1, double x2, double y2, double z2);
      /// <summary>
      /// Creates a temporary edge object
      /// </summary>
      [Description("Creates a temporary edge object")]
      IEdge CreateIEdge(ICurve crv, double u_low, double u_high);
      /// <summary>
      /// Creates a temporary face object
      /// </summary>
      [Description("Creates a temporary edge object")]
      IFace CreateIFace (ISurface sf, double u_low, double u_high, double v_low, double v_high);
      /// <summary>
      /// Creates a copy of an edge object
      /// </summary>
      [Description("Creates a copy of an edge object")]
      IEdge CopyIEdge (IEdge ed);
      /// <summary>
      /// Creates a copy of a face object
      /// </summary>
      [Description("Creates a copy of a face object")]
      IFace CopyIFace(IFace fc);
      /// <summary>
      /// Transform a curve.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      void TransformCurve(ICurve cv, ITransform3D tm);
      /// <summary>
      /// Transform a surface.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      void TransformSurface(ISurface sf, ITransform3D tm);
      /// <summary>
      /// Transform an edge.
      /// </summary>
      [Description("Transform a temporary edge.")]
      void TransformEdge(IEdge ed, ITransform3D tm);
      /// <summary>
      /// Transform a face.
      /// </summary>
      [Description("Transform a temporary face.")]
      void TransformFace(IFace fc, ITransform3D tm);
      /// <summary>
      /// Offset a face.
      /// </summary>
      [Description("Offset a temporary curve.")]
      void OffsetFace(IFace fc, double dist);

   }
}
