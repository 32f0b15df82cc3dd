/*
 * Wraps the native application object in a COM-visible managed Application that forwards each call
 * to its native partner pointer. Strings are passed as temporary UTF-16 buffers that are freed
 * after the call, and most non-success result codes are reported through Module1.RaiseOsdmError.
 * Returned native objects are wrapped with UniqueBase.createObject and cast to the expected
 * managed type. The Application is also a service container: the drop service is the instance
 * itself, and the debug and math services are built on demand. An unknown service triggers loading
 * the add-in mapped to it, on the dispatcher control's thread. AppHelper can register a TCP
 * remoting server that exposes AppFactory, and AppFactory.ConnectToServer reaches that singleton
 * from a client process using the same port and URI.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using vc.cppcli.attributes;

using GalbeRel.Internal;


[assembly: CppInlineNamespace("GalbeRel.Internal")] 

namespace GalbeRel.Osdm{
/// <summary>
/// Holds the process-wide remoting and collection helpers; Application's static constructor creates
/// the one instance shown.
/// </summary>
[ClassInterface(ClassInterfaceType.None)]
[ComVisible(false)]
internal class AppHelper
{
	/// <summary>
	/// Runs at most once per process, guarded by RemotingChannelRegistered. It registers a TCP
	/// server channel on InqRemotingPort and exposes AppFactory as a singleton well-known type, so
	/// every client that connects to that port and URI shares one AppFactory.
	/// </summary>
	private static void RegisterAsServer()
	{
		if(!RemotingChannelRegistered)
		{
			// Create the server channel.
			System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider provider = 
				new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
			
			// Full lets the binary formatter deserialize any serializable type, including object
			// references passed in from clients, which remoting callbacks rely on.
			provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full; 
			
			System.Collections.IDictionary props = new System.Collections.Hashtable();
			props["port"] = AppHelper.InqRemotingPort();
			// rejectRemoteRequests makes the channel accept connections only from the local
			// machine.
			props["rejectRemoteRequests"] = true;
			
			System.Runtime.Remoting.Channels.Tcp.TcpChannel serverChannel = 
				new System.Runtime.Remoting.Channels.Tcp.TcpChannel(props, null, provider);
			System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(serverChannel, false);
			
			// ConnectToServer appends this same URI to its URL, so the two must stay equal.
			System.String objUri = "42";
			System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(
				typeof(GalbeRel.Osdm.AppFactory), 
				objUri,
				System.Runtime.Remoting.WellKnownObjectMode.Singleton); 
			
			RemotingChannelRegistered = true;
		}
	}

	/// <summary>
	/// Starts the periodic collection thread once; gbcThreadRunning is never cleared, so later
	/// calls do nothing.
	/// </summary>
	void InitGBCThread()
	{
		if(!gbcThreadRunning)
		{
			gbcThreadRunning = true;

			System.Threading.Thread gbcThread = new System.Threading.Thread(new System.Threading.ThreadStart(
				GBCThread));

			gbcThread.Start();
		}
	}

	// Static methods
	// ----------------------------------

	////
	// GBCThread is a thread that wakes up once every minute
	// and forces garbage collection. It is a work-around for
	// kernel memory exhaustion caused by tcp connections.

	private static void GBCThread()
	{
		while(true)
		{
			// The 60*1000 ms sleep gives one collection per minute, and the loop never exits.
			System.Threading.Thread.Sleep(60*1000);

			
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Fixed port shared by the server channel and the RemotingPort property, which clients read to
	/// build their URL.
	/// </summary>
	public static int InqRemotingPort()
	{
		return 2307;
	}

	/// <summary>
	/// Set after the channel and service type are registered, so a second RegisterAsServer call
	/// skips both.
	/// </summary>
	private static bool RemotingChannelRegistered;

	private static bool gbcThreadRunning;

	private static System.Runtime.InteropServices.GCHandle 
		triggerAppShutdownreference = new GCHandle();
}
/// <summary> 
/// GalbeRel Modeling application.
/// </summary> 
/// 
[ProvidesService(typeof(IOsdmDropEventService))]
[ProvidesService(typeof(IMathUtility))]
[ProvidesService(typeof(IDebug))]
[Description("GalbeRel Modeling application.")]
[ComVisible(true)]
[Guid("02336993-2117-41C2-B3DE-EA5F6A358B7B")]
[ClassInterface(ClassInterfaceType.AutoDispatch)]
public partial class Application : Meta  
,IApplication, IFrame, IServiceProvider, IServiceContainer, IOsdmDropEventService
{
	/// <summary>
	/// Signature for a native drop callback: both strings arrive as UTF-16 pointers, and the result
	/// is marshalled as a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private unsafe delegate bool DropHandlerDelegate(char * entityStr, char * folder);

	private DropHandlerDelegate	DropHandlerDelegateinstance;

	/// <summary>
	/// Created on the constructing thread; its window handle is what lets Invoke marshal add-in
	/// loading back to that thread.
	/// </summary>
	private System.Windows.Forms.Control dispatcherControl;

	/// <summary>
	/// Multicast delegate behind the Drop event; it is null while there are no subscribers.
	/// </summary>
	private IOsdmDropEventService.OsdmDropEventHandler dropEventHandlers;

	/// <summary>
	/// Weak references to every constructed Application, shared by all instances. Each access goes
	/// through ArrayList.Synchronized over the same underlying list. The references are weak so
	/// that the list does not keep instances alive.
	/// </summary>
	private static System.Collections.ArrayList raiseList;

	// Number of outstanding user interface locks.
	private int lockUserInterfaceCounter;

	/// <summary>
	/// Created by the static constructor.
	/// </summary>
	private static AppHelper initHelper;

	/// <summary>
	/// Backing store for every IServiceContainer call on this class.
	/// </summary>
	private ServiceContainer _appservices;


	/// <summary>
	/// Builds a selection item from the entity string in the active 3D document, parses the folder
	/// as an absolute URI, and raises Drop. Any exception, including a relative folder path that
	/// Uri rejects, is printed and returned as false, so it never propagates into the native
	/// caller.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe private bool DropHandler(char * entityStr, char * folder)
	{
		try
		{
			ISelectionItem sitem = 
				this.InqIActive3DDocument().CreateISelectionItem(new string(entityStr));

			// The URL that is passed is the URL of the folder.

			Uri dropUri = new Uri(new string(folder), UriKind.Absolute);

			this.raise_Drop(this, new OsdmDropEventArgs(sitem, dropUri));

			return true;
		}
		catch(Exception e)
		{
			Console.Write("Error handling drop ");
			Console.WriteLine(e.ToString());
			return false;
		}	
	}


	/// <summary>
	/// CreateControl forces the window handle to exist on the calling thread. InvokeRequired and
	/// Invoke depend on that handle; without it, InvokeRequired reports false on every thread.
	/// </summary>
	private void CreateDispatcher()
	{
		this.dispatcherControl = new System.Windows.Forms.Control();

		this.dispatcherControl.CreateControl();

		this.dispatcherControl.Text = "Dispatcher Control";

		this.dispatcherControl.Name = "DISPATCHER_CONTROL"; 
		
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Discards the load status so that the method fits the one-string delegate used with Invoke.
	/// </summary>
	private void AcquireAddinHelper(String addinName)
	{
		AddinLoadStatus status;
		AcquireAddin(addinName, out status);		
	}

	/// <summary>
	/// Invoke blocks until the add-in has loaded on the dispatcher's thread, so the service query
	/// that follows sees whatever the add-in registered.
	/// </summary>
	private void InvokeAcquireAddin(String addinName)
	{
		if(this.dispatcherControl.InvokeRequired)
		{
			acquireAddinHelperDelegate adh = new acquireAddinHelperDelegate(AcquireAddinHelper);
			object[] aobj = new object[1];
			aobj[0] = addinName;
			this.dispatcherControl.Invoke(adh, aobj);
		}
		else
		{
			AcquireAddinHelper(addinName);
		}
	}


	 
	 // OsdmDropEventHandler Event
    // ------------------------------------------------------------------

    public virtual event IOsdmDropEventService.OsdmDropEventHandler Drop { 
        // Synchronized locks the instance, so concurrent add and remove calls cannot lose a
        // handler while combining the delegate.
        [MethodImpl(MethodImplOptions.Synchronized)] 
        add { 
			this.dropEventHandlers = (IOsdmDropEventService.OsdmDropEventHandler) System.Delegate.Combine(this.dropEventHandlers, value);
			
			GC.KeepAlive(this);
        } 
        [MethodImpl(MethodImplOptions.Synchronized)] 
        remove { 
            this.dropEventHandlers = (IOsdmDropEventService.OsdmDropEventHandler) System.Delegate.Remove(this.dropEventHandlers, value);
            GC.KeepAlive(this);
        } 
    } 

    /// <summary>
    /// Copies the field first, so a handler removed on another thread between the null check and
    /// the call cannot leave a null delegate.
    /// </summary>
    [SpecialName]
    protected virtual void raise_Drop(Object value0, OsdmDropEventArgs value1) { 
        IOsdmDropEventService.OsdmDropEventHandler eh = this.dropEventHandlers;
        if (eh != null)  
            eh(value0, value1);
    }

	

	/// <summary>
	/// Native cleanup runs only when disposing is false. The finally still calls the base Dispose
	/// if closing the partner throws, and HandleProcessCorruptedStateExceptions lets
	/// corrupted-state exceptions from native code reach that finally.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(
		[MarshalAs(UnmanagedType.U1)]
		bool disposing)
	{
		if(!disposing)
		{
			try
			{
				unsafe {
					CAPI_WRAPPER_close();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}



	/// <summary>
	/// Closes this wrapper in order: it invalidates the module's application reference, removes
	/// this instance's weak reference from raiseList, and then releases the native partner before
	/// detaching it.
	/// </summary>
	unsafe private void CAPI_WRAPPER_close()
	{			
		// Decrement internal lock users count

		System.WeakReference ref_item = null;

		Module1.AppHelper_InvalidateAppRef(0);

		if (raiseList != null)
		{
			System.Collections.ArrayList al = System.Collections.ArrayList.Synchronized(raiseList);

			// scan for us. find ourselves

			System.Collections.IEnumerator myEnumerator = al.GetEnumerator();

			ref_item = null;

			while (myEnumerator.MoveNext())
			{				
				System.WeakReference weak_ref = (System.WeakReference) myEnumerator.Current;
				
				try
				{
					// A collected target reads as null and never matches; if several entries point
					// here, the last match is the one removed.
					if (this == weak_ref.Target)
					{
						ref_item = weak_ref;
					}

				}
				catch(System.InvalidOperationException) 
				{
					// Just catch. This is an exception thrown if the weak ref is edited for this object.
				}
			}


			// Removal happens after enumeration, because changing the list while enumerating it
			// would make MoveNext throw.
			if (ref_item  != null)
			{
				al.Remove(ref_item);
			}
		}

		CAPI_APPLICATION* pInternal = (CAPI_APPLICATION*) getPartner();
		if(pInternal != null) {
			
			// Releases the native application once per UI lock still outstanding. For example, two
			// unbalanced LockUserInterface calls give two releases here.
			if (this.lockUserInterfaceCounter != 0) { 
				do { 
					--this.lockUserInterfaceCounter; 
					CAPI_APPLICATION.release(pInternal);
				}
				while (this.lockUserInterfaceCounter != 0); 
			} 

			// One more release, this time through the reference-count base, after the lock
			// releases.
			--this.lockUserInterfaceCounter; 	
			CAPI_BASE_REFCOUNT.release((CAPI_BASE_REFCOUNT*) pInternal);
		}
		nullifyPartner();
	}

	/// <summary>
	/// Saves and clears the module's object reference count, runs a full collection, and waits for
	/// finalizers such as Application's Dispose(false) path. It then restores the module's count
	/// from the saved value.
	/// </summary>
	internal static void _forceGC()
	{
		int			runCount;

		runCount = Module1.AppHelper_GetObjRefCountAndClear();
		
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		            
		Module1.AppHelper_ResetModuleLocalGCObjRefCount(runCount);
	}

	internal static void triggerAppShutdown()
	{

	}


	//////////////////////////////////////////////////////////
	// Private members ///////////////////////////////////////
	//////////////////////////////////////////////////////////

	private protected unsafe 	CAPI_APPLICATION*	getPartner() { 	
		// Narrows the base partner pointer to the application type that the CAPI_APPLICATION calls
		// take.
		return (CAPI_APPLICATION*)	base.getPartner();
	}


	//////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////
	// Public members ////////////////////////////////////////
	//////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////

	/// <summary> 
	/// Interface pointer to the 3D document.
	/// </summary> 
	/// 
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Description("Interface pointer to the 3D document.")]
	public virtual IDocument3D InqIActive3DDocument() {
		// Interface-typed form of InqActive3DDocument for callers that use IDocument3D.
		return  
			InqActive3DDocument()  
			;
	} 

	/// <summary> 
	/// The 3D document.
	/// </summary> 
	/// 
	[Description("The 3D document.")]
	unsafe public virtual Document3D InqActive3DDocument() { 
		// createObject wraps the native pointer in its registered managed type, and as yields null
		// if that type is not Document3D. KeepAlive keeps this wrapper, and with it the partner,
		// from being finalized before the native call finishes.
		Document3D _retWrp = (UniqueBase.createObject((CAPI_UNIQUE_BASE*) CAPI_APPLICATION.InqActive3DDocument(getPartner()))) as Document3D;
		GC.KeepAlive(this);
		return _retWrp;
	} 

	/// <summary> 
	/// Load a file into GalbeRel Modeling, specifying the full path and filename.
	/// </summary> 
	/// 
	[Description("Load a file into GalbeRel Modeling, specifying the full path and filename.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual IComponentArray ILoadFile(String filename) {
		return  
			LoadFile(filename)  
			;
	} 

	/// <summary> 
	/// Load a file into GalbeRel Modeling, specifying the full path and filename.
	/// </summary> 
	/// 
	[Description("Load a file into GalbeRel Modeling, specifying the full path and filename.")]
	unsafe public virtual ComponentArray LoadFile(String filename) {
		// The unmanaged copy is freed right after the native call, so native code cannot keep
		// using the pointer.
		IntPtr _ptrToFilename_str = Marshal.StringToHGlobalUni(filename);
		IntPtr[] items;

		CAPI_RESULT _rc = CAPI_APPLICATION.LoadFile(getPartner(), (char*) _ptrToFilename_str, out items);

		Marshal.FreeHGlobal(_ptrToFilename_str);

		if (_rc != CAPI_RESULT.CAPI_SUCCESS)
		{
			// A failed load is reported with the file name in the message.
			Module1.RaiseOsdmError(_rc, "File " + filename + " could not be loaded.");
		}

		// Each native item pointer becomes a wrapper; any item whose managed type is not a
		// Component is stored as null.
		Component[] _retWrp = new Component[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			_retWrp[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*) items[i]) as Component;
		}
		GC.KeepAlive(this);
		return new ComponentArray(_retWrp);
	} 

	public AttributeDefinition CreateAttributeDefinition(string Name)
	{
		 // Creation goes through AttributeDefinition._getDefinitionHelper with its flag set to
		 // true.
		 AttributeDefinition _retWrp = 
			  AttributeDefinition   . _getDefinitionHelper(Name, true);
			 GC.KeepAlive(this);
			 return _retWrp;
	}


 	/// <summary> 
	/// GalbeRel internal use.
	/// </summary> 
	/// 
	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual IAttributeDefinition CreateIAttributeDefinition(string Name) {
		// Interface-typed form of CreateAttributeDefinition.
		return  
			CreateAttributeDefinition(Name)  
			;
	} 
	
	
	/// <summary> 
	/// GalbeRel Modeling version string.
	/// </summary> 
	/// 
	[Description("GalbeRel Modeling version string.")]
	unsafe public virtual string Version {
		get {
			// The native string is copied into a managed string and then freed with Module1.free,
			// so the caller holds only the managed copy.
			char* _varName = CAPI_APPLICATION.InqVersion(getPartner());
			string _retWrp = new string(_varName);
			Module1.free(_varName);
			GC.KeepAlive(this);
			return _retWrp;
		} 
		
	}
    
	/// <summary> 
	/// Get a reference to an add-in. If the add-in is not yet active, it will be loaded.
	/// </summary> 
	/// 
	[Description("Get a reference to an add-in. If the add-in is not yet active, it will be loaded.")]
	unsafe public virtual IOsdmAddin AcquireAddin(
		[Description("ProgID of the COM-based GalbeRel Modeling add-in")]	
		String  ProgID,
		out AddinLoadStatus status
	) {
		IntPtr _ptrToProgID_str = Marshal.StringToHGlobalUni(ProgID);

		// Module1 loads or finds the add-in, fills status, and returns the add-in object.
		IOsdmAddin _retWrp = Module1.API_AcquireAddin(this, (char*) _ptrToProgID_str, out status);

		Marshal.FreeHGlobal(_ptrToProgID_str);
		
		GC.KeepAlive(this);
		return _retWrp;
	} 

	/// <summary> 
	/// Release a previously acquired COM add-in reference.
	/// </summary> 
	/// 
	[Description("Release a previously acquired COM add-in reference.")]
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe public virtual bool ReleaseAddin(
		[Description("ProgID of the COM-based GalbeRel Modeling add-in")]	
		String  ProgID
	) {
		bool _retWrp; 
		IntPtr _ptrToProgID_str = Marshal.StringToHGlobalUni(ProgID);

		// The result reports whether Module1 released the add-in named by the ProgID.
		_retWrp = Module1.API_ReleaseAddin((char*) _ptrToProgID_str);

		Marshal.FreeHGlobal(_ptrToProgID_str);
		
		GC.KeepAlive(this);
		return _retWrp;
	} 
    
    
    /// <summary> 
	/// Create a menu for this add-in.
	/// </summary> 
	/// 
	[Description("Create a menu for this add-in.")]
	unsafe public virtual void CreateMenu(
		IOsdmAddin  addin,
		String  menuTitle
	) {
		IntPtr _ptrToMenuTitle_str = Marshal.StringToHGlobalUni(menuTitle);

		// The add-in object is passed to Module1 together with the temporary title buffer.
		Module1.CAPI_CreateMenu(addin, (char*) _ptrToMenuTitle_str);

		Marshal.FreeHGlobal(_ptrToMenuTitle_str);
		
		GC.KeepAlive(this);
	} 
    
    /// <summary> 
	/// Add a button to the add-in's menu.
	/// </summary> 
	/// 
	[Description("Add a button to the add-in's menu.")]
	unsafe public virtual void AddMenuButton(
		IOsdmAddin  addin,
		String  buttonTitle,
		String  buttonIcon,
		ActionType  actionType,
		String  action
	) {

		IntPtr _ptrToButtonTitle_str = Marshal.StringToHGlobalUni(buttonTitle);
		IntPtr _ptrToButtonBitmap_str = Marshal.StringToHGlobalUni(buttonIcon);
		IntPtr _ptrToAction_str = Marshal.StringToHGlobalUni(action);

		GalbeRel.Internal.ActionType _actionTypeWrp;

		// Only LispForm maps to the Lisp form action type; every other ActionType value is sent as
		// a post action.
		if (actionType == ActionType.LispForm) {
			_actionTypeWrp = GalbeRel.Internal.ActionType.ACTIONTYPE_LISP_FORM;
		}
		else {
			_actionTypeWrp = GalbeRel.Internal.ActionType.ACTIONTYPE_POST;
		}

		// Any exception from the native call is replaced by the engine's last error, reported
		// through RaiseLastOsdmError.
		try
		{
			Module1.CAPI_AddMenuButton(addin,
				(char*) _ptrToButtonTitle_str,
				(char*) _ptrToButtonBitmap_str,
				_actionTypeWrp,
				(char*) _ptrToAction_str);
		}
		catch(Exception)
		{
			Module1.RaiseLastOsdmError("Application.AddMenuButton: CAPI_AddMenuButton failed");
		}
		
		Marshal.FreeHGlobal(_ptrToButtonTitle_str);
		Marshal.FreeHGlobal(_ptrToButtonBitmap_str);
		Marshal.FreeHGlobal(_ptrToAction_str);


		GC.KeepAlive(this);
	} 
    
    /// <summary> 
	/// Removes a previously added button.
	/// </summary> 
	/// 
	[Description("Removes a previously added button.")]
	unsafe public virtual void RemoveMenuButton(
		IOsdmAddin  addin,
		String  buttonTitle
	) {
		IntPtr _ptrToButtonTitle_str = Marshal.StringToHGlobalUni(buttonTitle);

		Module1.CAPI_RemoveMenuButton(addin, (char*) _ptrToButtonTitle_str);

		Marshal.FreeHGlobal(_ptrToButtonTitle_str);

		// In the current implementation we simply throw a not implemented exception.
		Module1.RaiseOsdmError(CAPI_RESULT.CAPI_NOT_IMPLEMENTED, "This functionality is not yet implemented");

		GC.KeepAlive(this);
	} 

    /// <summary> 
	/// Removes an add-in's menu.
	/// </summary> 
	/// 
	[Description("Removes an add-in's menu.")]
	public virtual void RemoveMenu(IOsdmAddin addin) {

		// Passes the add-in object straight to Module1; there are no strings to marshal.
		Module1.CAPI_RemoveMenu(addin);
		
		GC.KeepAlive(this);
	} 



	/// <summary> 
	/// Internal usage only.
	/// </summary> 
	/// 
	[Description("Internal usage only.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual int RemotingPort  {
		get {
			// Returns the same fixed port the server channel listens on. ConnectToServer reads it
			// through a COM-created object to build its URL.
			int _retWrp = AppHelper.InqRemotingPort();
			GC.KeepAlive(this);
			return _retWrp;
		} 
	} 

	/// <summary> 
	/// Lock the user interface (prevent user interaction).
	/// </summary> 
	/// 
	[Description("Lock the user interface (prevent user interaction).")]
	unsafe public virtual void LockUserInterface() {
		// Each lock adds to lockUserInterfaceCounter, which CAPI_WRAPPER_close uses to release
		// locks still held. With no native partner, the call does nothing.
		CAPI_RESULT _rc;
		CAPI_APPLICATION* pInternal = (CAPI_APPLICATION*) getPartner();

		if (pInternal != null)
		{
			_rc = CAPI_APPLICATION.LockUserInterface(pInternal);
			if (_rc != CAPI_RESULT.CAPI_SUCCESS) 
			{
				Module1.RaiseOsdmError(_rc, "Application UI could not be locked.");
			}
			++this.lockUserInterfaceCounter;
		}
	} 
    
	/// <summary> 
	/// Unlock the user interface (allow user interaction).
	/// </summary> 
	/// 
	[Description("Unlock the user interface (allow user interaction).")]
	unsafe public virtual void UnlockUserInterface() {
		// Unlocking releases the native application once and decrements the counter, mirroring how
		// CAPI_WRAPPER_close releases outstanding locks.
		CAPI_APPLICATION* pInternal = (CAPI_APPLICATION*) getPartner();

		if (pInternal != null)
		{				
			CAPI_APPLICATION.release(pInternal);
			--this.lockUserInterfaceCounter;
		}
	} 
    
    /// <summary> 
	/// Post a command into OSDM's input buffer
	/// </summary> 
	/// 
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Description("Post a command into OSDM's input buffer")]
	unsafe public virtual void PostCommand(String str) {
		// Raises an internal error when there is no partner. Unlike SendCommand, no result code is
		// checked and nothing is returned.
		CAPI_APPLICATION* pInternal = (CAPI_APPLICATION*) getPartner();

		if (pInternal == null)
		{
			Module1.RaiseOsdmError(CAPI_RESULT.CAPI_INTERNAL, "Cannot find internal application object.");
		}

		IntPtr _ptrToStr_str = Marshal.StringToHGlobalUni(str);

		CAPI_APPLICATION.PostCommand(pInternal, (char*) _ptrToStr_str);

		Marshal.FreeHGlobal(_ptrToStr_str);
		
		GC.KeepAlive(this);
	} 

	/// <summary> 
	/// Send a command into OSDM
	/// </summary> 
	/// 
	[Description("Send a command into OSDM")]
	unsafe public virtual object SendCommand(String str) {
		CAPI_APPLICATION* pInternal = (CAPI_APPLICATION*) getPartner();

		if (pInternal == null)
		{
			Module1.RaiseOsdmError(CAPI_RESULT.CAPI_INTERNAL, "Cannot find internal application object.");
		}

		IntPtr _ptrToStr_str = Marshal.StringToHGlobalUni(str);
		object _retWrp;

		// The native call fills _retWrp with the command's result, which is returned as a plain
		// object after the result code is checked.
		CAPI_RESULT _rc = CAPI_APPLICATION.SendCommand(pInternal, (char*) _ptrToStr_str, out _retWrp);

		Marshal.FreeHGlobal(_ptrToStr_str);

		if (_rc != CAPI_RESULT.CAPI_SUCCESS)
		{
			Module1.RaiseOsdmError(_rc, "Application.SendCommand failed");
		}
		
		GC.KeepAlive(this);
		return _retWrp;
	} 

	/// <summary> 
	/// Internal usage only.
	/// </summary> 
	/// 
	[Description("Internal usage only.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual string InqApartmentState() { 
		// Reports the calling thread's apartment state name, such as STA or MTA.
		string _retWrp = System.Threading.Thread.CurrentThread.ApartmentState.ToString();
		GC.KeepAlive(this);
		return _retWrp;
	} 

	/// <summary> 
	/// Internal usage only.
	/// </summary> 
	/// 
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Description("Internal usage only.")]
	public virtual void ForceGC() {
		// Exposes _forceGC through the public interface.
		_forceGC();
		GC.KeepAlive(this);
	} 
	
	/// <summary>
	/// Interface-typed form of InqSystemSettings.
	/// </summary>
	public virtual ISystemSettings InqISystemSettings(  ) { 
		return InqSystemSettings();
	} 

	/// <summary> 
	/// Access to a collection of system settings.
	/// </summary> 
	/// 
	[Description("Access to a collection of system settings.")]
	unsafe public SystemSettings InqSystemSettings() { 
		// The wrapper comes from createObject and is null if the native object's managed type is
		// not SystemSettings.
		SystemSettings _retWrp = (UniqueBase.createObject((CAPI_UNIQUE_BASE*) CAPI_APPLICATION.InqSystemSettings(getPartner()))) as SystemSettings;
		GC.KeepAlive(this);
		return _retWrp;
	} 

	// Construction: the application's services are those its ProvidesService attributes name.

	unsafe public Application()
		: base((CAPI_META*) CAPI_APPLICATION.InqApplication())
	{
		// The drop service is this instance. Debug and math are registered as callbacks, so
		// ServiceContainer builds each on first request through _serviceCreatorCallback and keeps
		// the result.
		_appservices = new ServiceContainer();
		ServiceCreatorCallback callback = new ServiceCreatorCallback(_serviceCreatorCallback);
		_appservices.AddService(typeof(IOsdmDropEventService), this);
		_appservices.AddService(typeof(IMathUtility), callback);
		_appservices.AddService(typeof(IDebug), callback);

		// Must run on the constructing thread, since later InvokeAcquireAddin calls marshal back
		// to that thread.
		CreateDispatcher();

		// The static constructor leaves raiseList null, and the first instance creates it.
		if (raiseList == null)
		{
			raiseList = new System.Collections.ArrayList();
		}
		System.Collections.ArrayList.Synchronized(raiseList).Add(new System.WeakReference(this));
	}

	// Static class initialization

    static Application()
    {
        // Runs once per process before first use; it creates the AppHelper instance.
        Application.raiseList = null;
        Application.initHelper = new AppHelper();
    }







	[EditorBrowsable(EditorBrowsableState.Never)]
	[Description("Internal usage only.")]
	public virtual IDebug 
		InqIDebug() { 

		return    
			InqDebug();
	} 



	[EditorBrowsable(EditorBrowsableState.Never)]
	[Description("Internal usage only.")]
	public Debug InqDebug() {	
		// Each call builds a new Debug bound to this application.
		return new Debug(this);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual IMathUtility 
		InqIMathUtility() { 

		return    
			InqMathUtility();
	} 


	[Description("Return a MathUtility object.")]
	public MathUtility InqMathUtility() {
		// Each call returns a new MathUtility that is not tied to this application.
		return new MathUtility();
	}  



	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual IGeoMathLib 
		InqIGeoMathLib() { 

		return    
			InqGeoMathLib();
	} 


	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual ISheetAdvisorUtilities 
		InqISheetAdvisorUtilities() { 

		return    
			InqSheetAdvisorUtilities();
	} 

	[Description("Return the GeoMathLib object.")]
	unsafe public GeoMathLib InqGeoMathLib() {
		// Wraps the native pointer with the GeoMathLib constructor directly, rather than through
		// createObject.
		GeoMathLib _retWrp = new GeoMathLib(CAPI_APPLICATION.InqGeoMathLib(getPartner()));
		GC.KeepAlive(this);
		return _retWrp;
	}

	[Description("Return the SheetAdvisorUtilities object.")]
	unsafe public SheetAdvisorUtilities InqSheetAdvisorUtilities() {
		// Same direct wrapping as InqGeoMathLib, for the sheet advisor pointer.
		SheetAdvisorUtilities _retWrp = new SheetAdvisorUtilities(CAPI_APPLICATION.InqSheetAdvisorUtilities(getPartner()));
		GC.KeepAlive(this);
		return _retWrp;
	}

	[Description("Interface pointer to the Modeler.")]
	unsafe public Modeler InqModeler(double res) {
		// res is passed unchanged to the native call, and the result is wrapped through
		// createObject.
		Modeler _retWrp = (UniqueBase.createObject((CAPI_UNIQUE_BASE*) CAPI_APPLICATION.InqModeler(getPartner(), res))) as Modeler;
		GC.KeepAlive(this);
		return _retWrp;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public virtual IModeler InqIModeler(double res) {
		return InqModeler(res);
	}

	/// <summary>
	/// ServiceContainer calls this for the two callback-registered types; any other type gets null.
	/// </summary>
	private object _serviceCreatorCallback(IServiceContainer container, System.Type serviceType)
	{
		if(serviceType == typeof(IDebug))
		{
			GC.KeepAlive(this);
			return this.InqDebug();
		}
		else if(serviceType == typeof(IMathUtility))
		{
			GC.KeepAlive(this);
			return this.InqMathUtility();
		}
		else
		{
			return null;
		}
	}

	[Description("Gets the service object of the specified type from the Application service container.")]
	public virtual object GetService(System.Type serviceType)
	{
		// Checks the container first. On a miss, it asks IDebug which add-in declares this
		// service's full type name, loads that add-in and queries again. The result can still be
		// null if no add-in claims the service or the loaded one does not register it.
		object svc = _appservices.GetService(serviceType);

		if(svc == null)
		{
			string addinname = ((IDebug) InqDebug()).GetAddinNameFromService(serviceType.FullName);

			if(addinname != null)
			{
				// Invoking AcquireAddin from this thread will block 
				// when running in a single threaded appartment. So 
				// we must invoke it on a separate thread.
				InvokeAcquireAddin(addinname);
				
				// Requery again
				svc = _appservices.GetService(serviceType);
			}
		}
		GC.KeepAlive(this);
		return svc;
	}


	/// <summary>
	/// This and every other AddService and RemoveService overload forwards unchanged to the inner
	/// ServiceContainer.
	/// </summary>
	public virtual void AddService(System.Type serviceType, 
        ServiceCreatorCallback callback,
		[MarshalAs(UnmanagedType.U1)]			
        bool promote)
	{
		_appservices.AddService(serviceType, callback, promote);
		GC.KeepAlive(this);
	}

	[Description("Adds the specified service to the Application service container.")]
	public virtual void AddService(System.Type serviceType, ServiceCreatorCallback callback)
	{
		_appservices.AddService(serviceType, callback);
		GC.KeepAlive(this);
	}

	public virtual void AddService(System.Type serviceType, object service, 
				[MarshalAs(UnmanagedType.U1)]			bool promote)
	{
		_appservices.AddService(serviceType, service, promote);
		GC.KeepAlive(this);
	}

	[Description("Adds the specified service to the Application service container.")]
	public virtual void AddService(System.Type serviceType, object service)
	{
		_appservices.AddService(serviceType, service);
		GC.KeepAlive(this);
	}

	public virtual void RemoveService(System.Type serviceType, 
			[MarshalAs(UnmanagedType.U1)]			bool promote)
	{
		_appservices.RemoveService(serviceType, promote);
		GC.KeepAlive(this);
	}

	[Description("Removes the specified service type from the Application service container.")]
	public virtual void RemoveService(System.Type serviceType)
	{
		_appservices.RemoveService(serviceType);
		GC.KeepAlive(this);
	}

	[Description("Current language used by GalbeRel Modeling.")]
	public virtual string CurrentLanguage
	{
		get
		{
			unsafe
			{
				string value;
				// Module1 fills the language string, and a non-success result is reported with the
				// property name.
				CAPI_RESULT result = Module1.CAPI_InqApplicationCurrentLanguage(getPartner(), out value);
				if (result != CAPI_RESULT.CAPI_SUCCESS)
				{
					Module1.RaiseOsdmError(result, "Error in Application.get_CurrentLanguage");
				}
				GC.KeepAlive(this);
				return value;
			}
		}
	}
}

/// <summary>
/// Remoting entry point that hands out the process's Application.
/// </summary>
[ClassInterface(ClassInterfaceType.None)]
[ComVisible(false)]
public class AppFactory : MarshalByRefObject
{
	/// <summary>
	/// Lazily creates one Application held in the static _instance, so every caller of the
	/// singleton factory gets the same object.
	/// </summary>
	public IApplication GetInterface()
	{
		if(_instance == null)
		{
			_instance = new Application();
		}
		return _instance;
	}

	public static Application ConnectToServer()
	{
		int port = (new COsdmServerClass() as IApplication).RemotingPort;

		// Create the channel used for callbacks from the server.
		System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider provider = 
			new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();

		provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full; 

		System.Collections.IDictionary props = new System.Collections.Hashtable();
		props["port"] = null;
		props["rejectRemoteRequests"] = true;

		System.Runtime.Remoting.Channels.Tcp.TcpChannel clientChannel = 
			new System.Runtime.Remoting.Channels.Tcp.TcpChannel(props, null, provider);
		System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(clientChannel, false);

		StringBuilder url = new StringBuilder("tcp://localhost:");
		url.AppendFormat("{0}/42", port);

		// GetObject only builds a proxy, so the server is first contacted by GetInterface. Either
		// as-cast yields null on a type mismatch.
		AppFactory factory = Activator.GetObject(typeof(AppFactory), url.ToString()) as AppFactory;

		return factory.GetInterface() as Application;
	}

	public AppFactory()
	{
	}

	private static IApplication _instance = null;
}

} // end of namespace GalbeRel.Osdm
////////////////////////////////////////////
