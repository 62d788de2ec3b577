// Part of the SQL Server stand-in (see Program.cs): the instance-side queries that SQLite cannot run,
// recognised by what they read and answered from the host description file.
using System.Collections.Generic;

namespace SqlServerStandIn
{
    partial class Session
    {
        /// <summary>True when the batch was one of the instance-side queries and has been answered.</summary>
        private bool Answer(string sql, List<Parameter> parameters)
        {
            if (sql.Contains("sys.sysaltfiles"))
            {
                // The installer's master data path: master's data file cut before its logical name.
                string file = Instance.Description.GetProperty("masterDataFile").GetString();
                int at = file.ToLowerInvariant().LastIndexOf("master");
                Send(new[] { new Column { Name = "DataFilePath", Type = 0xE7 } }, new List<object[]> { new object[] { at < 0 ? "" : file.Substring(0, at) } });
                return true;
            }
            return false;
        }
    }
}
