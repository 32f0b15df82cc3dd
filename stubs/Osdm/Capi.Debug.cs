// Stand-in for the CAD system's native side: its debugging entry points, its viewports, the
// registration of the wrapper factories of three native types, and the native module's memory
// functions.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GalbeRel;
using GalbeRel.Internal;

namespace GalbeRel.Internal
{
	public static unsafe class CAPI_Debug
	{
		/// <summary>The folder the tests of the host work in: the current one.</summary>
		public static char* CAPI_InqTestBaseDir()
		{
			return (char*)Marshal.StringToHGlobalUni(Environment.CurrentDirectory);
		}

		public static char* CAPI_InqSupportedCLRVersion()
		{
			return (char*)Marshal.StringToHGlobalUni("v4.0.30319");
		}

		/// <summary>Stops in an attached debugger; without one there is nothing to stop in.</summary>
		public static void CAPI_Break()
		{
			if (System.Diagnostics.Debugger.IsAttached)
			{
				System.Diagnostics.Debugger.Break();
			}
		}

		/// <summary>The host has no main window here.</summary>
		public static void* CAPI_GetMainWindowHandle()
		{
			return null;
		}

		/// <summary>Presses the add-in's menu button of that title, as a user would.</summary>
		public static void CAPI_SimulateButtonClick(IOsdmAddin addin, char* title)
		{
			Menus.Click(addin, new string(title));
		}

		/// <summary>The cross product of two three-component vectors; null for others.</summary>
		public static double[] CAPI_CalcVectorCrossProduct(double[] a, double[] b)
		{
			if (a == null || b == null || a.Length != 3 || b.Length != 3)
			{
				return null;
			}
			return Module1.Cross(a, b);
		}

		public static void CAPI_InqSpecialDoubleValues(ref double maxPos, ref double maxNeg, ref double minPos, ref double minNeg, ref double posInf, ref double negInf, ref double nan)
		{
			maxPos = double.MaxValue;
			maxNeg = -double.MaxValue;
			minPos = double.Epsilon;
			minNeg = -double.Epsilon;
			posInf = double.PositiveInfinity;
			negInf = double.NegativeInfinity;
			nan = double.NaN;
		}

		public static void CAPI_InqSpecialFloatValues(ref float posInf, ref float negInf, ref float nan)
		{
			posInf = float.PositiveInfinity;
			negInf = float.NegativeInfinity;
			nan = float.NaN;
		}
	}

	/// <summary>A viewport: its name and the paths of the items it hides.</summary>
	internal class NativeViewport : NativeObject
	{
		internal string Name;
		internal readonly HashSet<string> Hidden = new HashSet<string>();
	}

	public static unsafe class CAPI_Viewport
	{
		public static void CAPI_SetGalbeRelDotNetInteropFlagAndCreationCallbackForViewport(void* factory)
		{
			Module1.RegisterFactory("Viewport", factory);
		}

		/// <summary>The name as a string the caller frees with Module1.free.</summary>
		public static char* CAPI_GetName(CAPI_VIEWPORT* viewport)
		{
			var record = NativeHeap.Get<NativeViewport>(viewport);
			return record == null ? null : (char*)Marshal.StringToHGlobalUni(record.Name ?? "");
		}

		public static CAPI_RESULT CAPI_IsItemVisible(CAPI_VIEWPORT* viewport, string path, out bool visible)
		{
			visible = false;
			var record = NativeHeap.Get<NativeViewport>(viewport);
			if (record == null) return Module1.Fail(CAPI_RESULT.CAPI_ENTITY_NOT_AVAILABLE);
			visible = !record.Hidden.Contains(path);
			return CAPI_RESULT.CAPI_SUCCESS;
		}
	}

	public static unsafe class CAPI_Assembly
	{
		public static void CAPI_SetGalbeRelDotNetInteropFlagAndCreationCallbackForAssembly(void* factory)
		{
			Module1.RegisterFactory("Assembly", factory);
		}
	}

	public static unsafe class CAPI_BSplineCurve
	{
		public static void CAPI_SetGalbeRelDotNetInteropFlagAndCreationCallbackForBSplineCurve(void* factory)
		{
			Module1.RegisterFactory("BSplineCurve", factory);
		}
	}

