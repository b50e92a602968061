// Stand-in for the servers the library calls, which can't be had here: the statistics service,
// the SkyWorth TV service, FCS, the TCL cloud and the log report service. One HttpListener on
// localhost answers for all of them; its addresses and credentials come from App.config, tokens
// are made per run, and each request prints one line with what came in and what went out.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Services
{
    public record FcsJob(string Property, string Location, string Item, int Quantity);

    public class Program
    {
        /// <summary>
        /// 统计服务：每个酒店最新的编码
        /// </summary>
        public static readonly ConcurrentDictionary<string, string> HotelCodes = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 创维电视：收到的 room, event, authCode
        /// </summary>
        public static readonly ConcurrentQueue<NameValueCollection> SkyWorthEvents = new ConcurrentQueue<NameValueCollection>();

        public static readonly ConcurrentQueue<FcsJob> Jobs = new ConcurrentQueue<FcsJob>();

        /// <summary>
        /// TCL：每个 cuid 最后触发的情景
        /// </summary>
        public static readonly ConcurrentDictionary<string, string> Scenes = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 日志上报：topic 和 payload
        /// </summary>
        public static readonly ConcurrentQueue<NameValueCollection> Logs = new ConcurrentQueue<NameValueCollection>();

        private static readonly ConcurrentDictionary<string, bool> FcsTokens = new ConcurrentDictionary<string, bool>();

        private static readonly ConcurrentDictionary<string, bool> TclTokens = new ConcurrentDictionary<string, bool>();

        private static HttpListener Listener;

        static void Main(string[] args)
        {
            Start();
            Console.WriteLine("Stand-in services listening; Ctrl+C stops them.");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening, once per process.
        /// </summary>
        public static void Start()
        {
            lock (Jobs)
            {
                if (Listener != null)
                    return;
                Listener = new HttpListener();
                foreach (var key in new[] { "statistics_url", "skyworth_url", "FCSLoginUrl", "TCLLoginUrl", "debug_log_report_url" })
                    Listener.Prefixes.Add(Setting(key));
                Listener.Start();
            }
            new Thread(() =>
            {
                while (true)
                {
                    var context = Listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        private static string Setting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        private static string NewToken(ConcurrentDictionary<string, bool> tokens)
        {
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return token;
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var body = new StreamReader(request.InputStream).ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            var status = 200;
            var reply = "";
            try
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/api/Values/GenericHOSTNUMBER":
                        HotelCodes[form["HotelID"]] = form["HotelCode"];
                        break;
                    case "/api/skyworth":
                        if (form["room"] == null || form["event"] == null || form["authCode"] == null)
                        {
                            status = 400;
                            reply = "{\"error\":\"room, event and authCode are required\"}";
                            break;
                        }
                        SkyWorthEvents.Enqueue(form);
                        reply = JsonConvert.SerializeObject(new { room = form["room"], @event = form["event"], result = "ok" });
                        break;
                    case "/api/security/authenticate":
                        var user = JObject.Parse(body);
                        if ((string)user["username"] == Setting("FCSLoginUserName") && (string)user["password"] == Setting("FCSLoginPassWord"))
                        {
                            reply = JsonConvert.SerializeObject(new { success = 1, data = new { is_authenticated = true, access_token = NewToken(FcsTokens) } });
                        }
                        else
                        {
                            reply = "{\"success\":0}";
                        }
                        break;
                    case "/api-secure/job/request":
                        if (!FcsTokens.ContainsKey(request.Headers["token"] ?? ""))
                        {
                            reply = "{\"error\":\"token expired\"}";
                            break;
                        }
                        var job = JObject.Parse(form["payload"]);
                        var item = job["service_items"][0];
                        Jobs.Enqueue(new FcsJob(request.Headers["property"], (string)job["location_uuid"][0], (string)item["item_uuid"], (int)item["quantity"]));
                        reply = "{\"success\":1,\"data\":true}";
                        break;
                    case "/oauth/token":
                        if (request.QueryString["app_id"] != Setting("TCLAppId") || request.QueryString["app_secret"] != Setting("TCLAppSecret"))
                        {
                            reply = "{\"errno\":40001,\"errmsg\":\"invalid app_id or app_secret\"}";
                            break;
                        }
                        var data = new { access_token = NewToken(TclTokens), expires_in = 7200, deadline = DateTimeOffset.UtcNow.AddHours(2).ToUnixTimeSeconds(), refresh_token = Guid.NewGuid().ToString("N") };
                        reply = JsonConvert.SerializeObject(new { errno = 0, errmsg = "ok", data });
                        break;
                    case "/open/countercontrol/scene_trigger":
                        if (!TclTokens.ContainsKey((request.Headers["Authorization"] ?? "").Replace("Bearer ", "")))
                        {
                            reply = "{\"errno\":40101,\"errmsg\":\"invalid token\"}";
                            break;
                        }
                        var scene = JObject.Parse(body);
                        Scenes[(string)scene["cuid"]] = (string)scene["sceneCode"];
                        reply = "{\"errno\":0,\"errmsg\":\"ok\"}";
                        break;
                    case "/":
                        Logs.Enqueue(form);
                        break;
                    default:
                        status = 404;
                        break;
                }
            }
            catch (Exception ex)
            {
                status = 400;
                reply = JsonConvert.SerializeObject(new { error = ex.Message });
            }
            var shown = request.ContentType == "application/x-www-form-urlencoded" ? HttpUtility.UrlDecode(body) : body;
            Console.WriteLine("{0} {1} {2} -> {3} {4}", request.HttpMethod, request.Url, shown, status, reply);
            var bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
