/*
 * Gathers SQL Server Agent job status for each reachable instance into the same store that
 * InstallationCheck fills. GenerateSQLAgentJobsOverview wipes stored data and reuses
 * InstallationCheck to build servers, SQL Server services and WMI services. It then queries each
 * SQL Server service for its jobs, with Agent XPs switched on for the query and then reset.
 * Unreachable instances go into arrSQLAgentCheck. Exceptions from the job step go into this
 * class's errors, while the reused InstallationCheck steps add to InstallationCheck.errors.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Configuration;
using System.Collections.Generic;
using SQLServerHealthCheck.Model;
using System.Linq;
using System.Collections;

namespace SQLServerHealthCheck.SQLServer
{
    public static class SQLAgentCheck
    {
        
        /// <summary>
        /// Created at the start of each GenerateSQLAgentJobsOverview run; it holds only exceptions
        /// from FillSQLJobDetails.
        /// </summary>
        public static List<Exception> errors;
        /// <summary>
        /// Holds the instance names whose job query was skipped because the instance could not be
        /// reached.
        /// </summary>
        public static ArrayList arrSQLAgentCheck = new ArrayList();

        public static List<Exception> GenerateSQLAgentJobsOverview(List<string> SQLServerInstances)
        {
            try
            {
                errors = new List<Exception>();
                HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString());

                //Clean-up old data
                dc.ClearAll();

                List<Server> servers = new List<Server>();
                // Both lists are cleared, because FillServersAndSQLServerServices adds unreachable
                // instances to InstallationCheck's list during this run.
                InstallationCheck.arrInstallationCheck.Clear();
                arrSQLAgentCheck.Clear();
                // Servers and services must exist before the job step, which only walks SQL Server
                // services. Drive and hardware fills are not needed here.
                InstallationCheck.FillServersAndSQLServerServices(SQLServerInstances, dc, servers);
                InstallationCheck.FillServices(dc, servers);
                FillSQLAgentData(SQLServerInstances, dc, servers);
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("You don't have permission to delete  file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return errors;
        }

        /// <summary>
        /// Visits every SQL Server service on every server. Each service is handled, and its
        /// exceptions caught, on its own.
        /// </summary>
        private static void FillSQLAgentData(List<string> SQLServerInstances, HealthCheckDataContext dc, List<Server> servers)
        {
            foreach (Server server in servers)
            {
                foreach (Service s in server.Services)
                {
                    if (s.ServiceTypeID == (int)ServiceEnum.SQLServer)
                    {
                        FillSQLJobDetails(dc, s);
                    }
                }
            }
        }

        private static void FillSQLJobDetails(HealthCheckDataContext dc, Service service)
        {
            try
            {
                // Connects with Windows authentication to the service's InstanceName instead of
                // through the configured template.
                if (InstallationCheck.IsSQLServerAccessible("Server=" + service.InstanceName + ";database=master;Integrated Security=True"))
                {
                    using (SqlConnection conn = new SqlConnection("Server=" + service.InstanceName + ";Database=master;Integrated Security=True"))
                    {
                        conn.Open();

                        // Agent XPs must be on for xp_sqlagent_enum_jobs to run, and it is an
                        // advanced option, so "show advanced options" is switched on first. Both
                        // are read first and put back as they were once the query below has run.
                        int advancedOptionsSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='show advanced options'", conn).ExecuteScalar();
                        int agentXPsSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='Agent XPs'", conn).ExecuteScalar();
                        // Both options are switched on in one batch, with show advanced options
                        // first so that Agent XPs can be changed.
                        string sql = "sp_configure 'show advanced options',1 ;reconfigure;exec sp_configure 'Agent XPs',1 ;reconfigure;";
                        SqlCommand cmd = new SqlCommand(sql, conn);
                        cmd.ExecuteNonQuery();

                        // run_time is HHMMSS. Padding to 6 digits makes the join to
                        // sysjobhistory.run_time line up. LastRunDate adds run_time seconds using
                        // the weights .36/.6/1: 013000 gives 1*3600+30*60 = 5400 s, and then the
                        // run's duration, so it is the time the run ended. Duration converts
                        // DDHHMMSS-packed run_duration into seconds, despite the "ms" alias: 10203
                        // gives 1*3600+2*60+3 = 3723.
                        sql = @"	

CREATE TABLE #Temp1
(
job_id uniqueidentifier NOT NULL,
last_run_date nvarchar (20) NOT NULL,
last_run_time nvarchar (20) NOT NULL,
next_run_date nvarchar (20) NOT NULL,
next_run_time nvarchar (20) NOT NULL,
next_run_schedule_id INT NOT NULL,
requested_to_run INT NOT NULL,
request_source INT NOT NULL,
request_source_id sysname
COLLATE database_default NULL,
running INT NOT NULL,
current_step INT NOT NULL,
current_retry_attempt INT NOT NULL,
job_state INT NOT NULL)
DECLARE @job_owner   sysname
DECLARE @is_sysadmin   INT
SET @is_sysadmin   = isnull (is_srvrolemember ('sysadmin'), 0)
SET @job_owner   = suser_sname ()
INSERT INTO #Temp1
 
EXECUTE master.dbo.xp_sqlagent_enum_jobs @is_sysadmin, @job_owner
UPDATE #Temp1
SET last_run_time    = right ('000000' + last_run_time, 6),
next_run_time    = right ('000000' + next_run_time, 6);







SELECT j.name AS JobName,
case j.enabled
when 1 then 'Enabled'
else 'Disabled'
end
 AS Enabled,
CASE h.run_status
WHEN 0 THEN 'Fail'
WHEN 1 THEN 'Success'
WHEN 2 THEN 'Retry'
WHEN 3 THEN 'Cancel'
WHEN 4 THEN 'In progress'
END
AS LastRunStatus,
c.name as Category,
CAST(
convert(datetime,cast(h.run_date as varchar))
+(cast(h.run_time as float)*(.36)+cast(h.run_time%10000 as float)*(.6-.36)+cast(h.run_time%100 as float)*(1-.6)+ (h.run_duration / 1000000) * (3600 * 24) + (h.run_duration / 10000 % 100) * 3600 + (h.run_duration / 100 % 100) * 60 + h.run_duration % 100)/86400

as varchar) as LastRunDate,

CASE
WHEN h.run_duration > 0
THEN
(h.run_duration / 1000000) * (3600 * 24)
+ (h.run_duration / 10000 % 100) * 3600
+ (h.run_duration / 100 % 100) * 60
+ (h.run_duration % 100)
ELSE
NULL
END
AS [Duration(ms)]


FROM         #Temp1 x
LEFT JOIN
msdb.dbo.sysjobs j
ON x.job_id = j.job_id
LEFT OUTER JOIN
msdb.dbo.syscategories c
ON j.category_id = c.category_id
LEFT OUTER JOIN
msdb.dbo.sysjobhistory h
ON     x.job_id = h.job_id
AND x.last_run_date = h.run_date
AND x.last_run_time = h.run_time
AND h.step_id = 0

drop table #Temp1
";
                        cmd = new SqlCommand(sql, conn);
                        SqlDataReader rd = cmd.ExecuteReader();

                        while (rd.Read())
                        {
                            SQLAgentJobDetails SQLAgentJobDetails ;
                            // The history join can return several rows for one job. The first row
                            // for each JobName is kept, and later rows are matched but leave it
                            // unchanged.
                            if (service.SQLAgentJobDetails.Count(d => d.JobName == rd[0].ToString()) == 0)
                            {
                                SQLAgentJobDetails = new SQLAgentJobDetails();
                                SQLAgentJobDetails.JobName = rd[0].ToString();
                                SQLAgentJobDetails.Enabled = rd[1].ToString();
                                SQLAgentJobDetails.LastRunStatus = rd[2].ToString();
                                SQLAgentJobDetails.Category = rd[3].ToString();
                                // Stays the varchar text made by the SQL cast. A job with no
                                // matching history row gets NULLs from the outer join, and
                                // ToString turns those into empty strings.
                                SQLAgentJobDetails.LastRunDateTime = rd[4].ToString();
                                // Null when the Duration column is NULL, which happens when
                                // run_duration is not positive or there is no history row.
                                // Otherwise it holds the seconds value.
                                SQLAgentJobDetails.Duration = (rd.IsDBNull(5) ? (int?)null : Convert.ToInt32(rd[5].ToString()));
                                service.SQLAgentJobDetails.Add(SQLAgentJobDetails);
                            }
                            else
                            {
                                SQLAgentJobDetails = service.SQLAgentJobDetails.First(d => d.JobName == rd[0].ToString());
                            }
                        }
                        rd.Close();

                        // Agent XPs is restored before show advanced options, because it can only
                        // be changed while advanced options are shown.
                        cmd = new SqlCommand("exec sp_configure 'Agent XPs', @AgentXPsSetting ;reconfigure;exec sp_configure 'show advanced options', @AdvancedOptionsSetting ;reconfigure;", conn);
                        cmd.Parameters.AddWithValue("@AgentXPsSetting", agentXPsSetting);
                        cmd.Parameters.AddWithValue("@AdvancedOptionsSetting", advancedOptionsSetting);
                        cmd.ExecuteNonQuery();
                    }
                    // Saves the job rows added to service.SQLAgentJobDetails.
                    dc.SubmitChanges();
                }
                else
                {
                    arrSQLAgentCheck.Add(service.InstanceName);
                }

            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
        }

    }
}
