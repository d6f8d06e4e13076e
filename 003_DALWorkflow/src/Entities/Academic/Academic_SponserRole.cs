/*
 * Holds the single integer SponserRoleCode of an Academic_SponserRole record.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_SponserRole
    {
        public int SponserRoleCode { get; set; }
    }
}
