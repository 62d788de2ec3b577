/*
 * Records issue type 5002 for indexes of type "HEAP" whose IndexSize is above 100. Each issue
 * targets the index's id rather than a database id. Its description is filled from the index's
 * table and that table's database, and all inserts are saved by one SubmitChanges.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class PerformanceCheckHasNoClustered : IssueTypeCheckBase

    {
        public PerformanceCheckHasNoClustered()
        {
            IssueTypeId = 5002;
        }

        public override void Check()
        {


            var hctx = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            // The comparison is strict, so an IndexSize of exactly 100 is not reported.
            var issues = hctx.Indexes.Where(i => (i.IndexType == "HEAP") && (i.IndexSize > 100));
            foreach (var Index in issues)
            {

                Issue issue = new Issue();
                var issueType = hctx.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                issue.IssueType = issueType;
                issue.TargetId = Index.IndexID;
                // This template uses {DatabaseName} and {TableName}, not the {Database}
                // placeholder that the database checks use.
                issue.Description = issueType.Description.Replace("{DatabaseName}", Index.Table.Database.DatabaseName).Replace("{TableName}", Index.Table.TableName);
                hctx.Issues.InsertOnSubmit(issue);

            }

            hctx.SubmitChanges();

        }
    }
}
