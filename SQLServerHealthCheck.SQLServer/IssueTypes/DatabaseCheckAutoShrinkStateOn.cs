/*
 * Records issue type 3011 for every stored database whose IsAutoShrink is true. Check opens a LINQ
 * to SQL context from the app setting and looks up the issue type row. It queues one Issue per
 * database, with the name substituted for "{Database}", and a single SubmitChanges writes them
 * all.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class DatabaseCheckAutoShrinkStateOn:IssueTypeCheckBase
    {
        public DatabaseCheckAutoShrinkStateOn()
        {
            IssueTypeId = 3011;
        }

        public override void Check()
        {

            var hctx = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            var issues = (from d in hctx.Databases where d.IsAutoShrink == true select d);
            foreach (var database in issues)
            {

                // The type row is fetched again for each database; if no row has this id,
                // issueType is null and the Description access below throws before anything is
                // submitted.
                var issueType = hctx.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                Issue issue = new Issue();
                issue.IssueType = issueType;
                issue.TargetId = database.DatabaseID;
                issue.Description = issueType.Description.Replace("{Database}", database.DatabaseName);
                hctx.Issues.InsertOnSubmit(issue);

            }

            hctx.SubmitChanges();
        }
    }
}
