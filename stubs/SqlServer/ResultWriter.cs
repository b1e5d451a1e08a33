// Stand-in for SQL Server (for the Process Manager and HD6 help-desk databases), used only so
// the components can be run and tested here. Turns a SQLite result into COLMETADATA and ROW
// tokens, choosing a SQL Server type per column from the declared type and the values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    public sealed class StatementResult
    {
        public List<string> Columns;     // null when the statement returned no result set
        public List<string> DeclTypes;
        public List<object[]> Rows;
        public long Count;
        public ushort CurCmd;
        public bool NoCount;
    }

    public static class Values
    {
        public static string FormatDate(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        public static bool TryParseDate(object v, out DateTime d)
        {
            d = default;
            return v is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture,
                DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out d);
        }
    }

    static class ResultWriter
    {
        enum Kind { NVarChar, NVarCharMax, Int, BigInt, Bit, Float, DateTime, VarBinary, VarBinaryMax }

        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        static Kind Choose(string decl, List<object[]> rows, int col)
        {
            decl = (decl ?? "").ToUpperInvariant();
            bool anyString = false, anyLong = false, anyDouble = false, anyBlob = false, bigLong = false;
            int maxChars = 0, maxBytes = 0;
            foreach (var r in rows)
            {
                var v = r[col];
                switch (v)
                {
                    case null: break;
                    case string s: anyString = true; maxChars = Math.Max(maxChars, s.Length); break;
                    case long l: anyLong = true; if (l < int.MinValue || l > int.MaxValue) bigLong = true; break;
                    case double: anyDouble = true; break;
                    case byte[] b: anyBlob = true; maxBytes = Math.Max(maxBytes, b.Length); break;
                }
            }
            if (decl.Contains("DATE") || decl.Contains("TIME"))
            {
                bool allDates = true;
                foreach (var r in rows)
                    if (r[col] != null && !Values.TryParseDate(r[col], out _)) { allDates = false; break; }
                if (allDates) return Kind.DateTime;
            }
            if (anyBlob && !anyString && !anyLong && !anyDouble) return maxBytes > 8000 ? Kind.VarBinaryMax : Kind.VarBinary;
            if (anyString || anyBlob) return maxChars > 4000 ? Kind.NVarCharMax : Kind.NVarChar;
            if (anyDouble || decl.Contains("REAL") || decl.Contains("FLOA") || decl.Contains("DOUB")
                || decl.Contains("DEC") || decl.Contains("NUMERIC") || decl.Contains("MONEY"))
                return Kind.Float;
            if (decl.Contains("BIT") || decl.Contains("BOOL")) return Kind.Bit;
            if (decl.Contains("BIGINT") || bigLong) return Kind.BigInt;
            if (anyLong || decl.Contains("INT")) return Kind.Int;
            return Kind.NVarChar;
        }

        public static void Write(TokenWriter w, StatementResult r)
        {
            int n = r.Columns.Count;
            var kinds = new Kind[n];
            for (int i = 0; i < n; i++) kinds[i] = Choose(r.DeclTypes[i], r.Rows, i);

            // COLMETADATA
            w.Byte(0x81);
            w.UShort((ushort)n);
            for (int i = 0; i < n; i++)
            {
                w.UInt(0);          // user type
                w.UShort(0x0009);   // nullable, updatability unknown
                switch (kinds[i])
                {
                    case Kind.NVarChar: w.Byte(0xE7); w.UShort(8000); w.Bytes(Collation); break;
                    case Kind.NVarCharMax: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(Collation); break;
                    case Kind.Int: w.Byte(0x26); w.Byte(4); break;
                    case Kind.BigInt: w.Byte(0x26); w.Byte(8); break;
                    case Kind.Bit: w.Byte(0x68); w.Byte(1); break;
                    case Kind.Float: w.Byte(0x6D); w.Byte(8); break;
                    case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                    case Kind.VarBinary: w.Byte(0xA5); w.UShort(8000); break;
                    case Kind.VarBinaryMax: w.Byte(0xA5); w.UShort(0xFFFF); break;
                }
                string name = r.Columns[i] ?? "";
                if (name.Length > 128) name = name.Substring(0, 128);
                w.BVarchar(name);
            }

            foreach (var row in r.Rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < n; i++) WriteValue(w, kinds[i], row[i]);
            }
        }

        static void WriteValue(TokenWriter w, Kind k, object v)
        {
            switch (k)
            {
                case Kind.NVarChar:
                    if (v == null) { w.UShort(0xFFFF); break; }
                    {
                        var b = Encoding.Unicode.GetBytes(AsString(v));
                        w.UShort((ushort)b.Length); w.Bytes(b);
                    }
                    break;
                case Kind.NVarCharMax:
                    WritePlp(w, v == null ? null : Encoding.Unicode.GetBytes(AsString(v)));
                    break;
                case Kind.VarBinary:
                    if (v == null) { w.UShort(0xFFFF); break; }
                    { var b = (byte[])v; w.UShort((ushort)b.Length); w.Bytes(b); }
                    break;
                case Kind.VarBinaryMax:
                    WritePlp(w, (byte[])v);
                    break;
                case Kind.Int:
                    if (v == null) { w.Byte(0); break; }
                    w.Byte(4); w.Int((int)Convert.ToInt64(v, CultureInfo.InvariantCulture));
                    break;
                case Kind.BigInt:
                    if (v == null) { w.Byte(0); break; }
                    w.Byte(8); w.Long(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                    break;
                case Kind.Bit:
                    if (v == null) { w.Byte(0); break; }
                    w.Byte(1); w.Byte((byte)(Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0 ? 1 : 0));
                    break;
                case Kind.Float:
                    if (v == null) { w.Byte(0); break; }
                    w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture)));
                    break;
                case Kind.DateTime:
                    {
                        if (v == null || !Values.TryParseDate(v, out DateTime d)) { w.Byte(0); break; }
                        var baseDate = new DateTime(1900, 1, 1);
                        int days = (int)(d.Date - baseDate).TotalDays;
                        uint ticks = (uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                        w.Byte(8); w.Int(days); w.UInt(ticks);
                        break;
                    }
            }
        }

        static string AsString(object v) => v switch
        {
            string s => s,
            double d => d.ToString("R", CultureInfo.InvariantCulture),
            byte[] b => Convert.ToHexString(b),
            _ => Convert.ToString(v, CultureInfo.InvariantCulture),
        };

        static void WritePlp(TokenWriter w, byte[] b)
        {
            if (b == null) { w.Long(-1); return; }
            w.Long(b.Length);
            if (b.Length > 0) { w.Int(b.Length); w.Bytes(b); }
            w.Int(0);
        }
    }
}
