namespace Models.Workflow
{
    /// <summary>
    /// SMTP sender settings of a request type.
    /// </summary>
    public class EmailSettings
    {
        public string HostName { get; set; }
        public int PortNumber { get; set; }
        public string FromAddress { get; set; }
        public string DisplayName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
