/*
 * Defines data shapes passed around the program: a device-and-room status record, an
 * air-conditioner state, monitor log records, and the request and reply shapes of the FCS job
 * service. RR is the only class with behaviour. It reads its FCS settings from app config once,
 * logs in to get a token that it caches in Redis partition 1 under CacheKey.FCSToken, and
 * FCS_PushData sends a job for one item and one location using that token. JobRequest posts
 * without waiting for the reply; if a 200 reply carries an "error" field, its callback logs in
 * again and retries once.
 */
using Common;
using Domain;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;

namespace CommonEntity
{
    /// <summary>
    /// Property bag for one device host and its room: identity, network addresses, live status, IoT
    /// state, push URLs, speech settings and a disable time window; nothing in this class checks or
    /// links the values.
    /// </summary>
    public class SomeDeviceExistsData
    {
        //设备端编号(id)
        public string HostNUMBER { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IP { get; set; }
        //MAC地址
        public string MAC { get; set; }
        public int HotelID { get; set; }
        /// <summary>
        /// 房型ID
        /// </summary>
        public int RoomTypeID { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public int HostID { get; set; }
        //酒店编码
        public string HotelCode { get; set; }
        //房间编码
        public string RoomNumber { get; set; }
        /// <summary>
        /// Read and written as a plain int; nothing here gives it a range.
        /// </summary>
        public int FrameNo { get; set; }
        //设备状态:取电
        public bool PowerSupply { get; set; }
        //设备状态：寿命
        public UInt16 LockVoltage { get; set; }
        //设备状态:温度
        public byte HostTemp { get; set; }
        /// <summary>
        /// Kept as text, not DateTime, so no format is enforced here.
        /// </summary>
        public string CreatDate { get; set; }
        public string ModalID { get; set; }

        #region IOT相关状态
        /// <summary>
        /// 门锁状态
        /// </summary>
        public bool DoorLockStatus { get; set; }
        /// <summary>
        /// 锁状态
        /// </summary>
        public int LockStatus { get; set; }
        /// <summary>
        /// 房间状态
        /// </summary>
        public RoomStatus RoomStatus { get; set; }
        /// <summary>
        /// 房卡信息
        /// </summary>
        public string RoomCard { get; set; }
        public string OutCardTime { get; set; }
        public RoomCard RoomCardData
        { get; set; }


        /// <summary>
        /// 下发设备状态数据到外部系统中
        /// </summary>
        public string DeviceStatusPushURL { get; set; }
        /// <summary>
        /// 天猫精灵code
        /// </summary>
        public string TianMaoCUID { get; set; }

        /// <summary>
        /// 小度唤醒code
        /// </summary>
        public string XiaoDuCUID { get; set; }
        #region 小度设置
        /// <summary>
        /// 欢迎语
        /// </summary>
        public string WelcomeSpeech { get; set; }
        /// <summary>
        /// 退房语
        /// </summary>
        public string GoodbyeSpeech { get; set; }
        /// <summary>
        /// 掉电是否重置小度 （true：点电后会自动重置小度  false：不受限制）
        /// </summary>
        public bool IsPowerOffResetXiaoDu { get; set; }
        #endregion


        #region 故障推送

        /// <summary>
        /// 故障推送接口
        /// </summary>
        public string FaultPushURL { get; set; }

        #endregion

        #region 累计保养开始时间
        /// <summary>
        /// Both ends of the window are plain strings; nothing here parses or compares them.
        /// </summary>
        public string DisableStartTime { get; set; }
        public string DisableEndTime { get; set; }
        public bool IsWelcomeDisableTime { get; set; }
        #endregion

        #endregion
    }

    /// <summary>
    /// Air-conditioner state as public fields with defaults: AirStatus starts at 2, the numeric
    /// readings at 0, ValveName at null and ModalAddress at an empty string.
    /// </summary>
    public class AirCondition
    {
        public int AirID = 0;
        public int AirStatus = 2;//空调就绪状态
        public string ValveName = null;//设备名称
        public string ModalAddress = "";//设备状态，通讯地址

        public int RoomTemp = 0;// 设备状态，室温
        public int SettingTemp = 0;//  设备状态，温度设置
        public int Mode = 0;// 设备状态，模式
        public int FanSpeed = 0;// 设备状态，风速
        public int Valve = 0;//设备状态，风阀
    }

    /// <summary>
    /// FCS
    /// </summary>
    public class User
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }
        /// <summary>
        /// Oauth ID
        /// </summary>
        public int oauth_id { get; set; }
    }

