
/*
 * A client transfer request identified only by its integer MasterRequestCode.
 */
namespace DAL.Workflow.Entities.ClientRequests
{
    public partial class ClientTransferRequest
    {
        public int MasterRequestCode { get; set; }
    }
}
