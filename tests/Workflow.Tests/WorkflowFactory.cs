using System;
using System.Collections.Generic;
using System.IO;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Schema;
using DALTATO.Dapper;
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
            // The branch the program serves, as the ERP client database names it before the start.
            builder.UseSetting("ConnectionManager:BranchId", "1");
            string erpClient = ConnectionStringData.GetConnectionString(null, DataFolder, ConnectionManager.dbClientName);
            DatabaseSchema.CreateErpClient(erpClient);
            DapperDataLayer.Execute(erpClient, "INSERT INTO Branches (BranchId, ServerName, DataBaseName, LogDatabaseName, PayrollServerName, PayrollDataBaseName, DCenterFolderName) VALUES (1, @Folder, 'Workflow', 'WorkflowLog', @Folder, 'Payroll', 'Branch1')",
                new Dictionary<string, object> { { "Folder", DataFolder } });
        }
    }
}
