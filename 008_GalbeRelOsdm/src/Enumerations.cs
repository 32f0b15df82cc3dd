/*
 * Declares the enumerations, clearance result structs and change delegate for the geometry model;
 * enums number members from zero in declaration order unless given values, and each struct holds
 * one minimum distance with x, y, z coordinates for each of two entities.
 */
using System;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
	[Description("Body type (Solid, Sheet, Wire, Empty)")]
	public enum BodyType
	{
		Solid,
		Sheet,
		Wire,
		Empty
	}

	[Description("Geometrical type of a BSpline surface")]
	public enum BSplineSurfaceType
	{
		Ordinary,
		Helical
	}

	public enum CoEdgeSense
	{
		Forward,
		Reverse
	}

	[Description("currently unused.")]
	public enum BoundaryProps
	{
		Unknown,
		None,
		Infinite,
		Extendable,
		Periodic,
		G1_Periodic,
		Degenerate
	}

	[Description("Describes the value type of an IAttributeDefinition parameter.")]
	public enum AttributeParameterType
	{
		T_String,
		T_Integer,
		T_Double,
		T_Vector3
	}

	public enum CurveRepresentation
	{
		Native,
		External
	}

	/// <summary>
	/// No member has the value 1, so casting 1 to this type gives a value that matches neither
	/// name.
	/// </summary>
	public enum CopyBehavior
	{
		Detach = 0,
		Copy = 2
	}

	public enum BendProcessType
	{
		Bend,
		Hem,
		Offset
	}

	public enum AddinType
	{
		COMAddin,
		DotNetSourceFileAddin,
		DotNetAssemblyAddin,
		DotNetSystemAddin
	}

	public enum AddinLoadStatus
	{
		NewlyLoaded,
		AlreadyLoaded
	}

	public enum ActionType
	{
		ExecuteCommand,
		LispForm
	}

	[Serializable]
	public struct CurveCurveClearance
	{
		public double min_dist;

		public double curve1_xpos;

		public double curve1_ypos;

		public double curve1_zpos;

		public double curve2_xpos;

		public double curve2_ypos;

		public double curve2_zpos;
	}

	[Serializable]
	public struct CurveSurfaceClearance
	{
		public double min_dist;

		public double curve_xpos;

		public double curve_ypos;

		public double curve_zpos;

		public double surface_xpos;

		public double surface_ypos;

		public double surface_zpos;
	}

	[Serializable]
	public struct CurveFaceClearance
	{
		/// <summary>
		/// Copying this struct copies the cv and face references, so every copy shares the same
		/// curve and face objects.
		/// </summary>
		public ICurve cv;

		public IFace face;

		public double min_dist;

		public double curve_xpos;

		public double curve_ypos;

		public double curve_zpos;

		public double face_xpos;

		public double face_ypos;

		public double face_zpos;
	}

	public enum AngleUnit
	{
		Radian,
		Degree,
		Gradian
	}

	/// <summary>
	/// Handlers receive only the sender and no event arguments.
	/// </summary>
	public delegate void ComponentChangedEventDelegate(object sender);
}
