/*
 * Records one issue of type 3009 for each stored database file whose MaxSize is not -1. Each issue
 * fills {Database}, {MaxSize} and {FileName} in the issue type's description with that file's
 * values, and one SubmitChanges at the end saves all of them.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class DatabaseCheckMaxFileGrowthStateOn : IssueTypeCheckBase
    {
        public DatabaseCheckMaxFileGrowthStateOn()
        {
            IssueTypeId = 3009;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);
            var q = from d in dc.DatabaseFiles
                    where d.MaxSize!= -1 
                    select d;
            foreach (var l in q)
            {
                IssueType issueType = dc.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                Issue issue = new Issue();
                issue.IssueType = issueType;
                // TargetId is the file's database, so several flagged files in one database give
                // several issues with the same target.
                issue.TargetId = l.DatabaseID;
                issue.Description = issueType.Description.Replace("{Database}", l.Database.DatabaseName).Replace("{MaxSize}", l.MaxSize.ToString()).Replace("{FileName}",l.File.ToString());
                dc.Issues.InsertOnSubmit(issue);
            }
            dc.SubmitChanges();
        }
    }
}
