/*
 * Flags each stored table that has no index marked IS_PK and whose TotalSize, converted to an
 * integer, is above 100 * 1024 = 102400, so a TotalSize of 102400 itself is not flagged. Each
 * flagged table gets one issue of type 5001, with {DatabaseName} and {TableName} replaced in its
 * description, and one SubmitChanges saves them all.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class PerformanceCheckTableNoPrimayKey : IssueTypeCheckBase
    {
        public PerformanceCheckTableNoPrimayKey()
        {
            IssueTypeId = 5001;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);
            var q = from t in dc.Tables
                        where t.Indexes.Count(i=>i.IS_PK==true)==0 && Convert.ToInt32(t.TotalSize) > 100 * 1024
                        select t;
            foreach(var l in q)
            {
                Issue issue = new Issue();
                IssueType issueType = dc.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                issue.IssueType = issueType;
                // TargetId holds the table's ID, not the database's.
                issue.TargetId = l.TableID;
                issue.Description = issueType.Description.Replace("{DatabaseName}", l.Database.DatabaseName).Replace("{TableName}", l.TableName);
                dc.Issues.InsertOnSubmit(issue);
            }
            dc.SubmitChanges();
        }
    }
}
