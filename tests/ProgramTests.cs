/*
 * Runs two other console programs from their build output as child processes and checks what they
 * print. One answers from a Redis hash; the other prints big-number arithmetic and a microsecond
 * timestamp.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Runs a program's build beside this one's (tests/bin/... becomes folder/bin/...), feeds
        /// it Enter and returns what it printed.
        /// </summary>
        private static string Run(string folder, string dll)
        {
            // Only forward-slash paths are rewritten: /src/tests/bin/Debug/ becomes
            // /src/test/bin/Debug/ before the dll name is added.
            var path = AppContext.BaseDirectory.Replace("/tests/bin/", "/" + folder + "/bin/") + dll;
            var start = new ProcessStartInfo("dotnet", path) { RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                // The newline answers the program's wait for Enter, so it exits and ReadToEnd
                // returns.
                process.StandardInput.WriteLine();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void TestSaysWhetherTheCacheHoldsTheMac()
        {
            var redis = Redis.Client(0);
            // The expected output flips with this field of the hash in database 0, which is set
            // first and then deleted.
            redis.HSet("203000113075", "02-00-00-00-00-01", "1");
            Assert.Equal("True", Run("test", "test.dll").Trim());

            redis.HDel("203000113075", "02-00-00-00-00-01");
            Assert.Equal("False", Run("test", "test.dll").Trim());
        }

        [Fact]
        public void ConsoleApplication666PrintsBigNumberSumsAndPreciseTime()
        {
            var lines = Run("ConsoleApplication666", "ConsoleApplication666.dll").Trim().Split('\n');

            // lines[0] is not checked, and the sums must be exact to all forty digits.
            Assert.Equal("加1: 1234567890123456789012345678901234567891", lines[1]);
            Assert.Equal("乘2: 2469135780246913578024691357802469135780", lines[2]);
            Assert.Equal("这是一个非常大的数字", lines[3]);
            Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{6}$"), lines[4]);
            // The timestamp must be local time within a minute of the test's clock.
            Assert.InRange(DateTime.Parse(lines[4]), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
    }
}
