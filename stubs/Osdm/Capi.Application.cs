// Stand-in for the CAD system's native side: the application object of the host program, its
// documents, services, command input, user interface locks, loaded files, acquired add-ins and
// add-in menus. The host is not rebuilt: commands are kept as the host's input, files are loaded
// as one component each, and add-ins are acquired from the host's registrations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GalbeRel;
using GalbeRel.Internal;

// The tests read the stand-in host's menus.
[assembly: InternalsVisibleTo("GalbeRel.Tests")]

namespace GalbeRel.Internal
{
	public unsafe partial struct CAPI_APPLICATION
	{
		private static NativeObject application;

		/// <summary>The host's one application object; each call hands out one reference.</summary>
		public static CAPI_APPLICATION* InqApplication()
		{
			lock (typeof(CAPI_APPLICATION))
			{
				CAPI_APPLICATION* found = (CAPI_APPLICATION*)NativeHeap.Find(r => r == application, out _);
				if (found == null)
				{
					application = new NativeObject { Kind = "Application" };
					application.Values["Version"] = "GalbeRel Modeling (stand-in host)";
					application.Values["CurrentLanguage"] = "english";
					application.Values["Locks"] = 0;
					application.Values["Commands"] = new List<string>();
					return NativeHeap.New<CAPI_APPLICATION>(application);
				}
				application.References++;
				return found;
			}
		}

		/// <summary>The object kept under name on the application, made on first use.</summary>
		private static void* Part(CAPI_APPLICATION* app, string name, string kind)
		{
			NativeObject record = NativeHeap.Get(app);
			if (record == null) return null;
			object kept;
			if (!record.Values.TryGetValue(name, out kept) || NativeHeap.Get((void*)(IntPtr)kept) == null)
			{
				kept = (IntPtr)NativeHeap.New<CAPI_BASE>(new NativeObject { Kind = kind, References = 2 });
				record.Values[name] = kept;
			}
			else
			{
				NativeHeap.Get((void*)(IntPtr)kept).References++;
			}
			return (void*)(IntPtr)kept;
		}

		/// <summary>The active document: made on first use with an empty root assembly and one viewport.</summary>
		public static CAPI_3DDOCUMENT* InqActive3DDocument(CAPI_APPLICATION* app)
		{
			CAPI_3DDOCUMENT* document = (CAPI_3DDOCUMENT*)Part(app, "Active3DDocument", "Document3D");
			NativeObject record = NativeHeap.Get(document);
			if (record != null && !record.Values.ContainsKey("RootComponent"))
			{
				var root = new NativeObject { Kind = "Assembly" };
				root.Values["Name"] = "";
				record.Values["RootComponent"] = (IntPtr)NativeHeap.New<CAPI_COMPONENT>(root);
				IntPtr viewport = (IntPtr)NativeHeap.New<CAPI_VIEWPORT>(new NativeViewport { Kind = "Viewport", Name = "Default" });
				record.Values["Viewports"] = new[] { viewport };
				record.Values["ActiveViewport"] = viewport;
			}
			return document;
		}
		public static CAPI_SYSTEM_SETTINGS* InqSystemSettings(CAPI_APPLICATION* app) { return (CAPI_SYSTEM_SETTINGS*)Part(app, "SystemSettings", "SystemSettings"); }
		public static CAPI_GEOMATHLIB* InqGeoMathLib(CAPI_APPLICATION* app) { return (CAPI_GEOMATHLIB*)Part(app, "GeoMathLib", "GeoMathLib"); }
		public static CAPI_SHEETADVISOR_UTILITIES* InqSheetAdvisorUtilities(CAPI_APPLICATION* app) { return (CAPI_SHEETADVISOR_UTILITIES*)Part(app, "SheetAdvisorUtilities", "SheetAdvisorUtilities"); }

		public static CAPI_MODELER* InqModeler(CAPI_APPLICATION* app, double resolution)
		{
			CAPI_MODELER* modeler = (CAPI_MODELER*)Part(app, "Modeler", "Modeler");
			if (modeler != null) NativeHeap.Get(modeler).Values["Resolution"] = resolution;
			return modeler;
		}

		/// <summary>A copy of the version string, freed by the caller.</summary>
		public static char* InqVersion(CAPI_APPLICATION* app)
		{
			string version;
			NativeHeap.Inq(app, "Version", out version);
			return (char*)Marshal.StringToHGlobalUni(version);
		}

		public static CAPI_RESULT LockUserInterface(CAPI_APPLICATION* app)
		{
			NativeObject record = NativeHeap.Get(app);
			if (record == null) return CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
			record.Values["Locks"] = (int)record.Values["Locks"] + 1;
			return CAPI_RESULT.CAPI_SUCCESS;
		}

