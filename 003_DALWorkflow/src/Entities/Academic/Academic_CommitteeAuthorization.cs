/*
 * Partial entity class with a readable and settable integer CommitteeAuthorizationCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CommitteeAuthorization
    {
        public int CommitteeAuthorizationCode { get; set; }
    }
}
