/*
 * Wraps a Uri and looks up its query parameters, parsing the query into a dictionary on the first
 * GetQueryValue call and reusing it afterwards.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Net
{
	public class UriReader
    {
        private Uri uri;
		private Dictionary<string, string> queryParameters;

		private UriReader(Uri uri)
		{
			this.uri = uri;
		}
		
		public static UriReader CreateInstance(string uriString)
		{
			UriReader uriReader = null;

			try {
				UriBuilder builder = new UriBuilder(uriString);
				uriReader = CreateInstance(builder.Uri);
			}
			catch (Exception ex) {
				Logger.Error(ex);
			}
			return uriReader;
		}

		public static UriReader CreateInstance(Uri uri)
		{
			if (uri == null) { return null; }
			return new UriReader(uri);
		}

		public string GetQueryValue(string key)
		{
			// A missing key yields null, and keys match with regard to case.
			if (queryParameters == null)
			{
				queryParameters = new Dictionary<string, string>();
				ReadQueryValues(uri.Query, queryParameters);
			}

			string value = null;
			if (queryParameters.ContainsKey(key))
			{
				value = queryParameters[key];
			}
			return value;
		}

		private static void ReadQueryValues(string uriQuery, Dictionary<string, string> queryParameters)
		{
			if (!Strings.IsEmpty(uriQuery))
			{
				if (uriQuery.StartsWith("?")) { uriQuery = uriQuery.Substring(1); }
				string[] pairs = uriQuery.Split('&');

				foreach(string pair in pairs)
				{
					string[] keyAndValue = pair.Split('=');
					// Pairs without exactly one '=' are dropped: from "a=1&b&c=x=y" only a is
					// kept. A repeated key keeps its last value.
					if (keyAndValue.Length == 2)
					{
						// Percent-escapes are decoded, but '+' stays as is rather than becoming a
						// space.
						string key = Uri.UnescapeDataString(keyAndValue[0]);
						string value = Uri.UnescapeDataString(keyAndValue[1]);

						queryParameters[key] = value;
					}
				}
			}
		}
	}
}
