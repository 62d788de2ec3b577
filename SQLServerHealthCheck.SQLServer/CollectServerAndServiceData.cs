/*
 * Collects inventory data for one SQL Server instance and stores it through HealthCheckDataContext
 * in the history database named by the ConnectionStringSSHCDatabase app setting. Collect runs
 * under a static lock, sets the shared dc, sqlServerInstance and errors fields, and finds or
 * creates the Server row and the Service row for the instance. It then calls the private
 * collectors, which read those fields, so they only work once Collect has set them. Server
 * details, drives and the host's services are gathered only the first time a server name is seen.
 * Version data and configuration settings are gathered on every call. Each collector catches its
 * own exceptions into errors, and that list is returned instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using SQLServerHealthCheck.Model;
using System.Configuration;
using ManagedServiceType = Microsoft.SqlServer.Management.Smo.Wmi.ManagedServiceType;

namespace SQLServerHealthCheck.SQLServer
{
    /// <summary>
    /// Contianer Class for Collecting Server and Service Information.
    /// This information if fairly static at the server level and doesn't change unless a SQL server service is added, removed or an operating system 
    /// change is made.
    /// </summary>
    public class CollectServerAndServiceData
    {
        /// <summary>
        /// Replaced with a new list at the start of ClearAll and Collect, so each call returns its
        /// own list of the exceptions caught during that call.
        /// </summary>
        private List<Exception> errors;

        /// <summary>
        /// Created fresh in each Collect; every collector saves its changes through this context
        /// with SubmitChanges.
        /// </summary>
        HealthCheckDataContext dc;
        /// <summary>
        /// Set by Collect; supplies the connection strings and the instance name that the
        /// collectors split into server and instance parts.
        /// </summary>
        SQLServerInstance sqlServerInstance;

        /// <summary>
        /// Static, so Collect calls from every object of this class in the process run one at a
        /// time and do not overwrite each other's shared fields.
        /// </summary>
        public static object thisLock = new Object();


        /// <summary>
        /// Uses its own data context rather than dc, so it can be called before any Collect. Any
        /// exception, including a missing app setting failing on ToString, ends up in the returned
        /// list, which is empty on success.
        /// </summary>
        public List<Exception> ClearAll()
        {


            errors = new List<Exception>();
            try
            {
                //Clear all data in History database.
                HealthCheckDataContext healthCheckDataContext = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString() );
                healthCheckDataContext.ClearAll();

            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
            return errors;

        }

        /// <summary>
        /// Basically, all the data collect is from static WMI Calls and agregates the data into two histories. A Server version and Server Service History
        /// </summary>
        /// <returns></returns>
        public List<Exception> Collect(SQLServerInstance SqlServerInstance)
        {
            // Held for the whole collection, so the shared fields stay consistent until the error
            // list is returned.
            lock (thisLock)
            {

                errors = new List<Exception >();
                try
                {

                    sqlServerInstance = SqlServerInstance;



                    bool newServerInstance = false;

                    // Each Collect gets a new context, so entities loaded by an earlier call are
                    // not reused.
                    dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString());


                    // When master cannot be reached, nothing is stored and the returned list is
                    // empty.
                    if (IsSQLServerAccessible(sqlServerInstance.GetConnectionString("Master")))
                    {

                        // Get The Server name and Instance data out of the Database name
                        var serverName = sqlServerInstance.InstanceName.ToLower().Split('\\')[0];

                        // The host part becomes the Server name; the part after the backslash
                        // becomes the Service name.
                        Server server;
                        Service service;
                        // Server names are stored lowercased, so the lookup matches whatever case
                        // the instance name was given in.
                        if ((from s in dc.Servers where s.Name == serverName select s).Count() == 0)
                        {
                            // This is new Server.
                            server = new Server();
                            server.Name = serverName;
                            // Queued for insert here; the service below is linked to it before the
                            // single SubmitChanges.
                            dc.Servers.InsertOnSubmit(server);


                            service = new Service();
                            // "HOST\SQL2012" gives "sql2012", while "HOST" has no backslash,
                            // splits into one part and gives "" for the default instance.
                            service.Name = sqlServerInstance.InstanceName.ToLower().Split('\\').Length == 2 ? sqlServerInstance.InstanceName.ToLower().Split('\\')[1] : "";
                            service.ServiceTypeID = (int)ManagedServiceType.SqlServer;
                            service.Server = server;
                            dc.SubmitChanges();
                            // Marks this server as first seen, so the one-time collectors below
                            // run only on this call.
                            newServerInstance = true;

                        }
                        else
                        {
                            // Same query as the count above, so it always finds a row here.
                            server = (from s in dc.Servers where s.Name == serverName select s).First();
                            // Stored names are lowercased and have the host stripped, so the
                            // instance part is compared the same way.
                            service = server.Services.FirstOrDefault(s2 => s2.Name == (sqlServerInstance.InstanceName.ToLower().Split('\\').Length == 2 ? sqlServerInstance.InstanceName.ToLower().Split('\\')[1] : ""));

                            //Check for a new service
                            if (service == null)
                            {
                                // The server is known but this instance is not, so a service row
                                // is added without rerunning the server-level collectors.
                                service = new Service();
                                service.Name = sqlServerInstance.InstanceName.ToLower().Split('\\').Length == 2 ? sqlServerInstance.InstanceName.ToLower().Split('\\')[1] : "";
                                service.ServiceTypeID = (int)ManagedServiceType.SqlServer;
                                service.Server = server;
                                dc.SubmitChanges();
                            }
                        }



                        // A server already in the database keeps its first recorded hardware,
                        // drives and service list.
                        if (newServerInstance)
                        {
                            // CollectServerInfo runs first because it leaves 'show advanced
                            // options' switched on, which the drives script needs before it can
                            // change 'Ole Automation Procedures'.
                            CollectServerInfo(server);
                            CollectServerDrives(server);
                            CollectServices(server);
                        }


                        // Runs on every call, overwriting the version, edition and level stored
                        // for this service.
                        CollectSQLServerServiceInfo(service);

                        //If anything changes, collect it again.
                        CollectServiceSettings();
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }

                return errors;
            }
        }


        /// <summary>
        /// Runs only if the server has at least one SQL Server engine service. The batch turns Ole
        /// Automation Procedures on if it is off, and takes free space from xp_fixeddrives and
        /// total size from a FileSystemObject. It sets the option back to its earlier value at the
        /// end.
        /// </summary>
        private void CollectServerDrives(Server server)
        {
            try
            {
                if (server.Services.Count(s => s.ServiceTypeID == (int)ManagedServiceType.SqlServer && s.ServiceTypeID != null)>0)
                {
                    Service service = server.Services.First(s => s.ServiceTypeID == (int)ManagedServiceType.SqlServer && s.ServiceTypeID != null);
                    
                        // If it can connect
                        if (IsSQLServerAccessible(sqlServerInstance.GetConnectionString("Master")))
                        {
                            using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("Master")))
                            {
                                conn.Open();

                                // xp_fixeddrives reports free space in MB and TotalSize is divided
                                // by @MB into MB too. The final SELECT divides both by 1024.0, so
                                // 51200 MB free becomes 50.0 GB.
                                string cmd = @"

	        use master
	
	        DECLARE @OleAutomationSetting int
	
	        SET @OleAutomationSetting =(SELECT CAST(value_in_use as int) FROM SYS.configurations WHERE name='Ole Automation Procedures')
	
	        IF @OleAutomationSetting=0
	        BEGIN
		        exec sp_configure 'Ole Automation Procedures', 1;
		        reconfigure with override;
		
	        END

	        SET NOCOUNT ON  
	        DECLARE @hr int  
	        DECLARE @fso int  
	        DECLARE @drive char(1)  
	        DECLARE @odrive int  
	        DECLARE @TotalSize varchar(20)  
	        DECLARE @MB bigint ; 
	        SET @MB = 1048576  

	        CREATE TABLE #drives (  drive char(1) PRIMARY KEY,  FreeSpace int NULL,  TotalSize int NULL)  

	        INSERT #drives(drive,FreeSpace) 
	        EXEC master.dbo.xp_fixeddrives  

	        EXEC @hr=sp_OACreate 'Scripting.FileSystemObject', @fso OUT  
	        IF @hr <> 0 EXEC sp_OAGetErrorInfo @fso  

	        DECLARE dcur 
	        CURSOR LOCAL FAST_FORWARD  
	        FOR 
		        SELECT drive 
		        from #drives  ORDER by drive  
		        OPEN dcur  
	        FETCH NEXT FROM dcur INTO @drive  

	        WHILE @@FETCH_STATUS=0  
	        BEGIN  
		        EXEC @hr = sp_OAMethod @fso,'GetDrive', @odrive OUT, @drive  
		        IF @hr <> 0 
			        EXEC sp_OAGetErrorInfo @fso  
		        EXEC @hr = sp_OAGetProperty @odrive,'TotalSize', @TotalSize OUT  
		
		        IF @hr <> 0 
			        EXEC sp_OAGetErrorInfo @odrive  
		        UPDATE #drives  
		        SET TotalSize=@TotalSize/@MB  WHERE drive=@drive  
		
		        FETCH NEXT FROM dcur INTO @drive  
	        END  

	        CLOSE dcur  
	        DEALLOCATE dcur  
	        EXEC @hr=sp_OADestroy @fso  

	        IF @hr <> 0 
		        EXEC sp_OAGetErrorInfo @fso  
	        SELECT drive,  FreeSpace/1024.0 as 'Free',  TotalSize/1024.0 as 'Total',  CAST((FreeSpace/(TotalSize*1.0))*100.0 as int) as 'Free(%)'  
	        FROM #drives  ORDER BY drive  
	        DROP TABLE #drives 

	        exec sp_configure 'Ole Automation Procedures', @OleAutomationSetting;
	        reconfigure with override;

        ";


                                // The reader is consumed and closed before the using block ends,
                                // so the connection is free for the batch's own cleanup.
                                SqlCommand comm = new SqlCommand(cmd, conn);
                                SqlDataReader reader = comm.ExecuteReader();

                                while (reader.Read())
                                {
                                    ServerDrive serverDrive = new ServerDrive();
                                    // Only the first character of the drive column is kept; the
                                    // Free(%) column is not read.
                                    serverDrive.Drive = reader.GetString(0).ToCharArray()[0];
                                    serverDrive.FreeSpaceInGB = reader.GetDecimal(1);
                                    serverDrive.TotalSpaceInGB = reader.GetDecimal(2);
                                    // Drives are appended to the server, which only happens on a
                                    // first-seen server.
                                    server.ServerDrives.Add(serverDrive);
                                }
                                reader.Close();

                            }

                         // Saves the drives only when the connection check passed.
                         dc.SubmitChanges();
                    } // End if Can connect

                } //End if Count>0


            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }


        /// <summary>
        /// Lists every service on the host over WMI through SMO's ManagedComputer, using the stored
        /// lowercased host name. SQL Server engine services are matched to existing instance rows.
        /// Every other service type gets a new row. The logon account, start mode and type are then
        /// copied onto whichever row was picked.
        /// </summary>
        private void CollectServices(Server server)
        {
            try
            {

                Microsoft.SqlServer.Management.Smo.Wmi.ManagedComputer mc = new Microsoft.SqlServer.Management.Smo.Wmi.ManagedComputer(server.Name);

                foreach (Microsoft.SqlServer.Management.Smo.Wmi.Service serviceSMO in mc.Services)
                {
                    Service service = null;
                    // Need to put the Instance name in front of the SQL Server name.
                    if (serviceSMO.Type == ManagedServiceType.SqlServer)
                    {
                        // Engine services are named "MSSQL$NAME" for named instances, giving
                        // "name"; the default "MSSQLSERVER" has no '$' and gives "", matching the
                        // names Collect stores.
                        var instanceName = serviceSMO.Name.ToLower().Split('$').Length == 2 ? serviceSMO.Name.ToLower().Split('$')[1] : "";
                        if (server.Services.Count(s2 => s2.Name == instanceName) > 0)
                        {
                            // Reuses the row Collect created, so the instance is not duplicated.
                            service = server.Services.First(s2 => s2.Name == instanceName);
                        }
                        else
                        {
                            service = new Service();
                            service.Name = instanceName;
                            service.Server = server;

                        }
                    }
                    else
                    {
                        // Non-engine services keep their full WMI name and are not matched against
                        // existing rows.
                        service = new Service();
                        service.Name = serviceSMO.Name;
                        service.Server = server;
                    }

                    service.LogOnAs = serviceSMO.ServiceAccount;
                    service.StartMode = serviceSMO.StartMode.ToString();
                    // Uses the same enum values that the other collectors compare ServiceTypeID
                    // against.
                    service.ServiceTypeID = (int)serviceSMO.Type;



                }

                dc.SubmitChanges();

            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }


        /// <summary>
        /// Runs only when the server has a SQL Server engine service. It reads the current
        /// xp_cmdshell value and then enables advanced options and xp_cmdshell. A script runs
        /// systeminfo and xp_msver, and the old xp_cmdshell value is written back afterwards.
        /// </summary>
        private void CollectServerInfo(Server server)
        {
            try
            {

                if (server.Services.Count(s => s.ServiceTypeID == (int)ManagedServiceType.SqlServer && s.ServiceTypeID != null) > 0)
                {
                    Service service = server.Services.First(s => s.ServiceTypeID == (int)ManagedServiceType.SqlServer && s.ServiceTypeID != null);


                    using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                    {
                        conn.Open();

                        // xp_cmdshell is read first and put back as it was once the query below
                        // has run. The advanced options stay shown, because the drives script
                        // needs them to switch Ole Automation Procedures itself.
                        int xpCmdShellSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='xp_cmdshell'", conn).ExecuteScalar();

                        //Enable the advanced options so that xp_cmdshell can be configured
                        string cmdstring =
                       "sp_configure 'show advanced options',1 ;reconfigure with override;";

                        SqlCommand cmd = new SqlCommand(cmdstring, conn);
                        // Must run before the xp_cmdshell change, because sp_configure only
                        // accepts advanced options once they are shown.
                        cmd.ExecuteNonQuery();



                        //Enable the xp_cmdshell so that we can query the system information
                        cmdstring =
                       "sp_configure 'xp_cmdshell',1 ;reconfigure with override;";

                        cmd = new SqlCommand(cmdstring, conn);
                        cmd.ExecuteNonQuery();


                        // The OS line from systeminfo starts with "OS Name:", eight characters, so
                        // SUBSTRING from position 9 plus the trims leaves just the OS name. The
                        // final SELECT returns processor count, processor name, memory and OS in
                        // that column order.
                        string cmdText = @"

/* well, this will work, though it is a little elaborate. it does however provide some other cool info about the processer(s)*/
DECLARE
@nProcessorCount INT
,@vcPhysicalMemory INT
,@vcProcessorNameString VARCHAR(60),
@OSversion varchar(50)

