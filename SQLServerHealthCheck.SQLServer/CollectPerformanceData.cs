/*
 * Collects table sizes, index fragmentation, and column and index-column details from a monitored
 * SQL Server instance. The results are stored as child records of the server, service and database
 * entities already held in a health-check database, accessed through LINQ to SQL. Collect creates
 * the error list and data context, runs FillPerformanceData, and optionally runs the column steps
 * afterwards. Each step runs an embedded T-SQL batch against the live instance, attaches the
 * returned rows to stored entities matched by name, and calls SubmitChanges. The order of steps
 * matters: indexes attach to tables from FillTables, columns attach to those same tables, and
 * index columns need both the stored indexes and the stored columns. Each step catches its own
 * exceptions into the shared error list, so one failing step does not stop the ones after it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Configuration;

using SQLServerHealthCheck.Model;



using Microsoft.SqlServer.Management;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Interfaces;
using System.Data.Linq;

namespace SQLServerHealthCheck.SQLServer
{
    /// <summary>
    /// Holds per-run state in three fields that Collect sets, and every other public method reads
    /// them, so Collect must run first.
    /// </summary>
    public class CollectPerformanceData
    {
        /// <summary>
        /// Exceptions gathered from every step of the current run. Collect returns this list
        /// instead of throwing.
        /// </summary>
        List<Exception> errors;
        /// <summary>
        /// LINQ to SQL context on the health-check store. Entities added through its loaded objects
        /// are saved by the SubmitChanges call at the end of each Fill method.
        /// </summary>
        HealthCheckDataContext dc;
        /// <summary>
        /// Instance being inspected. It supplies the server and service names used for lookups and
        /// the connection strings used for the live queries.
        /// </summary>
        SQLServerInstance sqlServerInstance;

        /// <summary>
        /// Runs a full collection for one instance and returns the exceptions caught along the way.
        /// It returns an empty list when every step succeeded.
        /// </summary>
        public List<Exception> Collect(SQLServerInstance SqlServerInstance, bool collectColumnDetails)
        {
            // A new list is created on each call, so the returned list holds only this run's
            // errors.
            errors = new List<Exception>();
            sqlServerInstance = SqlServerInstance;
            try
            {
                // Only SecurityException is caught below, so a missing app setting throws a
                // NullReferenceException out of Collect instead of being added to the list.
                dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString());
                // Both branches run FillPerformanceData first, because column details can only
                // attach to tables and indexes it has stored.
                if (collectColumnDetails)
                {
                    FillPerformanceData();
                    CollectColumnDetails();
                }
                else
                {
                    FillPerformanceData();
                }
                
            }
            catch (System.Security.SecurityException)
            {

                // A SecurityException is shown to the user rather than added to errors. Whatever
                // errors were collected up to that point are still returned.
                MessageBox.Show("You don't have permission to delete file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

            return errors;
        }

        /// <summary>
        /// Runs columns before index columns, because FillIndexColumns links each index column to a
        /// Column stored by FillColumns. It uses the fields set by Collect.
        /// </summary>
        public List<Exception> CollectColumnDetails()
        {
            try
            {
                FillColumnData();
                FillIndexColumnData();
            }
            catch (System.Security.SecurityException)
            {

                MessageBox.Show("You don't have permission to delete file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

            return errors;
        }

        /// <summary>
        /// Finds the stored service for the instance and, for each user database, stores its tables
        /// and then, where supported, its indexes.
        /// </summary>
        public void FillPerformanceData()
        {

            try
            {
                // The host part comes before the backslash, for example "SQL01\PROD" gives
                // "sql01". A default instance such as "SQL01" has no backslash and gives "sql01"
                // as well.
                String[] parts = sqlServerInstance.InstanceName.ToLower().Split('\\');
                string serverName = parts[0];

                Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);

                if (server != null)
                {
                    // The service is matched on the full, unlowered instance name, unlike the
                    // server lookup above.
                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);



                    if (service != null)
                    {

                        foreach (Database database in service.Databases)
                        {
                            // Skips the system databases, any name containing ReportServer, and
                            // offline databases. The names are trimmed and the state is lowered,
                            // so padding and letter case do not defeat the checks.
                            if (database.DatabaseName.Trim() != "master" &&
                                database.DatabaseName.Trim() != "model" &&
                                database.DatabaseName.Trim() != "distribution" &&
                                database.DatabaseName.Trim() != "msdb" &&
                                database.DatabaseName.Trim() != "tempdb" &&
                                database.DatabaseName.Trim() != "distribution" &&
                                !database.DatabaseName.Contains("ReportServer") &&
                                database.State.ToLower() != "offline")
                            {
                                FillTables(database, service);
                                // Indexes are gathered only for databases with a compatibility
                                // level above 80. For example, a level of 90 passes and a level of
                                // 80 is skipped.
                                if (Convert.ToInt32(database.CompatibilityLevel) > 80)
                                {
                                    FillIndexes(database, service);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // An exception raised here, for example from a non-numeric compatibility level,
                // ends the loop for the remaining databases. Exceptions inside FillTables and
                // FillIndexes are caught there and do not end it.
                errors.Add(ex);
            }
        }

        /// <summary>
        /// Reads sp_spaceused figures for every user table of one database and adds them as Table
        /// rows under that database.
        /// </summary>
        private void FillTables(Database database, Service service)
        {
            try
            {
               
                // The connection string targets the database itself, so sysobjects and
                // sp_spaceused run inside it. If the database cannot be reached, it is skipped
                // without adding an error.
                if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString(database.DatabaseName)))
                {
                    using (SqlConnection sqlConnection1 = new SqlConnection(sqlServerInstance.GetConnectionString(database.DatabaseName)))
                    {
                        sqlConnection1.Open();

                        // sp_spaceused returns its sizes as text such as "1234 KB". The final
                        // SELECT strips "KB" so they cast to decimal kilobytes, and rows come back
                        // largest first. Each table is passed to sp_spaceused with its schema, but
                        // comes back under its bare name, so same-named tables in different
                        // schemas are stored as separate rows that share one name.
                        string tsql = @"CREATE TABLE #spaceused
                                                (
                                                    Name nvarchar(255),
                                                    Rows int,
                                                    [Total size] varchar(50),
                                                    [Data size] varchar(50),
                                                    [Index size] varchar(50),
                                                    Unused varchar(50)
                                                )
                                                DECLARE @table_name nvarchar(255) 

                                                DECLARE tables_cursor CURSOR LOCAL FORWARD_ONLY FOR
                                                    SELECT QUOTENAME(SCHEMA_NAME(uid)) + '.' + QUOTENAME(name) FROM sysobjects WHERE type='U'
                                                OPEN tables_cursor
                                                FETCH NEXT FROM tables_cursor INTO @table_name
                                                WHILE @@FETCH_STATUS = 0
                                                BEGIN
                                                    INSERT INTO #spaceused EXEC sp_spaceused @table_name
                                                    FETCH NEXT FROM tables_cursor INTO @table_name
                                                END

                                                SELECT	Name,
														CAST([Rows] AS int) AS [Row Count],
														CAST(REPLACE( [Total size] , 'KB' , '' ) AS decimal) AS [Total size],
														CAST(REPLACE( [Data size], 'KB' , '' )AS decimal) AS[Data size],
														CAST(REPLACE([Index size],'KB' , '' )AS decimal) AS [Index size],
														CAST(REPLACE([Unused],'KB' , '' ) AS decimal) AS [Unused]
                                                 FROM #spaceused
                                                 
                                                 
                                                 ORDER BY CONVERT(int, LEFT([Total size],
                                                                     CHARINDEX(' KB', [Total size]))) DESC 

                                                DROP TABLE #spaceused
                                                CLOSE tables_cursor
                                                DEALLOCATE tables_cursor 	 
                                            
                                            ";

                        // A "Total size" of "1234 KB" orders by LEFT up to CHARINDEX(' KB') = 5,
                        // giving "1234 " and so 1234. The same text becomes 1234 as a decimal in
                        // the selected column.
                        SqlCommand command = new SqlCommand(tsql, sqlConnection1);
                        SqlDataReader reader = command.ExecuteReader();

                       



                        while (reader.Read())
                        {
                            Table table = new Table();

                            // The columns come back in the SELECT order: name, row count, total,
                            // data, index and unused size. A NULL becomes a null name or zero.
                            table.TableName = reader.IsDBNull(0) ? null : reader[0].ToString();
                            table.Rows = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                            table.TotalSize = reader.IsDBNull(2) ? 0 : reader.GetDecimal(2);
                            table.DataSize = reader.IsDBNull(3) ? 0 : reader.GetDecimal(3);
                            table.IndexSize = reader.IsDBNull(4) ? 0 : reader.GetDecimal(4);
                            table.Unused = reader.IsDBNull(5) ? 0 : reader.GetDecimal(5);

                            // Adding the row to the stored database's Tables queues it for insert.
                            // It is not saved until SubmitChanges is called.
                            database.Tables.Add(table);
                        }
                        reader.Close();
                    }
                    // If reading fails partway, the tables already added stay pending in the
                    // context and are saved by the next SubmitChanges call in a later step.
                    dc.SubmitChanges();
                }
            }
            catch (Exception ex)
            {

                errors.Add(ex);
            }
        }


        /// <summary>
        /// Stores leaf-level fragmentation, size, statistics date, primary-key flag and a
        /// maintenance recommendation for each fragmented index of one database. Each index is
        /// stored under the table of the same name.
        /// </summary>
        private void FillIndexes(Database database, Service service)
        {

            try
            {
                // The batch connects to master and switches to the target database itself, through
                // a dynamic USE and a bracketed name, so no per-database connection is needed.
                if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                {
                    using (SqlConnection sqlConnection1 = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                    {
                        sqlConnection1.Open();

                        // The batch gathers rows from sys.dm_db_index_physical_stats with nonzero
                        // fragmentation into ##SQL_FragINFO and copies them into ##SQL_FragLIST
                        // with a recommendation. A cursor then fills in each index's name and
                        // primary-key flag from that database's sys.indexes. Heaps have no index
                        // name, so they keep 'NOT-AVAILABLE'. Size is the sum of record size times
                        // record count divided by 1024*1024. For example, 1,048,576 records of 100
                        // bytes give 100 MB.
                        string tsql = @"	 Declare @Command Varchar(8000)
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
										  Declare @BIT bit
                                          Create Table ##IndNAME 
                                            (
                                            IndNAME Varchar(8000),
                                            IS_PK bit
                                            )

                                          Set @Str='' 
                                          Create Table ##SQL_FragINFO 
                                            (
                                            DatabaseName Varchar(8000),
                                            ObjectID Varchar(8000),
                                            ObjectName Varchar(8000),
                                            Index_ID Varchar(8000),
                                            Index_Type_DESC Varchar(8000),
                                            [IndexSize(MB)] decimal(10,2),
                                            last_updated datetime,
                                            Avg_Fragmentation_In_Percent decimal(5,2)
                                            )

                                          Create Table ##SQL_FragLIST 
                                            (
                                            DatabaseName Varchar(8000),
                                            ObjectID Varchar(8000),
                                            ObjectName Varchar(8000),
                                            Index_ID Varchar(8000),
                                            indexName varchar(8000),
                                            Index_Type_DESC Varchar(8000),
                                            [IndexSize(MB)] decimal(10,2),
                                            last_updated datetime,
                                            Avg_Fragmentation_In_Percent decimal(5,2),
                                            IS_PK bit,
                                            Recommendation varchar(8000)
                                            
                                            )

 
                                          declare @dbname varchar(8000)



                                Set @dbname=@databaseName 
                                          Select @Str='Use ['+REPLACE(Ltrim(@dbname), ']', ']]')+'] 

                                          select 	DatabaseName,
                                                    ObjectId,
											ObjectName,IndexId,Index_Description,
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
                                            '
		
	
                                            Insert into ##SQL_FragINFO Exec (@Str)
	
                                            insert  Into ##SQL_FragLIST

                                            Select 
                                            DatabaseName,
                                            ObjectID,
                                            ObjectName,
                                            Index_ID,
                                            '******************NOT-AVAILABLE*********************' as IndexNAME,
                                            Index_Type_Desc,
                                            [IndexSize(MB)],
                                            last_updated,
                                            Avg_Fragmentation_In_Percent  as 'Avg_Fragmentation_In_Percent', 
											0 as IS_PK,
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
												Set @Command = 'Insert into ##IndNAME Select [Name],[is_primary_key] from ['+REPLACE(@DBNVar1, ']', ']]')+'].Sys.IndeXes  
												where Index_id = '+@IndIDVar1+' and object_id='+@ObjIDVar1
												Exec(@Command)
			
												Set @Str1=(Select IndNAME from ##IndNAME)
												Set @BIT=(Select Is_PK from ##IndNAME)
												
												Update ##SQL_FragLIST
												Set IndexNAME = ISNULL(@Str1,'NOT-AVAILABLE'),
												Is_PK = ISNULL(@BIT,0)
												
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
                                            Is_PK,
                                            Recommendation
                                            
                                            from ##SQL_FragLIST
                                            End

                                            Drop Table ##IndNAME 
                                            Drop Table ##SQL_FragINFO
                                            Drop Table ##SQL_FragLIST
                                            
                                            ";

                        // The recommendation rules are as follows. A clustered or nonclustered
                        // index above 30% fragmentation gets REBUILD, and at 30% or less gets
                        // DEFRAG, so 42.5 gives REBUILD. A heap above 10% gets the create-and-drop
                        // advice, and at 10% or less gets no action. Any other index type gets
                        // NULL. The decimal(5,2) column keeps two places, so 42.1234 is stored as
                        // 42.12.
                        SqlCommand command1 = new SqlCommand(tsql, sqlConnection1);
                        // The database name travels as a parameter and is copied into @dbname
                        // inside the batch; it reaches the dynamic USE, DB_ID and sys.indexes text
                        // only with its closing brackets or quotes doubled. The detailed scan
                        // returns a row per index level; only the leaf level (0) is kept.
                        command1.Parameters.AddWithValue("@databaseName", database.DatabaseName);
                        // When no index is fragmented, the batch returns no result set and the
                        // loop below reads nothing.
                        SqlDataReader reader1 = command1.ExecuteReader();

                        // The result columns are database, object name, index id, index name,
                        // type, size in MB, statistics date, fragmentation, primary-key flag and
                        // recommendation.
                        while (reader1.Read())
                        {
                            Table table = null;
                            table = new Table();
                            string databaseName = reader1[0].ToString();
                            string tableName = reader1[1].ToString();
                            string indexName = reader1[3].ToString();


                            // The incoming database argument is replaced here by the row's own
                            // database among this service's, and an index is attached only when
                            // both that database and a table of the same name already exist; a row
                            // with no match is dropped without an error. FillTables must therefore
                            // have run first for this database.
                            database = service.Databases.FirstOrDefault(db => db.DatabaseName == databaseName);
                            if (database != null)
                            {
                                // The object name from OBJECT_NAME carries no schema, so it is
                                // matched against the schema-less table names stored by
                                // FillTables, taking the first match.
                                table = database.Tables.FirstOrDefault(d => d.TableName == tableName);
                                if (table != null)
                                {
                                    Index index = new Index();
                                    index.IndexName = reader1[3].ToString();
                                    index.IndexType = reader1[4].ToString();
                                    // Size, fragmentation and the primary-key flag are read
                                    // without NULL checks. Only the statistics date may be NULL,
                                    // which happens when the index has no statistics.
                                    index.IndexSize = reader1.GetDecimal(5);
                                    index.Statistics_LastUpdatedDate = reader1.IsDBNull(6) ? (DateTime?)null : reader1.GetDateTime(6);
                                    index.Fragmentation = reader1.GetDecimal(7);
                                    index.IS_PK = reader1.GetBoolean(8);
                                    // A NULL recommendation, for an index type outside the three
                                    // handled by the batch, becomes an empty string through
                                    // ToString.
                                    index.Recommendation = reader1[9].ToString();
                                    table.Indexes.Add(index);
                                }

                            }


                        }

                        // This saves the indexes added for this database, along with anything
                        // still pending from earlier steps.
                        dc.SubmitChanges();
                        reader1.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }

        }

        /// <summary>
        /// Resolves the stored service in the same way as FillPerformanceData, then stores the
        /// columns of every table that FillTables has already stored.
        /// </summary>
        public void FillColumnData()
        {
            try
            {
                String[] parts = sqlServerInstance.InstanceName.ToLower().Split('\\');
                string serverName = parts[0];

                Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);

                if (server != null)
                {
                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);

                    if (service != null)
                    {
                        FillColumns(service);
                    }
                }
            }
            catch (Exception ex)
            {

                errors.Add(ex);
            }
        }

        /// <summary>
        /// Reads the columns of every database on the instance in one batch and adds a Column under
        /// each matching stored table.
        /// </summary>
        private void FillColumns(Service service)
        {
            try
            {
                if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                {
                    using (SqlConnection sqlConnection1 = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                    {
                        sqlConnection1.Open();

                        // The loop covers every row in sys.databases, including system databases.
                        // Their rows are dropped below because FillTables stored no tables for
                        // them. @DatabaseLiteral doubles quotes for the string literal, so a'b
                        // becomes 'a''b', and @DatabaseIdentifier doubles closing brackets, so x]y
                        // becomes [x]]y].
                        string tsql = @"CREATE TABLE #TempColumn
                                                (
                                                DatabaseName nvarchar(255),
                                                TableName VARCHAR(255),                                               
                                                ColumnName VARCHAR(255),
                                                Column_Type VARCHAR(50),
                                                Size DECIMAL(18,0)
                                                )
                                                DECLARE @DatabaseName nvarchar(128), @DatabaseLiteral nvarchar(256), @DatabaseIdentifier nvarchar(256)

                                                DECLARE GetDatabaseName CURSOR FOR
                                                SELECT d.name FROM sys.databases d 


                                                OPEN GetDatabaseName

                                                FETCH NEXT FROM GetDatabaseName INTO @DatabaseName

                                                WHILE @@FETCH_STATUS = 0

                                                BEGIN
                                                SET @DatabaseLiteral = REPLACE(@DatabaseName, '''', '''''')
                                                SET @DatabaseIdentifier = REPLACE(@DatabaseName, ']', ']]')
                                                EXECUTE(
                                                '
                                                INSERT #TempColumn
                                                (
                                                DatabaseName ,
                                                TableName ,                                                
                                                ColumnName ,
                                                Size,
                                                Column_Type
                                                )
                                                SELECT 
                                                '''+@DatabaseLiteral+''',
	                                                t.name AS TableName,	                                             
	                                                c.name AS ColumnName, 
	                                                c.max_length AS Size, 
	                                                st.name AS Column_Type  
                                                FROM 
	                                                ['+@DatabaseIdentifier+'].sys.tables AS t INNER JOIN	
	                                                ['+@DatabaseIdentifier+'].sys.columns AS c ON c.object_id = t.object_id INNER JOIN	                                                                                                
	                                                ['+@DatabaseIdentifier+'].sys.types st ON c.user_type_id = st.user_type_id
                                               
                                                ')

                                                FETCH NEXT FROM GetDatabaseName INTO @DatabaseName
                                                END
                                                CLOSE GetDatabaseName
                                                DEALLOCATE GetDatabaseName

                                                select*
                                                from #TempColumn
                                                Order By 
                                                DatabaseName ,
                                                TableName, 
                                                ColumnName
                                                
                                                DROP TABLE #TempColumn";

                        SqlCommand command1 = new SqlCommand(tsql, sqlConnection1);
                        // SELECT * follows the temp table's column order, so Column_Type is column
                        // 3 and Size is column 4, even though the INSERT lists Size first.
                        SqlDataReader reader1 = command1.ExecuteReader();

                        Column column = null;
                        Table table = null;
                        Database database = null;

                        // These hold the last matched names. Because the rows are sorted by
                        // database, table and column, the entity lookups repeat only when the rows
                        // move to a new database or table.
                        string prevDatabaseName = "";
                        string prevTableName = "";

                        while (reader1.Read())
                        {
                            column = new Column();
                            string databaseName = reader1[0].ToString();

                            // The database lookup runs again only when the name changes. Rows of a
                            // database with no stored match keep retrying, because the previous
                            // names are updated only after a match.
                            if (prevDatabaseName == "" || databaseName != prevDatabaseName)
                            {
                                database = service.Databases.FirstOrDefault(d => d.DatabaseName == databaseName);
                            }

                            if (database != null)
                            {
                                string tableName = reader1[1].ToString();

                                // The table is looked up again when its name or its database
                                // changes.
                                if (prevTableName == "" || tableName != prevTableName || databaseName != prevDatabaseName)
                                {
                                    // The table is looked up by name within the current database.
                                    table = database.Tables.FirstOrDefault(dt => dt.TableName == tableName);
                                }

                                // Columns of tables that FillTables did not store, such as those
                                // in skipped or system databases, are dropped here without an
                                // error.
                                if (table != null)
                                {
                                    string colName = reader1[2].ToString();
                                    if (colName != null)
                                    {
                                        column.Name = colName;
                                        // Size is sys.columns.max_length, which counts bytes, so
                                        // nvarchar(50) gives 100 and a (max) type gives -1.
                                        column.Size = reader1.GetDecimal(4);
                                        column.DataType = reader1[3].ToString();
                                        table.Columns.Add(column);
                                    }
                                }

                                prevDatabaseName = databaseName;
                                prevTableName = tableName;
                            }
                        }

                        // This saves every column added across all databases in one call.
                        dc.SubmitChanges();
                        reader1.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }

        }

        /// <summary>
        /// Resolves the stored service in the same way as the other entry points, then links index
        /// key columns. It must run after FillColumnData so that the Column rows exist.
        /// </summary>
        public void FillIndexColumnData()
        {
            try
            {
                String[] parts = sqlServerInstance.InstanceName.ToLower().Split('\\');
                string serverName = parts[0];

                Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);

                if (server != null)
                {
                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);

                    if (service != null)
                    {
                        FillIndexColumns(service);
                    }
                }
            }
            catch (Exception ex)
            {

                errors.Add(ex);
            }
        }

        /// <summary>
        /// Links each stored index to its stored key columns through new IndexColumn rows.
        /// </summary>
        private void FillIndexColumns(Service service)
        {
            try
            {
                if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                {
                    using (SqlConnection sqlConnection1 = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                    {
                        sqlConnection1.Open();

                        // The filter keeps clustered and nonclustered indexes that are not primary
                        // keys, unique constraints, disabled or hypothetical. key_ordinal > 0
                        // drops included columns and keeps only key columns.
                        string tsql = @"CREATE TABLE #TempColumn
                                                (
                                                DatabaseName nvarchar(255),
                                                TableName VARCHAR(255),
                                                IndexName VARCHAR(255),
                                                ColumnName VARCHAR(255),
                                                Column_Type VARCHAR(50),
                                                Size DECIMAL(18,0)
                                                )
                                                DECLARE @DatabaseName nvarchar(128), @DatabaseLiteral nvarchar(256), @DatabaseIdentifier nvarchar(256)

                                                DECLARE GetDatabaseName CURSOR FOR
                                                SELECT d.name FROM sys.databases d 


                                                OPEN GetDatabaseName

                                                FETCH NEXT FROM GetDatabaseName INTO @DatabaseName

                                                WHILE @@FETCH_STATUS = 0

                                                BEGIN
                                                SET @DatabaseLiteral = REPLACE(@DatabaseName, '''', '''''')
                                                SET @DatabaseIdentifier = REPLACE(@DatabaseName, ']', ']]')
                                                EXECUTE('
                                                INSERT #TempColumn
                                                (
                                                DatabaseName,
                                                TableName ,
                                                IndexName ,
                                                ColumnName ,
                                                Size,
                                                Column_Type
                                                )
                                                SELECT 
                                                '''+@DatabaseLiteral+''',
	                                                t.name AS TableName,
	                                                i.name AS IndexName, 
	                                                c.name AS ColumnName, 
	                                                c.max_length AS Size, 
	                                                st.name AS Column_Type  
                                                FROM 
	                                                ['+@DatabaseIdentifier+'].sys.index_columns AS ic INNER JOIN
	                                                ['+@DatabaseIdentifier+'].sys.columns AS c ON ic.column_id = c.column_id AND ic.object_id = c.object_id INNER JOIN
	                                                ['+@DatabaseIdentifier+'].sys.tables AS t INNER JOIN
	                                                ['+@DatabaseIdentifier+'].sys.indexes AS i ON i.object_id = t.object_id ON ic.index_id = i.index_id AND ic.object_id = i.object_id INNER JOIN
	                                                ['+@DatabaseIdentifier+'].sys.types st ON c.user_type_id = st.user_type_id
                                                WHERE     (i.index_id > 0) AND (i.type IN (1, 2)) AND (i.is_primary_key = 0) AND (i.is_unique_constraint = 0) AND (i.is_disabled = 0) AND (i.is_hypothetical = 0) AND 
                                                                (ic.key_ordinal > 0)
                                                ORDER BY ic.key_ordinal')

                                                FETCH NEXT FROM GetDatabaseName INTO @DatabaseName
                                                END
                                                CLOSE GetDatabaseName
                                                DEALLOCATE GetDatabaseName

                                                select*
                                                from #TempColumn
                                                Order By 
                                                [DatabaseName],
                                                TableName ,
                                                IndexName 
                                                
                                                DROP TABLE #TempColumn";

                        SqlCommand command1 = new SqlCommand(tsql, sqlConnection1);
                        // SELECT * follows the temp table's order: database, table, index name,
                        // column name, then type and size, which are not read here.
                        SqlDataReader reader1 = command1.ExecuteReader();

                        Index index = null;
                        Column column = null;
                        Table table = null;
                        IndexColumn indexcolumn = null;





                        // Unlike FillColumns, each row repeats all four lookups: database, table,
                        // index and column.
                        while (reader1.Read())
                        {
                            column = new Column();
                            indexcolumn = new IndexColumn();


                            string databaseName = reader1[0].ToString();
                         

                            Database database = service.Databases.FirstOrDefault(d => d.DatabaseName == databaseName);
                            if (database != null)
                            {
                                string tableName = reader1[1].ToString();
                                table = database.Tables.FirstOrDefault(dt => dt.TableName == tableName);

                                if (table != null)
                                {

                                    string indexName = reader1[2].ToString();
                                    // Only indexes stored by FillIndexes can match. That means
                                    // indexes with nonzero leaf fragmentation in databases above
                                    // compatibility level 80, so other indexes get no column rows.
                                    index = table.Indexes.FirstOrDefault(i => i.IndexName == indexName);

                                    if (index != null)
                                    {
                                        string  columnName = reader1[3].ToString();
                                        // The column is matched by name within the index's table.
                                        column = table.Columns.FirstOrDefault(col => col.Name == columnName);

                                        if (column != null)
                                        {
                                            // The new IndexColumn refers to the Column entity
                                            // already stored by FillColumns, rather than creating
                                            // a new column.
                                            indexcolumn.Column = column;
                                            index.IndexColumns.Add(indexcolumn);
                                        }

                                    }

                                }
                            }


                        }

                        // This saves every index-column link added across all databases in one
                        // call.
                        dc.SubmitChanges();
                        reader1.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }

        }

    }
}
