using System;
using System.IO;
using System.Linq;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Schema;
using DAL.Workflow.UnitOfWorks;
using DALTATO.Dapper;
using DALTATO.Integration;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace API.Workflow
{
    public partial class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            ConfigureDatabases(builder.Configuration, builder.Environment.ContentRootPath);

            builder.Services.AddControllers();
            builder.Services.AddDbContext<WorkflowContext>(options => options.UseSqlServer(ConnectionManager.BranchConnectionString));
            builder.Services.AddScoped<IUnitOfWork, UnitOfWork>();
            AddRepositories(builder.Services);
            builder.Services.AddSingleton<IIntegrationManagerForCore, IntegrationManagerForCore>();

            var app = builder.Build();
            app.MapControllers();
            app.Run();
        }

        /// <summary>
        /// Reads the ConnectionManager settings, builds the connection strings and creates what a
        /// new branch, ERP client and payroll database lacks.
        /// </summary>
        private static void ConfigureDatabases(IConfiguration configuration, string contentRoot)
        {
            var settings = configuration.GetSection("ConnectionManager");
            ConnectionManager.dbServer = Folder(settings["dbServer"], contentRoot);
            ConnectionManager.dbName = settings["dbName"];
            ConnectionManager.logDbName = settings["logDbName"];
            ConnectionManager.dbClientServer = Folder(settings["dbClientServer"], contentRoot);
            ConnectionManager.PayrollServerName = Folder(settings["PayrollServerName"], contentRoot);
            ConnectionManager.PayrollDataBaseName = settings["PayrollDataBaseName"];
            ConnectionManager.BranchId = settings.GetValue<int>("BranchId");
            AppConfiguration.ErpPhysicalPath = Folder(configuration["AppConfiguration:ErpPhysicalPath"], contentRoot);
            AppConfiguration.ErpPublishURL = configuration["AppConfiguration:ErpPublishURL"];

            ConnectionManager.SetAppConnectionString();
            DatabaseSchema.CreateBranch(ConnectionManager.BranchConnectionString);
            if (!string.IsNullOrEmpty(ConnectionManager.dbClientServer))
                DatabaseSchema.CreateErpClient(ConnectionStringData.GetConnectionString(null, ConnectionManager.dbClientServer, ConnectionManager.dbClientName));
            if (!string.IsNullOrEmpty(ConnectionManager.PayrollServerName))
                DatabaseSchema.CreatePayroll(ConnectionStringData.GetConnectionString(null, ConnectionManager.PayrollServerName, ConnectionManager.PayrollDataBaseName));
            ConnectionManager.SetPayrollConnectionString();
        }

        private static string Folder(string path, string contentRoot)
        {
            return string.IsNullOrEmpty(path) || Path.IsPathRooted(path) ? path : Path.Combine(contentRoot, path);
        }

        /// <summary>
        /// Every repository class of the data layer under each repository interface it implements.
        /// </summary>
        private static void AddRepositories(IServiceCollection services)
        {
            var repositories = typeof(UnitOfWork).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition);
            foreach (var repository in repositories)
            {
                foreach (var contract in repository.GetInterfaces().Where(i => i.Namespace != null && i.Namespace.StartsWith("DAL.Workflow.IRepositories")))
                {
                    services.AddScoped(contract, repository);
                }
            }
        }
    }
}
