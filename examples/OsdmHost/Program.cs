// Example host of GalbeRel.Osdm: does the CAD process's part in starting the API, on the stand-in
// of its native side (stubs/Osdm), and no more. The CAD process registers every wrapper class's
// factory, subscribes the API's conversions, creates the Application and serves it to external
// programs (AppFactory.ConnectToServer), running the process's message loop. Before that it
// registers its installed add-ins, one line each in SolidDesigner.addins beside it: ProgID, kind
// (an AddinType), file (from the host's folder) and class. It runs under the CAD process's name,
// SolidDesigner, and serves until its standard input ends.
using System;
using System.Collections;
using System.IO;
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
			var registrations = (IDictionary)api.GetType("Module1").GetField("RegisteredAddins", Internal).GetValue(null);
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string line in File.ReadAllLines(Path.Combine(folder, "SolidDesigner.addins")))
			{
				string[] fields = line.Split(',');
				if (line.StartsWith("#") || fields.Length != 4) continue;
				registrations[fields[0].Trim()] = Tuple.Create(Path.GetFullPath(Path.Combine(folder, fields[2].Trim())), fields[3].Trim(), (AddinType)Enum.Parse(typeof(AddinType), fields[1].Trim()));
			}

			foreach (Type type in api.GetTypes())
			{
				if (typeof(UniqueBase).IsAssignableFrom(type))
				{
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				}
			}
			api.GetType("GalbeRel.Osdm.OsdmMgr").GetMethod("initialize_Delegates", Internal).Invoke(null, null);

			IApplication app = new AppFactory().GetInterface();
			api.GetType("GalbeRel.Osdm.AppHelper").GetMethod("RegisterAsServer", Internal).Invoke(null, null);

			Console.WriteLine("{0} serves on port {1}", app.Version, app.RemotingPort);

			// The CAD process runs a message loop: the Application hands add-in acquisition to it. The
			// loop ends when the input does, and the host with it.
			new System.Threading.Thread(() => { Console.In.ReadToEnd(); System.Windows.Forms.Application.Exit(); }) { IsBackground = true }.Start();
			System.Windows.Forms.Application.Run();
		}
	}
}
