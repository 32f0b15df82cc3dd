// Example host of GalbeRel.Osdm: does the CAD process's part in starting the API, on the stand-in
// of its native side (stubs/Osdm), and no more. The CAD process registers every wrapper class's
// factory, subscribes the API's conversions, creates the Application and serves it to external
// programs (AppFactory.ConnectToServer), running the process's message loop. It runs under the CAD
// process's name, SolidDesigner, and serves until its standard input ends.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace GalbeRel.Osdm.Examples
{
	public static class Program
	{
		private const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Static;

		public static void Main()
		{
			System.Reflection.Assembly api = typeof(Application).Assembly;
			foreach (Type type in api.GetTypes())
			{
				try
				{
					if (typeof(UniqueBase).IsAssignableFrom(type))
					{
						RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					}
				}
				catch (TypeLoadException)
				{
					// The add-in loaders need System.AddIn, which Mono lacks; they wrap no native type.
				}
			}
			api.GetType("GalbeRel.Osdm.OsdmMgr").GetMethod("initialize_Delegates", Internal).Invoke(null, null);

			IApplication app = new AppFactory().GetInterface();
			api.GetType("GalbeRel.Osdm.AppHelper").GetMethod("RegisterAsServer", Internal).Invoke(null, null);

			Console.WriteLine("{0} serves on port {1}", app.Version, app.RemotingPort);

			// The CAD process runs a message loop: the Application hands add-in acquisition to it.
			new System.Threading.Thread(() => { Console.In.ReadToEnd(); Environment.Exit(0); }) { IsBackground = true }.Start();
			System.Windows.Forms.Application.Run();
		}
	}
}
