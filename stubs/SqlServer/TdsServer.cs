/*
 * Stand-in for Microsoft SQL Server (the databases Avalon, Weldemex_dev, CrawlerStats, ScreenCapture,
 * MAPViolation, PSOPS, SiteSpy and CM that src reaches through System.Data.SqlClient), which can't
 * run here. A TCP listener on 127.0.0.1 speaking the part of TDS 7.4 (MS-TDS) that SqlClient uses:
 * PRELOGIN without encryption, LOGIN7, SQL batches, RPC requests with input/output parameters and
 * the return status, result sets (COLMETADATA/ROW/DONE), transaction manager requests
 * (begin/commit/rollback) and ERROR tokens. The statements run against the in-memory SqlStore.
 *
 *   using (var server = new SqlServerStandIn(0))      // 0 = a free port; server.Port tells which
 *       connectionString = server.ConnectionString("Avalon");
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WeldeMex.Stubs.SqlServer
{
    public sealed class SqlServerStandIn : IDisposable
    {
        private readonly TcpListener listener;

        public SqlServerStandIn(int port) : this(port, new SqlStore())
        {
        }

        public SqlServerStandIn(int port, SqlStore store)
        {
            Store = store;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "SqlServerStandIn" }.Start();
        }

        public int Port { get; }

        public SqlStore Store { get; }

        /// <summary>A SqlClient connection string for the given database on this server.</summary>
        public string ConnectionString(string database)
            => $"Data Source=127.0.0.1,{Port};Initial Catalog={database};User ID=standin;Password=standin;Encrypt=false";

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var session = new TdsSession(client, Store);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        public void Dispose() => listener.Stop();
    }

    /// <summary>One client connection: reads TDS messages and answers them.</summary>
    internal sealed class TdsSession
    {
        private const byte Result = 0x04;
        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly SqlStore store;
        private int packetSize = 4096;
        private List<Action> transaction;
        private long transactionId;

        public TdsSession(TcpClient client, SqlStore store)
        {
            this.client = client;
            this.store = store;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                byte[] message;
                byte type;
                while ((message = ReadMessage(out type)) != null)
                {
                    Handle(type, message);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"SQL Server stand-in: connection dropped: {e}");
            }
            finally
            {
                if (transaction != null)
                {
                    store.Rollback(transaction);
                }
                client.Close();
            }
        }

        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            bool reset = false;
            while (true)
            {
                if (!ReadExactly(header))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
                reset |= (header[1] & 0x18) != 0;
                if ((header[1] & 0x01) != 0)
                {
                    if (reset && transaction != null)
                    {
                        // Reset-connection flag: the pooled connection starts afresh.
                        store.Rollback(transaction);
                        transaction = null;
                    }
                    return message.ToArray();
                }
            }
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private void Handle(byte type, byte[] message)
        {
            var w = new TokenWriter();
            try
            {
                Dispatch(type, message, w);
            }
            catch (SqlError e)
            {
                w = new TokenWriter();
                w.Error(e.Number, e.Class, e.Message);
                w.Done(0xFD, 0x0002, 0, 0);
            }
            Send(w.ToArray());
        }

        private void Dispatch(byte type, byte[] message, TokenWriter w)
        {
            switch (type)
            {
                case 0x12:
                    PreLogin(w);
                    break;
                case 0x10:
                    Login(new PayloadReader(message), w);
                    break;
                case 0x01:
                    Batch(new PayloadReader(message), w);
                    break;
                case 0x03:
                    Rpc(new PayloadReader(message), w);
                    break;
                case 0x0E:
                    TransactionRequest(new PayloadReader(message), w);
                    break;
                case 0x06:
                    w.Done(0xFD, 0x0020, 0, 0);
                    break;
                default:
                    w.Error(0, 20, $"Unsupported TDS message type 0x{type:X2}.");
                    w.Done(0xFD, 0x0002, 0, 0);
                    break;
            }
        }

        private void Send(byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(packetSize - 8, payload.Length - offset);
                bool last = offset + size >= payload.Length;
                var packet = new byte[size + 8];
                packet[0] = Result;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                // The SPID in bytes 4 and 5 stays zero in this stub, whereas SQL Server puts the
                // session's process id there.
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, size);
                stream.Write(packet, 0, packet.Length);
                offset += size;
            }
            while (offset < payload.Length);
            stream.Flush();
        }

        private static void PreLogin(TokenWriter w)
        {
            // Options VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS; then their data.
            var options = new[] { new byte[] { 12, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Byte((byte)i);
                w.Byte((byte)(offset >> 8));
                w.Byte((byte)offset);
                w.Byte(0);
                w.Byte((byte)options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (var option in options)
            {
                w.Bytes(option);
            }
        }

        private void Login(PayloadReader r, TokenWriter w)
        {
            // Only the packet size and the database name are read from LOGIN7. The user name and
            // password are ignored, so every login succeeds in this stub, whereas SQL Server
            // checks the credentials and answers a failed login with error 18456.
            r.Position = 8;
            int requested = r.Int32();
            r.Position = 68;
            int databaseOffset = r.UInt16();
            int databaseLength = r.UInt16();
            r.Position = databaseOffset;
            string database = r.Unicode(databaseLength);
            packetSize = requested >= 512 && requested <= 32767 ? requested : 4096;

            // Any database name is accepted without a check, unlike SQL Server, which refuses a
            // login to a database that does not exist or cannot be opened.
            w.EnvChange(1, string.IsNullOrEmpty(database) ? "master" : database, "master");
            w.Byte(0xE3);
            w.UInt16(3 + TokenWriter.Collation.Length);
            w.Byte(7);
            w.Byte((byte)TokenWriter.Collation.Length);
            w.Bytes(TokenWriter.Collation);
            w.Byte(0);
            w.EnvChange(4, packetSize.ToString(), packetSize.ToString());

            const string name = "SQL Server stand-in";
            w.Byte(0xAD);
            w.UInt16(1 + 4 + 1 + name.Length * 2 + 4);
            w.Byte(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.BVarChar(name);
            w.Bytes(new byte[] { 12, 0, 0, 0 });
            w.Done(0xFD, 0, 0, 0);
        }

        private static void SkipAllHeaders(PayloadReader r)
        {
            int total = r.Int32();
            r.Position += total - 4;
        }

        private void Batch(PayloadReader r, TokenWriter w)
        {
            SkipAllHeaders(r);
            string text = r.Unicode((r.Length - r.Position) / 2);
            var call = new SqlCall(null, new List<SqlParam>());
            Execute(w, () => store.ExecuteText(text, call), call, false);
        }

        private void Rpc(PayloadReader r, TokenWriter w)
        {
            SkipAllHeaders(r);
            int nameLength = r.UInt16();
            // Of the well-known procedure IDs only 10 (sp_executesql) is recognised. Any other,
            // such as sp_prepare or sp_execute, becomes "procid" here, while SQL Server runs each
            // of them.
            string name = nameLength == 0xFFFF ? (r.UInt16() == 10 ? "sp_executesql" : "procid") : r.Unicode(nameLength);
            r.UInt16();
            var parameters = new List<SqlParam>();
            // Reading stops at a batch flag byte, so only the first request of a batched RPC
            // message runs here, while SQL Server runs every request in the batch.
            while (r.Position < r.Length && r.Peek() != 0xFF && r.Peek() != 0x80)
            {
                var p = new SqlParam { Name = r.BVarChar() };
                byte status = r.Byte();
                p.Output = (status & 0x01) != 0;
                p.UseDefault = (status & 0x02) != 0;
                p.Value = r.TypedValue();
                parameters.Add(p);
            }
            var call = new SqlCall(name, parameters);
            if (name == "sp_executesql")
            {
                var text = Convert.ToString(parameters.Count > 0 ? parameters[0].Value : null);
                var variables = new SqlCall(null, parameters.Skip(2).ToList());
                Execute(w, () => store.ExecuteText(text, variables), variables, true);
            }
            else
            {
                Execute(w, () => store.ExecuteProcedure(name, call), call, true);
            }
        }

        private void Execute(TokenWriter w, Func<SqlResult> run, SqlCall call, bool rpc)
        {
            SqlResult result;
            try
            {
                result = store.Run(transaction, run);
            }
            catch (Exception e)
            {
                var error = e as SqlError ?? new SqlError(50000, 16, e.Message);
                w.Error(error.Number, error.Class, error.Message);
                w.Done(rpc ? (byte)0xFE : (byte)0xFD, 0x0002, 0, 0);
                return;
            }
            foreach (var set in result.Sets)
            {
                w.ResultSet(set);
                w.Done(rpc ? (byte)0xFF : (byte)0xFD, 0x0011, 0xC1, set.Rows.Count);
            }
            if (rpc)
            {
                w.Byte(0x79);
                w.Int32(result.ReturnStatus);
                for (int i = 0; i < call.Parameters.Count; i++)
                {
                    var p = call.Parameters[i];
                    if (p.Output)
                    {
                        w.ReturnValue(i, p.Name, call.Outputs.TryGetValue(p.Name, out var v) ? v : p.Value);
                    }
                }
            }
            w.Done(rpc ? (byte)0xFE : (byte)0xFD, 0, 0, 0);
        }

        private void TransactionRequest(PayloadReader r, TokenWriter w)
        {
            SkipAllHeaders(r);
            int request = r.UInt16();
            byte envType;
            // The isolation level and transaction name that follow a begin request are not read,
            // whereas SQL Server applies the requested isolation level.
            if (request == 5)
            {
                envType = 8;
                if (transaction == null)
                {
                    transaction = new List<Action>();
                    transactionId = Interlocked.Increment(ref SqlStore.TransactionCounter);
                }
            }
            else if (request == 7 || request == 8)
            {
                envType = (byte)(request == 7 ? 9 : 10);
                if (transaction != null && request == 8)
                {
                    store.Rollback(transaction);
                }
                transaction = null;
            }
            else
            {
                // Requests other than begin (5), commit (7) and rollback (8), such as save (9),
                // get an error in this stub, while SQL Server carries them out.
                w.Error(0, 16, $"Unsupported transaction manager request {request}.");
                w.Done(0xFD, 0x0002, 0, 0);
                return;
            }
            w.Byte(0xE3);
            w.UInt16(11);
            w.Byte(envType);
            if (envType == 8)
            {
                w.Byte(8);
                w.Int64(transactionId);
                w.Byte(0);
            }
            else
            {
                w.Byte(0);
                w.Byte(8);
                w.Int64(transactionId);
            }
            w.Done(0xFD, 0, 0, 0);
        }
    }

    /// <summary>Reads the little-endian fields and typed values of a client message.</summary>
    internal sealed class PayloadReader
    {
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        private readonly byte[] data;

        public PayloadReader(byte[] data)
        {
            this.data = data;
        }

        public int Position { get; set; }

        public int Length => data.Length;

        public byte Peek() => data[Position];

        public byte Byte() => data[Position++];

        public int UInt16() => Byte() | (Byte() << 8);

        public int Int32() => UInt16() | (UInt16() << 16);

        public long Int64() => (uint)Int32() | ((long)Int32() << 32);

        public byte[] Bytes(int count)
        {
            var b = new byte[count];
            Buffer.BlockCopy(data, Position, b, 0, count);
            Position += count;
            return b;
        }

        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        public string BVarChar() => Unicode(Byte());

        /// <summary>A parameter's TYPE_INFO followed by its value, as a CLR value (DBNull for NULL).</summary>
        public object TypedValue()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: // INTN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return DBNull.Value;
                        case 1: return Byte();
                        case 2: return (short)UInt16();
                        case 4: return Int32();
                        default: return Int64();
                    }
                case 0x68: // BITN
                    Byte();
                    return Byte() == 0 ? (object)DBNull.Value : Byte() != 0;
                case 0x24: // GUIDN
                    Byte();
                    return Byte() == 0 ? (object)DBNull.Value : new Guid(Bytes(16));
                case 0x6F: // DATETIMN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return DBNull.Value;
                        case 4: return BaseDate.AddDays(UInt16()).AddMinutes(UInt16());
                        default: return BaseDate.AddDays(Int32()).AddMilliseconds((uint)Int32() / 0.3);
                    }
                case 0x6D: // FLTN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return DBNull.Value;
                        case 4: return (double)BitConverter.ToSingle(Bytes(4), 0);
                        default: return BitConverter.ToDouble(Bytes(8), 0);
                    }
                case 0x6E: // MONEYN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return DBNull.Value;
                        case 4: return Int32() / 10000m;
                        default: return (((long)Int32() << 32) | (uint)Int32()) / 10000m;
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        Byte();
                        Byte();
                        byte scale = Byte();
                        int length = Byte();
                        if (length == 0)
                        {
                            return DBNull.Value;
                        }
                        bool negative = Byte() == 0;
                        var magnitude = new byte[16];
                        Buffer.BlockCopy(Bytes(length - 1), 0, magnitude, 0, length - 1);
                        return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), negative, scale);
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                    {
                        int max = UInt16();
                        Bytes(5);
                        var bytes = max == 0xFFFF ? Plp() : ShortBytes();
                        if (bytes == null)
                        {
                            return DBNull.Value;
                        }
                        // Single-byte strings are always decoded as code page 1252, and the
                        // collation bytes skipped above are ignored, whereas SQL Server uses the
                        // collation the client sent.
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.GetEncoding(1252).GetString(bytes);
                    }
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                    {
                        int max = UInt16();
                        return (object)(max == 0xFFFF ? Plp() : ShortBytes()) ?? DBNull.Value;
                    }
                default:
                    // Types outside the cases above, such as date, time, datetime2, datetimeoffset
                    // or table-valued parameters, are refused here, while SQL Server accepts them.
                    throw new SqlError(0, 16, $"The stand-in does not read parameters of TDS type 0x{type:X2}.");
            }
        }

        private byte[] ShortBytes()
        {
            int length = UInt16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] Plp()
        {
            long total = Int64();
            if (total == -1)
            {
                return null;
            }
            var all = new MemoryStream();
            int chunk;
            while ((chunk = Int32()) != 0)
            {
                all.Write(Bytes(chunk), 0, chunk);
            }
            return all.ToArray();
        }
    }

    /// <summary>Builds the token stream of a reply.</summary>
    internal sealed class TokenWriter
    {
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        /// <summary>Latin1_General, code page 1252, case-insensitive (SQL_Latin1_General_CP1_CI_AS).</summary>
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray() => buffer.ToArray();

        public void Byte(byte b) => buffer.WriteByte(b);

        public void Bytes(byte[] b) => buffer.Write(b, 0, b.Length);

        public void UInt16(int v) => Bytes(BitConverter.GetBytes((ushort)v));

        public void Int32(int v) => Bytes(BitConverter.GetBytes(v));

        public void Int64(long v) => Bytes(BitConverter.GetBytes(v));

        public void BVarChar(string s)
        {
            Byte((byte)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Byte(0xE3);
            UInt16(3 + (newValue.Length + oldValue.Length) * 2);
            Byte(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void Done(byte token, int status, int command, long rows)
        {
            Byte(token);
            UInt16(status | (rows > 0 ? 0x10 : 0));
            UInt16(command);
            Int64(rows);
        }

        public void Error(int number, byte severity, string message)
        {
            const string server = "standin";
            Byte(0xAA);
            UInt16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            Int32(number);
            Byte(1);
            Byte(severity);
            UInt16(message.Length);
            Bytes(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            // The procedure name is always empty and the line number always 1, whereas SQL Server
            // reports the procedure and line where the error arose.
            Byte(0);
            Int32(1);
        }

        public void ResultSet(SqlResultSet set)
        {
            Byte(0x81);
            UInt16(set.Columns.Count);
            foreach (var column in set.Columns)
            {
                Int32(0);
                UInt16(0x0001 | 0x0008);
                TypeInfo(column.Type);
                BVarChar(column.Name);
            }
            foreach (var row in set.Rows)
            {
                Byte(0xD1);
                for (int i = 0; i < set.Columns.Count; i++)
                {
                    Value(set.Columns[i].Type, row[i]);
                }
            }
        }

        public void ReturnValue(int ordinal, string name, object value)
        {
            var type = value == null || value is DBNull ? typeof(string) : value.GetType();
            Byte(0xAC);
            UInt16(ordinal);
            BVarChar(name);
            Byte(0x01);
            Int32(0);
            UInt16(0x0001);
            TypeInfo(type);
            Value(type, value);
        }

        private void TypeInfo(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: Bytes(new byte[] { 0x26, 1 }); break;
                case TypeCode.Int16: Bytes(new byte[] { 0x26, 2 }); break;
                case TypeCode.Int32: Bytes(new byte[] { 0x26, 4 }); break;
                case TypeCode.Int64: Bytes(new byte[] { 0x26, 8 }); break;
                case TypeCode.Boolean: Bytes(new byte[] { 0x68, 1 }); break;
                // Every DateTime goes out as an 8-byte datetime, so precision finer than 1/300
                // second is lost, whereas SQL Server sends each column in its declared type, such
                // as datetime2.
                case TypeCode.DateTime: Bytes(new byte[] { 0x6F, 8 }); break;
                case TypeCode.Double: Bytes(new byte[] { 0x6D, 8 }); break;
                // Every decimal is described as precision 38, scale 4, and Value rounds to four
                // places to match, so 1.23456 goes out as 1.2346. SQL Server keeps each column's
                // declared precision and scale.
                case TypeCode.Decimal: Bytes(new byte[] { 0x6A, 17, 38, 4 }); break;
                default:
                    if (type == typeof(Guid))
                    {
                        Bytes(new byte[] { 0x24, 16 });
                    }
                    else
                    {
                        // Strings and every type not listed above go out as nvarchar(max) with the
                        // fixed collation, whatever type a real column would have.
                        Byte(0xE7);
                        UInt16(0xFFFF);
                        Bytes(Collation);
                    }
                    break;
            }
        }

        private void Value(Type type, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    {
                        int size = type == typeof(byte) ? 1 : type == typeof(short) ? 2 : type == typeof(int) ? 4 : 8;
                        Byte((byte)(isNull ? 0 : size));
                        if (!isNull)
                        {
                            Bytes(BitConverter.GetBytes(Convert.ToInt64(value)).Take(size).ToArray());
                        }
                        break;
                    }
                case TypeCode.Boolean:
                    Byte((byte)(isNull ? 0 : 1));
                    if (!isNull)
                    {
                        Byte((byte)(Convert.ToBoolean(value) ? 1 : 0));
                    }
                    break;
                case TypeCode.DateTime:
                    Byte((byte)(isNull ? 0 : 8));
                    if (!isNull)
                    {
                        var d = Convert.ToDateTime(value);
                        Int32((d.Date - BaseDate).Days);
                        Int32((int)Math.Min(25919999, Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)));
                    }
                    break;
                case TypeCode.Double:
                    Byte((byte)(isNull ? 0 : 8));
                    if (!isNull)
                    {
                        Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    }
                    break;
                case TypeCode.Decimal:
                    Byte((byte)(isNull ? 0 : 17));
                    if (!isNull)
                    {
                        var m = Convert.ToDecimal(value);
                        var bits = decimal.GetBits(decimal.Truncate(Math.Abs(decimal.Round(m, 4)) * 10000m));
                        Byte((byte)(m < 0 ? 0 : 1));
                        Int32(bits[0]);
                        Int32(bits[1]);
                        Int32(bits[2]);
                        Int32(0);
                    }
                    break;
                default:
                    if (type == typeof(Guid))
                    {
                        Byte((byte)(isNull ? 0 : 16));
                        if (!isNull)
                        {
                            Bytes(((Guid)value).ToByteArray());
                        }
                    }
                    else if (isNull)
                    {
                        Int64(-1);
                    }
                    else
                    {
                        var bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                        Int64(bytes.Length);
                        if (bytes.Length > 0)
                        {
                            Int32(bytes.Length);
                            Bytes(bytes);
                        }
                        Int32(0);
                    }
                    break;
            }
        }
    }
}
