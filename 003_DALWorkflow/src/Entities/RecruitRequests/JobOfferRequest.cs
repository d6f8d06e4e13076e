/*
 * A job offer request tied to a master request, holding the recruit job, foreigner user and job
 * offer codes.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class JobOfferRequest
    {
        public int MasterRequestCode { get; set; }
        public int RecruitJobCode { get; set; }
        public int ForeignerUserCode { get; set; }
        public int JobOfferCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
