/*
 * Starts the stub HTTP services in this process and drives the library's outgoing calls against
 * them. Those calls go to FCS, TCL, SkyWorth, the log report and the statistics service. Tokens
 * are cached in the real Redis database 1, so tests delete them first. The stub's queues and
 * dictionaries are shared by all tests and are mostly searched by room or key.
 */
using CommonEntity;
using Newtonsoft.Json.Linq;
using Services;
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library's calls out, answered by stubs/Services listening in this process.
    /// </summary>
    public class ServiceJobTests
    {
        static ServiceJobTests()
        {
            // Start returns at once on later calls, so the listener opens once per test process.
            Program.Start();
        }

        /// <summary>
        /// Waits up to five seconds for an asynchronous call to show its effect.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            // The condition is checked once more after the last sleep, so one met at the very end
            // still passes.
            return condition();
        }

        private static JObject[] LogRecords(string topic, string room)
        {
            // Log posts carry the form fields topic and payload; each payload's JSON is parsed and
            // filtered by its RoomNumber.
            return Program.Logs.Where(l => l["topic"] == topic).Select(l => JObject.Parse(l["payload"]))
                .Where(p => (string)p["RoomNumber"] == room).ToArray();
        }

        [Fact]
        public void FCS_PushData_LogsInPushesAndResendsAfterALoginOnError()
        {
            var redis = Redis.Client(1);
            redis.Del(CacheKey.FCSToken);

            // An empty location must leave no cached token.
            RR.FCS_PushData("item-clean", "");
            Assert.False(redis.Exists(CacheKey.FCSToken));

            var password = RR.FCSLoginPassWord;
            // A wrong password makes the login fail, and that failed answer must not be cached.
            RR.FCSLoginPassWord = "wrong";
            RR.FCS_PushData("item-clean", "room-100");
            RR.FCSLoginPassWord = password;
            Assert.False(redis.Exists(CacheKey.FCSToken));

            RR.FCS_PushData("item-clean", "room-101");
            Assert.True(redis.Get<FCS_ReturnInfo>(CacheKey.FCSToken).data.is_authenticated);
            Assert.True(Eventually(() => Program.Jobs.Count == 1));
            Assert.Equal(new FcsJob("property-1", "room-101", "item-clean", 1), Program.Jobs.Single());

            // A cached token the stub never issued draws the token-expired reply, so the library
            // must log in again, resend the job and replace the cached token.
            redis.Set(CacheKey.FCSToken, new FCS_ReturnInfo { success = 1, data = new FCS_ReturnData { access_token = "expired" } });
            RR.FCS_PushData("item-sos", "room-102");
            Assert.True(Eventually(() => Program.Jobs.Count == 2));
            Assert.Equal("room-102", Program.Jobs.Last().Location);
            Assert.NotEqual("expired", redis.Get<FCS_ReturnInfo>(CacheKey.FCSToken).data.access_token);
        }

        [Fact]
        public void TCL_SendData_FetchesATokenTriggersTheSceneAndLogsBothWays()
        {
            var redis = Redis.Client(1);
            redis.Del(CacheKey.TCLToken);

            var secret = TCLCommon.TCLAppSecret;
            // A wrong secret gets errno 40001 and must leave no token in Redis.
            TCLCommon.TCLAppSecret = "wrong";
            TCLCommon.SendData("H001", "8000", "cuid-8000", "bot-1", "scene-sleep");
            TCLCommon.TCLAppSecret = secret;
            Assert.False(redis.Exists(CacheKey.TCLToken));

            TCLCommon.SendData("H001", "8001", "cuid-8001", "bot-1", "scene-sleep");

            // The scene is asserted without waiting, so the trigger call has finished when
            // SendData returns; only the log posts are awaited.
            Assert.Equal("scene-sleep", Program.Scenes["cuid-8001"]);
            // The cached token must not outlive the 7200 seconds given in the token reply.
            Assert.InRange(redis.Ttl(CacheKey.TCLToken), 1, 7200);
            Assert.True(Eventually(() => LogRecords("api/tcl_tv", "8001").Length == 2));
            var records = LogRecords("api/tcl_tv", "8001");
            // The request and reply logs share one RequestId, and only the request record carries
            // RequestCmd.
            Assert.Equal((string)records[0]["RequestId"], (string)records[1]["RequestId"]);
            var command = JObject.Parse((string)records.Single(r => r["RequestCmd"] != null)["RequestCmd"]);
            Assert.Equal("cuid-8001", (string)command["cuid"]);
        }

        [Fact]
        public void SkyWorth_Invoke_SendsTheEventAndLogsBothWays()
        {
            SkyWorth.Invoke("H001", "8002", "auth-1", 3);

            Assert.True(Eventually(() => LogRecords("api/skyworth", "8002").Length == 2));
            var sent = Program.SkyWorthEvents.Single(e => e["room"] == "8002");
            // The event number travels as text in the form body.
            Assert.Equal("3", sent["event"]);
            Assert.Equal("auth-1", sent["authCode"]);
            var records = LogRecords("api/skyworth", "8002");
            Assert.Equal((string)records[0]["RequestId"], (string)records[1]["RequestId"]);
        }

        [Fact]
        public void WebAPI_DataSend_PostsTopicAndPayload()
        {
            LogRecorrd.WebAPI_DataSend(new { HotelCode = "H004" }, "topic-log");

            // The payload is the object serialized to JSON with no spacing.
            Assert.True(Eventually(() => Program.Logs.Any(l => l["topic"] == "topic-log" && l["payload"] == "{\"HotelCode\":\"H004\"}")));
        }

        [Fact]
        public void GenericHOSTNUMBER_PostsHotelIdAndCode()
        {
            NewDataSQL.GenericHOSTNUMBER("5501", "8888");

            // This is polled because the statistics post arrives asynchronously.
            Assert.True(Eventually(() => Program.HotelCodes.TryGetValue("5501", out var code) && code == "8888"));
        }
    }
}
