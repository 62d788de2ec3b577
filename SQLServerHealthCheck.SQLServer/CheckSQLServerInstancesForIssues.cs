using System;
using System.Collections.Generic;

namespace SQLServerHealthCheck.SQLServer
{
    /// <summary>
    /// Container Class for the several issue factories that deal with issues of a SQLServer Instance(Various areas). 
    /// </summary>
    public class CheckSQLServerInstancesForIssues
    {

        public List<Exception> errors;

        public void RunIssueChecks()
        {
            // A fresh list on each run, so errors only describe the latest run.
            errors = new List<Exception>();

            // Find all Issue Classes.
            List<SQLServerHealthCheck.SQLServer.IssueTypes.IssueTypeCheckBase> issueTypeChecks = SQLServerHealthCheck.SQLServer.IssueTypes.IssueTypesFactory.GetAllChecks();

            // Go Through all issue types defined and call the issue type object
            foreach (SQLServerHealthCheck.SQLServer.IssueTypes.IssueTypeCheckBase issueTypeCheck in issueTypeChecks)
            {
                // Each check is isolated, so one throwing check does not skip the ones after it.
                try
                {
                    issueTypeCheck.Check();
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }

            }


        }



    }
}
