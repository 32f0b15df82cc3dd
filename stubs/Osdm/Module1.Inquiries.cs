// Stand-in for the CAD system's native side: the inquiries of values that the API reads back.
// Each returns what was set on the native object's record (its Values, or a vector's fields), or
// the type's default where nothing was set; a pointer with no record is an entity that is gone.
// A curve's and a surface's type come from the record's kind of geometry.
using System;
using GalbeRel.Internal;

internal partial class Module1
{
	/// <summary>Points, directions and radii of simple geometry are parts of its Params, which the modeler changes.</summary>
	private static unsafe CAPI_RESULT FromParams(void* entity, int start, int count, out double[] value)
	{
		double[] p;
		CAPI_RESULT result = NativeHeap.Inq(entity, "Params", out p);
		value = null;
		if (p != null && p.Length >= start + count)
		{
			value = new double[count];
			System.Array.Copy(p, start, value, 0, count);
		}
		return result;
	}

	internal static unsafe CAPI_RESULT CAPI_InqApplicationCurrentLanguage(CAPI_APPLICATION* entity, out string value)
	{
		return NativeHeap.Inq(entity, "CurrentLanguage", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeBehaviorOnCopy(CAPI_ATTRIBUTE* entity, out GalbeRel.Osdm.CopyBehavior value)
	{
		return NativeHeap.Inq(entity, "BehaviorOnCopy", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeBehaviorOnMerge(CAPI_ATTRIBUTE* entity, out GalbeRel.Osdm.MergeBehavior value)
	{
		return NativeHeap.Inq(entity, "BehaviorOnMerge", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeBehaviorOnSplit(CAPI_ATTRIBUTE* entity, out GalbeRel.Osdm.SplitBehavior value)
	{
		return NativeHeap.Inq(entity, "BehaviorOnSplit", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeBehaviorOnTransform(CAPI_ATTRIBUTE* entity, out GalbeRel.Osdm.TransformBehavior value)
	{
		return NativeHeap.Inq(entity, "BehaviorOnTransform", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeName(CAPI_ATTRIBUTE* entity, out string value)
	{
		return NativeHeap.Inq(entity, "Name", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributePersistence(CAPI_ATTRIBUTE* entity, out GalbeRel.Osdm.PersistenceBehavior value)
	{
		return NativeHeap.Inq(entity, "Persistence", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeParameterGetDoubleValue(CAPI_ATTRIBUTE_PARAMETER* entity, out double value)
	{
		return NativeHeap.Inq(entity, "DoubleValue", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeParameterGetIntegerValue(CAPI_ATTRIBUTE_PARAMETER* entity, out int value)
	{
		return NativeHeap.Inq(entity, "IntegerValue", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeParameterGetStringValue(CAPI_ATTRIBUTE_PARAMETER* entity, out string value)
	{
		return NativeHeap.Inq(entity, "StringValue", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeParameterGetVectorValue(CAPI_ATTRIBUTE_PARAMETER* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "VectorValue", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeParameterKeyName(CAPI_ATTRIBUTE_PARAMETER* entity, out string value)
	{
		return NativeHeap.Inq(entity, "KeyName", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DControlPoints(CAPI_BSPLINE_CV_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "ControlPoints", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DControlPoints2D(CAPI_BSPLINE_CV_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "ControlPoints2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DInqPeriod(CAPI_BSPLINE_CV_2D* entity, out double value)
	{
		return NativeHeap.Inq(entity, "InqPeriod", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DKnots(CAPI_BSPLINE_CV_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Knots", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DNumControlPoints(CAPI_BSPLINE_CV_2D* entity, out int value)
	{
		return NativeHeap.Inq(entity, "NumControlPoints", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DOrder(CAPI_BSPLINE_CV_2D* entity, out int value)
	{
		return NativeHeap.Inq(entity, "Order", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DPeriodic(CAPI_BSPLINE_CV_2D* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "Periodic", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DRational(CAPI_BSPLINE_CV_2D* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "Rational", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurve2DWeights(CAPI_BSPLINE_CV_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Weights", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceControlPoints(CAPI_BSPLINE_SF* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "ControlPoints", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceGeoType(CAPI_BSPLINE_SF* entity, out GalbeRel.Osdm.BSplineSurfaceType value)
	{
		return NativeHeap.Inq(entity, "GeoType", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceInqPeriod(CAPI_BSPLINE_SF* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqPeriod", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceNumControlPoints(CAPI_BSPLINE_SF* entity, out int[] value)
	{
		return NativeHeap.Inq(entity, "NumControlPoints", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceOrder(CAPI_BSPLINE_SF* entity, out int[] value)
	{
		return NativeHeap.Inq(entity, "Order", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfacePeriodic(CAPI_BSPLINE_SF* entity, out int[] value)
	{
		return NativeHeap.Inq(entity, "Periodic", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceRational(CAPI_BSPLINE_SF* entity, out int[] value)
	{
		return NativeHeap.Inq(entity, "Rational", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceRationalInU(CAPI_BSPLINE_SF* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "RationalInU", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceRationalInV(CAPI_BSPLINE_SF* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "RationalInV", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceUKnots(CAPI_BSPLINE_SF* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "UKnots", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceVKnots(CAPI_BSPLINE_SF* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "VKnots", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineSurfaceWeights(CAPI_BSPLINE_SF* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Weights", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBodyResolution(CAPI_BODY* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Resolution", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBodyType(CAPI_BODY* entity, out GalbeRel.Osdm.BodyType value)
	{
		return NativeHeap.Inq(entity, "Type", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCameraFieldOfView(CAPI_CAMERA* entity, out double value)
	{
		return NativeHeap.Inq(entity, "FieldOfView", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCameraPosition(CAPI_CAMERA* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Position", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCameraProjectionMode(CAPI_CAMERA* entity, out GalbeRel.Osdm.ProjectionType value)
	{
		return NativeHeap.Inq(entity, "ProjectionMode", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCameraReference(CAPI_CAMERA* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Reference", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCameraUpVector(CAPI_CAMERA* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "UpVector", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircleAxis(CAPI_CIRCLE* entity, out double[] value)
	{
		return FromParams(entity, 3, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircleCenter(CAPI_CIRCLE* entity, out double[] value)
	{
		return FromParams(entity, 0, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircleParams(CAPI_CIRCLE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircleRadius(CAPI_CIRCLE* entity, out double value)
	{
		double[] radius;
		CAPI_RESULT result = FromParams(entity, 6, 1, out radius);
		value = radius == null ? 0 : radius[0];
		return result;
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircle2DAxis(CAPI_CIRCLE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Axis", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircle2DCenter(CAPI_CIRCLE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Center", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircle2DCenter2D(CAPI_CIRCLE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Center2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircle2DOrientation(CAPI_CIRCLE_2D* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "Orientation", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircle2DParams(CAPI_CIRCLE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircle2DParams2D(CAPI_CIRCLE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCircle2DRadius(CAPI_CIRCLE_2D* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Radius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCoEdgeEdgeSense(CAPI_COEDGE* entity, out GalbeRel.Osdm.CoEdgeSense value)
	{
		return NativeHeap.Inq(entity, "EdgeSense", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqComponentInqLoadStatus(CAPI_COMPONENT* entity, out GalbeRel.Osdm.LoadStatus value)
	{
		return NativeHeap.Inq(entity, "InqLoadStatus", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqComponentIsSelective(CAPI_COMPONENT* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "IsSelective", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqComponentIsShared(CAPI_COMPONENT* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "IsShared", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqComponentName(CAPI_COMPONENT* entity, out string value)
	{
		return NativeHeap.Inq(entity, "Name", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurveControlPoints(CAPI_BSPLINE_CV* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "ControlPoints", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurveInqPeriod(CAPI_BSPLINE_CV* entity, out double value)
	{
		return NativeHeap.Inq(entity, "InqPeriod", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurveKnots(CAPI_BSPLINE_CV* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Knots", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurveNumControlPoints(CAPI_BSPLINE_CV* entity, out int value)
	{
		return NativeHeap.Inq(entity, "NumControlPoints", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurveOrder(CAPI_BSPLINE_CV* entity, out int value)
	{
		return NativeHeap.Inq(entity, "Order", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurvePeriodic(CAPI_BSPLINE_CV* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "Periodic", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurveRational(CAPI_BSPLINE_CV* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "Rational", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqBSplineCurveWeights(CAPI_BSPLINE_CV* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Weights", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCurveInqPeriod(CAPI_CURVE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "InqPeriod", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCurveType(CAPI_CURVE* entity, out GalbeRel.Osdm.CurveType value)
	{
		return GeometryType(entity, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCurve2DType2D(CAPI_CURVE_2D* entity, out GalbeRel.Osdm.Curve2DType value)
	{
		return NativeHeap.Inq(entity, "Type2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedCurveInqParameterization(CAPI_TRIMMED_CURVE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqParameterization", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedCurveInqPeriod(CAPI_TRIMMED_CURVE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "InqPeriod", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedCurveLength(CAPI_TRIMMED_CURVE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Length", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedCurveType(CAPI_TRIMMED_CURVE* entity, out GalbeRel.Osdm.CurveType value)
	{
		return NativeHeap.Inq(entity, "Type", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqFeatureName(CAPI_FEATURE* entity, out string value)
	{
		return NativeHeap.Inq(entity, "Name", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqConeAxis(CAPI_CONE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Axis", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqConeHalfAngle(CAPI_CONE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "HalfAngle", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqConeOrigin(CAPI_CONE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Origin", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqConeParams(CAPI_CONE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqConeRadius(CAPI_CONE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Radius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCylinderAxis(CAPI_CYLINDER* entity, out double[] value)
	{
		return FromParams(entity, 3, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCylinderOrigin(CAPI_CYLINDER* entity, out double[] value)
	{
		return FromParams(entity, 0, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCylinderParams(CAPI_CYLINDER* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqCylinderRadius(CAPI_CYLINDER* entity, out double value)
	{
		double[] radius;
		CAPI_RESULT result = FromParams(entity, 6, 1, out radius);
		value = radius == null ? 0 : radius[0];
		return result;
	}

	internal static unsafe CAPI_RESULT CAPI_InqEllipseCenter(CAPI_ELLIPSE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Center", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEllipseMajorAxis(CAPI_ELLIPSE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "MajorAxis", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEllipseMajorRadius(CAPI_ELLIPSE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "MajorRadius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEllipseMinorAxis(CAPI_ELLIPSE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "MinorAxis", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEllipseMinorRadius(CAPI_ELLIPSE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "MinorRadius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEllipseNormal(CAPI_ELLIPSE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Normal", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEllipseParams(CAPI_ELLIPSE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLine2DDirection(CAPI_LINE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Direction", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLine2DDirection2D(CAPI_LINE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Direction2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLine2DOrigin(CAPI_LINE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Origin", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLine2DOrigin2D(CAPI_LINE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Origin2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLine2DParams(CAPI_LINE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLine2DParams2D(CAPI_LINE_2D* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLineDirection(CAPI_LINE* entity, out double[] value)
	{
		return FromParams(entity, 3, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLineOrigin(CAPI_LINE* entity, out double[] value)
	{
		return FromParams(entity, 0, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLineParams(CAPI_LINE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLoop2DType2D(CAPI_LOOP_2D* entity, out GalbeRel.Osdm.Loop2DType value)
	{
		return NativeHeap.Inq(entity, "Type2D", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedSurfaceInqParamDomain(CAPI_TRIMMED_SURFACE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqParamDomain", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedSurfaceInqParamProperties(CAPI_TRIMMED_SURFACE* entity, out int[] value)
	{
		return NativeHeap.Inq(entity, "InqParamProperties", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedSurfaceInqPeriod(CAPI_TRIMMED_SURFACE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqPeriod", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTrimmedSurfaceType(CAPI_TRIMMED_SURFACE* entity, out GalbeRel.Osdm.SurfaceType value)
	{
		return NativeHeap.Inq(entity, "Type", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqVertexInqPoint(CAPI_VERTEX* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqPoint", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqVertexResolution(CAPI_VERTEX* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Resolution", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEdgeInqNativeCurveType(CAPI_EDGE* entity, out GalbeRel.Osdm.CurveType value)
	{
		return NativeHeap.Inq(entity, "InqNativeCurveType", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEdgeIsWire(CAPI_EDGE* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "IsWire", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEdgeLength(CAPI_EDGE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Length", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEdgeResolution(CAPI_EDGE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Resolution", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEntityModifiable(CAPI_ENTITY* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "Modifiable", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqEntityModified(CAPI_ENTITY* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "Modified", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqFaceInqNativeSurfaceType(CAPI_FACE* entity, out GalbeRel.Osdm.SurfaceType value)
	{
		return NativeHeap.Inq(entity, "InqNativeSurfaceType", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqFaceInqShellType(CAPI_FACE* entity, out GalbeRel.Osdm.ShellType value)
	{
		return NativeHeap.Inq(entity, "InqShellType", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqFaceResolution(CAPI_FACE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Resolution", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqFaceSurfaceSense(CAPI_FACE* entity, out GalbeRel.Osdm.FaceSurfaceSense value)
	{
		return NativeHeap.Inq(entity, "SurfaceSense", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqPartColor(CAPI_PART* entity, out float[] value)
	{
		return NativeHeap.Inq(entity, "Color", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqPartDensity(CAPI_PART* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Density", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqPlanarProfileCheckProfile(CAPI_PLANAR_PROFILE* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "CheckProfile", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqPlanarProfileResolution(CAPI_PLANAR_PROFILE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Resolution", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqPlaneNormal(CAPI_PLANE* entity, out double[] value)
	{
		return FromParams(entity, 3, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqPlaneOrigin(CAPI_PLANE* entity, out double[] value)
	{
		return FromParams(entity, 0, 3, out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqPlaneParams(CAPI_PLANE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureBendAngle(CAPI_SHEET_METAL_BEND_FEATURE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "BendAngle", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureInnerRadius(CAPI_SHEET_METAL_BEND_FEATURE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "InnerRadius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureIsFolded(CAPI_SHEET_METAL_BEND_FEATURE* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "IsFolded", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureOuterRadius(CAPI_SHEET_METAL_BEND_FEATURE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "OuterRadius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureProcessType(CAPI_SHEET_METAL_BEND_FEATURE* entity, out GalbeRel.Osdm.BendProcessType value)
	{
		return NativeHeap.Inq(entity, "ProcessType", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalFeatureToolKey(CAPI_SHEET_METAL_FEATURE* entity, out string value)
	{
		return NativeHeap.Inq(entity, "ToolKey", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalPartMaterialKey(CAPI_SHEET_METAL_PART* entity, out string value)
	{
		return NativeHeap.Inq(entity, "MaterialKey", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalPartThickness(CAPI_SHEET_METAL_PART* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Thickness", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalPunchFeatureInqReferenceAngle(CAPI_SHEET_METAL_PUNCH_FEATURE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "InqReferenceAngle", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalPunchFeatureInqReferencePoint(CAPI_SHEET_METAL_PUNCH_FEATURE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqReferencePoint", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalReliefFeatureIsNoRelief(CAPI_SHEET_METAL_RELIEF_FEATURE* entity, out bool value)
	{
		return NativeHeap.Inq(entity, "IsNoRelief", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalReliefFeatureType(CAPI_SHEET_METAL_RELIEF_FEATURE* entity, out GalbeRel.Osdm.ReliefType value)
	{
		return NativeHeap.Inq(entity, "Type", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalStampFeatureInqReferenceAngle(CAPI_SHEET_METAL_STAMP_FEATURE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "InqReferenceAngle", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalStampFeatureInqReferencePoint(CAPI_SHEET_METAL_STAMP_FEATURE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqReferencePoint", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSphereCenter(CAPI_SPHERE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Center", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSphereParams(CAPI_SPHERE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSphereRadius(CAPI_SPHERE* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Radius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLoopResolution(CAPI_LOOP* entity, out double value)
	{
		return NativeHeap.Inq(entity, "Resolution", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqLoopType(CAPI_LOOP* entity, out GalbeRel.Osdm.LoopType value)
	{
		return NativeHeap.Inq(entity, "Type", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSelectionItemObjectPath(CAPI_SELECTION_ITEM* entity, out string value)
	{
		return NativeHeap.Inq(entity, "ObjectPath", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSurfaceInqPeriod(CAPI_SURFACE* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "InqPeriod", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSurfaceType(CAPI_SURFACE* entity, out GalbeRel.Osdm.SurfaceType value)
	{
		return GeometryType(entity, out value);
	}

	/// <summary>The type named as the record's kind of geometry (Line, Circle, Plane, Cylinder); NoGeometry for another kind.</summary>
	private static unsafe CAPI_RESULT GeometryType<T>(void* entity, out T value) where T : struct
	{
		value = default(T);
		NativeObject record = NativeHeap.Get(entity);
		if (record == null) return CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
		Enum.TryParse(Kept(record, "GeometryKind", record.Kind), out value);
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_InqSystemSettingsUserAngleFactor(CAPI_SYSTEM_SETTINGS* entity, out double value)
	{
		return NativeHeap.Inq(entity, "UserAngleFactor", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSystemSettingsUserAngleUnit(CAPI_SYSTEM_SETTINGS* entity, out GalbeRel.Osdm.AngleUnit value)
	{
		return NativeHeap.Inq(entity, "UserAngleUnit", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSystemSettingsUserLengthFactor(CAPI_SYSTEM_SETTINGS* entity, out double value)
	{
		return NativeHeap.Inq(entity, "UserLengthFactor", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSystemSettingsUserLengthUnit(CAPI_SYSTEM_SETTINGS* entity, out GalbeRel.Osdm.LengthUnit value)
	{
		return NativeHeap.Inq(entity, "UserLengthUnit", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSystemSettingsUserMassFactor(CAPI_SYSTEM_SETTINGS* entity, out double value)
	{
		return NativeHeap.Inq(entity, "UserMassFactor", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqSystemSettingsUserMassUnit(CAPI_SYSTEM_SETTINGS* entity, out GalbeRel.Osdm.MassUnit value)
	{
		return NativeHeap.Inq(entity, "UserMassUnit", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTesselationNormals(CAPI_TESSELATION* entity, out float[] value)
	{
		return NativeHeap.Inq(entity, "Normals", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTesselationTriangles(CAPI_TESSELATION* entity, out float[] value)
	{
		return NativeHeap.Inq(entity, "Triangles", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTorusAxis(CAPI_TORUS* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Axis", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTorusCenter(CAPI_TORUS* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Center", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTorusMajorRadius(CAPI_TORUS* entity, out double value)
	{
		return NativeHeap.Inq(entity, "MajorRadius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTorusMinorRadius(CAPI_TORUS* entity, out double value)
	{
		return NativeHeap.Inq(entity, "MinorRadius", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqTorusParams(CAPI_TORUS* entity, out double[] value)
	{
		return NativeHeap.Inq(entity, "Params", out value);
	}

	internal static unsafe CAPI_RESULT CAPI_InqVector3DLength(CAPI_VECTOR3D* vector, out double value)
	{
		var v = NativeHeap.Get<NativeVector>(vector);
		value = v != null ? v.Length : 0;
		return v != null ? CAPI_RESULT.CAPI_SUCCESS : CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
	}

	internal static unsafe CAPI_RESULT CAPI_InqVector3DX(CAPI_VECTOR3D* vector, out double value)
	{
		var v = NativeHeap.Get<NativeVector>(vector);
		value = v != null ? v.X : 0;
		return v != null ? CAPI_RESULT.CAPI_SUCCESS : CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
	}

	internal static unsafe CAPI_RESULT CAPI_InqVector3DY(CAPI_VECTOR3D* vector, out double value)
	{
		var v = NativeHeap.Get<NativeVector>(vector);
		value = v != null ? v.Y : 0;
		return v != null ? CAPI_RESULT.CAPI_SUCCESS : CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
	}

	internal static unsafe CAPI_RESULT CAPI_InqVector3DZ(CAPI_VECTOR3D* vector, out double value)
	{
		var v = NativeHeap.Get<NativeVector>(vector);
		value = v != null ? v.Z : 0;
		return v != null ? CAPI_RESULT.CAPI_SUCCESS : CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
	}
}