    /// <summary>
    /// Shape of the login reply; Login deserializes into it and caches it only when data is
    /// present.
    /// </summary>
    public class FCS_ReturnInfo
    {
        public int success { get; set; }
        public FCS_ReturnData data { get; set; }
    }

    /// <summary>
    /// Shape of a job reply: success as an int, data as a bool, and rmsg as a list of
    /// code-and-parameter messages.
    /// </summary>
    public class FCS_JobResponse
    {
        public int success { get; set; }

        public bool data { get; set; }

        public List<FCSJobResponseData> rmsg { get; set; }
    }

    public class FCSJobResponseData
    {
        public string code { get; set; }

        public List<string> param { get; set; }
    }

    /// <summary>
    /// Field names are snake_case to match the JSON names; of these, only access_token is read in
    /// this file.
    /// </summary>
    public class FCS_ReturnData
    {
        public bool is_authenticated { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public bool show_password_expire { get; set; }
        public string password_expired_date { get; set; }
        public bool password_expired { get; set; }
        public bool valid_license_access { get; set; }
        public bool require_reset { get; set; }
        public string property_config { get; set; }
        public string show_pp { get; set; }
        public int oauth_id { get; set; }
        public bool is_ip_valid { get; set; }
        public bool is_support_aliyun { get; set; }
    }

    /// <summary>
    /// Job body; JobRequest fills it with exactly one location and one service item.
    /// </summary>
    public class FCS_JobRequest
    {
        public List<string> location_uuid { get; set; }

        public List<FCS_service_items> service_items { get; set; }

        public string remark { get; set; }

        public string assigned_to { get; set; }

        public int user_type { get; set; }
    }

    public class FCS_service_items
    {
        /// <summary>
        /// The quantity is always 1 in JobRequest.
        /// </summary>
        public string item_uuid { get; set; }
        public int quantity { get; set; }
    }


    /// <summary>
    /// Static FCS client. Every setting is read once, when the type is first used.
    /// </summary>
    public class RR
    {
        /// <summary>
        /// AppSettings returns null for a missing key, so if either key on this line or the next is
        /// absent, ToString throws and the first use of RR fails with TypeInitializationException;
        /// the other settings just stay null.
        /// </summary>
        public static string PropertyID = ConfigurationManager.AppSettings["FCS_PropertyID"].ToString();
        public static string FCS_RCU_Device_Offline=ConfigurationManager.AppSettings["FCS_RCU_Device_Offline"].ToString();
        public static string FCSLoginUrl = ConfigurationManager.AppSettings["FCSLoginUrl"];
        public static string FCSLoginUserName = ConfigurationManager.AppSettings["FCSLoginUserName"];
        public static string FCSLoginPassWord = ConfigurationManager.AppSettings["FCSLoginPassWord"];

        public static string FCS_Carbon_UUID = ConfigurationManager.AppSettings["FCS_Carbon_UUID"];

        public static string FCS_SOS_UUID = ConfigurationManager.AppSettings["FCS_SOS_UUID"];

        public static string FCS_Clean_UUID = ConfigurationManager.AppSettings["FCS_Clean_UUID"];

        public static string FCS_MenCi_Open = ConfigurationManager.AppSettings["FCS_MenCi_Open"];

        public static string FCS_MenCi_Close = ConfigurationManager.AppSettings["FCS_MenCi_Close"];

        public static string FCS_RCU_Online = ConfigurationManager.AppSettings["FCS_RCU_Online"];

        public static string FCS_RCU_Offline = ConfigurationManager.AppSettings["FCS_RCU_Offline"];


        /// <summary>
        /// Static logger shared by all RR methods, including the async callback in JobRequest.
        /// </summary>
        static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(RR));

        static Action<IRestResponse> Action_IRestResponse;

