using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace QuabeRex.Net
{
    /// <summary>
    /// Serves the files of one folder over HTTP GET (the cheat panel's way to fetch the save
    /// folder from a device). It listens on this machine's loopback address only; a folder is
    /// answered with a list of links to what it holds, a path outside the folder or a missing file
    /// with 404.
    /// </summary>
    public class SimpleHTTPServer
    {
        private readonly string _rootPath;
        private readonly int _port;
        private readonly int _threadCount;
        private HttpListener _listener;

        public SimpleHTTPServer(string rootPath, int port, int threadCount)
        {
            _rootPath = Path.GetFullPath(rootPath);
            _port = port;
            _threadCount = Math.Max(1, threadCount);
        }

        public bool IsRunning
        {
            get { return _listener != null && _listener.IsListening; }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
            _listener.Start();
            for (int i = 0; i < _threadCount; ++i)
            {
                var thread = new Thread(Serve);
                thread.IsBackground = true;
                thread.Start(_listener);
            }
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        private void Serve(object state)
        {
            var listener = (HttpListener)state;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closes the listener under a waiting GetContext.
                    return;
                }
                try
                {
                    Answer(context);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(_rootPath, relative));
            bool insideRoot = path == _rootPath || path.StartsWith(_rootPath + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            if (context.Request.HttpMethod != "GET")
            {
                response.StatusCode = 405;
            }
            else if (insideRoot && File.Exists(path))
            {
                byte[] bytes = File.ReadAllBytes(path);
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else if (insideRoot && Directory.Exists(path))
            {
                var html = new StringBuilder("<html><body>");
                foreach (string entry in Directory.GetFileSystemEntries(path))
                {
                    string name = Path.GetFileName(entry) + (Directory.Exists(entry) ? "/" : "");
                    string href = "/" + (relative.Length > 0 ? relative.TrimEnd('/') + "/" : "") + Uri.EscapeDataString(Path.GetFileName(entry));
                    html.Append("<a href=\"").Append(href).Append("\">").Append(WebUtility.HtmlEncode(name)).Append("</a><br>");
                }
                html.Append("</body></html>");
                byte[] bytes = Encoding.UTF8.GetBytes(html.ToString());
                response.ContentType = "text/html; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                response.StatusCode = 404;
            }
        }
    }
}
