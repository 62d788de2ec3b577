/*
 * Records issue type 3003 for databases that have a file whose name contains "mdf" and whose drive
 * contains "C". The query yields the database once per matching file, so two such files produce
 * two issues. Each issue fills "{Database}" in the type's description, and the inserts are written
 * by a single SubmitChanges.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class DatabaseCheckMdfFileonCdrive : IssueTypeCheckBase
    {

        public DatabaseCheckMdfFileonCdrive()
        {
            IssueTypeId = 3003;
        }



        public override void Check()
        {
            var hctx = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            var issues = (from d in hctx.Databases
                          from df in d.DatabaseFiles
                          where df.File.Contains("mdf") && df.Drive.Contains("C")
                          select d);
            foreach (var Database in issues)
            {
                Issue issue = new Issue();
                var issueType = hctx.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                issue.IssueType = issueType;
                issue.TargetId = Database.DatabaseID;
                issue.Description = issueType.Description.Replace("{Database}", Database.DatabaseName);
                hctx.Issues.InsertOnSubmit(issue);

            }

            hctx.SubmitChanges();
        }
    }
}
