using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace SQLServerHealthCheck.PL
{
    /// <summary>
    /// What the report TableAdapters share: Fill runs the adapter's SELECT against the repository
    /// named by the ConnectionStringTemplate app setting, the same one the checks write to.
    /// </summary>
    [DesignerCategory("code")]
    public abstract class RepositoryTableAdapter : Component
    {
        private readonly string selectCommandText;

        protected RepositoryTableAdapter(string selectCommandText)
        {
            this.selectCommandText = selectCommandText;
        }

        public bool ClearBeforeFill { get; set; }

        public virtual int Fill(DataTable dataTable)
        {
            using (SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, ConfigurationManager.AppSettings["ConnectionStringTemplate"]))
            {
                if (ClearBeforeFill)
                {
                    dataTable.Clear();
                }
                return adapter.Fill(dataTable);
            }
        }
    }
}
