// Stand-in for SQL Server, which can't be had here. A small TDS listener on loopback that speaks
// as much of the protocol as System.Data.SqlClient uses to call stored procedures: pre-login
// without encryption, any login, RPC calls, and replies with result sets, row counts, a return
// status and errors. The procedures come from the project's schema file (Database.cs).
// Usage: SqlServer <schema file> <port>
using System.Net;
using System.Net.Sockets;
using System.Text;

// Loads the stored procedures from the schema file named by the first argument, then listens on
// the loopback port named by the second and serves each connection on its own background thread,
// all sharing one Database. A session reads a whole request message, builds the reply in a
// TdsWriter and sends it split into packets.
var database = new Database(args[0]);
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[1]);
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() => new TdsSession(client.GetStream(), database).Run()) { IsBackground = true }.Start();
}

/// <summary>One client connection: reads request messages and answers each.</summary>
class TdsSession(NetworkStream stream, Database database)
{
    const byte Reply = 0x04;
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];

    public void Run()
    {
        try
        {
            while (true)
            {
                (byte type, byte[] data) = ReadMessage();
                var reply = new TdsWriter();
                switch (type)
                {
                    case 0x12: PreLogin(reply); break;
                    // Any login is accepted and the login data is not read, unlike SQL Server,
                    // which checks the credentials.
                    case 0x10: Login(reply); break;
                    case 0x03: Rpc(new TdsReader(data), reply); break;
                    case 0x06: reply.Done(0xFD, 0x0020, 0, 0); break;
                    default: Error(reply, "Requests of type " + type + " are not supported."); break;
                }
                Send(reply.ToArray());
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        finally { stream.Dispose(); }
    }

    (byte, byte[]) ReadMessage()
    {
        var data = new MemoryStream();
        byte[] header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            data.Write(body);
        } while ((header[1] & 0x01) == 0);
        return (header[0], data.ToArray());
    }

    void Send(byte[] message)
    {
        const int chunk = 4096 - 8;
        byte packet = 1;
        for (int offset = 0; offset < message.Length || offset == 0; offset += chunk, packet++)
        {
            int length = Math.Min(chunk, message.Length - offset);
            bool last = offset + length >= message.Length;
            byte[] header = [Reply, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet, 0];
            stream.Write(header);
            stream.Write(message, offset, length);
            if (last) break;
        }
    }

    static void PreLogin(TdsWriter reply)
    {
        // Options: version, encryption (not supported), instance (ok), MARS (off), then the data.
        byte[] options = [0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF];
        reply.Bytes(options);
        reply.Bytes([16, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00]);
    }

    static void Login(TdsWriter reply)
    {
        reply.Token(0xE3, w => { w.U8(1); w.BVarChar("BelroVik"); w.BVarChar(""); });
        reply.Token(0xE3, w => { w.U8(7); w.U8((byte)Collation.Length); w.Bytes(Collation); w.U8(0); });
        reply.Token(0xAD, w =>
        {
            w.U8(1);
            w.Bytes([0x74, 0x00, 0x00, 0x04]);
            w.BVarChar("SQL Server stand-in");
            w.Bytes([16, 0, 0, 0]);
        });
        reply.Done(0xFD, 0, 0, 0);
    }

    void Rpc(TdsReader request, TdsWriter reply)
    {
        try
        {
            request.Skip((int)request.U32() - 4);
            int nameLength = request.U16();
            string name = nameLength == 0xFFFF ? "sp_" + request.U16() : request.Text(nameLength * 2, Encoding.Unicode);
            request.U16();
            var arguments = new Dictionary<string, object>();
            while (!request.AtEnd)
            {
                string parameter = request.Text(request.U8() * 2, Encoding.Unicode).TrimStart('@');
                bool useDefault = (request.U8() & 0x02) != 0;
                object value = request.Value();
                if (!useDefault) arguments[parameter] = value;
            }
            (List<ResultSet> results, int affected) = database.Execute(name, arguments);
            foreach (ResultSet set in results)
            {
                WriteResultSet(reply, set);
                reply.Done(0xFF, 0x0011, 0xC1, set.Rows.Count);
            }
            if (affected >= 0) reply.Done(0xFF, 0x0011, 0xC3, affected);
            // The return status is always zero, unlike SQL Server, which sends the value the
            // procedure returned.
            reply.U8(0x79);
            reply.U32(0);
            reply.Done(0xFE, 0, 0xE0, 0);
        }
        catch (Exception e) when (e is SqlError or NotSupportedException)
        {
            Error(reply, e.Message);
        }
    }

    static void Error(TdsWriter reply, string message)
    {
        reply.Token(0xAA, w =>
        {
            // Every error goes back with the same number, state and severity, whatever failed,
            // unlike SQL Server, which sends a number for each kind of error.
            w.U32(50000);
            w.U8(1);
            w.U8(16);
            w.U16((ushort)message.Length);
            w.Bytes(Encoding.Unicode.GetBytes(message));
            w.BVarChar("BelroVik");
            w.BVarChar("");
            w.U32(1);
        });
        reply.Done(0xFE, 0x0002, 0xE0, 0);
    }

    /// <summary>
    /// Column types follow the values: whole numbers as int (bigint when one does not fit),
    /// reals as float, blobs as varbinary, everything else as nvarchar.
    /// </summary>
    static void WriteResultSet(TdsWriter reply, ResultSet set)
    {
        // SQL Server describes each column by its declared type; here the type is chosen from the
        // values, so a column whose values are all null goes out as nvarchar.
        var types = new byte[set.Names.Length];
        reply.U8(0x81);
        reply.U16((ushort)set.Names.Length);
        for (int c = 0; c < set.Names.Length; c++)
        {
            var values = set.Rows.Select(r => r[c]).Where(v => v is not DBNull).ToList();
            types[c] = values.Count == 0 ? (byte)0xE7
                : values.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue) ? (byte)4
                : values.All(v => v is long) ? (byte)8
                : values.All(v => v is double) ? (byte)0x6D
                : values.All(v => v is byte[]) ? (byte)0xA5 : (byte)0xE7;
            reply.U32(0);
            reply.U16(0x0001);
            switch (types[c])
            {
                case 4: case 8: reply.U8(0x26); reply.U8(types[c]); break;
                case 0x6D: reply.U8(0x6D); reply.U8(8); break;
                case 0xA5: reply.U8(0xA5); reply.U16(8000); break;
                default: reply.U8(0xE7); reply.U16(8000); reply.Bytes(Collation); break;
            }
            reply.BVarChar(set.Names[c]);
        }
        foreach (object[] row in set.Rows)
        {
            reply.U8(0xD1);
            for (int c = 0; c < row.Length; c++)
            {
                object value = row[c];
                bool isNull = value is DBNull;
                switch (types[c])
                {
                    case 4: reply.U8((byte)(isNull ? 0 : 4)); if (!isNull) reply.U32((uint)(int)(long)value); break;
                    case 8: reply.U8((byte)(isNull ? 0 : 8)); if (!isNull) reply.Bytes(BitConverter.GetBytes((long)value)); break;
                    case 0x6D: reply.U8((byte)(isNull ? 0 : 8)); if (!isNull) reply.Bytes(BitConverter.GetBytes((double)value)); break;
                    default:
                        byte[] bytes = isNull ? null : value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                        reply.U16(isNull ? (ushort)0xFFFF : (ushort)bytes.Length);
                        if (!isNull) reply.Bytes(bytes);
                        break;
                }
            }
        }
    }
}

