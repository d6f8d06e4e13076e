/*
 * Pairs a condition row's own key with the NewHireRequestCode it belongs to.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewHireRequestCondition
    {
        public int NewHireRequestConditionCode { get; set; }
        public int NewHireRequestCode { get; set; }
    }
}
