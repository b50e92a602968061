/*
 * Checks library calls that publish to or count in the shared Redis: step and fork messages caught
 * on their channels, and per-hour call counters in database 1.
 */
using CommonEntity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Xunit;

namespace Tests
{
    public class RedisJobTests
    {
        [Fact]
        public void SendInfoPublishesAStepOnlyWhenMonitored()
        {
            // Both calls run while subscribed and only the first message is taken, so it comes
            // from the monitored call only if the unmonitored one sent nothing.
            var message = Redis.FirstMessage("redis-roomstatus-monitor", () =>
            {
                StepTongJi.SendInfo(1, "unmonitored", "message-off", false);
                StepTongJi.SendInfo(2.5, "monitored", "message-on", true);
            });

            var step = JObject.Parse(message);
            Assert.Equal("message-on", (string)step["MessageId"]);
            Assert.Equal(2.5, (double)step["Step"]);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{6}$", (string)step["TriggerTime"]);
        }

        [Fact]
        public void PublishDataPublishesTheObjectsJson()
        {
            var fork = new ForkSystem { EndPoint = "room-gateway:3341", Data = new byte[] { 1, 2, 3 }, CurrentTime = DateTime.Now };

            var message = Redis.FirstMessage("redis-forksystemdata", () => Fork_Function.PublishData(fork));

            Assert.Equal(JsonConvert.SerializeObject(fork), message);
        }

        [Fact]
        public void InvokeCountCountsPerModuleAndHour()
        {
            // A fresh GUID name keeps this counter apart from those of earlier runs.
            var module = "Module" + Guid.NewGuid().ToString("N");
            var now = DateTime.Now;
            // The key is the module name, then year-month-day without zero padding, then '#' and
            // the unpadded hour.
            var key = module + now.Year + "-" + now.Month + "-" + now.Day + "#" + now.Hour;
            var redis = Redis.Client(1);

            DataTongJi.InvokeCount(module);
            Assert.Equal(1, redis.Get<long>(key));

            DataTongJi.InvokeCount(module);
            Assert.Equal(2, redis.Get<long>(key));
            // The counter must carry an expiry of at most two hours.
            Assert.InRange(redis.Ttl(key), 1, 120 * 60);
            redis.Del(key);
        }
    }
}
