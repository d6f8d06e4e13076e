/*
 * Partial entity class with a readable and settable integer CommitteeRoleCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CommitteeRole
    {
        public int CommitteeRoleCode { get; set; }
    }
}
