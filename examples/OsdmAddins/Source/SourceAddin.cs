// Example add-in of GalbeRel.Osdm as C# source: compiled when it is loaded. On connection it keeps
// the application and the connect mode, and the length of a vector that the math service made.
using GalbeRel;
using GalbeRel.Osdm;

public class SourceAddin : System.MarshalByRefObject, IOsdmAddin
{
	public object Application;
	public ConnectMode Mode;
	public double Result;

	public void OnConnection(object app, ConnectMode cMode, object AddInInst, ref object[] custom)
	{
		Application = app;
		Mode = cMode;
		IMathUtility math = (IMathUtility)((System.IServiceProvider)app).GetService(typeof(IMathUtility));
		Result = math.ICreateVector3D(3, 4, 0).Length;
	}

	public void OnDisconnection(RemoveMode rMode, ref object[] custom) { }
	public void OnAddInsUpdate(ref object[] custom) { }
	public void OnStartupComplete(ref object[] custom) { }
	public void OnBeginShutdown(ref object[] custom) { }
}
