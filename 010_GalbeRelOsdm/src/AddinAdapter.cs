/*
 * Exposes an AddinView to the host as IAddinContract and, through IReflect, as a COM late-bound
 * dispatch object. Lifecycle calls from the host are forwarded to the view, with enum arguments
 * cast from the contract types to the view types. Every reflection query is answered from the
 * view's runtime type, which is captured once at construction. Each member ends with
 * GC.KeepAlive(this), so the adapter stays reachable until the forwarded call has returned.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.AddIn.Hosting;
using System.AddIn.Pipeline;
using System.Globalization;
using System.ComponentModel.Design;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// ComVisible with AutoDispatch lets COM clients call this class through IDispatch, and the
	/// IReflect members below report the view's members rather than this adapter's own.
	/// </summary>
	[AddInAdapter]
	[GuidAttribute("7B700247-42B0-4254-A847-EF5A012E42A6")]
	[ComVisibleAttribute(true)]
	[ClassInterfaceAttribute(ClassInterfaceType.AutoDispatch)]
	public class AddinAdapter : ContractBase, GalbeRel.Osdm.Contracts.IAddinContract, System.Reflection.IReflect
	{
		/// <summary>
		/// The wrapped view: every lifecycle call and every InvokeMember runs on this object.
		/// </summary>
		AddinView _view;
		/// <summary>
		/// This is the view's runtime type, not its declared type, so reflection also sees members
		/// that a derived view adds.
		/// </summary>
		System.Type _type;

		/// <summary>
		/// A null view throws at view.GetType(), so a constructed adapter always holds a non-null
		/// view.
		/// </summary>
		public AddinAdapter(AddinView view)
		{
			_view = view;
			_type = view.GetType();
			GC.KeepAlive(this);
		}

		public virtual FieldInfo GetField(String name,
			 BindingFlags bindingAttr)
		{
			var result = _type.GetField(name, bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		public virtual MemberInfo[] GetMember(String name,
			 BindingFlags bindingAttr)
		{
			var result = _type.GetMember(name, bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		public virtual MethodInfo GetMethod(String name,
			 BindingFlags bindingAttr,  Binder binder,  Type[] types,
			 ParameterModifier[] modifiers)
		{
			var result = _type.GetMethod(name, bindingAttr, binder, types, modifiers);
			GC.KeepAlive(this);
			return result;
		}

		public virtual MethodInfo GetMethod(String name,
			 BindingFlags bindingAttr)
		{
			var result = _type.GetMethod(name, bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		public virtual PropertyInfo GetProperty(String name,
			 BindingFlags bindingAttr)
		{
			var result = _type.GetProperty(name, bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		public virtual PropertyInfo GetProperty(String name,
			 BindingFlags bindingAttr,  Binder binder,  Type returnType,
			 Type[] types,  ParameterModifier[] modifiers)
		{
			var result = _type.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
			GC.KeepAlive(this);
			return result;
		}

		public virtual Type UnderlyingSystemType
		{
			get
			{
				var result = _type.UnderlyingSystemType;
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual FieldInfo[] GetFields(BindingFlags bindingAttr)
		{
			var result = _type.GetFields(bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		public virtual MemberInfo[] GetMembers(BindingFlags bindingAttr)
		{
			var result = _type.GetMembers(bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		public virtual PropertyInfo[] GetProperties(BindingFlags bindingAttr)
		{
			var result = _type.GetProperties(bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		public virtual MethodInfo[] GetMethods(BindingFlags bindingAttr)
		{
			var result = _type.GetMethods(bindingAttr);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The target argument is never used: the member is always invoked on _view, so a
		/// late-bound call made on this adapter runs the view's member of that name.
		/// </summary>
		public virtual Object InvokeMember(String name, BindingFlags invokeAttr, Binder binder, Object target, Object[] args, ParameterModifier[] modifiers, CultureInfo culture, String[] namedParameters)
		{
			Object tempLocalValue = _view;
			var result = _type.InvokeMember(name, invokeAttr, binder, tempLocalValue, args, modifiers, culture, namedParameters);
			GC.KeepAlive(this);
			return result;
		}


		/// <summary>
		/// The bool result is marshalled as a single byte for callers across the interop boundary.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool OnConnection( IServiceContainer serviceContainer,  GalbeRel.Osdm.Contracts.ConnectMode connectMode,  global::System.AddIn.Hosting.AddInToken addinInstance,  ref object[] custom)
		{
			// The cast converts by underlying integer value, so the contract and view ConnectMode
			// enums must keep the same number for each mode.
			var result = _view.OnConnection(serviceContainer, (ConnectMode)connectMode, addinInstance, ref custom);
			GC.KeepAlive(this);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool OnDisconnection( GalbeRel.Osdm.Contracts.RemoveMode removeMode, ref object[] custom)
		{
			// RemoveMode is cast the same way and depends on the same matching numbering.
			var result = _view.OnDisconnection((RemoveMode)removeMode, ref custom);
			GC.KeepAlive(this);
			return result;
		}

		public virtual void OnAddInsUpdate( ref object[] custom)
		{
			// custom is passed by ref, so a replacement array that the view assigns reaches the
			// caller.
			_view.OnAddInsUpdate(ref custom);
			GC.KeepAlive(this);
		}

		public virtual void OnBeginShutdown( ref object[] custom)
		{
			_view.OnBeginShutdown(ref custom);
			GC.KeepAlive(this);
		}

		public virtual void OnStartupComplete( ref object[] custom)
		{
			_view.OnStartupComplete(ref custom);
			GC.KeepAlive(this);
		}


		public virtual GalbeRel.Osdm.Contracts.IAddinTestsContract Tests
		{
			get
			{
				// A new AddinTestAdapter is created on each read. The result is null when the view
				// does not implement IAddinTests, so callers must check it before use.
				var v = _view as IAddinTests;
				if (v != null) return new AddinTestAdapter(v);
				else return null;
			}
		}
	}
}
