using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using GalbeRel.Osdm;
using Xunit;

namespace GalbeRel.Tests.Osdm
{
	/// <summary>The example host (bin/SolidDesigner.exe) started as the CAD process, and this test process connected to it.</summary>
	public sealed class OsdmHost : IDisposable
	{
		private readonly Process host;
		public readonly Application App;

		public OsdmHost()
		{
			var info = new ProcessStartInfo("mono", "\"" + TestSupport.ProductFile("SolidDesigner.exe") + "\"");
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			host = Process.Start(info);
			Assert.Contains("serves on port", host.StandardOutput.ReadLine());
			App = AppFactory.ConnectToServer();
		}

		public void Dispose()
		{
			// A program that connected has ended before the host's input ends.
			AppDomain client = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
			client.DoCallBack(() => AppFactory.ConnectToServer());
			AppDomain.Unload(client);
			host.StandardInput.Close();
			bool ended = host.WaitForExit(10000);
			if (!ended) host.Kill();
			Assert.True(ended, "the host did not end with its input");
		}
	}

	public class HostTests : IClassFixture<OsdmHost>
	{
		private readonly Application app;

		public HostTests(OsdmHost host)
		{
			app = host.App;
		}

		[Fact]
		public void ConnectingProgramReadsTheServedApplication()
		{
			Assert.True(RemotingServices.IsTransparentProxy(app));
			Assert.Contains("GalbeRel Modeling", app.Version);
			Assert.NotNull(app.InqIActive3DDocument());
		}

		[Fact]
		public void MathServiceComputesVectorsTransformsAndBoxes()
		{
			var math = (IMathUtility)app.GetService(typeof(IMathUtility));

			IVector3D v = math.ICreateVector3D(1, 2, 3);
			v.Add(math.ICreateVector3D(1, 0, 1));
			v.Subtract(math.ICreateVector3D(0, 2, 0));
			v.Scale(2);
			Assert.Equal(new[] { 4.0, 0, 8 }, new[] { v.X, v.Y, v.Z });
			Assert.Equal(4 * 3 + 8 * 5, v.CalcDotProduct(math.ICreateVector3D(3, 7, 5)), 9);
			IVector3D z = math.ICreateVector3D(2, 0, 0).CalcICrossProduct(math.ICreateVector3D(0, 3, 0));
			Assert.Equal(new[] { 0.0, 0, 6 }, new[] { z.X, z.Y, z.Z });
			z.Normalize();
			Assert.Equal(1, z.Length, 9);

			ITransform3D move = math.ICreateTransform3DTranslation(1, 2, 3);
			ITransform3D twice = move.IMultiply(math.ICreateTransform3DScaling(0, 0, 0, 2));
			double x = 1, y = 1, w = 1;
			twice.IInverse().IMultiply(twice).ApplyToPoint(ref x, ref y, ref w);
			Assert.Equal(new[] { 1.0, 1, 1 }, new[] { x, y, w }, new Tolerance());
			move.ApplyToPoint(ref x, ref y, ref w);
			Assert.Equal(new[] { 2.0, 3, 4 }, new[] { x, y, w }, new Tolerance());

			IBox3D box = math.ICreateBox3D(0, 0, 0, 1, 1, 1);
			box.Unite(math.ICreateBox3D(2, 2, 2, 3, 3, 3));
			Assert.True(math.ICreateBox3D(1, 1, 1, 2, 2, 2).IsContainedBy(box));
			Assert.False(box.IsContainedBy(math.ICreateBox3D(0, 0, 0, 2, 2, 2)));
		}

		[Fact]
		public void ModelerGeometryIsReadBackAsCreatedAndTransformed()
		{
			IModeler modeler = app.InqIModeler(1e-6);
			var math = (IMathUtility)app.GetService(typeof(IMathUtility));

			ILine line = modeler.CreateILine(0, 0, 0, 2, 0, 0);
			Assert.Equal(new[] { 0.0, 0, 0, 2, 0, 0 }, line.Params);
			modeler.TransformCurve((ICurve)line, math.ICreateTransform3DTranslation(0, 5, 0));
			Assert.Equal(new[] { 0.0, 5, 0 }, line.Origin, new Tolerance());

			ICircle circle = modeler.CreateICircle(1, 1, 0, 0, 0, 1, 2);
			Assert.Equal(2, circle.Radius, 9);
			Assert.Equal(new[] { CurveType.Line, CurveType.Circle }, new[] { ((ICurve)line).Type, ((ICurve)circle).Type });
			Assert.Equal(SurfaceType.Cylinder, ((ISurface)modeler.CreateICylinder(0, 0, 0, 0, 0, 1, 2)).Type);
		}

		[Fact]
		public void AddinProvidingAMissingServiceIsAcquiredThroughGetService()
		{
			const string areaAddin = "GalbeRel.Examples.AssemblyAddin";
			Type areaService = System.Reflection.Assembly.LoadFrom(TestSupport.ProductFile("AssemblyAddin.dll")).GetType("GalbeRel.Osdm.Examples.IAreaService");
			object service = app.GetService(areaService);
			Assert.NotNull(service);
			Assert.Equal(6.0, areaService.GetMethod("Area").Invoke(service, new object[] { 2.0, 3.0 }));
			AddinLoadStatus status;
			Assert.Same(service, app.AcquireAddin(areaAddin, out status));
			Assert.Equal(AddinLoadStatus.AlreadyLoaded, status);
			Assert.Null(app.GetService(typeof(IComparable)));

			// Released, the add-in takes its service along; the next request acquires it again.
			Assert.True(app.ReleaseAddin(areaAddin));
			Assert.False(app.ReleaseAddin(areaAddin));
			Assert.NotNull(app.GetService(areaService));
		}

