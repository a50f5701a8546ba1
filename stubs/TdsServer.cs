// Stand-in for SQL Server's network side: a TDS 7.x server on 127.0.0.1 for the requests that SqlClient and
// Entity Framework send (PRELOGIN without encryption, LOGIN7, SQL batches, sp_executesql, transaction requests).
// Each connection gets a TSqlSession on PostgreSQL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class TdsServer
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly string connectionString;

    public TdsServer(string connectionString)
    {
        this.connectionString = connectionString;
    }

    public void Listen(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    void Serve(TcpClient client)
    {
        TSqlSession session = null;
        try
        {
            using (client)
            {
                Stream stream = client.GetStream();
                while (Read(stream, out byte type, out bool reset, out byte[] message))
                {
                    var output = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    if (reset)
                    {
                        // A reset only rolls back an open transaction. SQL Server also resets the
                        // session's other state, such as SET options and temporary tables.
                        session?.RollbackOpenTransaction();
                    }
                    switch (type)
                    {
                        case 0x12:
                            PreLogin(output);
                            break;
                        case 0x10:
                            session = new TSqlSession(connectionString);
                            Login(message, output);
                            break;
                        case 0x01:
                            Batch(session, message, output);
                            break;
                        case 0x03:
                            Rpc(session, message, output);
                            break;
                        case 0x0E:
                            TransactionRequest(session, message, output);
                            break;
                        case 0x06:
                            Done(output, 0xFD, 0x20, -1);
                            break;
                        default:
                            throw new InvalidDataException("TDS message type " + type + " is not handled");
                    }
                    Write(stream, ((MemoryStream)output.BaseStream).ToArray());
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("connection closed: " + e.Message);
        }
        finally
        {
            session?.Dispose();
        }
    }

    static bool Read(Stream stream, out byte type, out bool reset, out byte[] message)
    {
        var body = new MemoryStream();
        type = 0;
        reset = false;
        byte status;
        do
        {
            byte[] header = ReadExactly(stream, 8);
            if (header == null)
            {
                message = null;
                return false;
            }
            type = header[0];
            status = header[1];
            reset |= (status & 0x18) != 0;
            int length = header[2] << 8 | header[3];
            body.Write(ReadExactly(stream, length - 8));
        }
        while ((status & 0x01) == 0);
        message = body.ToArray();
        return true;
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        var buffer = new byte[count];
        for (int read = 0; read < count;)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0)
            {
                return null;
            }
            read += n;
        }
        return buffer;
    }

    static void Write(Stream stream, byte[] data)
    {
        int offset = 0;
        byte packet = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length == data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 });
            stream.Write(data, offset, length);
            offset += length;
        }
        while (offset < data.Length);
    }

    static void PreLogin(BinaryWriter output)
    {
        // VERSION, ENCRYPTION (not supported), then the terminator
        output.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 0x02 });
    }

    static void Login(byte[] login, BinaryWriter output)
    {
        EnvChange(output, 1, w => { BVarChar(w, "drawsim"); BVarChar(w, "master"); });
        EnvChange(output, 7, w => { w.Write((byte)Collation.Length); w.Write(Collation); w.Write((byte)0); });
        // The packet size is reported as 4096 for both the new and the old value, and a size the
        // client asks for in LOGIN7 is ignored. SQL Server can agree to the client's size.
        EnvChange(output, 4, w => { BVarChar(w, PacketSize.ToString()); BVarChar(w, PacketSize.ToString()); });
        string server = "Microsoft SQL Server";
        output.Write((byte)0xAD);
        output.Write((ushort)(1 + 4 + 1 + server.Length * 2 + 4));
        output.Write((byte)1);
        // Only bytes 4 to 7 of the LOGIN7 message, its TDS version, are used, and they are sent
        // back in reverse byte order. User name, password and requested database are never read,
        // so every login succeeds, unlike SQL Server, which checks them.
        output.Write(new[] { login[7], login[6], login[5], login[4] });
        BVarChar(output, server);
        output.Write(new byte[] { 11, 0, 0x0B, 0xB8 });
        Done(output, 0xFD, 0, -1);
    }

    static void EnvChange(BinaryWriter output, byte type, Action<BinaryWriter> values)
    {
        var body = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        body.Write(type);
        values(body);
        byte[] bytes = ((MemoryStream)body.BaseStream).ToArray();
        output.Write((byte)0xE3);
        output.Write((ushort)bytes.Length);
        output.Write(bytes);
    }

    static void BVarChar(BinaryWriter output, string text)
    {
        output.Write((byte)text.Length);
        output.Write(Encoding.Unicode.GetBytes(text));
    }

    static void Done(BinaryWriter output, byte token, ushort status, long count)
    {
        output.Write(token);
        output.Write((ushort)(status | (count >= 0 ? 0x10 : 0)));
        output.Write((ushort)0);
        output.Write(Math.Max(count, 0));
    }

    static int SkipHeaders(byte[] message)
    {
        return BitConverter.ToInt32(message, 0);
    }

    static void Batch(TSqlSession session, byte[] message, BinaryWriter output)
    {
        int start = SkipHeaders(message);
        Execute(session, Encoding.Unicode.GetString(message, start, message.Length - start), new Dictionary<string, object>(), output, 0xFD);
        Done(output, 0xFD, 0, -1);
    }

    static void Rpc(TSqlSession session, byte[] message, BinaryWriter output)
    {
        var input = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
        input.BaseStream.Position = SkipHeaders(message);
        ushort nameLength = input.ReadUInt16();
        if (nameLength != 0xFFFF || input.ReadUInt16() != 10)
        {
            throw new InvalidDataException("only sp_executesql is handled");
        }
        input.ReadUInt16();
        var values = new List<KeyValuePair<string, object>>();
        while (input.BaseStream.Position < message.Length)
        {
            string name = new string(input.ReadChars(input.ReadByte()));
            // Each parameter's status byte is skipped, so OUTPUT parameters get no value back. SQL
            // Server returns them after the call.
            input.ReadByte();
            values.Add(new KeyValuePair<string, object>(name, ReadValue(input)));
        }
        var parameters = values.Skip(2).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
        if (Execute(session, (string)values[0].Value, parameters, output, 0xFF))
        {
            output.Write((byte)0x79);
            output.Write(0);
        }
        Done(output, 0xFE, 0, -1);
    }

    // Runs the batch and writes its results; an error becomes an ERROR token. Returns false after an error.
    static bool Execute(TSqlSession session, string sql, Dictionary<string, object> parameters, BinaryWriter output, byte doneToken)
    {
        try
        {
            session.Execute(sql, parameters, result =>
            {
                if (result.Names != null)
                {
                    WriteResult(output, result);
                }
                Done(output, doneToken, 0x01, result.Count);
            });
            return true;
        }
        catch (TSqlError e)
        {
            session.RollbackOpenTransaction();
            Console.WriteLine("error: " + e.Message);
            var body = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            body.Write(50000);
            body.Write((byte)1);
            body.Write((byte)16);
            body.Write((ushort)e.Message.Length);
            body.Write(Encoding.Unicode.GetBytes(e.Message));
            BVarChar(body, "stand-in");
            BVarChar(body, "");
            body.Write(1);
            byte[] bytes = ((MemoryStream)body.BaseStream).ToArray();
            output.Write((byte)0xAA);
            output.Write((ushort)bytes.Length);
            output.Write(bytes);
            Done(output, doneToken, 0x03, -1);
            return false;
        }
    }

    static void TransactionRequest(TSqlSession session, byte[] message, BinaryWriter output)
    {
        ushort request = BitConverter.ToUInt16(message, SkipHeaders(message));
        byte[] descriptor = BitConverter.GetBytes(1L);
        switch (request)
        {
            case 5:
                session.Transaction("BEGIN");
                // The transaction descriptor is always 1, and the request's isolation level and
                // name are not read. SQL Server hands out a descriptor for each transaction.
                EnvChange(output, 8, w => { w.Write((byte)8); w.Write(descriptor); w.Write((byte)0); });
                break;
            case 7:
                session.Transaction("COMMIT");
                EnvChange(output, 9, w => { w.Write((byte)0); w.Write((byte)8); w.Write(descriptor); });
                break;
            case 8:
                session.Transaction("ROLLBACK");
                EnvChange(output, 10, w => { w.Write((byte)0); w.Write((byte)8); w.Write(descriptor); });
                break;
            default:
                throw new InvalidDataException("transaction request " + request + " is not handled");
        }
        Done(output, 0xFD, 0, -1);
    }

    static object ReadValue(BinaryReader input)
    {
        byte type = input.ReadByte();
        switch (type)
        {
            case 0x26:
            case 0x68:
            case 0x6D:
            case 0x6F:
                input.ReadByte();
                byte length = input.ReadByte();
                byte[] data = input.ReadBytes(length);
                if (length == 0)
                {
                    return DBNull.Value;
                }
                if (type == 0x68)
                {
                    return data[0] != 0;
                }
                if (type == 0x6D)
                {
                    return length == 4 ? BitConverter.ToSingle(data) : BitConverter.ToDouble(data);
                }
                if (type == 0x6F)
                {
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(data)).AddMilliseconds(BitConverter.ToUInt32(data, 4) * 10 / 3.0);
                }
                return length == 1 ? data[0] : length == 2 ? BitConverter.ToInt16(data) : length == 4 ? BitConverter.ToInt32(data) : (object)BitConverter.ToInt64(data);
            case 0xE7:
            case 0xA7:
                ushort maxLength = input.ReadUInt16();
                input.ReadBytes(5);
                // Non-Unicode text is decoded as Latin-1 whatever collation the client sent. SQL
                // Server uses the collation's code page.
                Encoding encoding = type == 0xE7 ? Encoding.Unicode : Encoding.Latin1;
                if (maxLength != 0xFFFF)
                {
                    ushort size = input.ReadUInt16();
                    return size == 0xFFFF ? DBNull.Value : encoding.GetString(input.ReadBytes(size));
                }
                if (input.ReadUInt64() == ulong.MaxValue)
                {
                    return DBNull.Value;
                }
                var text = new MemoryStream();
                for (int chunk = input.ReadInt32(); chunk > 0; chunk = input.ReadInt32())
                {
                    text.Write(input.ReadBytes(chunk));
                }
                return encoding.GetString(text.ToArray());
            default:
                throw new InvalidDataException("parameter type 0x" + type.ToString("X2") + " is not handled");
        }
    }

    static void WriteResult(BinaryWriter output, TSqlResult result)
    {
        output.Write((byte)0x81);
        output.Write((ushort)result.Names.Length);
        for (int i = 0; i < result.Names.Length; i++)
        {
            output.Write(0);
            output.Write((ushort)0x0009);
            Type type = result.Types[i];
            if (type == typeof(string))
            {
                output.Write((byte)0xE7);
                output.Write((ushort)0xFFFF);
                output.Write(Collation);
            }
            else
            {
                output.Write(type == typeof(bool) ? (byte)0x68 : type == typeof(double) || type == typeof(float) ? (byte)0x6D : type == typeof(DateTime) ? (byte)0x6F : (byte)0x26);
                output.Write((byte)(type == typeof(bool) ? 1 : type == typeof(int) || type == typeof(float) ? 4 : type == typeof(short) ? 2 : 8));
            }
            BVarChar(output, result.Names[i]);
        }
        foreach (object[] row in result.Rows)
        {
            output.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object value = row[i];
                if (result.Types[i] == typeof(string))
                {
                    if (value is DBNull)
                    {
                        output.Write(ulong.MaxValue);
                        continue;
                    }
                    byte[] text = Encoding.Unicode.GetBytes((string)value);
                    output.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        output.Write(text.Length);
                        output.Write(text);
                    }
                    output.Write(0);
                    continue;
                }
                // A value of any type not listed, such as a decimal, goes out as an 8-byte
                // integer, so a fraction is lost. SQL Server sends the column's own type.
                byte[] data = value switch
                {
                    DBNull => new byte[0],
                    bool b => new[] { (byte)(b ? 1 : 0) },
                    double d => BitConverter.GetBytes(d),
                    float f => BitConverter.GetBytes(f),
                    short s => BitConverter.GetBytes(s),
                    int n => BitConverter.GetBytes(n),
                    DateTime t => BitConverter.GetBytes((int)(t.Date - new DateTime(1900, 1, 1)).TotalDays).Concat(BitConverter.GetBytes((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3))).ToArray(),
                    _ => BitConverter.GetBytes(Convert.ToInt64(value))
                };
                output.Write((byte)data.Length);
                output.Write(data);
            }
        }
    }
}
