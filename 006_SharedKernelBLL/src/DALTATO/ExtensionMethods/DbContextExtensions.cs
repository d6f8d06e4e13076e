using System.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace DALTATO.ExtensionMethods
{
    public static class DbContextExtensions
    {
        /// <summary>
        /// Runs the SQL on the context's own connection (and transaction, if one is open) and
        /// returns the first column of the first row, or null when there is no row.
        /// </summary>
        public static object GetSqlQueryScalar(this DbContext context, string sql)
        {
            var connection = context.Database.GetDbConnection();
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
            {
                connection.Open();
            }
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.Transaction = context.Database.CurrentTransaction?.GetDbTransaction();
                    return command.ExecuteScalar();
                }
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }
    }
}
