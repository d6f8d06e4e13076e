using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace DALTATO.Dapper
{
    /// <summary>
    /// Builds SQL Server connection strings and holds the branch database's one for the process.
    /// </summary>
    public static class ConnectionStringData
    {
        public static string BranchConnectionString { get; set; }

        /// <summary>
        /// Server and database as given, Windows authentication; the application name is added
        /// only when one is given.
        /// </summary>
        public static string GetConnectionString(string applicationName, string server, string database)
        {
            var builder = new DbConnectionStringBuilder
            {
                ["Server"] = server,
                ["Database"] = database,
                ["Integrated Security"] = "True",
                ["TrustServerCertificate"] = "True"
            };
            if (!string.IsNullOrEmpty(applicationName))
            {
                builder["Application Name"] = applicationName;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Opens a connection on BranchConnectionString and throws when it is missing or the
        /// database cannot be reached.
        /// </summary>
        public static void CheckConnectionStringValid()
        {
            if (string.IsNullOrWhiteSpace(BranchConnectionString))
            {
                throw new InvalidOperationException("The branch connection string is not set: the database server and name are missing.");
            }
            try
            {
                using (var connection = new SqlConnection(BranchConnectionString))
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("The branch database cannot be opened with the branch connection string: " + ex.Message, ex);
            }
        }
    }
}
