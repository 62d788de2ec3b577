/*
 * Raises one Issue per service whose MixedModeEnabled setting has the value 1, targeting that
 * service and filling the instance name into the issue type's description template; the issues are
 * queued in the loop and written in one submit.
 */
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class ServiceCheckMixedAuthenticationMode: IssueTypeCheckBase
    {
        public ServiceCheckMixedAuthenticationMode()
        {
            IssueTypeId = 2007;
        }

        public override void Check()
        {
            var dc = new HealthCheckDataContext( ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"] );

            var setting = from ss in dc.ServiceSettings
                          where ss.Name == "MixedModeEnabled" && System.Convert.ToInt32(ss.Value) == 1
                          select ss;

            foreach (var item in setting)
            {
                var thisIssueType = dc.IssueTypes.FirstOrDefault( i => i.IssueTypeId == this.IssueTypeId );
                Issue issue = new Issue();
                issue.IssueType = thisIssueType;
                issue.TargetId = item.ServiceId;
                issue.Description = thisIssueType.Description.Replace("{InstanceName}", item.Service.InstanceName);
                dc.Issues.InsertOnSubmit( issue );
            }

            dc.SubmitChanges();
        }
    }

}
