// SQL Server's stand-in on SQLite: UseSqlServer maps onto UseSqlite over the stand-in's
// SqlConnection (the same Server=<folder>;Database=<name> mapping). SQLite has no
// System.Transactions, so EF's ambient-transaction warning is logged rather than thrown. See README.
using System;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString, Action<SqliteDbContextOptionsBuilder> sqlServerOptionsAction = null)
        {
            return optionsBuilder
                .UseSqlite(new SqlConnection(connectionString), true, sqlServerOptionsAction)
                .ConfigureWarnings(w => w.Log(RelationalEventId.AmbientTransactionWarning));
        }
    }
}
