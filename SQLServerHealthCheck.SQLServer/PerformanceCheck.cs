/*
 * Collects index fragmentation for each table of the user databases on every reachable SQL Server
 * instance and stores it through a HealthCheckDataContext. GeneratePerformanceOverview clears the
 * shared inaccessibility lists and rebuilds servers, drives, services, databases and files through
 * InstallationCheck and DatabasesCheck. It then calls FillPerformanceData, which walks each
 * service's databases, skips system and reporting databases, and calls FillDatabaseTableDetails
 * once per remaining database. That method runs a parameterised batch against the instance's
 * master, groups the returned index rows into DatabaseTableDetail entries by table name, attaches
 * an IndexFragmentationDetail for each row and submits the changes per database. Unreachable
 * instances are listed in arrPerformanceCheck, and query failures are collected in errors.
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
    public static class PerformanceCheck
    {

        /// <summary>
        /// Reset at the start of GeneratePerformanceOverview. It holds exceptions from
        /// FillDatabaseTableDetails only, because DatabasesCheck.FillDatabasesAndFiles, called
        /// during the same run, records its exceptions in DatabasesCheck.errors.
        /// </summary>
        public static List<Exception> errors;
        /// <summary>
        /// Instance names that failed the accessibility probe while fragmentation was being
        /// gathered; because the probe runs once per database, the same name can be added more than
        /// once.
        /// </summary>
        public static ArrayList arrPerformanceCheck = new ArrayList();//defined for checking wheather server instance is accesiible or not

        /// <summary>
        /// Classifies servers and SQL Server instances.
        /// Gathers drives, SQL Server services, databases and database files.
        /// Gathers index fragmentation details of the user databases.
        /// </summary>
        /// <param name="SQLServerInstances">Enter Server name as 'ServerA\InstanceB'</param>
        /// <returns>List of Exceptions</returns>
        public static List<Exception> GeneratePerformanceOverview(List<string> SQLServerInstances)
        {
            try
            {
                errors = new List<Exception>();
                HealthCheckDataContext dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString());

                dc.ClearAll();

                // Fill Server and Server>SQLServerInstance
                List<Server> servers = new List<Server>();

                // All three inaccessibility lists are emptied, because this run also repeats the
                // server and database inventory and would otherwise report stale names.
                InstallationCheck.arrInstallationCheck.Clear();   //for checking wheather server instance is accesiible or not
                DatabasesCheck.arrDatabaseCheck.Clear();//for checking wheather server instance is accesiible or not
                arrPerformanceCheck.Clear();


                // Order matters here: FillPerformanceData reads each service's Databases, which
                // DatabasesCheck.FillDatabasesAndFiles adds, and that call in turn reads the
                // services attached to the same servers list.
                InstallationCheck.FillServersAndSQLServerServices(SQLServerInstances, dc, servers);
                InstallationCheck.FillServerDrives(dc, servers);
                InstallationCheck.FillServices(dc, servers);
                DatabasesCheck.FillDatabasesAndFiles(dc, servers);
                FillPerformanceData(SQLServerInstances, dc, servers);
            }
            catch (SecurityException)
            {
                // will happen when executing from CD or network drive
                MessageBox.Show("You don't have permission to delete file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // As in DatabasesCheck, a SecurityException goes to a message box and is not part of
            // the returned list.
            return errors;
        }

        /// <summary>
        /// Gathers index fragmentation details of all user databases.
        /// </summary>
        /// <param name="SQLServerInstances">Enter Server name as 'ServerA\InstanceB'</param>
        /// <param name="dc">Datacontext</param>
        /// <param name="servers">Server</param>
        private static void FillPerformanceData(List<string> SQLServerInstances, HealthCheckDataContext dc, List<Server> servers)
        {

            foreach (Server server in servers)
            {

                foreach (Service service in server.Services)
                {


                        foreach (Database database in service.Databases)
                        {

                            // System and reporting databases are skipped. Master, model, msdb,
                            // tempdb and distribution match after trimming, and any name
                            // containing ReportServer (case-sensitive), such as
                            // ReportServerTempDB, is skipped as well. Every other database goes to
                            // FillDatabaseTableDetails.
                            if (database.DatabaseName.Trim() == "master" || database.DatabaseName.Trim() == "model" || database.DatabaseName.Trim() == "distribution" || database.DatabaseName.Trim() == "msdb" || database.DatabaseName.Trim() == "tempdb" || database.DatabaseName.Trim() == "distribution" || database.DatabaseName.Contains("ReportServer"))
                            {
                            }
                            else
                            {
                                // Called once per user database, so each database gets its own
                                // connection and batch, and a failure in one does not stop the
                                // others.
                                FillDatabaseTableDetails(dc, database, service);
                            }
                        }


                }
            }

        }



        /// <summary>
        /// Gather index fragmentation details per table of a database
        /// </summary>
        /// <param name="dc">Datacontext</param>
        /// <param name="database">Database</param>
        /// <param name="service">Service</param>
        private static void FillDatabaseTableDetails(HealthCheckDataContext dc, Database database, Service service)
        {
            try
            {
                string ConnectionString2 = "Server=" + service.InstanceName + ";database=master;Integrated Security=True";
                // The instance is probed again for every database rather than once per service.
                if (InstallationCheck.IsSQLServerAccessible(ConnectionString2) == true)
                {
                    // The batch connects to master and switches to the target database inside
                    // dynamic SQL, so one connection string serves every database of the instance.
                    string ConnectionString = "Server=" + service.InstanceName + ";Database=master;Integrated Security=True";
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {

                        conn.Open();
                        //gets index fragmentation
                        string strCommand = @"	


Declare @Command Varchar(8000)
Declare @a Varchar(8000),@Str Varchar(8000),@id int
Declare @DBNVar1 Varchar(8000),
		@ObjIDVar1 Varchar(8000), 
		@ObjNameVar1 Varchar(8000),
		@IndIDVar1 Varchar(8000),
		@IndNAMEVar1 Varchar(8000),
		@IndexTypeVar Varchar(8000),
@last_updated varchar(8000),
		@RecommendationVar Varchar(8000) 



Declare @Str1 Varchar(8000)

Create Table ##IndNAME 
(
	IndNAME Varchar(8000)
)

Set @Str='' 
Create Table ##SQL_FragINFO 
(
		DatabaseName Varchar(8000),
	ObjectID Varchar(8000),
	ObjectName Varchar(8000),
	Index_ID Varchar(8000),
	Index_Type_DESC Varchar(8000),
[IndexSize(MB)] varchar(8000),
last_updated datetime,
	Avg_Fragmentation_In_Percent Varchar(8000)
)

Create Table ##SQL_FragLIST 
(
		DatabaseName Varchar(8000),
	ObjectID Varchar(8000),
	ObjectName Varchar(8000),
	Index_ID Varchar(8000),
	indexName varchar(8000),
	Index_Type_DESC Varchar(8000),
[IndexSize(MB)] varchar(8000),
last_updated datetime,
	Avg_Fragmentation_In_Percent Varchar(8000),
	Recommendation varchar(8000)
)

 
declare @dbname varchar(8000)



Set @dbname=@DatabaseName";

                        // The database name comes in as a parameter and is escaped for both the
                        // bracketed USE and the quoted DB_ID literal. The detailed scan reads
                        // every page, which can be slow on large databases; only its leaf level
                        // (index_level 0) is kept, one row per index.
                        strCommand = strCommand + @" 
   Select @Str='Use ['+REPLACE(Ltrim(@dbname), ']', ']]')+'] 

 select 	DatabaseName,ObjectId,ObjectName,IndexId,Index_Description,
		CONVERT(DECIMAL(16,1),(sum(avg_record_size_in_bytes * record_count)/ (1024.0 * 1024)))
		as ''IndexSize(MB)''
		,last_updated,Avg_Fragmentation_In_Percent
		from( 
SELECT Distinct DB_Name(Database_id) as ''DatabaseName'',
	Object_ID as ''ObjectId'',
	Object_Name(Object_id) as ''ObjectName'',
	Index_ID as ''IndexId'',
	Index_Type_Desc as ''Index_Description'',
	avg_record_size_in_bytes , record_count,
 STATS_DATE(object_id,index_id) as ''last_updated'',
	Convert(Varchar,round(Avg_Fragmentation_In_Percent,3)) as ''Avg_Fragmentation_In_Percent''
		FROM sys.dm_db_index_physical_stats (DB_ID('''+REPLACE(@dbname, '''', '''''') +'''), NULL, NULL, NULL, ''detailed'') 
		Where Object_id is not null and Avg_Fragmentation_In_Percent <> 0 and index_level = 0
) T
	 group by 	DatabaseName,ObjectId,ObjectName,IndexId,Index_Description,last_updated,Avg_Fragmentation_In_Percent
'";
                        // Each fragmented index gets a recommendation. Clustered and nonclustered
                        // indexes above 30% are marked for rebuild and those at or below 30% for
                        // defrag. Heaps above 10% are marked for creating and dropping a clustered
                        // index, and those at or below 10% need no action. Any other index type
                        // gets NULL. For example, a nonclustered index at 45.2 gets REBUILD and a
                        // heap at 8 gets NO ACTION REQUIRED. Index names are then looked up one
                        // row at a time in the database's sysindexes, with NOT-AVAILABLE when no
                        // name is found, and the final select runs only when at least one row
                        // exists.
                        strCommand = strCommand + @"	
	
	
	Insert into ##SQL_FragINFO Exec (@Str)
	
insert  Into ##SQL_FragLIST

Select DatabaseName,
	ObjectID,
	ObjectName,
	Index_ID,
	'******************NOT-AVAILABLE*********************' as IndexNAME,
	Index_Type_Desc,
[IndexSize(MB)],
last_updated,
	Avg_Fragmentation_In_Percent  as 'Avg_Fragmentation_In_Percent',
	'Recommendation'= 
	Case
		When (cast(isnull(Avg_Fragmentation_In_Percent,0) as numeric(6,3)) > 30.000 and Index_Type_Desc ='NONCLUSTERED INDEX') then 'REBUILD THIS INDEX'
		When (cast(isnull(Avg_Fragmentation_In_Percent,0) as numeric(6,3)) <= 30.000 and Index_Type_Desc ='NONCLUSTERED INDEX') then 'DEFRAG THIS INDEX'
		When (cast(isnull(Avg_Fragmentation_In_Percent,0) as numeric(6,3)) > 30.000 and Index_Type_Desc ='CLUSTERED INDEX') then 'REBUILD THIS INDEX'
		When (cast(isnull(Avg_Fragmentation_In_Percent,0) as numeric(6,3)) <= 30.000 and Index_Type_Desc ='CLUSTERED INDEX') then 'DEFRAG THIS INDEX'
		When (cast(isnull(Avg_Fragmentation_In_Percent,0) as numeric(6,3)) > 10.000 and Index_Type_Desc ='HEAP') then 'CREATE A CLUSTERED INDEX THEN DROP IT'
		When (cast(isnull(Avg_Fragmentation_In_Percent,0) as numeric(6,3)) <= 10.000 and Index_Type_Desc ='HEAP') then 'NO ACTION REQUIRED'
	End 
	 from ##SQL_FragINFO order by 1,2 desc

Declare CheckFrag Cursor For 
	Select 
		DatabaseName,
		ObjectID,
		ObjectName,
		Index_ID,
		Index_Type_Desc, 
last_updated,
		Recommendation 
	from ##SQL_FragLIST 
	Open CheckFrag
	Fetch Next from CheckFrag Into 
		@DBNVar1,
		@ObjIDVar1,
		@ObjNameVar1,
		@IndIDVar1,
		@IndexTypeVar,
@last_updated,
		@RecommendationVar    

	While (@@Fetch_Status=0)
	Begin
		Truncate Table ##IndName
		Set @Command = 'Insert into ##IndNAME Select Name from ['+REPLACE(@DBNVar1, ']', ']]')+']..SysIndeXes 
		where IndID = '+@IndIDVar1+' and ID='+@ObjIDVar1
		Exec(@Command)
		
		Set @Str1=(Select IndNAME from ##IndNAME)

	Update ##SQL_FragLIST
		Set IndexNAME = ISNULL(@Str1,'NOT-AVAILABLE')
		Where ObjectID=@ObjIDVar1 and 
		Index_ID=@IndIDVar1 and 
		DatabaseName=@DBNVar1 

	Fetch Next from CheckFrag into 
		@DBNVar1,
		@ObjIDVar1,
		@ObjNameVar1,
		@IndIDVar1,
		@IndexTypeVar,
@last_updated,
		@RecommendationVar    
End
Close CheckFrag
Deallocate CheckFrag

If (Select count(*) from ##SQL_FragLIST) >=1
Begin
Select DatabaseName,
		ObjectName,
		Index_ID,
		IndexNAME,
		Index_Type_DESC,
[IndexSize(MB)],
last_updated,
		Avg_Fragmentation_In_Percent, 
		Recommendation 
	from ##SQL_FragLIST
End

Drop Table ##IndNAME 
	Drop Table ##SQL_FragINFO
	Drop Table ##SQL_FragLIST
";
                        //Create command object 
                        SqlCommand cmd = new SqlCommand(strCommand, conn);
                        // The database name is passed as a parameter rather than concatenated into
                        // the batch; the batch copies it into @dbname before building its dynamic
                        // SQL.
                        cmd.Parameters.AddWithValue("@DatabaseName", database.DatabaseName);

                        //Create reader
                        SqlDataReader rd = cmd.ExecuteReader();

                        // Result ordinals are: 0 DatabaseName, 1 ObjectName, 2 Index_ID, 3
                        // IndexNAME, 4 Index_Type_DESC, 5 IndexSize(MB), 6 last_updated, 7
                        // Avg_Fragmentation_In_Percent, 8 Recommendation. When no leaf-level index
                        // in the database has nonzero fragmentation, no rows come back and nothing
                        // is added.
                        while (rd.Read())
                        {
                            DatabaseTableDetail table = null;

                            // Rows are grouped into tables by object name alone. Two indexes on
                            // one table therefore share one DatabaseTableDetail, and so do
                            // same-named objects in different schemas.
                            if (database.DatabaseTableDetails.Count(d => d.TableName == rd[1].ToString()) == 0)
                            {

                                table = new DatabaseTableDetail
                                {
                                    TableName = rd[1].ToString(),
                                };
                                database.DatabaseTableDetails.Add(table);
                            }
                            else
                            {
                                table = database.DatabaseTableDetails.First(d => d.TableName == rd[1].ToString());
                            }

                            // One detail is created per returned row, which means one per
                            // fragmented leaf-level index; Index_ID at ordinal 2 is not stored.
                            IndexFragmentationDetail indexFragmentationDetails = new IndexFragmentationDetail();
                            indexFragmentationDetails.IndexName = rd[3].ToString();
                            indexFragmentationDetails.IndexType = rd[4].ToString();
                            // IndexSize is the batch's sum of average record size × record count,
                            // in MB to one decimal, kept as text. For example, 200 bytes × 52,429
                            // records gives 10.0.
                            indexFragmentationDetails.IndexSize = rd[5].ToString();
                            // STATS_DATE yields NULL for statistics that were never updated, and
                            // that is kept as a null date.
                            indexFragmentationDetails.Statistics_LastUpdatedDate = !rd.IsDBNull(6) ? rd.GetDateTime(6) : (DateTime?)null;
                            // Fragmentation arrives as text rounded to three decimals by the batch
                            // and is trimmed before it is stored.
                            indexFragmentationDetails.Fragmentation = rd[7].ToString().Trim();
                            indexFragmentationDetails.Recommendation = rd[8].ToString();
                            table.IndexFragmentationDetails.Add(indexFragmentationDetails);
                        }
                        rd.Close();
                    }
                    // Rows for this database are submitted once the reader is closed and the
                    // connection is disposed; an exception earlier in the try block skips the
                    // submit.
                    dc.SubmitChanges();
                }
                else
                {
                    PerformanceCheck.arrPerformanceCheck.Add(service.InstanceName);
                }


            }
            catch (Exception exc)
            {
                // A failure for one database is recorded here, and the loop in FillPerformanceData
                // continues with the next database.
                errors.Add(exc);
            }
        }

    }














}
