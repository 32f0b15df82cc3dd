// Stand-in for the CAD system's native side: how the model hangs together. A record keeps the
// objects it leads to under their names (Values["Faces"], Values["StartVertex"], ...): one object
// as its address, several as an array of them. Each object handed out carries one reference for
// the caller; an object not kept is null, several not kept are none.
using System;
using GalbeRel.Internal;

internal partial class Module1
{
	private static unsafe CAPI_RESULT Lead(void* entity, string name, out IntPtr item)
	{
		item = IntPtr.Zero;
		NativeObject record = NativeHeap.Get(entity);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		item = Kept(record, name, IntPtr.Zero);
		NativeObject target = NativeHeap.Get((void*)item);
		if (target == null)
		{
			item = IntPtr.Zero;
		}
		else
		{
			target.References++;
		}
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	private static unsafe CAPI_RESULT Lead(void* entity, string name, out IntPtr[] items)
	{
		items = null;
		NativeObject record = NativeHeap.Get(entity);
		if (record == null) return Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
		var found = new System.Collections.Generic.List<IntPtr>();
		foreach (IntPtr item in Kept(record, name, new IntPtr[0]))
		{
			NativeObject target = NativeHeap.Get((void*)item);
			if (target != null)
			{
				target.References++;
				found.Add(item);
			}
		}
		items = found.ToArray();
		return CAPI_RESULT.CAPI_SUCCESS;
	}

	internal static unsafe CAPI_RESULT CAPI_InqAttributeParameters(CAPI_ATTRIBUTE* entity, out IntPtr[] items) { return Lead(entity, "Parameters", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqAttributeOwner(CAPI_ATTRIBUTE* entity, out IntPtr item) { return Lead(entity, "Owner", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqBodyFaces(CAPI_BODY* entity, out IntPtr[] items) { return Lead(entity, "Faces", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqBodyShells(CAPI_BODY* entity, out IntPtr[] items) { return Lead(entity, "Shells", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqBodyWires(CAPI_BODY* entity, out IntPtr[] items) { return Lead(entity, "Wires", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqCoEdgeNextCoEdge(CAPI_COEDGE* entity, out IntPtr item) { return Lead(entity, "NextCoEdge", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqCoEdgePreviousCoEdge(CAPI_COEDGE* entity, out IntPtr item) { return Lead(entity, "PreviousCoEdge", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqCoEdgePartnerCoEdge(CAPI_COEDGE* entity, out IntPtr item) { return Lead(entity, "PartnerCoEdge", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqCoEdgeEdge(CAPI_COEDGE* entity, out IntPtr item) { return Lead(entity, "Edge", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqCoEdgeLoop(CAPI_COEDGE* entity, out IntPtr item) { return Lead(entity, "Loop", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqComponentChildren(CAPI_COMPONENT* entity, out IntPtr[] items) { return Lead(entity, "Children", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqComponentCoordinateSystems(CAPI_COMPONENT* entity, out IntPtr[] items) { return Lead(entity, "CoordinateSystems", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqComponentParents(CAPI_COMPONENT* entity, out IntPtr[] items) { return Lead(entity, "Parents", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqComponentInstances(CAPI_COMPONENT* entity, out IntPtr[] items) { return Lead(entity, "Instances", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqComponentContent(CAPI_COMPONENT* entity, out IntPtr item) { return Lead(entity, "Content", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqTrimmedCurveCurve(CAPI_TRIMMED_CURVE* entity, out IntPtr item) { return Lead(entity, "Curve", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqLoop2DPlanarProfile(CAPI_LOOP_2D* entity, out IntPtr item) { return Lead(entity, "PlanarProfile", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqTrimmedSurfaceSurface(CAPI_TRIMMED_SURFACE* entity, out IntPtr item) { return Lead(entity, "Surface", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqVertexEdges(CAPI_VERTEX* entity, out IntPtr[] items) { return Lead(entity, "Edges", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqDocument3DRootComponent(CAPI_3DDOCUMENT* entity, out IntPtr item) { return Lead(entity, "RootComponent", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqEdgeWire(CAPI_EDGE* entity, out IntPtr item) { return Lead(entity, "Wire", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqEdgeStartVertex(CAPI_EDGE* entity, out IntPtr item) { return Lead(entity, "StartVertex", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqEdgeEndVertex(CAPI_EDGE* entity, out IntPtr item) { return Lead(entity, "EndVertex", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqEdgeCoEdge(CAPI_EDGE* entity, out IntPtr item) { return Lead(entity, "CoEdge", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqEntityAttributes(CAPI_ENTITY* entity, out IntPtr[] items) { return Lead(entity, "Attributes", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqFaceShell(CAPI_FACE* entity, out IntPtr item) { return Lead(entity, "Shell", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqFaceLoops(CAPI_FACE* entity, out IntPtr[] items) { return Lead(entity, "Loops", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqFaceTesselation(CAPI_FACE* entity, out IntPtr item) { return Lead(entity, "Tesselation", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqPartBody(CAPI_PART* entity, out IntPtr item) { return Lead(entity, "Body", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqPartSheetMetalPart(CAPI_PART* entity, out IntPtr item) { return Lead(entity, "SheetMetalPart", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqPlanarProfileLoops2D(CAPI_PLANAR_PROFILE* entity, out IntPtr[] items) { return Lead(entity, "Loops2D", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureInnerFaces(CAPI_SHEET_METAL_BEND_FEATURE* entity, out IntPtr[] items) { return Lead(entity, "InnerFaces", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureInnerFacesNeighbours(CAPI_SHEET_METAL_BEND_FEATURE* entity, out IntPtr[] items) { return Lead(entity, "InnerFacesNeighbours", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureOuterFaces(CAPI_SHEET_METAL_BEND_FEATURE* entity, out IntPtr[] items) { return Lead(entity, "OuterFaces", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalBendFeatureOuterFacesNeighbours(CAPI_SHEET_METAL_BEND_FEATURE* entity, out IntPtr[] items) { return Lead(entity, "OuterFacesNeighbours", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalFeatureReferencedFaces(CAPI_SHEET_METAL_FEATURE* entity, out IntPtr[] items) { return Lead(entity, "ReferencedFaces", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalFeatureTopFace(CAPI_SHEET_METAL_FEATURE* entity, out IntPtr item) { return Lead(entity, "TopFace", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqSheetMetalReliefFeatureReferencedEdges(CAPI_SHEET_METAL_RELIEF_FEATURE* entity, out IntPtr[] items) { return Lead(entity, "ReferencedEdges", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqLoopCoEdges(CAPI_LOOP* entity, out IntPtr[] items) { return Lead(entity, "CoEdges", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqLoopFace(CAPI_LOOP* entity, out IntPtr item) { return Lead(entity, "Face", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqShellFaces(CAPI_SHELL* entity, out IntPtr[] items) { return Lead(entity, "Faces", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqShellBody(CAPI_SHELL* entity, out IntPtr item) { return Lead(entity, "Body", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqViewportCamera(CAPI_VIEWPORT* entity, out IntPtr item) { return Lead(entity, "Camera", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqWireEdges(CAPI_WIRE* entity, out IntPtr[] items) { return Lead(entity, "Edges", out items); }
	internal static unsafe CAPI_RESULT CAPI_InqWireBody(CAPI_WIRE* entity, out IntPtr item) { return Lead(entity, "Body", out item); }
	internal static unsafe CAPI_RESULT CAPI_InqWorkPlanePlanarProfile(CAPI_WORKPLANE* entity, out IntPtr item) { return Lead(entity, "PlanarProfile", out item); }
}
