/*
 * Invoke sends a room event to the service at BaseUrl and reports the request and the reply
 * through LogRecorrd under topic "api/skyworth". It creates a request ID and start time, reports
 * the serialized command, and then POSTs room, event and authCode as form parameters to
 * api/skyworth. The reply is handled in an asynchronous callback that logs the content and reports
 * it with the same request ID, so a request entry and its reply entry can be paired. Exceptions
 * thrown before the call starts are logged and swallowed.
 */
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace CommonEntity
{
    public class SkyWorth
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(SkyWorth));
        private static readonly string BaseUrl = "http://localhost:9000/";

        public static void Invoke(string hotelcode,string roomnum,string authCode,int cmd_no)
        {
            try
            {
                // Format "N" gives 32 hex digits with no hyphens; the same ID goes into both
                // report entries.
                var R_ID = Guid.NewGuid().ToString("N");
                var StartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                var logDict = new Dictionary<string, string>
                {
                { "HotelCode",hotelcode},
                { "RoomNumber",roomnum},
                { "RequestId",R_ID}
                };
                var skyworthJson = new Dictionary<string, string>
                {
                { "room",roomnum},
                { "event",cmd_no.ToString()},
                { "authCode",authCode}
                };
                var skyworthCmd = Newtonsoft.Json.JsonConvert.SerializeObject(skyworthJson);
                logDict.Add("RequestCmd", skyworthCmd);
                logDict.Add("RequestTime", StartTime);
                // The request is reported before it is sent, so a request entry exists even when
                // no reply ever arrives.
                LogRecorrd.WebAPI_DataSend<Dictionary<string, string>>(logDict, "api/skyworth");
                //开始请求
                var client = new RestClient(BaseUrl);
                var request = new RestRequest("api/skyworth", Method.POST);
                request.AddParameter("room", roomnum);
                request.AddParameter("event", cmd_no);
                request.AddParameter("authCode", authCode);
                logger.Error("调用子创维电视：数据为：" + authCode+" RoomNUM"+roomnum);
                // The callback runs after Invoke has returned, so an exception inside it is not
                // caught by the surrounding try block.
                client.ExecuteAsync(request, response =>
                {
                    var content = response.Content;
                    logger.Error("调用创维电视,结果为：" + content);
                    var EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    var logEndDict = new Dictionary<string, string>
                    {
                        { "HotelCode",hotelcode},
                        { "RoomNumber",roomnum},
                        { "RequestId",R_ID},
                        { "ResponseMsg",content},
                        { "ResponseTime",EndTime}
                    };
                    LogRecorrd.WebAPI_DataSend<Dictionary<string, string>>(logEndDict, "api/skyworth");
                });
            }
            catch(Exception ex)
            {
                logger.Error("创维电视前台叫出问题了：" + ex.Message);
            }
        }
    }
}