class TdsWriter
{
    readonly MemoryStream buffer = new();
    public void U8(byte value) => buffer.WriteByte(value);
    public void U16(ushort value) => buffer.Write(BitConverter.GetBytes(value));
    public void U32(uint value) => buffer.Write(BitConverter.GetBytes(value));
    public void Bytes(byte[] value) => buffer.Write(value);
    public void BVarChar(string value) { U8((byte)value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }
    public byte[] ToArray() => buffer.ToArray();

    /// <summary>A token whose body is preceded by its length in two bytes.</summary>
    public void Token(byte type, Action<TdsWriter> body)
    {
        var inner = new TdsWriter();
        body(inner);
        byte[] bytes = inner.ToArray();
        U8(type);
        U16((ushort)bytes.Length);
        Bytes(bytes);
    }

    public void Done(byte token, ushort status, ushort command, long rows)
    {
        U8(token);
        U16(status);
        U16(command);
        Bytes(BitConverter.GetBytes(rows));
    }
}

class TdsReader(byte[] data)
{
    int position;
    public bool AtEnd => position >= data.Length;
    public void Skip(int count) => position += count;
    public byte U8() => data[position++];
    public ushort U16() { position += 2; return BitConverter.ToUInt16(data, position - 2); }
    public uint U32() { position += 4; return BitConverter.ToUInt32(data, position - 4); }
    byte[] Take(int count) { position += count; return data[(position - count)..position]; }
    public string Text(int bytes, Encoding encoding) => encoding.GetString(Take(bytes));

    /// <summary>Reads a parameter's type information and value; null for a null value.</summary>
    public object Value()
    {
        byte type = U8();
        switch (type)
        {
            case 0x26: case 0x24: case 0x6F: case 0x6D: case 0x68:
            {
                U8();
                byte length = U8();
                if (length == 0) return null;
                byte[] bytes = Take(length);
                return type switch
                {
                    0x26 => length switch { 1 => bytes[0], 2 => BitConverter.ToInt16(bytes), 4 => BitConverter.ToInt32(bytes), _ => BitConverter.ToInt64(bytes) },
                    0x24 => new Guid(bytes).ToString(),
                    0x6D => length == 4 ? BitConverter.ToSingle(bytes) : BitConverter.ToDouble(bytes),
                    0x68 => bytes[0] != 0,
                    _ => length == 4
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes)).AddMinutes(BitConverter.ToUInt16(bytes, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) * 10 / 3.0)),
                };
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
            {
                Encoding encoding = type is 0xE7 or 0xEF ? Encoding.Unicode : Encoding.Latin1;
                ushort maxLength = U16();
                Skip(5);
                if (maxLength != 0xFFFF)
                {
                    ushort length = U16();
                    return length == 0xFFFF ? null : Text(length, encoding);
                }
                if (BitConverter.ToUInt64(Take(8)) == ulong.MaxValue) return null;
                var text = new MemoryStream();
                for (uint chunk = U32(); chunk != 0; chunk = U32()) text.Write(Take((int)chunk));
                return encoding.GetString(text.ToArray());
            }
            default:
                throw new NotSupportedException("Parameters of TDS type 0x" + type.ToString("X2") + " are not supported.");
        }
    }
}
