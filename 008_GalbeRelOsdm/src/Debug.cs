/*
 * Provides diagnostic hooks for tests and tooling: live wrapper and table counts, process and CLR
 * version facts, and add-in loading through LoadAddinManager. It also offers simulated button
 * clicks, a native break, and a per-class profile of wrappers. Most members forward directly to
 * CAPI_Debug or to static state on Base and BaseInternal, each ending with GC.KeepAlive(this).
 * Profiling keeps state: startEntityProfiling resets Base.baseProfilerHT and sets Base.profiling,
 * and stopEntityProfiling clears the flag. dumpEntityProfile reads the table, which keeps the last
 * session's counts after stop.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.ComponentModel;
using System.Reflection;

using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Internal usage only.")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Guid("DE9507A3-91A0-4a1a-85E9-A52BB9C88E43")]
    [ComVisible(true)]
    public class Debug : MarshalByRefObject, IDebug
    {
        /// <summary>
        /// The application given at construction; ConnectAddin hands it to each add-in as the host
        /// object.
        /// </summary>
        private Application _app;

        void Cleanup()
        {            
        }

        internal Debug(Application app)
        {
            _app = app;
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int InqCapiOsdmTableSize()
        {
            int tableSize = BaseInternal.CAPI_OSDM_table.Count;

            GC.KeepAlive(this);
            return tableSize;
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual string InqTestBaseDir()
        {
            unsafe
            {
                // new String(char*) copies characters up to the first null terminator into a
                // managed string.
                String dbgTestDir = new String(CAPI_Debug.CAPI_InqTestBaseDir());

                GC.KeepAlive(this);
                return dbgTestDir;
            }
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SimulateButtonClick(IOsdmAddin pIAddin, String buttonTitle)
        {
            
            // StringToHGlobalUni makes a null-terminated UTF-16 copy in unmanaged memory, which is
            // what the char* parameter takes.
            System.IntPtr ptr = Marshal.StringToHGlobalUni(buttonTitle);

            unsafe
            {
                CAPI_Debug.CAPI_SimulateButtonClick(pIAddin, (char *)ptr.ToPointer());
                // The buffer is released as soon as the native call returns, so the native side
                // must not keep the pointer for later use.
                Marshal.FreeHGlobal(ptr);
                
                GC.KeepAlive(this);
            }
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Break()
        {
            unsafe
            {
                CAPI_Debug.CAPI_Break();
                GC.KeepAlive(this);
            }
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int InqActiveBaseObjects()
        {
            // Comparing this counter before and after an operation shows how many wrappers that
            // operation left alive.
            int count = Base.getBaseObjectCounter();
            GC.KeepAlive(this);
            return count;
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual Object EchoParameter(Object o)
        {
            // Returns its argument unchanged, so a COM caller sees only what marshaling in and out
            // does to the value.
            return o;
        }

        public virtual void startEntityProfiling()
        {          
            // Application._forceGC runs first; then the table is created on first use or emptied
            // on later starts, so each session counts from zero.
            Application._forceGC();
            if (Base.baseProfilerHT == null) {
                Base.baseProfilerHT = new Hashtable();
            }
            else { 
                Base.baseProfilerHT.Clear();
            }
            // The flag goes on only after the table is ready.
            Base.profiling = true;
            GC.KeepAlive(this);
        }

        public virtual void stopEntityProfiling()
        {          
            Application._forceGC();
            // The table is left as it is, so dumpEntityProfile still reports this session until
            // the next start clears it.
            Base.profiling = false;
            GC.KeepAlive(this);
        }

        public virtual int ProcessID
        {
            [Description("Internal usage only.")]
            [EditorBrowsable(EditorBrowsableState.Never)]
            get
            {
                int pid = System.Diagnostics.Process.GetCurrentProcess().Id;
                GC.KeepAlive(this);
                return pid;
            }
        }

        public virtual string BuildtimeCLRVersion
        {
            [Description("Internal usage only.")]
            [EditorBrowsable(EditorBrowsableState.Never)]
            get
            {
                // ImageRuntimeVersion comes from this assembly's metadata and names the CLR it was
                // built against, which can differ from the running one reported by
                // RuntimeCLRVersion.
                string buildtimeVersion = System.Reflection.Assembly.GetExecutingAssembly().ImageRuntimeVersion;
                GC.KeepAlive(this);
                return buildtimeVersion;
            }
        }

        public virtual string RuntimeCLRVersion
        {
            [Description("Internal usage only.")]
            [EditorBrowsable(EditorBrowsableState.Never)]
            get
            {
                string runtimeVersion = Environment.Version.ToString();
                GC.KeepAlive(this);
                return runtimeVersion;
            }
        }

        public virtual string SupportedCLRVersion
        {
            [Description("Internal usage only.")]
            [EditorBrowsable(EditorBrowsableState.Never)]
            get
            {
                unsafe
                {
                    string runtimeVersion = new String(CAPI_Debug.CAPI_InqSupportedCLRVersion());

                    GC.KeepAlive(this);
                    return runtimeVersion;
                }
            }
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IOsdmAddin LoadAddin(string addinid, string addinclassname, string filename, AddinType addinType, [MarshalAs(UnmanagedType.U1)] bool defaultdomain)
        {
            // ConnectAddin is the separate step that calls OnConnection on the add-in returned
            // here.
            IOsdmAddin addin = LoadAddinManager.LoadAddin(addinid, addinclassname, filename, addinType);            
            GC.KeepAlive(this);
            return addin;
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ConnectAddin(IOsdmAddin addin, ConnectMode cMode)
        {
            // custom is a one-element array passed by reference; the add-in may replace it, and
            // its contents are not read afterwards.
            object[] custom = new object[1];
            addin.OnConnection(_app,  cMode, addin, ref custom);
            GC.KeepAlive(this);
            // Returns true whenever OnConnection comes back without throwing; an exception from
            // the add-in propagates to the caller.
            return true;
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void UnloadAddin(string addinid)
        {
            LoadAddinManager.UnloadAddin(addinid);
            GC.KeepAlive(this);
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual string GetAddinNameFromService(string serviceFullName)
        {
            string addinName = LoadAddinManager.GetAddinNameFromService(serviceFullName);
            GC.KeepAlive(this);
            return addinName;
        }        

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual String[] InqAppDomainInfo()
        {
            // Builds XML-like lines: an opening AppDomain element, one indented Assembly element
            // per loaded assembly and a closing element, so with two assemblies loaded the result
            // holds four strings.
            ArrayList qprime = new ArrayList();
            qprime.Add(String.Format("<AppDomain FriendlyName=\"{0}\" ID=\"{1}\">", AppDomain.CurrentDomain.FriendlyName, AppDomain.CurrentDomain.Id));
            try
            {
                // Get the list of assemblies in the current appdomain.
                foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    qprime.Add(String.Format("  <Assembly FullName=\"{0}\" />", a.FullName));
            }
            catch (Exception ex)
            {
                // A failure while listing is written to the console and replaced by a marker
                // element; the closing element is still appended, so opening and closing lines
                // stay paired.
                Console.WriteLine(ex.ToString());
                qprime.Add("  <AssemblyDiscoveryException/>");
            }
            qprime.Add("</AppDomain>");
            
            String[] output = (String[])qprime.ToArray(typeof (String));
            GC.KeepAlive(this);
            return output;
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IntPtr InqMainWindowHandler()
        {
            unsafe
            {
                IntPtr mainHwndPtr = new IntPtr(CAPI_Debug.CAPI_GetMainWindowHandle());
                IntPtr ret = mainHwndPtr;

                GC.KeepAlive(this);
                return ret;
            }
        } 

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                Cleanup();
            }
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual double[] calcVectorCrossProduct(double[] vec1, double[] vec2)
        {
            // Works on plain double arrays, unlike Vector3D.CalcCrossProduct, which works on
            // native vector partners; for (1,0,0) and (0,1,0) the cross product is (0,0,1).
            double[] product = CAPI_Debug.CAPI_CalcVectorCrossProduct(vec1, vec2);
            // The native side answers null for vectors that do not have three components each.
            if (product == null)
                Module1.RaiseOsdmError(CAPI_RESULT.CAPI_INVALID_PARAMETER, "Error in Debug.calcVectorCrossProduct");

            GC.KeepAlive(this);
            return product;
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void inqSpecialDoubleValues(ref double max_pos, ref double max_neg, ref double min_pos, ref double min_neg, ref double pos_inf, ref double neg_inf, ref double nan)
        {
            // Each argument is by ref and is overwritten with the value the native side reports,
            // so callers can set the native values beside .NET's own.
            CAPI_Debug.CAPI_InqSpecialDoubleValues(ref max_pos, ref max_neg, ref min_pos, ref min_neg, ref pos_inf, ref neg_inf, ref nan);
            GC.KeepAlive(this);
        }

        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void inqSpecialFloatValues(ref float pos_inf, ref float neg_inf, ref float nan)
        {
            CAPI_Debug.CAPI_InqSpecialFloatValues(ref pos_inf, ref neg_inf, ref nan);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The wrappers created, less those released, per class since startEntityProfiling, one
        /// "class: count" line each.
        /// </summary>
        public virtual string dumpEntityProfile()
        {
            // If profiling was never started the table is null and the result is an empty string.
            System.Text.StringBuilder profile = new System.Text.StringBuilder();
            if (Base.baseProfilerHT != null)
            {
                // Locks the table object while walking it, so code that locks the same object
                // cannot change entries during the enumeration.
                lock (Base.baseProfilerHT)
                {
                    foreach (System.Collections.DictionaryEntry entry in Base.baseProfilerHT)
                    {
                        // Each entry becomes one line such as "Vector3D: 3", with key and value
                        // formatted by ToString; Hashtable order is unspecified, so the lines come
                        // in no fixed order.
                        profile.Append(entry.Key).Append(": ").Append(entry.Value).Append('\n');
                    }
                }
            }
            GC.KeepAlive(this);
            return profile.ToString();
        }
    }
}
