/*
 * Flags databases whose log file is larger than their primary data file. Check opens its own data
 * context from the configured connection string and runs a join over DatabaseFiles. For each match
 * it fills the issue type's description template and queues an Issue. All queued issues are saved
 * in one SubmitChanges call.
 */
namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    using Model;
    using System;
    using System.Configuration;
    using System.Linq;

    public class DatabaseCheckLogFileSizetoData : IssueTypeCheckBase
    {
        public DatabaseCheckLogFileSizetoData()
                : base()
        {
            IssueTypeId = 3005;
        }

        public override void Check()
        {
            HealthCheckDataContext ctx = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);
            Issue issue;
            // Each LOG file is paired with every PRIMARY file of the same database, so one
            // database can yield several issues. The query runs only when the foreach enumerates
            // it.
            var logFilesLarger = ctx.DatabaseFiles
                                    .Where(df => df.FileGroup.Contains("LOG"))
                                    .Join(ctx.DatabaseFiles.Where(df => df.FileGroup.Contains("PRIMARY")),
                                            l => l.DatabaseID,
                                            p => p.DatabaseID,
                                            (l, p) => new { l = l, p = p })
                                    .Where(ob => ob.l.SizeInMb > ob.p.SizeInMb)
                                    .Select(ob => new { DatabaseId = ob.l.DatabaseID, DatabaseName = ob.l.Database.DatabaseName, LogSize = ob.l.SizeInMb, DataFileSize = ob.p.SizeInMb });
            foreach (var fileGroup in logFilesLarger)
            {
                issue = new Issue();
                var issueType = ctx.IssueTypes.FirstOrDefault(i => i.IssueTypeId == IssueTypeId);
                issue.IssueType = issueType;
                issue.TargetId = fileGroup.DatabaseId;
                // For example, a 500 MB log against a 200 MB data file turns {LogSize} into 500
                // and {DataSize} into 200.
                issue.Description = issueType.Description.Replace("{Database}", fileGroup.DatabaseName)
                                                .Replace("{LogSize}", fileGroup.LogSize.ToString())
                                                .Replace("{DataSize}", fileGroup.DataFileSize.ToString());

                ctx.Issues.InsertOnSubmit(issue);
            }

            ctx.SubmitChanges();
        }
    }
}
