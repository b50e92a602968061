/*
 * WebAPI_DataSend serializes any object to JSON and posts it with a topic as form parameters to
 * "/" under the URL from the debug_log_report_url setting. The send is fire-and-forget: the
 * ExecuteAsync callback ignores the response, and only exceptions raised while building or
 * starting the request are logged.
 */
using Domain;
using log4net;
using RestSharp;
using System;

namespace CommonEntity
{
    /// <summary>
    /// 记录发送记录
    /// </summary>
    public class LogRecorrd
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(LogRecorrd));

        /// <summary>
        /// Read once when the type is first used; a missing appSettings key yields null here.
        /// </summary>
        public static readonly string LogReportUrl = System.Configuration.ConfigurationManager.AppSettings["debug_log_report_url"];

        public static void WebAPI_DataSend<T>(T t, string topic)
        {
            try
            {
                string payload = Newtonsoft.Json.JsonConvert.SerializeObject(t);
                var client = new RestClient(LogReportUrl);
                var request = new RestRequest("/", Method.POST);
                request.AddParameter("topic", topic);
                request.AddParameter("payload", payload);
                client.ExecuteAsync(request, response =>
                {
                });
            }
            catch (Exception ex)
            {
                logger.Error("SendMQTTData: " + ex.Message);
            }
        }
    }
}
