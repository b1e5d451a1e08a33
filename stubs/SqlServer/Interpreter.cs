// Stand-in for SQL Server (for the Process Manager and HD6 help-desk databases), used only so
// the components can be run and tested here. A small interpreter of T-SQL batches: it splits
// statements, runs IF/ELSE, BEGIN/END, DECLARE, SET, EXEC sp_executesql itself, and hands every
// other statement, rewritten for SQLite, to Microsoft.Data.Sqlite. It knows only as much T-SQL
// as the component batches and plain INSERT/SELECT/DELETE/CREATE TABLE need.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    enum TK { Word, Ident, Str, Num, Var, Op, Punct }

    sealed class Tok
    {
        public TK K;
        public string Text;   // Str: the literal with its quotes, without the N prefix
        public string Upper => Text.ToUpperInvariant();
        public bool Is(string s) => (K == TK.Word || K == TK.Punct || K == TK.Op) && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase);
    }

    static class Lexer
    {
        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    int st = i++;
                    while (true)
                    {
                        if (i >= n) throw new SqlStandInException(105, "Unclosed quotation mark after the character string '" + s.Substring(st + 1) + "'.");
                        if (s[i] == '\'')
                        {
                            if (i + 1 < n && s[i + 1] == '\'') { i += 2; continue; }
                            i++;
                            break;
                        }
                        i++;
                    }
                    r.Add(new Tok { K = TK.Str, Text = s.Substring(st, i - st) });
                    continue;
                }
                if (c == '[')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        // A ']' always ends the name in this stub, so a doubled ']]' ends the name
                        // early. SQL Server reads ']]' inside a bracketed name as one ']'.
                        if (s[i] == ']') break;
                        sb.Append(s[i++]);
                    }
                    i++;
                    r.Add(new Tok { K = TK.Ident, Text = sb.ToString() });
                    continue;
                }
                if (c == '@' || c == '#' || char.IsLetter(c) || c == '_')
                {
                    int st = i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    r.Add(new Tok { K = c == '@' ? TK.Var : TK.Word, Text = s.Substring(st, i - st) });
                    continue;
                }
                if (char.IsDigit(c))
                {
                    int st = i;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
                    string num = s.Substring(st, i - st);
                    r.Add(new Tok { K = TK.Num, Text = num });
                    continue;
                }
                if ("(),;.".IndexOf(c) >= 0) { r.Add(new Tok { K = TK.Punct, Text = c.ToString() }); i++; continue; }
                r.Add(new Tok { K = TK.Op, Text = c.ToString() });
                i++;
            }
            return r;
        }

        public static string Unquote(string lit) => lit.Substring(1, lit.Length - 2).Replace("''", "'");
    }

    // ---------- statements ----------

    abstract class Stmt { }
    sealed class SqlStmt : Stmt { public List<Tok> Toks; }
    sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
    sealed class BlockStmt : Stmt { public List<Stmt> Body = new List<Stmt>(); }
    sealed class DeclareStmt : Stmt { public List<(string Name, string Type)> Vars = new List<(string, string)>(); }
    sealed class SetVarStmt : Stmt { public string Name; public string Op; public List<Tok> Expr; }
    sealed class SetOptionStmt : Stmt { public List<Tok> Toks; }
    sealed class ExecStmt : Stmt { public string Proc; public List<List<Tok>> Args; }

    sealed class Parser
    {
        static readonly HashSet<string> StmtStart = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "IF", "ELSE", "END", "BEGIN", "DECLARE", "SET", "EXEC", "SELECT", "INSERT", "DELETE", "CREATE",
        };

        readonly List<Tok> _t;
        int _p;
        public Parser(List<Tok> t) { _t = t; }

        bool IsWord(int i, string w) => i < _t.Count && _t[i].K == TK.Word && _t[i].Is(w);
        static Exception Syntax(Tok t) => new SqlStandInException(102, "Incorrect syntax near '" + (t?.Text ?? "end of batch") + "'.");

        public List<Stmt> ParseAll()
        {
            var l = new List<Stmt>();
            while (_p < _t.Count)
            {
                var s = ParseStmt();
                if (s != null) l.Add(s);
            }
            return l;
        }

        Stmt ParseRequired()
        {
            while (_p < _t.Count && _t[_p].Is(";")) _p++;
            if (_p >= _t.Count) throw Syntax(null);
            return ParseStmt() ?? new BlockStmt();
        }

        Stmt ParseStmt()
        {
            var tok = _t[_p];
            if (tok.Is(";")) { _p++; return null; }
            if (tok.K == TK.Word)
            {
                switch (tok.Upper)
                {
                    case "IF":
                        {
                            _p++;
                            var cond = Collect("IF");
                            var then = ParseRequired();
                            while (_p < _t.Count && _t[_p].Is(";")) _p++;
                            Stmt els = null;
                            if (IsWord(_p, "ELSE")) { _p++; els = ParseRequired(); }
                            return new IfStmt { Cond = cond, Then = then, Else = els };
                        }
                    // BEGIN always opens a block that must close with END, so BEGIN TRAN and BEGIN
                    // TRANSACTION do not start a transaction here as they do in SQL Server.
                    case "BEGIN":
                        {
                            _p++;
                            var b = new BlockStmt();
                            while (!IsWord(_p, "END"))
                            {
                                if (_p >= _t.Count) throw Syntax(null);
                                var s = ParseStmt();
                                if (s != null) b.Body.Add(s);
                            }
                            _p++;
                            return b;
                        }
                    case "DECLARE":
                        {
                            _p++;
                            var d = new DeclareStmt();
                            // Only one variable is taken. Everything up to the next statement,
                            // commas, further variables and any '= value' initializer included, is
                            // joined into its type text. SQL Server accepts a list of variables
                            // with initial values.
                            if (_p >= _t.Count || _t[_p].K != TK.Var) throw Syntax(_p < _t.Count ? _t[_p] : null);
                            string name = _t[_p++].Text;
                            var type = new StringBuilder();
                            int depth = 0;
                            while (_p < _t.Count)
                            {
                                var k = _t[_p];
                                if (depth == 0 && (k.Is(";") || (k.K == TK.Word && StmtStart.Contains(k.Text)))) break;
                                if (k.Is("(")) depth++;
                                if (k.Is(")")) depth--;
                                type.Append(k.Text);
                                _p++;
                            }
                            d.Vars.Add((name, type.ToString()));
                            if (_p < _t.Count && _t[_p].Is(";")) _p++;
                            return d;
                        }
                    case "SET":
                        {
                            if (_p + 1 < _t.Count && _t[_p + 1].K == TK.Var)
                            {
                                string name = _t[_p + 1].Text;
                                _p += 2;
                                if (_p >= _t.Count || _t[_p].K != TK.Op) throw Syntax(_p < _t.Count ? _t[_p] : null);
                                string op = _t[_p++].Text;
                                return new SetVarStmt { Name = name, Op = op, Expr = Collect("SET") };
                            }
                            _p++;
                            return new SetOptionStmt { Toks = Collect("SETOPT") };
                        }
                    case "EXEC":
                        {
                            _p++;
                            string proc = null;
                            if (_p < _t.Count && _t[_p].K == TK.Word) proc = _t[_p++].Text;
                            var args = Collect("EXEC");
                            return new ExecStmt { Proc = proc, Args = SplitCommas(args) };
                        }
                    case "ELSE":
                    case "END":
                        throw Syntax(tok);
                }
            }
            _p++;
            var toks = new List<Tok> { tok };
            toks.AddRange(Collect(tok.Upper));
            return new SqlStmt { Toks = toks };
        }

        // Collects the rest of a statement: up to ';' or the keyword that starts the next
        // statement, at parenthesis depth 0.
        List<Tok> Collect(string first)
        {
            var r = new List<Tok>();
            int depth = 0;
            bool sawSelect = false;
            while (_p < _t.Count)
            {
                var k = _t[_p];
                if (k.K == TK.Punct)
                {
                    if (k.Text == "(") depth++;
                    else if (k.Text == ")") { if (depth == 0) break; depth--; }
                    else if (k.Text == ";" && depth == 0) { _p++; break; }
                }
                else if (k.K == TK.Word)
                {
                    string u = k.Upper;
                    if (depth == 0 && StmtStart.Contains(u))
                    {
                        bool cont = false;
                        if (u == "SELECT")
                        {
                            if (first == "INSERT" && !sawSelect) cont = true;
                        }
                        if (!cont) break;
                    }
                    if (u == "SELECT" || u == "VALUES") sawSelect = true;
                }
                r.Add(k);
                _p++;
            }
            return r;
        }

        public static List<List<Tok>> SplitCommas(List<Tok> toks)
        {
            var r = new List<List<Tok>>();
            if (toks.Count == 0) return r;
            var cur = new List<Tok>();
            int depth = 0;
            foreach (var k in toks)
            {
                if (k.Is("(")) depth++;
                if (k.Is(")")) depth--;
                if (k.Is(",") && depth == 0) { r.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(k);
            }
            r.Add(cur);
            return r;
        }
    }

    // ---------- execution ----------

    sealed class Var
    {
        public object Value;
        public bool IsString;
    }

    sealed class Scope
    {
        public readonly Dictionary<string, Var> Vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
    }

    public sealed class Interpreter
    {
        static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK",
        };
        static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NVARCHAR",
        };

        readonly SqliteConnection _db;
        bool _noCount;
        List<string> _temps = new List<string>();   // temp tables of the current scope

        public Interpreter(SqliteConnection db)
        {
            _db = db;
        }

        public void Raw(string sql)
        {
            using var c = _db.CreateCommand();
            c.CommandText = sql;
            c.ExecuteNonQuery();
        }

        public void ResetSession()
        {
            _noCount = false;
            DropTemps(_temps);
            _temps = new List<string>();
        }

        void DropTemps(List<string> temps)
        {
            foreach (var t in temps)
            {
                try { Raw("DROP TABLE IF EXISTS temp.\"" + t.Replace("\"", "\"\"") + "\""); } catch { }
            }
            temps.Clear();
        }

        public void ExecuteBatch(string sql, List<StatementResult> results)
        {
            RunText(sql, new Scope(), results);
        }

        // sp_executesql sent as an RPC: @stmt, @params, then the values.
        public void ExecuteSql(List<RpcParam> ps, List<StatementResult> results)
        {
            var args = ps.Select(p => (Name: string.IsNullOrEmpty(p.Name) ? null : p.Name, p.Value)).ToList();
            SpExecuteSql(args, results);
        }

        void SpExecuteSql(List<(string Name, object Value)> args, List<StatementResult> results)
        {
            if (args.Count == 0)
                throw new SqlStandInException(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
            var stmt = args[0].Value;
            if (stmt == null) return; // sp_executesql NULL runs nothing
            var scope = new Scope();
            if (args.Count > 1 && args[1].Value is string defText)
            {
                foreach (var def in Parser.SplitCommas(Lexer.Tokenize(defText)))
                {
                    if (def.Count == 0 || def[0].K != TK.Var) continue;
                    string type = string.Concat(def.Skip(1).Select(t => t.Text));
                    scope.Vars[def[0].Text] = new Var { IsString = IsStringType(type) };
                }
            }
            for (int i = 2; i < args.Count; i++)
            {
                string name = args[i].Name;
                // Values after @params must be named in this stub; SQL Server also accepts them by
                // position.
                if (name == null)
                    throw new SqlStandInException(8178, "The parameterized query expects a parameter which was not supplied.");
                if (!scope.Vars.TryGetValue(name, out var v))
                    throw new SqlStandInException(8145, name + " is not a parameter for procedure sp_executesql.");
                v.Value = args[i].Value;
            }
            // A parameter declared in @params but given no value stays NULL here. SQL Server
            // raises error 8178 for it instead.
            bool savedNoCount = _noCount;
            var savedTemps = _temps;
            _temps = new List<string>();
            try
            {
                RunText((string)Convert.ToString(stmt, CultureInfo.InvariantCulture), scope, results);
            }
            finally
            {
                DropTemps(_temps);
                _temps = savedTemps;
                _noCount = savedNoCount;
            }
        }

        static bool IsStringType(string type)
        {
            string u = (type ?? "").ToUpperInvariant();
            return u.Contains("CHAR");
        }

        void RunText(string sql, Scope scope, List<StatementResult> results)
        {
            var stmts = new Parser(Lexer.Tokenize(sql)).ParseAll();
            foreach (var s in stmts) Exec(s, scope, results);
        }

        void Exec(Stmt s, Scope scope, List<StatementResult> results)
        {
            switch (s)
            {
                case SqlStmt q:
                    RunSql(q.Toks, scope, results);
                    break;
                case IfStmt f:
                    if (EvalBool(f.Cond, scope)) Exec(f.Then, scope, results);
                    else if (f.Else != null) Exec(f.Else, scope, results);
                    break;
                case BlockStmt b:
                    foreach (var x in b.Body) Exec(x, scope, results);
                    break;
                case DeclareStmt d:
                    foreach (var (name, type) in d.Vars)
                    {
                        if (scope.Vars.ContainsKey(name))
                            throw new SqlStandInException(134, "The variable name '" + name + "' has already been declared. Variable names must be unique within a query batch or stored procedure.");
                        var v = new Var { IsString = IsStringType(type) };
                        scope.Vars[name] = v;
                    }
                    break;
                case SetVarStmt sv:
                    {
                        var v = Lookup(scope, sv.Name);
                        object val = Eval(sv.Expr, scope);
                        // Compound forms such as SET @x += 1, which SQL Server accepts, are
                        // rejected here.
                        if (sv.Op != "=") throw new SqlStandInException(102, "Incorrect syntax near '" + sv.Op + "'.");
                        // The value is stored as evaluated. SQL Server would convert it, or
                        // truncate it, to the variable's declared type on assignment.
                        v.Value = val;
                        break;
                    }
                case SetOptionStmt so:
                    if (so.Toks.Count >= 2 && so.Toks[0].Is("NOCOUNT")) _noCount = so.Toks[1].Is("ON");
                    break;
                case ExecStmt e:
                    // Only sp_executesql can run. Any other procedure, and EXEC of a string in
                    // parentheses, gives error 2812 even where SQL Server would run it.
                    if (!string.Equals(e.Proc, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                        throw new SqlStandInException(2812, "Could not find stored procedure '" + e.Proc + "'.");
                    {
                        var args = new List<(string, object)>();
                        foreach (var a in e.Args)
                        {
                            if (a.Count >= 2 && a[0].K == TK.Var && a[1].Is("="))
                            {
                                var expr = a.Skip(2).ToList();
                                args.Add((a[0].Text, Eval(expr, scope)));
                            }
                            else
                                args.Add((null, Eval(a, scope)));
                        }
                        SpExecuteSql(args, results);
                    }
                    break;
            }
        }

        static Var Lookup(Scope scope, string name)
        {
            if (!scope.Vars.TryGetValue(name, out var v))
                throw new SqlStandInException(137, "Must declare the scalar variable \"" + name + "\".");
            return v;
        }

        object Eval(List<Tok> toks, Scope scope)
        {
            if (toks.Count == 0) throw new SqlStandInException(102, "Incorrect syntax: missing expression.");
            if (toks.Count == 1 && toks[0].K == TK.Var) return Lookup(scope, toks[0].Text).Value;
            if (toks.Count == 1 && toks[0].K == TK.Str) return Lexer.Unquote(toks[0].Text);
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT " + Translate(toks, scope, cmd, out _);
            var r = cmd.ExecuteScalar();
            return r is DBNull ? null : r;
        }

        bool EvalBool(List<Tok> cond, Scope scope)
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT CASE WHEN (" + Translate(cond, scope, cmd, out _) + ") THEN 1 ELSE 0 END";
            return Convert.ToInt64(cmd.ExecuteScalar()) == 1;
        }

        void RunSql(List<Tok> toks, Scope scope, List<StatementResult> results)
        {
            string first = toks[0].Upper;
            // UPDATE and every other statement not named here get no row-count result. SQL Server
            // reports rows affected for UPDATE as it does for INSERT and DELETE.
            ushort curCmd = first switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, _ => 0 };
            using var cmd = _db.CreateCommand();
            cmd.CommandText = Translate(toks, scope, cmd, out string createdTemp);
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.FieldCount > 0)
                {
                    var res = new StatementResult
                    {
                        Columns = new List<string>(), DeclTypes = new List<string>(), Rows = new List<object[]>(),
                        CurCmd = 0xC1, NoCount = _noCount,
                    };
                    for (int i = 0; i < reader.FieldCount; i++) res.Columns.Add(reader.GetName(i));
                    bool typed = false;
                    while (reader.Read())
                    {
                        if (!typed)
                        {
                            // The declared types are the names SQLite reports, not SQL Server type
                            // names.
                            for (int i = 0; i < reader.FieldCount; i++) res.DeclTypes.Add(SafeTypeName(reader, i));
                            typed = true;
                        }
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            var v = reader.GetValue(i);
                            row[i] = v is DBNull ? null : v;
                        }
                        res.Rows.Add(row);
                    }
                    if (!typed)
                        for (int i = 0; i < reader.FieldCount; i++) res.DeclTypes.Add(SafeTypeName(reader, i));
                    res.Count = res.Rows.Count;
                    results.Add(res);
                }
                else if (curCmd != 0)
                {
                    results.Add(new StatementResult { Count = Math.Max(0, reader.RecordsAffected), CurCmd = curCmd, NoCount = _noCount });
                }
            }
            if (createdTemp != null) _temps.Add(createdTemp);
        }

        static string SafeTypeName(SqliteDataReader r, int i)
        {
            try { return r.GetDataTypeName(i); } catch { return ""; }
        }

        // Rewrites one T-SQL statement (or expression) as SQLite text; variables become SQLite
        // parameters of cmd.
        string Translate(List<Tok> toks, Scope scope, SqliteCommand cmd, out string createdTemp)
        {
            createdTemp = null;
            var sb = new StringBuilder();
            bool createTable = toks.Count > 2 && toks[0].Is("CREATE") && toks[1].Is("TABLE");
            int depth = 0;
            string lastEmitted = null;

            void Emit(string s)
            {
                if (sb.Length > 0 && s != "." && lastEmitted != "." && s != "," && s != ")" && lastEmitted != "(") sb.Append(' ');
                sb.Append(s);
                lastEmitted = s;
            }

            bool Stringish(int j)
            {
                if (j < 0 || j >= toks.Count) return false;
                var t = toks[j];
                if (t.K == TK.Str) return true;
                if (t.K == TK.Var && scope.Vars.TryGetValue(t.Text, out var v)) return v.IsString;
                return false;
            }

            for (int i = 0; i < toks.Count; i++)
            {
                var k = toks[i];
                switch (k.K)
                {
                    case TK.Str:
                        Emit(k.Text);
                        break;
                    case TK.Ident:
                        Emit("\"" + k.Text.Replace("\"", "\"\"") + "\"");
                        break;
                    case TK.Num:
                        Emit(k.Text);
                        break;
                    case TK.Var:
                        {
                            var v = Lookup(scope, k.Text);
                            if (!cmd.Parameters.Contains(k.Text))
                                cmd.Parameters.AddWithValue(k.Text, v.Value ?? DBNull.Value);
                            Emit(k.Text);
                            break;
                        }
                    case TK.Op:
                        // '+' becomes string concatenation only when the token just before or
                        // after it is a quoted literal or a character variable. SQL Server chooses
                        // by the operands' types, so two character columns joined with '+' are
                        // treated by SQLite as numeric addition here.
                        if (k.Text == "+" && (Stringish(i - 1) || Stringish(i + 1))) Emit("||");
                        else Emit(k.Text);
                        break;
                    case TK.Punct:
                        if (k.Text == "(") depth++;
                        if (k.Text == ")") depth--;
                        Emit(k.Text);
                        break;
                    case TK.Word:
                        {
                            string u = k.Upper;
                            bool nextDot = i + 1 < toks.Count && toks[i + 1].Is(".");
                            if (u == "DBO" && nextDot) { i++; break; }
                            // Only NOLOCK is removed. Other table hints, such as ROWLOCK, pass on
                            // to SQLite as written rather than being honored as SQL Server does.
                            if (u == "WITH" && i + 2 < toks.Count && toks[i + 1].Is("(") && toks[i + 2].K == TK.Word && TableHints.Contains(toks[i + 2].Text))
                            {
                                i = SkipParens(toks, i + 1);
                                break;
                            }
                            // An explicit COLLATE clause is dropped together with its collation
                            // name, so the collation it names has no effect here.
                            if (u == "COLLATE") { i++; break; }
                            if (u == "ISNULL") { Emit("IFNULL"); break; }
                            if (createTable && i == 1 && toks[2].K == TK.Word && toks[2].Text.StartsWith("#"))
                            {
                                Emit("TEMP TABLE");
                                createdTemp = toks[2].Text;
                                break;
                            }
                            if (k.Text.StartsWith("#")) { Emit("\"" + k.Text + "\""); break; }
                            if (createTable && depth == 1 && i > 0 && (toks[i - 1].K == TK.Word || toks[i - 1].K == TK.Ident))
                            {
                                // Only NVARCHAR columns compare without regard to case. VARCHAR,
                                // NCHAR and all other types keep SQLite's binary, case-sensitive
                                // comparison, whatever collation SQL Server would apply.
                                if (TextTypes.Contains(u))
                                {
                                    Emit(k.Text);
                                    if (i + 1 < toks.Count && toks[i + 1].Is("("))
                                    {
                                        int close = SkipParens(toks, i + 1);
                                        for (int j = i + 1; j <= close; j++) Emit(toks[j].Text);
                                        i = close;
                                    }
                                    Emit("COLLATE NOCASE");
                                    break;
                                }
                            }
                            Emit(k.Text);
                            break;
                        }
                }
            }
            return sb.ToString();
        }

        static int SkipParens(List<Tok> toks, int open)
        {
            int depth = 0;
            for (int j = open; j < toks.Count; j++)
            {
                if (toks[j].Is("(")) depth++;
                if (toks[j].Is(")") && --depth == 0) return j;
            }
            return toks.Count - 1;
        }
    }
}
