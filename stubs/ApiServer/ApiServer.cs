// STAND-IN for the meeting backend API, which can't be had here: HTTP plumbing (listener, form, query, multipart).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SydaTia.Backend
{
    public class Request
    {
        public string Method, Path, Root;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public string this[string key] => Fields.TryGetValue(key, out var value) ? value : null;

        public Request(HttpListenerRequest r)
        {
            Method = r.HttpMethod;
            Root = "http://" + r.UserHostName + "/";
            var raw = r.RawUrl.Split('?', 2);
            Path = Regex.Replace(raw[0], "/+", "/").Trim('/');
            // Query values come percent-encoded (Uri.EscapeDataString); '+' stays a plus.
            AddPairs(raw.Length > 1 ? raw[1] : "", Uri.UnescapeDataString);
            var body = new MemoryStream();
            r.InputStream.CopyTo(body);
            var boundary = Regex.Match(r.ContentType ?? "", "multipart/form-data;.*boundary=\"?([^\";]+)", RegexOptions.IgnoreCase);
            if (boundary.Success)
            {
                ParseMultipart(body.ToArray(), boundary.Groups[1].Value);
            }
            else
            {
                AddPairs(Encoding.UTF8.GetString(body.ToArray()), WebUtility.UrlDecode);
            }
        }

        private void AddPairs(string text, Func<string, string> decode)
        {
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                Fields[decode(kv[0])] = kv.Length > 1 ? decode(kv[1]) : "";
            }
        }

        // Tolerant: quoted or unquoted boundary and names; Latin-1 keeps the bytes of file parts intact.
        private void ParseMultipart(byte[] body, string boundary)
        {
            foreach (var part in Encoding.Latin1.GetString(body).Split("--" + boundary))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0)
                {
                    continue;
                }
                var head = part.Substring(0, split);
                var content = part.Substring(split + 4);
                if (content.EndsWith("\r\n"))
                {
                    content = content.Substring(0, content.Length - 2);
                }
                var name = Regex.Match(head, ";\\s*name=\"?([^\";\r\n]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                var bytes = Encoding.Latin1.GetBytes(content);
                if (head.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Files[name] = bytes;
                }
                else
                {
                    Fields[name] = Encoding.UTF8.GetString(bytes);
                }
            }
        }
    }

    public partial class ApiServer
    {
        private static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings());
        private HttpListener listener;
        private readonly State state;
        private readonly Dictionary<string, Func<Request, object>> routes;

        public int Port { get; private set; }

        public ApiServer(string seedPath = null)
        {
            state = State.Load(seedPath ?? System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(ApiServer).Assembly.Location), "seed.json"));
            routes = Routes();
        }

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            listener.Close();
        }

        public static string Md5(string text)
        {
            return Md5(Encoding.UTF8.GetBytes(text));
        }

        public static string Md5(byte[] bytes)
        {
            return Convert.ToHexStringLower(MD5.HashData(bytes));
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = new Request(context.Request);
                byte[] file;
                if (request.Path == "download/" + state.Version.FileName)
                {
                    response.AddHeader("Content-Disposition", "attachment; filename=\"" + state.Version.FileName + "\"");
                    Write(response, request, state.Installer, "application/octet-stream");
                }
                else if (request.Path.StartsWith("logo/") && state.Logos.TryGetValue(request.Path.Substring(5), out file))
                {
                    Write(response, request, file, file.Length > 0 && file[0] == 0x89 ? "image/png" : "image/jpeg");
                }
                else if (routes.TryGetValue(request.Path, out var handler))
                {
                    object body;
                    lock (state)
                    {
                        body = handler(request);
                    }
                    var text = new StringWriter();
                    Json.Serialize(text, body);
                    Write(response, request, Encoding.UTF8.GetBytes(text.ToString()), "application/json; charset=utf-8");
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.StatusCode = 500;
            }
            response.Close();
        }

        private static void Write(HttpListenerResponse response, Request request, byte[] bytes, string type)
        {
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            if (request.Method != "HEAD")
            {
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new ApiServer();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 18080);
            Console.WriteLine("Backend stand-in listening on http://127.0.0.1:{0}/", server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
