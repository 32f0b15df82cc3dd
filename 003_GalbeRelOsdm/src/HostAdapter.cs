/*
 * Adapts the add-in's contract to the host-side view so the host can drive the add-in through
 * ordinary calls and COM late binding. The constructor wraps the add-in contract, and its tests
 * contract if it has one, in ContractHandle instances that keep them alive while the adapter
 * exists. Lifecycle calls go to the add-in contract, test calls go to the tests contract, and
 * IReflect queries go to the contract cast as IReflect. SetToken should run before OnConnection,
 * or the add-in receives a null token.
 */
using System;
using System.AddIn.Hosting;
using System.AddIn.Pipeline;
using System.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm {
    /// <summary>
    /// ComVisible with AutoDispatch exposes the class to COM as a dispatch interface, and the
    /// IReflect implementation controls which members late-bound callers see.
    /// </summary>
    [HostAdapter]
    [Guid("7344E972-BA28-40b9-98CC-DB4361A9D563")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    public class HostAdapter : HostView, IReflect {
        /// <summary>
        /// Manageds the contract contract broundery.
        /// </summary>
        /// <remarks>The contractHandle holds a reference to the Addin contract while the addin is active.</remarks>
        private ContractHandle _handleContract;

        /// <summary>
        /// Contract that connects with the managed Addin side.
        /// </summary>
        private Contracts.IAddinContract _addinContract;

        /// <summary>
        /// The tests375 contract contract broundery.
        /// </summary>
        /// <remarks>The contractHandle holds a reference to the Addin contract while the addin is active.</remarks>
        private ContractHandle _handleTests = null;

        /// <summary>
        /// The test375 contract.
        /// </summary>
        private Contracts.IAddinTestsContract _testContract = null;

        /// <summary>
        /// the token of the activated Addin.
        /// </summary>
        private AddInToken _token;

        /// <summary>
        /// Assigned once in the constructor by an as-cast of the add-in contract.
        /// </summary>
        private IReflect _reflect; // Used to expose managed API via IReflect

        #region IReflect Implementation
        public virtual PropertyInfo[] GetProperties(BindingFlags bindingAttr) {
            // GC.KeepAlive(this) keeps the adapter, and therefore its ContractHandle fields,
            // reachable until the forwarded call has returned. Every member below follows the same
            // pattern.
            PropertyInfo[] result = _reflect.GetProperties(bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual FieldInfo[] GetFields(BindingFlags bindingAttr) {
            FieldInfo[] result = _reflect.GetFields(bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual MethodInfo[] GetMethods(BindingFlags bindingAttr) {
            MethodInfo[] result = _reflect.GetMethods(bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo cultureInfo, string[] namedParameters) {
            // The caller's target argument is ignored, and the contract itself is passed as the
            // target so the call runs against the add-in rather than this adapter.
            IReflect reflect = _reflect;
            object result = reflect.InvokeMember(name, invokeAttr, binder, reflect, args, modifiers, cultureInfo, namedParameters); GC.KeepAlive(this); return result;
        }

        public virtual FieldInfo GetField(string name, BindingFlags bindingAttr) {
            FieldInfo result = _reflect.GetField(name, bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual MemberInfo[] GetMember(string name, BindingFlags bindingAttr) {
            MemberInfo[] result = _reflect.GetMember(name, bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual MemberInfo[] GetMembers(BindingFlags bindingAttr) {
            MemberInfo[] result = _reflect.GetMembers(bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual MethodInfo GetMethod(string name, BindingFlags bindingAttr, Binder binder, Type[] types, ParameterModifier[] modifiers) {
            MethodInfo result = _reflect.GetMethod(name, bindingAttr, binder, types, modifiers); GC.KeepAlive(this); return result;
        }

        public virtual MethodInfo GetMethod(string name, BindingFlags bindingAttr) {
            MethodInfo result = _reflect.GetMethod(name, bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual PropertyInfo GetProperty(string name, BindingFlags bindingAttr) {
            PropertyInfo result = _reflect.GetProperty(name, bindingAttr); GC.KeepAlive(this); return result;
        }

        public virtual PropertyInfo GetProperty(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers) {
            PropertyInfo result = _reflect.GetProperty(name, bindingAttr, binder, returnType, types, modifiers); GC.KeepAlive(this); return result;
        }

        public virtual Type UnderlyingSystemType {
            get {
                Type result = _reflect.UnderlyingSystemType; GC.KeepAlive(this); return result;
            }
        }

        #endregion

        /// <summary>
        /// Constructs a new instance of the <see cref="HostAdapter"/> class.
        /// </summary>
        /// <param name="addinContract">The addin contract.</param>
        public HostAdapter(Contracts.IAddinContract addinContract) {
            _addinContract = addinContract;
            // The handle holds the contract's lifetime for as long as this adapter is reachable.
            _handleContract    = new ContractHandle(addinContract);
            // The tests contract is read once here, so later changes on the add-in side are not
            // seen.
            _testContract = _addinContract.Tests;
            if (_testContract != null) {
                // A handle is only created when a tests contract exists, and the test members
                // below check the same field for null.
                _handleTests = new ContractHandle(_testContract);
            }
            // The token stays null until SetToken is called.
            _token = null;
            _reflect = _addinContract as IReflect; // For IReflect implemntation
        }

        /// <summary>
        /// Sets the Add-In token.
        /// </summary>
        /// <param name="token">The token.</param>
        public override void SetToken(AddInToken token) {
            _token = token;
        }

        public override void OnConnection(object application, GalbeRel.ConnectMode connectMode,object addInInstance,ref object[] custom) {
            if (_addinContract != null) {
                // Application must be an IServiceContainer or the cast throws
                // InvalidCastException. The host's ConnectMode is converted to the contract's enum
                // by numeric value, and a false return is turned into an exception.
                if(!_addinContract.OnConnection((IServiceContainer) application, (GalbeRel.Osdm.Contracts.ConnectMode) connectMode, _token, ref custom)) {
                    // The literal needs unchecked because it exceeds int.MaxValue. Its high bit
                    // makes it a failure HRESULT, so ThrowExceptionForHR throws rather than
                    // returning.
                    Marshal.ThrowExceptionForHR(unchecked((int)0x800703E3));
                }
            }
            GC.KeepAlive(this);            
        }

        public override void OnDisconnection(GalbeRel.RemoveMode removeMode,ref object[] custom) {
             if (_addinContract != null) {
                // Like OnConnection, a false return from the add-in becomes a thrown exception,
                // and the RemoveMode value is mapped by number.
                if(!_addinContract.OnDisconnection((GalbeRel.Osdm.Contracts.RemoveMode) removeMode, ref custom)) {
                    Marshal.ThrowExceptionForHR(unchecked((int)0x800703E3));
                }
            }
             GC.KeepAlive(this);
        }

        public override void OnAddInsUpdate(ref object[] custom) {
            if (_addinContract != null) {
                // Unlike connection and disconnection, this call returns nothing to check, so only
                // exceptions from the add-in reach the host.
                _addinContract.OnAddInsUpdate(ref custom);
            }
            GC.KeepAlive(this);
        }

        public override void OnBeginShutdown(ref object[] custom) {
            if (_addinContract != null) {
                // Forwarded with the same ref array, so any changes the add-in makes to custom are
                // visible to the host.
                _addinContract.OnBeginShutdown(ref custom);
            }
            GC.KeepAlive(this);
        }

        public override void OnStartupComplete(ref object[] custom) {
            if (_addinContract != null) {
                _addinContract.OnStartupComplete(ref custom);
            }
            GC.KeepAlive(this);
        }

        public override void RunTest(int testIndex, ref object userParam) {
            // Without a tests contract every test member is a no-op or returns a default.
            if (_testContract != null) {
                _testContract.RunTest(testIndex, ref userParam);
            }
            GC.KeepAlive(this);
        }

        public override void SetUp(ref object userParam) {
            if (_testContract != null) {
                // SetUp and RunTest share userParam by reference, letting the add-in hand state
                // from setup to the tests.
                _testContract.SetUp(ref userParam);
            }
            GC.KeepAlive(this);
        }

        public override void TearDown() {
            if (_testContract != null) {
                _testContract.TearDown();
            }
            GC.KeepAlive(this);
        }

        public override string TestName(int testIndex) {
            if (_testContract != null) {
                // The index is passed through unchanged; its valid range is up to the add-in,
                // bounded by Count.
                string result = _testContract.TestName(testIndex); GC.KeepAlive(this); return result;
            }
            // Null here means the add-in has no tests contract.
            GC.KeepAlive(this); return null;
        }

        public override int Count {
            get {
                if (_testContract != null) {
                    // A host iterating 0..Count-1 with TestName and RunTest runs every test the
                    // add-in reports.
                    int result = _testContract.Count; GC.KeepAlive(this); return result;
                }
                // Reporting zero lets a host loop over the tests without first checking whether
                // any exist.
                GC.KeepAlive(this); return 0;
            }
        }
    }
}
