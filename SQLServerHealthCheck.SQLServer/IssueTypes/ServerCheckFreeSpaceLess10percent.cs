/*
 * Flags server drives with under a tenth of their space free: each qualifying drive becomes one
 * Issue targeting its server, with the issue type's description template filled in, and all issues
 * are saved together at the end.
 */
using System.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class ServerCheckFreeSpaceLess10percent : IssueTypeCheckBase
    {
        public ServerCheckFreeSpaceLess10percent()
        {
            IssueTypeId = 1001;
        }

        public override void Check()
        {
            var dc = new HealthCheckDataContext( ConfigurationManager.AppSettings ["ConnectionStringSSHCDatabase"] );

            var setting = from sd in dc.Servers
                          from d in dc.ServerDrives
                          where d.ServerID == sd.ServerID
                          where System.Convert.ToDouble(d.FreeSpaceInGB / d.TotalSpaceInGB) < 0.1
                          select d;

            foreach (var item in setting)
            {
                var thisIssueType = dc.IssueTypes.FirstOrDefault( i => i.IssueTypeId == this.IssueTypeId );
                Issue issue = new Issue();
                issue.IssueType = thisIssueType;
                issue.TargetId = item.ServerID;
                // The placeholders are replaced in the template of the issue type row whose id
                // matches this check.
                issue.Description = thisIssueType.Description.Replace( "{ServerName}", item.Server.Name ).Replace( "{Drive}", item.Drive.ToString() );
                dc.Issues.InsertOnSubmit( issue );
            }

            dc.SubmitChanges();
        }
    }

}
