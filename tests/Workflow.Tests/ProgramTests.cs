/*
 * Checks that starting the test host leaves exactly four database files in the data folder, and
 * that the ERP client, payroll and branch databases each answer a query on a table of their
 * schema.
 */
using System.IO;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DALTATO.Dapper;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class ProgramTests
    {
        private readonly WorkflowFactory _factory;

        public ProgramTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public void TheStartCreatesTheBranchErpClientAndPayrollDatabases()
        {
            // Creating a client starts the host, which creates the databases.
            _factory.CreateClient();
            // File names are sorted, so the comparison does not depend on the order GetFiles
            // returns them in.
            var files = Directory.GetFiles(_factory.DataFolder, "*.db").Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "DALTATO.ERP_Client.db", "Payroll.db", "Workflow.db", "WorkflowLog.db" }, files);

            string erpClient = ConnectionStringData.GetConnectionString(null, ConnectionManager.dbClientServer, ConnectionManager.dbClientName);
            string payroll = ConnectionStringData.GetConnectionString(null, ConnectionManager.PayrollServerName, ConnectionManager.PayrollDataBaseName);
            // The tables of the schema script stand in each database (the queries would throw).
            Assert.NotNull(DapperDataLayer.Query<int>(erpClient, "SELECT BranchId FROM Branches").ToList());
            Assert.NotNull(DapperDataLayer.Query<int>(payroll, "SELECT EmployeeCode FROM TimeCheckInOutPureData").ToList());
            // The branch database is reached through its connection string and queried with an
            // explicit dbo schema.
            Assert.NotNull(DapperDataLayer.Query<int>(ConnectionManager.BranchConnectionString, "SELECT FingerAreaCode FROM [dbo].[FingerArea]").ToList());
        }
    }
}
