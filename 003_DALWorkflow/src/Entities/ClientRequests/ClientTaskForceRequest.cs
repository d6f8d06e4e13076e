
/*
 * A client task force request identified only by its integer MasterRequestCode.
 */
namespace DAL.Workflow.Entities.ClientRequests
{
    public partial class ClientTaskForceRequest
    {
        public int MasterRequestCode { get; set; }
    }
}
