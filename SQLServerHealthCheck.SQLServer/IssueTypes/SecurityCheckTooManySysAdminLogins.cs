/*
 * Counts, per service, the logins holding server role 9 other than sa and NT AUTHORITY\SYSTEM, and
 * raises an issue of type 2003 for each service with more than three. Grouping runs in the query,
 * so only service ids and counts come back, and the issues are queued and written by one
 * SubmitChanges.
 */
using System;
using System.Linq;
using SQLServerHealthCheck.Model;
using System.Configuration;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class SecurityCheckTooManySysAdminLogins : IssueTypeCheckBase
    {
        public SecurityCheckTooManySysAdminLogins()
        {
            IssueTypeId = 2003;
        }
        
        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);


            var query = from lsr in dc.LoginServerRoles
                        where lsr.ServerRoleId == 9
                        && lsr.Login.Name != "sa"
                        && lsr.Login.Name != @"NT AUTHORITY\SYSTEM"
                        group lsr by lsr.Login.ServiceId into groupserviceIDs
                        select new 
                        { 
                            serviceID = groupserviceIDs.Key,
                            count =  groupserviceIDs.Count()
                        };

            foreach (var item in query)
            {
                // Four counted logins on a service raise an issue, while three do not.
                if (item.count > 3)
                {
                    // Looks like there's too many system admin logins set up

                    IssueType issueType = dc.IssueTypes.FirstOrDefault(i => i.IssueTypeId == this.IssueTypeId);
                    Issue issue = new Issue();
                    issue.IssueType = issueType;
                    // TargetId holds the service id, not a login id, and a matching Service row
                    // must exist because its InstanceName is read.
                    issue.TargetId = item.serviceID;
                    // The grouping key is a service id, so the service is looked up by it.
                    Service service = dc.Services.FirstOrDefault(sn => sn.ServiceID == item.serviceID);
                    issue.Description = issueType.Description.Replace("{InstanceName}", service.InstanceName);
                    dc.Issues.InsertOnSubmit(issue);
                }
            }

            dc.SubmitChanges();
        }
    }
}
