/*
 * Flags each service whose xp_cmdshell setting equals 1 with an issue of type 2006, filling the
 * {InstanceName} placeholder from the related service.
 */
using System;
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class ServiceCheckXPcmdshellEnabled : IssueTypeCheckBase
    {
        public ServiceCheckXPcmdshellEnabled()
        {
            IssueTypeId = 2006;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);

            // Only a value of exactly 1 matches, so 0 or any other number raises nothing.
            var query = from ss in dc.ServiceSettings
                        where ss.Name == "xp_cmdshell"
                        && Convert.ToInt32(ss.Value) == 1
                        select ss;

            foreach (ServiceSetting ss in query)
            {
                // The issue type is looked up again for each matching setting, and each row stays
                // queued until the single SubmitChanges below.
                IssueType issueType = dc.IssueTypes.FirstOrDefault(i => i.IssueTypeId == this.IssueTypeId);
                Issue issue = new Issue();
                issue.IssueType = issueType;
                issue.TargetId = ss.ServiceId;
                issue.Description = issueType.Description.Replace("{InstanceName}", ss.Service.InstanceName);
                dc.Issues.InsertOnSubmit(issue);
            }

            dc.SubmitChanges();
        }
    }
}
