/*
 * Records one file name for a request identified by RequestTypeCode together with RequestId.
 */
namespace DAL.Workflow.Entities
{
    public partial class RequestsFile
    {
        public int RequestFileCode { get; set; }
        public double RequestId { get; set; }
        public int RequestTypeCode { get; set; }
        public string FileName { get; set; }
    }
}
