/*
 * Records the outcome of one mail send: the recipients and copies as strings, a success flag with
 * error text, and the module, request type and creator codes.
 */
namespace Models.Workflow
{
    /// <summary>
    /// One row of the mail send log.
    /// </summary>
    public class EmailNotificationLogDto
    {
        public long TransactionCode { get; set; }
        public string ToUsers { get; set; }
        public string CCUsers { get; set; }
        public bool Status { get; set; }
        public string ErrorMessage { get; set; }
        public int AppModuleCode { get; set; }
        public int RequestTypeId { get; set; }
        public int CreatedBy { get; set; }
    }
}
