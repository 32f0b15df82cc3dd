using System;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities
{
	public static class VersionUtilities
    {
		/// <summary>
		/// Determine the build date [UTC] from the given version number.
		/// </summary>
		/// <param name="version">version number to be verified</param>
		/// <returns>build date in UTC format</returns>
		/// 
		/// <remarks>
		/// 	Applications use the following scheme for the Build and Revision values:
		/// 	Build (16 bits) - number of days since 1/1/2000
		/// 	Revision (16 bits) - number of 2 second intervals since midnight (UTC)
		/// </remarks>
		public static DateTime GetBuildUTCDate( Version version)
		{
			// If no build number is specified, there is no way to determine compile time.
			int build = version.Build;
			// Version.Build is -1 when only major and minor are set.
			if (build == -1)
				return DateTime.MinValue;

			DateTime jan2000 = new DateTime(2000, 1, 1);
			// Example: Build 7000 and Revision 21600 give 2000-01-01 plus 7000 days plus 43200 s,
			// i.e. noon on that day. A missing Revision (-1) subtracts 2 s.
			DateTime appDateTime = jan2000.AddDays(version.Build);
			appDateTime = appDateTime.AddSeconds(2*version.Revision);

			return appDateTime;
		}

        /// <summary>
        /// Builds a string to display the major version.minor version number
        /// and the build date using the current standard.
        /// </summary>
        /// <remarks>
        /// 	Applications use the following scheme for the Build and Revision values:
        /// 	Build (16 bits) - number of days since 1/1/2000
        /// 	Revision (16 bits) - number of 2 second intervals since midnight (UTC)
        /// </remarks>
        /// <param name="version">version to be translated to a string</param>
        /// <returns>version display string</returns>
        public static string GetDisplayString(Version version)
        {
            string result = version.Major + "." + version.Minor;

            DateTime date = GetBuildUTCDate(version);
            if (date != DateTime.MinValue)
            {
                // Compensate for local time differences!
                date = date.AddSeconds(3600);
                // "F" is the full date-time pattern of the current culture, so the text varies by
                // locale.
                result += " (Build " + date.ToString("F") + ")";
            }
            return result;
        }


        /// <summary>
		/// Given an assembly this method determines the version number.
		/// </summary>
		/// <param name="assembly">Current assembly</param>
		/// <returns>version number of the exe</returns>
		public static Version GetAssemblyVersion(Assembly assembly)
		{
			AssemblyName assemblyName = assembly.GetName();
			return assemblyName.Version;
		}

		/// <summary>
		/// Returns the version of the calling assembly (DLL or EXE).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Version GetCallingAssemblyVersion()
		{
			// GetCallingAssembly gives this method's caller; inlining is disabled so that caller is kept.
			return GetAssemblyVersion(Assembly.GetCallingAssembly());
		}

		/// <summary>
		/// Writes the version of the calling assembly to the
		/// logger entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LogVersion(LoggerEntry log)
		{
			log.AppendLine("Version : " + GetDisplayString(GetAssemblyVersion(Assembly.GetCallingAssembly())));
		}
	}
}
