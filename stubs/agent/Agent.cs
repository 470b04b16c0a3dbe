// Stand-in for the local agent service CaldarexConnectService (eea-win-amd64.exe), which builds
// this machine's tunnels and signs in at the portal. It answers the REST API that RestApiClient
// calls, from state kept in memory and seeded from a JSON file; a visit to /login or /logout
// stands for a completed sign-in or sign-out at the portal.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace BriveTec
{
    public class Agent
    {
        readonly HttpListener Listener = new HttpListener();
        readonly JObject Status;
        readonly JObject Preferences;
        readonly JObject Version;
        readonly JArray Tunnels;
        readonly JArray OverlayRoutes;
        readonly JArray Messages;

        public Agent(string seedPath, string prefix)
        {
            JObject seed = JObject.Parse(File.ReadAllText(seedPath));
            Status = (JObject)seed["status"];
            Preferences = (JObject)seed["preferences"];
            Version = (JObject)seed["version"];
            Tunnels = (JArray)seed["tunnels"];
            OverlayRoutes = (JArray)seed["overlayRoutes"];
            Messages = (JArray)seed["messages"];
            Listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            string seedPath = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "agent.json");
            string prefix = args.Length > 1 ? args[1] : "http://localhost:9091/";
            new Agent(seedPath, prefix).Start();
            Console.WriteLine("Agent stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            Listener.Close();
        }

        // One request at a time, so the state needs no lock.
        void Serve()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int code = 200;
                string body = Answer(context.Request, ref code);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = code;
                context.Response.ContentType = body.StartsWith("{") || body.StartsWith("[") ? "application/json" : "text/plain";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        string Answer(HttpListenerRequest request, ref int code)
        {
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /oper/query/status":
                    return Status.ToString(Formatting.None);
                case "GET /oper/preferences":
                    return Preferences.ToString(Formatting.None);
                case "POST /oper/preferences":
                    JObject posted;
                    try
                    {
                        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                            posted = JObject.Parse(reader.ReadToEnd());
                    }
                    catch (JsonException)
                    {
                        code = 400;
                        return "The body is not a JSON object";
                    }
                    foreach (JProperty field in posted.Properties())
                        Preferences[field.Name] = field.Value;
                    AddMessage("Preferences saved");
                    return Preferences.ToString(Formatting.None);
                case "GET /oper/query/tunnels":
                    return Tunnels.ToString(Formatting.None);
                case "GET /oper/query/overlayRoutes":
                    return OverlayRoutes.ToString(Formatting.None);
                case "GET /oper/query/version":
                    return Version.ToString(Formatting.None);
                case "GET /oper/messages":
                    return Messages.ToString(Formatting.None);
                case "POST /oper/clear-messages":
                    Messages.Clear();
                    return "{\"status\":\"Messages Cleared\"}";
                case "GET /login":
                    Status["loginState"] = "Login";
                    Status["loginEventTime"] = Now();
                    Status["heartbeatok"] = true;
                    AddMessage("Login");
                    return "Signed in. You can close this page.";
                case "GET /logout":
                    Status["loginState"] = "Logout";
                    Status["logoutEventTime"] = Now();
                    Status["heartbeatok"] = false;
                    AddMessage("Logout");
                    return "Signed out. You can close this page.";
                default:
                    code = 404;
                    return "Not found";
            }
        }

        void AddMessage(string text)
        {
            Messages.Add(text + "|" + Now());
        }

        // As the service writes it, e.g. 2019-09-19T08:28:44.519509-0700.
        static string Now()
        {
            DateTimeOffset now = DateTimeOffset.Now;
            return now.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff") + now.ToString("zzz").Replace(":", "");
        }
    }
}
