/*
 * Flags databases where a log file and a primary-filegroup file share a drive other than C and the
 * primary file is over 1024 MB. Log files are joined to primary files of the same database. Each
 * matching pair becomes one Issue of type 3007, so a database with two qualifying log files gets
 * two issues.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class DatabaseCheckDataAndLogonSameDrive : IssueTypeCheckBase
    {

        public DatabaseCheckDataAndLogonSameDrive()
        {

            IssueTypeId = 3007;

        }

        public override void Check()
        {
            var hctx = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            // The matches are substring tests: any filegroup containing "LOG" or "PRIMARY"
            // qualifies, and any drive string containing "C" is skipped. For example, log and
            // primary both on "D:" with a 2048 MB primary give an issue, while a 1024 MB primary
            // does not.
            var issues = from l in hctx.DatabaseFiles.Where(df => df.FileGroup.Contains("LOG"))
                         join p in hctx.DatabaseFiles.Where(df => df.FileGroup.Contains("PRIMARY"))
                         on l.DatabaseID equals p.DatabaseID
                         where (l.Drive.Contains("C") == false)
                         && (p.Drive.Contains("C") == false)
                         && (p.Drive == l.Drive)
                         && (p.SizeInMb > 1024)

                         select new { DatabaseId = l.DatabaseID, DatabaseName = l.Database.DatabaseName, logFile = l.File, primFile = p.File, drive = p.Drive };

            foreach (var issue in issues)
            {
                Issue iss = new Issue();
                var issueType = hctx.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                iss.IssueType = issueType;
                iss.TargetId = issue.DatabaseId;
                // The type's description template is filled with the database name, the log file
                // and the shared drive.
                iss.Description = issueType.Description.Replace("{Database}", issue.DatabaseName)
                    .Replace("{Logfile}", issue.logFile.ToString())
                    .Replace("{Drive}", issue.drive.ToString());
                hctx.Issues.InsertOnSubmit(iss);
            }

            hctx.SubmitChanges();
        }
    }
}
