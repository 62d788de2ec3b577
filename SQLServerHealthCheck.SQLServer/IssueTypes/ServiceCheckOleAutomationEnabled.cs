/*
 * Records an issue for each service setting showing Ole Automation Procedures switched on. Check
 * reads the connection string that the installer saved and queues one Issue of type 2005 per
 * setting with that name whose value converts to 1. All queued issues are saved in a single
 * SubmitChanges call, which writes nothing when no setting matches.
 */
using System;
using System.Linq;

using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class ServiceCheckOleAutomationEnabled : IssueTypeCheckBase
    {        
        public ServiceCheckOleAutomationEnabled()
        {
            IssueTypeId = 2005;
        }

        public override void Check()
        {
            String connection = ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"];
            HealthCheckDataContext context = new HealthCheckDataContext(connection);
            
            foreach (ServiceSetting ss in context.ServiceSettings.Where(ss =>
                                      (ss.Name == "Ole Automation Procedures"
                                      && Convert.ToInt32(ss.Value) == 1)))
            {
                IssueType it;
                Issue issue;

                it = context.IssueTypes.FirstOrDefault(i => i.IssueTypeId == this.IssueTypeId);

                issue = new Issue();
                issue.IssueType = it;
                issue.TargetId = ss.ServiceId; ;
                // The issue type's description is a template, and {InstanceName} is replaced with
                // the owning service's instance name.
                issue.Description = it.Description.Replace("{InstanceName}", ss.Service.InstanceName);

                context.Issues.InsertOnSubmit(issue);
            }
            context.SubmitChanges();
            
        }
    }
}
