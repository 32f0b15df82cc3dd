/*
 * Tests the configuration programs and their window. HeapAndCommandLineTests run
 * DesktopHeapConfigurator.exe, ConfigureJobServer.exe and ConfigureJobSpooler.exe as separate
 * processes in a folder made by ServiceProgramTests.Install. They seed the desktop heap registry
 * value those programs read, compare exit codes with CheckResult values, and read back the
 * configuration written beside the programs; ConfigurationParameters is also parsed directly.
 * ConfiguratorWindowTests open ConfiguratorUI on a thread of its own and check that Cancel leaves
 * the configuration file as it was and that OK stores the edited values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GalbeRel.AutomationCore.Win32;
using GalbeRel.ConfigureJobServer;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Distributed;
using GalbeRel.Tests.JobServer;
using Microsoft.Win32;
using Xunit;

namespace GalbeRel.Tests.Configurator
{
	/// <summary>
	/// The tests that use the configuration files beside the test's own program share them, so
	/// they run one after the other.
	/// </summary>
	[CollectionDefinition("program folder", DisableParallelization = true)]
	public class ProgramFolderCollection
	{
	}

	[Collection("program folder")]
	public class HeapAndCommandLineTests
	{
		/// <summary>
		/// Only the third SharedSection number varies: SeedHeap(512) writes
		/// "SharedSection=1024,20480,512", which the tests expect to be too small, while 768 is
		/// expected to meet the recommended size.
		/// </summary>
		private const string Windows = "%SystemRoot%\\system32\\csrss.exe ObjectDirectory=\\Windows SharedSection=1024,20480,{0} Windows=On SubSystemType=Windows";

		/// <summary>
		/// Seeds the desktop heap setting in Mono's file-backed registry (MONO_REGISTRY_PATH), or
		/// removes it for a null size. The programs run in processes of their own and read it there.
		/// </summary>
		private static void SeedHeap(int? size)
		{
			// CreateSubKey opens the key if it exists and creates it otherwise, so seeding also
			// works on a fresh registry.
			using (var key = Registry.LocalMachine.CreateSubKey(DesktopHeapManager.REGISTRY_KEY))
			{
				if (size != null)
				{
					key.SetValue(DesktopHeapManager.VALUE_KEY, string.Format(Windows, size));
				}
				else
				{
					// Passing false makes removing an absent value a no-op instead of an
					// exception.
					key.DeleteValue(DesktopHeapManager.VALUE_KEY, false);
				}
			}
		}

		[Fact]
		public void DesktopHeapConfiguratorChecksAndReconfigures()
		{
			var folder = ServiceProgramTests.Install("heap");
			string output;

			SeedHeap(512);
			// Each program's exit code is compared with a CheckResult value; with 512 seeded, a
			// check expects HEAP_SIZE_TOO_SMALL.
			Assert.Equal((int)CheckResult.HEAP_SIZE_TOO_SMALL, TestSupport.RunProgram(folder, "DesktopHeapConfigurator.exe", out output, "-c", "-s"));
			Assert.Equal("Desktop Heap too small.", output.Trim());

			// Reconfiguring with -h 768 changes the registry value, so the next process, checking
			// against 768, expects HEAP_SIZE_RECOMMENDED.
			Assert.Equal((int)CheckResult.HEAP_RECONFIGURED, TestSupport.RunProgram(folder, "DesktopHeapConfigurator.exe", out output, "-s", "-h", "768"));
			Assert.Contains("768", output);

			Assert.Equal((int)CheckResult.HEAP_SIZE_RECOMMENDED, TestSupport.RunProgram(folder, "DesktopHeapConfigurator.exe", out output, "-c", "-s", "-h", "768"));
			Assert.Equal("Desktop Heap satifies recommended size of 768 KB or more.", output.Trim());

			SeedHeap(null);
			// With the value gone the check expects HEAP_CHECK_FAILED, and an unknown option
			// expects INTERNAL_ERROR.
			Assert.Equal((int)CheckResult.HEAP_CHECK_FAILED, TestSupport.RunProgram(folder, "DesktopHeapConfigurator.exe", out output, "-c", "-s"));
			Assert.Equal((int)CheckResult.INTERNAL_ERROR, TestSupport.RunProgram(folder, "DesktopHeapConfigurator.exe", out output, "-x"));
		}

		[Fact]
		public void HeadlessConfiguratorWritesTheConfigurationBesideItself()
		{
			var folder = ServiceProgramTests.Install("configure");
			var data = Path.Combine(folder.FullName, "work");
			string output;
			// The manager built on the same folder reads back what the separate process wrote;
			// "a,b" is expected as two generic job types, in that order.
			Assert.Equal(0, TestSupport.RunProgram(folder, "ConfigureJobServer.exe", out output, "-XmlPort", "5001", "-WorkDir", data, "-generic", "a,b"));
			var server = new JobServerConfigurationManager(folder).GetStandaloneServerConfiguration();
			Assert.Equal(5001, server.MessagePort.Port);
			Assert.Equal(data, server.DataDirectory);
			Assert.Equal(new[] { "a", "b" }, server.GetGenericJobTypes().ToArray());

			Assert.Equal(0, TestSupport.RunProgram(folder, "ConfigureJobSpooler.exe", out output, "-XmlPort", "5002", "-jobserver"));
			var spooler = new JobServerConfigurationManager(folder).GetDistributedServerConfiguration();
			Assert.Equal(5002, spooler.MessagePort.Port);
			Assert.True(spooler.RunInternalJobServer);

			SeedHeap(512);
			// After seeding 512, -check is expected to reconfigure, and a plain check afterwards
			// expects HEAP_SIZE_OK.
			Assert.Equal((int)CheckResult.HEAP_RECONFIGURED, TestSupport.RunProgram(folder, "ConfigureJobServer.exe", out output, "-check"));
			Assert.Equal((int)CheckResult.HEAP_SIZE_OK, TestSupport.RunProgram(folder, "DesktopHeapConfigurator.exe", out output, "-c", "-s"));
		}

		[Fact]
		public void CommandLineIsParsedOrRefusedWithItsReason()
		{
			// The -ui value is matched without regard to case ("Console" gives CONSOLE).
			Assert.Equal(UIMode.TUI, new ConfigurationParameters(new[] { "-ui", "tui" }).UIMode);
			Assert.Equal(UIMode.CONSOLE, new ConfigurationParameters(new[] { "-ui", "Console" }).UIMode);
			Assert.Equal(UIMode.GUI, new ConfigurationParameters(new string[0]).UIMode);
			// A -ui followed by another option keeps the default GUI, while any other option alone
			// means NONE, a run without a window.
			Assert.Equal(UIMode.GUI, new ConfigurationParameters(new[] { "-ui", "-check" }).UIMode);
			Assert.Equal(UIMode.NONE, new ConfigurationParameters(new[] { "-XmlPort", "1" }).UIMode);

			// Unknown options and bad -ui values come back as ApplicationException with their
			// reason; a non-numeric port surfaces as a FormatException instead.
			Assert.Equal("Invalid command line parameter -bogus", Assert.Throws<ApplicationException>(() => new ConfigurationParameters(new[] { "-bogus" })).Message);
			Assert.Contains("'gui' or 'tui'", Assert.Throws<ApplicationException>(() => new ConfigurationParameters(new[] { "-ui", "web" })).Message);
			Assert.Throws<FormatException>(() => new ConfigurationParameters(new[] { "-XmlPort", "many" }));
		}
	}

	[Collection("program folder")]
	public class ConfiguratorWindowTests
	{
		/// <summary>
		/// Opens the window as ConfigureJobServer does, lets the action work on it on its own
		/// thread, and waits for the window to end.
		/// </summary>
		private static void WithWindow(bool spooler, UIMode mode, Action<ConfiguratorUI> action)
		{
			// Set on the window thread and read only after Join returns, so the test thread
			// rethrows the action's failure.
			Exception failure = null;
			var thread = new Thread(() =>
			{
				var window = new ConfiguratorUI(spooler, new GalbeRel.ConfigureJobServer.Configurator(spooler), mode);
				// The action runs once the window is shown, on the thread that created its
				// controls.
				window.Shown += (sender, e) =>
				{
					// On failure Application.Exit ends the message loop, so Join does not wait out
					// its full 60 seconds.
					try { action(window); }
					catch (Exception ex) { failure = ex; Application.Exit(); }
				};
				Application.Run(window);
			});
			// Windows Forms needs a single-threaded apartment, and it must be set before Start.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(60000), "window did not close");
			if (failure != null)
			{
				throw failure;
			}
		}

		private static T Find<T>(Form window, string name) where T : Control
		{
			// Searches nested controls too, and Single throws unless exactly one control has that
			// name.
			return (T)window.Controls.Find(name, true).Single();
		}

		[Theory]
		[InlineData(false, UIMode.GUI)]
		[InlineData(true, UIMode.TUI)]
		public void WindowStoresOnOkAndLeavesTheFileOnCancel(bool spooler, UIMode mode)
		{
			var manager = JobServerConfigurationManager.GetInstance();
			JobServerConfiguration before = spooler ? (JobServerConfiguration)manager.GetDistributedServerConfiguration() : manager.GetStandaloneServerConfiguration();
			var file = manager.GetConfigurationFile(before.ConfigFileBasename);
			// The text taken before the windows run is compared after Cancel and written back at
			// the end, so later tests see the file unchanged.
			string stored = File.ReadAllText(file.FullName);

			WithWindow(spooler, mode, window =>
			{
				Assert.Equal(before.MessagePort.Port.ToString(), Find<TextBox>(window, "xmlCommandPortTextBox").Text);
				// The SMTP and data directory panels are expected to be visible only in TUI mode,
				// the integrated job server panel only for the spooler.
				Assert.Equal(mode == UIMode.TUI, Find<Panel>(window, "smtpPanel").Visible);
				Assert.Equal(mode == UIMode.TUI, Find<Panel>(window, "dataDirectoryPanel").Visible);
				Assert.Equal(spooler, Find<Panel>(window, "integratedJobServerPanel").Visible);
				Find<TextBox>(window, "xmlCommandPortTextBox").Text = "6543";
				Find<Button>(window, "btnCancel").PerformClick();
			});
			// The port was edited before Cancel, so unchanged text shows that Cancel stored
			// nothing.
			Assert.Equal(stored, File.ReadAllText(file.FullName));

			WithWindow(spooler, mode, window =>
			{
				Find<TextBox>(window, "xmlCommandPortTextBox").Text = "6543";
				Find<TextBox>(window, "smtpHostTextBox").Text = "mail.example.com";
				Find<Button>(window, "btnOK").PerformClick();
			});
			// A manager on the file's folder reads the stored file back, rather than the instance
			// the window test started from.
			var after = new JobServerConfigurationManager(file.Directory);
			JobServerConfiguration changed = spooler ? (JobServerConfiguration)after.GetDistributedServerConfiguration() : after.GetStandaloneServerConfiguration();
			Assert.Equal(6543, changed.MessagePort.Port);
			Assert.Equal("mail.example.com", changed.SmtpHost);
			File.WriteAllText(file.FullName, stored);
		}
	}
}
