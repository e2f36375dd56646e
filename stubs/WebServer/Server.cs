// Stand-in for the page's web server: the server a page that embeds TeldaLin talks to. A stand-in,
// on loopback only (HttpListener on http://127.0.0.1:PORT/):
//   POST /upload          multipart/form-data: each file part is saved into the upload folder under
//                         its file name, each form field is appended ("name=value") to
//                         <upload folder>/.fields.log; answers 200 with one line per saved file.
//   PUT  /upload/NAME     the body is saved as <upload folder>/NAME; 201 when new, 200 when replaced.
//   GET  /upload/NAME     the uploaded file (200, or 404 when there is none).
//   GET  /files/NAME      a file of the files folder; a Range header (bytes=N-, bytes=N-M, bytes=-M)
//                         gets 206 with Content-Range, an unsatisfiable or other one 416.
//   ANY  /auth, and any form post carrying GARTEFEN_PASSWD: the session check of a licence server;
//                         always refused with 403.
// Every request is kept in Log ("METHOD /path -> status", with its Cookie, Range and X-* headers).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace TeldaLin.WebServer
{
    public sealed class Server : IDisposable
    {
        HttpListener listener;
        readonly string uploads, files;
        public readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
        public string BaseUrl { get; private set; }
        public string UploadUrl { get { return BaseUrl + "upload"; } }
        public string FilesUrl { get { return BaseUrl + "files/"; } }
        public string AuthUrl { get { return BaseUrl + "auth"; } }
        public bool Echo;

        Server(string uploadFolder, string filesFolder)
        {
            uploads = Directory.CreateDirectory(uploadFolder).FullName;
            files = Directory.CreateDirectory(filesFolder).FullName;
        }

        /// <summary>Starts the server on 127.0.0.1:port (0: a free port) and returns it; Dispose stops it.</summary>
        public static Server Start(string uploadFolder, string filesFolder, int port = 0)
        {
            var server = new Server(uploadFolder, filesFolder);
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                server.BaseUrl = "http://127.0.0.1:" + p + "/";
                server.listener = new HttpListener();
                server.listener.Prefixes.Add(server.BaseUrl);
                try { server.listener.Start(); break; }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { }
            }
            Task.Run(server.Accept);
            return server;
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            try { return ((IPEndPoint)probe.LocalEndpoint).Port; } finally { probe.Stop(); }
        }

        public void Stop() { Dispose(); }
        public void Dispose() { listener.Close(); }

        async Task Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            HttpListenerResponse res = context.Response;
            string path = req.Url.AbsolutePath;
            try
            {
                if (path.StartsWith("/auth") || IsSessionCheck(req))
                    Text(res, 403, "refused\n");
                else if (req.HttpMethod == "POST" && path.TrimEnd('/') == "/upload")
                    PostUpload(req, res);
                else if (req.HttpMethod == "PUT" && path.StartsWith("/upload/"))
                    PutUpload(req, res, path.Substring("/upload/".Length));
                else if ((req.HttpMethod == "GET" || req.HttpMethod == "HEAD") && path.StartsWith("/upload/"))
                    Serve(req, res, uploads, path.Substring("/upload/".Length));
                else if ((req.HttpMethod == "GET" || req.HttpMethod == "HEAD") && path.StartsWith("/files/"))
                    Serve(req, res, files, path.Substring("/files/".Length));
                else
                    Text(res, 404, "not found\n");
            }
            catch (Exception ex)
            {
                try { Text(res, 500, ex.Message + "\n"); } catch (Exception) { }
            }
            string line = string.Format("{0} {1} -> {2} cookie=[{3}] range=[{4}]", req.HttpMethod, req.RawUrl, res.StatusCode, req.Headers["Cookie"], req.Headers["Range"]);
            foreach (string key in req.Headers.AllKeys)
                if (key.StartsWith("X-", StringComparison.OrdinalIgnoreCase)) line += " " + key + "=[" + req.Headers[key] + "]";
            Log.Enqueue(line);
            if (Echo) Console.WriteLine(line);
            try { res.Close(); } catch (Exception) { }
        }

        // The upload manager posts its session check as a url-encoded form with GARTEFEN_PASSWD.
        static bool IsSessionCheck(HttpListenerRequest req)
        {
            if (req.QueryString["GARTEFEN_PASSWD"] != null) return true;
            if (req.HttpMethod != "POST" || req.ContentType == null || !req.ContentType.StartsWith("application/x-www-form-urlencoded")) return false;
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            return body.Contains("GARTEFEN_PASSWD");
        }

        void PostUpload(HttpListenerRequest req, HttpListenerResponse res)
        {
            string type = req.ContentType ?? "";
            int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (!type.StartsWith("multipart/form-data") || at < 0) { Text(res, 400, "multipart/form-data expected\n"); return; }
            string boundary = type.Substring(at + 9).Split(';')[0].Trim('"', ' ');
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary), nextDelimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            var body = new MemoryStream();
            req.InputStream.CopyTo(body);
            byte[] data = body.ToArray(), crlf = { 13, 10 }, blank = { 13, 10, 13, 10 };
            var answer = new StringBuilder();
            int pos = IndexOf(data, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < data.Length && data[start] == '-' && data[start + 1] == '-') break; // closing delimiter
                start = IndexOf(data, crlf, start) + 2;
                int next = IndexOf(data, nextDelimiter, start);
                if (start < 2 || next < 0) { Text(res, 400, "malformed multipart body\n"); return; }
                int headEnd = IndexOf(data, blank, start);
                if (headEnd < 0 || headEnd > next) { Text(res, 400, "part without headers\n"); return; }
                string head = Encoding.UTF8.GetString(data, start, headEnd - start);
                int from = headEnd + 4;
                string name = Param(head, "name"), fileName = Param(head, "filename");
                if (fileName != null)
                {
                    string safe = Path.GetFileName(fileName.Replace('\\', '/'));
                    if (safe.Length == 0) { Text(res, 400, "file part without a name\n"); return; }
                    using (var f = File.Create(Path.Combine(uploads, safe))) f.Write(data, from, next - from);
                    answer.AppendFormat("{0} {1}\n", safe, next - from);
                }
                else
                    File.AppendAllText(Path.Combine(uploads, ".fields.log"), name + "=" + Encoding.UTF8.GetString(data, from, next - from) + "\n");
                pos = next + 2;
            }
            Text(res, 200, answer.Length == 0 ? "no files\n" : answer.ToString());
        }

        void PutUpload(HttpListenerRequest req, HttpListenerResponse res, string rawName)
        {
            string name = Path.GetFileName(Uri.UnescapeDataString(rawName).Replace('\\', '/'));
            if (name.Length == 0) { Text(res, 400, "no file name\n"); return; }
            string target = Path.Combine(uploads, name);
            bool existed = File.Exists(target);
            using (var f = File.Create(target)) req.InputStream.CopyTo(f);
            Text(res, existed ? 200 : 201, (existed ? "replaced " : "created ") + name + "\n");
        }

        static void Serve(HttpListenerRequest req, HttpListenerResponse res, string folder, string rawName)
        {
            string name = Path.GetFileName(Uri.UnescapeDataString(rawName).Replace('\\', '/'));
            string full = Path.Combine(folder, name);
            if (name.Length == 0 || !File.Exists(full)) { Text(res, 404, "not found\n"); return; }
            using (var f = File.OpenRead(full))
            {
                long length = f.Length, first = 0, last = length - 1;
                string range = req.Headers["Range"];
                res.AddHeader("Accept-Ranges", "bytes");
                // An empty file has no byte to start at: it is sent whole (200), as RFC 9110 allows.
                if (range != null && length > 0)
                {
                    Match m = Regex.Match(range, @"^bytes=(\d{0,18})-(\d{0,18})$");
                    string from = m.Groups[1].Value, to = m.Groups[2].Value;
                    bool ok = m.Success && (from.Length > 0 || to.Length > 0);
                    if (ok && from.Length == 0) { first = Math.Max(0, length - long.Parse(to)); }
                    else if (ok)
                    {
                        first = long.Parse(from);
                        if (to.Length > 0) last = Math.Min(last, long.Parse(to));
                    }
                    if (!ok || first >= length || first > last)
                    {
                        res.AddHeader("Content-Range", "bytes */" + length);
                        Text(res, 416, "range not satisfiable\n");
                        return;
                    }
                    res.StatusCode = 206;
                    res.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", first, last, length));
                }
                res.ContentType = "application/octet-stream";
                res.ContentLength64 = last - first + 1;
                if (req.HttpMethod == "HEAD") return;
                f.Seek(first, SeekOrigin.Begin);
                var buffer = new byte[65536];
                for (long left = last - first + 1; left > 0; )
                {
                    int read = f.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    if (read == 0) break;
                    res.OutputStream.Write(buffer, 0, read);
                    left -= read;
                }
            }
        }

        static void Text(HttpListenerResponse res, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            res.StatusCode = status;
            res.ContentType = "text/plain; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static int IndexOf(byte[] data, byte[] what, int from)
        {
            int i = from < 0 ? -1 : data.AsSpan(from).IndexOf(what);
            return i < 0 ? -1 : from + i;
        }

        // A parameter of a part's Content-Disposition header, e.g. name="x" or filename="a.txt".
        static string Param(string head, string key)
        {
            foreach (string line in head.Split("\r\n"))
            {
                if (!line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) continue;
                foreach (string p in line.Split(';'))
                {
                    string[] kv = p.Trim().Split('=', 2);
                    if (kv.Length == 2 && kv[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase)) return kv[1].Trim().Trim('"');
                }
            }
            return null;
        }
    }

    public static class Program
    {
        // dotnet run --project stubs/WebServer -- --port 8090 --uploads DIR --files DIR
        public static int Main(string[] args)
        {
            var opts = new Dictionary<string, string> { ["port"] = "8090", ["uploads"] = "uploads", ["files"] = "files" };
            for (int i = 0; i + 1 < args.Length; i += 2) opts[args[i].TrimStart('-')] = args[i + 1];
            string up = opts["uploads"], fs = opts["files"];
            using (Server server = Server.Start(up, fs, int.Parse(opts["port"])))
            {
                server.Echo = true;
                Console.WriteLine("listening on {0} (uploads: {1}, files: {2}); Ctrl+C stops", server.BaseUrl, Path.GetFullPath(up), Path.GetFullPath(fs));
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
                stop.Wait();
            }
            return 0;
        }
    }
}
