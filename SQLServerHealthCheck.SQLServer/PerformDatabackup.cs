/*
 * Defines a callback that takes a backup name and returns a list of exceptions.
 */
namespace SQLServerHealthCheck.SQLServer
{
    using System;
    using System.Collections.Generic;

    public delegate List<Exception> PerformDatabackup(string backupName);
}