		/// <summary>Releases one user interface lock.</summary>
		public static void release(CAPI_APPLICATION* app)
		{
			NativeObject record = NativeHeap.Get(app);
			if (record != null && (int)record.Values["Locks"] > 0) record.Values["Locks"] = (int)record.Values["Locks"] - 1;
		}

		/// <summary>Puts the command into the host's input buffer.</summary>
		public static void PostCommand(CAPI_APPLICATION* app, char* command)
		{
			NativeObject record = NativeHeap.Get(app);
			if (record != null) ((List<string>)record.Values["Commands"]).Add(new string(command));
		}

		/// <summary>
		/// Hands the command to the host. The stand-in host evaluates one command of its own,
		/// "delete NAME", which deletes the root assembly's component of that name with its model;
		/// other commands are kept, with no result.
		/// </summary>
		public static CAPI_RESULT SendCommand(CAPI_APPLICATION* app, char* command, out object result)
		{
			result = null;
			NativeObject record = NativeHeap.Get(app);
			if (record == null) return CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE;
			string text = new string(command);
			((List<string>)record.Values["Commands"]).Add(text);
			if (!text.StartsWith("delete ")) return CAPI_RESULT.CAPI_SUCCESS;

			CAPI_3DDOCUMENT* document = InqActive3DDocument(app);
			NativeObject root = NativeHeap.Get((void*)(IntPtr)NativeHeap.Get(document).Values["RootComponent"]);
			NativeHeap.Release(document);
			var children = new List<IntPtr>(Module1.Kept(root, "Children", new IntPtr[0]));
			IntPtr component = children.Find(c => Module1.Kept(NativeHeap.Get((void*)c), "Name", "") == text.Substring(7).Trim());
			if (component == IntPtr.Zero) return Module1.Fail(CAPI_RESULT.CAPI_LISP);
			children.Remove(component);
			root.Values["Children"] = children.ToArray();
			Delete(component, new HashSet<IntPtr>());
			return CAPI_RESULT.CAPI_SUCCESS;
		}

		/// <summary>Drops the object and all it leads to, but not its parents.</summary>
		private static void Delete(IntPtr address, HashSet<IntPtr> deleted)
		{
			NativeObject record = NativeHeap.Get((void*)address);
			if (record == null || !deleted.Add(address)) return;
			NativeHeap.Drop((void*)address);
			foreach (KeyValuePair<string, object> value in record.Values)
			{
				if (value.Key == "Parents") continue;
				if (value.Value is IntPtr) Delete((IntPtr)value.Value, deleted);
				if (value.Value is IntPtr[]) foreach (IntPtr item in (IntPtr[])value.Value) Delete(item, deleted);
			}
		}

		/// <summary>
		/// Loads a part file of the stand-in's own: one line "box DX DY DZ" makes a part, named
		/// after the file, whose body is that block from the origin; it joins the root assembly.
		/// </summary>
		public static CAPI_RESULT LoadFile(CAPI_APPLICATION* app, char* fileName, out IntPtr[] components)
		{
			components = new IntPtr[0];
			string file = new string(fileName);
			string[] words = File.Exists(file) ? File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			double[] size = new double[3];
			if (words.Length != 4 || words[0] != "box" || !double.TryParse(words[1], out size[0]) || !double.TryParse(words[2], out size[1]) || !double.TryParse(words[3], out size[2]) || size[0] <= 0 || size[1] <= 0 || size[2] <= 0)
			{
				return Module1.Fail(CAPI_RESULT.CAPI_LOAD_FILE);
			}
			var part = new NativeObject { Kind = "Part" };
			part.Values["Name"] = Path.GetFileNameWithoutExtension(file);
			IntPtr address = (IntPtr)NativeHeap.New<CAPI_COMPONENT>(part);
			part.Values["Body"] = Module1.Block(size);
			NativeHeap.Get((void*)(IntPtr)part.Values["Body"]).Values["Part"] = address;

			CAPI_3DDOCUMENT* document = InqActive3DDocument(app);
			IntPtr root = (IntPtr)NativeHeap.Get(document).Values["RootComponent"];
			NativeObject assembly = NativeHeap.Get((void*)root);
			var children = new List<IntPtr>(Module1.Kept(assembly, "Children", new IntPtr[0]));
			children.Add(address);
			assembly.Values["Children"] = children.ToArray();
			part.Values["Parents"] = new[] { root };
			NativeHeap.Release(document);

			part.References++;
			components = new[] { address };
			return CAPI_RESULT.CAPI_SUCCESS;
		}
	}
}

internal partial class Module1
{
	/// <summary>The host's add-in registrations: per ProgID the file, class and kind it loads.</summary>
	internal static readonly Dictionary<string, Tuple<string, string, GalbeRel.Osdm.AddinType>> RegisteredAddins = new Dictionary<string, Tuple<string, string, GalbeRel.Osdm.AddinType>>();
	private static readonly Dictionary<string, IOsdmAddin> acquiredAddins = new Dictionary<string, IOsdmAddin>();
	private static int objRefCount;

