/*
 * Process-wide static state shared by the rest of the program: concurrent dictionaries and bags
 * keyed by host or hotel strings, plus counters and an interval for lost-package statistics, all
 * set to empty or fixed defaults when the type loads. Two searches find a pattern inside a list,
 * one generic returning a yes or no and one over bytes returning every start index, and CeShi runs
 * the byte search on sample data and prints what it finds. InvokeCount keeps one counter per
 * module per local hour in partition 1 of Common.CSRedisCacheHelper by reading, incrementing and
 * writing it back.
 */
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CommonEntity
{
    /// <summary>
    /// Value type of ONLINERCU; each entry pairs a timestamp with a hotel code.
    /// </summary>
    public class RCUOnLineExtra
    {
        /// <summary>
        /// 测试UDP数据包是否丢失
        /// 当前时间
        /// </summary>
        public DateTime CurrentDateTime { get; set; }

        /// <summary>
        /// 酒店编码
        /// </summary>
        public string HotelCode { get; set; }
    }

    /// <remarks>
    /// 上线数据保存在这里
    /// 有可能会经常变动的数据保存到{LogRecord}
    /// </remarks>
    public class DataTongJi
    {
        /// <summary>
        /// 取卡信息
        /// </summary>
        public class MTakeCardData
        {
            /// <summary>
            /// 主机号
            /// </summary>
            public string HostNUMBER { get; set; }

            public string HotelCode { get; set; }

            /// <summary>
            /// 取卡的状态
            /// </summary>
            public byte Status { get; set; }

            public DateTime LastUpdateTime { get; set; }
        }

        /// <summary>
        /// 缓存主机号
        /// 是否在线
        /// </summary>
        public static ConcurrentDictionary<string, Common.UDPPackageCount> TotalCount = new ConcurrentDictionary<string, Common.UDPPackageCount>();

        /// <summary>
        /// 取卡的集合
        /// </summary>
        public static ConcurrentDictionary<string, MTakeCardData> TakeCardOnLine = new ConcurrentDictionary<string, MTakeCardData>();

        /// <summary>
        /// CPU
        /// </summary>
        public static ConcurrentBag<double> CPU_Data = new ConcurrentBag<double>();

        /// <summary>
        /// 不返回 3x20 应答的控制器
        /// </summary>
        public static ConcurrentDictionary<string, ConcurrentBag<string>> BlockLowerMachineList = new ConcurrentDictionary<string, ConcurrentBag<string>>();

        private static log4net.ILog logger = LogManager.GetLogger(typeof(DataTongJi));

        /// <summary>
        /// 跳过 0x19 指令的酒店
        /// </summary>
        public static ConcurrentBag<string> ZeroX19_PassHotelCode = new ConcurrentBag<string>();


        public static ConcurrentDictionary<string, RCUOnLineExtra> ONLINERCU = new ConcurrentDictionary<string, RCUOnLineExtra>();

        /// <summary>
        /// 计算出来的，记录的时间间隔内，难道丢了多少数据包
        /// 大体为每小时的控制器的数据包数量的1%
        /// </summary>
        public static long DefineLostPackage = 0;


        /// <summary>
        /// 记录缺失的包，从上次开始到现在累计的计数
        /// </summary>
        public static long RecordLostPackage = 0;

        /// <summary>
        /// 记录统计的间隔，计算下次上线包的间隔
        /// </summary>
        public static int LostPackage_Interval = 60;


        /// <summary>
        /// 判断 List<byte> 是否包含指定的子序列
        /// </summary>
        /// <param name="source">原始字节列表</param>
        /// <param name="subsequence">要查找的子序列</param>
        /// <returns>如果包含子序列返回 true，否则返回 false</returns>
        public static bool ContainsSubsequence<T>(List<T> source, List<T> subsequence)
        {
            // An empty pattern counts as found anywhere, even in an empty source, so this test
            // must come before the length check.
            if (subsequence.Count == 0) return true;
            if (source.Count < subsequence.Count) return false;

            // The last start index is source.Count - subsequence.Count, so every window fits; with
            // a source of 5 and a pattern of 2, i runs from 0 to 3.
            for (int i = 0; i <= source.Count - subsequence.Count; i++)
            {
                // GetRange copies a new window for each start index, so the cost grows with source
                // length times pattern length; FindAllMatches compares in place instead.
                List<T> range = source.GetRange(i, subsequence.Count);
                // SequenceEqual compares elements with the default equality of T.
                if (range.SequenceEqual(subsequence)) return true;
            }
            return false;
        }


        /// <summary>
        /// 测试
        /// </summary>
        public static void CeShi()
        {
            List<byte> source1 = new List<byte> {
                0x01, 0x02, 0x04, 0x00, 0x01, 0xFF, 0xFF, 0xFF,
                0x04, 0x00, 0x01, 0xAA, 0xBB, 0xCC,
                0x04, 0x00, 0x01, 0xCC, 0xDD, 0x01
            };

            List<byte> target = new List<byte> {
                0x04 ,0x00, 0x01
            };

            // For this sample the pattern 04 00 01 starts at indexes 2, 8 and 14, so three matches
            // are printed.
            List<int> matchIndexes = FindAllMatches(source1, target);

            if (matchIndexes.Count > 0)
            {
                Console.WriteLine("找到匹配的序列：");
                foreach (int index in matchIndexes)
                {
                    // Prints the pattern plus up to three following bytes; for index 14 the end is
                    // 14 + 3 + 3 = 20, which equals source1.Count, so the whole tail fits exactly.
                    int endIndex = Math.Min(index + target.Count + 3, source1.Count); // 确保不越界
                    List<byte> matchedSequence = source1.GetRange(index, endIndex - index);
                    // BitConverter.ToString joins bytes as hyphenated hex, so the first line reads
                    // "2: 04-00-01-FF-FF-FF".
                    Console.WriteLine("{0}: {1}", index, BitConverter.ToString(matchedSequence.ToArray()));
                }
            }
            else
            {
                Console.WriteLine("未找到匹配的序列");
            }
        }

        /// <summary>
        /// Returns every start index, overlapping ones included: source 00 00 00 with target 00 00
        /// gives [0, 1]. An empty target returns an empty list, whereas ContainsSubsequence returns
        /// true for an empty pattern.
        /// </summary>
        public static List<int> FindAllMatches(List<byte> source, List<byte> target)
        {
            List<int> matchIndexes = new List<int>();
            if (target.Count == 0 || source.Count < target.Count)
                return matchIndexes; // 直接返回空列表

            for (int i = 0; i <= source.Count - target.Count; i++)
            {
                bool match = true;
                for (int j = 0; j < target.Count; j++)
                {
                    // Stops comparing at the first differing byte, so most start positions cost
                    // only one comparison.
                    if (source[i + j] != target[j])
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    matchIndexes.Add(i); // 记录匹配的起始索引
                }
            }
            return matchIndexes;
        }


        /// <summary>
        /// Counts calls per module per local-clock hour. Any failure is swallowed, so counting
        /// never disturbs the caller. One call counts at a time, so two threads can't read the
        /// same value and lose a call.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void InvokeCount(String ModuleName)
        {
            try
            {
                //缓存键值位置
                var CurrentDateTime = DateTime.Now;
                var Year = CurrentDateTime.Year;
                var Month = CurrentDateTime.Month;
                var Day = CurrentDateTime.Day;
                var Hour = CurrentDateTime.Hour;
                // Month, day and hour are not zero-padded, so hour 9 ends the key in "#9". Because
                // of that a new key begins each hour and each counter covers one hour.
                var keyNumber = ModuleName + Year + "-" + Month + "-" + Day + "#" + Hour;
                var CountNumber = Common.CSRedisCacheHelper.Get_Partition<long>(keyNumber, 1);
                // A read of 0 starts the count at 1; both branches store the read value plus one
                // and pass 120 and partition 1, the same partition read above.
                if (CountNumber == 0)
                {
                    Common.CSRedisCacheHelper.Set_PartitionWithTime<long>(keyNumber, 1, 120, 1);
                }
                else
                {
                    CountNumber += 1;
                    Common.CSRedisCacheHelper.Set_PartitionWithTime<long>(keyNumber, CountNumber, 120, 1);
                }
            }
            catch(Exception)
            {
                
            }
        }
    }
}
