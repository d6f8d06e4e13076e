// SQL Server's stand-in on SQLite: the System.Data.SqlClient.SqlConnection that the project's code
// opens, made over Microsoft.Data.Sqlite. It reads a SQL Server connection string
// (Server=<folder>;Database=<name>;...) as the SQLite file <folder>/<name>.db, attaches that file
// again as dbo so that [dbo].[X] resolves, registers GETDATE(), and takes the few T-SQL forms that
// the given SQL uses. No SQL Server runs on these machines; see README.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : SqliteConnection
    {
        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
            : base(ToSqliteConnectionString(connectionString))
        {
        }

        /// <summary>
        /// Whether opening attaches the file again as dbo (the given SQL's [dbo].[X]).
        /// </summary>
        public bool AttachDbo { get; set; } = true;

        public override string ConnectionString
        {
            get { return base.ConnectionString; }
            set { base.ConnectionString = ToSqliteConnectionString(value); }
        }

        /// <summary>
        /// Server=folder;Database=name gives Data Source=folder/name.db; a string that names no
        /// server is taken as a SQLite string already.
        /// </summary>
        public static string ToSqliteConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return connectionString;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string server = Read(builder, "Server", "Data Source", "Address", "Addr");
            string database = Read(builder, "Database", "Initial Catalog");
            if (string.IsNullOrEmpty(database))
                return connectionString;
            Directory.CreateDirectory(server);
            return new SqliteConnectionStringBuilder { DataSource = Path.Combine(server, database + ".db") }.ToString();
        }

        private static string Read(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (builder.TryGetValue(key, out object value))
                    return Convert.ToString(value);
            }
            return null;
        }

        public override void Open()
        {
            base.Open();
            Prepare();
        }

        public override async Task OpenAsync(CancellationToken cancellationToken)
        {
            await base.OpenAsync(cancellationToken);
            Prepare();
        }

        private void Prepare()
        {
            CreateFunction("GETDATE", () => DateTime.Now);
            if (!AttachDbo)
                return;
            using (var command = base.CreateCommand())
            {
                command.CommandText = "SELECT count(*) FROM pragma_database_list WHERE name = 'dbo'";
                if (Convert.ToInt64(command.ExecuteScalar()) > 0)
                    return;
                command.CommandText = "ATTACH DATABASE @file AS dbo";
                command.Parameters.AddWithValue("@file", DataSource);
                command.ExecuteNonQuery();
            }
        }

        public override SqliteCommand CreateCommand()
        {
            var command = base.CreateCommand();
            return new SqlCommand { Connection = this, Transaction = command.Transaction, CommandTimeout = command.CommandTimeout };
        }
    }

    /// <summary>
    /// A command whose text takes the T-SQL forms that the given SQL uses: INSERT without INTO,
    /// CONVERT(DATE, x), and INSERT ... VALUES without a column list, which leaves out the
    /// identity column as SQL Server does.
    /// </summary>
    public class SqlCommand : SqliteCommand
    {
        private static readonly Regex InsertWithoutInto = new Regex(@"\bINSERT\s+(?!INTO\b)", RegexOptions.IgnoreCase);
        private static readonly Regex ConvertDate = new Regex(@"\bCONVERT\s*\(\s*DATE\s*,", RegexOptions.IgnoreCase);
        private static readonly Regex InsertValues = new Regex(@"^\s*INSERT\s+INTO\s+((?:\[?\w+\]?\.)?\[?(\w+)\]?)\s+VALUES\s*\(", RegexOptions.IgnoreCase);

        public override string CommandText
        {
            get { return base.CommandText; }
            set { base.CommandText = value == null ? null : ConvertDate.Replace(InsertWithoutInto.Replace(value, "INSERT INTO "), "date("); }
        }

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            var match = InsertValues.Match(CommandText ?? string.Empty);
            if (match.Success)
            {
                var columns = new List<string>();
                bool identity = false;
                using (var info = Connection.CreateCommand())
                {
                    info.CommandText = "SELECT name, type, pk FROM pragma_table_info(@table)";
                    info.Parameters.AddWithValue("@table", match.Groups[2].Value);
                    using (var reader = info.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (reader.GetInt64(2) == 1 && string.Equals(reader.GetString(1), "INTEGER", StringComparison.OrdinalIgnoreCase))
                                identity = true;
                            else
                                columns.Add("[" + reader.GetString(0) + "]");
                        }
                    }
                }
                if (identity)
                    base.CommandText = "INSERT INTO " + match.Groups[1].Value + " (" + string.Join(", ", columns) + ") VALUES (" + CommandText.Substring(match.Length);
            }
            return base.ExecuteReader(behavior);
        }
    }
}
