using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;

namespace DALTATO.Dapper
{
    /// <summary>
    /// Runs SQL text with Dapper on a new SqlConnection for each call; the parameters bind by name.
    /// </summary>
    public static class DapperDataLayer
    {
        public static IEnumerable<T> Query<T>(string connectionString, string sql, Dictionary<string, object> parameters = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<T>(sql, ToParameters(parameters));
            }
        }

        public static IEnumerable<dynamic> Query(string connectionString, string sql, Dictionary<string, object> parameters = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query(sql, ToParameters(parameters));
            }
        }

        /// <summary>
        /// Returns the number of rows the statement affected.
        /// </summary>
        public static int Execute(string connectionString, string sql, Dictionary<string, object> parameters = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Execute(sql, ToParameters(parameters));
            }
        }

        private static DynamicParameters ToParameters(Dictionary<string, object> parameters)
        {
            return parameters == null ? null : new DynamicParameters(parameters);
        }
    }
}
