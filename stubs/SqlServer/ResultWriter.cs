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

    static class ResultWriter
    {
        /// <summary>
        /// Only these three types are ever sent, chosen from the values and the declared type; SQL
        /// Server reports each column in its own declared type, such as bigint or datetime.
        /// </summary>
        enum Kind { NVarChar, Int, Bit }

        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        static Kind Choose(string decl, List<object[]> rows, int col)
        {
            decl = (decl ?? "").ToUpperInvariant();
            bool anyString = false, anyLong = false;
            foreach (var r in rows)
            {
                var v = r[col];
                switch (v)
                {
                    case null: break;
                    case string: anyString = true; break;
                    case long: anyLong = true; break;
                }
            }
            if (anyString) return Kind.NVarChar;
            if (decl.Contains("BIT")) return Kind.Bit;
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
                    // Every text column is described as nvarchar(4000) with one fixed collation,
                    // whatever its declared length; SQL Server gives each column its own length
                    // and collation.
                    case Kind.NVarChar: w.Byte(0xE7); w.UShort(8000); w.Bytes(Collation); break;
                    case Kind.Int: w.Byte(0x26); w.Byte(4); break;
                    case Kind.Bit: w.Byte(0x68); w.Byte(1); break;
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
                case Kind.Int:
                    if (v == null) { w.Byte(0); break; }
                    w.Byte(4); w.Int((int)Convert.ToInt64(v, CultureInfo.InvariantCulture));
                    break;
                case Kind.Bit:
                    if (v == null) { w.Byte(0); break; }
                    w.Byte(1); w.Byte((byte)(Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0 ? 1 : 0));
                    break;
            }
        }

        static string AsString(object v) => v switch
        {
            string s => s,
            _ => Convert.ToString(v, CultureInfo.InvariantCulture),
        };
    }
}
