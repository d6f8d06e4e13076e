/*
 * Builds database schemas at setup. Each Create method runs one named section of the embedded
 * Schema.sql against the given connection, and CreateBranch first lets EF create the model's
 * tables.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DAL.Workflow.ApplicationContext;
using DALTATO.Dapper;

namespace DAL.Workflow.Schema
{
    /// <summary>
    /// Creates what a new database lacks: the EF model on the branch database, then the tables
    /// of Schema.sql that only the given SQL uses, on the database each section names.
    /// </summary>
    public static class DatabaseSchema
    {
        public static void CreateBranch(string connectionString)
        {
            using (var context = new WorkflowContext())
            {
                // Uses the context's own configuration, not connectionString. EnsureCreated does
                // nothing when that database already has tables.
                context.Database.EnsureCreated();
            }
            Run("branch", connectionString);
        }

        public static void CreateErpClient(string connectionString)
        {
            Run("erpclient", connectionString);
        }

        public static void CreatePayroll(string connectionString)
        {
            Run("payroll", connectionString);
        }

        public static void CreateLog(string connectionString)
        {
            Run("log", connectionString);
        }

        private static void Run(string database, string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return;
            // Splits the script at lines that start with "-- database: " and takes the section
            // whose name is followed by a line break. First throws if there is no such section.
            var section = Regex.Split(Script(), @"^-- database: ", RegexOptions.Multiline)
                .First(p => p.StartsWith(database + "\n") || p.StartsWith(database + "\r\n"));
            DapperDataLayer.Execute(connectionString, section.Substring(database.Length).Trim());
        }

        private static string Script()
        {
            using (var stream = typeof(DatabaseSchema).Assembly.GetManifestResourceStream("DAL.Workflow.Schema.Schema.sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
