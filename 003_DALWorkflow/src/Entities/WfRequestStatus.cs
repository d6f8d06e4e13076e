/*
 * Names a byte-coded request status in two languages.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfRequestStatus
    {
        public byte RequestStatusCode { get; set; }
        public string RequestStatusName { get; set; }
        public string RequestStatusNameEn { get; set; }
    }
}
