/*
 * Loads add-ins from C# source files. Load creates an AddinCompiler in the current AppDomain, has
 * it compile and load the file, and records the resulting add-in under its id. Unload only drops
 * that record, and service-name lookups always answer null.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Security.Permissions;
using GalbeRel.Osdm;
using Microsoft.CSharp;

namespace GalbeRel.Osdm
{
	#region SourceAddinLoader
	internal class SourceAddinLoader : IAddinLoader
	{
		#region Fields
		Dictionary<string, IOsdmAddin> m_idToAddinMap;
		#endregion

		#region Construction and Init

		public SourceAddinLoader ()
		{
			m_idToAddinMap = new Dictionary<string, IOsdmAddin> ();
		}

		#endregion

		#region IAddinLoader Members

		public virtual IOsdmAddin Load(string addinid, string filename, string addinClassName)
		{
			// A .vb file is refused before any compiler is created, with a console message and a
			// null result.
			if (filename.EndsWith (".vb"))
			{
				System.Console.WriteLine("VB.NET compilation not yet supported.");
				GC.KeepAlive(this);
				return null;
			}

			AppDomain appDomain = AppDomain.CurrentDomain;

			AddinCompiler addinCompiler = null;
			try
			{
				// Create an AddinCompiler in the current AppDomain
				addinCompiler = appDomain.CreateInstanceAndUnwrap(
					System.Reflection.Assembly.GetExecutingAssembly().FullName,
					typeof(AddinCompiler).FullName) as AddinCompiler;
			}
			catch (Exception e)
			{
				System.Console.WriteLine(@"Exception initializing the addin compiler");
				throw e;
			}

			IOsdmAddin addin = null;

			try
			{
				addin = addinCompiler.CompileAndLoadAddin(filename as string) as IOsdmAddin;
			}
			catch (Exception e)
			{
				System.Console.WriteLine("Exception compiling the .Net addin.");
				throw e;
			}
			if (addin != null)
			{
				// Dictionary.Add throws for an id that is already recorded, so a second load under
				// the same id fails after compiling.
				m_idToAddinMap.Add (addinid, addin);
			}

			GC.KeepAlive(this);
			return addin;

		}

		public virtual int Unload(string addinid)
		{
			IOsdmAddin addin = null;
			m_idToAddinMap.TryGetValue (addinid, out addin);

			// 1 or 0 is the answer that TryUnload reads; 1 is returned only when the id was
			// recorded here.
			if (null != addin)
			{
				m_idToAddinMap.Remove (addinid);
				GC.KeepAlive(this);
				return 1;
			}

			return 0;
		}

		public virtual string GetAddinNameFromService(string serviceName)
		{
			return null;
		}

		#endregion
	}
	#endregion
}
