/*
 * Partial entity class with a readable and settable integer CommitteeTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CommitteeType
    {
        public int CommitteeTypeCode { get; set; }
    }
}
