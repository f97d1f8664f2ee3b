// Stands in for SQL Server: the part of TDS 7.4 that System.Data.SqlClient uses for plain queries (prelogin without
// encryption or MARS, any login, SQL batches, sp_executesql with parameters), run on a SQLite database.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer;

public sealed class SqlServerStandIn : IDisposable
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static readonly DateTime Epoch = new(1900, 1, 1);
    /// <summary>
    /// Only a TOP that opens the whole batch is rewritten to SQLite's LIMIT; a TOP in a subquery or
    /// a later statement reaches SQLite unchanged and fails there, while SQL Server accepts TOP in
    /// those places.
    /// </summary>
    static readonly Regex Top = new(@"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    readonly string _db;
    readonly TcpListener _listener;
    readonly List<TcpClient> _clients = new();

    public SqlServerStandIn(string dbPath, int port = 1433)
    {
        _db = new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString();
        _listener = new TcpListener(IPAddress.Loopback, port);
        if (File.Exists(dbPath)) return;
        using var schema = new StreamReader(typeof(SqlServerStandIn).Assembly.GetManifestResourceStream("schema.sql")!);
        using var c = new SqliteConnection(_db);
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = schema.ReadToEnd();
        cmd.ExecuteNonQuery();
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient c;
                try { c = await _listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
                lock (_clients) _clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true }.Start(); // one thread per connection, as pooled ones stay open
            }
        });
    }

    public void Dispose()
    {
        _listener.Stop();
        lock (_clients) foreach (var c in _clients) c.Dispose();
    }

    void Serve(TcpClient client)
    {
        using var db = new SqliteConnection(_db);
        int size = 4096;
        try
        {
            var net = client.GetStream();
            while (Read(net) is (byte type, byte[] msg))
            {
                var w = new Tds();
                if (type == 0x12) PreLogin(w);
                else if (type == 0x10) { size = Login(w, msg); db.Open(); }
                else if (type == 0x06) w.Done(0xFD, 0x20, 0); // attention: acknowledged
                else
                {
                    try
                    {
                        if (type == 0x01) Run(w, db, Encoding.Unicode.GetString(msg, BitConverter.ToInt32(msg), msg.Length - BitConverter.ToInt32(msg)), [], false);
                        else if (type == 0x03) Rpc(w, db, msg);
                        else throw new NotSupportedException($"TDS packet type 0x{type:X2}");
                    }
                    catch (Exception e)
                    {
                        // Every error goes out as number 50000, state 1, severity 16 with the
                        // exception's message, whatever went wrong; SQL Server sends each error's
                        // own number, state and severity.
                        w.Token(0xAA, t => { t.Write(50000); t.Write((byte)1); t.Write((byte)16); t.Str(e.Message, true); t.Str("stand-in"); t.Str(""); t.Write(1); });
                        w.Done(type == 0x03 ? (byte)0xFE : (byte)0xFD, 0x02, 0);
                    }
                }
                Send(net, w.ToArray(), size);
            }
        }
        catch (Exception) { } // connection closed, or server disposed
        finally { client.Dispose(); }
    }

    static (byte, byte[])? Read(Stream s)
    {
        var body = new MemoryStream();
        var h = new byte[8];
        do
        {
            if (s.ReadAtLeast(h, 8, false) < 8) return null;
            var b = new byte[(h[2] << 8 | h[3]) - 8];
            s.ReadExactly(b);
            body.Write(b);
        } while ((h[1] & 1) == 0);
        return (h[0], body.ToArray());
    }

    static void Send(Stream s, byte[] data, int size)
    {
        var o = new MemoryStream();
        int off = 0;
        for (byte id = 1; off < data.Length || id == 1; id++)
        {
            int n = Math.Min(size - 8, data.Length - off);
            o.Write([0x04, (byte)(off + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id, 0]);
            o.Write(data, off, n);
            off += n;
        }
        s.Write(o.ToArray());
    }

    static void PreLogin(Tds w)
    {
        // VERSION, ENCRYPTION = 2 (not supported: no TLS), INSTOPT = 0 (instance matches), MARS = 0 (off)
        (byte Id, byte[] Data)[] opts = { (0, [16, 0, 0, 0, 0, 0]), (1, [2]), (2, [0]), (4, [0]) };
        int off = opts.Length * 5 + 1;
        foreach (var (id, data) in opts) { w.Write(id); w.Write([(byte)(off >> 8), (byte)off, 0, (byte)data.Length]); off += data.Length; }
        w.Write((byte)0xFF);
        foreach (var (_, data) in opts) w.Write(data);
    }

    static int Login(Tds w, byte[] m)
    {
        int size = BitConverter.ToInt32(m, 8);
        string db = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
        w.Token(0xE3, t => { t.Write((byte)1); t.Str(db == "" ? "master" : db); t.Str("master"); });
        w.Token(0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
        w.Token(0xE3, t => { t.Write((byte)4); t.Str(size.ToString()); t.Str("4096"); });
        w.Token(0xAD, t => { t.Write((byte)1); t.Write([0x74, 0, 0, 4]); t.Str("SQL Server stand-in"); t.Write([16, 0, 0, 0]); });
        w.Done(0xFD, 0, 0);
        return size;
    }

    static void Rpc(Tds w, SqliteConnection db, byte[] m)
    {
        var r = new BinaryReader(new MemoryStream(m));
        r.BaseStream.Position = r.ReadInt32(); // ALL_HEADERS
        int nameLength = r.ReadUInt16();
        string proc = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
        // Only sp_executesql runs, by name or by procedure ID 10; SQL Server also runs its other
        // system procedures and stored procedures, which end in an error here.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) throw new NotSupportedException($"Could not find stored procedure '{proc}'.");
        r.ReadUInt16(); // option flags
        var args = new List<(string, object?)>();
        while (r.BaseStream.Position < m.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte(); // status flags
            args.Add((name, Value(r)));
        }
        Run(w, db, (string)args[0].Item2!, args.Skip(2), true);
    }

    static object? Value(BinaryReader r)
    {
        byte type = r.ReadByte();
        if (type == 0xE7) // NVARCHAR(n), NVARCHAR(MAX) as PLP chunks
        {
            int max = r.ReadUInt16();
            r.ReadBytes(5);
            if (max < 0xFFFF) { int n = r.ReadUInt16(); return n == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(n)); }
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            var s = new MemoryStream();
            for (uint n; (n = r.ReadUInt32()) > 0;) s.Write(r.ReadBytes((int)n));
            return Encoding.Unicode.GetString(s.ToArray());
        }
        r.ReadByte(); // maximum length
        int length = r.ReadByte();
        if (length == 0) return null;
        // Parameters other than nvarchar, integers, bit, real/float and (small)datetime, such as
        // decimal, varbinary, uniqueidentifier or datetime2, end the request with an error in this
        // stub, where SQL Server accepts them.
        return type switch
        {
            0x26 => length switch { 1 => r.ReadByte(), 2 => r.ReadInt16(), 4 => r.ReadInt32(), _ => r.ReadInt64() }, // INTN
            0x68 => r.ReadByte() != 0, // BITN
            0x6D => length == 4 ? r.ReadSingle() : r.ReadDouble(), // FLTN
            0x6F => length == 4 ? Epoch.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16()) : Epoch.AddDays(r.ReadInt32()).AddTicks(r.ReadUInt32() * 100000L / 3), // DATETIMN
            _ => throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported by the stand-in."),
        };
    }

    // Result columns typed by their declared type: INT -> int, BIT -> bit, DATETIME -> datetime, the rest nvarchar
    // (nvarchar(4000), or nvarchar(max) when a value is longer); each result set is read whole before it is written.
    static void Run(Tds w, SqliteConnection db, string sql, IEnumerable<(string, object?)> args, bool rpc)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = Top.Replace(sql, "SELECT $2 LIMIT $1");
        foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        using var r = cmd.ExecuteReader();
        do
        {
            if (r.FieldCount == 0) continue;
            // A column declared as anything else, such as REAL or DECIMAL, is sent as nvarchar
            // text, unlike SQL Server, which describes each column with its own type.
            var kinds = Enumerable.Range(0, r.FieldCount).Select(i => r.GetDataTypeName(i).ToUpperInvariant() switch
            {
                "INT" or "INTEGER" => 'i', "BIT" => 'b', "DATETIME" => 'd', _ => 's',
            }).ToArray();
            var rows = new List<object?[]>();
            while (r.Read())
                rows.Add(kinds.Select((k, i) => r.IsDBNull(i) ? null : k switch
                {
                    'i' => r.GetInt32(i), 'b' => r.GetBoolean(i), 'd' => r.GetDateTime(i), _ => (object)r.GetString(i),
                }).ToArray());
            for (int i = 0; i < kinds.Length; i++) if (rows.Any(row => row[i] is string { Length: > 4000 })) kinds[i] = 'm';
            w.Write((byte)0x81); // COLMETADATA
            w.Write((ushort)kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                w.Write(0); // user type
                w.Write((ushort)1); // nullable
                if (kinds[i] == 'i') w.Write([0x26, 4]);
                else if (kinds[i] == 'b') w.Write([0x68, 1]);
                else if (kinds[i] == 'd') w.Write([0x6F, 8]);
                else { w.Write((byte)0xE7); w.Write((ushort)(kinds[i] == 'm' ? 0xFFFF : 8000)); w.Write(Collation); }
                w.Str(r.GetName(i));
            }
            foreach (var row in rows)
            {
                w.Write((byte)0xD1); // ROW
                for (int i = 0; i < kinds.Length; i++) w.Value(kinds[i], row[i]);
            }
            w.Done(rpc ? (byte)0xFF : (byte)0xFD, 0x11, rows.Count); // more, count
        } while (r.NextResult());
        if (rpc) { w.Write((byte)0x79); w.Write(0); } // RETURNSTATUS 0
        w.Done(rpc ? (byte)0xFE : (byte)0xFD, (ushort)(r.RecordsAffected >= 0 ? 0x10 : 0), Math.Max(r.RecordsAffected, 0));
    }

    sealed class Tds() : BinaryWriter(new MemoryStream())
    {
        public byte[] ToArray() => ((MemoryStream)BaseStream).ToArray();

        public void Str(string s, bool wide = false)
        {
            if (wide) Write((ushort)s.Length); else Write((byte)s.Length);
            Write(Encoding.Unicode.GetBytes(s));
        }

        public void Token(byte token, Action<Tds> body)
        {
            var t = new Tds();
            body(t);
            Write(token);
            Write((ushort)t.BaseStream.Length);
            Write(t.ToArray());
        }

        public void Done(byte token, ushort status, long count) { Write(token); Write(status); Write((ushort)0); Write(count); }

        public void Value(char kind, object? v)
        {
            if (kind == 'i') { Write((byte)(v == null ? 0 : 4)); if (v != null) Write((int)v); }
            else if (kind == 'b') { Write((byte)(v == null ? 0 : 1)); if (v != null) Write((bool)v); }
            else if (kind == 'd')
            {
                Write((byte)(v == null ? 0 : 8));
                if (v is DateTime d) { Write((d.Date - Epoch).Days); Write((uint)(d.TimeOfDay.Ticks * 3 / 100000)); }
            }
            else if (kind == 's') { var b = v == null ? null : Encoding.Unicode.GetBytes((string)v); Write((ushort)(b?.Length ?? 0xFFFF)); Write(b ?? []); }
            else
            {
                var b = v == null ? null : Encoding.Unicode.GetBytes((string)v);
                Write(b == null ? ulong.MaxValue : (ulong)b.Length);
                if (b is { Length: > 0 }) { Write(b.Length); Write(b); }
                if (b != null) Write(0); // PLP terminator
            }
        }
    }
}
