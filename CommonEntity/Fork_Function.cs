/*
 * ForkSystem holds an endpoint, a byte array and a time. PublishData serializes any object to JSON
 * with Json.NET and publishes it on the "redis-forksystemdata" channel through
 * Common.CSRedisCacheHelper, and any exception reaches the caller.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace CommonEntity
{
    /// <summary>
    /// 在系统中存储的是否在线的对象
    /// </summary>
    public class ForkSystem
    {
        public string EndPoint { get; set; }

        public byte[] Data { get; set; }

        public DateTime CurrentTime { get; set; }
    }

    public class Fork_Function
    {
        public static void PublishData<T>(T t)
        {
            var Json = JsonConvert.SerializeObject(t);
            Common.CSRedisCacheHelper.Publish("redis-forksystemdata", Json);
        }
    }
}
