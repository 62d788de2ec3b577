using System;
using System.Linq;
using System.Data.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    /// <summary>
    /// Flags tempdb when any other database of its service has a file on the same drive as
    /// tempdb's data file; the result is stored under issue type 3008.
    /// </summary>
    public class DatabaseCheckTempdbAndDataSameDrive : IssueTypeCheckBase
    {
        public DatabaseCheckTempdbAndDataSameDrive()
        {
            IssueTypeId = 3008;
        }

        public override void Check()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);
            var q1 = from d in dc.Databases
                     from df in d.DatabaseFiles
                     where df.File.Contains("tempdb.mdf")
                     select d;
            foreach (var l in q1)
            {
                string tempDrive = "";
                int cnt = 0;
                DatabaseFile tempDF = l.DatabaseFiles.FirstOrDefault(i => i.File.Contains("mdf"));
                if (tempDF != null)
                {
                    tempDrive = tempDF.Drive;
                    // Counts the files of the service's other databases on tempdb's drive; any
                    // positive count raises the issue.
                    cnt = (from d1 in l.Service.Databases
                           from df in d1.DatabaseFiles
                           where df.Drive == tempDrive && d1 != l
                           select d1).Count();
                    if (cnt > 0)
                    {
                        Issue issue = new Issue();
                        // If no IssueType row has this id, it is null and the Description call
                        // below throws.
                        IssueType it = dc.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                        issue.IssueType = it;
                        issue.TargetId = l.DatabaseID;
                        issue.Description = it.Description.Replace("{Database}", l.DatabaseName).Replace("{InstanceName}",l.Service.InstanceName);

                        dc.Issues.InsertOnSubmit(issue);
                    }
                }
            }
            // All issues found in this run are written in one SubmitChanges call at the end.
            dc.SubmitChanges();
        }
    }
}
