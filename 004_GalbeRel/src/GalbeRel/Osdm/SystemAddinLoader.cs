/*
 * Finds add-ins through System.AddIn and activates them by class name. The constructor refreshes
 * the pipeline store and each add-in directory, then looks up tokens for the HostView host view.
 * If either step throws, the error is written to the console, and m_tokens may be left null.
 * GetAddinNameFromService and Load both scan those tokens. Load records each activated add-in
 * under a caller-chosen id, which Unload later removes.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.AddIn;
using System.AddIn.Hosting;
using GalbeRel;
#endregion

namespace GalbeRel.Osdm
{
	public class SystemAddinLoader : IAddinLoader
	{
		///////////////////////////////////////////////////////////////////////////
		// private members
		private Collection<AddInToken> m_tokens;
		/// <summary>
		/// Keys are the ids passed to Load. A repeated id makes Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		private Dictionary<string, IOsdmAddin> m_idToAddinMap;


		private void printWarnings(string[] warnings)
		{
		}

		/// <summary>
		/// constructor.
		/// </summary>
		public SystemAddinLoader(string[] addinDirectories, string pipelineroot)
		{
			m_idToAddinMap = new Dictionary<string, IOsdmAddin>();
			try
			{
				string[] warnings;
				// FindAddIns reads the stores' caches, so the pipeline store and every add-in
				// directory are updated before the search runs.
				warnings = AddInStore.Update(pipelineroot);
				printWarnings(warnings);
				for (int i = 0; i < addinDirectories.Length; ++i)
				{
					warnings = AddInStore.UpdateAddIns(addinDirectories[i]);
					printWarnings(warnings);
				}

			}
			catch (Exception e)
			{
				Console.WriteLine(
					"SystemAddinLoader - Update:\n\t{0}",
					e.ToString());
			}

			// If FindAddIns throws, m_tokens stays null. The loop conditions below then end at
			// once, so lookups return null.
			m_tokens = null;
			try
			{
				m_tokens = AddInStore.FindAddIns(
					typeof(HostView), pipelineroot,
					addinDirectories);
			}
			catch (Exception e)
			{
				Console.WriteLine(
					"SystemAddinLoader - FindAddIns:\n\t{0}",
					e.ToString());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// returns addin for a particular service. 
		/// </summary>
		/// <param name="serviceFullName">name of the service</param>
		/// <returns>string. fullname of the addin</returns>
		public virtual string GetAddinNameFromService(string serviceFullName)
		{
			for (int i = 0; m_tokens != null && i < m_tokens.Count; ++i)
			{
				AddInToken token = m_tokens[i];

				IDictionary<string, string> dict = token.QualificationData[
					AddInSegmentType.AddIn];
				// Add-ins that do not declare "ProvidesService" in their qualification data are
				// skipped.
				string providedService;
				// CompareTo uses a culture-sensitive comparison, and a result of zero counts as a
				// match. A null serviceFullName would throw here.
				if (dict != null && 
                    dict.TryGetValue("ProvidesService", out providedService) &&
                    serviceFullName.CompareTo(providedService) == 0)
                {
                   string addinFullName = token.AddInFullName;
                   GC.KeepAlive(this);
                   return addinFullName;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		public virtual IOsdmAddin Load(string addinid, string __unnamed001, string addinclassname)
		{
			HostView result = null;
			for (int i = 0; m_tokens != null && i < m_tokens.Count; ++i)
			{
				AddInToken token = m_tokens[i];
				// Every token is checked, not only the first match. If several tokens share the
				// name, the last successful activation is kept.
				if (addinclassname.CompareTo(token.AddInFullName) == 0)
				{
					// This is a static setting, so it affects all later activations in the
					// process, not only this token.
					AddInToken.EnableDirectConnect = true;
					try
					{
						result = token.Activate<HostView>(AppDomain.CurrentDomain);
						result.SetToken(token);
					}
					catch (Exception e)
					{
						Console.WriteLine("Activate:\n\t{0}", e.ToString());
					}
				}
			}
			if (result != null)
			{
				m_idToAddinMap.Add(addinid, result);
			}
			else
			{
				// This is reached when no token matched or every matching activation threw.
				// Nothing is recorded, and null is returned.
				Console.WriteLine(
					"Cannot cast loaded .NET addin object to GalbeRel.IOsdmAddin");
			}
			GC.KeepAlive(this);
			return result;
		}

		public virtual int Unload(string addinid)
		{
			IOsdmAddin tmp;
			// Returns 1 when the id mapped to a non-null add-in and was removed, and 0 otherwise.
			// The add-in is only dropped from the map, not shut down.
			m_idToAddinMap.TryGetValue(addinid, out tmp);
			if (tmp != null)
			{
				m_idToAddinMap.Remove(addinid);
				GC.KeepAlive(this);
				return 1;
			}
			return 0;
		}
	} // SystemAddinLoader
} // GalbeRel.Osdm
