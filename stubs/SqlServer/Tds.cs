// Part of the SQL Server stand-in (see Program.cs): TDS 7.4 packets and the tokens the server sends.
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    class TdsConnection
    {
        public const int PacketSize = 4096;
        private readonly Stream stream;

        public TdsConnection(Stream stream) { this.stream = stream; }

        /// <summary>Reads packets up to end-of-message; returns null when the client has gone.</summary>
        public byte[] ReadMessage(out byte type, out byte status)
        {
            var message = new MemoryStream();
            type = 0; status = 0;
            var header = new byte[8];
            while (true)
            {
                if (!ReadExactly(header, 8)) return null;
                type = header[0];
                status |= header[1];
                int length = (header[2] << 8) | header[3];
                var body = new byte[length - 8];
                if (!ReadExactly(body, body.Length)) return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        public void Send(byte type, byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int chunk = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + chunk >= payload.Length;
                var packet = new byte[chunk + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((chunk + 8) >> 8);
                packet[3] = (byte)(chunk + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, chunk);
                stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < payload.Length);
            stream.Flush();
        }
    }

    /// <summary>One column of a result: its TDS type, and how its values are written.</summary>
    class Column
    {
        public string Name;
        public byte Type;       // 0x26 INTN, 0x68 BITN, 0x6D FLTN, 0x6A DECIMALN, 0x6F DATETIMEN, 0xE7 NVARCHAR, 0xA5 VARBINARY
        public byte Length;     // INTN 4 or 8
        public byte Precision, Scale;
    }

    /// <summary>Builds the token stream of one reply.</summary>
    class TokenWriter
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter w;

        public TokenWriter() { w = new BinaryWriter(buffer, Encoding.Unicode); }

        public byte[] ToArray() { return buffer.ToArray(); }

        public void BVarChar(string s)
        {
            s = s ?? "";
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        private void UsVarChar(string s)
        {
            w.Write((ushort)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        private void Token(byte token, Action<BinaryWriter> body)
        {
            var inner = new MemoryStream();
            body(new BinaryWriter(inner, Encoding.Unicode));
            w.Write(token);
            w.Write((ushort)inner.Length);
            w.Write(inner.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, b =>
            {
                b.Write(type);
                b.Write((byte)newValue.Length); b.Write(Encoding.Unicode.GetBytes(newValue));
                b.Write((byte)oldValue.Length); b.Write(Encoding.Unicode.GetBytes(oldValue));
            });
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            Token(0xE3, b =>
            {
                b.Write(type);
                b.Write((byte)newValue.Length); b.Write(newValue);
                b.Write((byte)oldValue.Length); b.Write(oldValue);
            });
        }

        public void LoginAck(Version version)
        {
            Token(0xAD, b =>
            {
                b.Write((byte)1);
                b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                const string name = "Microsoft SQL Server";
                b.Write((byte)name.Length); b.Write(Encoding.Unicode.GetBytes(name));
                b.Write((byte)version.Major); b.Write((byte)version.Minor);
                b.Write((byte)(version.Build >> 8)); b.Write((byte)version.Build);
            });
        }

        public void Message(bool error, int number, string text, string server)
        {
            Token(error ? (byte)0xAA : (byte)0xAB, b =>
            {
                b.Write(number);
                // State is always 1, the procedure name is empty and the last field, the line, is
                // always 1 here; SQL Server sends the error's own state and the line of the batch
                // where it occurred.
                b.Write((byte)1);
                b.Write((byte)(error ? 16 : 0));
                b.Write((ushort)text.Length); b.Write(Encoding.Unicode.GetBytes(text));
                b.Write((byte)server.Length); b.Write(Encoding.Unicode.GetBytes(server));
                b.Write((byte)0);
                b.Write(1);
            });
        }

        public void Done(byte token, ushort status, long count, ushort command = 0xC1)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        public void ReturnStatus(int value)
        {
            w.Write((byte)0x79);
            w.Write(value);
        }

        public void ReturnValue(ushort ordinal, string name, object value)
        {
            w.Write((byte)0xAC);
            w.Write(ordinal);
            BVarChar(name);
            w.Write((byte)0x01);
            var column = new Column { Type = 0x26, Length = 4 };
            // The value is always sent as a 4-byte INTN whatever the parameter's declared type,
            // where SQL Server sends the parameter's own type.
            w.Write(0); w.Write((ushort)0);
            TypeInfo(column);
            Value(column, value);
        }

        private void TypeInfo(Column c)
        {
            w.Write(c.Type);
            switch (c.Type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: w.Write(c.Length); break;
                case 0x6A: w.Write((byte)17); w.Write(c.Precision); w.Write(c.Scale); break;
                // Each NVARCHAR and VARBINARY column is declared with a maximum of 8000 bytes
                // whatever its real size, and Value cuts strings to 8000 bytes; SQL Server reports
                // each column's declared length.
                case 0xE7: w.Write((ushort)8000); w.Write(Collation); break;
                case 0xA5: w.Write((ushort)8000); break;
            }
        }

        public void ColumnMetadata(Column[] columns)
        {
            w.Write((byte)0x81);
            w.Write((ushort)columns.Length);
            foreach (var c in columns)
            {
                w.Write(0);
                w.Write((ushort)0x0009); // nullable, updatable unknown
                TypeInfo(c);
                BVarChar(c.Name);
            }
        }

        public void Row(Column[] columns, object[] values)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < columns.Length; i++) Value(columns[i], values[i]);
        }

        private void Value(Column c, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (c.Type)
            {
                case 0x26:
                    if (isNull) { w.Write((byte)0); break; }
                    w.Write(c.Length);
                    if (c.Length == 8) w.Write(Convert.ToInt64(v)); else w.Write(Convert.ToInt32(v));
                    break;
                case 0x68:
                    if (isNull) { w.Write((byte)0); break; }
                    w.Write((byte)1); w.Write((byte)(Convert.ToInt64(v) != 0 ? 1 : 0));
                    break;
                case 0x6D:
                    if (isNull) { w.Write((byte)0); break; }
                    w.Write((byte)8); w.Write(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case 0x6A:
                    if (isNull) { w.Write((byte)0); break; }
                    decimal d = Math.Round(Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture), c.Scale);
                    var scaled = new System.Numerics.BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, c.Scale));
                    var magnitude = new byte[16];
                    var bytes = scaled.ToByteArray();
                    Array.Copy(bytes, magnitude, Math.Min(bytes.Length, 16));
                    w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(magnitude);
                    break;
                case 0x6F:
                    if (isNull) { w.Write((byte)0); break; }
                    DateTime t = v is DateTime dt ? dt : DateTime.Parse(Convert.ToString(v), System.Globalization.CultureInfo.InvariantCulture);
                    var since = t - new DateTime(1900, 1, 1);
                    w.Write((byte)8); w.Write(since.Days); w.Write((uint)Math.Round((since - TimeSpan.FromDays(since.Days)).TotalMilliseconds * 0.3));
                    break;
                case 0xE7:
                    if (isNull) { w.Write((ushort)0xFFFF); break; }
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    if (text.Length > 8000) Array.Resize(ref text, 8000);
                    w.Write((ushort)text.Length); w.Write(text);
                    break;
                case 0xA5:
                    if (isNull) { w.Write((ushort)0xFFFF); break; }
                    var blob = (byte[])v;
                    w.Write((ushort)blob.Length); w.Write(blob);
                    break;
            }
        }
    }
}
