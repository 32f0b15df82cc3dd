/*
 * Polls a condition at a fixed interval, returning true as soon as it holds and false once the
 * allowed number of sleeps is used up.
 */
using System.Threading;

namespace GalbeRel.AutomationCore.Threading
{
	public class Waiter
	{
		public static bool Wait(int maxWaitPeriodInSeconds, StopWaitingDelegate stopWaiting)
		{
			return Wait(1000, maxWaitPeriodInSeconds, stopWaiting);
		}

		public static bool Wait(int sleepIntervalInMillis, int maxNumberSleeps, StopWaitingDelegate stopWaiting)
		{
			// The condition is checked only before each sleep: Wait(3, f) checks at 0, 1 and 2
			// seconds and returns false after about 3 seconds, and a count of 0 never checks at
			// all.
			for(int intervalCount = 0; intervalCount < maxNumberSleeps; intervalCount++) {
				if(stopWaiting()) {
					return true;
				}
				Thread.Sleep(sleepIntervalInMillis);
			}
			return false;
		}
	}
}
