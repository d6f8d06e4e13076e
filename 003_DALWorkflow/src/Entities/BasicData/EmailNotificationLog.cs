/*
 * Logs one email notification: the To and CC recipients as strings, a status flag with an error
 * message, the module, request type and transaction, and the creation data.
 */
using System;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class EmailNotificationLog
    {
        public long EmailNotificationLogCode { get; set; }
        public long TransactionCode { get; set; }
        public string ToUsers { get; set; }
        public string CCUsers { get; set; }
        public bool Status { get; set; }
        public string ErrorMessage { get; set; }
        public int AppModuleCode { get; set; }
        public int RequestTypeId { get; set; }
        public DateTime CreationDate { get; set; }
        public int CreatedBy { get; set; }
    }
}
