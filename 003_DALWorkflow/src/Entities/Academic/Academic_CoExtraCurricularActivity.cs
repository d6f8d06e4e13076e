/*
 * Partial entity pairing an integer MasterRequestCode with CurricularActivityTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CoExtraCurricularActivity
    {
        public int MasterRequestCode { get; set; }
        public int CurricularActivityTypeCode { get; set; }
    }
}
