/*
 * Parses a 40-digit BigInteger, adds one, doubles it and compares it with a threshold. It then
 * prints the current local time to the microsecond, read from the Windows precise system clock,
 * and waits for Enter.
 */
using System;
using System.Runtime.InteropServices;

namespace ConsoleApplication666
{
    class Program
    {
        [DllImport("kernel32.dll")]
        static extern void GetSystemTimePreciseAsFileTime(out long fileTime);
        public static DateTime GetNowPrecise()
        {
            long filetime;
            GetSystemTimePreciseAsFileTime(out filetime);
            // The value counts 100-nanosecond ticks since 1601 UTC, so it is converted as UTC
            // first and then shifted to the local time zone.
            return DateTime.FromFileTimeUtc(filetime).ToLocalTime();
        }

        static void Main(string[] args)
        {
            System.Numerics.BigInteger bigInt = System.Numerics.BigInteger.Parse("1234567890123456789012345678901234567890");

            // 转换为字节数组
            byte[] bytes = bigInt.ToByteArray();

            // 利用BitArray处理位操作
            System.Collections.BitArray bitArray = new System.Collections.BitArray(bytes);

            // 模拟大数字操作
            byte[] longBytes = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255 };
            // Eight 0xFF bytes read as little-endian two's complement give -1, not the unsigned
            // 64-bit maximum.
            var longValue = new System.Numerics.BigInteger(longBytes);

            // 大数字操作
            var result = bigInt + 1;
            var doubleValue = bigInt * 2;

            Console.WriteLine("大数字: {0}", bigInt);
            Console.WriteLine("加1: {0}", result);
            Console.WriteLine("乘2: {0}", doubleValue);

            // The threshold is 10^20, and the 40-digit value exceeds it, so the message prints.
            if (bigInt > System.Numerics.BigInteger.Parse("100000000000000000000"))
            {
                Console.WriteLine("这是一个非常大的数字");
            }




            // The clock's 100 ns resolution is what makes the six fraction digits below
            // meaningful.
            DateTime dateTime = GetNowPrecise();

            // 打印微秒
            string time = dateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff");
            Console.WriteLine(time);

            Console.ReadLine();

        }
    }
}
