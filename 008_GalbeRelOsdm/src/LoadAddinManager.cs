/*
 * Keeps the process-wide add-in loaders and routes add-in load, unload and service-name requests
 * to them. On first use the static constructor has the native side report each registered add-in
 * through AddinVisitor, which records the add-in's directory and whether it is a system add-in.
 * Those records then feed the assembly-resolve search paths and the roots handed to
 * SystemAddinLoader, so the visit must come first. Loading picks one loader from the file
 * extension and the add-in type, while unloading and service lookups try the source, old managed
 * and system loaders in that order.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using GalbeRel.Osdm;
using System.Security.Permissions;

using vc.cppcli.attributes.j;
using vc.cppcli.attributes.k;
using vc.cppcli.attributes.cl;

namespace GalbeRel.Osdm
{
	#region LoadAddinManager
	internal partial class LoadAddinManager
	{
		#region Fields
		private static IAddinLoader sourceAddinLoader;
		private static IAddinLoader oldManagedAddinLoader;
		private static IAddinLoader systemAddinLoader;
		private static ArrayList addinInfos;
		private static ArrayList knownPaths;
		#endregion

		#region Construction and Init

		static LoadAddinManager()
		{
			addinInfos = new ArrayList();
			knownPaths = new ArrayList();
			Initialize();
		}

		//! visits the registered add-ins, then makes the loaders
		private static unsafe void Initialize()
		{
			AddinVisitorDelegate visitor = new AddinVisitorDelegate(AddinVisitor);
			Module1.CAPI_VisitAddins(Marshal.GetFunctionPointerForDelegate(visitor));
			// The function pointer stays valid only while the delegate is alive, so the delegate
			// is kept reachable until the visit returns.
			GC.KeepAlive(visitor);
			InstallAssemblyResolve(AppDomain.CurrentDomain);

			sourceAddinLoader = new SourceAddinLoader();
			oldManagedAddinLoader = new OldManagedAddinLoader();
			systemAddinLoader = new SystemAddinLoader(GetAddinRoots(), GetPipelineRoot());
		}
		#endregion

		#region Fields
		//! helper class to store info about addins
		private class ManagedAddinInfo
		{
			public bool m_isSystemAddin;
			public string m_addinPath;

			public ManagedAddinInfo ([MarshalAs(UnmanagedType.U1)] bool isSystemAddin, string addinPath)
			{
				m_isSystemAddin = isSystemAddin;
				m_addinPath = addinPath;
			}
		};
		#endregion

		#region Methods
		private static System.Reflection.Assembly OnAssemblyResolve (object sender, ResolveEventArgs args)
		{
			// Only the simple name before the first comma is used: "Foo.Bar, Culture=neutral"
			// probes for Foo.Bar.dll in each known path in order, and the first file found is
			// loaded; if nothing matches, null is returned.
			string[] split = args.Name.Split (",".ToCharArray ());
			string assemblyName = split[0];

			for (int i = 0; i < knownPaths.Count; i++)
			{
				FileInfo test = new FileInfo (String.Format ("{0}\\{1}.dll", knownPaths[i], assemblyName));
				if (test.Exists)
				{
					return System.Reflection.Assembly.LoadFrom (test.FullName);
				}
			}

			return null;
		}

		//! visitor that tries to populate the addinInfoList
		unsafe internal delegate void AddinVisitorDelegate(char* directory, char* assemblyFile, char* classname,
			[MarshalAs(UnmanagedType.U1)] bool isSystemAddin);

		unsafe internal static void AddinVisitor(
			char* directory,
			char* assemblyFileNameW,
			char* extension,
			[MarshalAs(UnmanagedType.U1)] bool isSystemAddin)
		{

			try
			{
				string assemblyFileName = new string(assemblyFileNameW);
				// The directory of the assembly file becomes the add-in root, so
				// C:\Addins\Foo\Foo.dll gives C:\Addins\Foo.
				string addinRoot = new FileInfo (assemblyFileName).Directory.FullName;

				ManagedAddinInfo info = new ManagedAddinInfo (isSystemAddin, addinRoot);
				addinInfos.Add (info);
			}
			catch (System.Exception)
			{
				// ignore bad addins
			}
		}


		private static string[] GetAddinRoots ()
		{
			ArrayList pathList = new ArrayList ();
			for (int i = 0; i < addinInfos.Count; ++i)
			{
				ManagedAddinInfo addinInfo = (ManagedAddinInfo) addinInfos[i];
				if (addinInfo.m_isSystemAddin)
				{
					// m_addinPath is already a directory, so this takes its parent: C:\Addins\Foo
					// yields C:\Addins, and system add-ins that share that parent add it once.
					string path = new FileInfo (addinInfo.m_addinPath).DirectoryName;
					if (!pathList.Contains (path))
					{
						pathList.Add (path);
					}
				}
			}

			return (string[]) pathList.ToArray (typeof (string));

		}

		private static string GetPipelineRoot()
		{
			string path = new FileInfo (System.Reflection.Assembly.GetExecutingAssembly().Location).Directory.FullName;
			path = Path.Combine (path, "AddInsPipeline");
			return path;
		}

		private static string GetPersonalityInternalPath()
		{
			FileInfo addinloaderDll = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string addinLoaderPath = addinloaderDll.Directory.FullName;
			string addinLoaderName = addinloaderDll.Directory.Name;

            // For a loader folder C:\App\bin this gives C:\App\bin\..\personality\internal\bin,
            // which resolves to C:\App\personality\internal\bin.
            return Path.Combine(addinLoaderPath, Path.Combine("..\\personality\\internal\\", addinLoaderName));
        }

		private static void InstallAssemblyResolve (AppDomain appDomain)
		{
			// find the path where the addin loader lives
			string myPath = new FileInfo (System.Reflection.Assembly.GetExecutingAssembly ().Location).Directory.FullName;
			// Probing order is this folder, the pipeline root, the personality internal folder,
			// and then each distinct add-in root; the first three are added without a duplicate
			// check.
			knownPaths.Add (myPath);
			knownPaths.Add (GetPipelineRoot());

            knownPaths.Add(GetPersonalityInternalPath());

			for (int i = 0; i < addinInfos.Count; ++i)
			{
				ManagedAddinInfo addinInfo = (ManagedAddinInfo) addinInfos[i];
				string path = addinInfo.m_addinPath;
				if (!knownPaths.Contains (path))
				{
					knownPaths.Add (path);
				}
			}

			// The handler is attached only after knownPaths is complete, since it reads the list
			// each time the runtime cannot find an assembly.
			appDomain.AssemblyResolve += new ResolveEventHandler (OnAssemblyResolve);
		}

		internal static IOsdmAddin LoadAddin(string addinid, string addinclassname, string filename, AddinType addinType)
		{
			// Slashes are normalized before the extension test, which is case-sensitive. A .cs or
			// .vb file goes to the source loader. A .dll needs a class name and goes to the system
			// or the old managed loader by addinType. Anything else returns null.
			string file = filename.Replace('/', '\\');
			IAddinLoader loader = null;
			if (file.EndsWith(".cs") || file.EndsWith(".vb"))
				loader = sourceAddinLoader;
			else if (file.EndsWith(".dll"))
			{
                if (!String.IsNullOrEmpty(addinclassname))
                {
                    if (addinType == AddinType.DotNetSystemAddin)
                        loader = systemAddinLoader;
                    else
                        loader = oldManagedAddinLoader;
                }
                else
                {
                    System.Console.WriteLine("No AddinClass specified for .NET assembly");
                }
			}
			if (loader != null)
				return loader.Load(addinid, file, addinclassname);
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)] 
		internal static bool TryUnload(IAddinLoader loader, string addinid)
		{
			if (loader == null)
				return false;
			// A loader that throws counts as not having unloaded; any nonzero Unload result means
			// success.
			int ok = 0;
			try
			{
				ok = loader.Unload(addinid);
			}
			catch (System.Exception)
			{
			}
			return (ok != 0 ? true : false);
		}

		internal static void UnloadAddin(string addinid)
		{
			// Stops at the first loader that reports the id as unloaded.
			if (!TryUnload(sourceAddinLoader, addinid))
				if (!TryUnload(oldManagedAddinLoader, addinid))
					TryUnload(systemAddinLoader, addinid);
		}

		internal static String GetAddinNameFromService(string serviceName)
		{
			string addinName = null;
			// Each loader is asked only while no earlier one gave a name; null means that no
			// loader knew the service.
			if (sourceAddinLoader != null)
			{
				addinName = sourceAddinLoader.GetAddinNameFromService(serviceName);
			}
			if (addinName == null)
			{
				if (oldManagedAddinLoader != null)
					addinName = oldManagedAddinLoader.GetAddinNameFromService(serviceName);
				if (addinName == null)
				{
					if (systemAddinLoader != null)
						addinName = systemAddinLoader.GetAddinNameFromService(serviceName);
				}
			}
			return addinName;
		}
		#endregion
	};
	#endregion
}
