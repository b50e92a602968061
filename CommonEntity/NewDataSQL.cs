/*
 * GenericHOSTNUMBER posts a hotel ID and hotel code as form parameters to
 * api/Values/GenericHOSTNUMBER under BaseUrl without waiting for or checking the reply. Nothing
 * here catches exceptions, so a failure while starting the request reaches the caller.
 */
using Domain;
using log4net;
using Newtonsoft.Json;
using RestSharp;

namespace CommonEntity
{
    /// <summary>
    /// 保存统计数据
    /// </summary>
    public class NewDataSQL
    {
        /// <summary>
        /// A public static field, so callers can change the target before calling.
        /// </summary>
        public static string BaseUrl = "http://localhost:5108/";
        /// <summary>
        /// 更新主机号
        /// </summary>
        /// <param name="HotelID"></param>
        /// <param name="Code"></param>
        public static void GenericHOSTNUMBER(string HotelID, string Code)
        {
            var client = new RestClient(BaseUrl);
            var request = new RestRequest("api/Values/GenericHOSTNUMBER", Method.POST);
            request.AddParameter("HotelID", HotelID);
            request.AddParameter("HotelCode", Code);
            client.ExecuteAsync(request, response =>
            {
                
            });
        }
    }
}
