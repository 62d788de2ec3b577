/*
 * Builds an inventory of SQL Server hosts in the HealthCheckDataContext store. For each reachable
 * instance it records the host and a SQL Server service with its edition and version. It then adds
 * host hardware and OS data, the space on each fixed drive, and the Windows services that SMO WMI
 * reports. GenerateServicesOverview creates the shared errors list, wipes stored data and calls
 * the fill steps in order, because the drive and hardware steps read the SQL Server service that
 * the server step adds. Each step catches its own exceptions into errors, and unreachable
 * instances go into arrInstallationCheck. Several steps switch sp_configure options on for their
 * queries and put the saved values back afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data.SqlClient;
using SQLServerHealthCheck.Model;
using Microsoft.SqlServer.Management.Smo.Wmi;
using System.Windows.Forms;
using System.IO;
namespace SQLServerHealthCheck.SQLServer
{
    public static class InstallationCheck
    {
         
        
        /// <summary>
        /// Shared exception list for every member here. It is created only in
        /// GenerateServicesOverview, so any other member that adds to it relies on that call having
        /// run first.
        /// </summary>
        public static List<Exception> errors;
        /// <summary>
        /// Holds the instance names that failed the reachability test in
        /// FillServersAndSQLServerServices. It is cleared at the start of each run, so it only
        /// shows the latest run's failures.
        /// </summary>
        public static ArrayList arrInstallationCheck = new ArrayList();
        /// <summary>
        /// Returns the exceptions gathered during the run. A SecurityException from the setup steps
        /// shows a message box instead, and the list gathered so far is still returned.
        /// </summary>
        public static List<Exception> GenerateServicesOverview(List<string> SQLServerInstances)
        {
            try
            {
                errors = new List<Exception>();
                HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString());

                //Clean-up old data
                dc.ClearAll();

                List<Server> servers = new List<Server>();
                InstallationCheck.arrInstallationCheck.Clear();
                // The order matters. Servers and their SQL Server services must exist before
                // FillServerDrives, which only queries hosts that have one. FillServices then adds
                // the WMI services to the same Server objects.
                InstallationCheck.FillServersAndSQLServerServices(SQLServerInstances, dc, servers);
                FillServerDrives(dc, servers);
                FillServices(dc, servers);
            }
            catch (System.Security.SecurityException)
              {
                  MessageBox.Show("You don't have permission to delete file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
              }
            return errors;
        }
        /// <summary>
        /// A failure on one host is caught inside the private overload, so the loop goes on to the
        /// next host.
        /// </summary>
        public static void FillServerDrives(HealthCheckDataContext dc, List<Server> servers)
        {
            foreach (Server server in servers)
            {                
                FillServerDrives(dc, server);
            }
        }

        /// <summary>
        /// Only the first SQL Server service on the host is used, because drive space belongs to
        /// the machine and not to an instance. A host with no such service gets no drive rows.
        /// </summary>
        private static void FillServerDrives(HealthCheckDataContext dc, Server server)
        {
            try
            {
                if (server.Services.Count(s => s.ServiceTypeID == (int)ServiceEnum.SQLServer) > 0)
                {
                    Model.Service sqlService = server.Services.First(s => s.ServiceTypeID == (int)ServiceEnum.SQLServer);
                    // Fills in the template placeholders: {SQLServerInstance} becomes the
                    // service's InstanceName and {Database} becomes Master.
                    string strconn = ConfigurationManager.AppSettings["ConnectionStringTemplate"].Replace("{SQLServerInstance}", sqlService.InstanceName).Replace("{Database}", "Master");
                    // An unreachable host is skipped without adding an error.
                    if (InstallationCheck.IsSQLServerAccessible(strconn))
                    {
                        // The script turns Ole Automation Procedures on if it is off. It gets free
                        // space in MB from xp_fixeddrives and total bytes from
                        // Scripting.FileSystemObject, turned into MB. Both are divided by 1024.0
                        // to return GB, and the option is then reset to its saved value. For
                        // example, 51200 MB free comes back as 50.0.
                        string sql = @"

	        use master
	
	        DECLARE @OleAutomationSetting int
	
	        SET @OleAutomationSetting =(SELECT CAST(value_in_use as int) FROM SYS.configurations WHERE name='Ole Automation Procedures')
	
	        IF @OleAutomationSetting=0
	        BEGIN
		        exec sp_configure 'Ole Automation Procedures', 1;
		        RECONFIGURE;
		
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
	        RECONFIGURE;

        ";

                        using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["ConnectionStringTemplate"].Replace("{SQLServerInstance}", sqlService.InstanceName).Replace("{Database}", "Master")))
                        {
                            conn.Open();
                            SqlCommand cmd = new SqlCommand(sql, conn);
                            SqlDataReader rd = cmd.ExecuteReader();

                            while (rd.Read())
                            {
                                ServerDrive serverDrive = new ServerDrive();
                                // The drive column is char(1), so the first character of the
                                // string is the drive letter.
                                serverDrive.Drive = rd.GetString(0).ToCharArray()[0];
                                // Free and Total arrive as decimal because the script divides them
                                // by 1024.0.
                                serverDrive.FreeSpaceInGB = rd.GetDecimal(1);
                                serverDrive.TotalSpaceInGB = rd.GetDecimal(2);
                                server.ServerDrives.Add(serverDrive);
                            }
                            rd.Close();
                        }

                        // Saves the rows added to server.ServerDrives.
                        dc.SubmitChanges();
                    }
                }
            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
        }

        /// <summary>
        /// Submits once more after all hosts, on top of the submit made inside each per-host call.
        /// </summary>
        public static void FillServices(HealthCheckDataContext dc, List<Server> servers)
        {
            foreach (Server server in servers)
            {                
                FillServices(dc, server);
            }
            dc.SubmitChanges();
        }

        private static void FillServices(HealthCheckDataContext dc, Server server)
        {
            try
            {
                // SMO WMI lists the services on the named host, so this step needs WMI access to
                // that machine. Any failure puts the whole host into errors.
                ManagedComputer wmic = new ManagedComputer(server.Name);
                foreach (Microsoft.SqlServer.Management.Smo.Wmi.Service s in wmic.Services)
                {
                    Model.Service service = null;

                    #region SQL Server_Services
                    if (s.Type == ManagedServiceType.SqlServer)
                    {
                        // The default instance's service is MSSQLSERVER and a named instance's is
                        // MSSQL$NAME. So 'MSSQL$Sales' lowercases and splits into two parts,
                        // giving 'sales', while the default gives one part and ''. These match the
                        // names set in FillServersAndSQLServerServices, so the existing row is
                        // reused.
                        string[] arrsplit = s.Name.ToLower().Split('$');
                        string instanceName =  arrsplit.Length==2?arrsplit[1]:"";

                        if (server.Services.Count(s2 => s2.Name == instanceName) > 0)
                        {
                            service =  server.Services.First(s2 => s2.Name == instanceName);                           
                        }
                        else
                        {
                            // An engine instance that WMI reports but that was not in the input
                            // list gets a new service row.
                            service = new Model.Service();
                            service.Name = instanceName;
                            service.Server = server;
                        }                        
                    }
                    #endregion
                    else
                    {
                        // Every other service, such as Agent or Browser, gets its own row under
                        // its raw service name, with no duplicate check.
                        service = new Model.Service();
                        service.Name = s.Name;
                        service.Server = server;
                    }

                    // Account, start mode and type are set on every service, including a reused
                    // SQL Server row. The type is the ManagedServiceType value cast to int.
                    service.LogOnAs = s.ServiceAccount;
                    service.StartMode = s.StartMode.ToString();                   
                    service.ServiceTypeID = (int)s.Type;
                }

                dc.SubmitChanges();
            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
        }



        /// <summary>
        /// Each instance has its own try block, so an exception on one instance is logged and the
        /// loop moves on to the next.
        /// </summary>
        public static void FillServersAndSQLServerServices(List<string> SQLServerInstances, HealthCheckDataContext dc, List<Server> servers)
        {
            foreach (String instance in SQLServerInstances)
            {
                try
                {
                    // Reachability is tested with a Windows-authentication string built from the
                    // raw instance name, not from the configured template.
                    if (InstallationCheck.IsSQLServerAccessible("Server=" + instance + ";database=master;Integrated Security=True"))
                    {
                        Server server;
                        // 'Host\Inst' lowercases and splits into 'host' and 'inst'. A plain 'Host'
                        // gives one part: the host name, with a default instance.
                        string[] arrsplit = instance.ToLower().Split('\\');

                        #region Add the server
                        string serverName = arrsplit[0];
                        // Several instances on one host share one Server object, found by its
                        // lowercased name in the servers list.
                        if (servers.Count(s => s.Name == serverName) == 0)
                        {
                            server = new Server();
                            server.Name = serverName;
                            // Queues the new server to be inserted at the next SubmitChanges.
                            dc.Servers.InsertOnSubmit(server);
                            servers.Add(server);
                        }
                        else
                        {
                            server = servers.First(s => s.Name == serverName);
                        }
                        #endregion

                        #region Add the SQL Server_service
                        Model.Service service = new Model.Service();
                        // A default instance gets an empty name, which FillServices matches to the
                        // MSSQLSERVER service.
                        service.Name = arrsplit.Length == 2 ? arrsplit[1] : "";
                        service.ServiceTypeID = (int)ServiceEnum.SQLServer;
                        service.Server = server;
                        // Edition and version are filled and submitted before FillServerInfo,
                        // which finds the SQL Server service through server.Services.
                        // FillServerInfo runs again for each instance on the same host.
                        FillSQLServerServiceInfo(dc, service, instance);
                        dc.SubmitChanges();
                        FillServerInfo(dc, server);
                        #endregion
                    }
                    else
                    {
                        // An unreachable instance is only recorded by name; no server or service
                        // row is made for it.
                        arrInstallationCheck.Add (instance) ; 
                    }

                }
                catch (Exception exe)
                {
                    errors.Add(exe);
                }
            }
        }


        /// <summary>
        /// Queries the host's first SQL Server service, so the hardware and OS data come from that
        /// instance whichever instance led to the call.
        /// </summary>
        private static void FillServerInfo(HealthCheckDataContext dc, Server server)
        {
            try
            {
                if (server.Services.Count(s => s.ServiceTypeID == (int)ServiceEnum.SQLServer) > 0)
                {
                    Model.Service sqlService = server.Services.First(s => s.ServiceTypeID == (int)ServiceEnum.SQLServer);
                    using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["ConnectionStringTemplate"].Replace("{SQLServerInstance}", sqlService.InstanceName).Replace("{Database}", "Master")))
                    {
                        conn.Open();
                        // xp_cmdshell needs "show advanced options" to be on. Both settings are
                        // read first and put back as they were once the query below has run.
                        int advancedOptionsSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='show advanced options'", conn).ExecuteScalar();
                        int xpCmdShellSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='xp_cmdshell'", conn).ExecuteScalar();
                        // show advanced options is switched on before xp_cmdshell, because
                        // xp_cmdshell is an advanced option.
                        string sql = "sp_configure 'show advanced options',1 ;reconfigure;";
                        SqlCommand cmd = new SqlCommand(sql, conn);
                        cmd.ExecuteNonQuery();

                        string sql2 = "sp_configure 'xp_cmdshell',1 ;reconfigure;";
                        SqlCommand cmd2 = new SqlCommand(sql2, conn);
                        cmd2.ExecuteNonQuery();

                        // Takes the OS name from the 'OS Name' line of systeminfo output, dropping
                        // its first 8 characters. Processor count and memory come from the
                        // xp_msver rows picked by Index, and the processor name from the registry
                        // key of processor 0.
                        sql = @"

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
                        cmd = new SqlCommand(sql, conn);
                        SqlDataReader rd = cmd.ExecuteReader();

                        // One row is expected. If none comes back, the server fields keep their
                        // earlier values.
                        if (rd.Read())
                        {
                            server.ProcessorCount = rd.GetInt32(0);
                            server.ProcessorType = rd.GetString(1);
                            // xp_msver gives physical memory in MB.
                            server.MemoryInGB = rd.GetInt32(2) / 1024;
                            server.OSVersion = rd.GetString(3);
                        }
                        rd.Close();

                        // Settings are restored in reverse order. xp_cmdshell is put back while
                        // advanced options are still shown, and then show advanced options itself.
                        cmd = new SqlCommand("exec sp_configure 'xp_cmdshell', @XpCmdShellSetting ;reconfigure;exec sp_configure 'show advanced options', @AdvancedOptionsSetting ;reconfigure;", conn);
                        cmd.Parameters.AddWithValue("@XpCmdShellSetting", xpCmdShellSetting);
                        cmd.Parameters.AddWithValue("@AdvancedOptionsSetting", advancedOptionsSetting);
                        cmd.ExecuteNonQuery();
                    }
                    dc.SubmitChanges();
                }
            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
        }

        /// <summary>
        /// Reads edition, product version and product level into the service row. Two connections
        /// are used: the template connection for the sp_configure changes, and a
        /// Windows-authentication connection to the raw instance name for the SERVERPROPERTY query.
        /// </summary>
        private static void FillSQLServerServiceInfo(HealthCheckDataContext dc, Model.Service service, string instance)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["ConnectionStringTemplate"].Replace("{SQLServerInstance}", service.InstanceName).Replace("{Database}", "master")))
                {

                    using (SqlConnection conn2 = new SqlConnection("Server=" + instance + ";Database=master;Integrated Security=True"))
                    {

                        conn.Open();
                        conn2.Open();

                        // Switched on so that Ole Automation Procedures, an advanced option, can
                        // be changed.
                        string sql = "sp_configure 'show advanced options',1 ;reconfigure;";
                        SqlCommand cmd = new SqlCommand(sql, conn);
                        cmd.ExecuteNonQuery();

                        // Ole Automation Procedures is read first and put back as it was once the
                        // query below has run. "show advanced options" stays on, because the drives
                        // script needs it to switch Ole Automation Procedures itself.
                        int oleAutomationSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='Ole Automation Procedures'", conn).ExecuteScalar();
                        string sql2 = "sp_configure 'Ole Automation Procedures',1 ;reconfigure;";
                        SqlCommand cmd2 = new SqlCommand(sql2, conn);
                        cmd2.ExecuteNonQuery();

                        // ProductVersion is cast to at most 13 characters, and a '.0.' segment
                        // becomes '.00.' so a zero minor number is written with two digits. The
                        // product level is stored in Description.
                        sql = @"SELECT 
	                        cast(SERVERPROPERTY('Edition' ) as varchar(100)) As Edition,
                            REPLACE( cast(SERVERPROPERTY('ProductVersion' )as varchar(13)), '.0.','.00.') AS ProductVersion,
                         SERVERPROPERTY ('productlevel') as Productlevel";
                        cmd = new SqlCommand(sql, conn2);
                        SqlDataReader rd = cmd.ExecuteReader();

                        if (rd.Read())
                        {
                            service.ProductVersion = rd["ProductVersion"].ToString();
                            service.Edition = rd["Edition"].ToString();
                            service.Description = rd["Productlevel"].ToString();

                        }
                        rd.Close();

                        cmd2 = new SqlCommand("exec sp_configure 'Ole Automation Procedures', @OleAutomationSetting ;reconfigure;", conn);
                        cmd2.Parameters.AddWithValue("@OleAutomationSetting", oleAutomationSetting);
                        cmd2.ExecuteNonQuery();
                    }
                }
                dc.SubmitChanges();
            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
        }

        /// <summary>
        /// Returns false only when Open throws SqlException and the connection is not open. On
        /// success it closes the connection and returns true. Any other exception is added to
        /// errors and true is still returned.
        /// </summary>
        public static bool IsSQLServerAccessible(string strconn)
        {
            

            SqlConnection conn =
                new SqlConnection(strconn);
            try
            {
                conn.Open();

            }
            catch (SqlException)
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {

                    conn.Close();
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
            if (conn.State == System.Data.ConnectionState.Open) { conn.Close(); }
            return true;
        }

        /// <summary>
        /// Appends one line with the local time, a separator and the message to
        /// SQLServerHealthCheck_Exception.txt in the startup folder. A null or empty message writes
        /// nothing.
        /// </summary>
        public static void WriteExceptioninFile(string message)
        {
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    File.AppendAllText(Application.StartupPath + "\\SQLServerHealthCheck_Exception.txt", DateTime.Now + " -  -  - " + message + Environment.NewLine);
                }
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("You don't have permission to create file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
        }

        /// <summary>
        /// Works like WriteExceptioninFile but writes to a file named by the caller, with the
        /// method name placed between the time and the message.
        /// </summary>
        public static void WriteLoginFile(string filename, string methodName, string message)
        {
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                  File.AppendAllText(Application.StartupPath + "\\" + filename, DateTime.Now + " -  - " + methodName + " - " + message + Environment.NewLine);
                }
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("You don't have permission to create file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exe)
            {
                errors.Add(exe);
            }
        }

    }
}
