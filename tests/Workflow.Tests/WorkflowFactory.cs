using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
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
            builder.ConfigureAppConfiguration((context, config) => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionManager:dbServer"] = DataFolder,
                ["ConnectionManager:dbClientServer"] = DataFolder,
                ["ConnectionManager:PayrollServerName"] = DataFolder,
                ["AppConfiguration:ErpPhysicalPath"] = Path.Combine(DataFolder, "erp"),
            }));
        }
    }
}
