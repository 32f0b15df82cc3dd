/*
 * Looks up message strings in the embedded JobServerMessages resource set and formats them with
 * optional arguments. Both public entry points funnel into the private GetFormattedString: one
 * resolves a culture name through GetCultureInfo, and GetString uses the current UI culture. A key
 * with no resource is logged and returned as its own text.
 */
using System;
using System.Globalization;
using System.Text;

using GalbeRel.AutomationCore.Logging;
using System.Resources;
using GalbeRel.AutomationCore.Utilities;
using System.Reflection;

namespace GalbeRel.JobServer.Localization
{
    public class LocalizedResources
    {
        static ResourceManager rm = new ResourceManager("GalbeRel.JobServer.Localization.JobServerMessages", Assembly.GetExecutingAssembly());

        static string GetFormattedString(string resourceName, CultureInfo culture, params object[] args)
        {
            string resourceString = rm.GetString(resourceName, culture);
            // A missing resource does not fail the call; the key itself comes back as the text, so
            // the caller still gets something to display.
            if (resourceString == null)
            {
                Logger.Warning("To be localized : " + resourceName);
                return resourceName;
            }
            // args is null only when a caller passes null explicitly; GetString's call yields an
            // empty params array, which still goes through string.Format.
            return args == null ? resourceString : string.Format(resourceString, args);
        }

        public static string GetFormattedString(string resourceName, string cultureName, 
            params object[] args)
        {
            CultureInfo culture = GetCultureInfo(cultureName);
            return GetFormattedString(resourceName, culture, args);
        }

        public static string GetString(string resourceName)
        {
            return GetFormattedString(resourceName, CultureInfo.CurrentUICulture);
        }

        static CultureInfo ReadCultureInfo(string cultureName)
        {
            try
            {
                return CultureInfo.GetCultureInfo(cultureName);

            }
            catch (Exception)
            {
                // Any lookup failure, such as an unknown culture name, becomes null so that
                // GetCultureInfo can fall back.
                return null;
            }
        }

        static CultureInfo GetCultureInfo(string cultureName)
        {
            CultureInfo cultureInfo = null;
            if (!Strings.IsEmpty(cultureName))
            {
                // Accepts underscore-separated names as well, for example "de_DE" becomes "de-DE"
                // before lookup.
                string cultureString = cultureName.Replace('_', '-');
                cultureInfo = ReadCultureInfo(cultureString);
            }
            // Reached for an empty name as well as an unreadable one; the fallback is
            // CurrentCulture, not CurrentUICulture as GetString uses.
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentCulture;
                Logger.Warning("Couldn't find culture '" + cultureName + "' - using default " + cultureInfo.Name);
            }

            return cultureInfo;
        }
    }
}