        /// <summary>
        /// Posts the configured user name and password with oauth_id 1 to
        /// /api/security/authenticate and waits for the reply on the calling thread.
        /// </summary>
        public static void Login()
        {
            try
            {
                var client = new RestClient(FCSLoginUrl);//创建RestClient
                var request = new RestRequest("/api/security/authenticate", Method.POST);
                var User = new User();
                User.username = FCSLoginUserName;
                User.password = FCSLoginPassWord;
                User.oauth_id = 1;

                request.AddJsonBody(User);
                var response = client.Execute(request);


                var StatusCode = response.StatusCode;
                // Only 200 or 201 with a data part refreshes the cache. Any other reply, and any
                // exception, leaves the cache as it was, so the next push tries to log in again.
                if (StatusCode == HttpStatusCode.Created || StatusCode == HttpStatusCode.OK)
                {
                    string content = response.Content; // raw content as string
                    // Malformed content throws here, and the catch below logs it without caching
                    // anything.
                    FCS_ReturnInfo _Data = JsonConvert.DeserializeObject<FCS_ReturnInfo>(content);

                    // FCS_PushData and the JobRequest callback read this same key and partition 1,
                    // so they see whatever this call stored.
                    string key = CacheKey.FCSToken;

                    if (_Data != null && _Data.data != null)
                        CSRedisCacheHelper.Set_Partition(key, _Data, 1);
                }

            }
            catch (Exception ex)
            {
                logger.Error("FCS Login Error: " + ex.Message);
            }
        }

        /// <summary>
        /// count is the retry depth. Callers pass 0, which allows exactly one retry after a login;
        /// the retry itself passes 1.
        /// </summary>
        public static void JobRequest(string AccessToken, string location_uuid, string item_uuid, int count = 0)
        {
            var client = new RestClient(FCSLoginUrl);//创建RestClient
            var request = new RestRequest("/api-secure/job/request", Method.POST);

            // Built fresh on each call; the remark, assignment and user type are fixed values.
            var Data = new FCS_JobRequest();
            Data.location_uuid = new List<string>() { location_uuid };
            Data.service_items = new List<FCS_service_items>() { new FCS_service_items() { item_uuid = item_uuid, quantity = 1 } };
            Data.remark = "test_remark";
            Data.assigned_to = "auto";
            Data.user_type = 1;

            var jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(Data);
            logger.Error("push data is " + jsonData);
            // Only whether the token is present is logged, not its value.
            logger.Error("push token is " + (string.IsNullOrEmpty(AccessToken) ? "empty" : "set"));
            // The token and property ID go in headers, and the job goes as JSON text in a
            // parameter named payload, not as a JSON body as in Login.
            request.AddHeader("token", AccessToken);
            request.AddHeader("property", PropertyID);
            request.AddParameter("payload", jsonData);
            // ExecuteAsync returns at once and the callback runs later, so this method ends before
            // any reply. An exception thrown inside the callback, such as from JObject.Parse on
            // content that is not JSON, is not caught by the try in FCS_PushData.
            client.ExecuteAsync(request, (response) =>
                {
                    var StatusCode = response.StatusCode;
                    string content = response.Content; // raw content as string
                    logger.Error("PushData not data is" + content);
                    // Replies other than 200 are only logged above; nothing is retried for them.
                    if (StatusCode == HttpStatusCode.OK)
                    {
                        logger.Error("PushData Result is" + content);
                        // The body is parsed only for a 200 reply, just to look for a top-level
                        // error token.
                        JObject json = JObject.Parse(content);
                        JToken temp = json.SelectToken("error");
                        // A 200 reply can still carry an "error" field, taken here as an expired
                        // token. Logging in again refreshes the cache, and the job that failed is
                        // sent once more with the new token.
                        if (temp != null)
                        {//重新登陆
                            Login();
                            var info = CSRedisCacheHelper.Get_Partition<FCS_ReturnInfo>(CacheKey.FCSToken, 1);
                            // Trace: the first call has count 0, gets an error, logs in and calls
                            // again with count 1. If that also returns an error, Login runs again,
                            // but count 1 stops any further call, so one job is sent at most
                            // twice.
                            if (info != null && count == 0)
                                JobRequest(info.data.access_token, location_uuid, item_uuid, count + 1);
                        }
                    }
                });
        }

