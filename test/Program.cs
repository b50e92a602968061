/*
 * Runs two helper calls with fixed arguments and prints the second call's result.
 */
using CommonEntity;
using System;
using System.Linq;

namespace test
{
    class Program
    {
        static void Main(string[] args)
        {
            NewDataSQL.GenericHOSTNUMBER("1282", "3333");
            bool x = Common.CSRedisCacheHelper.Contains("203000113075", "02-00-00-00-00-01");
            Console.WriteLine(x);
            // Blocks until Enter so the printed value stays visible.
            Console.ReadLine();
        }
    }
}
