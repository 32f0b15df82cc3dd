using System;
using System.IO;
using System.Reflection;
using GalbeRel.Internal;
using GalbeRel.Osdm;
using Xunit;

namespace GalbeRel.Tests.Osdm
{
	/// <summary>Add-ins of each kind loaded through the API; the pipeline is deployed beside GalbeRel.Osdm.</summary>
	public class AddinTests
	{
		private readonly Application app;
		private readonly Debug debug;

		static AddinTests()
		{
			CopyDirectory(TestSupport.ProductFile("AddInsPipeline"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddInsPipeline"));
		}

		public AddinTests()
		{
			app = new Application();
			debug = app.InqDebug();
		}

		private static void CopyDirectory(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			foreach (string folder in Directory.GetDirectories(from)) CopyDirectory(folder, Path.Combine(to, Path.GetFileName(folder)));
		}

		private static object Field(object addin, string name)
		{
			return addin.GetType().GetField(name).GetValue(addin);
		}

		[Fact]
		public void SourceAddinIsCompiledConnectedAndUnloaded()
		{
			string source = TestSupport.ProductFile(Path.Combine("..", "examples", "OsdmAddins", "Source", "SourceAddin.cs"));
			IOsdmAddin addin = debug.LoadAddin("source", null, source, AddinType.DotNetSourceFileAddin, true);
			Assert.True(debug.ConnectAddin(addin, ConnectMode.CommandLine));
			Assert.Same(app, Field(addin, "Application"));
			Assert.Equal(ConnectMode.CommandLine, Field(addin, "Mode"));
			Assert.Equal(5.0, Field(addin, "Result"));
			debug.UnloadAddin("source");
			Assert.NotNull(debug.LoadAddin("source", null, source, AddinType.DotNetSourceFileAddin, true));
			debug.UnloadAddin("source");
		}

		[Fact]
		public void SourceThatDoesNotCompileIsRefusedWithTheCompilersMessage()
		{
			string source = Path.Combine(TestSupport.NewDirectory("addin").FullName, "Broken.cs");
			File.WriteAllText(source, "public class Broken : GalbeRel.IOsdmAddin { missing }");
			var refused = Assert.Throws<LoadAddinException>(() => debug.LoadAddin("broken", null, source, AddinType.DotNetSourceFileAddin, true));
			Assert.Contains("Broken.cs", refused.Message);
		}

		[Fact]
		public void AssemblyAddinIsLoadedConnectedAndUnloaded()
		{
			IOsdmAddin addin = debug.LoadAddin("assembly", "GalbeRel.Osdm.Examples.AssemblyAddin", TestSupport.ProductFile("AssemblyAddin.dll"), AddinType.DotNetAssemblyAddin, true);
			Assert.True(debug.ConnectAddin(addin, ConnectMode.AfterStartup));
			Assert.Same(app, Field(addin, "Application"));
			Assert.Equal(32.0, Field(addin, "Result"));
			debug.UnloadAddin("assembly");
			Assert.NotNull(debug.LoadAddin("assembly", "GalbeRel.Osdm.Examples.AssemblyAddin", TestSupport.ProductFile("AssemblyAddin.dll"), AddinType.DotNetAssemblyAddin, true));
			debug.UnloadAddin("assembly");
		}

		[Fact]
		public void SystemAddinIsActivatedThroughThePipelineAndConnected()
		{
			string file = TestSupport.ProductFile(Path.Combine("AddInsPipeline", "AddIns", "SystemAddin", "SystemAddin.dll"));
			IOsdmAddin addin = debug.LoadAddin("system", "GalbeRel.Osdm.Examples.SystemAddin", file, AddinType.DotNetSystemAddin, true);
			Assert.IsAssignableFrom<HostView>(addin);
			Assert.True(debug.ConnectAddin(addin, ConnectMode.Startup));
			var view = (IReflect)addin;
			Func<string, object> read = name => view.InvokeMember(name, BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, addin, null, null, null, null);
			Assert.Equal("Startup", read("Mode").ToString());
			Assert.Equal(true, read("HasToken"));
			Assert.Equal(10.0, read("Result"));
			debug.UnloadAddin("system");
		}

		[Fact]
		public void MenusReachTheHost()
		{
			IOsdmAddin addin = debug.LoadAddin("menus", "GalbeRel.Osdm.Examples.AssemblyAddin", TestSupport.ProductFile("AssemblyAddin.dll"), AddinType.DotNetAssemblyAddin, true);
			app.CreateMenu(addin, "Examples");
			app.AddMenuButton(addin, "Area", "area.bmp", GalbeRel.Osdm.ActionType.ExecuteCommand, "(area)");
			debug.SimulateButtonClick(addin, "Area");
			Assert.Contains("(area)", Menus.Performed);
			Assert.ThrowsAny<OsdmException>(() => app.RemoveMenuButton(addin, "Area"));
			Assert.False(Menus.Click(addin, "Area"));
			app.RemoveMenu(addin);
			Assert.False(Menus.Groups.ContainsKey(addin));
			debug.UnloadAddin("menus");
		}
	}
}
