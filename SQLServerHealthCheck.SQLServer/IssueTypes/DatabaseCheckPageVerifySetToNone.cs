/*
 * Flags every database whose PageVerify value is 0 with an issue of type 3012, queuing the rows on
 * one data context and writing them in a single SubmitChanges call.
 */
using System;
using System.Linq;
using SQLServerHealthCheck.Model;
using System.Configuration;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class DatabaseCheckPageVerifySetToNone : IssueTypeCheckBase
    {
        public DatabaseCheckPageVerifySetToNone()
        {
            IssueTypeId = 3012;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            var query = from d in dc.Databases
                        where d.PageVerify == 0
                        select d;

            foreach (Database d in query)
            {
                // The issue type row with this id must exist, since its Description is read next,
                // where the {Database} placeholder is swapped for the database name.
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
