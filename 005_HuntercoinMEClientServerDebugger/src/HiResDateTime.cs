/*
 * Hands out UTC tick values that strictly increase on every read, even across threads and within
 * one clock tick.
 */
using System;
using System.Linq;
using System.Threading;

namespace HuntercoinME.ClientServer.Debugger
{
    public class HiResDateTime
    {
        static long lastTimeStamp = DateTime.UtcNow.Ticks;

        public static long UtcNowTicks
        {
            get
            {
                long original, newValue;
                do
                {
                    original = lastTimeStamp;
                    long now = DateTime.UtcNow.Ticks;
                    // If the clock has not advanced past the last value, it returns one tick more:
                    // last 100, now 100, gives 101.
                    newValue = Math.Max(now, original + 1);
                } while (Interlocked.CompareExchange(ref lastTimeStamp, newValue, original) != original);

                return newValue;
            }
        }
    }
}
