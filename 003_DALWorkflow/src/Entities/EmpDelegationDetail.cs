/*
 * One detail row of a delegation: its own id, the owning DelegationId, a DelegationTypeId and a
 * reference back to the delegation.
 */
namespace DAL.Workflow.Entities
{
    public partial class EmpDelegationDetail
    {
        public int DelegationDetailId { get; set; }
        public int DelegationId { get; set; }
        public int DelegationTypeId { get; set; }

        public virtual EmpDelegation Delegation { get; set; }
    }
}
