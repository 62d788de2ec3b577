/*
 * Flags large, heavily fragmented clustered indexes with an issue of type 6001, one per index, all
 * written together by the final SubmitChanges.
 */
using System;
using System.Linq;
using SQLServerHealthCheck.Model;
using System.Configuration;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class PerformanceCheckFragmentedClusteredIndexes : IssueTypeCheckBase
    {
        public PerformanceCheckFragmentedClusteredIndexes()
        {
            IssueTypeId = 6001;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            // All three conditions must hold and both bounds are strict: an index with size 600
            // and fragmentation 60 is flagged, while size 500 or fragmentation 50 is not.
            var query = from i in dc.Indexes
                        where i.IndexType == "CLUSTERED INDEX"
                        && i.IndexSize > 500
                        && i.Fragmentation > 50
                        select i;

            foreach (Model.Index i in query)
            {
                Issue issue = new Issue();
                IssueType issueType = dc.IssueTypes.FirstOrDefault(i2 => i2.IssueTypeId == this.IssueTypeId);
                issue.IssueType = issueType;
                issue.TargetId = i.IndexID;

                // The three placeholders are filled from the index, its parent table and that
                // table's database.
                issue.Description = issueType.Description.Replace("{DatabaseName}", i.Table.Database.DatabaseName).Replace("{IndexName}", i.IndexName).Replace("{TableName}", i.Table.TableName);
                dc.Issues.InsertOnSubmit(issue);
            }

            dc.SubmitChanges();
        }
    }
}
