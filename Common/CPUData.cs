/*
 * Reads the Windows high-precision system clock as a file time and returns it as a local DateTime.
 */
using System;
using System.Runtime.InteropServices;

namespace Common
{
    public class CPUData
    {
        [DllImport("kernel32.dll")]
        static extern void GetSystemTimePreciseAsFileTime(out long fileTime);

        /// <summary>
        /// 精确到微秒的本地时间
        /// </summary>
        public static DateTime GetNowPrecise()
        {
            long filetime;
            GetSystemTimePreciseAsFileTime(out filetime);
            // The file time is UTC, so it is read as UTC before conversion to local time.
            return DateTime.FromFileTimeUtc(filetime).ToLocalTime();
        }
    }
}
