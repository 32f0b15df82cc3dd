/*
 * Stores named variables, copies them into the process environment or into a supplied string
 * dictionary, and replaces delimiter-wrapped names in a line with their stored values.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Standalone
{
	public class ApplicationEnvironment
	{
		private Dictionary<string, string> variables;
		public ApplicationEnvironment()
		{
			variables = new Dictionary<string, string>();
		}

		public bool AddVariable(string key, string value)
		{
			if(key == null || value == null)
			{
				Logger.Warning("Incomplete key/value pair : " + key + ":" + value);
				return false;
			}
			Logger.Information("Setting parameter : " + key + "=" + value);
			// Dictionary.Add throws ArgumentException for a key already present, so each variable
			// can be set only once.
			variables.Add(key, value);
			return true;
		}

		public string GetValue(string key)
		{
			string value = null;
			// A null or unknown key yields null.
			if(key != null && variables.ContainsKey(key))
			{
				value = variables[key];
			}
			return value;
		}

		public void WriteToGlobalEnvironment()
		{
			foreach(KeyValuePair<string, string> pair in variables)
			{
				System.Environment.SetEnvironmentVariable(pair.Key, pair.Value);
			}
		}

		public void WriteToLocalEnvironment(StringDictionary dictionary)
		{
			foreach(KeyValuePair<string, string> pair in variables)
			{
				dictionary[pair.Key] = pair.Value;
			}
		}

		public string Apply(string line, char delimiter)
		{
			// The lazy pattern matches the shortest span between two delimiters: with '%', the
			// line %A%-%B% yields %A% and %B%, each looked up by name, and an unknown name becomes
			// empty.
			Regex regex = new Regex(delimiter + ".+?" + delimiter);
			MatchCollection matches = regex.Matches(line);
			foreach(Match match in matches)
			{
				string variable = match.Value;
				string name = variable.Trim(delimiter);
				string value = GetValue(name);
				string replacement = value != null ? value : "";
				// String.Replace swaps every occurrence of the match, and Trim above strips all
				// leading and trailing delimiter characters.
				line = line.Replace(variable, replacement);
			}
			return line;
		}
	}
}