        //推送的Item_UUID
        public static void FCS_PushData(string Item_UUID, string location_UUID)
        {
            try
            {
                // A null or empty location returns at once: no login, no request and no log line.
                if (!string.IsNullOrEmpty(location_UUID))
                {
                    string key = CacheKey.FCSToken;
                    // A token already in the cache is used without checking whether it is still
                    // valid; an expired token is found only by the JobRequest callback.
                    FCS_ReturnInfo FCS_Login_UserInfo = CSRedisCacheHelper.Get_Partition<FCS_ReturnInfo>(key, 1);
                    // With no cached token, this call logs in first and then sends the job with the
                    // new token; if the login fails, the job is not sent.
                    if (FCS_Login_UserInfo == null)
                    {
                        logger.Error("FCS login");
                        Login();
                        FCS_Login_UserInfo = CSRedisCacheHelper.Get_Partition<FCS_ReturnInfo>(key, 1);
                    }
                    // Null here means the login just tried did not cache a reply, so the job is
                    // dropped.
                    if (FCS_Login_UserInfo != null)
                    {
                        logger.Error("FCS push action data");
                        // This returns before FCS answers; the outcome is handled only in the
                        // JobRequest callback.
                        JobRequest(FCS_Login_UserInfo.data.access_token, location_UUID, Item_UUID);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("FCS PushData Error: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Record of one command sent or received, with the gateway's LAN endpoint and the remote
    /// endpoint. HotelCode is a long here, while other classes in this file hold it as a string.
    /// </summary>
    public class MonitorLog
    {
        /// <summary>
        /// 酒店Code
        /// </summary>
        public long HotelCode { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public int HostID { get; set; }
        /// <summary>
        /// 设备编码
        /// </summary>
        public string HostNumber { get; set; }

        /// <summary>
        /// 房间号
        /// </summary>
        public string RoomNo { get; set; }

        /// <summary>
        /// 网关设备Lan口IP
        /// </summary>
        public string LanIP { get; set; }

        /// <summary>
        /// 网关设备Lan口端口
        /// </summary>
        public int LanPort { get; set; }


        /// <summary>
        /// 远程端点IP
        /// </summary>
        public string WWW_IP { get; set; }

        /// <summary>
        /// 远程端点端口
        /// </summary>
        public int WWW_Port { get; set; }

        /// <summary>
        /// 模块地址
        /// </summary>
        public string MAC { get; set; }

        /// <summary>
        /// 命令类型
        /// </summary>
        public string CommandType { get; set; }


        /// <summary>
        /// 发送或者接收
        /// </summary>
        public string SendOrReceive { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
    }

    /// <summary>
    /// Adds a second remote endpoint pair next to the inherited WWW_IP and WWW_Port; nothing here
    /// keeps the two pairs in step.
    /// </summary>
    public class MonitorRedis : MonitorLog
    {
        /// <summary>
        /// 远程端点IP
        /// </summary>
        public string RemoteEndPointIP { get; set; }

        /// <summary>
        /// 远程端点端口
        /// </summary>
        public int RemoteEndPointPort { get; set; }
    }

    /// <summary>
    /// Every field is a string, HostID included, unlike the int HostID in MonitorLog and
    /// SomeDeviceExistsData.
    /// </summary>
    public class Monitor_Host
    {
        /// <summary>
        /// 酒店编码
        /// </summary>
        public string HotelCode { get; set; }
        /// <summary>
        /// 设备编码
        /// </summary>
        public string Key_HostNumber { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public string HostID { get; set; }
        /// <summary>
        /// 房间号
        /// </summary>
        public string RoomNumber { get; set; }
        /// <summary>
        /// MAC
        /// </summary>
        public string MAC { get; set; }


        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDateTime { get; set; }
    }
    /// <summary>
    /// Room-level record keyed by hotel code, hotel ID and room number, with a creation time held
    /// as text.
    /// </summary>
    public class IOT_Monitor_Host
    {

        /// <summary>
        /// 酒店编码
        /// </summary>
        public string HotelCode { get; set; }
        /// <summary>
        /// 酒店ID
        /// </summary>
        public string HotelID { get; set; }
        /// <summary>
        /// 房间号
        /// </summary>
        public string RoomNumber { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDateTime { get; set; }
    }

    /// <summary>
    /// Pairs a KongTiaoTimer with an integer delay; nothing here sets the delay's unit or range.
    /// </summary>
    public class MissionRequestData
    {
        public KongTiaoTimer KT { get; set; }
        public int DelayTimer { get; set; }
    }
}
