// Part of the SQL Server stand-in (see Program.cs): splits T-SQL batches into statements and rewrites
// the repository side's T-SQL into SQLite's dialect.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    static class Sql
    {
        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "USE", "BACKUP", "RESTORE", "EXEC", "EXECUTE",
            "RETURN", "DECLARE", "PRINT", "TRUNCATE", "SET", "BEGIN", "END", "COMMIT", "ROLLBACK"
        };

        /// <summary>Splits a batch at semicolons and at the keywords that begin a statement; comments are dropped.</summary>
        public static List<string> Split(string sql)
        {
            var statements = new List<string>();
            var current = new StringBuilder();
            string first = null, previous = null;
            int depth = 0, caseDepth = 0;
            bool routine = false;
            Action flush = () =>
            {
                string s = current.ToString().Trim();
                if (s.Length > 0) statements.Add(s);
                current.Clear();
                first = null;
                caseDepth = 0;
            };
            for (int i = 0; i < sql.Length;)
            {
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                if (c == '-' && next == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    current.Append(' ');
                }
                else if (c == '/' && next == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    current.Append(' ');
                }
                else if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    int j = i + 1;
                    while (j < sql.Length && !(sql[j] == close && (j + 1 >= sql.Length || sql[j + 1] != close))) j += sql[j] == close ? 2 : 1;
                    current.Append(sql, i, Math.Min(j + 1, sql.Length) - i);
                    i = j + 1;
                }
                else if (c == ';' && depth == 0 && !routine)
                {
                    flush();
                    i++;
                }
                else if ((char.IsLetter(c) || c == '_') && (i == 0 || !IsWordChar(sql[i - 1])))
                {
                    int j = i;
                    while (j < sql.Length && IsWordChar(sql[j])) j++;
                    string word = sql.Substring(i, j - i).ToUpperInvariant();
                    if (word == "CASE") caseDepth++;
                    bool endOfCase = word == "END" && caseDepth > 0;
                    if (endOfCase) caseDepth--;
                    if (first != null && depth == 0 && !routine && !endOfCase && StatementStarts.Contains(word)
                        && !((word == "SET" || word == "ROLLBACK") && (first == "UPDATE" || first == "ALTER")))
                    {
                        flush();
                    }
                    if (first == null) first = word;
                    else if (first == "CREATE" && previous == "CREATE" && (word == "PROCEDURE" || word == "PROC" || word == "FUNCTION")) routine = true;
                    previous = word;
                    current.Append(sql, i, j - i);
                    i = j;
                }
                else
                {
                    if (c == '(') depth++;
                    if (c == ')') depth--;
                    current.Append(c);
                    i++;
                }
            }
            flush();
            return statements;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
        }

        /// <summary>Rewrites one statement for SQLite.</summary>
        public static string ToSqlite(string s)
        {
            s = Regex.Replace(s, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"CONVERT\s*\(\s*Int\s*,\s*(SCOPE_IDENTITY|@@IDENTITY)\s*\(?\s*\)?\s*\)|\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bLEN\s*\(", "LENGTH(", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"(?<![\w'])N'", "'");
            s = Regex.Replace(s, @"^TRUNCATE\s+TABLE\b", "DELETE FROM", RegexOptions.IgnoreCase);
            // The seed and increment of IDENTITY are dropped: in SQLite only an INTEGER PRIMARY
            // KEY column is numbered by itself, one past the largest key, where SQL Server numbers
            // an IDENTITY column from its seed by its increment.
            s = Regex.Replace(s, @"\bINT\s+IDENTITY\s*(\(\s*\d+\s*,\s*\d+\s*\))?", "INTEGER", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\b(NON)?CLUSTERED\b|\bON\s+\[?PRIMARY\]?(?=\s*(\)|$|,))", "", RegexOptions.IgnoreCase);
            var top = Regex.Match(s, @"^SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                s = "SELECT " + s.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            }
            return s;
        }

        /// <summary>The name in a [bracketed] or plain identifier, without dbo.</summary>
        public static string Name(string identifier)
        {
            var parts = identifier.Split('.');
            // Any schema part is dropped, so dbo.Orders and sales.Orders give the same name, where
            // SQL Server keeps tables of different schemas apart.
            return parts[parts.Length - 1].Trim().TrimStart('[').TrimEnd(']').Replace("]]", "]");
        }
    }
}
