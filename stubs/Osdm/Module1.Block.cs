// Stand-in for the CAD system's native side: the boundary of a block, the body of the stand-in's
// loaded parts. Eight vertices, twelve linear edges and six planar faces, each face one loop of
// four co-edges, the two co-edges of an edge partners; all in one shell. The body keeps the
// block's volume, area and centre of mass.
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRel.Internal;

internal partial class Module1
{
	// The faces' corners, counter-clockwise seen from outside; corner i is at (i&1, i&2, i&4) of the size.
	private static readonly int[][] blockFaces =
	{
		new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 },
		new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 }
	};

	private static unsafe IntPtr Record(string kind)
	{
		return (IntPtr)NativeHeap.New<CAPI_BASE>(new NativeObject { Kind = kind });
	}

	private static unsafe NativeObject At(IntPtr address) { return NativeHeap.Get((void*)address); }

	/// <summary>A new body: the block from the origin to size.</summary>
	internal static unsafe IntPtr Block(double[] size)
	{
		IntPtr body = Record("Body"), shell = Record("Shell");
		var corners = new double[8][];
		var vertices = new IntPtr[8];
		var vertexEdges = new List<IntPtr>[8];
		for (int i = 0; i < 8; i++)
		{
			corners[i] = new[] { (i & 1) != 0 ? size[0] : 0, (i & 2) != 0 ? size[1] : 0, (i & 4) != 0 ? size[2] : 0 };
			vertices[i] = Record("Vertex");
			At(vertices[i]).Values["InqPoint"] = corners[i];
			vertexEdges[i] = new List<IntPtr>();
		}

		var edges = new Dictionary<int, IntPtr>();
		var faces = new IntPtr[6];
		for (int f = 0; f < 6; f++)
		{
			int[] c = blockFaces[f];
			faces[f] = Record("Face");
			IntPtr loop = Record("Loop");
			double[] normal = Cross(Sub(corners[c[1]], corners[c[0]]), Sub(corners[c[3]], corners[c[0]]));
			At(faces[f]).Values["GeometryKind"] = "Plane";
			At(faces[f]).Values["Params"] = new[] { corners[c[0]][0], corners[c[0]][1], corners[c[0]][2] }.Concat(Unit(normal)).ToArray();
			At(faces[f]).Values["Shell"] = shell;
			At(faces[f]).Values["Loops"] = new[] { loop };
			At(loop).Values["Face"] = faces[f];

			var coedges = new IntPtr[4];
			for (int k = 0; k < 4; k++)
			{
				int from = c[k], to = c[(k + 1) % 4], key = Math.Min(from, to) * 8 + Math.Max(from, to);
				coedges[k] = Record("CoEdge");
				At(coedges[k]).Values["Loop"] = loop;
				IntPtr edge;
				if (edges.TryGetValue(key, out edge))
				{
					IntPtr partner = (IntPtr)At(edge).Values["CoEdge"];
					At(partner).Values["PartnerCoEdge"] = coedges[k];
					At(coedges[k]).Values["PartnerCoEdge"] = partner;
				}
				else
				{
					edge = Record("Edge");
					edges[key] = edge;
					At(edge).Values["StartVertex"] = vertices[from];
					At(edge).Values["EndVertex"] = vertices[to];
					At(edge).Values["CoEdge"] = coedges[k];
					At(edge).Values["GeometryKind"] = "Line";
					At(edge).Values["Params"] = corners[from].Concat(Sub(corners[to], corners[from])).ToArray();
					At(edge).Values["Length"] = Math.Sqrt(Dot(Sub(corners[to], corners[from]), Sub(corners[to], corners[from])));
					vertexEdges[from].Add(edge);
					vertexEdges[to].Add(edge);
				}
				At(coedges[k]).Values["Edge"] = edge;
			}
			for (int k = 0; k < 4; k++)
			{
				At(coedges[k]).Values["NextCoEdge"] = coedges[(k + 1) % 4];
				At(coedges[k]).Values["PreviousCoEdge"] = coedges[(k + 3) % 4];
			}
			At(loop).Values["CoEdges"] = coedges;
		}
		for (int i = 0; i < 8; i++)
		{
			At(vertices[i]).Values["Edges"] = vertexEdges[i].ToArray();
		}
		At(shell).Values["Faces"] = faces;
		At(shell).Values["Body"] = body;
		At(body).Values["Shells"] = new[] { shell };
		At(body).Values["Faces"] = faces;
		At(body).Values["Volume"] = size[0] * size[1] * size[2];
		At(body).Values["Area"] = 2 * (size[0] * size[1] + size[1] * size[2] + size[2] * size[0]);
		At(body).Values["CenterOfMass"] = new[] { size[0] / 2, size[1] / 2, size[2] / 2 };
		return body;
	}
}
