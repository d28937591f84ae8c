// Replacement for the Amazon S3 bucket service that ImageHandler talks to: objects kept as files in a local folder,
// served on 127.0.0.1 (path-style requests: PUT, GET, HEAD and DELETE of /bucket/key).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace LocalS3
{
    /// <summary>
    /// Point the S3 client at it with the environment variable AWS_ENDPOINT_URL_S3 (or AWS_ENDPOINT_URL) set to
    /// <see cref="Endpoint"/>: the SDK then sends path-style requests to 127.0.0.1.
    /// </summary>
    public sealed class LocalS3Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private Thread thread;

        /// <summary>Serves the objects under <paramref name="folder"/> on 127.0.0.1:<paramref name="port"/> (0: a free port).</summary>
        public LocalS3Server(string folder, int port)
        {
            root = Path.GetFullPath(folder);
            Directory.CreateDirectory(root);
            Port = port > 0 ? port : FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        }

        public int Port { get; private set; }

        /// <summary>The value for AWS_ENDPOINT_URL_S3.</summary>
        public string Endpoint { get { return "http://127.0.0.1:" + Port; } }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "LocalS3Server" };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    TrySendError(context.Response, 500, "InternalError", e.Message);
                }
            }
        }

        /// <summary>
        /// Unlike S3, no request's signature or credentials are checked, and a bucket need not
        /// exist: a PUT makes its folder, where S3 answers NoSuchBucket.
        /// </summary>
        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = ObjectPath(request.Url.AbsolutePath);
            if (path == null)
            {
                // Bucket-level requests that S3 serves, such as listing a bucket's objects, get
                // 400 here.
                SendError(response, 400, "InvalidRequest", "A request names /bucket/key");
                return;
            }
            switch (request.HttpMethod)
            {
                case "PUT":
                    byte[] body = ReadBody(request);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, body);
                    response.StatusCode = 200;
                    response.AddHeader("ETag", ETag(body));
                    response.Close();
                    break;
                case "GET":
                case "HEAD":
                    if (!File.Exists(path))
                    {
                        SendError(response, 404, "NoSuchKey", "The specified key does not exist.");
                        return;
                    }
                    byte[] data = File.ReadAllBytes(path);
                    response.StatusCode = 200;
                    // Unlike S3, which returns the Content-Type stored at upload, every object
                    // comes back as application/octet-stream.
                    response.ContentType = "application/octet-stream";
                    response.AddHeader("ETag", ETag(data));
                    response.AddHeader("Last-Modified", File.GetLastWriteTimeUtc(path).ToString("R", CultureInfo.InvariantCulture));
                    response.ContentLength64 = data.Length;
                    // A Range header is ignored: the whole object comes back with 200, where S3
                    // answers 206 with the asked bytes.
                    if (request.HttpMethod == "GET")
                    {
                        response.OutputStream.Write(data, 0, data.Length);
                    }
                    response.Close();
                    break;
                case "DELETE":
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    response.StatusCode = 204;
                    response.Close();
                    break;
                default:
                    SendError(response, 405, "MethodNotAllowed", "Only PUT, GET, HEAD and DELETE of an object");
                    break;
            }
        }

        /// <summary>The file for /bucket/key, or null when the path names no object or leaves the folder.</summary>
        private string ObjectPath(string urlPath)
        {
            string relative = Uri.UnescapeDataString(urlPath).TrimStart('/');
            int slash = relative.IndexOf('/');
            if (slash <= 0 || slash == relative.Length - 1)
            {
                return null;
            }
            string full = Path.GetFullPath(Path.Combine(root, relative));
            return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
        }

        /// <summary>The object's bytes: the body as sent, or its data chunks when the SDK streams it aws-chunked.</summary>
        private static byte[] ReadBody(HttpListenerRequest request)
        {
            byte[] raw;
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                raw = buffer.ToArray();
            }
            string encoding = request.Headers["Content-Encoding"] ?? "";
            string sha = request.Headers["x-amz-content-sha256"] ?? "";
            if (encoding.Contains("aws-chunked") || sha.StartsWith("STREAMING-", StringComparison.Ordinal))
            {
                return Unchunk(raw);
            }
            return raw;
        }

        /// <summary>aws-chunked: "hex-size[;chunk-signature=...]\r\n" data "\r\n", ending with a 0-size chunk and trailers.</summary>
        private static byte[] Unchunk(byte[] raw)
        {
            using (MemoryStream data = new MemoryStream())
            {
                int pos = 0;
                while (pos < raw.Length)
                {
                    int lineEnd = IndexOfCrLf(raw, pos);
                    if (lineEnd < 0)
                    {
                        break;
                    }
                    string header = Encoding.ASCII.GetString(raw, pos, lineEnd - pos);
                    // Chunk signatures are skipped unchecked, unlike S3, which verifies each one.
                    int semicolon = header.IndexOf(';');
                    int size = int.Parse(semicolon >= 0 ? header.Substring(0, semicolon) : header, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (size == 0)
                    {
                        break;
                    }
                    data.Write(raw, lineEnd + 2, size);
                    pos = lineEnd + 2 + size + 2;
                }
                return data.ToArray();
            }
        }

        private static int IndexOfCrLf(byte[] raw, int from)
        {
            for (int i = from; i + 1 < raw.Length; i++)
            {
                if (raw[i] == '\r' && raw[i + 1] == '\n')
                {
                    return i;
                }
            }
            return -1;
        }

        private static string ETag(byte[] data)
        {
            return "\"" + Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant() + "\"";
        }

        private static void SendError(HttpListenerResponse response, int status, string code, string message)
        {
            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>" + code + "</Code><Message>" +
                                                 SecurityElement(message) + "</Message></Error>");
            response.StatusCode = status;
            response.ContentType = "application/xml";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static void TrySendError(HttpListenerResponse response, int status, string code, string message)
        {
            try
            {
                SendError(response, status, code, message);
            }
            catch (Exception)
            {
                response.Abort();
            }
        }

        private static string SecurityElement(string text)
        {
            return System.Security.SecurityElement.Escape(text ?? "");
        }
    }
}
