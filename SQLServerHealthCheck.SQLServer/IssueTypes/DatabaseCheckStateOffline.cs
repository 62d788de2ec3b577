/*
 * Records an issue for each database whose State is anything other than ONLINE, filling {Database}
 * in the issue type's description template. All new issues are saved together in a single
 * SubmitChanges call.
 */
namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    using Model;
    using System;
    using System.Configuration;
    using System.Linq;

    public class DatabaseCheckStateOffline : IssueTypeCheckBase
    {
        public DatabaseCheckStateOffline()
                :base()
        {
            IssueTypeId = 3004;
        }

        public override void Check()
        {
            HealthCheckDataContext ctx = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            var offlineDbs = ctx.Databases.Where(d => d.State != "ONLINE");

            foreach (Database db in offlineDbs)
            {
                // The issue type is looked up again on every pass, and each Issue is only queued
                // until SubmitChanges runs below.
                var issue = ctx.IssueTypes.FirstOrDefault(it => it.IssueTypeId == IssueTypeId);
                Issue i = new Issue();
                
                i.IssueType = issue;
                i.TargetId = db.DatabaseID;
                i.Description = issue.Description.Replace("{Database}", db.DatabaseName);

                ctx.Issues.InsertOnSubmit(i);
            }

            ctx.SubmitChanges();
        }
    }
}
