// Stand-in for SQLCMD, the command-line tool of SQL Server, which is not available here. It runs a script
// file against a server with Integrated Security: sqlcmd -S server [-v name=value ...] -i file
// :setvar lines and -v set scripting variables, $(name) is replaced by its value, GO ends a batch.
// Errors are printed as SQLCMD prints them and the script goes on; the exit code is 0, as without -b.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

static class Sqlcmd
{
    static int Main(string[] args)
    {
        string server = "localhost", input = null;
        var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < args.Length; i++)
        {
            string option = args[i].Length >= 2 ? args[i].Substring(0, 2) : args[i];
            string value = args[i].Length > 2 ? args[i].Substring(2) : (i + 1 < args.Length ? args[++i] : "");
            if (option == "-S") server = value;
            else if (option == "-i") input = value;
            else if (option == "-v")
            {
                int equals = value.IndexOf('=');
                variables[value.Substring(0, equals)] = value.Substring(equals + 1).Trim('"');
            }
        }
        if (input == null)
        {
            Console.Error.WriteLine("Sqlcmd: '-i': an input file is required.");
            return 1;
        }
        using (var connection = new SqlConnection("Server=" + server + ";Database=master;Integrated Security=True"))
        {
            connection.Open();
            var batch = new StringBuilder();
            foreach (string line in File.ReadAllLines(input.Replace('\\', Path.DirectorySeparatorChar)))
            {
                var setvar = Regex.Match(line, @"^\s*:setvar\s+(\w+)\s+""?(.*?)""?\s*$", RegexOptions.IgnoreCase);
                if (setvar.Success)
                {
                    variables[setvar.Groups[1].Value] = setvar.Groups[2].Value;
                }
                else if (Regex.IsMatch(line, @"^\s*GO\s*$", RegexOptions.IgnoreCase))
                {
                    Run(connection, batch.ToString(), variables);
                    batch.Clear();
                }
                else
                {
                    batch.AppendLine(line);
                }
            }
            Run(connection, batch.ToString(), variables);
        }
        return 0;
    }

    static void Run(SqlConnection connection, string batch, Dictionary<string, string> variables)
    {
        if (batch.Trim().Length == 0) return;
        try
        {
            string sql = Regex.Replace(batch, @"\$\((\w+)\)", m =>
            {
                if (!variables.ContainsKey(m.Groups[1].Value)) throw new ArgumentException("'" + m.Groups[1].Value + "' scripting variable not defined.");
                return variables[m.Groups[1].Value];
            });
            using (var command = new SqlCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }
        catch (SqlException e)
        {
            foreach (SqlError error in e.Errors)
            {
                Console.Error.WriteLine("Msg " + error.Number + ", Level " + error.Class + ", State " + error.State + ", Server " + error.Server + ", Line " + error.LineNumber);
                Console.Error.WriteLine(error.Message);
            }
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine("Sqlcmd: Error: " + e.Message);
        }
    }
}
