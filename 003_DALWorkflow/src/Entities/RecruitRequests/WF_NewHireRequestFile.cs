/*
 * Pairs a file row's own key with the NewHireRequestCode it belongs to.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewHireRequestFile
    {
        public int NewHireRequestFileCode { get; set; }
        public int NewHireRequestCode { get; set; }
    }
}
