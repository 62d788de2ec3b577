/*
 * Finds SQL Server services whose product version is behind the highest known version for their
 * release line, and records an issue for each. The highest version for each line is read first
 * from SQLServerVersions. That value is used both in the service filter and to fill {newSP} in the
 * description, and all issues are saved together at the end.
 */
namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    using Model;
    using System;
    using System.Configuration;
    using System.Linq;

    public class ServiceCheckNotLatestServicePack : IssueTypeCheckBase
    {
        public ServiceCheckNotLatestServicePack()
                    : base()
        {
            IssueTypeId = 2001;
        }
        public override void Check()
        {
            HealthCheckDataContext ctx = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);
            // Max on strings picks the greatest version with this prefix in string order, and
            // these three values must exist before the service query below is built.
            string maxSP2005 = ctx.SQLServerVersions.Where(s => s.Version.StartsWith("9")).Max(s => s.Version);
            string maxSP2008 = ctx.SQLServerVersions.Where(s => s.Version.StartsWith("10.0")).Max(s => s.Version);
            string maxSP2008R2 = ctx.SQLServerVersions.Where(s => s.Version.StartsWith("10.5")).Max(s => s.Version);

            Issue issue;
            // Versions are compared as strings, so a service at 9.00.4035 counts as behind when
            // the highest 9 version is 9.00.5000. Services outside the three prefixes are never
            // selected.
            var outOfDate = ctx.Services.Where(s => (s.ProductVersion.StartsWith("9") && s.ProductVersion.CompareTo(maxSP2005) < 0) ||
                                                    (s.ProductVersion.StartsWith("10.0") && s.ProductVersion.CompareTo(maxSP2008) < 0) ||
                                                    (s.ProductVersion.StartsWith("10.5") && s.ProductVersion.CompareTo(maxSP2008R2) < 0));
            string newSP;
            foreach (var service in outOfDate)
            {
                // Reset for each service. The branches below mirror the three prefixes of the
                // filter, so one of them sets the value for every selected service.
                newSP = "";
                if (service.ProductVersion.StartsWith("9"))
                {
                    newSP = maxSP2005;
                }
                else if (service.ProductVersion.StartsWith("10.0"))
                {
                    newSP = maxSP2008;
                }
                else if (service.ProductVersion.StartsWith("10.5"))
                {
                    newSP = maxSP2008R2;
                }

                issue = new Issue();
                var issueType = ctx.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                issue.IssueType = issueType;
                issue.TargetId = service.ServiceID;
                issue.Description = issueType.Description
                                        .Replace("{ServerName}", service.Server.Name)
                                        .Replace("{oldSP}", service.ProductVersion)
                                        .Replace("{newSP}", newSP);

                ctx.Issues.InsertOnSubmit(issue);
            }

            ctx.SubmitChanges();
        }
    }
}
