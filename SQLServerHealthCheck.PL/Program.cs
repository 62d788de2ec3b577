using System;
using System.Windows.Forms;

namespace SQLServerHealthCheck.PL
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new HealthCheckControlPanel());
        }
    }
}
