/*
 * Starts the workflow web API. Main first lets ConfigureDatabases fill the static
 * ConnectionManager and AppConfiguration fields from configuration and have DatabaseSchema create
 * the branch, ERP client, payroll and log databases. It then registers controllers, the EF Core
 * context on the branch connection string, the unit of work, and every repository and app service
 * found by reflection over the data and business assemblies. AutoMapper profiles and
 * FluentValidation validators are also registered, and static Firebase and encryption settings are
 * copied from configuration. The app is built only after all of these are in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Mapping;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Schema;
using DAL.Workflow.UnitOfWorks;
using DALTATO.Dapper;
using DALTATO.Encryption;
using DALTATO.Firebase;
using DALTATO.Integration;
using FluentValidation;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;

namespace API.Workflow
{
    public partial class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // Runs before any registration, so the static connection strings and the created
            // databases exist by the time the context registration below is used.
            ConfigureDatabases(builder.Configuration, builder.Environment.ContentRootPath);

            // IgnoreCycles makes System.Text.Json write null for a reference back to an object
            // already being written, so entities whose navigations point both ways serialize
            // instead of throwing.
            builder.Services.AddControllers().AddJsonOptions(o => o.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);
            // The options lambda runs when a context is created, so it reads
            // BranchConnectionString as ConfigureDatabases left it.
            builder.Services.AddDbContext<WorkflowContext>(options => options.UseSqlServer(ConnectionManager.BranchConnectionString));
            builder.Services.AddScoped<IUnitOfWork, UnitOfWork>();
            // Repositories and app services are not listed by hand; the two helpers below find
            // them by reflection and the namespaces of their interfaces.
            AddRepositories(builder.Services);
            AddAppServices(builder.Services);
            // Profiles are found by scanning the assembly that holds WorkflowProfile; the empty
            // lambda adds no configuration of its own.
            builder.Services.AddAutoMapper(cfg => { }, typeof(WorkflowProfile).Assembly);
            builder.Services.AddValidatorsFromAssembly(typeof(WfMasterRequestDto).Assembly);
            builder.Services.AddSingleton<IIntegrationManagerForCore, IntegrationManagerForCore>();
            // These are static fields read elsewhere; a missing configuration key leaves the field
            // null.
            FirebaseNotification.SendUrl = builder.Configuration["Firebase:SendUrl"];
            FirebaseNotification.ServerKey = builder.Configuration["Firebase:ServerKey"];
            FirebaseNotification.SenderId = builder.Configuration["Firebase:SenderId"];
            EncryptionManager.Key = builder.Configuration["Encryption:Key"];

            var app = builder.Build();
            app.MapControllers();
            app.Run();
        }

        /// <summary>
        /// Reads the ConnectionManager settings, builds the connection strings and creates what a
        /// new branch, ERP client, payroll and branch log database lacks.
        /// </summary>
        private static void ConfigureDatabases(IConfiguration configuration, string contentRoot)
        {
            // Server and path values go through Folder, so a relative value is taken under the
            // content root and an absolute or empty one is kept as given.
            var settings = configuration.GetSection("ConnectionManager");
            ConnectionManager.dbServer = Folder(settings["dbServer"], contentRoot);
            ConnectionManager.dbName = settings["dbName"];
            ConnectionManager.logDbName = settings["logDbName"];
            ConnectionManager.dbClientServer = Folder(settings["dbClientServer"], contentRoot);
            ConnectionManager.PayrollServerName = Folder(settings["PayrollServerName"], contentRoot);
            ConnectionManager.PayrollDataBaseName = settings["PayrollDataBaseName"];
            // GetValue<int> gives 0 when BranchId is missing.
            ConnectionManager.BranchId = settings.GetValue<int>("BranchId");
            AppConfiguration.ErpPhysicalPath = Folder(configuration["AppConfiguration:ErpPhysicalPath"], contentRoot);
            AppConfiguration.ErpPublishURL = configuration["AppConfiguration:ErpPublishURL"];

            // Called only after every field above is set, since the connection strings are built
            // from them.
            ConnectionManager.SetAppConnectionString();
            DatabaseSchema.CreateBranch(ConnectionManager.BranchConnectionString);
            // The ERP client database is created only when a client server is configured.
            if (!string.IsNullOrEmpty(ConnectionManager.dbClientServer))
                DatabaseSchema.CreateErpClient(ConnectionStringData.GetConnectionString(null, ConnectionManager.dbClientServer, ConnectionManager.dbClientName));
            // Built before the check so the same string can serve as the payroll fallback further
            // down.
            var payroll = ConnectionStringData.GetConnectionString(null, ConnectionManager.PayrollServerName, ConnectionManager.PayrollDataBaseName);
            if (!string.IsNullOrEmpty(ConnectionManager.PayrollServerName))
                DatabaseSchema.CreatePayroll(payroll);
            ConnectionManager.SetPayrollConnectionString();
            // With no branch (BranchId 0) to name the payroll database, the configured one serves.
            if (string.IsNullOrEmpty(ConnectionManager.PayrollConnectionString) && !string.IsNullOrEmpty(ConnectionManager.PayrollServerName))
                ConnectionManager.PayrollConnectionString = payroll;
            // The log database is created last, once SetAppConnectionString and
            // SetPayrollConnectionString have run.
            DatabaseSchema.CreateLog(ConnectionManager.BranchLogConnectionString);
        }

        private static string Folder(string path, string contentRoot)
        {
            // With a content root of /app, "data" becomes /app/data; a rooted path, an empty
            // string or null is returned unchanged.
            return string.IsNullOrEmpty(path) || Path.IsPathRooted(path) ? path : Path.Combine(contentRoot, path);
        }

        /// <summary>
        /// Every app service of the business layer under each app-service interface it implements
        /// itself (not the ones it inherits from a base service).
        /// </summary>
        private static void AddAppServices(IServiceCollection services)
        {
            // Every concrete class of the business assembly is examined; only the interface filter
            // below decides what gets registered.
            var appServices = typeof(WorkflowProfile).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract);
            foreach (var appService in appServices)
            {
                // Interfaces of the base type are removed, so a class that derives from a base
                // service implementing IA and itself adds IB is registered under IB only. ILogData
                // and ISendMailData are left out, so neither is registered here as a service of
                // its own.
                foreach (var contract in appService.GetInterfaces().Except(appService.BaseType.GetInterfaces()).Where(i => i.Namespace != null && i.Namespace.StartsWith("BLL.Workflow._IAppServices") && i != typeof(ILogData) && i != typeof(ISendMailData)))
                {
                    // Scoped, so services resolved in one request share the scoped context and
                    // unit of work.
                    services.AddScoped(contract, appService);
                }
            }
        }

        /// <summary>
        /// Every repository class of the data layer under each repository interface it implements.
        /// </summary>
        private static void AddRepositories(IServiceCollection services)
        {
            // Open generic classes are skipped, so only closed repository classes are registered.
            var repositories = typeof(UnitOfWork).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition);
            foreach (var repository in repositories)
            {
                // Unlike the app services, inherited interfaces are kept, so a repository is
                // registered under each repository interface in its hierarchy, including those its
                // base class implements.
                foreach (var contract in repository.GetInterfaces().Where(i => i.Namespace != null && i.Namespace.StartsWith("DAL.Workflow.IRepositories")))
                {
                    services.AddScoped(contract, repository);
                }
            }
        }
    }
}
