using System.Globalization;
using System.Windows.Forms;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Win32;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Localization;

namespace GalbeRel.JobServer {
    /// <summary>
    /// This class performs the check of the default desktop heap size
    /// - if needed reconfigures the desktop heap
    /// - it also informs the user if he desires so by showing message boxes in interactive mode
    /// </summary>
    public class DesktopHeapChecker {
        private UIMode uiMode;
        private int desiredValue;
        private string appName;

        /// <param name="uiMode">UIMode, must not be null</param>
        /// <param name="desiredValue">desired new value for default desktop heap in KB</param>
        /// <param name="appName">name of the parent application, e.g. JobSubmitter</param>
        public DesktopHeapChecker(UIMode uiMode, int desiredValue, string appName) {
            this.uiMode = uiMode;
            this.desiredValue = desiredValue;
            this.appName = appName;
        }

        /// <summary>
        /// Perform a check of the default desktop heap size and reconfigure it if needed.
        /// </summary>
        public CheckResult RunCheck(bool checkOnly) {
            // The manager's current value is checked for the unknown marker first; an unreadable
            // heap size yields HEAP_CHECK_FAILED without prompting.
            DesktopHeapManager heapManager = DesktopHeapManager.CreateInstance();
            heapManager.LogState();
            if (heapManager.CurrentValue == DesktopHeapManager.UNKNOWN_VALUE) {
                return CheckResult.HEAP_CHECK_FAILED;
            }
            if (heapManager.Check(desiredValue)) {
                // Only ADVANCED mode confirms a passing check; other modes stay silent.
                if (uiMode == UIMode.ADVANCED) {
                    MessageBox.Show(
                        "Desktop Heap satifies recommended size of " + desiredValue + " KB or more.",
                        "Desktop Heap Check Passed",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
                return CheckResult.HEAP_SIZE_OK;
            } else {
                // checkOnly reports the shortfall without asking or changing anything.
                if (checkOnly) {
                    return CheckResult.HEAP_SIZE_TOO_SMALL;
                }
                bool isWanted = IsReconfigurationWanted(heapManager);
                if (!isWanted) {
                    return CheckResult.HEAP_SIZE_TOO_SMALL;
                }
                // HEAP_RECONFIGURED is returned only when Reconfigure succeeds; the user is only
                // informed on success.
                bool reconfigurationResult = heapManager.Reconfigure(desiredValue);
                if (!reconfigurationResult) {
                    return CheckResult.HEAP_SIZE_TOO_SMALL;
                }
                InformUserAboutReconfiguration(heapManager);
                return CheckResult.HEAP_RECONFIGURED;
            }
        }

        /// <summary>
        /// Ask the user if he wants to perform the reconfiguration
        /// only needed in interactive mode
        /// </summary>
        private bool IsReconfigurationWanted(DesktopHeapManager heapManager) {
            // NONE mode has no user to ask, so reconfiguration proceeds unattended.
            if (uiMode == UIMode.NONE) {
                return true;
            }
            string caption = LocalizedResources.GetString(
                "DesktopHeapTooSmallCaption");
            // desiredValue is passed twice because the localized message uses it in two
            // placeholders.
            string message = LocalizedResources.GetFormattedString(
                "DesktopHeapTooSmallMessage",
                CultureInfo.CurrentUICulture.Name,
                new object[] {
                    heapManager.CurrentValue,
                    desiredValue,
                    desiredValue,
                    appName});
            DialogResult result = MessageBox.Show(message, caption, MessageBoxButtons.YesNo);
            return (result == DialogResult.Yes);
        }

        /// <summary>
        /// Show message box informing the user why he should log of
        /// only needed in interactive mode
        /// </summary>
        private void InformUserAboutReconfiguration(DesktopHeapManager heapManager) {
            // MINIMAL mode may ask before reconfiguring but does not show the follow-up notice.
            if (uiMode == UIMode.NONE || uiMode == UIMode.MINIMAL) {
                return;
            }
            string caption = LocalizedResources.GetString(
                "DesktopHeapReconfiguredCaption");
            string message = LocalizedResources.GetFormattedString(
                "DesktopHeapReconfiguredMessage",
                CultureInfo.CurrentUICulture.Name,
                new object[] { desiredValue });
            MessageBox.Show(message, caption);
        }
    }
}
