/*
 * Flags every database whose recovery model is full but that has no recorded log backup, adding
 * one issue of type 3001 per database. One data context reads Databases and queues the Issue rows,
 * which a single SubmitChanges call writes at the end.
 */
using System;
using System.Linq;
using SQLServerHealthCheck.Model;
using System.Configuration;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class DatabaseCheckFullRecoveryModelWithNoLogBackup : IssueTypeCheckBase
    {
        public DatabaseCheckFullRecoveryModelWithNoLogBackup()
        {
            IssueTypeId = 3001;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            // Lowercasing lets "FULL" or "Full" match as well, and a null LatestLogBackup counts
            // as never backed up.
            var query = from d in dc.Databases
                        where d.RecoveryModel.ToLower() == "full"
                        && d.LatestLogBackup.HasValue == false
                        select d;

            foreach (Database d in query)
            {
                IssueType issueType = dc.IssueTypes.FirstOrDefault(i => i.IssueTypeId == this.IssueTypeId);
                Issue issue = new Issue();
                issue.IssueType = issueType;
                issue.TargetId = d.DatabaseID;
                issue.Description = issueType.Description.Replace("{Database}", d.DatabaseName);
                dc.Issues.InsertOnSubmit(issue);
            }

            dc.SubmitChanges();
        }
    }
}
