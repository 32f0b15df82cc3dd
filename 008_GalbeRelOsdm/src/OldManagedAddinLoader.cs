/*
 * Loads managed add-ins into the current application domain, keeps them by id, and at construction
 * maps service type names to the add-ins that declare them. The constructor has native code call
 * AddinVisitor for each registered add-in. For a non-system add-in, AddinVisitor loads the
 * assembly, finds the named type, and records the full name of each ProvidesService it carries
 * against the add-in name. GetAddinNameFromService answers lookups from that map, while Load and
 * Unload maintain the id map.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// AllowMultiple lets one class declare several services, each becoming a separate map entry.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class ProvidesService : System.Attribute
	{
		public System.Type serviceType;

		public ProvidesService(System.Type serviceType)
		{
			this.serviceType = serviceType;
		}
	}

	internal class OldManagedAddinLoader : IAddinLoader
	{
		 private System.Collections.Generic.Dictionary<string, IOsdmAddin> m_idToAddinMap;

		public OldManagedAddinLoader()
		{
			m_idToAddinMap = new Dictionary<string, IOsdmAddin>();
			serviceTypeToAddinName = new Hashtable();
			unsafe
			{
				AddinVisitorDelegate visitor = new AddinVisitorDelegate(AddinVisitor);
				Module1.CAPI_VisitAddins(Marshal.GetFunctionPointerForDelegate(visitor));
				// Keeps the delegate reachable until CAPI_VisitAddins returns, since native code
				// holds only its function pointer.
				GC.KeepAlive(visitor);
			}
		}

		private unsafe delegate void AddinVisitorDelegate(char* addinName, char* assemblyFileName, char* typeName, [MarshalAs(UnmanagedType.U1)]bool isSystemAddin);

		private Hashtable serviceTypeToAddinName;

		 unsafe private void AddinVisitor(char * addinName_wchar_t, char * assemblyFileName_wchar_t, 
			char * typeName_wchar_t, [MarshalAs(UnmanagedType.U1)]bool isSystemAddin)
		{
			if (!isSystemAddin)
				{
				try
				{
					string addinName = new string(addinName_wchar_t);
					string assemblyFileName = new string(assemblyFileName_wchar_t);
					string typeName = new string(typeName_wchar_t);
					Console.WriteLine(addinName);
					
					System.Reflection.Assembly a = System.Reflection.Assembly.LoadFrom(assemblyFileName);

					if (a != null)
					{
						System.Type t = a.GetType(typeName);
					if (t != null) 
					{
							object[] attrs = t.GetCustomAttributes(typeof(ProvidesService), true);
						if (attrs != null)
						{

							for (int i = 0; i < attrs.Length; ++i)
							{
								ProvidesService ps = attrs[i] as ProvidesService;

								Console.Write("\t Provides Service ");
								Console.WriteLine(ps.serviceType.ToString());

								// A service declared by several add-ins maps to whichever was
								// visited last.
								serviceTypeToAddinName[ps.serviceType.FullName] = addinName;
							}
						}
					} 
				}
				}
				catch(Exception e)
				{
					// A failure for one add-in is printed and skipped, so later add-ins are still
					// visited.
					Console.Write("Error building service dependencies ");
					Console.WriteLine(e.ToString());
				}
			}

			GC.KeepAlive(this);
		}

		public virtual string GetAddinNameFromService(string serviceName)
		{
			String addinName = this.serviceTypeToAddinName[serviceName] as string;
			GC.KeepAlive(this);
			return addinName;
		}

		
		public virtual IOsdmAddin Load(string addinid, string 
			filename, string addinclassname)
		{
			// Load the assembly.

			System.AppDomain domain = System.AppDomain.CurrentDomain;
			object temp = null;
			
			try
			{
				// Loads the file and creates the named type with its default constructor.
				temp = domain.CreateInstanceFromAndUnwrap(filename, addinclassname);
			}
	
			catch (Exception e)
			{
				Console.WriteLine("Exception occured while trying to load .NET addin into AppDomain.");
				throw e;
			}
			
			IOsdmAddin addinobj = temp as IOsdmAddin;
				
			if (addinobj != null)
			{
				// Dictionary.Add throws on a duplicate id, so a second load with the same id fails
				// after the object has been created.
				this.m_idToAddinMap.Add(addinid, addinobj);
			}
			else
			{
				Console.WriteLine("Cannot cast loaded .NET addin object to GalbeRel.IOsdmAddin");
			}
	

			GC.KeepAlive(this);
	
			return addinobj;	
		}


			
		public virtual int Unload(string addinid)
		{
			IOsdmAddin a = null;

			m_idToAddinMap.TryGetValue(addinid, out a);

			if (a != null)
			{
				m_idToAddinMap.Remove(addinid);
				GC.KeepAlive(this);
				// Returns 1 when the id was mapped and is now removed, and 0 otherwise; only the
				// map entry is dropped.
				return 1;
			}

			return 0;
		}
	}
}
