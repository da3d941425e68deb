// Part of the stand-in of the game's own server: the web server (ASP.NET Core's Kestrel on a loopback port) that
// hands every request to the one Dispatch and writes its reply.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServerStandIn
{
    public sealed class Server : IDisposable
    {
        private readonly WebApplication _app;
        private readonly Dispatch _dispatch;

        /// <summary>http://127.0.0.1:PORT</summary>
        public string Address { get; private set; }

        private Server(WebApplication app, Dispatch dispatch)
        {
            _app = app;
            _dispatch = dispatch;
        }

        /// <summary>Starts on 127.0.0.1:port (0: a free port). stateDir null: a new temp folder; dataDir null: the
        /// data folder next to this program. Each request and its answer are written to log (may be null).</summary>
        public static Server Start(int port, string stateDir, string dataDir, TextWriter log)
        {
            if (string.IsNullOrEmpty(stateDir))
                stateDir = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Path.Combine(AppContext.BaseDirectory, "GameServerData");
            Directory.CreateDirectory(stateDir);
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            Server server = new Server(app, new Dispatch(new Store(Path.GetFullPath(stateDir), Path.GetFullPath(dataDir)), log));
            app.Run(server.Serve);
            app.StartAsync().GetAwaiter().GetResult();
            server.Address = app.Urls.First().TrimEnd('/');
            server._dispatch.Store.Address = server.Address;
            return server;
        }

        private async Task Serve(HttpContext context)
        {
            MemoryStream body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            Call call = new Call(context.Request.Method, context.Request.Path.Value, context.Request.QueryString.Value, body.ToArray());
            Reply reply = _dispatch.Answer(call);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            await context.Response.Body.WriteAsync(reply.Body, 0, reply.Body.Length);
        }

        public void WaitForShutdown()
        {
            _app.WaitForShutdown();
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
