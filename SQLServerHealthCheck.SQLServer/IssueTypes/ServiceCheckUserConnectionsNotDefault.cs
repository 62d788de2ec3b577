/*
 * Flags each service whose user connections setting is nonzero with an issue of type 2008,
 * targeting the service id and naming its instance in the description.
 */
using System;
using System.Linq;
using SQLServerHealthCheck.Model;
using System.Configuration;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class ServiceCheckUserConnectionsNotDefault : IssueTypeCheckBase
    {
        public ServiceCheckUserConnectionsNotDefault()
        {
            IssueTypeId = 2008;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            // The Value is converted to an integer inside the query, so "0" passes without an
            // issue while "500" is flagged.
            var query = from ss in dc.ServiceSettings
                        where ss.Name == "user connections"
                        && Convert.ToInt32(ss.Value) != 0
                        select ss;

            foreach (ServiceSetting ss in query)
            {
                IssueType issueType = dc.IssueTypes.FirstOrDefault(i => i.IssueTypeId == this.IssueTypeId);
                Issue issue = new Issue();
                issue.IssueType = issueType;
                issue.TargetId = ss.ServiceId;
                issue.Description = issueType.Description.Replace("{InstanceName}", ss.Service.InstanceName);
                dc.Issues.InsertOnSubmit(issue);
            }

            // All queued issues are written in this one call.
            dc.SubmitChanges();
        }
    }
}
