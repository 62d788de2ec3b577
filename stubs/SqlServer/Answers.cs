// Part of the SQL Server stand-in (see Program.cs): the instance-side scripts of the checks, which SQLite
// cannot run. Each is recognised by what it reads and answered from the host description of the instance
// that the connection reached, computed the way the script computes it, with the columns, order and types
// that its readers take.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    partial class Session
    {
        private static readonly string[] AdvancedOptions = { "Ole Automation Procedures", "xp_cmdshell", "Agent XPs" };

        /// <summary>True when the batch was one of the instance-side scripts and has been answered.</summary>
        private bool Answer(string sql, List<Parameter> parameters)
        {
            if (sql.Contains("sys.sysaltfiles")) MasterDataPath();
            else if (sql.Contains("xp_fixeddrives")) Drives();
            else if (sql.Contains("xp_msver")) ServerInfo();
            else if (sql.Contains("SERVERPROPERTY")) ServerProperties();
            else if (sql.Contains("#Database_BackupDetails")) Databases(sql);
            else if (sql.Contains("dm_db_index_physical_stats")) Fragmentation(sql, ParameterValue(parameters, "@DatabaseName"));
            else if (sql.Contains("xp_sqlagent_enum_jobs")) AgentJobs(sql);
            else if (sql.Contains("sys.configurations")) ConfigurationValue(sql, parameters);
            else if (Regex.IsMatch(sql, @"^\s*(exec\s+)?sp_configure\b", RegexOptions.IgnoreCase)) Configure(sql, parameters);
            else return false;
            return true;
        }

        private static string ParameterValue(List<Parameter> parameters, string name)
        {
            return Convert.ToString(parameters.First(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).Value, CultureInfo.InvariantCulture);
        }

        private static Column Col(string name, byte type, byte length = 0, byte precision = 0, byte scale = 0)
        {
            return new Column { Name = name, Type = type, Length = length, Precision = precision, Scale = scale };
        }

        private static string Text(JsonElement e, string name)
        {
            return e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        private static int? Number(JsonElement e, string name)
        {
            return e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : (int?)null;
        }

        private static DateTime? Date(JsonElement e, string name)
        {
            string s = Text(e, name);
            return s == null ? (DateTime?)null : DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>A datetime cast to varchar and back, as the scripts do: it keeps the minutes only.</summary>
        private static DateTime? ToMinute(DateTime? t)
        {
            return t == null ? (DateTime?)null : new DateTime(t.Value.Year, t.Value.Month, t.Value.Day, t.Value.Hour, t.Value.Minute, 0);
        }

        private void RequireEnabled(string option, string procedure)
        {
            if (Instance.Configuration[option] == 0)
            {
                throw new StatementException(15281, "SQL Server blocked access to procedure '" + procedure + "' of component '" + option + "' because this component is turned off as part of the security configuration for this server. A system administrator can enable the use of '" + option + "' by using sp_configure.");
            }
        }

        /// <summary>SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='option' (or a parameter): its value.</summary>
        private void ConfigurationValue(string sql, List<Parameter> parameters)
        {
            var name = Regex.Match(sql, @"name\s*=\s*(?:'([^']+)'|(@\w+))", RegexOptions.IgnoreCase);
            string option = name.Groups[1].Success ? name.Groups[1].Value : ParameterValue(parameters, name.Groups[2].Value);
            Send(new[] { Col("", 0x26, 4) }, new List<object[]> { new object[] { Instance.Configuration[option] } });
        }

        /// <summary>sp_configure 'option', value (a number or a parameter): advanced options need 'show advanced options' on first.</summary>
        private void Configure(string sql, List<Parameter> parameters)
        {
            foreach (Match m in Regex.Matches(sql, @"sp_configure\s+'([^']+)'\s*,\s*(\d+|@\w+)", RegexOptions.IgnoreCase))
            {
                string value = m.Groups[2].Value.StartsWith("@") ? ParameterValue(parameters, m.Groups[2].Value) : m.Groups[2].Value;
                string option = m.Groups[1].Value;
                bool advanced = AdvancedOptions.Contains(option, StringComparer.OrdinalIgnoreCase);
                if (!Instance.Configuration.ContainsKey(option) || (advanced && Instance.Configuration["show advanced options"] == 0))
                {
                    throw new StatementException(15123, "The configuration option '" + option + "' does not exist, or it may be an advanced option.");
                }
                int old = Instance.Configuration[option];
                Instance.Configuration[option] = int.Parse(value, CultureInfo.InvariantCulture);
                reply.Message(false, 15457, "Configuration option '" + option + "' changed from " + old + " to " + Instance.Configuration[option] + ". Run the RECONFIGURE statement to install.", Instance.ServerName);
            }
            reply.Done(doneToken, TokenWriter.DoneMore, 0);
        }

        private void MasterDataPath()
        {
            // The installer's query: master's data file cut before its logical name.
            string file = Instance.Description.GetProperty("masterDataFile").GetString();
            int at = file.IndexOf("master", StringComparison.OrdinalIgnoreCase);
            Send(new[] { Col("DataFilePath", 0xE7) }, new List<object[]> { new object[] { at < 0 ? "" : file.Substring(0, at) } });
        }

        /// <summary>The drives script: free MB from xp_fixeddrives, total MB from the file system, both / 1024.0.</summary>
        private void Drives()
        {
            // The script switches Ole Automation on for itself when it is off, and back at its end.
            if (Instance.Configuration["Ole Automation Procedures"] == 0 && Instance.Configuration["show advanced options"] == 0)
            {
                RequireEnabled("Ole Automation Procedures", "sys.sp_OACreate");
            }
            var rows = new List<object[]>();
            foreach (var d in Instance.Host.GetProperty("drives").EnumerateArray().OrderBy(d => d.GetProperty("letter").GetString()))
            {
                int free = d.GetProperty("freeMB").GetInt32(), total = d.GetProperty("totalMB").GetInt32();
                rows.Add(new object[] { d.GetProperty("letter").GetString(), Math.Round(free / 1024m, 6), Math.Round(total / 1024m, 6), (int)(free / (total * 1.0) * 100.0) });
            }
            Send(new[] { Col("drive", 0xE7), Col("Free", 0x6A, 0, 17, 6), Col("Total", 0x6A, 0, 17, 6), Col("Free(%)", 0x26, 4) }, rows);
        }

        /// <summary>The server info script: processors from xp_msver and the registry, memory in MB, the OS from systeminfo.</summary>
        private void ServerInfo()
        {
            RequireEnabled("xp_cmdshell", "sys.xp_cmdshell");
            var host = Instance.Host;
            string processor = host.GetProperty("processors").GetProperty("name").GetString();
            string os = host.GetProperty("os").GetString();
            Send(new[] { Col("ProcessorCount", 0x26, 4), Col("ProcessorDescription", 0xE7), Col("", 0x26, 4), Col("", 0xE7) },
                new List<object[]> { new object[] { host.GetProperty("processors").GetProperty("count").GetInt32(), processor.Length > 60 ? processor.Substring(0, 60) : processor,
                    host.GetProperty("memoryMB").GetInt32(), os.Length > 50 ? os.Substring(0, 50) : os } });
        }

        private void ServerProperties()
        {
            string version = Text(Instance.Description, "version");
            version = (version.Length > 13 ? version.Substring(0, 13) : version).Replace(".0.", ".00.");
            Send(new[] { Col("Edition", 0xE7), Col("ProductVersion", 0xE7), Col("Productlevel", 0xE7) },
                new List<object[]> { new object[] { Text(Instance.Description, "edition"), version, Text(Instance.Description, "level") } });
        }

        /// <summary>
        /// The databases script: a row per database file with the latest backup of each kind. A database whose
        /// collation or settings are NULL (an offline one) builds a NULL query, so it gives no rows; so does a NULL
        /// owner (its login gone), unless the script makes it an empty one with ISNULL.
        /// </summary>
        private void Databases(string sql)
        {
            bool ownerOrEmpty = Regex.IsMatch(sql, @"ISNULL\(\s*@owner", RegexOptions.IgnoreCase);
            var rows = new List<object[]>();
            foreach (var db in Instance.Description.GetProperty("databases").EnumerateArray())
            {
                string name = Text(db, "name");
                if (new[] { "collation", "recovery", "state" }.Any(p => Text(db, p) == null) || (Text(db, "owner") == null && !ownerOrEmpty) || Number(db, "compatibility") == null) continue;
                var backups = db.GetProperty("backups").EnumerateArray().ToList();
                Func<string, object> latest = type =>
                {
                    var finished = backups.Where(b => Text(b, "type") == type).Select(b => Date(b, "finished")).Max();
                    return (object)ToMinute(finished) ?? DBNull.Value;
                };
                foreach (var file in db.GetProperty("files").EnumerateArray())
                {
                    string path = Text(file, "path");
                    rows.Add(new object[]
                    {
                        Number(db, "id"), name, Text(db, "collation"), Text(db, "owner") ?? "", Text(db, "recovery"), Text(db, "state"),
                        Number(db, "compatibility").Value.ToString(CultureInfo.InvariantCulture), Number(db, "version"), ToMinute(Date(db, "created")),
                        path.Substring(path.LastIndexOf('\\') + 1), Text(file, "filegroup") ?? "LOG", path.Substring(0, 3),
                        (decimal)(file.GetProperty("pages").GetInt32() * 8 / 1024), latest("D"), latest("I"), latest("L")
                    });
                }
            }
            Send(new[]
            {
                Col("DatabaseID", 0x26, 4), Col("DatabaseName", 0xE7), Col("Collation", 0xE7), Col("Owner", 0xE7), Col("RecoveryModel", 0xE7), Col("State", 0xE7),
                Col("CompatibilityLevel", 0xE7), Col("DatabaseVersion", 0x26, 4), Col("CreateDate", 0x6F, 8), Col("File", 0xE7), Col("FileGroup", 0xE7), Col("Drive", 0xE7),
                Col("SizeInMb", 0x6A, 0, 18, 0), Col("LatestFullBackup", 0x6F, 8), Col("LatestDifferentialBackup", 0x6F, 8), Col("LatestLogBackup", 0x6F, 8)
            }, rows);
        }

        /// <summary>
        /// The fragmentation script for @DatabaseName: a row per fragmented index level (only the leaf level when the
        /// script keeps index_level 0), ordered by object id (as text) descending. Its cursor writes each index's name
        /// over the rows of that index ('NOT-AVAILABLE' for a heap), or over every row of the same table when its
        /// update does not key on the index id, so that all of a table's rows end with the name of its last index.
        /// </summary>
        private void Fragmentation(string sql, string databaseName)
        {
            bool leafOnly = Regex.IsMatch(sql, @"index_level\s*=\s*0"), byIndex = Regex.IsMatch(sql, @"Index_ID\s*=\s*@IndIDVar1");
            var db = Instance.Description.GetProperty("databases").EnumerateArray().FirstOrDefault(d => string.Equals(Text(d, "name"), databaseName, StringComparison.OrdinalIgnoreCase));
            if (db.ValueKind == JsonValueKind.Undefined) return;
            var rows = new List<object[]>();
            foreach (var table in db.GetProperty("tables").EnumerateArray().OrderByDescending(t => t.GetProperty("id").GetInt32().ToString(CultureInfo.InvariantCulture), StringComparer.Ordinal))
            {
                // Each index's levels: the leaf's fragmentation, then those of the levels above it.
                var levels = table.GetProperty("indexes").EnumerateArray()
                    .SelectMany(i => new[] { i.GetProperty("fragmentation").GetDouble() }.Concat(leafOnly || !i.TryGetProperty("upperLevels", out JsonElement u) ? new double[0] : u.EnumerateArray().Select(l => l.GetDouble()))
                        .Where(f => f != 0).Select(f => new { index = i, fragmentation = f })).ToList();
                if (levels.Count == 0) continue;
                string lastName = Text(levels.Last().index, "name") ?? "NOT-AVAILABLE";
                foreach (var level in levels)
                {
                    var index = level.index;
                    double fragmentation = Math.Round(level.fragmentation, 3);
                    string type = Text(index, "type");
                    double limit = type == "HEAP" ? 10.0 : 30.0;
                    string recommendation = type == "HEAP" ? (fragmentation > limit ? "CREATE A CLUSTERED INDEX THEN DROP IT" : "NO ACTION REQUIRED")
                        : type == "CLUSTERED INDEX" || type == "NONCLUSTERED INDEX" ? (fragmentation > limit ? "REBUILD THIS INDEX" : "DEFRAG THIS INDEX") : null;
                    rows.Add(new object[]
                    {
                        Text(db, "name"), Text(table, "name"), index.GetProperty("id").GetInt32().ToString(CultureInfo.InvariantCulture), byIndex ? Text(index, "name") ?? "NOT-AVAILABLE" : lastName, type,
                        index.GetProperty("sizeMB").GetDecimal().ToString("0.0", CultureInfo.InvariantCulture), (object)Date(index, "statistics") ?? DBNull.Value,
                        fragmentation.ToString("G6", CultureInfo.InvariantCulture), (object)recommendation ?? DBNull.Value
                    });
                }
            }
            if (rows.Count == 0) return;
            Send(new[]
            {
                Col("DatabaseName", 0xE7), Col("ObjectName", 0xE7), Col("Index_ID", 0xE7), Col("IndexNAME", 0xE7), Col("Index_Type_DESC", 0xE7),
                Col("IndexSize(MB)", 0xE7), Col("last_updated", 0x6F, 8), Col("Avg_Fragmentation_In_Percent", 0xE7), Col("Recommendation", 0xE7)
            }, rows);
        }

        /// <summary>
        /// The agent jobs script: each job joined to its history rows of its last run (step 0); the last run date adds
        /// run_time unpacked to seconds and the duration (unpacked too, or the packed number as seconds where the script
        /// adds run_duration itself), and is cast to varchar; the duration is unpacked from DDHHMMSS.
        /// </summary>
        private void AgentJobs(string sql)
        {
            bool packedDuration = Regex.IsMatch(sql, @"\+\s*run_duration\s*\)\s*/\s*86400");
            RequireEnabled("Agent XPs", "master.dbo.xp_sqlagent_enum_jobs");
            string[] statuses = { "Fail", "Success", "Retry", "Cancel", "In progress" };
            var rows = new List<object[]>();
            foreach (var job in Instance.Description.GetProperty("jobs").EnumerateArray())
            {
                var history = job.GetProperty("history").EnumerateArray()
                    .Where(h => Number(h, "date") == Number(job, "lastRunDate") && Number(h, "time") == Number(job, "lastRunTime")).Cast<JsonElement?>().ToList();
                if (history.Count == 0) history.Add(null);
                foreach (var h in history)
                {
                    object status = DBNull.Value, lastRun = DBNull.Value, duration = DBNull.Value;
                    if (h != null)
                    {
                        int date = Number(h.Value, "date").Value, time = Number(h.Value, "time").Value, run = Number(h.Value, "duration").Value;
                        status = statuses[Number(h.Value, "status").Value];
                        int runSeconds = run / 1000000 * (3600 * 24) + run / 10000 % 100 * 3600 + run / 100 % 100 * 60 + run % 100;
                        double seconds = time * .36 + (time % 10000) * (.6 - .36) + (time % 100) * (1 - .6) + (packedDuration ? run : runSeconds);
                        var at = DateTime.ParseExact(date.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture).AddMilliseconds(Math.Round(seconds * 300) / 0.3);
                        lastRun = at.ToString("MMM", CultureInfo.InvariantCulture) + " " + at.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2) + " " + at.Year + " "
                            + (at.Hour % 12 == 0 ? 12 : at.Hour % 12).ToString(CultureInfo.InvariantCulture).PadLeft(2) + ":" + at.ToString("mm", CultureInfo.InvariantCulture) + (at.Hour < 12 ? "AM" : "PM");
                        if (run > 0) duration = runSeconds;
                    }
                    rows.Add(new object[] { Text(job, "name"), Number(job, "enabled") == 1 ? "Enabled" : "Disabled", status, Text(job, "category"), lastRun, duration });
                }
            }
            Send(new[] { Col("JobName", 0xE7), Col("Enabled", 0xE7), Col("LastRunStatus", 0xE7), Col("Category", 0xE7), Col("LastRunDate", 0xE7), Col("Duration(ms)", 0x26, 4) }, rows);
        }
    }
}
