using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// The program keeps its connection settings in static state, so every test shares one
    /// program, one at a time.
    /// </summary>
    [CollectionDefinition("Workflow")]
    public class WorkflowCollection : ICollectionFixture<WorkflowFactory>
    {
    }

    /// <summary>
    /// The program in-process, from its own Program, with its databases in a new temporary folder.
    /// </summary>
    public class WorkflowFactory : WebApplicationFactory<API.Workflow.Program>
    {
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "workflow-tests-" + Guid.NewGuid().ToString("N"));

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // Settings that the program reads while it starts, before the host is built.
            builder.UseSetting("ConnectionManager:dbServer", DataFolder);
            builder.UseSetting("ConnectionManager:dbClientServer", DataFolder);
            builder.UseSetting("ConnectionManager:PayrollServerName", DataFolder);
            builder.UseSetting("AppConfiguration:ErpPhysicalPath", Path.Combine(DataFolder, "erp"));
        }
    }
}
