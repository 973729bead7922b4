/*
 * Reads the Windows high-resolution performance counter through Kernel32. GetPerformanceTimerTicks
 * returns the raw count without dividing by the frequency, so the value is in counter units, not
 * seconds.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace JobManagement
{
	public static class PerfTimeInfo
	{
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);
		
		/// <summary>
		/// Samples the counter twenty times. The first ten passes spin in a loop whose step grows
		/// with each pass, and the last ten sleep for one millisecond; the readings stay in locals.
		/// </summary>
		public static void TestIt()
		{
            DateTime StartTime = DateTime.Now;
            System.Int64 LastTicks;
			QueryPerformanceCounter( out LastTicks );
			for (int iCount = 0; iCount < 20; iCount++)
			{
				DateTime TestTime = DateTime.Now;
				System.Int64 Ticks;
				QueryPerformanceCounter( out Ticks );
				LastTicks = Ticks;
				if (iCount > 9)
				{
					System.Threading.Thread.Sleep(1);
				}
				else
				{
					int jj = 0;
					while ( jj < 1000000)
					{
						jj = jj + iCount + 1;
					}
				}		
			}
		}

        public static System.Int64 GetPerformanceTimerTicks()
        {
            long lReturn;
            QueryPerformanceCounter(out lReturn);
            return lReturn;
        }
	}
}
