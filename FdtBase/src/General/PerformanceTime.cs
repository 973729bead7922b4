/*
 * Measures elapsed time for debugging with the Win32 high-resolution performance counter. The
 * constructor stores the counter frequency as ticks per millisecond, and every property and
 * conversion divides or multiplies by that value. SetStart marks one common start for the total
 * elapsed time and for incremental laps.
 */
using System;
using System.Runtime.InteropServices;

namespace FdtBase.General
{
    /// <summary>
    /// provides some helper functions for performance time calculations for debugging
    /// </summary>
    /// 
    [System.Runtime.InteropServices.ComVisible(false)]

    public class PerformanceTime
    {
        /// <summary>
        /// Counter ticks per millisecond. With a frequency of 10,000,000 this is 10,000, so 25,000
        /// ticks read as 2.5 ms.
        /// </summary>
        private readonly double _frequency;
        private long _startTick;
        private long _startTickInc;

        [DllImport("kernel32.dll")]
        private static extern int QueryPerformanceCounter(ref Int64 lpPerformanceCount);

        [DllImport("kernel32.dll")]
        private static extern int QueryPerformanceFrequency(ref Int64 lpFrequency);


        public PerformanceTime()
        {
            Int64 timerFrequency = 1;
            QueryPerformanceFrequency(ref timerFrequency);
            _frequency = timerFrequency / 1000.0;
        }

        public static Int64 CurrentTimeTick
        {
            get
            {
                Int64 currentTimeStamp = 0;
                QueryPerformanceCounter(ref currentTimeStamp);
                return currentTimeStamp;
            }
        }

        public double CurrentTimeMS
        {
            get
            {
                Int64 currentTimeStamp = 0;
                QueryPerformanceCounter(ref currentTimeStamp);
                return currentTimeStamp / _frequency;
            }
        }

        public double TimeElapstMS
        {
            get
            {
                Int64 currentTimeStamp = 0;
                QueryPerformanceCounter(ref currentTimeStamp);
                // Before any SetStart call the start tick is 0, so this returns the time since the
                // counter's origin.
                return (currentTimeStamp - _startTick) / _frequency;
            }
        }

        public double TimeElapstIncMS
        {
            get
            {
                Int64 currentTimeStamp = 0;
                QueryPerformanceCounter(ref currentTimeStamp);
                Int64 inc = currentTimeStamp - _startTickInc;
                // The lap start moves on every read, so each call reports only the time since the
                // previous read or since SetStart.
                _startTickInc = currentTimeStamp;
                return inc / _frequency;
            }
        }


        public void SetStart()
        {
            Int64 currentTimeStamp = 0;
            QueryPerformanceCounter(ref currentTimeStamp);
            _startTick = currentTimeStamp;
            _startTickInc = currentTimeStamp;
        }

        public Int64 MS2Ticks(double ms)
        {
            // Convert.ToInt64 rounds to the nearest tick, and a value exactly halfway goes to the
            // even tick.
            return Convert.ToInt64(ms * _frequency);
        }

        public double Ticks2MS(Int64 ticks)
        {
            return ticks / _frequency;
        }
    }
}
