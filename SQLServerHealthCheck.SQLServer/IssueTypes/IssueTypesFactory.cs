/*
 * Builds the list of issue checks and defines the base type they share. GetAllChecks creates one
 * object of each check type, and each constructor sets the IssueTypeId that links the check to an
 * IssueTypes row. The recent-backup check queries the stored databases and turns each hit into an
 * Issue. Each Issue's description is the issue type's template with the database name filled in,
 * and all of them are saved in one submit.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Configuration;
using System.Linq;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer.IssueTypes
{
    public class IssueTypesFactory
    {
        /// <summary>
        /// Gets the list of checks.
        /// </summary>
        public static List<IssueTypeCheckBase> GetAllChecks()
        {
            List<IssueTypeCheckBase> checks = new List<IssueTypeCheckBase>();
            // If a constructor throws, the exception is swallowed and the checks added before it
            // are returned, so the list can be shorter without any error being reported.
            try
            {
                checks.Add(new DatabaseCheckFullRecoveryModelWithNoLogBackup());
                checks.Add(new DatabaseCheckNoRecentBackup());
                checks.Add(new DatabaseCheckMdfFileonCdrive());
                checks.Add(new DatabaseCheckStateOffline());
                checks.Add(new DatabaseCheckLogFileSizetoData());
                checks.Add(new DatabaseCheckCompatibilityLevel());
                checks.Add(new DatabaseCheckDataAndLogonSameDrive());
                checks.Add(new DatabaseCheckTempdbAndDataSameDrive());
                checks.Add(new DatabaseCheckAutoShrinkStateOn());
                checks.Add(new DatabaseCheckPageVerifySetToNone());
                checks.Add(new DatabaseCheckMaxFileGrowthStateOn());

                checks.Add(new ServerCheckFreeSpaceLess10percent());

                checks.Add(new ServiceCheckNotLatestServicePack());
                checks.Add(new ServiceCheckTooManyDatabaseOwners());
                checks.Add(new ServiceCheckTempDBdatafilesLessProcessorsCount());
                checks.Add(new ServiceCheckOleAutomationEnabled());
                checks.Add(new ServiceCheckXPcmdshellEnabled());
                checks.Add(new ServiceCheckMixedAuthenticationMode());
                checks.Add(new ServiceCheckUserConnectionsNotDefault());


                checks.Add(new SecurityCheckUserOrphanedDatabaseUsers());
                checks.Add(new SecurityCheckTooManySysAdminLogins());

                checks.Add(new PerformanceCheckFragmentedClusteredIndexes());
                checks.Add(new PerformanceCheckHasNoClustered());
            }
            catch (Exception)
            {
            }
            return checks;
        }
    }

    /// <summary>
    /// Base for every check: IssueTypeId identifies the issue type, and Check does nothing unless a
    /// subclass overrides it.
    /// </summary>
    public class IssueTypeCheckBase
    {
        public int IssueTypeId;
        
        /// <summary>
        /// Checks this instance.
        /// </summary>
        public virtual void Check() { }
    }

    public class SecurityCheckUserOrphanedDatabaseUsers : IssueTypeCheckBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityCheckUserOrphanedDatabaseUsers"/> class.
        /// </summary>
        public SecurityCheckUserOrphanedDatabaseUsers()
        {
            this.IssueTypeId = 9001; 
        }
    }

    public class DatabaseCheckNoRecentBackup : IssueTypeCheckBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseCheckNoRecentBackup"/> class.
        /// </summary>
        public DatabaseCheckNoRecentBackup()
        {
            this.IssueTypeId = 3002;
        }

        /// <summary>
        /// Checks this instance.
        /// </summary>
        public override void Check()
        {
            // Each run opens its own data context, using the same app setting key as the database
            // collector.
            HealthCheckDataContext healthCheckDataContext = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"]);
            DateTime previousDate = GetPreviousWorkDay();


            // Selects databases with neither a full nor a differential backup, together with
            // databases whose full and differential backups all finished before the previous work
            // day.
            var issuelist = from d in healthCheckDataContext.Databases
                            where d.LatestDifferentialBackup == null && d.LatestFullBackup == null &&
                            (d.LatestDifferentialBackup == null || d.LatestFullBackup == null) ||
                             d.LatestDifferentialBackup != null && d.LatestFullBackup != null &&
                            (d.LatestFullBackup < GetPreviousWorkDay() &&
                             d.LatestDifferentialBackup < GetPreviousWorkDay()) ||
                             d.LatestFullBackup != null && d.LatestDifferentialBackup == null &&
                             (d.LatestFullBackup < GetPreviousWorkDay())
                            select d;
            foreach (var item in issuelist)
            {
                Issue issue = new Issue();
                // TargetId stores the DatabaseID of the stored Database row, not the database
                // name.
                int targetId = item.DatabaseID;

                // The issue type must exist in IssueTypes. Its Description is a template whose
                // {Database} placeholder is replaced by the database name.
                IssueType type = healthCheckDataContext.IssueTypes.FirstOrDefault(i => i.IssueTypeId == this.IssueTypeId);
                issue.IssueType = type;
                issue.TargetId = targetId;
                issue.Description = type.Description.Replace("{Database}", item.DatabaseName);
                healthCheckDataContext.Issues.InsertOnSubmit(issue);
            }
            // All issues go in with one SubmitChanges. Existing issues are not checked first, so
            // each run adds its own set of rows.
            healthCheckDataContext.SubmitChanges();
        }

        /// <summary>
        /// Gets the previous work day.
        /// </summary>
        public static DateTime GetPreviousWorkDay()
        {
            // Weekends and Mondays map back to Friday: Sunday minus 2 days, Monday minus 3, and
            // Saturday and every other day minus 1, always from midnight today. For example, on a
            // Monday a full backup that finished Friday at 23:00 is not earlier than Friday 00:00,
            // so it is not flagged.
            if (DateTime.Now.DayOfWeek == DayOfWeek.Sunday)
                return DateTime.Today.AddDays(-2);
            else if (DateTime.Now.DayOfWeek == DayOfWeek.Monday)
                return DateTime.Today.AddDays(-3);
            else
                return DateTime.Today.AddDays(-1);
        }
    }

    public class ServiceCheckTempDBdatafilesLessProcessorsCount : IssueTypeCheckBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceCheckTempDBdatafilesLessProcessorsCount"/> class.
        /// </summary>
        public ServiceCheckTempDBdatafilesLessProcessorsCount()
        {
            this.IssueTypeId = 2004;
        }
    }

    


}
