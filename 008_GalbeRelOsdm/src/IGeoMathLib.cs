#pragma warning disable 1591

namespace GalbeRel.Osdm
{
   using System;
   using System.ComponentModel;
   using System.Runtime.InteropServices;

   /// <summary>
   /// Interface pointer to the geometric Math Library.
   /// </summary>
   [ComVisible(true), Guid ("612D87AB-3544-4df6-AB7D-7C5B856F9D8E")]
   [Description ("A collection library functions for calculations with geometric entities.")]
   public interface IGeoMathLib
   {
      /// <summary>
      /// Calculate the minimal distance between a set of faces1 and a set of faces2.
      /// </summary>
      [Description("Calculate the minimal distance between a set of faces1 and a set of faces2.")]
      FaceFaceClearance CalcFaceSetFaceSetClearance ( 
         IFace[] faces1, ITransform3D faces1_transform, 
         IFace[] faces2, ITransform3D faces2_transform,
         double cap_distance);
      /// <summary>
      /// Calculate the clearance of each face-face pair between two set of faces.
      /// </summary>
      [Description("Calculate the clearance of each face-face pair between two set of faces.")]
      FaceFaceClearance[] CalcFaceSetFaceSetClearanceSet ( 
         IFace[] faces1, ITransform3D faces1_transform, 
         IFace[] faces2, ITransform3D faces2_transform,
                                                 double cap_distance);
      /// <summary>
      /// Calculate the minimal distance between a set of edges and a set of faces.
      /// </summary>
      [Description("Calculate the minimal distance between a set of edges and a set of faces.")]
      EdgeFaceClearance CalcEdgeSetFaceSetClearance ( 
         IEdge[] edges, ITransform3D edges_transform, 
         IFace[] faces, ITransform3D faces_transform,
         double cap_distance);
      /// <summary>
      /// Calculate the clearance of each edge-face pair from a set of edges and a set of faces.
      /// </summary>
      [Description("Calculate the clearance of each edge-face pair from a set of edges and a set of faces.")]
      EdgeFaceClearance[] CalcEdgeSetFaceSetClearanceSet(
         IEdge[] edges, ITransform3D edges_transform, 
         IFace[] faces, ITransform3D faces_transform,
         double cap_distance);
      /// <summary>
      /// Calculate the minimal distance between a set of edges1 and a set of edges2.
      /// </summary>
      [Description("Calculate the minimal distance between a set of edges1 and a set of edges2.")]
      EdgeEdgeClearance CalcEdgeSetEdgeSetClearance ( 
         IEdge[] edges1, ITransform3D edges1_transform, 
         IEdge[] edges2, ITransform3D edges2_transform,
         double cap_distance);
      /// <summary>
      /// Calculate the clearance of each edge-edge pair between two set of edges.
      /// </summary>
      [Description("Calculate the clearance of each edge-edge pair between two set of edges.")]
      EdgeEdgeClearance[] CalcEdgeSetEdgeSetClearanceSet ( 
         IEdge[] edges1, ITransform3D edges1_transform, 
         IEdge[] edges2, ITransform3D edges2_transform,
          double cap_distance);
      /// <summary>
      /// Calculate the clearance of each loop-loop pair in a given set of 2D loops.
      /// </summary>
      [Description("Calculate the clearance of each loop-loop pair in a given set of 2D loops.")]
      Loop2Loop2Clearance[] CalcLoop2DSetClearanceSet (
         ILoop2D[] loops, ITransform3D loops_transform,
                                               double cap_distance);
      /// <summary>
      /// Calculate the minimal distance between a curve and a set of faces.
      /// </summary>
      [Description("Calculate the minimal distance between a curve and a set of faces.")]
      CurveFaceClearance CalcCurveFaceSetClearance ( 
         ICurve cv, ITransform3D cv_transform, 
         IFace[] faces, ITransform3D faces_transform,
         double cap_distance);
      /// <summary>
      /// Calculate the clearance of each curve-face pair, where the face is from a set of faces.
      /// </summary>
      [Description("Calculate the clearance of each curve-face pair, where the face is from a set of faces.")]
      CurveFaceClearance[] CalcCurveFaceSetClearanceSet(
         ICurve cv, ITransform3D cv_transform, 
         IFace[] faces, ITransform3D faces_transform,
         double cap_distance);
      /// <summary>
      /// Calculate the minimal distance between a set of loops and the faces references by the features.
      /// </summary>
      [Description("Calculate the minimal distance between a set of loops and the faces references by the features.")]
      EdgeFaceClearance CalcLoopFeatureClearance ( 
         ILoop[] loops, ITransform3D loop_transform, 
         System.Collections.IEnumerable features, ITransform3D feature_transform,
         double cap_distance);
      /// <summary>
      /// Calculate the minimal distance between two curves.
      /// </summary>
      [Description("Calculate the minimal distance between two curves.")]
      CurveCurveClearance CalcCurveCurveClearance ( 
         ICurve curve1, ITransform3D curve1_transform, IEdge curve1_edge,
         ICurve curve2, ITransform3D curve2_transform, IEdge curve2_edge,
          double cap_distance);
      /// <summary>
      /// Calculate the minimal distance between a curve and a surface.
      /// </summary>
      [Description("Calculate the minimal distance between a curve and a surface.")]
      CurveSurfaceClearance CalcCurveSurfaceClearance ( 
         ICurve cv, ITransform3D curve_transform, IEdge curve_edge,
         ISurface sf, ITransform3D surface_transform, IFace surface_face,
         double cap_distance);
      /// <summary>
      /// Calculate the minimal distance between two surfaces.
      /// </summary>
      [Description("Calculate the minimal distance between two surfaces.")]
      SurfaceSurfaceClearance CalcSurfaceSurfaceClearance ( 
         ISurface surface1, ITransform3D surface1_transform, IFace surface1_face,
         ISurface surface2, ITransform3D surface2_transform, IFace surface2_face,
         double cap_distance);
   }
}
