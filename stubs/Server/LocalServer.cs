// Stand-in for the outside servers the game calls (time service, game server, shop receipt check, resource server ping), on loopback.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Server
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1. The engine stand-in's WWW points every request here
    /// (GAME_NET_HOST=127.0.0.1:port) keeping path and query, so it sees the game's own paths:
    /// "/" with app=life.time is the time service (the real current time), "/" otherwise is the
    /// resource server ping, /api/gameFail accepts the report, /api/shop/product/purchase refuses
    /// the receipt. Anything else is 404. Each request answered is logged to standard output.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        readonly HttpListener listener;
        readonly Task loop;

        public int Port { get; private set; }

        /// <summary>The value for GAME_NET_HOST, e.g. "127.0.0.1:5099".</summary>
        public string Host { get { return "127.0.0.1:" + Port; } }

        LocalServer(int port)
        {
            Port = port != 0 ? port : FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            loop = Task.Run(Serve);
        }

        /// <summary>Starts listening on the port, or on a free one when it is 0.</summary>
        public static LocalServer Start(int port = 0)
        {
            return new LocalServer(port);
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            NameValueCollection fields = Fields(request);
            string path = request.Url.AbsolutePath;
            int status = 200;
            string body;

            if (path == "/" && fields["app"] == "life.time")
            {
                body = TimeJson(DateTimeOffset.UtcNow);
            }
            else if (path == "/")
            {
                body = "ok";
            }
            else if (path == "/api/gameFail")
            {
                body = "{\"respond\":1,\"message\":\"ok\"}";
            }
            else if (path == "/api/shop/product/purchase")
            {
                // No shop here: the receipt is never valid.
                body = "{\"respond\":1,\"data\":{\"status\":0,\"message\":\"receipt refused\",\"productId\":\"\"}}";
            }
            else
            {
                status = 404;
                body = "not found";
            }

            Console.WriteLine("server\t" + path + "\t" + fields);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = body.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>Query fields and form fields (url-encoded or multipart) together.</summary>
        static NameValueCollection Fields(HttpListenerRequest request)
        {
            NameValueCollection fields = HttpUtility.ParseQueryString(request.Url.Query);
            if (!request.HasEntityBody)
            {
                return fields;
            }
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string type = request.ContentType ?? "";
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                string boundary = "--" + type.Substring(at + "boundary=".Length).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int nameAt = part.IndexOf("name=\"", StringComparison.Ordinal);
                    int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (nameAt < 0 || split < 0)
                    {
                        continue;
                    }
                    nameAt += "name=\"".Length;
                    string name = part.Substring(nameAt, part.IndexOf('"', nameAt) - nameAt);
                    string value = part.Substring(split + 4);
                    fields.Add(name, value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value);
                }
            }
            else
            {
                fields.Add(HttpUtility.ParseQueryString(body));
            }
            return fields;
        }

        /// <summary>The time service's answer for the given instant (dates in Beijing time, UTC+8).</summary>
        static string TimeJson(DateTimeOffset now)
        {
            DateTime local = now.ToOffset(TimeSpan.FromHours(8)).DateTime;
            string[] weekCn = { "日", "一", "二", "三", "四", "五", "六" };
            int day = (int)local.DayOfWeek;
            return "{\"success\":1,\"result\":{"
                + "\"timestamp\":" + now.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture) + ","
                + "\"datetime_1\":\"" + local.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\","
                + "\"datetime_2\":\"" + local.ToString("yyyy年MM月dd日 HH时mm分ss秒", CultureInfo.InvariantCulture) + "\","
                + "\"week_1\":\"" + day + "\","
                + "\"week_2\":\"星期" + weekCn[day] + "\","
                + "\"week_3\":\"周" + weekCn[day] + "\","
                + "\"week_4\":\"" + local.DayOfWeek + "\"}}";
        }
    }
}
