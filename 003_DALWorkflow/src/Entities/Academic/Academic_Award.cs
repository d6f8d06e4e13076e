/*
 * Partial entity pairing an integer MasterRequestCode with an integer AwardTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Award
    {
        public int MasterRequestCode { get; set; }
        public int AwardTypeCode { get; set; }
    }
}
