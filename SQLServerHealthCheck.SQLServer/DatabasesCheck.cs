/*
 * Builds an inventory of databases and their physical files for each reachable SQL Server instance
 * and stores it through a HealthCheckDataContext. GenerateDatabasesOverview resets the shared
 * result lists and lets InstallationCheck fill a list of Server objects. It then hands that list
 * to FillDatabasesAndFiles, which visits each SQL Server service and runs one batch per instance
 * against master. Each returned row is one physical file: the first row for a database name
 * creates a Database on the service, and later rows only add DatabaseFile entries to it. Instances
 * that fail the accessibility probe are listed in arrDatabaseCheck, and exceptions raised while
 * querying an instance are collected in errors instead of stopping the run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Configuration;
using System.Windows.Forms;
using System.Security;
using SQLServerHealthCheck.Model;

namespace SQLServerHealthCheck.SQLServer
{
    public static class DatabasesCheck
    {
        
        /// <summary>
        /// Reassigned to a new list at the start of GenerateDatabasesOverview and returned from it;
        /// the per-instance fill adds to whichever list this field holds at that moment, also when
        /// FillDatabasesAndFiles is called from PerformanceCheck.
        /// </summary>
        public static List<Exception> errors;

        /// <summary>
        /// Classifies servers and SQL Server instances.
        /// Gathers databases and their physical files.
        /// </summary>
        /// <param name="SQLServerInstances">Enter Server name as 'ServerA\InstanceB'</param>
        /// <returns>List of Exceptions</returns>
        public static List<Exception> GenerateDatabasesOverview(List<string> SQLServerInstances)
        {
            try
            {
                // Reset before any work, so the returned list holds only exceptions from this run.
                errors = new List<Exception>();
                // The repository connection string comes from the ConnectionStringTemplate app
                // setting; if that setting is absent, the ToString call throws, and because only
                // SecurityException is caught here, the exception leaves this method.
                HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString());

                dc.ClearAll();

                // Fill Server and Server>SQLServerInstance
                List<Server> servers = new List<Server>();
                // Both inaccessibility lists are cleared so that instance names recorded by an
                // earlier run are not reported again.
                InstallationCheck.arrInstallationCheck.Clear();   //for checking wheather server instance is accesiible or not
                DatabasesCheck.arrDatabaseCheck.Clear();//for checking wheather server instance is accesiible or not
                // The same servers list passes through all three calls in this order;
                // FillDatabasesAndFiles only reads server.Services, so it queries whatever
                // services the earlier calls attached.
                InstallationCheck.FillServersAndSQLServerServices(SQLServerInstances, dc, servers);
                InstallationCheck.FillServices(dc, servers);
                FillDatabasesAndFiles(dc, servers);
            }
            catch (SecurityException)
            {
                // will happen when executing from CD or network drive
                MessageBox.Show("You don't have permission to delete file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // A SecurityException is shown in a message box and is not added to errors, so the
            // caller sees only per-instance exceptions.
            return errors;
        }

        /// <summary>
        /// Names of instances that failed the accessibility probe in FillDatabasesAndFiles; it is
        /// cleared at the start of each overview run, both here and in PerformanceCheck.
        /// </summary>
        public static ArrayList arrDatabaseCheck = new ArrayList();//defined for checking wheather server instance is accesiible or not
        /// <summary>
        /// Gather databases and their physical files.
        /// </summary>
        /// <param name="dc">Datacontext</param>
        /// <param name="servers"></param>
        public static void FillDatabasesAndFiles(HealthCheckDataContext dc, List<Server> servers)
        {

            foreach (Server server in servers)
            {

                foreach (Service service in server.Services)
                {

                    // Only services whose type is SQLServer are queried; other service types on
                    // the same server are skipped.
                    if (service.ServiceTypeID == (int)ServiceEnum.SQLServer)
                    {
                        // The private overload catches its own exceptions, so one failing instance
                        // does not stop the loop over the remaining services.
                        FillDatabasesAndFiles(dc, service);
                    }
                }
            }
        }

        /// <summary>
        /// Gather databases and their physical files.
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="service"></param>
        private static void FillDatabasesAndFiles(HealthCheckDataContext dc, Service service)
        {
            try
            {
                string ConnectionString2 = "Server=" + service.InstanceName + ";database=master;Integrated Security=True";
                // The instance is probed with Windows integrated security against master first; if
                // the probe fails, no query runs and the instance name goes into arrDatabaseCheck
                // instead.
                if (InstallationCheck.IsSQLServerAccessible(ConnectionString2) == true)
                {
                    string ConnectionString = "Server=" + service.InstanceName + ";Database=master;Integrated Security=True";
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {


                        conn.Open();
                        // The batch walks every row of sys.databases and, for each database,
                        // builds dynamic SQL that reads msdb backup history and that database's
                        // own sys.database_files. Quotes are doubled and brackets escaped so that
                        // names with ' or ] still parse; an owner login that no longer exists
                        // gives an empty owner. It returns one row per physical file, so
                        // a database with three files comes back as three rows with repeated
                        // database columns.
                        string strCommand = @"
	
	
	Create table #Database_BackupDetails(
	  
		DatabaseName varchar(200),
		LatestFullBackup [datetime] NULL,
		LatestDifferentialBackup [datetime] NULL,
		LatestLogBackup [datetime] NULL
	)
	
	
	Create table #Database_FileDetails(
	     [DatabaseID] int,
		DatabaseName varchar(200),
		Collation varchar(500) NULL,
		Create_date [datetime] NULL,
		[Owner] varchar(200) NULL,
		RecoveryModel varchar(20) NULL,
		State varchar(100) NULL,
		[CompatibilityLevel] [varchar](50) NULL,
		
	[File] varchar(150) NULL, 
	FileGroup varchar(150) NULL, 
	Drive varchar(50) NULL,
	SizeInMb decimal NULL
	)


declare @query varchar(8000)
Set @query=''
DECLARE 
	@databaseID int,
	@database varchar(150),
	@collation varchar(500),
	@owner varchar(200),
	@recoveryModel varchar(20),
	@state varchar(100),
	@create_date [datetime] ,
	@LatestFullBackup [datetime] ,
	@LatestDifferentialBackup [datetime] ,
	@LatestLogBackup [datetime] ,
	@CompatibilityLevel [varchar](50)

	
		
DECLARE databases_cursor CURSOR FOR
	SELECT d.name , d.database_id , d.collation_name,d.Create_date, p.name as Owner, d.recovery_model_desc, d.state_desc, d.compatibility_level
	FROM sys.databases d LEFT OUTER JOIN sys.server_principals p  ON d.owner_sid=p.sid 



OPEN databases_cursor

FETCH NEXT FROM databases_cursor INTO @database, @databaseid, @collation,@create_date ,@owner, @recoveryModel, @state, @CompatibilityLevel

WHILE @@FETCH_STATUS = 0
 BEGIN
 
Set @query='insert into #Database_BackupDetails( DatabaseName,	LatestFullBackup,LatestDifferentialBackup,LatestLogBackup) (
	
	 SELECT [Database] , [Full] AS LatestFullBackup, [Differential] AS LatestDifferentialBackup, [Log] as LatestLogBackupDate
				FROM
				(
	SELECT 
						DATABASE_NAME [Database],
						BackupType=
							CASE 
								WHEN [TYPE]=''D'' THEN ''Full'' 
								WHEN [TYPE]=''I'' THEN ''Differential'' 
								WHEN [TYPE]=''L'' THEN ''Log''
								WHEN [TYPE]=''F'' THEN ''File / Filegroup''
								WHEN [TYPE]=''G'' THEN ''Differential file''
								WHEN [TYPE]=''P'' THEN ''Partial''
								WHEN [TYPE]=''Q'' THEN ''Differential partial''
							END,
						cast(MAX(BACKUP_DATE) as varchar(100)) BACKUP_DATE
					FROM 
						(
							SELECT 
								ROW_NUMBER() OVER (ORDER BY DATABASE_NAME,[TYPE],BACKUP_FINISH_DATE) ID,
								A.BACKUP_FINISH_DATE AS BACKUP_DATE, 
								B.PHYSICAL_DEVICE_NAME,
								A.MEDIA_SET_ID,
								A.DATABASE_NAME,
								[TYPE]
							FROM 
								MSDB.DBO.BACKUPSET A JOIN 
								MSDB.DBO.BACKUPMEDIAFAMILY B ON(A.MEDIA_SET_ID=B.MEDIA_SET_ID)
								where A.database_name=''' + REPLACE(@database, '''', '''''') +
						''') AS SUB
					GROUP BY [TYPE],DATABASE_NAME
					
				) AS S 
				PIVOT
				(
					min(BACKUP_DATE)
					FOR BackupType IN([Full] ,[Differential],[Log])
				) AS P

)


insert into #Database_FileDetails([DatabaseID],DatabaseName,Collation ,	Create_date ,[Owner],RecoveryModel,State,[CompatibilityLevel] ,Drive,Filegroup,[File],SizeinMB)(
SELECT	' + cast(@databaseid as varchar(100)) + ','''+REPLACE(@database, '''', '''''') + ''','''+REPLACE(@collation, '''', '''''') + ''','''+ cast(@create_date as varchar(100)) + ''','''+REPLACE(ISNULL(@owner, ''), '''', '''''') + ''','''+REPLACE(@recoveryModel, '''', '''''')+ ''','''+REPLACE(@state, '''', '''''') + ''','''+REPLACE(@CompatibilityLevel, '''', '''''') +''''+ ',Left(df.physical_name,3) AS Drive,ISNULL(f.name,''LOG'') AS FileGroup,
 RIGHT(df.physical_name, CHARINDEX(''\'', REVERSE(df.physical_name))-1) AS [File], 
							df.size*8/1024  AS SizeInMb
 
 FROM         
							[' + REPLACE(@database, ']', ']]') + '].sys.database_files df LEFT OUTER JOIN
							[' + REPLACE(@database, ']', ']]') + '].sys.filegroups f ON df.data_space_id = f.data_space_id  )'

exec( @query)

FETCH NEXT FROM databases_cursor INTO @database, @databaseid, @collation,@create_date ,@owner, @recoveryModel, @state, @CompatibilityLevel

 END
 
CLOSE databases_cursor
DEALLOCATE databases_cursor

select DF.DatabaseID as DatabaseID,DF.DatabaseName as DatabaseName,DF.Collation as Collation,DF.[Owner] as [Owner],
DF.RecoveryModel as RecoveryModel,DF.[State] as [State],DF.CompatibilityLevel as CompatibilityLevel, DatabaseProperty (DF.DatabaseName, 'version') as DatabaseVersion,
DF.Create_date as CreateDate,[DF].[File] as [File],DF.FileGroup as FileGroup,
DF.Drive as Drive,DF.SizeInMb as SizeInMb,DB.LatestFullBackup as LatestFullBackup,DB.LatestDifferentialBackup as LatestDifferentialBackup,
DB.LatestLogBackup as LatestLogBackup from  #Database_FileDetails as DF  left outer join #Database_BackupDetails   as DB
on DF.DatabaseName=DB.DatabaseName 


drop table #Database_FileDetails
drop table #Database_BackupDetails





";

                        //Create command object 
                        SqlCommand cmd = new SqlCommand(strCommand, conn);

                        //Create reader
                        SqlDataReader rd = cmd.ExecuteReader();

                        // Result ordinals are: 0 DatabaseID, 1 DatabaseName, 2 Collation, 3 Owner,
                        // 4 RecoveryModel, 5 State, 6 CompatibilityLevel, 7 DatabaseVersion, 8
                        // CreateDate, 9 File, 10 FileGroup, 11 Drive, 12 SizeInMb, and 13 to 15
                        // the latest full, differential and log backup dates.
                        while (rd.Read())
                        {
                            Database database = null;

                            //Database
                            if (service.Databases.Count(d => d.DatabaseName == rd[1].ToString()) == 0)
                            {

                                // Database-level columns are taken only from the first row for a
                                // name. The backup dates come through a left outer join, so a
                                // database with no msdb backup history gets null for each of them.
                                database = new Database
                                {
                                    DatabaseName = rd[1].ToString(),
                                    Collation = rd[2].ToString(),
                                    Owner = rd[3].ToString(),
                                    RecoveryModel = rd[4].ToString(),
                                    State = rd[5].ToString(),
                                    CompatibilityLevel = rd[6].ToString(),
                                    DatabaseVersion = rd[7].ToString(),
                                    CreateDate = Convert.ToDateTime(rd[8].ToString()),
                                    LatestFullBackup = !rd.IsDBNull(13) ? rd.GetDateTime(13) : (DateTime?)null,
                                    LatestDifferentialBackup = !rd.IsDBNull(14) ? rd.GetDateTime(14) : (DateTime?)null,
                                    LatestLogBackup = !rd.IsDBNull(15) ? rd.GetDateTime(15) : (DateTime?)null,
                                };
                                service.Databases.Add(database);
                            }
                            else
                            {
                                // Later file rows of the same database reuse the existing entity,
                                // matched by exact name. For example, three files of one database
                                // yield one Database with three DatabaseFile children.
                                database = service.Databases.First(d => d.DatabaseName == rd[1].ToString());
                            }

                            //DatabaseFile
                            DatabaseFile file = new DatabaseFile();

                            // File columns follow the nine database columns 0 to 8. In the batch,
                            // SizeInMb is pages × 8 / 1024 in integer arithmetic, so a file of
                            // 1000 pages is reported as 7 MB. Drive is the first three characters
                            // of the physical path, such as C:\, and File is the part after its
                            // last backslash.
                            int colIndex = 9; 
                            file.File = rd[colIndex].ToString();
                            file.FileGroup = rd[colIndex + 1].ToString();
                            file.Drive = rd[colIndex + 2].ToString();
                            file.SizeInMb = rd.GetDecimal(colIndex + 3);
                            database.DatabaseFiles.Add(file);
                        }
                        // The reader is closed before the connection is disposed and before
                        // changes are submitted.
                        rd.Close();
                    }
                    // All databases and files added for this instance are submitted together once
                    // reading ends; an exception earlier in the try block skips this submit.
                    dc.SubmitChanges();
                }

                else
                {
                    DatabasesCheck.arrDatabaseCheck.Add(service.InstanceName);
                }
            }
            catch (Exception exc)
            {
                // Any failure for this instance, whether from connecting, running the batch or
                // converting a value, is recorded here. The method then returns normally, so the
                // caller moves on to the next service.
                errors.Add(exc);
            }
        }
    }
}
