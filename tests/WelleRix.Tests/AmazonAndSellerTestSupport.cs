/*
 * Two helpers for the parse tests. DataFileBuilder collects rows into one in-memory DataSet,
 * creating each table and string column the first time a row names it, and Save writes the whole
 * set with its schema to the path held in appSettings. LoopbackProxy binds a TCP listener to a
 * free loopback port and makes itself WebRequest.DefaultWebProxy. It then serves connections one
 * after another on a background task: each connection carries one request, which is parsed, queued
 * in Requests and answered with 200 and the body from the reply function. Dispose puts the earlier
 * default proxy back and stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace WelleRix.Tests
{
    /// <summary>
    /// Writes the stand-in data file (appSettings "standInDataFile") that the PLWS and WebAccess
    /// stand-ins read: one DataSet, tables and columns created as rows name them.
    /// </summary>
    internal sealed class DataFileBuilder
    {
        private readonly DataSet _data = new DataSet("StandInData");

        /// <summary>
        /// Arguments alternate column name and value, so ("SellerID", 4321, "Country", "FR") fills
        /// two columns. An odd count throws IndexOutOfRangeException at the missing value, and a
        /// non-string name fails the cast. A column first added by a later row stays DBNull in
        /// earlier rows.
        /// </summary>
        public DataFileBuilder Row(string table, params object[] columnsAndValues)
        {
            var t = _data.Tables.Contains(table) ? _data.Tables[table] : _data.Tables.Add(table);
            var row = t.NewRow();
            for (var i = 0; i < columnsAndValues.Length; i += 2)
            {
                var column = (string)columnsAndValues[i];
                if (!t.Columns.Contains(column))
                {
                    t.Columns.Add(column, typeof(string));
                }
                // Every value is stored as text, so 4321 becomes "4321", and a null value becomes
                // an empty string.
                row[column] = Convert.ToString(columnsAndValues[i + 1]);
            }
            t.Rows.Add(row);
            return this;
        }

        /// <summary>
        /// WriteSchema stores the table and column definitions in the file so a reader gets the
        /// same tables back; each call rewrites the whole file.
        /// </summary>
        public void Save() => _data.WriteXml(ConfigurationManager.AppSettings["standInDataFile"], XmlWriteMode.WriteSchema);
    }

    /// <summary>
    /// An HTTP proxy on a free loopback port, set as WebRequest.DefaultWebProxy while it lives, so
    /// requests to the fixed shop addresses in src are answered here and go nowhere else. Each
    /// request is recorded; the reply body comes from the given function of URL and request body.
    /// </summary>
    internal sealed class LoopbackProxy : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly Func<Uri, string, string> _reply;
        private readonly IWebProxy _previousProxy;

        public LoopbackProxy(Func<Uri, string, string> reply)
        {
            _reply = reply;
            // Port 0 lets the system choose a free port; the real port can be read from
            // LocalEndpoint only after Start.
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            Address = new Uri($"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/");
            // The earlier default is kept for Dispose; until then every WebRequest in the process
            // that has no proxy of its own goes here.
            _previousProxy = WebRequest.DefaultWebProxy;
            // The second argument bypasses the proxy for local addresses, so only non-local hosts,
            // such as the shop addresses, are routed here.
            WebRequest.DefaultWebProxy = new WebProxy(Address, true);
            // Not awaited; the loop stops only when accepting fails, as it does after Stop in
            // Dispose.
            Task.Run(AcceptLoop);
        }

        public Uri Address { get; }

        /// <summary>
        /// Concurrent because the accept loop enqueues on a pool thread while the test thread
        /// reads.
        /// </summary>
        public ConcurrentQueue<(string Method, Uri Url, string Body)> Requests { get; } = new ConcurrentQueue<(string, Uri, string)>();

        /// <summary>Whether a request for url would be sent to this proxy (checked without sending).</summary>
        public bool Serves(string url) => WebRequest.Create(url).Proxy?.GetProxy(new Uri(url)) == Address;

        public void Dispose()
        {
            // Restored before the listener stops, so later requests in the process no longer
            // target the closed port.
            WebRequest.DefaultWebProxy = _previousProxy;
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    // Stop makes this pending accept throw, and any such failure ends the loop.
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        // One client at a time: the next connection waits until this one is
                        // answered and closed. Only IOException from a dropped connection is
                        // swallowed.
                        Serve(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Serve(NetworkStream stream)
        {
            var head = new List<byte>();
            // Reads byte by byte until the last four bytes are CR LF CR LF, the blank line after
            // the headers, so no body byte is consumed early. If the stream closes first, nothing
            // is recorded and no reply is sent.
            while (head.Count < 4 || !(head[head.Count - 4] == '\r' && head[head.Count - 3] == '\n' && head[head.Count - 2] == '\r' && head[head.Count - 1] == '\n'))
            {
                var b = stream.ReadByte();
                if (b < 0)
                {
                    return;
                }
                head.Add((byte)b);
            }
            // The empty entries left by the closing blank line are dropped; lines[0] is the
            // request line, e.g. "POST /path HTTP/1.1".
            var lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var requestLine = lines[0].Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 1; i < lines.Length; i++)
            {
                // Header names compare case-insensitively, and a repeated header keeps its last
                // value. A line with no colon makes Substring throw.
                var colon = lines[i].IndexOf(':');
                headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
            // Clients that send Expect: 100-continue hold back the body until this interim reply
            // arrives; without it, the body read below would wait out the client's timeout.
            if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
            }
            // Without Content-Length the body is taken as empty; chunked bodies are not read.
            var length = headers.TryGetValue("Content-Length", out var text) ? int.Parse(text) : 0;
            var body = new byte[length];
            // Loops because one Read may return fewer bytes than asked for. If the client closes
            // early, the rest of the buffer stays zero.
            for (var read = 0; read < length;)
            {
                var n = stream.Read(body, read, length - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            var url = Uri.IsWellFormedUriString(requestLine[1], UriKind.Absolute)
                ? new Uri(requestLine[1])
                : new Uri(new Uri("http://" + headers["Host"]), requestLine[1]);
            var requestBody = Encoding.UTF8.GetString(body);
            // Queued before the reply function runs, so the request is recorded even if that
            // function throws.
            Requests.Enqueue((requestLine[0], url, requestBody));
            var content = Encoding.UTF8.GetBytes(_reply(url, requestBody));
            // Content-Length counts UTF-8 bytes, not characters. Connection: close tells the
            // client not to reuse the socket, which matches the one-request-per-connection loop.
            var response = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n");
            stream.Write(response, 0, response.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }
    }
}
