/*
 * Copies security metadata from one SQL Server instance into the health-check database through
 * HealthCheckDataContext. Collect stores the instance and a new data context in fields, then runs
 * four steps in a fixed order: logins, database users, login-to-server-role links, and
 * user-to-database-role links. Each step finds the stored Server and Service rows for the instance
 * and checks that the instance can be reached. It then reads catalog views over a connection to
 * master, attaches new entities to the matching stored rows and submits them. The two role steps
 * look up logins and users saved by the earlier steps, and failures are returned in a shared error
 * list rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.Sql;
using System.Data;
using SQLServerHealthCheck.Model;
using System.Configuration;

namespace SQLServerHealthCheck.SQLServer
{
    /// <summary>
    /// Class for collecting Security related information
    /// </summary>
    public class CollectSecurityData
    {
        /// <summary>
        /// Errors caught by the Fill methods during one Collect call. Collect replaces the list on
        /// each call and returns it, so a caller gets only the failures of that run.
        /// </summary>
        private List<Exception> errors;

        /// <summary>
        /// Context for the health-check database, created fresh in Collect and shared by all four
        /// Fill methods, so lookups and pending inserts belong to one change tracker.
        /// </summary>
        HealthCheckDataContext dc;
        /// <summary>
        /// The instance being collected, set by Collect. The Fill methods are public but read this
        /// field, dc and errors, so calling one before Collect finds them null.
        /// </summary>
        SQLServerInstance sqlServerInstance;

        /// <summary>
        /// An empty list means no step threw. A step can still add nothing when the server or
        /// service row is missing or the instance is unreachable.
        /// </summary>
        public List<Exception> Collect(SQLServerInstance SqlServerInstance)
        {
            errors = new List<Exception>();
            // Only SecurityException is caught here. Any other exception from reading the setting
            // or building the context leaves this method and goes to the caller.
            try
            {
                sqlServerInstance = SqlServerInstance;
                // The connection string comes from the application's config file under this key.
                // It points at the store the results are written to, not at the instance being
                // inspected.
                dc = new HealthCheckDataContext(ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString());
                // Runs first because FillServerRoles matches its rows against the Logins this step
                // adds to the Service.
                FillLogins();
                // Must precede FillDatabaseUserRoles, which finds users by name in each Database's
                // DatabaseUsers collection. Each step catches its own exceptions, so a failing
                // step does not stop the next, but later steps then find fewer rows to link to.
                FillUsers();
                FillServerRoles();
                FillDatabaseUserRoles();
            }
            catch (System.Security.SecurityException)
            {
                // A SecurityException shows a modal error box and is not added to errors, so the
                // returned list does not include it.
                MessageBox.Show("You don't have permission to delete file in path " + Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

            return errors;
        }

        /// <summary>
        /// Reads every server principal from master and adds each one as a new Login under the
        /// Service stored for this instance. The query has no filter on principal type, and nothing
        /// is checked against logins already on the Service, so each call adds a full new set.
        /// </summary>
        public void FillLogins()
        {
            try
            {
                // The part before the backslash is the machine name, lowercased. For "HOST\SQL01"
                // this gives "host", and a default instance with no backslash gives the whole
                // name.
                string[] instanceArr = sqlServerInstance.InstanceName.ToLower().Split('\\');
                string serverName = instanceArr[0];
                Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);
                if (server != null)
                {
                    // The Service is matched on the full instance name as given, not on the
                    // lowercased one, e.g. "HOST\SQL01".
                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);
                    if (service != null)
                    {
                        // When the instance cannot be reached, the method returns without adding
                        // anything and without recording an error.
                        if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                        {
                            using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                            {
                                conn.Open();
                                string sql = @"select name,sid,create_date,is_disabled

                                                   from master.sys.server_principals";
                                SqlCommand cmd = new SqlCommand(sql, conn);
                                // The reader is read to the end before the connection is disposed.
                                // Its rows are only queued on dc until SubmitChanges runs.
                                SqlDataReader result = cmd.ExecuteReader();
                                Login login = null;
                                while (result.Read())
                                {
                                    login = new Login();
                                    // A null name is stored as an empty string.
                                    login.Name = (result.IsDBNull(0) ? "" : result[0].ToString());
                                    // GetSqlBinary is used so that a null sid can be tested. In
                                    // that case SID keeps its default value.
                                    SqlBinary sqlBinary = result.GetSqlBinary(1);
                                    if (!sqlBinary.IsNull)
                                    {
                                        login.SID = sqlBinary.Value;
                                    }
                                    login.CreateDate = (result.IsDBNull(2) ? (DateTime?)null : result.GetDateTime(2));
                                    // GetBoolean is called without a null check, so a null
                                    // is_disabled throws and ends this step. A login is enabled
                                    // when it is not disabled.
                                    login.Enabled = !result.GetBoolean(3);

                                    // Adding the Login to the Service's collection queues it as an
                                    // insert tied to that Service.
                                    service.Logins.Add(login);
                                }

                                result.Close();
                            }
                            // Writes the queued logins in one submit, after the instance
                            // connection is closed.
                            dc.SubmitChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed submit, is recorded and ends only this step.
                errors.Add(ex);
            }
        }

        /// <summary>
        /// Gathers users from every database on the instance in a single batch. It then attaches
        /// each row to the stored Database of the same name under this instance's Service. Rows
        /// whose database has no stored Database are dropped.
        /// </summary>
        public void FillUsers()
        {
            try
            {
                // Same server and service lookup as FillLogins: the lowercased machine name before
                // the backslash, then the full instance name for the Service.
                string[] instanceArr = sqlServerInstance.InstanceName.ToLower().Split('\\');
                string serverName = instanceArr[0];
                Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);
                if (server != null)
                {
                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);
                    if (service != null)
                    {
                        if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                        {
                            using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                            {
                                conn.Open();
                                // Runs on master and loops over every row of sys.databases,
                                // running one dynamic INSERT per database into a temp table, then
                                // returns the combined rows. Principal types 'S' and 'U' are kept,
                                // so roles and other principal kinds are not collected. The
                                // database name goes into the result as a quoted literal and into
                                // the FROM clause inside square brackets, escaped for each.
                                string sql = @"DECLARE @Database nvarchar(128), @DatabaseLiteral nvarchar(256), @DatabaseIdentifier nvarchar(256)                                                    
                                                    
                                                    CREATE TABLE #DatabaseUsers
                                                    (
                                                       DatabaseName VARCHAR(128),
                                                       Name VARCHAR(128),
                                                       SID  VARBINARY(100),
                                                       CreateDate DATETIME,
                                                       DefaultScheme VARCHAR(128))




                                                    DECLARE GetDatabaseName CURSOR 
                                                    FOR
                                                    
                                                    SELECT d.name FROM sys.databases d 

                                                    
                                                    OPEN GetDatabaseName

                                                    FETCH NEXT FROM GetDatabaseName INTO @Database

                                                    WHILE @@FETCH_STATUS = 0

	                                                    BEGIN
	                                                    SET @DatabaseLiteral = REPLACE(@Database, '''', '''''')
	                                                    SET @DatabaseIdentifier = REPLACE(@Database, ']', ']]')
	                                                    EXECUTE('
	                                                    INSERT #DatabaseUsers
	                                                    (
		                                                    [DatabaseName],
		                                                    Name ,
		                                                    SID  ,
		                                                    CreateDate ,
		                                                    DefaultScheme
	                                                    )
	                                                    SELECT 
		                                                    ''' + @DatabaseLiteral + ''' ,
		                                                    name, 
		                                                    sid, 
		                                                    create_date, 
		                                                    default_schema_name 
	                                                    FROM 
		                                                    [' + @DatabaseIdentifier + '].sys.database_principals WHERE type =''S'' OR type = ''U'' ')
	

	                                                    FETCH NEXT FROM GetDatabaseName INTO @Database
                                                    END
                                                    CLOSE GetDatabaseName
                                                    DEALLOCATE GetDatabaseName

                                                    select *
                                                    from #DatabaseUsers

                                                    DROP TABLE #DatabaseUsers";
                                // For a database named Sales'Q]1, the dynamic statement receives
                                // 'Sales''Q]1' as the name value and [Sales'Q]]1] as the database
                                // prefix.
                                SqlCommand cmd = new SqlCommand(sql, conn);
                                // The batch returns one result set, the contents of the temp
                                // table, so a single read loop sees the users of all databases in
                                // cursor order.
                                SqlDataReader result = cmd.ExecuteReader();
                                while (result.Read())
                                {
                                    // Column 0 is the database name written by the batch. It is
                                    // matched exactly against Database.DatabaseName below.
                                    string databaseName = result[0].ToString();
                                    DatabaseUser databaseUser = null;
                                    databaseUser = new DatabaseUser();
                                    // A null name or default schema becomes an empty string. A
                                    // null SID leaves the property unset, and a null create date
                                    // stays null.
                                    databaseUser.Name = (result.IsDBNull(1) ? "" : result[1].ToString());
                                    SqlBinary sqlBinary = result.GetSqlBinary(2);
                                    if (!sqlBinary.IsNull)
                                    {
                                        databaseUser.SID = sqlBinary.Value;
                                    }
                                    databaseUser.CreateDate = (result.IsDBNull(3) ? (DateTime?)null : result.GetDateTime(3));
                                    databaseUser.DefaultSchema = (result.IsDBNull(4) ? "" : result[4].ToString());
                                    // Databases are looked up in the Service's own collection, so
                                    // only databases already stored for this Service receive
                                    // users.
                                    Database database = service.Databases.FirstOrDefault(d => d.DatabaseName == databaseName);
                                    if (database != null)
                                    {
                                        // The foreign key is set directly as well as through the
                                        // collection add below.
                                        databaseUser.DatabaseID = database.DatabaseID;

                                        database.DatabaseUsers.Add(databaseUser);
                                    }
                                }

                                result.Close();
                            }
                            // All users found are submitted together once the reader and
                            // connection are closed.
                            dc.SubmitChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        /// <summary>
        /// Links stored logins to server roles using the server role membership view. Each row
        /// pairs a member login name with a role name. The login is searched among this Service's
        /// Logins and the role in the ServerRoles table of the health-check database, and a
        /// LoginServerRole is added only when both exist.
        /// </summary>
        public void FillServerRoles()
        {
            try
            {
                string[] instanceArr = sqlServerInstance.InstanceName.ToLower().Split('\\');
                string serverName = instanceArr[0];
                Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);
                if (server != null)
                {
                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);
                    if (service != null)
                    {
                        if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                        {
                            using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                            {
                                conn.Open();
                                // Ordering by login name keeps all rows of one login together,
                                // which the lookup cache in the loop below relies on.
                                string sql = @"SELECT 
	                                                sp1.name AS 'Login Name',
	                                                sp2.name AS 'Server Role Name'
                                                FROM 
	                                                sys.server_principals sp1
		                                                INNER JOIN 
	                                                sys.server_role_members srm ON sp1.principal_id = srm.member_principal_id
		                                                INNER JOIN 
	                                                sys.server_principals sp2 ON sp2.principal_id = srm.role_principal_id
                                                ORDER BY
                                                    sp1.Name";
                                SqlCommand cmd = new SqlCommand(sql, conn);
                                SqlDataReader result = cmd.ExecuteReader();
                                LoginServerRole loginServerRole = null;
                                // prevLoginName and login cache the last lookup. For rows (sa,
                                // sysadmin), (sa, dbcreator), (app, sysadmin), Logins is searched
                                // twice: once for sa and once for app.
                                string prevLoginName = "";
                                Login login = null;

                                while (result.Read())
                                {
                                    // A new LoginServerRole is made for every row but is attached
                                    // only when both the login and the role are found. Otherwise
                                    // it is dropped.
                                    loginServerRole = new LoginServerRole();
                                    string loginName = result[0].ToString();
                                    // The empty-string test covers the first row. A login whose
                                    // name is itself empty is looked up again on every row.
                                    if (prevLoginName == "" || loginName != prevLoginName)
                                    {
                                        // FirstOrDefault takes the first Login with that name. If
                                        // the Service holds several logins with one name, all
                                        // memberships go to the first.
                                        login = service.Logins.FirstOrDefault(l => l.Name == loginName);
                                    }

                                    // When no Login matches, login stays null for the following
                                    // rows with the same name, so they are skipped without another
                                    // search.
                                    if (login != null)
                                    {
                                        string serverRoleName = result[1].ToString();
                                        // Role names are looked up in the ServerRoles table. A
                                        // role not present there is skipped, and no role rows are
                                        // created here.
                                        ServerRole serverRole = dc.ServerRoles.FirstOrDefault(s => s.Name == serverRoleName);
                                        if (serverRole != null)
                                        {
                                            loginServerRole.ServerRole = serverRole;
                                            login.LoginServerRoles.Add(loginServerRole);
                                        }
                                    }

                                    // Updated on every row, matched or not, so the cache follows
                                    // the sorted order.
                                    prevLoginName = loginName;
                                }
                                result.Close();
                            }
                            // The new links are submitted once, after the loop.
                            dc.SubmitChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        /// <summary>
        /// Links stored database users to database roles. Each row from the batch names a database,
        /// a member and a role. The member must already be a DatabaseUser of that stored Database,
        /// and the role must exist in the DatabaseRoles table; otherwise the row is skipped.
        /// </summary>
        public void FillDatabaseUserRoles()
        {
            try
            {
                string[] instanceArr = sqlServerInstance.InstanceName.ToLower().Split('\\');
                string serverName = instanceArr[0];
                Server server = dc.Servers.FirstOrDefault(s => s.Name == serverName);
                if (server != null)
                {
                    Service service = server.Services.FirstOrDefault(s => s.InstanceName == sqlServerInstance.InstanceName);
                    if (service != null)
                    {
                        if (CollectServerAndServiceData.IsSQLServerAccessible(sqlServerInstance.GetConnectionString("master")))
                        {
                            using (SqlConnection conn = new SqlConnection(sqlServerInstance.GetConnectionString("master")))
                            {
                                conn.Open();
                                // Loops over every database with a cursor; the role-members view
                                // and both joins to sys.database_principals carry the bracketed
                                // database prefix, so the names come from that database. The ORDER
                                // BY inside each EXECUTE only orders that one batch of rows.
                                string sql = @"DECLARE @Database nvarchar(128), @DatabaseLiteral nvarchar(256), @DatabaseIdentifier nvarchar(256)                                                    
                                                    
                                                            CREATE TABLE #DatabaseUsersRoles
                                                            (
                                                               DatabaseName VARCHAR(128),
                                                               DatabaseUser_Name VARCHAR(128),
                                                               DatabaseUser_Role VARCHAR(128)
                                                               )

                                                            DECLARE GetDatabaseName CURSOR 
                                                            FOR
    
                                                            SELECT d.name FROM sys.databases d 

    
                                                            OPEN GetDatabaseName

                                                            FETCH NEXT FROM GetDatabaseName INTO @Database

                                                            WHILE @@FETCH_STATUS = 0

                                                                BEGIN
                                                                SET @DatabaseLiteral = REPLACE(@Database, '''', '''''')
                                                                SET @DatabaseIdentifier = REPLACE(@Database, ']', ']]')
                                                                EXECUTE('
                                                                INSERT #DatabaseUsersRoles
                                                                (
                                                                    [DatabaseName],
                                                                    DatabaseUser_Name,
                                                                    DatabaseUser_Role 
            
                                                                )
                                                                SELECT 
                                                                    ''' + @DatabaseLiteral + ''' AS DatabaseName,
                                                                    mp.name AS database_user,
                                                                    rp.name AS database_role 
			 
           
                                                                FROM 
                                                                    [' + @DatabaseIdentifier + '].sys.database_role_members drm 
							                                                        join [' + @DatabaseIdentifier + '].sys.database_principals rp on drm.role_principal_id = rp.principal_id
							                                                        join [' + @DatabaseIdentifier + '].sys.database_principals mp on drm.member_principal_id = mp.principal_id
                                                                                    WHERE rp.type =''R''
                                                                                    ORDER BY DatabaseName,database_user,database_role')


                                                                                        FETCH NEXT FROM GetDatabaseName INTO @Database
                                                                                    END
                                                                                    CLOSE GetDatabaseName
                                                                                    DEALLOCATE GetDatabaseName

                                                                                    select *
                                                                                    from #DatabaseUsersRoles

                                                                                   DROP TABLE #DatabaseUsersRoles
                                                                                                                 ";
                                // Only members stored by FillUsers, of principal types S and U,
                                // can match. Rows whose member is itself a role find no
                                // DatabaseUser and are skipped.
                                SqlCommand cmd = new SqlCommand(sql, conn);
                                SqlDataReader result = cmd.ExecuteReader();
                                DatabaseUserRole databaseUserRole = null;
                                DatabaseUser databaseUser = null;

                                while (result.Read())
                                {
                                    string databaseName = result[0].ToString();
                                    // A DatabaseUserRole is made for each row but attached only
                                    // when the database, the user and the role are all found.
                                    databaseUserRole = new DatabaseUserRole();

                                    Database database = service.Databases.FirstOrDefault(d => d.DatabaseName == databaseName);
                                    if (database != null)
                                    {
                                        string dbUser = result[1].ToString();
                                        // Users are matched by name within one database, so a user
                                        // of the same name in another database does not match.
                                        databaseUser = database.DatabaseUsers.FirstOrDefault(l => l.Name == dbUser);
                                        if (databaseUser != null)
                                        {
                                            string DatabaseRoleName = result[2].ToString();
                                            DatabaseRole databaseRole = dc.DatabaseRoles.FirstOrDefault(r => r.Name == DatabaseRoleName);
                                            if (databaseRole != null)
                                            {
                                                databaseUserRole.DatabaseRole = databaseRole;
                                                databaseUser.DatabaseUserRoles.Add(databaseUserRole);
                                                // Each matched link is submitted as soon as it is
                                                // added, while the reader on the instance connection
                                                // is still open. The submit goes through dc, which
                                                // uses the health-check database connection.
                                                dc.SubmitChanges();
                                            }

                                        }
                                    }
                                }
                                result.Close();
                            }
                            // Writes any pending changes not already submitted inside the loop.
                            dc.SubmitChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Recorded like the other steps, so the caller sees the failure in the returned
                // list.
                errors.Add(ex);
            }
        }
    }
}
