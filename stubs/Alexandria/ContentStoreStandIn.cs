/*
 * Stand-in for the Alexandria content store web service (not to be had) that
 * AlexandriaHelper.SaveDataToAlexandriaDataStore posts pages to. An HTTP listener on 127.0.0.1
 * that takes POST .../SaveContentCompressedAsync?..., decompresses the body (compressionType=1,
 * GZip), keeps it in memory with its query fields, and answers the next item id in a
 * <ContentStoreItemID> element. Start: new ContentStoreStandIn("http://127.0.0.1:28081/alexandria/").Start().
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace WeldeMex.Alexandria
{
    public class ContentStoreStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private long _lastId;

        public ContentStoreStandIn(string prefix)
        {
            _listener.Prefixes.Add(prefix);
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
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string reply;
            var status = 200;
            if (request.HttpMethod != "POST" || !request.Url.AbsolutePath.EndsWith("/SaveContentCompressedAsync", StringComparison.OrdinalIgnoreCase))
            {
                status = 404;
                reply = "<Error>unknown operation</Error>";
            }
            else
            {
                var fields = request.QueryString;
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                var content = fields["compressionType"] == "1" ? Decompress(body.ToArray()) : Encoding.UTF8.GetString(body.ToArray());
                var id = Interlocked.Increment(ref _lastId);
                Items[id] = new StoredContent
                {
                    Content = content,
                    Fields = fields.AllKeys.Where(k => k != null).ToDictionary(k => k, k => fields[k])
                };
                reply = $"<SaveContentResult><ContentStoreItemID>{id}</ContentStoreItemID></SaveContentResult>";
            }
            var bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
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
            _listener.Close();
        }
    }

    public class StoredContent
    {
        public string Content { get; set; }
        public Dictionary<string, string> Fields { get; set; }
    }
}
