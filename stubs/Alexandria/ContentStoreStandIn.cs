/*
 * Stand-in for the Alexandria content store web service (not to be had) that
 * AlexandriaHelper.SaveDataToAlexandriaDataStore posts pages to. A small HTTP server on
 * 127.0.0.1 (a TcpListener: Mono's HttpListener proved unreliable under load) that takes
 * POST .../SaveContentCompressedAsync?..., decompresses the body (compressionType=1, GZip), keeps
 * it in memory with its query fields, and answers the next item id in a <ContentStoreItemID>
 * element. Start: new ContentStoreStandIn(28081).Start(), then point appSettings
 * "alexandriaServiceURL" at http://127.0.0.1:28081/alexandria/.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace WeldeMex.Alexandria
{
    public class ContentStoreStandIn : IDisposable
    {
        private readonly TcpListener _listener;
        private long _lastId;

        public ContentStoreStandIn(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>The stored items by id: the page text and the query fields it came with.</summary>
        public ConcurrentDictionary<long, StoredContent> Items { get; } = new ConcurrentDictionary<long, StoredContent>();

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        Answer(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Answer(NetworkStream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0)
                {
                    return;
                }
                head.Append((char)b);
            }
            var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var requestLine = lines[0].Split(' ');
            var headers = lines.Skip(1).Where(l => l.Contains(':'))
                               .ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim(), l => l.Substring(l.IndexOf(':') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
            if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
            }
            var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
            for (var read = 0; read < body.Length;)
            {
                var n = stream.Read(body, read, body.Length - read);
                if (n <= 0)
                {
                    return;
                }
                read += n;
            }
            var target = new Uri(new Uri("http://127.0.0.1/"), requestLine[1]);
            string status = "200 OK", reply;
            if (requestLine[0] != "POST" || !target.AbsolutePath.EndsWith("/SaveContentCompressedAsync", StringComparison.OrdinalIgnoreCase))
            {
                status = "404 Not Found";
                reply = "<Error>unknown operation</Error>";
            }
            else
            {
                var fields = HttpUtility.ParseQueryString(target.Query);
                var content = fields["compressionType"] == "1" ? Decompress(body) : Encoding.UTF8.GetString(body);
                var id = Interlocked.Increment(ref _lastId);
                Items[id] = new StoredContent
                {
                    Content = content,
                    Fields = fields.AllKeys.Where(k => k != null).ToDictionary(k => k, k => fields[k])
                };
                reply = $"<SaveContentResult><ContentStoreItemID>{id}</ContentStoreItemID></SaveContentResult>";
            }
            var bytes = Encoding.UTF8.GetBytes(reply);
            Write(stream, $"HTTP/1.1 {status}\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Decompress(byte[] data)
        {
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    public class StoredContent
    {
        public string Content { get; set; }
        public Dictionary<string, string> Fields { get; set; }
    }
}
