// Stand-in for SMO's WMI provider (Microsoft.SqlServer.Management.Smo.Wmi), which needs Windows and WMI.
// ManagedComputer(machine).Services lists the Windows services of a host from its description file,
// hosts/<machine>.json beside this assembly (the same files the SQL Server stand-in reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace Microsoft.SqlServer.Management.Smo.Wmi
{
    public enum ManagedServiceType
    {
        SqlServer = 1,
        SqlAgent = 2,
        Search = 3,
        SqlServerIntegrationService = 4,
        AnalysisServer = 5,
        ReportServer = 6,
        SqlBrowser = 7,
        NotificationServer = 8
    }

    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Auto = 2,
        Manual = 3,
        Disabled = 4
    }

    public class Service
    {
        public string Name { get; internal set; }
        public ManagedServiceType Type { get; internal set; }
        public string ServiceAccount { get; internal set; }
        public ServiceStartMode StartMode { get; internal set; }
    }

    public class ManagedComputer
    {
        public ManagedComputer(string machineName)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hosts", machineName.ToLowerInvariant() + ".json");
            if (!File.Exists(file))
            {
                // WMI fails the same way for a host that cannot be reached.
                throw new InvalidOperationException("The RPC server is unavailable: " + machineName);
            }
            var host = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(file));
            Services = new List<Service>();
            foreach (Dictionary<string, object> s in (object[])host["services"])
            {
                Services.Add(new Service
                {
                    Name = (string)s["name"],
                    Type = (ManagedServiceType)Enum.Parse(typeof(ManagedServiceType), (string)s["type"]),
                    ServiceAccount = (string)s["account"],
                    StartMode = (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), (string)s["startMode"])
                });
            }
        }

        public IList<Service> Services { get; private set; }
    }
}
