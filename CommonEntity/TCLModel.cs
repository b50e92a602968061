/*
 * Gets an access token from the login service and uses it to trigger a scene on a TV through that
 * service. GetTCLTV_Token requests the token with the app ID and secret, deserializes the JSON
 * reply into TCLToken and caches it under CacheKey.TCLToken. SendData reads that cached token;
 * with one it reports the request, POSTs cuid, sceneCode and botId as JSON with a Bearer header,
 * and reports the reply under the same request ID. Without one it fetches a token and retries
 * once. Both methods run synchronously and log and swallow exceptions.
 */
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace CommonEntity
{
    /// <summary>
    /// APP推送的客房语音参数
    /// </summary>
    public class iotVoiceData
    {
        /// <summary>
        /// 房间号
        /// </summary>
        public string room { get; set; }

        /// <summary>
        /// TCL情景码
        /// </summary>
        public string @event { get; set; }
    }

    /// <summary>
    /// Shape of the token endpoint's JSON reply, which Json.NET binds by property name.
    /// </summary>
    public class TCLToken
    {
        public int errno { get; set; }
        public string errmsg { get; set; }
        public TCLTokenData data { get; set; }
    }

    public class TCLTokenData
    {
        public string access_token { get; set; }

        /// <summary>
        /// GetTCLTV_Token divides this by 60 before passing it as the cache time, so 7200 becomes
        /// 120.
        /// </summary>
        public long expires_in { get; set; }
        public long deadline { get; set; }

        public string refresh_token { get; set; }
    }

    public class TCLCommon
    {
        /// <summary>
        /// Each setting is read once when the type loads; TCLLoginUrl is the base for both the
        /// token request and the scene request.
        /// </summary>
        public static string TCLLoginUrl = System.Configuration.ConfigurationManager.AppSettings["TCLLoginUrl"];
        public static string TCLAppId = System.Configuration.ConfigurationManager.AppSettings["TCLAppId"];
        public static string TCLAppSecret = System.Configuration.ConfigurationManager.AppSettings["TCLAppSecret"];

        private static readonly ILog logger = LogManager.GetLogger(typeof(TCLCommon));

        /// <summary>
        /// 获取Token
        /// </summary>
        public static void GetTCLTV_Token()
        {
            try
            {
                var client = new RestClient(TCLLoginUrl);
                var req = new RestRequest("oauth/token", Method.GET);
                req.AddParameter("app_id", TCLAppId);
                req.AddParameter("app_secret", TCLAppSecret);
                // Execute blocks until the reply arrives; an error while deserializing the content
                // falls through to the catch below.
                var response = client.Execute(req);
                string tokenData = response.Content;
                var token = Newtonsoft.Json.JsonConvert.DeserializeObject<TCLToken>(tokenData);

                //记录redis
                var redis_key = CacheKey.TCLToken;
                // The token is cached in partition 1, and SendData reads it from that same
                // partition. An error reply carries no data and is not cached; a token is kept
                // for its expires_in seconds, so an expired one is fetched again.
                if (token != null && token.data != null)
                    Common.CSRedisCacheHelper.Set_PartitionWithTime<TCLToken>(redis_key, token, (int)(token.data.expires_in / 60), 1);
            }
            catch (Exception ex)
            {
                logger.Error("TCL Token Error" + ex.Message);
            }
        }

        /// <summary>
        /// 发送到TCL电视的信息
        /// </summary>
        public static void SendData(string hotelcode, string roomnum, string CUID, string skillid, string sceneCode, int count = 0)
        {
            try
            {
                // Format "N" gives a 32-digit hex ID without hyphens, shared by the request and
                // reply report entries.
                var R_ID = Guid.NewGuid().ToString("N");
                var StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                var logDict = new Dictionary<string, string>
                {
                { "Step","1"} ,
                { "HotelCode",hotelcode},
                { "RoomNumber",roomnum},
                { "RequestTime",StartTime},
                { "CmdType",sceneCode},
                { "RequestId",R_ID},
                };
                // Serialized only for the report entry; the request body repeats the same three
                // pairs as a separate dictionary further down.
                var tclDict = new Dictionary<string, string>
                 {
                    { "cuid",CUID},
                    { "sceneCode" , sceneCode},
                    { "botId" , skillid}
                 };

                logger.Error("TCL send data");
                var redis_key = CacheKey.TCLToken;
                // Reads the same partition, 1, that GetTCLTV_Token writes; a null result takes the
                // fetch-and-retry branch.
                var token = Common.CSRedisCacheHelper.Get_Partition<TCLToken>(redis_key, 1);
                if (token!=null)
                {
                    // Logs only whether the access token is empty, never the token itself. It
                    // assumes data is non-null, which holds for any token GetTCLTV_Token caches.
                    logger.Error("TCL Token是" + (string.IsNullOrEmpty(token.data.access_token) ? "empty" : "set"));
                    var tclCmd = Newtonsoft.Json.JsonConvert.SerializeObject(tclDict);
                    logDict.Add("RequestCmd", tclCmd);
                    LogRecorrd.WebAPI_DataSend<Dictionary<string, string>>(logDict, "api/tcl_tv");
                    //开始请求
                    var client = new RestClient(TCLLoginUrl);
                    var req = new RestRequest("open/countercontrol/scene_trigger", Method.POST);
                    req.AddHeader("Authorization", "Bearer " + token.data.access_token);
                    var body = new Dictionary<string, string>
                     {
                    { "cuid",CUID},
                    { "sceneCode" , sceneCode},
                    { "botId" , skillid}
                     };
                    //情景信息
                    req.AddJsonBody(body);
                    // Synchronous, so the caller waits for the scene reply before the reply entry
                    // is reported.
                    var response = client.Execute(req);
                    string content = response.Content;


                    var EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    var logEndDict = new Dictionary<string, string>
                    {
                         { "HotelCode",hotelcode},
                        { "RoomNumber",roomnum},
                        { "RequestId",R_ID},
                        { "ResponseMsg",content},
                        { "ResponseTime",EndTime}
                    };
                    LogRecorrd.WebAPI_DataSend<Dictionary<string, string>>(logEndDict, "api/tcl_tv");
                    logger.Error("TCL 电视触发了 情景。返回数据为：" + content);
                }
                else
                {
                    logger.Error("TCL Token 为空");
                    // If the refresh stored nothing, the retry arrives here with count 1 and only
                    // logs, so a single call makes at most one token fetch and two cache reads.
                    if (count == 0)
                    {
                        GetTCLTV_Token();
                        // The retry passes count 1, so it cannot recurse again.
                        SendData(hotelcode, roomnum, CUID, skillid, sceneCode, count + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("TCL SenData" + ex.Message);
            }
        }
    }
}
