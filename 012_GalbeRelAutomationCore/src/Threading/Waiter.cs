/*
 * Polls a condition with fixed sleeps between checks, returning true once it holds or false when
 * the checks run out.
 */
using System.Threading;

namespace GalbeRel.AutomationCore.Threading {
    public class Waiter {
        public static bool Wait(int maxWaitPeriodInSeconds, StopWaitingDelegate stopWaiting) {
            return Wait(1000, maxWaitPeriodInSeconds, stopWaiting);
        }

        /// <summary>
        /// The condition is checked before each sleep, never after the last one. Zero or negative
        /// maxNumberSleeps returns false without calling stopWaiting.
        /// </summary>
        public static bool Wait(int sleepIntervalInMillis, int maxNumberSleeps, StopWaitingDelegate stopWaiting) {
            for (int i = 0; i < maxNumberSleeps; i++) {
                if (stopWaiting()) {
                    return true;
                }
                Thread.Sleep(sleepIntervalInMillis);
            }
            return false;
        }
    }
}
