/*
 * Partial entity pairing an integer MasterRequestCode with an integer CommitteeTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Committee
    {
        public int MasterRequestCode { get; set; }
        public int CommitteeTypeCode { get; set; }
    }
}
