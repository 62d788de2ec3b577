// Part of the SQL Server stand-in (see Program.cs): one client connection, its login and its requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    class StatementException : Exception
    {
        public readonly int Number;
        public StatementException(int number, string message) : base(message) { Number = number; }
    }

    partial class Session
    {
        private static readonly Regex ExecPattern = new Regex(@"^EXEC(?:UTE)?\s+(?:(@\w+)\s*=\s*)?([\w\[\]\.]+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex RoutinePattern = new Regex(@"^CREATE\s+(PROC|PROCEDURE|FUNCTION)\s+([\w\[\]\.]+)(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex DatabaseNamePattern = new Regex(@"^(CREATE|ALTER|BACKUP|RESTORE)\s+DATABASE\s+(\[(?:[^\]]|\]\])+\]|[\w]+)(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex DiskPattern = new Regex(@"\bDISK\s*=\s*(@\w+|N?'(?:[^']|'')*')", RegexOptions.IgnoreCase);

        public readonly Instance Instance;
        private readonly TdsConnection tds;
        private string loginDatabase, database;
        private SqliteConnection sqlite;
        private SqliteTransaction transaction;
        private TokenWriter reply;
        private byte doneToken;
        private int? returnStatus;

        public Session(Instance instance, TcpClient client)
        {
            Instance = instance;
            tds = new TdsConnection(client.GetStream());
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte[] message = tds.ReadMessage(out byte type, out byte status);
                    if (message == null) break;
                    // A reset-connection request only switches back to the login database here;
                    // SQL Server also resets session settings and drops temporary tables.
                    if ((status & 0x08) != 0 && loginDatabase != null && database != loginDatabase) Use(loginDatabase, false);
                    reply = new TokenWriter();
                    try
                    {
                        switch (type)
                        {
                            case 0x12: Prelogin(); continue;
                            case 0x10: Login(message); break;
                            case 0x01: Batch(message); break;
                            case 0x03: RemoteProcedureCall(message); break;
                            case 0x0E: TransactionRequest(message); break;
                            // Requests are answered one at a time, so an attention only gets its
                            // acknowledgement; SQL Server also cancels the request under way.
                            case 0x06: reply.Done(0xFD, TokenWriter.DoneAttention, 0); break;
                            default: throw new NotSupportedException("request type " + type);
                        }
                    }
                    catch (Exception e) when (!(e is IOException))
                    {
                        reply = new TokenWriter();
                        reply.Message(true, 50000, "The SQL Server stand-in could not answer: " + e.Message, Instance.ServerName);
                        reply.Done(0xFD, TokenWriter.DoneError, 0);
                    }
                    tds.Send(0x04, reply.ToArray());
                }
            }
            catch (IOException) { }
            finally
            {
                if (sqlite != null) sqlite.Dispose();
            }
        }

        private void Prelogin()
        {
            var options = new MemoryStream();
            byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                options.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)data[i].Length }, 0, 5);
                offset += data[i].Length;
            }
            options.WriteByte(0xFF);
            foreach (var d in data) options.Write(d, 0, d.Length);
            tds.Send(0x04, options.ToArray());
        }

        private void Login(byte[] login)
        {
            // The Kerberos ticket in the SSPI field is accepted as it comes: this stand-in does not check it.
            int offset = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
            string name = Encoding.Unicode.GetString(login, offset, length * 2);
            if (name == "") name = "master";
            if (!Instance.DatabaseExists(name))
            {
                reply.Message(true, 4060, "Cannot open database \"" + name + "\" requested by the login. The login failed.", Instance.ServerName);
                reply.Message(true, 18456, "Login failed for user.", Instance.ServerName);
                reply.Done(0xFD, TokenWriter.DoneError, 0);
                return;
            }
            loginDatabase = name;
            Use(name, true);
            reply.EnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
            reply.LoginAck(Instance.Version);
            reply.EnvChange(4, TdsConnection.PacketSize.ToString(), TdsConnection.PacketSize.ToString());
            reply.Done(0xFD, 0, 0);
        }

        private void Use(string name, bool tell)
        {
            if (!Instance.DatabaseExists(name)) throw new StatementException(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            if (sqlite != null) sqlite.Dispose();
            transaction = null;
            sqlite = Instance.Open(name);
            if (tell) reply.EnvChange(1, name, database ?? "master");
            database = name;
        }

        private void Batch(byte[] message)
        {
            int start = Rpc.SkipHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            doneToken = 0xFD;
            Execute(sql, new List<Parameter>());
            reply.Done(0xFD, 0, 0);
        }

        private void RemoteProcedureCall(byte[] message)
        {
            var r = new BinaryReader(new MemoryStream(message));
            r.BaseStream.Position = Rpc.SkipHeaders(message);
            string procedure = Rpc.ProcedureName(r);
            r.ReadUInt16();
            var parameters = Rpc.Parameters(r);
            doneToken = 0xFF;
            returnStatus = null;
            bool ok;
            if (procedure == "sp_executesql")
            {
                ok = Execute(Convert.ToString(parameters[0].Value), parameters.Skip(2).ToList());
            }
            else
            {
                ok = Execute("EXEC " + procedure, parameters);
            }
            // The status is 0 or 1 by outcome only; for a procedure called by RPC, SQL Server
            // sends the value of its RETURN.
            reply.ReturnStatus(ok ? 0 : 1);
            ushort ordinal = 0;
            foreach (var p in parameters)
            {
                if (p.Output) reply.ReturnValue(ordinal, p.Name, p.Value);
                ordinal++;
            }
            reply.Done(0xFE, ok ? (ushort)0 : TokenWriter.DoneError, 0);
        }

        private void TransactionRequest(byte[] message)
        {
            int start = Rpc.SkipHeaders(message);
            ushort request = BitConverter.ToUInt16(message, start);
            // Every transaction gets descriptor 1 here; SQL Server hands out a distinct one per
            // transaction.
            var descriptor = BitConverter.GetBytes(1L);
            if (request == 5)
            {
                transaction = sqlite.BeginTransaction();
                reply.EnvChangeBytes(8, descriptor, new byte[0]);
            }
            else if (request == 7 || request == 8)
            {
                if (transaction != null)
                {
                    if (request == 7) transaction.Commit(); else transaction.Rollback();
                    transaction = null;
                }
                reply.EnvChangeBytes((byte)(request == 7 ? 9 : 10), new byte[0], descriptor);
            }
            reply.Done(0xFD, 0, 0);
        }

        /// <summary>Runs a batch; an error ends it and is sent back, as SQL Server does for a batch-ending error.</summary>
        private bool Execute(string sql, List<Parameter> parameters)
        {
            try
            {
                if (!Answer(sql, parameters))
                {
                    // Any error ends the batch here, including one after which SQL Server would
                    // end only the statement and go on.
                    foreach (string statement in Sql.Split(sql))
                    {
                        if (Statement(statement, parameters)) break;
                    }
                }
                return true;
            }
            catch (StatementException e)
            {
                reply.Message(true, e.Number, e.Message, Instance.ServerName);
            }
            catch (Exception e)
            {
                reply.Message(true, 50000, "The SQL Server stand-in could not run: " + Shorten(sql) + " (" + e.Message + ")", Instance.ServerName);
            }
            reply.Done(doneToken, TokenWriter.DoneError | TokenWriter.DoneMore, 0);
            return false;
        }

        private static string Shorten(string sql)
        {
            sql = Regex.Replace(sql.Trim(), @"\s+", " ");
            return sql.Length > 300 ? sql.Substring(0, 300) + "..." : sql;
        }

        /// <summary>Runs one statement; true when it was a RETURN.</summary>
        private bool Statement(string statement, List<Parameter> parameters)
        {
            string upper = statement.ToUpperInvariant();
            string keyword = Regex.Match(upper, @"^\w+").Value;
            var databaseStatement = DatabaseNamePattern.Match(statement);
            if (databaseStatement.Success)
            {
                DatabaseStatement(databaseStatement.Groups[1].Value.ToUpperInvariant(), Sql.Name(databaseStatement.Groups[2].Value), databaseStatement.Groups[3].Value, parameters);
                return false;
            }
            switch (keyword)
            {
                case "USE":
                    Use(Sql.Name(statement.Substring(3).Trim()), true);
                    reply.Done(doneToken, TokenWriter.DoneMore, 0);
                    return false;
                // These do nothing here: SET options are ignored, PRINT sends no message and
                // DECLARE binds no variable, while SQL Server runs all three.
                case "SET": case "PRINT": case "DECLARE": case "END": case "GO":
                    return false;
                case "BEGIN":
                    if (Regex.IsMatch(upper, @"^BEGIN\s+TRAN")) transaction = sqlite.BeginTransaction();
                    return false;
                case "COMMIT": case "ROLLBACK":
                    if (transaction != null) { if (keyword == "COMMIT") transaction.Commit(); else transaction.Rollback(); transaction = null; }
                    return false;
                case "RETURN":
                    // Only a literal integer is read; a bare RETURN or an expression ends the
                    // batch with an error, where SQL Server returns 0 or the value.
                    returnStatus = int.Parse(statement.Substring(6).Trim().TrimEnd(';'), CultureInfo.InvariantCulture);
                    return true;
                case "EXEC": case "EXECUTE":
                    ExecuteProcedure(statement, parameters);
                    return false;
                case "CREATE":
                    var routine = RoutinePattern.Match(statement);
                    if (routine.Success)
                    {
                        Scalar("INSERT OR REPLACE INTO __routines(name, kind, body) VALUES (@name, @kind, @body)",
                            new SqliteParameter("@name", Sql.Name(routine.Groups[2].Value).ToLowerInvariant()),
                            new SqliteParameter("@kind", routine.Groups[1].Value.ToUpperInvariant().StartsWith("PROC") ? "P" : "F"),
                            new SqliteParameter("@body", routine.Groups[4].Value));
                        reply.Done(doneToken, TokenWriter.DoneMore, 0);
                        return false;
                    }
                    break;
            }
            Query(Sql.ToSqlite(statement), parameters);
            return false;
        }

        private void ExecuteProcedure(string statement, List<Parameter> parameters)
        {
            // Arguments written after the name do not match, so such an EXEC fails here, unlike in
            // SQL Server.
            var exec = ExecPattern.Match(statement.Trim());
            if (!exec.Success) throw new StatementException(50000, "The SQL Server stand-in could not run: " + Shorten(statement));
            string name = Sql.Name(exec.Groups[2].Value).ToLowerInvariant();
            var body = Scalar("SELECT body FROM __routines WHERE name = @name AND kind = 'P'", new SqliteParameter("@name", name)) as string;
            if (body == null) throw new StatementException(2812, "Could not find stored procedure '" + exec.Groups[2].Value + "'.");
            returnStatus = null;
            foreach (string s in Sql.Split(body))
            {
                if (Statement(s, parameters)) break;
            }
            string target = exec.Groups[1].Value;
            var output = parameters.FirstOrDefault(p => string.Equals(p.Name, target, StringComparison.OrdinalIgnoreCase));
            if (output != null) output.Value = returnStatus ?? 0;
            reply.Done(doneToken, TokenWriter.DoneMore, 0);
        }

        private void DatabaseStatement(string verb, string name, string rest, List<Parameter> parameters)
        {
            switch (verb)
            {
                case "CREATE":
                    if (Instance.DatabaseExists(name)) throw new StatementException(1801, "Database '" + name + "' already exists. Choose a different database name.");
                    Instance.Open(name).Dispose();
                    break;
                case "ALTER":
                    // SINGLE_USER / MULTI_USER: accepted; this stand-in has no user modes to switch.
                    if (!Instance.DatabaseExists(name)) throw new StatementException(5011, "User does not have permission to alter database '" + name + "', the database does not exist, or the database is not in a state that allows access checks.");
                    break;
                case "BACKUP":
                case "RESTORE":
                    var disk = DiskPattern.Match(rest);
                    if (!disk.Success) throw new StatementException(50000, "The SQL Server stand-in could not run: " + verb + " DATABASE without DISK =");
                    string token = disk.Groups[1].Value;
                    string path = token.StartsWith("@") ? Convert.ToString(parameters.First(p => string.Equals(p.Name, token, StringComparison.OrdinalIgnoreCase)).Value)
                        : token.Substring(token.IndexOf('\'') + 1, token.Length - token.IndexOf('\'') - 2).Replace("''", "'");
                    if (!Instance.DatabaseExists(name) && verb == "BACKUP") throw new StatementException(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
                    if (verb == "RESTORE" && !File.Exists(path)) throw new StatementException(3201, "Cannot open backup device '" + path + "'. Operating system error 2(The system cannot find the file specified.).");
                    using (var live = Instance.Open(name))
                    using (var file = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
                    {
                        file.Open();
                        // The backup file is a SQLite database, not SQL Server's backup format, so
                        // backups made by SQL Server cannot be restored.
                        if (verb == "BACKUP") live.BackupDatabase(file); else file.BackupDatabase(live);
                    }
                    break;
            }
            reply.Done(doneToken, TokenWriter.DoneMore, 0);
        }

        private void Query(string sql, List<Parameter> parameters)
        {
            using (var command = sqlite.CreateCommand())
            {
                command.CommandText = sql;
                command.Transaction = transaction;
                foreach (var p in parameters)
                {
                    if (!Regex.IsMatch(sql, Regex.Escape(p.Name) + @"\b", RegexOptions.IgnoreCase)) continue;
                    object value = p.Value is DateTime t ? t.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : p.Value;
                    command.Parameters.AddWithValue(p.Name, value ?? DBNull.Value);
                }
                using (var reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        // SqlClient counts the rows of a statement that is not a SELECT (0xC1): INSERT 0xC3, DELETE 0xC4, UPDATE 0xC5.
                        string verb = Regex.Match(sql, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
                        reply.Done(doneToken, TokenWriter.DoneCount | TokenWriter.DoneMore, Math.Max(reader.RecordsAffected, 0), verb == "INSERT" ? (ushort)0xC3 : verb == "DELETE" ? (ushort)0xC4 : (ushort)0xC5);
                        return;
                    }
                    var rows = new List<object[]>();
                    var storage = new string[reader.FieldCount];
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        for (int i = 0; i < values.Length; i++)
                        {
                            if (storage[i] == null && !(values[i] is DBNull)) storage[i] = reader.GetDataTypeName(i);
                        }
                        rows.Add(values);
                    }
                    var columns = new Column[reader.FieldCount];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        columns[i] = ColumnOf(reader.GetName(i), DeclaredType(reader, i) ?? storage[i] ?? "INT", rows, i);
                    }
                    Send(columns, rows);
                }
            }
        }

        /// <summary>The declared type of a column of a table, with its precision and scale; null for an expression.</summary>
        private string DeclaredType(SqliteDataReader reader, int i)
        {
            var schema = reader.GetSchemaTable().Rows[i];
            if (schema["BaseTableName"] is DBNull || schema["BaseColumnName"] is DBNull) return null;
            return Scalar("SELECT type FROM pragma_table_info(@table) WHERE name = @column",
                new SqliteParameter("@table", schema["BaseTableName"]), new SqliteParameter("@column", schema["BaseColumnName"])) as string;
        }

        /// <summary>Sends a result set; values are converted to the TDS type of their column.</summary>
        public void Send(Column[] columns, List<object[]> rows)
        {
            reply.ColumnMetadata(columns);
            foreach (var row in rows) reply.Row(columns, row);
            reply.Done(doneToken, TokenWriter.DoneCount | TokenWriter.DoneMore, rows.Count);
        }

        public static Column ColumnOf(string name, string declared, List<object[]> rows, int index)
        {
            string t = declared.ToUpperInvariant();
            var c = new Column { Name = name };
            var decimalType = Regex.Match(t, @"(DECIMAL|NUMERIC)\s*(\(\s*(\d+)\s*(,\s*(\d+))?\s*\))?");
            if (t.Contains("BIGINT")) { c.Type = 0x26; c.Length = 8; }
            else if (t.Contains("INT"))
            {
                c.Type = 0x26;
                c.Length = rows.Any(r => r[index] is long l && (l > int.MaxValue || l < int.MinValue)) ? (byte)8 : (byte)4;
            }
            else if (t.Contains("BIT")) { c.Type = 0x68; c.Length = 1; }
            else if (decimalType.Success)
            {
                c.Type = 0x6A;
                c.Precision = decimalType.Groups[3].Success ? byte.Parse(decimalType.Groups[3].Value) : (byte)18;
                c.Scale = decimalType.Groups[5].Success ? byte.Parse(decimalType.Groups[5].Value) : (byte)0;
            }
            else if (t.Contains("DATE") || t.Contains("TIME")) { c.Type = 0x6F; c.Length = 8; }
            else if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB")) { c.Type = 0x6D; c.Length = 8; }
            else if (t.Contains("BLOB") || t.Contains("BINARY")) { c.Type = 0xA5; }
            else c.Type = 0xE7;
            return c;
        }

        private object Scalar(string sql, params SqliteParameter[] parameters)
        {
            using (var command = sqlite.CreateCommand())
            {
                command.CommandText = sql;
                command.Transaction = transaction;
                command.Parameters.AddRange(parameters);
                return command.ExecuteScalar();
            }
        }
    }
}
