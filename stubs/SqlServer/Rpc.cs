// Part of the SQL Server stand-in (see Program.cs): reads the values a client sends, in RPC requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    class Parameter
    {
        public string Name;
        public bool Output;
        public object Value;
    }

    static class Rpc
    {
        /// <summary>Skips ALL_HEADERS, which every request of TDS 7.2 and later starts with.</summary>
        public static int SkipHeaders(byte[] data)
        {
            // Only the total length is read; the transaction descriptor inside the headers is
            // ignored, unlike SQL Server.
            return BitConverter.ToInt32(data, 0);
        }

        public static string ProcedureName(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            if (length == 0xFFFF)
            {
                ushort id = r.ReadUInt16();
                // Only ID 10 is named; other well-known IDs, such as sp_prepare or sp_execute,
                // become unknown names here, while SQL Server runs them.
                return id == 10 ? "sp_executesql" : "proc" + id;
            }
            return Encoding.Unicode.GetString(r.ReadBytes(length * 2));
        }

        public static List<Parameter> Parameters(BinaryReader r)
        {
            var list = new List<Parameter>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                byte nameLength = r.ReadByte();
                var p = new Parameter { Name = Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2)) };
                p.Output = (r.ReadByte() & 0x01) != 0;
                p.Value = ReadValue(r);
                list.Add(p);
            }
            return list;
        }

        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:    // INTN, BITN, FLTN, DATETIMEN
                {
                    r.ReadByte();
                    byte length = r.ReadByte();
                    if (length == 0) return DBNull.Value;
                    var bytes = r.ReadBytes(length);
                    if (type == 0x6D) return length == 8 ? BitConverter.ToDouble(bytes, 0) : BitConverter.ToSingle(bytes, 0);
                    if (type == 0x6F)
                    {
                        if (length == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2));
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) / 0.3));
                    }
                    return length == 8 ? BitConverter.ToInt64(bytes, 0) : length == 4 ? BitConverter.ToInt32(bytes, 0) : length == 2 ? BitConverter.ToInt16(bytes, 0) : (long)bytes[0];
                }
                case 0x38: return (long)r.ReadInt32();                   // INT4
                case 0x7F: return r.ReadInt64();                         // INT8
                case 0x6A: case 0x6C:                                   // DECIMALN, NUMERICN
                {
                    r.ReadByte();
                    r.ReadByte();
                    byte scale = r.ReadByte();
                    byte length = r.ReadByte();
                    if (length == 0) return DBNull.Value;
                    bool positive = r.ReadByte() == 1;
                    var magnitude = r.ReadBytes(length - 1);
                    var big = new System.Numerics.BigInteger(Concat(magnitude, new byte[] { 0 }));
                    decimal value = (decimal)big / (decimal)Math.Pow(10, scale);
                    return positive ? value : -value;
                }
                case 0x2A: case 0x28: case 0x29: case 0x2B:              // DATETIME2N, DATEN, TIMEN, DATETIMEOFFSETN
                {
                    byte scale = type == 0x28 ? (byte)0 : r.ReadByte();
                    byte length = r.ReadByte();
                    if (length == 0) return DBNull.Value;
                    var bytes = r.ReadBytes(length);
                    if (type == 0x28) return new DateTime(1, 1, 1).AddDays(bytes[0] | bytes[1] << 8 | bytes[2] << 16);
                    int timeLength = type == 0x2A ? length - 3 : type == 0x2B ? length - 5 : length;
                    long ticks = 0;
                    for (int i = timeLength - 1; i >= 0; i--) ticks = (ticks << 8) | bytes[i];
                    ticks *= (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29) return new TimeSpan(ticks);
                    int days = bytes[timeLength] | bytes[timeLength + 1] << 8 | bytes[timeLength + 2] << 16;
                    return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:   // NVARCHAR, NCHAR, VARCHAR, CHAR, VARBINARY, BINARY
                {
                    ushort max = r.ReadUInt16();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) r.ReadBytes(5);
                    byte[] bytes;
                    if (max == 0xFFFF)
                    {
                        ulong total = r.ReadUInt64();
                        if (total == ulong.MaxValue) return DBNull.Value;
                        var plp = new MemoryStream();
                        for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32()) plp.Write(r.ReadBytes((int)chunk), 0, (int)chunk);
                        bytes = plp.ToArray();
                    }
                    else
                    {
                        ushort length = r.ReadUInt16();
                        if (length == 0xFFFF) return DBNull.Value;
                        bytes = r.ReadBytes(length);
                    }
                    if (!text) return bytes;
                    // Single-byte text is decoded as Latin-1 whatever collation was sent; SQL
                    // Server uses the collation's code page.
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                }
                case 0x63: case 0x23:                                   // NTEXT, TEXT
                {
                    r.ReadInt32();
                    r.ReadBytes(5);
                    int length = r.ReadInt32();
                    if (length == -1) return DBNull.Value;
                    var bytes = r.ReadBytes(length);
                    return type == 0x63 ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                }
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var c = new byte[a.Length + b.Length];
            a.CopyTo(c, 0);
            b.CopyTo(c, a.Length);
            return c;
        }
    }
}
