// Example System.AddIn add-in of GalbeRel.Osdm, activated through the add-in pipeline. On
// connection it keeps the connect mode and its token, and the length of a cross product that the
// math service computed.
using System.AddIn;
using System.AddIn.Hosting;
using System.AddIn.Pipeline;
using System.ComponentModel.Design;

namespace GalbeRel.Osdm.Examples
{
	// The loader reads every add-in's ProvidesService from its qualification data; this one provides none.
	[AddIn("SystemAddin")]
	[QualificationData("ProvidesService", "")]
	public class SystemAddin : AddinView
	{
		public ConnectMode Mode { get; private set; }
		public bool HasToken { get; private set; }
		public double Result { get; private set; }

		public override bool OnConnection(IServiceContainer serviceContainer, ConnectMode connectMode, AddInToken addinInstance, ref object[] custom)
		{
			Mode = connectMode;
			HasToken = addinInstance != null;
			IMathUtility math = (IMathUtility)serviceContainer.GetService(typeof(IMathUtility));
			Result = math.ICreateVector3D(2, 0, 0).CalcICrossProduct(math.ICreateVector3D(0, 0, 5)).Length;
			return true;
		}

		public override bool OnDisconnection(RemoveMode removeMode, ref object[] custom) { return true; }
		public override void OnAddInsUpdate(ref object[] custom) { }
		public override void OnBeginShutdown(ref object[] custom) { }
		public override void OnStartupComplete(ref object[] custom) { }
	}
}
