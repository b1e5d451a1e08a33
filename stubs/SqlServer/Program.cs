// Stand-in for SQL Server (for the Process Manager and HD6 help-desk databases), used only so
// the components can be run and tested here. It is not SQL Server: it speaks enough TDS 7.4 for
// Mono's System.Data.SqlClient and hands the statements, rewritten, to SQLite.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        // The plainest tables the component SQL reads and writes. Text columns compare without
        // regard to case, as under SQL Server's default collation.
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS ReportProcess (
    ReportProcessID NVARCHAR(50) COLLATE NOCASE NOT NULL PRIMARY KEY,
    ProcessTitle    NVARCHAR(255) COLLATE NOCASE NULL,
    Description     NVARCHAR(4000) COLLATE NOCASE NULL,
    Result          NVARCHAR(255) COLLATE NOCASE NULL,
    SessionID       NVARCHAR(36) COLLATE NOCASE NULL
);
CREATE TABLE IF NOT EXISTS Task (
    TaskID      NVARCHAR(36) COLLATE NOCASE NOT NULL PRIMARY KEY,
    SessionID   NVARCHAR(36) COLLATE NOCASE NULL,
    IsCompleted BIT NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS Messages (
    MessageId NVARCHAR(36) COLLATE NOCASE NOT NULL,
    Body      NVARCHAR(4000) COLLATE NOCASE NULL
);
CREATE TABLE IF NOT EXISTS MessageProperties (
    MessageId NVARCHAR(36) COLLATE NOCASE NOT NULL,
    Name      NVARCHAR(255) COLLATE NOCASE NULL,
    Value     NVARCHAR(4000) COLLATE NOCASE NULL
);
CREATE TABLE IF NOT EXISTS workitem (
    number  INT NOT NULL,
    comment NVARCHAR(4000) COLLATE NOCASE NULL,
    version INT NOT NULL
);
";

        public static string ConnectionString;
        static PosixSignalRegistration[] s_signals;

        public static int Main(string[] args)
        {
            int port = 14330;
            string p = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SQLSTANDIN_PORT");
            if (!string.IsNullOrEmpty(p) && !int.TryParse(p, out port))
            {
                Console.Error.WriteLine("bad port: " + p);
                return 2;
            }

            // One temporary database file for the life of the process, shared by all connections.
            string dbFile = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Environment.ProcessId + "-" + port + ".db");
            foreach (var f in new[] { dbFile, dbFile + "-wal", dbFile + "-shm" })
                if (File.Exists(f)) File.Delete(f);
            ConnectionString = new SqliteConnectionStringBuilder
            {
                DataSource = dbFile,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false,
                DefaultTimeout = 30,
            }.ToString();
            using (var c = new SqliteConnection(ConnectionString))
            {
                c.Open();
                using var cmd = c.CreateCommand();
                cmd.CommandText = "PRAGMA journal_mode=WAL;" + Schema;
                cmd.ExecuteNonQuery();
            }
            void Cleanup()
            {
                try { foreach (var f in new[] { dbFile, dbFile + "-wal", dbFile + "-shm" }) File.Delete(f); } catch { }
            }
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Cleanup();
            // Killed (SIGTERM) or interrupted: remove the temporary database, then exit.
            s_signals = new[]
            {
                PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { Cleanup(); ctx.Cancel = false; }),
                PosixSignalRegistration.Create(PosixSignal.SIGINT, ctx => { Cleanup(); ctx.Cancel = false; }),
            };

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            int spid = 51;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                int id = Interlocked.Increment(ref spid);
                var t = new Thread(() => new TdsSession(client, id).Run()) { IsBackground = true };
                t.Start();
            }
        }
    }
}