	internal static void AppHelper_InvalidateAppRef(int count) { }
	internal static int AppHelper_GetObjRefCountAndClear() { int count = objRefCount; objRefCount = 0; return count; }
	internal static void AppHelper_ResetModuleLocalGCObjRefCount(int count) { objRefCount = count; }

	/// <summary>The acquired add-in; one not yet acquired is loaded from its registration and connected to the application.</summary>
	internal static unsafe IOsdmAddin API_AcquireAddin(GalbeRel.Osdm.Application app, char* progId, out GalbeRel.Osdm.AddinLoadStatus status)
	{
		string id = new string(progId);
		status = GalbeRel.Osdm.AddinLoadStatus.AlreadyLoaded;
		lock (acquiredAddins)
		{
			IOsdmAddin addin;
			if (acquiredAddins.TryGetValue(id, out addin)) return addin;
			Tuple<string, string, GalbeRel.Osdm.AddinType> registration;
			if (!RegisteredAddins.TryGetValue(id, out registration)) return null;
			addin = GalbeRel.Osdm.LoadAddinManager.LoadAddin(id, registration.Item2, registration.Item1, registration.Item3);
			if (addin == null) return null;
			object[] custom = new object[1];
			addin.OnConnection(app, ConnectMode.AfterStartup, addin, ref custom);
			acquiredAddins[id] = addin;
			status = GalbeRel.Osdm.AddinLoadStatus.NewlyLoaded;
			return addin;
		}
	}

	/// <summary>Disconnects and forgets an acquired add-in; false when it was not acquired.</summary>
	internal static unsafe bool API_ReleaseAddin(char* progId)
	{
		string id = new string(progId);
		IOsdmAddin addin;
		lock (acquiredAddins)
		{
			if (!acquiredAddins.TryGetValue(id, out addin)) return false;
			acquiredAddins.Remove(id);
		}
		object[] custom = new object[1];
		addin.OnDisconnection(RemoveMode.UserClosed, ref custom);
		GalbeRel.Osdm.LoadAddinManager.UnloadAddin(id);
		return true;
	}

	internal static unsafe void CAPI_CreateMenu(IOsdmAddin addin, char* title)
	{
		lock (Menus.Groups)
		{
			Menus.Groups[addin] = new string(title);
			Menus.Buttons[addin] = new Dictionary<string, Menus.Button>();
		}
	}

	/// <summary>Adds a button to the add-in's menu; there must be one.</summary>
	internal static unsafe void CAPI_AddMenuButton(IOsdmAddin addin, char* title, char* icon, ActionType actionType, char* action)
	{
		lock (Menus.Groups)
		{
			Menus.Buttons[addin][new string(title)] = new Menus.Button { Icon = new string(icon), ActionType = (int)actionType, Action = new string(action) };
		}
	}

	internal static unsafe void CAPI_RemoveMenuButton(IOsdmAddin addin, char* title)
	{
		lock (Menus.Groups)
		{
			Dictionary<string, Menus.Button> buttons;
			if (Menus.Buttons.TryGetValue(addin, out buttons)) buttons.Remove(new string(title));
		}
	}

	internal static void CAPI_RemoveMenu(IOsdmAddin addin)
	{
		lock (Menus.Groups)
		{
			Menus.Groups.Remove(addin);
			Menus.Buttons.Remove(addin);
		}
	}
}

internal partial class Module1
{
	private unsafe delegate void AddinVisitor(char* addinName, char* assemblyFile, char* className, [MarshalAs(UnmanagedType.U1)] bool isSystemAddin);

	/// <summary>
	/// Calls the visitor function with each registered add-in assembly's ProgID, file and class; a
	/// source file add-in has no assembly before it is loaded.
	/// </summary>
	internal static unsafe void CAPI_VisitAddins(IntPtr visitorFunction)
	{
		// Mono hands back the delegate the pointer was made from, of the caller's own type.
		Delegate visitor = Marshal.GetDelegateForFunctionPointer(visitorFunction, typeof(AddinVisitor));
		foreach (KeyValuePair<string, Tuple<string, string, GalbeRel.Osdm.AddinType>> registration in RegisteredAddins)
		{
			if (registration.Value.Item3 == GalbeRel.Osdm.AddinType.DotNetSourceFileAddin) continue;
			fixed (char* addinName = registration.Key, file = registration.Value.Item1, className = registration.Value.Item2 ?? "")
			{
				visitor.DynamicInvoke((IntPtr)addinName, (IntPtr)file, (IntPtr)className, registration.Value.Item3 == GalbeRel.Osdm.AddinType.DotNetSystemAddin);
			}
		}
	}
}
