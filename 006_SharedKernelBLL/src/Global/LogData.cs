namespace SharedKernel.Global
{
    /// <summary>
    /// The acting user's request values that the services and the unit of work log with a change.
    /// </summary>
    public class LogData
    {
        public string IPAddress { get; set; }
        public int UserCode { get; set; }
        public int MenuCode { get; set; }
        public string WinUserName { get; set; }
        public bool IsAuditingDataEnabled { get; set; }
    }
}
