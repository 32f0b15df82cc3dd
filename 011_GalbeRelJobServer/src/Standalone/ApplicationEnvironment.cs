using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Standalone
{
    /// <summary>
    ///   Creates an application environment that is used to set parameter values within the
    ///   task configuration.
    /// </summary>
    public class ApplicationEnvironment
    {
        private Dictionary<string, string> variables;

        /// <summary>
        ///   Constructor.
        /// </summary>
        public ApplicationEnvironment()
        {
            this.variables = new Dictionary<string, string>();
        }
        /// <summary>
        ///   Adds a variable.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value to be set.</param>
        /// <returns>True, if the variable was added successfully, else False</returns>
        public bool AddVariable(string key, string value)
        {
            // Null keys or values are rejected with a warning instead of an exception. Empty
            // strings are accepted.
            if (key == null || value == null)
            {
                Logger.Warning("Incomplete key/value pair : " + key + ":" + value);
                return false;
            }

            Logger.Information("Setting parameter : " + key + "=" + value);

            // Dictionary.Add throws on a duplicate key, so each key can be added only once.
            variables.Add(key, value);

            return true;
        }

        /// <summary>
        ///   Gets a variable's value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The variable's value or null, if it does not exist.</returns>
        public string GetValue(string key)
        {
            var result = default(string);

            if (key != null && variables.ContainsKey(key))
            {
                result = variables[key];
            }

            return result;
        }

        public void WriteToGlobalEnvironment()
        {
            foreach (var entry in variables)
            {
                // This sets variables for the current process only.
                System.Environment.SetEnvironmentVariable(entry.Key, entry.Value);
            }
        }

        public void WriteToLocalEnvironment(StringDictionary dictionary)
        {
            foreach (var entry in variables)
            {
                dictionary[entry.Key] = entry.Value;
            }            
        }

        /// <summary>
        ///   Applies the parameters for a given line and replaces all variables.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="delimiter">The delimiter to autodetect variable blocks.</param>
        /// <returns>The input line with set variable values.</returns>
        public string Apply(string line, char delimiter)
        {
            // The match is lazy, so "%A%x%B%" yields "%A%" and "%B%". The delimiter is not
            // escaped, so a regex metacharacter used as the delimiter changes the pattern.
            var regex = new Regex(delimiter + ".+?" + delimiter);
            var matches = regex.Matches(line);
            foreach (Match match in matches)
            {
                var value = match.Value;
                var trimmedValue = value.Trim(new char[] { delimiter });
                var parameter = GetValue(trimmedValue);
                // Unknown variables are replaced by an empty string, not left in place.
                var replace = parameter != null ? parameter : "";
                // Replace changes every occurrence of the token, so repeated matches of the same
                // token have nothing left to replace.
                line = line.Replace(value, replace);
            }

            return line;
        }
    }
}
