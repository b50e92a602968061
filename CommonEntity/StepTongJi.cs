/*
 * SendInfo publishes one processing step of a message when ismonitor is true and otherwise does
 * nothing. It fills a StepInfo with the message ID, step number, description and a microsecond
 * timestamp, serializes it to JSON and publishes it on the "redis-roomstatus-monitor" channel,
 * logging and swallowing any error. The static fields are process-wide, are not synchronized here,
 * and SendInfo does not read them.
 */
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Concurrent;

namespace CommonEntity
{
    /// <summary>
    /// SendInfo sets only MessageId, Step, StepDescription and TriggerTime; the other properties
    /// serialize with their defaults, 0 for the numbers and null for the strings and Content.
    /// </summary>
    public class StepInfo
    {
        public long EveryMessageId { get; set; }

        public long Monitor_0E_01 { get; set; }

        public string HotelCode { get; set; }

        public string HostNumber { get; set; }

        public string MessageId { get; set; }

        public string TriggerTime { get; set; }

        public double Step { get; set; }

        public string StepDescription { get; set; }

        public byte[] Content { get; set; }
    }

    /// <summary>
    /// 分解消息的步骤
    /// </summary>
    public class StepTongJi
    {
        public static long EveryMessageIDNo = 0;

        public static long Every_0E_01_MessageID = 0;

        public static string EveryMessageID = "";

        public static long LookDataCounter = 0;

        /// <summary>
        /// 全局监听ID
        /// </summary>
        public static string GlobalListenID = "";

        /// <summary>
        /// 全局监听的ID的数字形式
        /// </summary>
        public static string GlobalListenIDNo = "";

        /// <summary>
        /// 是否有监听被锁定，也就是只监听一个包
        /// </summary>
        public static int IsLocked = 0;
        private static ILog logger = LogManager.GetLogger(typeof(StepTongJi));

        /// <summary>
        /// 记录消息步骤过程
        /// </summary>
        /// context_messageid 是请求头中的[MessageId]
        public static void SendInfo(double step,string desc,string context_messageid,bool ismonitor)
        {
            try
            {
                if (ismonitor)
                {
                    StepInfo Item = new StepInfo();
                    Item.MessageId = context_messageid;
                    Item.Step = step;
                    Item.StepDescription = desc;
                    // "ffffff" keeps six fractional digits, which lets steps of one message be
                    // ordered below the millisecond.
                    var GenericTimeString = Common.CPUData.GetNowPrecise().ToString("yyyy-MM-dd HH:mm:ss.ffffff");
                    Item.TriggerTime = GenericTimeString;
                    var Json = JsonConvert.SerializeObject(Item);
                    Common.CSRedisCacheHelper.Publish("redis-roomstatus-monitor", Json);
                }
            }
            catch(Exception ex)
            {
                logger.Error("StepTongJi Error:" + ex.Message);
            }
        }
    }
}
