// SQL Server's stand-in on SQLite: UseSqlServer maps onto UseSqlite over the stand-in's
// SqlConnection (the same Server=<folder>;Database=<name> mapping). SQLite has no
// System.Transactions, so EF's ambient-transaction warning is logged rather than thrown. See README.
using System;
using System.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString, Action<SqliteDbContextOptionsBuilder> sqlServerOptionsAction = null)
        {
            // EF's SQL names no dbo schema, and its write transactions would also lock the attached
            // copy of the same file: its connections neither attach dbo nor share the pool with
            // those that do.
            var connection = new SqlConnection(connectionString) { AttachDbo = false };
            connection.ConnectionString = new SqliteConnectionStringBuilder(connection.ConnectionString) { Pooling = false }.ToString();
            return optionsBuilder
                .UseSqlite(connection, true, sqlServerOptionsAction)
                .ConfigureWarnings(w => w.Log(RelationalEventId.AmbientTransactionWarning));
        }
    }
}
