/*
 * Pairs a salary detail row's own key with its NewHireRequestCode.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_SalaryDetail
    {
        public int SalaryDetailCode { get; set; }
        public int NewHireRequestCode { get; set; }
    }
}
