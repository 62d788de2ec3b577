/*
 * Defines a parameterless callback for running every issue check.
 */
namespace SQLServerHealthCheck.SQLServer
{

    public delegate void RunAllIssueChecks();
}
