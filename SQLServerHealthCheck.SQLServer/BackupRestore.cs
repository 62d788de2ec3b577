/*
 * Backs up and restores the database named in the "ConnectionStringSSHCDatabase" setting to and
 * from a disk path given by the caller. Each method reads that setting and checks the server with
 * InstallationCheck.IsSQLServerAccessible. It then opens a connection and runs one T-SQL batch
 * that uses the connection's current database name and passes the path as a parameter. Only
 * SecurityException is caught and returned in the list; other exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Configuration;
using System.Security;

namespace SQLServerHealthCheck.SQLServer
{
    public class BackupRestore
    {

        /// <summary>
        /// The returned list is empty both after a successful backup and when the server is
        /// reported unreachable, in which case no SQL is run.
        /// </summary>
        public static List<Exception> BackupDatabase(string backupName)
        {

            List<Exception> exceptions = new List<Exception>();
            try
            {
                string connectionString = ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString();


                if (InstallationCheck.IsSQLServerAccessible(connectionString))
                {
                    using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                    {

                        sqlConnection.Open();

                        // Only the database name is written into the text, in brackets with each ]
                        // doubled, so a name such as a]b becomes [a]]b]. FORMAT rewrites the media
                        // on that file, so backup sets already stored there are lost.
                        string query = string.Format(@"
                        BACKUP DATABASE [{0}] 
	                        TO DISK = @backupName 
                        WITH 
	                        FORMAT,  NAME = @backupSetName

                        ", sqlConnection.Database.Replace("]", "]]"));
                        SqlCommand myCommand = new SqlCommand(query, sqlConnection);
                        myCommand.Parameters.AddWithValue("@backupName", (object)backupName ?? DBNull.Value);
                        // The set name is plain parameter text, so for D:\x.bak it is literally
                        // [SQLServerHealthCheck_backup_D:\x.bak], brackets included; a null
                        // backupName gives [SQLServerHealthCheck_backup_].
                        myCommand.Parameters.AddWithValue("@backupSetName", "[SQLServerHealthCheck_backup_" + backupName + "]");
                        myCommand.ExecuteNonQuery();

                    }

                }

            }
            catch (SecurityException sx)
            {

                exceptions.Add(sx);
            }
            return exceptions;
        }

        public static List<Exception> RestoreDatabase(string backupName)
        {

            List<Exception> exceptions = new List<Exception>();
            try
            {
                string connectionString = ConfigurationManager.AppSettings["ConnectionStringSSHCDatabase"].ToString();


                if (InstallationCheck.IsSQLServerAccessible(connectionString))
                {
                    using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                    {

                        sqlConnection.Open();

                        // USE MASTER moves this session off the target database. SINGLE_USER WITH
                        // ROLLBACK IMMEDIATE disconnects other sessions and rolls back their
                        // transactions. RESTORE then takes the first backup set in the file and
                        // overwrites the existing database (REPLACE), and MULTI_USER reopens it to
                        // other sessions.
                        string query = string.Format(@"

                        USE MASTER
                        ALTER DATABASE [{0}] 
	                        SET  SINGLE_USER WITH ROLLBACK IMMEDIATE

                        RESTORE DATABASE [{0}] 
                        FROM  DISK = @backupName WITH  FILE = 1,  REPLACE
                        ALTER DATABASE [{0}] 
	                        SET  SINGLE_USER WITH ROLLBACK IMMEDIATE


                           ALTER DATABASE [{0}] 
                            SET MULTI_USER;
                        ", sqlConnection.Database.Replace("]", "]]"));
                        SqlCommand myCommand = new SqlCommand(query, sqlConnection);
                        myCommand.Parameters.AddWithValue("@backupName", (object)backupName ?? DBNull.Value);
                        myCommand.ExecuteNonQuery();

                    }

                }

            }
            catch (SecurityException sx)
            {

                exceptions.Add(sx);
            }
            return exceptions;
        }

    }

}
