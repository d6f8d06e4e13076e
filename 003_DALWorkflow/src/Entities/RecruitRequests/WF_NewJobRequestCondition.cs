/*
 * Attaches one Condition, by ConditionCode, to the request whose MasterRequestCode it carries;
 * WF_NewJobRequest holds any number of these.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewJobRequestCondition
    {
        public int NewJobRequestConditionCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int ConditionCode { get; set; }

        public virtual Condition ConditionCodeNavigation { get; set; }
    }
}
