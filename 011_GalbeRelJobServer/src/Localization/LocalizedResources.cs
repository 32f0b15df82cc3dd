/*
 * Looks up message strings in the embedded resource set of the executing assembly and formats them
 * for a culture. A culture name such as a job locale is normalized and resolved, and an empty or
 * unknown name falls back to the current culture. A missing resource returns its own name, so
 * callers always get a string back.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace GalbeRel.JobServer.Localization
{
    public class LocalizedResources
    {
        /// <summary>
        /// One static ResourceManager is shared by every call.
        /// </summary>
        private static ResourceManager rm = new ResourceManager("GalbeRel.JobServer.Localization.JobServerMessages", Assembly.GetExecutingAssembly());

        private static string GetFormattedString(string resourceName, CultureInfo culture, params object[] args)
        {
            var resString = rm.GetString(resourceName, culture);

            // When the key is missing, a warning is logged and the key itself is returned without
            // applying any format arguments.
            if (resString == null)
            {
                Logger.Warning("To be localized : " + resourceName);
                return resourceName;
            }
            // A params call with no extra arguments passes an empty array, not null, so GetString
            // still goes through String.Format.
            if (args == null)
                return resString;
            return String.Format(resString, args);
        }

        public static string GetFormattedString(string resourceName, string cultureName, params object[] args)
        {
            CultureInfo info = GetCultureInfo(cultureName);
            return GetFormattedString(resourceName, info, args);
        }

        public static string GetString(string resourceName)
        {
            return GetFormattedString(resourceName, CultureInfo.CurrentUICulture);
        }

        private static CultureInfo ReadCultureInfo(string cultureName)
        {
            try
            {
                // Unknown names make CultureInfo.GetCultureInfo throw; the exception is turned
                // into null so the caller can fall back.
                return CultureInfo.GetCultureInfo(cultureName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static CultureInfo GetCultureInfo(string cultureName)
        {
            CultureInfo cultureInfo = null;
            if (!Strings.IsEmpty(cultureName))
            {
                // Accepts underscore-style names, so "de_DE" becomes "de-DE".
                string parsedCultureName = cultureName.Replace('_', '-');

                cultureInfo = ReadCultureInfo(parsedCultureName);             
            }

            if (cultureInfo == null)
            {
                // The fallback is CurrentCulture, while GetString uses CurrentUICulture.
                cultureInfo = CultureInfo.CurrentCulture;
                Logger.Warning("Couldn't find culture '" + cultureName + "' - using default " + cultureInfo.Name);
            }
            return cultureInfo;
        }
    }
}
