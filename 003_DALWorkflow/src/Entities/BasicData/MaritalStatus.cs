/*
 * Entity for a marital status, holding only its integer code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class MaritalStatus
    {
        public int MaritalStatusCode { get; set; }
    }
}
