/*
 * Pairs a signature row's own key with the NewHireRequestCode it belongs to.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewHireRequestSignature
    {
        public int NewHireRequestSignatureCode { get; set; }
        public int NewHireRequestCode { get; set; }
    }
}
