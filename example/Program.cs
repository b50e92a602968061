/*
 * Command-line runner that passes its arguments to one library call chosen by the first argument.
 * Where the call needs it, the runner parses numbers, booleans and hex bytes. It then waits for
 * Enter before exiting.
 */
using CommonEntity;
using System;
using System.Linq;

namespace example
{
    /// <summary>
    /// Runs one library job: the first argument names it, the rest are its input.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // An unknown first argument runs nothing, and too few arguments make an index throw.
            switch (args[0])
            {
                case "fcs": RR.FCS_PushData(args[1], args[2]); break;
                case "tcl": TCLCommon.SendData(args[1], args[2], args[3], args[4], args[5]); break;
                case "skyworth": SkyWorth.Invoke(args[1], args[2], args[3], int.Parse(args[4])); break;
                // The arguments are swapped on the way in: args[1] is the topic and args[2] the
                // payload, which the call takes first.
                case "log": LogRecorrd.WebAPI_DataSend(args[2], args[1]); break;
                case "hostnumber": NewDataSQL.GenericHOSTNUMBER(args[1], args[2]); break;
                case "step": StepTongJi.SendInfo(double.Parse(args[1]), args[2], args[3], bool.Parse(args[4])); break;
                case "fork": Fork_Function.PublishData(new ForkSystem { EndPoint = args[1], Data = Convert.FromHexString(args[2]), CurrentTime = DateTime.Now }); break;
                case "count": DataTongJi.InvokeCount(args[1]); break;
                case "find":
                    // A hex string such as 0400 gives the bytes 04 00, and a string of odd length
                    // makes FromHexString throw.
                    var source = Convert.FromHexString(args[1]).ToList();
                    var target = Convert.FromHexString(args[2]).ToList();
                    Console.WriteLine(string.Join(",", DataTongJi.FindAllMatches(source, target)));
                    Console.WriteLine(DataTongJi.ContainsSubsequence(source, target));
                    break;
                case "ceshi": DataTongJi.CeShi(); break;
            }
            // Waits for Enter so the asynchronous replies arrive.
            Console.ReadLine();
        }
    }
}
