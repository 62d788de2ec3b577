/*
 * Reads the databases and their files on one monitored SQL Server instance and stores them under
 * the matching service record in the health-check database. Collect sets the shared fields (error
 * list, data context, instance) and then calls FillDatabasesAndFiles, so those fields must be set
 * before it runs. FillDatabasesAndFiles opens master, runs the batch from
 * GetSQLOverviewDatabasesAndFiles and turns each returned row into Database and DatabaseFile
 * entities, then makes one SubmitChanges. Failures are gathered in the error list and returned
 * rather than thrown. CollectSQLServerServiceInfo uses the same fields to read edition, version
 * and product level into a Service, changing server configuration around the read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SQLServerHealthCheck.Model;
using System.Configuration;
using System.Data.SqlClient;
using System.Security;
using System.IO;


namespace SQLServerHealthCheck.SQLServer
{
    /// <summary>
    /// Holds the state of one collection run in fields. Each Collect call replaces all three, so a
    /// second call on the same object discards the previous run's context and error list.
    /// </summary>
    public class CollectDatabasesData
    {
        /// <summary>
        /// Exceptions caught during a run. The list is created anew in Collect and returned to its
        /// caller.
        /// </summary>
        private List<Exception> errors;
        /// <summary>
        /// Data context on the health-check database, built from the ConnectionStringSSHCDatabase
        /// app setting.
        /// </summary>
        private HealthCheckDataContext dc;
        /// <summary>
        /// Instance being collected. It supplies the instance name and the connection string for
        /// master.
        /// </summary>
        SQLServerInstance sqlServerInstance;
   
        /// <summary>
        /// Collects the specified SQL server instance.
        /// </summary>
        /// <param name="SqlServerInstance">The SQL server instance.</param>
        public List<Exception> Collect(SQLServerInstance SqlServerInstance)
        {
            try
            {
                // Order matters: the list, the instance and the context must all be set before
                // FillDatabasesAndFiles, which reads all three.
                errors = new List<Exception>();
                sqlServerInstance = SqlServerInstance;
                // If the app setting is missing, ToString on the null value throws here. Only
                // SecurityException is caught below, so that exception reaches the caller instead
                // of the error list.
                dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString());
                // Errors inside the collection itself are caught there and added to errors, so
                // they do not reach the catch below.
                FillDatabasesAndFiles();
            }
            catch
            (SecurityException)
            {
                // Shows a dialog and then still returns the error list, which does not contain
                // this exception.
                MessageBox.Show("You don't have permission to delete file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return errors;
        }

        /// <summary>
        /// Fills the databases.
        /// </summary>
        public void FillDatabasesAndFiles()
        {
            // Any exception, whether from the query or from converting a row, is recorded and ends
            // the run. SubmitChanges sits inside this try after the loop, so rows already read are
            // then not submitted.
            try
            {
                //get server
                string[] InstanceNameParts = sqlServerInstance.InstanceName.ToLower().Split('\\');
                // The server key is the lower-cased part before the backslash: HOST01\INST1 gives
                // host01, and a name with no backslash is used whole.
                var serverName = InstanceNameParts[0];
                // Server names are compared with that lower-cased value, but the service below is
                // matched on the instance name exactly as given.
                var server = dc.Servers.FirstOrDefault(s => s.Name == serverName);
                SQLServerHealthCheck.Model.Service service = null;
                if (server != null)
                    service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);
                
                // Nothing is collected, and nothing is added to errors, when the server or service
                // is not stored yet or the instance cannot be reached through master.
                if (service != null && CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                {
                    using (SqlConnection cn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                    {
                        cn.Open();
                        // The batch returns one row per database file, with the database and
                        // backup columns repeated on every row. A database whose files were not
                        // read comes back as a single row with NULL file columns.
                        string sql = GetSQLOverviewDatabasesAndFiles();

                        SqlCommand command = new SqlCommand(sql, cn);
                        // Column indexes used below follow the final SELECT of the batch: 0 id, 1
                        // name, 2 collation, 3 owner, 4 recovery model, 5 state, 6 compatibility
                        // level, 7 auto-shrink, 8 page verify, 9 auto update statistics, 10
                        // version, 11 create date, 12 to 18 file data, and 19 to 21 the latest
                        // full, differential and log backups. Reordering that SELECT shifts every
                        // index.
                        SqlDataReader rd = command.ExecuteReader();

                        while (rd.Read())
                        {
                            Database database = null;
                            // Databases are matched to stored ones by name only. For a database
                            // already stored, its settings and backup dates are not refreshed;
                            // only a file row it does not hold yet is added below.
                            if (service.Databases.Count(d => d.DatabaseName ==rd[1].ToString()) == 0)
                            {
                                database = new Database();
                                database.DatabaseName = rd[1].ToString();
                                // A NULL collation becomes an empty string, the same value the
                                // batch already stores through ISNULL.
                                database.Collation = rd.IsDBNull(2) ? "" : rd[2].ToString();
                                database.Owner = rd[3].ToString();
                                database.RecoveryModel = rd[4].ToString();
                                database.State = rd[5].ToString();
                                database.CompatibilityLevel = rd[6].ToString();
                                System.Data.SqlTypes.SqlBoolean isAutoShrink = rd.GetBoolean(7);
                                if (!isAutoShrink.IsNull)
                                    database.IsAutoShrink = isAutoShrink.Value;
                                // A NULL page-verify value is stored as 0.
                                database.PageVerify = rd.IsDBNull(8) ? 0 : rd.GetInt32(8);
                                System.Data.SqlTypes.SqlBoolean autoUpdate = rd.GetBoolean(9);
                                if (!autoUpdate.IsNull)
                                    database.AutoUpdate = autoUpdate.Value;
                                database.DatabaseVersion = rd[10].ToString();
                                database.CreateDate = Convert.ToDateTime(rd[11].ToString());
                                // Each backup date stays null when msdb holds no backup of that
                                // type for the database, since the left join to the backup table
                                // then yields NULL.
                                database.LatestFullBackup = !rd.IsDBNull(19) ? (DateTime?)rd.GetDateTime(19) : null;
                                database.LatestDifferentialBackup = !rd.IsDBNull(20) ? (DateTime?)rd.GetDateTime(20) : null;
                                database.LatestLogBackup = !rd.IsDBNull(21) ? (DateTime?)rd.GetDateTime(21) : null;
                                service.Databases.Add(database);
                            }
                            else
                            {
                                // A database repeated over several file rows, or stored by an
                                // earlier run, is fetched here so that its files can still be
                                // added.
                                database = service.Databases.First(d => d.DatabaseName == rd[1].ToString());
                            }
                            // File columns start at index 12: file name, filegroup, drive, size,
                            // auto growth, max size and growth, at offsets 0 to 6.
                            int fileDataoffset = 12;
                            // A NULL file name means no file row was joined, as for an offline
                            // database or one whose file query failed. Files are matched by name
                            // within this database only, so a file already held is left unchanged.
                            if (!rd.IsDBNull(fileDataoffset) && database.DatabaseFiles.Count(f => f.File == rd[fileDataoffset].ToString()) == 0)
                            {
                                var dbFile = new DatabaseFile();
                                dbFile.File = rd[fileDataoffset].ToString();
                                // FileGroup is LOG for files that have no filegroup, such as log
                                // files, because the batch applies ISNULL to the filegroup name.
                                dbFile.FileGroup = rd[fileDataoffset + 1].ToString();
                                // Drive is the first three characters of the physical path, for
                                // example D:\ for a file under D:\Data.
                                dbFile.Drive = rd[fileDataoffset + 2].ToString();
                                // Size is in whole megabytes, because the batch converts 8-KB
                                // pages with integer division. For example, 1300 pages give
                                // 1300*8/1024 = 10.
                                dbFile.SizeInMb = rd.GetDecimal(fileDataoffset + 3);
                                // The column loaded here is true when sys.database_files.growth is
                                // not 0, whether the file grows by a percentage or a fixed size.
                                System.Data.SqlTypes.SqlBoolean autoGrowth = rd.GetBoolean(fileDataoffset + 4);
                                if (!autoGrowth.IsNull)
                                    dbFile.AutoGrowth = autoGrowth.Value;
                                // MaxSize is the max_size value from sys.database_files as is,
                                // counted in 8-KB pages, where -1 means unlimited.
                                dbFile.MaxSize = rd.GetInt32(fileDataoffset + 5);
                                // GrowthPercent holds the raw growth value. It is a percentage
                                // only for files that grow by percent, and a page count otherwise.
                                dbFile.GrowthPercent = rd.GetInt32(fileDataoffset + 6);
                                database.DatabaseFiles.Add(dbFile);
                            }

                        }
                        rd.Close();
                    }
                    // A single SubmitChanges after the whole result set saves, through dc, the
                    // changes made for all rows.
                    dc.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded rather than rethrown, and Collect returns it in the
                // list.
                errors.Add(ex);
            }
      
        }

        /// <summary>
        /// Gets the SQL overview databases and files.
        /// </summary>
        private string GetSQLOverviewDatabasesAndFiles()
        {
            // The batch creates three temp tables and walks sys.databases with a cursor. For each
            // database it builds one dynamic statement, run by exec, that adds the settings row
            // and the latest full, differential and log backup dates from msdb (the MAX finish
            // date per type, pivoted into columns; other backup types are dropped). Unless the
            // state is OFFLINE, the statement also reads that database's own sys.database_files.
            // The temp tables stay visible inside exec because exec runs in the same session. The
            // final SELECT left-joins the three tables by database name, giving one row per file,
            // and then drops them.
            string sql = 
                @"

                BEGIN TRY
	                                Create table #Database_BackupDetails(
	  
		                                DatabaseName varchar(200),
		                                LatestFullBackup [datetime] NULL,
		                                LatestDifferentialBackup [datetime] NULL,
		                                LatestLogBackup [datetime] NULL
	                                )

	                               Create table #Database(
	                                    [DatabaseID] int,
		                                DatabaseName varchar(200),
		                                Collation varchar(500) NULL,
		                                Create_date [datetime] NULL,
		                                [Owner] varchar(200) NULL,
		                                RecoveryModel varchar(20) NULL,
		                                State varchar(100) NULL,
		                                [CompatibilityLevel] [varchar](50) NULL,
                                        IsAutoShrink bit NULL,
                                        [Page_Verify_Option] int,
                                        [is_auto_update_stats_on] bit NULL)
	
	                                Create table #Database_FileDetails(
		                                DatabaseName varchar(200),
		                                [File] varchar(150) NULL, 
		                                FileGroup varchar(150) NULL, 
		                                Drive varchar(50) NULL,
		                                SizeInMb decimal NULL,
                                        AutoGrowth bit NULL,
                                        MaxSize int NULL,
                                        GrowthPercent int NULL
                                        
	                                )
                                END TRY
                                BEGIN CATCH
                                END CATCH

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
	                                @CompatibilityLevel [varchar](50),
                                    @IsAutoShrink [BIT],
                                    @Page_Verify_Option int,
                                    @is_auto_update_stats_on [BIT]
	
		
                                DECLARE databases_cursor CURSOR FOR
	                                 SELECT d.name , 
										   d.database_id , 
										   d.collation_name,
										   d.Create_date, 
										   p.name as [Owner], 
										   d.recovery_model_desc, 
										   d.state_desc, 
										   d.[compatibility_level],
										   d.is_auto_shrink_on,
										   d.Page_Verify_Option,
										   d.is_auto_update_stats_on
	                                FROM sys.databases d LEFT OUTER JOIN sys.server_principals p  ON d.owner_sid=p.sid 




                                OPEN databases_cursor

                                FETCH NEXT FROM databases_cursor INTO @database, @databaseid, @collation,@create_date ,@owner, @recoveryModel, @state, @CompatibilityLevel,@IsAutoShrink,@Page_Verify_Option,@is_auto_update_stats_on

                                WHILE @@FETCH_STATUS = 0
                                 BEGIN
                                Set @query='

                                INSERT INTO #Database
                                (	
	                                [DatabaseID],
	                                DatabaseName,
	                                Collation ,	
	                                Create_date ,
	                                [Owner],
	                                RecoveryModel,
	                                State,
	                                [CompatibilityLevel],
                                    IsAutoShrink,
                                    Page_Verify_Option,
                                    is_auto_update_stats_on  
                                )
                                VALUES
                                (
	                                ' + cast(@databaseid as varchar(100)) + ',
	                                '''+ REPLACE(@database,'''','''''') + ''',
	                                '''+ ISNULL( @collation,'')  + ''',
	                                '''+ cast(@create_date as varchar(100)) + ''',
	                                '''+ REPLACE(ISNULL(@owner,''),'''','''''') + ''',
	                                '''+@recoveryModel+ ''',
	                                '''+@state + ''',
	                                '''+@CompatibilityLevel + ''',
                                    '''+ CAST(@IsAutoShrink AS CHAR(1)) + ''',
                                    '''+ CAST(@Page_Verify_Option as varchar(2))+ ''',
                                    '''+ CAST(@is_auto_update_stats_on  AS CHAR(1)) + '''
                                )

	                                insert into #Database_BackupDetails( DatabaseName,	LatestFullBackup,LatestDifferentialBackup,LatestLogBackup) 
	
	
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
								                                where A.database_name=''' + REPLACE(@database,'''','''''') +
						                                ''') AS SUB
					                                GROUP BY [TYPE],DATABASE_NAME
					
				                                ) AS S 
				                                PIVOT
				                                (
					                                min(BACKUP_DATE)
					                                FOR BackupType IN([Full] ,[Differential],[Log])
				                                ) AS P

                                BEGIN TRY

	                                IF (not '''+ @state + ''' = ''OFFLINE'')
	                                BEGIN

		                                insert into #Database_FileDetails
		                                (
			                                DatabaseName,
			                                Drive,
			                                Filegroup,
			                                [File],
			                                SizeinMB,
                                            AutoGrowth,
                                            MaxSize,
                                            GrowthPercent
                                             
		                                )
		                                SELECT	
			                                '''+ REPLACE(@database,'''','''''') + ''',
			                                Left(df.physical_name,3) AS Drive,
			                                ISNULL(f.name,''LOG'') AS FileGroup,
			                                RIGHT(df.physical_name, CHARINDEX(''\'', REVERSE(df.physical_name))-1) AS [File], 
			                                df.size*8/1024  AS SizeInMb,
                                            CAST(CASE WHEN df.growth > 0 THEN 1 ELSE 0 END AS bit) AS AutoGrowth,
                                            df.max_size AS MaxSize,
                                            df.growth AS GrowthPercent
		                                FROM         
			                                [' + REPLACE(@database,']',']]') + '].sys.database_files df LEFT OUTER JOIN
			                                [' + REPLACE(@database,']',']]') + '].sys.filegroups f ON df.data_space_id = f.data_space_id  
	                                END	
                                END TRY
                                BEGIN CATCH
                                END CATCH
                                '

                                exec( @query)

                                FETCH NEXT FROM databases_cursor INTO @database, @databaseid, @collation,@create_date ,@owner, @recoveryModel, @state, @CompatibilityLevel,@IsAutoShrink,@Page_Verify_Option,@is_auto_update_stats_on 

                                 END
 
                                CLOSE databases_cursor
                                DEALLOCATE databases_cursor

                                SELECT 
	                                D.DatabaseID as DatabaseID,
	                                D.DatabaseName as DatabaseName,
	                                D.Collation as Collation,
	                                D.[Owner] as [Owner],
	                                D.RecoveryModel as RecoveryModel,
	                                D.[State] as [State],
	                                D.CompatibilityLevel as CompatibilityLevel,
                                    D.IsAutoShrink as [AutoShrink],
                                    D.Page_Verify_Option as [Page_Verify_Option],
                                    D.is_auto_update_stats_on  as [Auto_update_stats],  
	                                DatabaseProperty (D.DatabaseName, 'version') as DatabaseVersion,
	                                D.Create_date as CreateDate,
	                                [DF].[File] as [File],
	                                DF.FileGroup as FileGroup,
	                                DF.Drive as Drive,
	                                DF.SizeInMb as SizeInMb,
                                    [DF].[AutoGrowth] as [AutoGrowth],
                                    [DF].[MaxSize] as Max_Growth_Size,
                                    [DF].[GrowthPercent] as Growth_Percentage, 
	                                DB.LatestFullBackup as LatestFullBackup,
	                                DB.LatestDifferentialBackup as LatestDifferentialBackup,
	                                DB.LatestLogBackup as LatestLogBackup 
                                FROM 
	                                #Database AS D 
		                                left outer join 
	                                #Database_FileDetails as DF on D.DatabaseName = DF.DatabaseName  
		                                left outer join 
	                                #Database_BackupDetails as DB on D.DatabaseName=DB.DatabaseName 

                                drop table #Database
                                drop table #Database_FileDetails
                                drop table #Database_BackupDetails








";

            // Inside the dynamic statement, each single quote in database and owner names is
            // doubled, and each ] in the bracketed name is doubled, so a name such as a'b keeps
            // the quoted literal and the three-part name intact. The file name is the text after
            // the last backslash: for D:\Data\db.mdf, the reversed path has its first backslash at
            // position 7, so RIGHT takes the last 6 characters, db.mdf. Errors while creating the
            // tables or reading one database's files are caught and ignored, so that database
            // still returns its settings row, with NULL file columns.
            return sql;
        }

        /// <summary>
        /// Collects the SQL server service info.
        /// </summary>
        /// <param name="service">The service.</param>
        private void CollectSQLServerServiceInfo(Service service)
        {
            // Turns on 'show advanced options' and 'Ole Automation Procedures' server-wide on the
            // monitored instance before reading its properties. 'Ole Automation Procedures' is put
            // back as it was afterwards.
            try
            {
                using (SqlConnection cn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                {
                    cn.Open();
                    //get interesting SQLServer properties
                    String sqltoAdvancedProperties = "sp_configure 'show advanced options',1 ;reconfigure with override;";
                    SqlCommand commandsqltoAdvancedProperties = new SqlCommand(sqltoAdvancedProperties, cn);
                    // sp_configure only accepts advanced options such as Ole Automation Procedures
                    // once show advanced options is 1, so this step has to run first.
                    commandsqltoAdvancedProperties.ExecuteNonQuery();


                    // The value in use is saved as an int so that the same setting can be written
                    // back after the read.
                    int oleAutomationSetting = (int)new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name='Ole Automation Procedures'", cn).ExecuteScalar();
                    String sqltoOAProperties = "sp_configure 'Ole Automation Procedures',1 ;reconfigure with override;";
                    SqlCommand commandOA = new SqlCommand(sqltoOAProperties, cn);
                    commandOA.ExecuteNonQuery();

                    // ProductVersion is cut to 13 characters and any .0. is widened to .00., so
                    // 10.0.5500.0 becomes 10.00.5500.0, while 10.50.1600.1 is left unchanged.
                    string sql = @"SELECT 
                                    cast(SERVERPROPERTY('Edition' ) as varchar(100)) As Edition,
                                    REPLACE( cast(SERVERPROPERTY('ProductVersion' )as varchar(13)), '.0.','.00.') AS ProductVersion,
                                    SERVERPROPERTY ('productlevel') as Productlevel";
                    SqlCommand command = new SqlCommand(sql, cn);
                    SqlDataReader rd = command.ExecuteReader();
                    // The query returns a single row, so each property is assigned once.
                    // Description receives the product level text.
                    while (rd.Read())
                    {
                        service.ProductVersion = rd["ProductVersion"].ToString();
                        service.Edition = rd["Edition"].ToString();
                        service.Description = rd["Productlevel"].ToString();
                    }
                    rd.Close();

                    // The saved Ole Automation value is passed back as a parameter. Show advanced
                    // options is not reset and stays at 1.
                    commandOA = new SqlCommand("exec sp_configure 'Ole Automation Procedures', @OleAutomationSetting ;reconfigure with override;", cn);
                    commandOA.Parameters.AddWithValue("@OleAutomationSetting", oleAutomationSetting);
                    commandOA.ExecuteNonQuery();
                }
                // SubmitChanges on the shared context saves the values set on service when service
                // is tracked by dc.
                dc.SubmitChanges();

            }
            catch (Exception ex)
            {
                // The exception is recorded in the same shared list that Collect returns.
                errors.Add(ex);
            }
        }
    }
}