CREATE TABLE #tblStats 
(
[Index] INT,
[Name] VARCHAR(200),
Internal_Value VARCHAR(50),
Character_Value VARCHAR(200),
)
create table #tmp
(Details varchar(8000))
insert into #tmp(Details)
exec master..xp_cmdshell 'systeminfo'
select @OSversion=rtrim(ltrim(SUBSTRING(Details,9,LEN(Details)))) from #tmp where Details like 'OS Name%'



INSERT INTO #tblStats
EXEC master.dbo.xp_msver 'ProcessorCount'
INSERT INTO #tblStats
EXEC master.dbo.xp_msver 'PhysicalMemory'


SELECT @nProcessorCount = Internal_Value FROM #tblStats WHERE [Index] = 16
SELECT @vcPhysicalMemory = Internal_Value FROM #tblStats WHERE [Index] = 19

EXEC master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE',
N'HARDWARE\DESCRIPTION\System\CentralProcessor\0',
N'ProcessorNameString',
@vcProcessorNameString OUTPUT,
N'no_output' 

SELECT 
@nProcessorCount AS ProcessorCount
,@vcProcessorNameString AS ProcessorDescription
, @vcPhysicalMemory,@OSversion

DROP TABLE #tblStats
drop table #tmp


";

                        cmd = new SqlCommand(cmdText, conn);
                        SqlDataReader reader = cmd.ExecuteReader();

                        // Only the first row is read and columns are taken by position. Memory
                        // uses integer division, so 16384 MB gives 16 GB while 16383 MB gives 15.
                        if (reader.Read())
                        {
                            server.ProcessorCount = reader.GetInt32(0);
                            server.ProcessorType = reader.GetString(1);
                            // xp_msver gives physical memory in MB.
                            server.MemoryInGB = reader.GetInt32(2) / 1024;
                            server.OSVersion = reader.GetString(3);
                        }

                        // Closed before the restore command, because the connection cannot run
                        // another command while a reader is still open on it.
                        reader.Close();

                        // Writes back the value read at the start, passed as a parameter, so
                        // xp_cmdshell ends in its earlier state.
                        cmd = new SqlCommand("exec sp_configure 'xp_cmdshell', @XpCmdShellSetting ;reconfigure with override;", conn);
                        cmd.Parameters.AddWithValue("@XpCmdShellSetting", xpCmdShellSetting);
                        cmd.ExecuteNonQuery();
                    }


                    // Saves the hardware fields read above onto the server row.
                    dc.SubmitChanges();

                }// End of If Count

            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        /// <summary>
        /// Enables advanced options and Ole Automation Procedures, reads edition, version and
        /// service level from SERVERPROPERTY, then writes back the earlier Ole Automation value.
        /// </summary>
        private void CollectSQLServerServiceInfo(Service service)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                {
                    conn.Open();


                    //Enable the advanced options so that Ole Automation Procedures can be configured
                    string cmdstring =
                   "sp_configure 'show advanced options',1 ;reconfigure with override;";

                    SqlCommand cmd = new SqlCommand(cmdstring, conn);
                    // Needed first so that the following sp_configure on Ole Automation Procedures
                    // is accepted.
                    cmd.ExecuteNonQuery();


                    // Ole Automation Procedures is read first and put back as it was once the
                    // query below has run.
                    int oleAutomationSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='Ole Automation Procedures'", conn).ExecuteScalar();
                    cmdstring =
                    "sp_configure 'Ole Automation Procedures',1 ;reconfigure with override;";

                    cmd = new SqlCommand(cmdstring, conn);
                    cmd.ExecuteNonQuery();

                    // The version is cut to 13 characters and every ".0." becomes ".00.", so
                    // "11.0.3000.0" is stored as "11.00.3000.0".
                    var sql = @"SELECT 
                                    cast(SERVERPROPERTY('Edition' ) as varchar(100)) As Edition,
                                    REPLACE( cast(SERVERPROPERTY('ProductVersion' )as varchar(13)), '.0.','.00.') AS ProductVersion,
                                    SERVERPROPERTY ('productlevel') as Productlevel";

                    SqlCommand command = new SqlCommand(sql, conn);
                    SqlDataReader reader = command.ExecuteReader();


                    if (reader.Read())
                    {
                        service.ProductVersion = reader["ProductVersion"].ToString();
                        service.Edition = reader["Edition"].ToString();
                        // The product level, such as a service pack label, is stored in
                        // Description.
                        service.Description = reader["Productlevel"].ToString();
                    }

                    reader.Close();

                    cmd = new SqlCommand("exec sp_configure 'Ole Automation Procedures', @OleAutomationSetting ;reconfigure with override;", conn);
                    cmd.Parameters.AddWithValue("@OleAutomationSetting", oleAutomationSetting);
                    // Runs after the reader is closed, for the same single-open-reader reason as
                    // in CollectServerInfo.
                    cmd.ExecuteNonQuery();
                    
                }

                // Saves the version fields set on the service passed in by Collect.
                dc.SubmitChanges();

            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }



        }


        /// <summary>
        /// Returns false only when Open throws a SqlException and the connection did not end up
        /// open. A successful open, any other exception type, and a SqlException with an open
        /// connection all return true. The connection is disposed when the using block ends.
        /// </summary>
        public static bool IsSQLServerAccessible(string strconn)
        {

            using (SqlConnection conn = new SqlConnection(strconn))
            {
                try
                {
                    conn.Open();
                }
                catch (SqlException)
                {
                    // User Cannot connect.  
                    //Check to see if the connection is open.
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                }

            }
            return true;
        }

        /// <summary>
        /// Looks the server up again by host name, then the service by its InstanceName against the
        /// full instance name as given. This is a different match from the lowercased Name used in
        /// Collect. If either lookup finds nothing, no settings are read.
        /// </summary>
        private void CollectServiceSettings()
        {
            try
            {
                // Get The Server name and Instance data out of the Database name
                var serverName = sqlServerInstance.InstanceName.ToLower().Split('\\')[0];


                Server server = (from s in dc.Servers where s.Name == serverName select s).FirstOrDefault();

                if (server != null)
                {

                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);


                    if (service != null)
                    {

                        // If it can connect
                        if (IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                        {
                            using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                            {
                                conn.Open();

                                //Get configuration Options for the server
                                string cmdText = @" 
                                                   BEGIN TRY 

                                                        CREATE TABLE #TMPConfigs
                                                        (
  
                                                        [Name] VARCHAR(100),
                                                        [Value] sql_variant ,
                                                        [Minimum] sql_variant,
                                                        [Maximum] sql_variant

                                                        )
														
                                                        INSERT INTO #TMPConfigs
                                                        SELECT [Name],[Value],[Minimum],[Maximum] 
                                                        FROM sys.configurations
														
														INSERT INTO #TMPConfigs
                                                        SELECT 'MixedModeEnabled',1 - CAST(SERVERPROPERTY('IsIntegratedSecurityOnly') AS int) AS [Value],null,null
                                                        
                                                        SELECT *
                                                        FROM #TMPConfigs
                                                       
                                                        DROP TABLE #TMPConfigs
                                                       
                                                        END TRY
                                                        BEGIN CATCH
                                                        END CATCH



                                            ";


                                // Reads the result set in the order the script selects its
                                // columns: name, value, minimum, maximum.
                                SqlCommand cmd = new SqlCommand(cmdText, conn);
                                SqlDataReader reader = cmd.ExecuteReader();

                                while (reader.Read())
                                {
                                    ServiceSetting serviceSetting = new ServiceSetting();
                                    serviceSetting.Name = reader[0].ToString();
                                    // The value is kept as the provider's SQL type object, so the
                                    // sql_variant keeps its underlying type.
                                    var value = reader.GetSqlValue(1);
                                    if (value != null)
                                    {
                                        serviceSetting.Value = value;

                                        if (!reader.IsDBNull(2))
                                        {
                                            // Minimum and maximum come back as sql_variant and are
                                            // read as ints. The added MixedModeEnabled row has
                                            // nulls there, so both are stored as null.
                                            serviceSetting.Minimum = reader.GetInt32(2);
                                        }
                                        else
                                        {
                                            serviceSetting.Minimum = null;
                                        }

                                        if (!reader.IsDBNull(3))
                                        {
                                            serviceSetting.Maximum = reader.GetInt32(3);
                                        }
                                        else
                                        {
                                            serviceSetting.Maximum = null;
                                        }

                                        // Each call appends a full new set of settings to the
                                        // service rather than updating earlier rows.
                                        service.ServiceSettings.Add(serviceSetting);
                                    }


                                }

                                reader.Close();

                            } //End Using



                            // Saves the new settings only when the connection check passed.
                            dc.SubmitChanges();

                        }// End if can connec to SQLServer

                    } // End if service is not null.

                } //End if Server isn't null

            } // End Try
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        } // End Collect Service Settings

        
    } //End Class    
} //End Namespace
