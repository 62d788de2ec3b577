using System;
using System.Linq;
using System.Data.Linq;
using System.Configuration;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    /// <summary>
    /// Flags a database when its service has any database file on the same drive as the file picked
    /// as tempdb's data file; the result is stored under issue type 3008.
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
                     from df in dc.DatabaseFiles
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
                    // Counts rows of a cross join, so any positive count raises the issue; the
                    // count itself is not used.
                    cnt = (from d1 in l.Service.Databases
                           from df in dc.DatabaseFiles
                           where df.Drive == tempDrive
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
