// Example add-in of GalbeRel.Osdm as an assembly. On connection it keeps the application and the
// connect mode, and the dot product that the math service computed; it provides the area service
// until it is disconnected.
using System;
using System.ComponentModel.Design;
using GalbeRel;

namespace GalbeRel.Osdm.Examples
{
	public interface IAreaService
	{
		double Area(double width, double height);
	}

	[ProvidesService(typeof(IAreaService))]
	public class AssemblyAddin : MarshalByRefObject, IOsdmAddin, IAreaService
	{
		public object Application;
		public ConnectMode Mode;
		public double Result;

		public void OnConnection(object app, ConnectMode cMode, object AddInInst, ref object[] custom)
		{
			Application = app;
			Mode = cMode;
			IMathUtility math = (IMathUtility)((IServiceProvider)app).GetService(typeof(IMathUtility));
			Result = math.ICreateVector3D(1, 2, 3).CalcDotProduct(math.ICreateVector3D(4, 5, 6));
			((IServiceContainer)app).AddService(typeof(IAreaService), this);
		}

		public double Area(double width, double height)
		{
			return width * height;
		}

		public void OnDisconnection(RemoveMode rMode, ref object[] custom)
		{
			((IServiceContainer)Application).RemoveService(typeof(IAreaService));
		}
		public void OnAddInsUpdate(ref object[] custom) { }
		public void OnStartupComplete(ref object[] custom) { }
		public void OnBeginShutdown(ref object[] custom) { }
	}
}
