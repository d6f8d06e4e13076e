namespace DAL.Workflow.Models
{
    /// <summary>
    /// A row of the ERP client's Branches table.
    /// </summary>
    public class BranchModel
    {
        public int BranchId { get; set; }
        public string ServerName { get; set; }
        public string DataBaseName { get; set; }
        public string LogDatabaseName { get; set; }
        public string PayrollServerName { get; set; }
        public string PayrollDataBaseName { get; set; }
        public string DCenterFolderName { get; set; }
    }
}