		[Fact]
		public void LoadedPartIsNavigatedFromTheRootComponentDownToItsVertices()
		{
			string file = Path.Combine(TestSupport.NewDirectory("osdm").FullName, "block.pkg");
			File.WriteAllText(file, "box 1 2 3");
			Assert.Equal(1, app.ILoadFile(file).Count);

			IDocument3D document = app.InqIActive3DDocument();
			IPart part = (IPart)document.InqIRootComponent().InqIChildren().GetItems().Single(c => c.Name == "block");
			IBody body = part.InqIBody();
			Assert.Equal(new[] { 0.5, 1, 1.5, 6, 22 }, body.InqMassProperties(1, 1).Take(5));
			Assert.Equal(6, body.InqIShells().GetItem(0).InqIFaces().Count);
			IFace face = body.InqIFaces().GetItem(0);
			ICoEdge coedge = face.InqILoops().GetItem(0).InqICoEdges().GetItem(0);
			Assert.Equal(Id(coedge.InqIEdge()), Id(coedge.InqIPartnerCoEdge().InqIEdge()));
			Assert.NotEqual(Id(face), Id(coedge.InqIPartnerCoEdge().InqILoop().InqIFace()));
			IEdge edge = coedge.InqIEdge();
			Assert.Equal(3, edge.InqStartIVertex().InqIEdges().Count);
			Assert.Equal(edge.Length, Distance(edge.InqStartIVertex().InqPoint(), edge.InqEndIVertex().InqPoint()), 9);
			Assert.Equal(UniqueIDMatch.IDsEqual, ((IEntity)edge).CompareID(Id(edge).ToLowerInvariant()));
			var faceEntity = (IEntity)face;

			IAttribute attribute = faceEntity.AddIAttribute("finish");
			attribute.AddIParameter("roughness").SetDoubleValue(0.8);
			Assert.Equal(0.8, faceEntity.InqIAttribute("finish").InqIParameter("roughness").GetDoubleValue());
			IAttributeDefinition definition = app.CreateIAttributeDefinition("Coating");
			definition.AddParameter("layers", AttributeParameterType.T_Integer);
			definition.CreateIInstance(face, "coating").InqIParameter("layers").SetIntegerValue(2);
			Assert.Equal(2, faceEntity.FindIAttribute(definition, 0).InqIParameter("layers").GetIntegerValue());
			faceEntity.RemoveAttribute("finish");
			Assert.Null(faceEntity.InqIAttribute("finish"));
			Assert.Throws<InvalidParameterException>(() => faceEntity.RemoveAttribute("finish"));
			faceEntity.InqIAttribute("coating").Destroy();
			Assert.Null(faceEntity.InqIAttribute("coating"));

			var selected = (SelectionItem)document.CreateISelectionItem("/block");
			Assert.Equal("block", selected.IReferencedComponent.Name);
			Assert.Equal(1, document.InqIViewports().Count);
			Assert.NotNull(document.IActiveViewport);
		}

		private static string Id(object entity)
		{
			return ((IEntity)entity).UniqueID;
		}

		private static double Distance(double[] a, double[] b)
		{
			return Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]) + (a[2] - b[2]) * (a[2] - b[2]));
		}

		[Fact]
		public void NativeFailuresReachTheCallerAsTheirOsdmExceptions()
		{
			var math = (IMathUtility)app.GetService(typeof(IMathUtility));
			var invalid = Assert.Throws<InvalidParameterException>(() => math.ICreateTransform3DFromValues(new double[3]));
			Assert.Contains("CreateTransform3DFromValues", invalid.Message);

			Assert.Throws<InvalidParameterException>(() => app.InqIModeler(1e-6).CreateILine(1, 1, 1, 1, 1, 1));
			Assert.Throws<LoadFileException>(() => app.ILoadFile("/nonexistent/part.pkg"));

			IModeler modeler = app.InqIModeler(1e-6);
			IFace face = modeler.CreateIFace((ISurface)modeler.CreateICylinder(0, 0, 0, 0, 0, 1, 2), 0, 1, 0, 1);
			Assert.Throws<InvalidParameterException>(() => modeler.OffsetFace(face, -2));

			string file = Path.Combine(TestSupport.NewDirectory("osdm").FullName, "doomed.pkg");
			File.WriteAllText(file, "box 1 1 1");
			IEdge edge = ((IPart)app.ILoadFile(file).GetItem(0)).InqIBody().InqIFaces().GetItem(0).InqILoops().GetItem(0).InqICoEdges().GetItem(0).InqIEdge();
			app.SendCommand("delete doomed");
			var gone = Assert.Throws<EntityNotAvailableException>(() => edge.Length);
			Assert.Contains("inactive entity", gone.Message);
		}

		private class Tolerance : System.Collections.Generic.IEqualityComparer<double>
		{
			public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-9; }
			public int GetHashCode(double value) { return 0; }
		}
	}
}
