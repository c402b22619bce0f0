// Stand-in for SQL Server, which can't run on these machines: it speaks the part of the TDS
// protocol that System.Data.SqlClient uses (pre-login without encryption, login, SQL batches,
// RPC calls with table-valued and output parameters) and hands each statement and procedure
// call to a MariaDB database, the back store (schema, procedures and seed in pos.sql).
// Usage: SqlServer [port] [back store connection string]
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
string backstore = args.Length > 1 ? args[1] : "Server=127.0.0.1;Port=3307;User ID=root;Database=pos;AllowUserVariables=true;ConvertZeroDateTime=true";
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on port " + port);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Session(client, backstore).Run()) { IsBackground = true }.Start();
}

class Param
{
    public string Name;
    public byte Status;
    public byte Type;
    public int Len;
    public object Value;
    public string TypeName;
    public List<object[]> Rows;
}

class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient tcp;
    readonly Stream net;
    readonly MySqlConnection db;
    readonly MemoryStream o = new MemoryStream();
    readonly BinaryWriter w;

    public Session(TcpClient client, string backstore)
    {
        tcp = client;
        net = client.GetStream();
        db = new MySqlConnection(backstore);
        w = new BinaryWriter(o, Encoding.Unicode);
    }

    public void Run()
    {
        try
        {
            using (tcp)
            using (db)
            {
                db.Open();
                while (true)
                {
                    byte type;
                    byte[] msg = ReadMessage(out type);
                    if (msg == null) return;
                    var r = new BinaryReader(new MemoryStream(msg), Encoding.Unicode);
                    if (type == 0x12) PreLogin();
                    else if (type == 0x10) Login();
                    else if (type == 0x01) Batch(r);
                    else if (type == 0x03) Rpc(r);
                    else if (type == 0x06) Done(0xFD, 0x20, 0, 0);
                    Flush();
                }
            }
        }
        catch (Exception e) when (e is IOException || e is EndOfStreamException || e is SocketException)
        {
        }
    }

    byte[] ReadMessage(out byte type)
    {
        var msg = new MemoryStream();
        var head = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadFull(head)) return null;
            type = head[0];
            var body = new byte[(head[2] << 8 | head[3]) - 8];
            if (!ReadFull(body)) return null;
            msg.Write(body);
            if ((head[1] & 1) != 0) return msg.ToArray();
        }
    }

    bool ReadFull(byte[] buf)
    {
        for (int n = 0; n < buf.Length;)
        {
            int k = net.Read(buf, n, buf.Length - n);
            if (k == 0) return false;
            n += k;
        }
        return true;
    }

    void Flush()
    {
        byte[] data = o.ToArray();
        o.SetLength(0);
        int id = 1;
        for (int at = 0; at == 0 || at < data.Length; id++)
        {
            int n = Math.Min(4088, data.Length - at);
            int len = n + 8;
            net.Write(new byte[] { 0x04, (byte)(at + n >= data.Length ? 1 : 0), (byte)(len >> 8), (byte)len, 0, 0, (byte)id, 0 });
            net.Write(data, at, n);
            at += n;
            if (n == 0) break;
        }
    }

    void PreLogin()
    {
        // options: version, encryption (not supported), instance, thread id, MARS
        byte[][] opts = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.Write((byte)i);
            w.Write((byte)(off >> 8)); w.Write((byte)off);
            w.Write((byte)0); w.Write((byte)opts[i].Length);
            off += opts[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var opt in opts) w.Write(opt);
    }

    /// <summary>
    /// Any login succeeds, because the login record is never read, so user name and password go
    /// unchecked, unlike SQL Server, which rejects bad credentials. The database reported is always
    /// the back store's own.
    /// </summary>
    void Login()
    {
        EnvChange(1, BVarChar(db.Database), BVarChar("master"));
        EnvChange(7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        byte[] prog = BVarChar("SQL Server stand-in");
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + prog.Length + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 });
        w.Write(prog);
        w.Write(new byte[] { 11, 0, 0, 0 });
        Done(0xFD, 0, 0, 0);
    }

    void EnvChange(byte type, byte[] now, byte[] old)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + now.Length + old.Length));
        w.Write(type);
        w.Write(now);
        w.Write(old);
    }

    static byte[] BVarChar(string s)
    {
        return new byte[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
    }

    void Done(byte token, ushort status, ushort cmd, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write(cmd);
        w.Write(count);
    }

    static void SkipHeaders(BinaryReader r)
    {
        r.BaseStream.Position = r.ReadUInt32();
    }

    void Batch(BinaryReader r)
    {
        SkipHeaders(r);
        var bytes = r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));
        // The batch text goes to MariaDB as it is, with no translation, so a statement runs only
        // if MariaDB accepts it, whereas SQL Server would run it as T-SQL.
        Execute(Encoding.Unicode.GetString(bytes), new List<Param>(), 0xFD);
    }

    void Rpc(BinaryReader r)
    {
        SkipHeaders(r);
        int nameLen = r.ReadUInt16();
        string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "") : new string(r.ReadChars(nameLen));
        r.ReadUInt16();
        var ps = new List<Param>();
        while (r.BaseStream.Position < r.BaseStream.Length)
            ps.Add(ReadParam(r));
        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var missing = ps.Skip(2).FirstOrDefault(p => (p.Status & 2) != 0);
            if (missing != null)
                Error(8178, "The parameterized query '(" + ps[1].Value + ")' expects the parameter '" + missing.Name + "', which was not supplied.", 0xFE);
            else
                Execute(ps[0].Value.ToString(), ps.Skip(2).ToList(), 0xFE);
        }
        else
            CallProc(proc.Split('.').Last().Trim('[', ']'), ps);
    }

    Param ReadParam(BinaryReader r)
    {
        var p = new Param { Name = new string(r.ReadChars(r.ReadByte())), Status = r.ReadByte() };
        ReadTypeInfo(r, p);
        if (p.Type != 0xF3)
        {
            p.Value = ReadValue(r, p.Type, p.Len);
            return p;
        }
        new string(r.ReadChars(r.ReadByte()));
        new string(r.ReadChars(r.ReadByte()));
        p.TypeName = new string(r.ReadChars(r.ReadByte()));
        int count = r.ReadUInt16();
        var cols = new List<Param>();
        for (int i = 0; count != 0xFFFF && i < count; i++)
        {
            r.ReadUInt32();
            var c = new Param { Status = (byte)(r.ReadUInt16() >> 8) };
            ReadTypeInfo(r, c);
            r.ReadChars(r.ReadByte());
            cols.Add(c);
        }
        for (byte t; (t = r.ReadByte()) != 0;)
            r.ReadBytes(r.ReadUInt16() * (t == 0x10 ? 3 : 2));
        p.Rows = new List<object[]>();
        while (r.ReadByte() == 1)
            p.Rows.Add(cols.Select(c => (c.Status & 2) != 0 ? DBNull.Value : ReadValue(r, c.Type, c.Len)).ToArray());
        return p;
    }

    static void ReadTypeInfo(BinaryReader r, Param p)
    {
        p.Type = r.ReadByte();
        switch (p.Type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
                p.Len = r.ReadByte();
                break;
            case 0x6A: case 0x6C:
                p.Len = r.ReadByte();
                r.ReadByte();
                p.Len |= r.ReadByte() << 8;
                break;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                p.Len = r.ReadUInt16();
                r.ReadBytes(5);
                break;
            case 0xA5: case 0xAD:
                p.Len = r.ReadUInt16();
                break;
            case 0xF3:
                break;
            default:
                throw new NotSupportedException("TDS type 0x" + p.Type.ToString("X2"));
        }
    }

    static object ReadValue(BinaryReader r, byte type, int len)
    {
        if (type >= 0xA5)
        {
            byte[] b = len == 0xFFFF ? ReadPlp(r) : ReadShortBytes(r);
            if (b == null) return DBNull.Value;
            if (type == 0xA5 || type == 0xAD) return b;
            return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
        }
        int n = r.ReadByte();
        if (n == 0) return DBNull.Value;
        switch (type)
        {
            case 0x26: return n == 1 ? r.ReadByte() : n == 2 ? r.ReadInt16() : n == 4 ? r.ReadInt32() : r.ReadInt64();
            case 0x68: return r.ReadByte() != 0;
            case 0x6D: return n == 4 ? r.ReadSingle() : r.ReadDouble();
            case 0x6E: return n == 4 ? r.ReadInt32() / 10000m : ((long)r.ReadInt32() << 32 | r.ReadUInt32()) / 10000m;
            case 0x24: return new Guid(r.ReadBytes(16));
            case 0x6F:
                if (n == 4) return new DateTime(1900, 1, 1).AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                return new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() * 10 / 3.0));
            default:
                bool positive = r.ReadByte() == 1;
                var m = r.ReadBytes(n - 1).Concat(new byte[16]).ToArray();
                return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), !positive, (byte)(len >> 8));
        }
    }

    static byte[] ReadShortBytes(BinaryReader r)
    {
        int n = r.ReadUInt16();
        return n == 0xFFFF ? null : r.ReadBytes(n);
    }

    static byte[] ReadPlp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        var b = new MemoryStream();
        for (uint n; (n = r.ReadUInt32()) != 0;)
            b.Write(r.ReadBytes((int)n));
        return b.ToArray();
    }

    void Execute(string sql, List<Param> ps, byte done)
    {
        try
        {
            using var cmd = new MySqlCommand(sql, db);
            foreach (var p in ps)
                cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
            long count = Send(cmd, done == 0xFD ? (byte)0xFD : (byte)0xFF);
            Done(done, 0x10, 0, count);
        }
        catch (MySqlException e)
        {
            // The error number sent is 50000 plus MariaDB's error number, not the number SQL
            // Server would give the same failure.
            Error(50000 + e.Number, e.Message, done);
        }
    }

    void CallProc(string proc, List<Param> ps)
    {
        try
        {
            using var look = new MySqlCommand("select ROUTINE_COMMENT from information_schema.ROUTINES where ROUTINE_SCHEMA=database() and ROUTINE_TYPE='PROCEDURE' and ROUTINE_NAME=@p", db);
            look.Parameters.AddWithValue("@p", proc);
            object comment = look.ExecuteScalar();
            if (comment == null)
            {
                Error(2812, "Could not find stored procedure '" + proc + "'.", 0xFE);
                return;
            }
            // the procedure's comment declares its table-valued parameters: "@name TypeName READONLY, ..."
            var tvpTypes = comment.ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(d => d.Trim().Split(' ')).ToDictionary(d => d[0], d => d[1], StringComparer.OrdinalIgnoreCase);
            // Each table-valued parameter becomes a MariaDB temporary table named after the
            // parameter without its @, which the procedure must read by that name; SQL Server
            // instead passes the table to the procedure as the parameter itself.
            foreach (var p in ps.Where(p => p.Type == 0xF3))
                LoadTable(p, string.IsNullOrEmpty(p.TypeName) ? tvpTypes[p.Name] : p.TypeName);
            look.CommandText = "select PARAMETER_MODE,PARAMETER_NAME from information_schema.PARAMETERS where SPECIFIC_SCHEMA=database() and SPECIFIC_NAME=@p and ROUTINE_TYPE='PROCEDURE' order by ORDINAL_POSITION";
            var decl = new List<(string Mode, string Name)>();
            using (var dr = look.ExecuteReader())
                while (dr.Read()) decl.Add((dr.GetString(0), dr.GetString(1)));
            using var cmd = new MySqlCommand("", db);
            var args = new List<string>();
            string outs = "";
            foreach (var d in decl)
            {
                var p = ps.FirstOrDefault(x => x.Name.TrimStart('@').Equals(d.Name, StringComparison.OrdinalIgnoreCase));
                object v = p == null || (p.Status & 2) != 0 ? DBNull.Value : p.Value;
                cmd.Parameters.AddWithValue("@" + d.Name, v);
                if (d.Mode == "IN")
                    args.Add("@" + d.Name);
                else
                {
                    cmd.CommandText += "SET @out_" + d.Name + "=@" + d.Name + ";";
                    args.Add("@out_" + d.Name);
                    outs += (outs == "" ? "" : ",") + "@out_" + d.Name + " as `" + d.Name + "`";
                }
            }
            cmd.CommandText += "CALL `" + proc + "`(" + string.Join(",", args) + ")";
            long count = Send(cmd, 0xFF);
            // The return status is always 0, unlike SQL Server, which sends the procedure's RETURN
            // value.
            w.Write((byte)0x79);
            w.Write(0);
            if (outs != "")
            {
                using var get = new MySqlCommand("select " + outs, db);
                using var dr = get.ExecuteReader();
                dr.Read();
                for (int i = 0; i < dr.FieldCount; i++)
                {
                    int ord = ps.FindIndex(x => x.Name.TrimStart('@').Equals(dr.GetName(i), StringComparison.OrdinalIgnoreCase));
                    if (ord < 0) continue;
                    char kind = Kind(dr.GetFieldType(i));
                    w.Write((byte)0xAC);
                    w.Write((ushort)ord);
                    w.Write(BVarChar(ps[ord].Name));
                    w.Write((byte)1);
                    w.Write(0);
                    w.Write((ushort)1);
                    WriteType(kind);
                    WriteValue(kind, dr.GetValue(i));
                }
            }
            Done(0xFE, 0x10, 0, count);
        }
        catch (MySqlException e)
        {
            Error(50000 + e.Number, e.Message, 0xFE);
        }
    }

    void LoadTable(Param p, string type)
    {
        string name = "`" + p.Name.TrimStart('@') + "`";
        using var cmd = new MySqlCommand("DROP TEMPORARY TABLE IF EXISTS " + name + ";CREATE TEMPORARY TABLE " + name + " LIKE `" + type.Split('.').Last().Trim('[', ']') + "`", db);
        cmd.ExecuteNonQuery();
        foreach (var row in p.Rows ?? new List<object[]>())
        {
            cmd.Parameters.Clear();
            for (int i = 0; i < row.Length; i++)
                cmd.Parameters.AddWithValue("@c" + i, row[i]);
            cmd.CommandText = "INSERT INTO " + name + " VALUES(" + string.Join(",", row.Select((_, i) => "@c" + i)) + ")";
            cmd.ExecuteNonQuery();
        }
    }

    long Send(MySqlCommand cmd, byte done)
    {
        using var r = cmd.ExecuteReader();
        do
        {
            if (r.FieldCount == 0) continue;
            var kinds = Enumerable.Range(0, r.FieldCount).Select(i => Kind(r.GetFieldType(i))).ToArray();
            w.Write((byte)0x81);
            w.Write((ushort)kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                w.Write(0);
                w.Write((ushort)1);
                WriteType(kinds[i]);
                w.Write(BVarChar(r.GetName(i)));
            }
            long rows = 0;
            for (; r.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < kinds.Length; i++)
                    WriteValue(kinds[i], r.GetValue(i));
            }
            Done(done, 0x11, 0xC1, rows);
        } while (r.NextResult());
        return Math.Max(r.RecordsAffected, 0);
    }

    static char Kind(Type t)
    {
        if (t == typeof(bool)) return 'b';
        if (t == typeof(byte) || t == typeof(sbyte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int)) return 'i';
        if (t == typeof(uint) || t == typeof(long) || t == typeof(ulong)) return 'l';
        if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return 'f';
        if (t == typeof(DateTime)) return 'd';
        return 's';
    }

    void WriteType(char kind)
    {
        if (kind == 's')
        {
            // Every string column is described as nvarchar(8000), and WriteValue cuts a longer
            // value at 8000 bytes, where SQL Server sends the column's own type and the whole
            // value.
            w.Write((byte)0xE7);
            w.Write((ushort)8000);
            w.Write(Collation);
            return;
        }
        w.Write(kind == 'b' ? (byte)0x68 : kind == 'f' ? (byte)0x6D : kind == 'd' ? (byte)0x6F : (byte)0x26);
        w.Write(kind == 'b' ? (byte)1 : kind == 'i' ? (byte)4 : (byte)8);
    }

    void WriteValue(char kind, object v)
    {
        if (v is DBNull || v == null)
        {
            if (kind == 's') w.Write((ushort)0xFFFF);
            else w.Write((byte)0);
            return;
        }
        switch (kind)
        {
            case 's':
                byte[] b = Encoding.Unicode.GetBytes(v.ToString());
                w.Write((ushort)Math.Min(b.Length, 8000));
                w.Write(b, 0, Math.Min(b.Length, 8000));
                break;
            case 'b': w.Write((byte)1); w.Write(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
            case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
            case 'l': w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
            case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
            default:
                var t = (DateTime)v - new DateTime(1900, 1, 1);
                w.Write((byte)8);
                w.Write((int)Math.Floor(t.TotalDays));
                w.Write((uint)Math.Round((t.TotalMilliseconds - Math.Floor(t.TotalDays) * 86400000) * 0.3));
                break;
        }
    }

    void Error(int number, string message, byte done)
    {
        byte[] text = Encoding.Unicode.GetBytes(message);
        byte[] server = BVarChar("stand-in");
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + 1 + 4));
        w.Write(number);
        w.Write((byte)1);
        // Every error carries severity 16, whereas SQL Server's severity depends on the error.
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(text);
        w.Write(server);
        w.Write((byte)0);
        w.Write(0);
        Done(done, 0x02, 0, 0);
    }
}
