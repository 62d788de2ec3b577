/*
 * Flags SQL Server instances whose databases are owned by more than one login other than sa. Check
 * walks each service of the SQL Server type and counts the distinct non-sa owners across its
 * databases. It inserts an issue of type 2002 when that count is above one, e.g. owners sa, x, y,
 * x give two and raise an issue.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class ServiceCheckTooManyDatabaseOwners : IssueTypeCheckBase
    {
        public ServiceCheckTooManyDatabaseOwners()
        {
            IssueTypeId = 2002;
        }

        public override void Check()
        {
            String connection = ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"];
            HealthCheckDataContext context = new HealthCheckDataContext(connection); 
            foreach (var instance in context.Services.Where(s => s.ServiceTypeID == (int)ServiceEnum.SQLServer)) //SQL Server instances only
            {
                int dbOwnerCount = 0;
                Issue issue;

                dbOwnerCount = GetDatabaseOwnerCount(instance);

                if (dbOwnerCount > 1)
                {
                    issue = new Issue();

                    IssueType it = context.IssueTypes.FirstOrDefault(i => i.IssueTypeId == this.IssueTypeId);
                    issue.IssueType = it;
                    issue.TargetId = instance.ServiceID;
                    issue.Description = it.Description.Replace("{InstanceName}", instance.InstanceName);

                    context.Issues.InsertOnSubmit(issue);
                }
                // SubmitChanges runs once per instance inside the loop, so issues for earlier
                // instances are already saved if a later one fails.
                context.SubmitChanges();
            }

        }

        public Int32 GetDatabaseOwnerCount(Service instance)
        {
            // The sa test ignores case but Distinct does not, so owners sa, SA, dom\x, DOM\X and
            // dom\y count as three, not two.
            var dbOwners = instance.Databases.Where(d => d.Owner.ToLower() != "sa")
                                             .Select(d => d.Owner);
            return dbOwners.Distinct().Count();
        }
    }
}
