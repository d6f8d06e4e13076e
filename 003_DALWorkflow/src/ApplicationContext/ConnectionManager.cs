/*
 * Holds process-wide connection settings in static members and builds connection strings from them
 * through ConnectionStringData. SetAppConnectionString builds the branch and log strings from
 * dbServer, dbName and logDbName. SetPayrollConnectionString then loads the branch record from the
 * client database and fills the payroll, log and country values. GetConnectionStringByBranch
 * queries through the client connection string, so it needs SetPayrollConnectionString to have run
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

using DAL.Workflow;
using DAL.Workflow.Models;
using DALTATO.Dapper;
using SharedKernel.Global;

namespace DAL.Workflow.ApplicationContext
{
    public class ConnectionManager
    {
        public static string dbServer;
        public static string dbClientServer;
        public static string dbName;
        public static string logDbName;
        public static string PayrollServerName;
        public static string PayrollDataBaseName;
        public static string dbClientName { get { return "DALTATO.ERP_Client"; } }
        public static string BranchConnectionString
        {
            get;
            set;
        }
        public static string BranchLogConnectionString
        {
            get;
            set;
        }
        public static string PayrollConnectionString
        {
            get;
            set;
        }
        public static string ErpClientConnectionString
        {
            get;
            set;
        }
        public static BranchModel Branch;

        public static int ClientCode;
        public static int ActionBy;
        public static int BranchId;
        public static string ContryCode;

        public static void SetAppConnectionString()
        {
            // An empty string, not an exception, results when either the server or the database
            // name is missing.
            BranchConnectionString = string.IsNullOrEmpty(dbServer) || string.IsNullOrEmpty(dbName) 
                                        ? string.Empty
                                        : ConnectionStringData.GetConnectionString(null, dbServer, dbName);
            // Built even when dbServer or logDbName is empty, and replaced by
            // SetPayrollConnectionString if that runs afterwards.
            BranchLogConnectionString = ConnectionStringData.GetConnectionString(null, dbServer, logDbName);
            // Publishes the branch string to ConnectionStringData before asking it to validate, so
            // validation sees the value just built.
            ConnectionStringData.BranchConnectionString = BranchConnectionString;
            ConnectionStringData.CheckConnectionStringValid();
        }
        public static void SetPayrollConnectionString()
        {
            // Does nothing unless a client server is configured and BranchId is positive, leaving
            // the payroll string, Branch and ContryCode as they were.
            if (!string.IsNullOrEmpty(dbClientServer) && BranchId > 0) 
            {
                ErpClientConnectionString = ConnectionStringData.GetConnectionString(null, dbClientServer, dbClientName);
                Branch = DapperDataLayer.Query<BranchModel>(ErpClientConnectionString, "SELECT * FROM Branches WHERE BranchId=@BranchId", new Dictionary<string, object> { { "BranchId", BranchId } })
                    .FirstOrDefault();
                PayrollConnectionString = ConnectionStringData.GetConnectionString(null, Branch.PayrollServerName, Branch.PayrollDataBaseName);
                // Overwrites the log string set by SetAppConnectionString with the branch's own
                // log database on the same dbServer.
                BranchLogConnectionString = ConnectionStringData.GetConnectionString(null, dbServer, Branch.LogDatabaseName);
                // Takes the first ValueSetting of setting 3 for this branch as the country code;
                // when no row matches, FirstOrDefault gives null.
                ContryCode = DapperDataLayer.Query<string>(ErpClientConnectionString, @"  select ValueSetting from AppSettingsBranches where  BranchId=@BranchId and AppSettingId=3 ", new Dictionary<string, object> { { "BranchId", BranchId } })
                               .FirstOrDefault();
            }
        }
        public static string GetConnectionStringByBranch(int branchId) 
        {
            // Looks the branch up afresh on each call instead of using the cached Branch; returns
            // an empty string when no client server is set or branchId is zero or negative.
            if (!string.IsNullOrEmpty(dbClientServer) && branchId > 0)
            {
                var model = DapperDataLayer.Query<BranchModel>(ErpClientConnectionString, "SELECT * FROM Branches WHERE BranchId=@BranchId", new Dictionary<string, object> { { "BranchId", branchId } })
                    .FirstOrDefault();
                var connectionString = ConnectionStringData.GetConnectionString(null, model.ServerName, model.DataBaseName);
                return connectionString;
            }
            return string.Empty;
        }
    }
}
