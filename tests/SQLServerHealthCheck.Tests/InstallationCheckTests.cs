using System;
using System.Collections.Generic;
using System.Linq;
using SQLServerHealthCheck.Model;
using SQLServerHealthCheck.SQLServer;
using Xunit;

namespace SQLServerHealthCheck.Tests
{
    public class InstallationCheckTests
    {
        [Fact]
        public void FillServicesReadsTheHostsServicesAndReusesTheInstanceRows()
        {
            InstallationCheck.errors = new List<Exception>();
            Server server = new Server { Name = "localhost" };
            Service engine = new Service { Name = "", ServiceTypeID = 1, Server = server };
            HealthCheckDataContext dc = new HealthCheckDataContext("Server=localhost;Database=SQLServerHealthCheck;Integrated Security=True");

            InstallationCheck.FillServices(dc, new List<Server> { server });

            Assert.Empty(InstallationCheck.errors);
            // The default instance's row is updated in place; the named one gets a row of its own.
            Assert.Equal("Auto", engine.StartMode);
            Assert.Equal(@"NT Service\MSSQLSERVER", engine.LogOnAs);
            Assert.Single(server.Services, s => s.Name == "sales" && s.ServiceTypeID == 1);
            Assert.Single(server.Services, s => s.Name == "SQLSERVERAGENT" && s.ServiceTypeID == 2 && s.StartMode == "Auto");
            Assert.Equal(2, server.Services.Count(s => s.ServiceTypeID == 1));
        }

        [Fact]
        public void FillServicesRecordsAnUnknownHostAsAnError()
        {
            InstallationCheck.errors = new List<Exception>();
            Server server = new Server { Name = "nosuchhost" };
            HealthCheckDataContext dc = new HealthCheckDataContext("Server=localhost;Database=SQLServerHealthCheck;Integrated Security=True");

            InstallationCheck.FillServices(dc, new List<Server> { server });

            Assert.Single(InstallationCheck.errors);
            Assert.Empty(server.Services);
        }
    }
}
