/*
 * Reads the SQL Agent jobs that the agent lists for the current login on one instance, and records
 * each job's name, enabled state, last outcome, category, last run end time and duration under
 * that instance's service. Collect stores the instance and opens a fresh data context.
 * FillSQLJobDetails then finds the matching server and service records, briefly turns on Agent
 * XPs, runs one batch that joins the agent's job list to msdb, adds the jobs not yet stored and
 * submits them. Exceptions raised inside FillSQLJobDetails are returned in a list rather than
 * thrown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections.Generic;
using SQLServerHealthCheck.Model;
using SQLServerHealthCheck.SQLServer;
using Microsoft.SqlServer.Management.Smo.Agent;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo.Wmi;

namespace SQLServerHealthCheck.SQLServer
{
    public class CollectSQLAgentData
    {
        /// <summary>
        /// Collect sets this shared state and FillSQLJobDetails reads it, so Collect must run
        /// first. Each call replaces errors with a new list, so a list returned earlier is not
        /// changed.
        /// </summary>
        List<Exception> errors;
        HealthCheckDataContext dc;
        SQLServerInstance sqlServerInstance;
        /// <summary>
        /// Returns the exceptions caught while collecting, or an empty list if there were none. A
        /// security exception shows a message box instead and is not added to the list. Other setup
        /// failures, such as a missing connection-string setting, propagate out of this method.
        /// </summary>
        public List<Exception> Collect(SQLServerInstance SqlServerInstance)
        {
            try
            {
                this.sqlServerInstance = SqlServerInstance;
                errors = new List<Exception>();
                dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString());
                FillSQLJobDetails();
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("You don't have permission to delete  file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return errors;
        }
        void FillSQLJobDetails()
        {
            try
            {
                // An unreachable instance is skipped: nothing is recorded and no error is added.
                if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                {
                    // The server record is matched on the lower-cased host part of the instance
                    // name, so "Host01\SQL2" and a default instance "Host01" both give "host01".
                    // The service lookup below compares the full instance name unchanged.
                    string[] serverNameArray = sqlServerInstance.InstanceName.ToLower().Split('\\');
                    string serverName = serverNameArray[0];
                    Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);
                    // If there is no matching server or service record, nothing is collected for
                    // this instance.
                    if (server != null)
                    {
                        var service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);
                        if (service != null)
                        {
                            using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                            {
                                conn.Open();
                                // Turns on Agent XPs, an advanced option, so "show advanced
                                // options" first. The query below calls xp_sqlagent_enum_jobs, which
                                // needs them. Both are read first and put back as they were once the
                                // query has run.
                                int advancedOptionsSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='show advanced options'", conn).ExecuteScalar();
                                int agentXPsSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='Agent XPs'", conn).ExecuteScalar();
                                string cmdText1 = "sp_configure 'show advanced options',1 ;reconfigure;exec sp_configure 'Agent XPs',1 ;reconfigure;";
                                SqlCommand cmd1 = new SqlCommand(cmdText1, conn);
                                cmd1.ExecuteNonQuery();

                                // Pads the agent's HHMMSS times to six digits so they join to
                                // sysjobhistory.run_time, and uses only job outcome rows (step_id
                                // 0). LastRunDate is the run's start plus its duration, so the time
                                // it ended. Duration is converted from the HHMMSS-packed run_duration
                                // to seconds, for example 13005 gives 1*3600+30*60+5 = 5405. A
                                // duration of 0 gives NULL.
                                string query = @"	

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

                                SqlCommand cmd = new SqlCommand(query, conn);
                                // The batch returns one row per job from the agent list. The LEFT
                                // JOINs keep a job that has no matching history row, with a NULL
                                // status, date and duration.
                                SqlDataReader rd = cmd.ExecuteReader();

                                while (rd.Read())
                                {
                                    SQLAgentJobDetails sqlAgentJobDetails = null;
                                    // A job already stored for this service under the same name
                                    // keeps its stored values, so repeated runs add no duplicates.
                                    // The check also sees jobs added earlier in this loop.
                                    if (service.SQLAgentJobDetails.Count(d => d.JobName == rd[0].ToString()) == 0)
                                    {
                                        sqlAgentJobDetails = new SQLAgentJobDetails();

                                        sqlAgentJobDetails.JobName = rd[0].ToString();
                                        sqlAgentJobDetails.Enabled = rd[1].ToString();
                                        sqlAgentJobDetails.LastRunStatus = rd[2].ToString();
                                        sqlAgentJobDetails.Category = rd[3].ToString();
                                        // NULL columns come through as empty strings, because
                                        // DBNull.ToString returns an empty string.
                                        sqlAgentJobDetails.LastRunDateTime = rd[4].ToString();
                                        // A NULL, from a zero run_duration or a missing history
                                        // row, becomes a null Duration.
                                        sqlAgentJobDetails.Duration = rd.IsDBNull(5) ? (int?)null : Convert.ToInt32(rd[5].ToString());
                                        service.SQLAgentJobDetails.Add(sqlAgentJobDetails);
                                    }
                                    else
                                    {
                                        sqlAgentJobDetails = service.SQLAgentJobDetails.First(d => d.JobName == rd[0].ToString());
                                    }
                                }
                                // The reader must be closed before this connection can run another
                                // command.
                                rd.Close();

                                // Agent XPs is restored before show advanced options because it
                                // can only be changed while advanced options are shown.
                                cmd1 = new SqlCommand("exec sp_configure 'Agent XPs', @AgentXPsSetting ;reconfigure;exec sp_configure 'show advanced options', @AdvancedOptionsSetting ;reconfigure;", conn);
                                cmd1.Parameters.AddWithValue("@AgentXPsSetting", agentXPsSetting);
                                cmd1.Parameters.AddWithValue("@AdvancedOptionsSetting", advancedOptionsSetting);
                                cmd1.ExecuteNonQuery();
                            }
                            // The new jobs reach the health-check database only here, through the
                            // data context's own connection.
                            dc.SubmitChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // When a failure is caught here, SubmitChanges has not been reached, so none of
                // the jobs read in this call are saved.
                errors.Add(ex);
            }
        }
    }
}