	/// <summary>
	/// The menus the add-ins made: per add-in its group title and its buttons with their actions.
	/// </summary>
	internal static class Menus
	{
		internal class Button
		{
			internal string Icon;
			internal int ActionType;
			internal string Action;
		}

		internal static readonly Dictionary<IOsdmAddin, string> Groups = new Dictionary<IOsdmAddin, string>();
		internal static readonly Dictionary<IOsdmAddin, Dictionary<string, Button>> Buttons = new Dictionary<IOsdmAddin, Dictionary<string, Button>>();
		internal static readonly List<string> Performed = new List<string>();

		/// <summary>Records the pressed button's action as performed; false when there is no such button.</summary>
		internal static bool Click(IOsdmAddin addin, string title)
		{
			lock (Groups)
			{
				Dictionary<string, Button> buttons;
				Button button;
				if (addin == null || !Buttons.TryGetValue(addin, out buttons) || !buttons.TryGetValue(title, out button))
				{
					return false;
				}
				Performed.Add(button.Action);
				return true;
			}
		}
	}
}

internal partial class Module1
{
	internal static unsafe void RegisterFactory(string nativeType, void* factory)
	{
		lock (CAPI_UNIQUE_BASE.TypeFactories)
		{
			CAPI_UNIQUE_BASE.TypeFactories[nativeType] = (IntPtr)factory;
		}
	}

	/// <summary>Frees memory the native side handed out.</summary>
	internal static unsafe void free(void* memory)
	{
		Marshal.FreeHGlobal((IntPtr)memory);
	}

	/// <summary>Deletes a native object the caller owns.</summary>
	internal static unsafe void delete(void* obj)
	{
		NativeHeap.Release(obj);
	}
}

namespace GalbeRel.Internal
{
	/// <summary>
	/// The native type store: per native type, the handle of the factory its wrapper class
	/// registered.
	/// </summary>
	public static unsafe class cdecl
	{
		public static void add_object_vtor_in_type_store(void* factory, string nativeType)
		{
			Module1.RegisterFactory(nativeType, factory);
		}
	}

	public unsafe partial struct CAPI_UNIQUE_BASE
	{
		public static void add_object_vctor(void* factory, string nativeType)
		{
			Module1.RegisterFactory(nativeType, factory);
		}
	}
}

internal partial class Module1
{
	internal static unsafe void set_SystemSettings_constructor(void* factory) { RegisterFactory("SystemSettings", factory); }
}

/// <summary>The design model's registrations of the factories of its native types.</summary>
public static unsafe class DesignModel
{
	public static void set_ComponentContent_constructor(void* factory) { Module1.RegisterFactory("ComponentContent", factory); }
	public static void set_Cone_constructor(void* factory) { Module1.RegisterFactory("Cone", factory); }
	public static void set_Container_constructor(void* factory) { Module1.RegisterFactory("Container", factory); }
	public static void set_CoordinateSystem_constructor(void* factory) { Module1.RegisterFactory("CoordinateSystem", factory); }
	public static void set_Cylinder_constructor(void* factory) { Module1.RegisterFactory("Cylinder", factory); }
	public static void set_Edge2D_constructor(void* factory) { Module1.RegisterFactory("Edge2D", factory); }
	public static void set_Ellipse_constructor(void* factory) { Module1.RegisterFactory("Ellipse", factory); }
	public static void set_Feature_constructor(void* factory) { Module1.RegisterFactory("Feature", factory); }
	public static void set_Line2D_constructor(void* factory) { Module1.RegisterFactory("Line2D", factory); }
	public static void set_Line_constructor(void* factory) { Module1.RegisterFactory("Line", factory); }
	public static void set_Loop2D_constructor(void* factory) { Module1.RegisterFactory("Loop2D", factory); }
	public static void set_TrimmedCurve_constructor(void* factory) { Module1.RegisterFactory("TrimmedCurve", factory); }
	public static void set_TrimmedSurface_constructor(void* factory) { Module1.RegisterFactory("TrimmedSurface", factory); }
	public static void set_Vertex_constructor(void* factory) { Module1.RegisterFactory("Vertex", factory); }
}
