/*
 * A keeping record linking a KeepingCode to a NewHireRequestCode.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_Keeping
    {
        public int KeepingCode { get; set; }
        public int NewHireRequestCode { get; set; }
    }
}
