// Stand-in start: a short web host serving src/apps with Mono's own ASP.NET runtime (what IIS does for the product).
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = ConfigurationManager.AppSettings["Address"] ?? "127.0.0.1";
            int port = int.Parse(ConfigurationManager.AppSettings["Port"] ?? "8085");
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
                else { Console.Error.WriteLine("usage: WebHost.exe [--port N] [--data DIR]"); return 2; }
            }

            // The exe lives in <appRoot>/bin, where ApplicationHost looks for the Host type.
            string appRoot = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(typeof(Program).Assembly.Location)));

            Host host = StartHost(appRoot, address, port, data);
            Console.WriteLine("Listening on http://{0}:{1}/", address, port);
            Console.Out.Flush();
            // ASP.NET may unload its app domain (e.g. Web.config or bin changed): then start a new one.
            // The main thread only polls from this domain; blocking inside the app domain would get it aborted.
            while (true)
            {
                Thread.Sleep(1000);
                if (!IsAlive(host)) host = StartHost(appRoot, address, port, data);
            }
        }

        static bool IsAlive(Host host)
        {
            try { return host.IsAlive(); } catch (Exception) { return false; }
        }

        static Host StartHost(string appRoot, string address, int port, string data)
        {
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", appRoot);
            host.Start(address, port, data);
            return host;
        }
    }

    // Lives in the ASP.NET app domain; owns the HttpListener.
    public class Host : MarshalByRefObject
    {
        HttpListener listener;
        volatile bool stopped;

        public override object InitializeLifetimeService() { return null; }

        public void Start(string address, int port, string dataFolder)
        {
            if (dataFolder != null) AppDomain.CurrentDomain.SetData("DataFolder", dataFolder);
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
            listener.Start();
            AppDomain.CurrentDomain.DomainUnload += delegate
            {
                stopped = true;
                try { listener.Close(); } catch { }
            };
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public bool IsAlive() { return !stopped && listener.IsListening; }

        void Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(Serve, ctx);
            }
        }

        static void Serve(object state)
        {
            var ctx = (HttpListenerContext)state;
            Worker wr = null;
            try
            {
                wr = new Worker(ctx);
                HttpRuntime.ProcessRequest(wr);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("WebHost: " + e);
                if (wr == null || !wr.Ended)
                {
                    try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
                }
            }
        }
    }

    // One HttpListener request seen by ASP.NET. The response is buffered and sent at EndOfRequest.
    public class Worker : SimpleWorkerRequest
    {
        readonly HttpListenerContext ctx;
        readonly string path, query, appRoot;
        readonly byte[] body;
        readonly MemoryStream output = new MemoryStream();
        public bool Ended;

        public Worker(HttpListenerContext ctx) : base("", "", TextWriter.Null)
        {
            this.ctx = ctx;
            path = ctx.Request.Url.LocalPath;
            if (path == "/") path = "/Start.axd";
            query = ctx.Request.Url.Query.TrimStart('?');
            appRoot = HttpRuntime.AppDomainAppPath;
            var ms = new MemoryStream();
            if (ctx.Request.HasEntityBody) ctx.Request.InputStream.CopyTo(ms);
            body = ms.ToArray();
        }

        public override string GetFilePath() { return path; }
        public override string GetUriPath() { return path; }
        public override string GetPathInfo() { return ""; }
        public override string GetFilePathTranslated() { return MapPath(path); }
        public override string GetHttpVerbName() { return ctx.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + ctx.Request.ProtocolVersion; }
        public override string GetQueryString() { return query; }
        public override string GetRawUrl() { return query.Length > 0 ? path + "?" + query : path; }
        public override string GetLocalAddress() { return ctx.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return ctx.Request.LocalEndPoint.Port; }
        public override string GetRemoteAddress() { return ctx.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return ctx.Request.RemoteEndPoint.Port; }
        public override string GetServerName() { return ctx.Request.Url.Host; }

        public override string MapPath(string virtualPath)
        {
            string rest = (virtualPath ?? "").TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(appRoot, rest);
        }

        public override string GetKnownRequestHeader(int index) { return ctx.Request.Headers[GetKnownRequestHeaderName(index)]; }

        public override string GetUnknownRequestHeader(string name) { return ctx.Request.Headers[name]; }

        public override string[][] GetUnknownRequestHeaders()
        {
            var list = new System.Collections.Generic.List<string[]>();
            foreach (string name in ctx.Request.Headers.AllKeys)
                if (GetKnownRequestHeaderIndex(name) < 0) list.Add(new[] { name, ctx.Request.Headers[name] });
            return list.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            ctx.Response.StatusCode = statusCode;
            if (!string.IsNullOrEmpty(statusDescription)) ctx.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-length": case "transfer-encoding": case "connection": case "keep-alive": return;
                case "content-type": ctx.Response.ContentType = value; return;
                default: ctx.Response.Headers.Add(name, value); return;
            }
        }

        /// <summary>
        /// SimpleWorkerRequest writes output to the TextWriter given to its constructor, but here
        /// the bytes are kept in memory. They reach the client only in EndOfRequest, so nothing is
        /// sent before ASP.NET ends the request.
        /// </summary>
        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        public override void FlushResponse(bool finalFlush) { }

        public override void EndOfRequest()
        {
            if (Ended) return;
            Ended = true;
            try
            {
                var res = ctx.Response;
                if (ctx.Request.HttpMethod == "HEAD" || res.StatusCode == 204 || res.StatusCode == 304)
                    res.ContentLength64 = 0;
                else
                {
                    res.ContentLength64 = output.Length;
                    res.OutputStream.Write(output.GetBuffer(), 0, (int)output.Length);
                }
                res.Close();
            }
            catch (Exception e) { Console.Error.WriteLine("WebHost: " + e.Message); }
        }
    }
}
