// Stand-in for SQL Server (for the Process Manager and HD6 help-desk databases), used only so
// the components can be run and tested here. One client connection: TDS 7.4 packets in
// (PRELOGIN, LOGIN7, SQL batch, RPC, transaction manager), token streams out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class TdsSession
    {
        const byte PktSqlBatch = 1, PktRpc = 3, PktReply = 4, PktTransMgr = 14, PktLogin7 = 16, PktPrelogin = 18;

        // SQL_Latin1_General_CP1_CI_AS
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly TcpClient _client;
        readonly NetworkStream _stream;
        readonly int _spid;
        int _packetSize = 4096;
        SqliteConnection _db;
        Interpreter _interp;
        string _database = "ProcessManager";
        long _txnDescriptor;
        static long s_nextTxn = 1;

        public TdsSession(TcpClient client, int spid)
        {
            _client = client;
            _stream = client.GetStream();
            _spid = spid;
        }

        public void Run()
        {
            try
            {
                _db = new SqliteConnection(Program.ConnectionString);
                _db.Open();
                using (var c = _db.CreateCommand()) { c.CommandText = "PRAGMA busy_timeout=20000;"; c.ExecuteNonQuery(); }
                _interp = new Interpreter(_db);
                while (true)
                {
                    if (!ReadMessage(out byte type, out byte status, out byte[] data)) break;
                    switch (type)
                    {
                        case PktPrelogin: HandlePrelogin(); break;
                        case PktLogin7: HandleLogin(data); break;
                        case PktSqlBatch: HandleBatch(data, status); break;
                        case PktRpc: HandleRpc(data, status); break;
                        case PktTransMgr: HandleTransMgr(data, status); break;
                        // Any other packet type, an attention (cancel) packet among them, gets
                        // error 50000 here; SQL Server answers an attention by cancelling the
                        // running request.
                        default:
                            {
                                var w = new TokenWriter();
                                w.Error(50000, "packet type " + type + " is not supported by the SQL Server stand-in");
                                w.Done(0x02, 0, 0, TokenWriter.DONE);
                                Send(w);
                                break;
                            }
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex)
            {
                Console.Error.WriteLine("session " + _spid + ": " + ex);
            }
            finally
            {
                try { if (_txnDescriptor != 0) _interp.Raw("ROLLBACK"); } catch { }
                try { _db?.Dispose(); } catch { }
                try { _client.Close(); } catch { }
            }
        }

        // ---------- packets ----------

        bool ReadMessage(out byte type, out byte status, out byte[] data)
        {
            var ms = new MemoryStream();
            type = 0; status = 0;
            bool first = true;
            var hdr = new byte[8];
            while (true)
            {
                if (!ReadExact(hdr, 8)) { data = null; return false; }
                int len = (hdr[2] << 8) | hdr[3];
                if (first) { type = hdr[0]; status = hdr[1]; first = false; }
                var body = new byte[len - 8];
                if (!ReadExact(body, body.Length)) { data = null; return false; }
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 0x01) != 0) break;
            }
            data = ms.ToArray();
            return true;
        }

        bool ReadExact(byte[] buf, int n)
        {
            int off = 0;
            while (off < n)
            {
                int r = _stream.Read(buf, off, n - off);
                if (r <= 0) return false;
                off += r;
            }
            return true;
        }

        void Send(TokenWriter w) => SendRaw(w.ToArray());

        void SendRaw(byte[] payload)
        {
            int max = _packetSize - 8;
            int off = 0;
            byte pid = 1;
            do
            {
                int n = Math.Min(max, payload.Length - off);
                bool last = off + n >= payload.Length;
                var pkt = new byte[n + 8];
                pkt[0] = PktReply;
                pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8);
                pkt[3] = (byte)(n + 8);
                pkt[4] = (byte)(_spid >> 8);
                pkt[5] = (byte)_spid;
                pkt[6] = pid++;
                pkt[7] = 0;
                Buffer.BlockCopy(payload, off, pkt, 8, n);
                _stream.Write(pkt, 0, pkt.Length);
                off += n;
            } while (off < payload.Length);
            _stream.Flush();
        }

        // ---------- prelogin / login ----------

        void HandlePrelogin()
        {
            // Options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS (off).
            var opts = new List<(byte token, byte[] value)>
            {
                (0, new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }),
                (1, new byte[] { 2 }),
                (2, new byte[] { 0 }),
                (3, new byte[0]),
                (4, new byte[] { 0 }),
            };
            // The client's PRELOGIN options are never read, so this same reply goes out whatever
            // the client asks for, encryption included.
            int headerLen = opts.Count * 5 + 1;
            var ms = new MemoryStream();
            int offset = headerLen;
            foreach (var (token, value) in opts)
            {
                ms.WriteByte(token);
                ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
                ms.WriteByte((byte)(value.Length >> 8)); ms.WriteByte((byte)value.Length);
                offset += value.Length;
            }
            ms.WriteByte(0xFF);
            foreach (var (_, value) in opts) ms.Write(value, 0, value.Length);
            SendRaw(ms.ToArray());
        }

        void HandleLogin(byte[] d)
        {
            // User name and password are never read, so any login succeeds, and the database named
            // in it is taken without checking that it exists; SQL Server rejects a bad login with
            // error 18456 and also refuses an unknown database.
            int requested = BitConverter.ToInt32(d, 8);
            int ibDb = BitConverter.ToUInt16(d, 68), cchDb = BitConverter.ToUInt16(d, 70);
            if (cchDb > 0) _database = Encoding.Unicode.GetString(d, ibDb, cchDb * 2);
            int newSize = requested >= 512 && requested <= 32767 ? requested : 4096;

            var w = new TokenWriter();
            w.EnvChangeString(1, _database, "master");
            w.EnvChangeBytes(7, Collation, new byte[0]);
            // LOGINACK
            string prog = "Microsoft SQL Server";
            w.Byte(0xAD);
            w.UShort((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
            w.Byte(1);
            w.Byte(0x74); w.Byte(0x00); w.Byte(0x00); w.Byte(0x04);
            w.BVarchar(prog);
            w.Byte(12); w.Byte(0); w.Byte(0x07); w.Byte(0xD0);
            w.EnvChangeString(4, newSize.ToString(CultureInfo.InvariantCulture), "4096");
            w.Done(0, 0, 0, TokenWriter.DONE);
            Send(w);
            _packetSize = newSize;
        }

        // ---------- requests ----------

        // Skips ALL_HEADERS (the transaction descriptor in it is not needed: one session has one
        // SQLite connection and so at most one transaction).
        static int SkipAllHeaders(byte[] d)
        {
            if (d.Length < 4) return 0;
            int total = BitConverter.ToInt32(d, 0);
            if (total >= 4 && total <= d.Length && total < 1000) return total;
            return 0;
        }

        void ResetIfAsked(byte status, TokenWriter w)
        {
            if ((status & 0x18) == 0) return;
            _interp.ResetSession();
            if ((status & 0x08) != 0 && _txnDescriptor != 0)
            {
                try { _interp.Raw("ROLLBACK"); } catch { }
                _txnDescriptor = 0;
            }
            // ENVCHANGE 18: reset connection acknowledged.
            w.Byte(0xE3); w.UShort(3); w.Byte(18); w.Byte(0); w.Byte(0);
        }

        void HandleBatch(byte[] d, byte status)
        {
            var w = new TokenWriter();
            ResetIfAsked(status, w);
            int off = SkipAllHeaders(d);
            string sql = Encoding.Unicode.GetString(d, off, d.Length - off);
            var results = new List<StatementResult>();
            Exception error = null;
            try { _interp.ExecuteBatch(sql, results); }
            catch (Exception ex) { error = ex; }
            WriteResults(w, results, error, false);
            Send(w);
        }

        void HandleRpc(byte[] d, byte status)
        {
            var w = new TokenWriter();
            ResetIfAsked(status, w);
            var r = new RpcReader(d, SkipAllHeaders(d));
            var results = new List<StatementResult>();
            Exception error = null;
            try
            {
                string proc = r.ReadProcName();
                r.UShort(); // option flags
                var ps = new List<RpcParam>();
                while (!r.End && r.Peek() != 0x80 && r.Peek() != 0xFF && r.Peek() != 0xFE)
                    ps.Add(r.ReadParam());
                if (!string.Equals(proc, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new SqlStandInException(2812, "Could not find stored procedure '" + proc + "'.");
                _interp.ExecuteSql(ps, results);
            }
            catch (Exception ex) { error = ex; }
            WriteResults(w, results, error, true);
            Send(w);
        }

        void HandleTransMgr(byte[] d, byte status)
        {
            var w = new TokenWriter();
            ResetIfAsked(status, w);
            int off = SkipAllHeaders(d);
            ushort req = BitConverter.ToUInt16(d, off);
            try
            {
                switch (req)
                {
                    // The isolation level carried in the request is ignored; BEGIN IMMEDIATE takes
                    // SQLite's single-writer lock instead of the level asked for.
                    case 5: // begin: isolation level, name
                        Begin(w);
                        break;
                    // Commit flags are ignored, so a commit that also asks to begin a new
                    // transaction does not start one here.
                    case 7: // commit: name, flags [, isolation, name]
                    case 8: // rollback
                        {
                            if (_txnDescriptor == 0)
                                throw new SqlStandInException(req == 7 ? 3902 : 3903, req == 7
                                    ? "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION."
                                    : "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                            try { _interp.Raw(req == 7 ? "COMMIT" : "ROLLBACK"); }
                            catch (SqliteException ex) when (ex.Message.Contains("no transaction is active")) { }
                            var old = Descriptor(_txnDescriptor);
                            _txnDescriptor = 0;
                            w.EnvChangeBytes((byte)(req == 7 ? 9 : 10), new byte[0], old);
                            break;
                        }
                    // Other requests, such as savepoints and distributed-transaction requests, are
                    // refused here, though SQL Server serves them.
                    default:
                        throw new SqlStandInException(50000, "transaction manager request " + req + " is not supported by the SQL Server stand-in");
                }
                w.Done(0, 0, 0, TokenWriter.DONE);
            }
            catch (Exception ex)
            {
                WriteError(w, ex);
                w.Done(0x02, 0, 0, TokenWriter.DONE);
            }
            Send(w);
        }

        void Begin(TokenWriter w)
        {
            // A second BEGIN fails here; SQL Server nests it by raising @@TRANCOUNT.
            if (_txnDescriptor != 0)
                throw new SqlStandInException(50000, "nested transactions are not supported by the SQL Server stand-in");
            _interp.Raw("BEGIN IMMEDIATE");
            _txnDescriptor = System.Threading.Interlocked.Increment(ref s_nextTxn);
            w.EnvChangeBytes(8, Descriptor(_txnDescriptor), new byte[0]);
        }

        static byte[] Descriptor(long v) => BitConverter.GetBytes(v);

        // ---------- results ----------

        static void WriteError(TokenWriter w, Exception ex)
        {
            int number = 50000;
            string msg = ex.Message;
            // SQLite failures carry number 50000 and SQLite's own text, not the SQL Server error
            // number a real server would give.
            if (ex is SqlStandInException se) number = se.Number;
            else if (ex is SqliteException) msg = "SQLite (stand-in): " + msg;
            else Console.Error.WriteLine(ex);
            w.Error(number, msg);
        }

        void WriteResults(TokenWriter w, List<StatementResult> results, Exception error, bool rpc)
        {
            ushort inner = rpc ? TokenWriter.DONEINPROC : TokenWriter.DONE;
            for (int i = 0; i < results.Count; i++)
            {
                var r = results[i];
                bool last = i == results.Count - 1 && error == null && !rpc;
                ushort st = (ushort)(last ? 0 : 0x01);
                if (!r.NoCount) st |= 0x10;
                if (r.Columns != null)
                    ResultWriter.Write(w, r);
                w.Done(st, r.CurCmd, r.Count, inner);
            }
            if (error != null)
            {
                WriteError(w, error);
                if (!rpc) { w.Done(0x02, 0, 0, TokenWriter.DONE); return; }
            }
            if (rpc)
            {
                w.Byte(0x79); w.Int(error == null ? 0 : -6); // RETURNSTATUS
                w.Done((ushort)(error == null ? 0 : 0x02), 0xE0, 0, TokenWriter.DONEPROC);
            }
            else if (results.Count == 0)
            {
                w.Done(0, 0, 0, TokenWriter.DONE);
            }
        }
    }

    public sealed class SqlStandInException : Exception
    {
        public int Number { get; }
        public SqlStandInException(int number, string message) : base(message) { Number = number; }
    }

    public sealed class RpcParam
    {
        public string Name;
        public object Value; // null for SQL NULL
    }

    // Reads the RPC request body: procedure name or id, then typed parameters.
    sealed class RpcReader
    {
        readonly byte[] _d;
        int _o;
        public RpcReader(byte[] d, int offset) { _d = d; _o = offset; }
        public bool End => _o >= _d.Length;
        public byte Peek() => _d[_o];
        byte B() => _d[_o++];
        public ushort UShort() { var v = BitConverter.ToUInt16(_d, _o); _o += 2; return v; }
        int Int() { var v = BitConverter.ToInt32(_d, _o); _o += 4; return v; }
        byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(_d, _o, b, 0, n); _o += n; return b; }

        public string ReadProcName()
        {
            ushort n = UShort();
            if (n == 0xFFFF)
            {
                ushort id = UShort();
                // Only the well-known id of sp_executesql is mapped; any other id, such as that of
                // sp_prepexec, ends in error 2812 in HandleRpc, while SQL Server runs them.
                return id switch { 10 => "sp_executesql", _ => "procid " + id };
            }
            var s = Encoding.Unicode.GetString(_d, _o, n * 2);
            _o += n * 2;
            return s;
        }

        public RpcParam ReadParam()
        {
            var p = new RpcParam();
            int nl = B();
            p.Name = Encoding.Unicode.GetString(_d, _o, nl * 2);
            _o += nl * 2;
            B(); // status flags
            byte type = B();
            switch (type)
            {
                case 0x26: // INTN
                    {
                        B();
                        int len = B();
                        // INTN is accepted only at length 4, so tinyint, smallint and bigint
                        // parameters, and null ints sent with length 0, fail here.
                        p.Value = len switch { 4 => (long)Int(), _ => throw new InvalidDataException("INTN length") };
                        break;
                    }
                case 0x68: // BITN
                    {
                        B();
                        int len = B();
                        p.Value = len == 0 ? null : (object)(long)(B() != 0 ? 1 : 0);
                        break;
                    }
                case 0xE7:
                    {
                        ushort max = UShort();
                        // The parameter's collation is read and dropped.
                        Bytes(5);
                        byte[] raw;
                        if (max == 0xFFFF) raw = ReadPlp();
                        else
                        {
                            ushort len = UShort();
                            raw = len == 0xFFFF ? null : Bytes(len);
                        }
                        p.Value = raw == null ? null : Encoding.Unicode.GetString(raw);
                        break;
                    }
                default:
                    // Any other parameter type, such as datetime, decimal or uniqueidentifier, is
                    // refused, though SQL Server accepts them.
                    throw new SqlStandInException(50000, string.Format("parameter {0}: TDS type 0x{1:X2} is not supported by the SQL Server stand-in", p.Name, type));
            }
            return p;
        }

        byte[] ReadPlp()
        {
            ulong total = BitConverter.ToUInt64(_d, _o); _o += 8;
            if (total == 0xFFFFFFFFFFFFFFFF) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int n = Int();
                if (n == 0) break;
                ms.Write(_d, _o, n);
                _o += n;
            }
            return ms.ToArray();
        }
    }

    // Builds a token stream.
    public sealed class TokenWriter
    {
        public const ushort DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        readonly MemoryStream _ms = new MemoryStream();
        public byte[] ToArray() => _ms.ToArray();
        public void Byte(byte b) => _ms.WriteByte(b);
        public void Bytes(byte[] b) => _ms.Write(b, 0, b.Length);
        public void UShort(ushort v) { Byte((byte)v); Byte((byte)(v >> 8)); }
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void UInt(uint v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));
        public void BVarchar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void USVarchar(string s) { UShort((ushort)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void EnvChangeString(byte type, string newValue, string oldValue)
        {
            Byte(0xE3);
            UShort((ushort)(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2));
            Byte(type);
            BVarchar(newValue);
            BVarchar(oldValue);
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort((ushort)(1 + 1 + newValue.Length + 1 + oldValue.Length));
            Byte(type);
            Byte((byte)newValue.Length); Bytes(newValue);
            Byte((byte)oldValue.Length); Bytes(oldValue);
        }

        public void Done(ushort status, ushort curCmd, long count, ushort token)
        {
            Byte((byte)token);
            UShort(status);
            UShort(curCmd);
            Long(count);
        }

        public void Error(int number, string message)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            string server = "SQLSTANDIN";
            Byte(0xAA);
            UShort((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            Int(number);
            Byte(1);   // state
            Byte(16);  // severity
            USVarchar(message);
            BVarchar(server);
            BVarchar("");
            Int(1);
        }
    }
}
