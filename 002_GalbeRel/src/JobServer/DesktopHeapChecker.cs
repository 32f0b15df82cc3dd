/*
 * Checks whether the Windows desktop heap meets a required size in KB and, if it does not, may
 * enlarge it depending on the UI mode and the checkOnly flag. RunCheck creates a
 * DesktopHeapManager, logs its state and compares the current value with desiredValue. On a
 * shortfall it consults IsReconfigurationWanted, which either assumes consent or asks the user. It
 * then calls Reconfigure and, only if that succeeds, InformUserAboutReconfiguration. Each exit
 * maps to one CheckResult value, so callers can tell a failed read, a sufficient heap, a refused
 * or failed change and a completed reconfiguration apart.
 */
using System.Text;
using System.Windows.Forms;
using System.Globalization;

using GalbeRel.AutomationCore.Win32;
using GalbeRel.JobServer.Staging;
using GalbeRel.JobServer.Localization;
using GalbeRel.AutomationCore.Settings;

namespace GalbeRel.JobServer
{
	public class DesktopHeapChecker
	{
		/// <summary>
		/// Controls which dialogs appear: ADVANCED also confirms a passed check, UNATTENDED shows
		/// no dialog and implies consent, and MINIMAL skips only the notice after reconfiguration.
		/// </summary>
		private UIMode 	uiMode;
		/// <summary>
		/// Required heap size in KB; used for the comparison, the reconfiguration target and every
		/// message shown.
		/// </summary>
		private int 	desiredValue;
		private string 	appName;

		#region Construction

		// ------------------------------------------------------------
		// Construction
		// ------------------------------------------------------------

		public DesktopHeapChecker( UIMode uiMode, int desiredValue, string appName )
		{
			this.uiMode			= uiMode;
			this.desiredValue	= desiredValue;
			this.appName		= appName;

		}//DesktopHeapChecker()

		#endregion // Construction

		#region Checking

		// ------------------------------------------------------------
		// Checking
		// ------------------------------------------------------------

		public CheckResult RunCheck( bool checkOnly )
		{
			DesktopHeapManager heapManager = DesktopHeapManager.CreateInstance();
			heapManager.LogState();

			// An unknown current value means the heap size could not be read, so the check stops
			// before any comparison or change.
			if ( heapManager.CurrentValue == DesktopHeapManager.UNKNOWN_VALUE )
				return CheckResult.HEAP_CHECK_FAILED;

			if ( heapManager.Check( desiredValue ) )
			{
				if ( uiMode == UIMode.ADVANCED )
					MessageBox.Show
					(
						"Desktop Heap satifies recommended size of " + desiredValue + " KB or more.",
						"Desktop Heap Check Passed",
						MessageBoxButtons.OK,
						MessageBoxIcon.Asterisk
					);
				return CheckResult.HEAP_SIZE_OK;
			}

			// Size is too small!
			if ( checkOnly ) // Do not perform reconfiguration
				return CheckResult.HEAP_SIZE_TOO_SMALL;

			bool reconfigurationWanted = this.IsReconfigurationWanted( heapManager );
			if ( !reconfigurationWanted )
				return CheckResult.HEAP_SIZE_TOO_SMALL;
			
			// HEAP_RECONFIGURED is returned only when Reconfigure succeeds; only then is the user
			// informed.
			bool reconfigured = heapManager.Reconfigure( desiredValue );
			if ( !reconfigured )
				return CheckResult.HEAP_SIZE_TOO_SMALL;
			this.InformUserAboutReconfiguration( heapManager );

			return CheckResult.HEAP_RECONFIGURED;
		}//RunCheck()

		private bool IsReconfigurationWanted( DesktopHeapManager heapManager )
		{
			if ( uiMode == UIMode.UNATTENDED )
				return true;

			// Ask the user
			string caption = LocalizedResources.GetString( "DesktopHeapTooSmallCaption" );
			// The format arguments are the culture name, the current size, the desired size twice
			// and the application name; the localized resource string decides where each one
			// appears.
			string message = LocalizedResources.GetFormattedString
			(
				"DesktopHeapTooSmallMessage",
				CultureInfo.CurrentUICulture.Name,
				heapManager.CurrentValue,
				desiredValue,
				desiredValue,
				appName
			);
	
			DialogResult result = MessageBox.Show( message, caption, MessageBoxButtons.YesNo );

			return result == DialogResult.Yes;

		}//IsReconfigurationWanted()


		private void InformUserAboutReconfiguration( DesktopHeapManager heapManager )
		{
			// Only modes other than UNATTENDED and MINIMAL, such as ADVANCED, receive the notice;
			// the reconfiguration itself has already happened either way.
			if ( uiMode == UIMode.UNATTENDED || uiMode == UIMode.MINIMAL )
				return ;

			string caption = LocalizedResources.GetString("DesktopHeapReconfiguredCaption");
			string message = LocalizedResources.GetFormattedString
			(
				"DesktopHeapReconfiguredMessage",
				CultureInfo.CurrentUICulture.Name,
				desiredValue
			);

			MessageBox.Show( message, caption );

		}//InformUserAboutReconfiguration()

		#endregion //Checking

	} //class
}//namespace
