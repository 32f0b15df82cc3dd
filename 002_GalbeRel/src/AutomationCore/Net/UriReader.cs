/*
 * Wraps a Uri and answers lookups of its query parameters, parsing the query into a dictionary on
 * the first lookup and reusing it afterwards.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;


namespace GalbeRel.AutomationCore.Net
{

    /// <summary>
    /// Basic Uri reader utility class for interpreting query parameters.
    /// Uri example:
    /// file://K:/CheckIn?Timeout=60&Format=*.mcf
    /// </summary>
    public class UriReader
    {

        private UriReader(Uri uri)
        {
            this.uri = uri;
        }


        /// <summary>
        /// A string UriBuilder rejects is logged and yields null instead of an exception.
        /// </summary>
        public static UriReader CreateInstance(string uriString)
        {
            UriReader uriReader = null;

            try
            {
                UriBuilder uriBuilder = new UriBuilder(uriString);
                uriReader = CreateInstance(uriBuilder.Uri);
            }
            catch (System.Exception e)
            {
                Logger.Error(e);
            }
            return uriReader;
        }


        public static UriReader CreateInstance(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            return new UriReader(uri);
        }


        /// <summary>
        /// returns the query parameter with the given key
        /// </summary>
        public string GetQueryValue(string key)
        {
            // Parsed once on the first call and cached for every later lookup.
            if (this.queryParameters == null)
            {
                this.queryParameters = new Dictionary<string, string>();
                ReadQueryValues(this.uri.Query, this.queryParameters);
            }

            string value = null;
            // Keys match case-sensitively; a missing key returns null.
            if (this.queryParameters.ContainsKey(key))
            {
                value = this.queryParameters[key];
            }
            return value;
        }


        private static void ReadQueryValues(string uriQuery, Dictionary<string, string> queryParameters)
        {
            if (!Strings.IsEmpty(uriQuery))
            {
                if (uriQuery.StartsWith("?"))
                {
                    uriQuery = uriQuery.Substring(1);
                }

                // For "?Timeout=60&Format=*.mcf" this yields Timeout=60 and Format=*.mcf; a pair
                // with no "=" or with more than one, such as "a=b=c", is skipped, and a repeated
                // key keeps its last value.
                string[] pairs = uriQuery.Split('&');
                foreach (string pair in pairs)
                {
                    string[] keyAndValue = pair.Split('=');
                    if (keyAndValue.Length == 2)
                    {
                        // Percent escapes in keys and values are decoded before storing.
                        string key = Uri.UnescapeDataString(keyAndValue[0]);
                        string value = Uri.UnescapeDataString(keyAndValue[1]);
                        queryParameters[key] = value;
                    }
                }
            }
        }


        private Uri uri;
        private Dictionary<string, string> queryParameters;

    }

}
