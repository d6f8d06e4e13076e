/*
 * A job offer request row keyed by MasterRequestCode. It names the recruit job, the foreigner user
 * and the job offer by code, and holds the master request object.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class JobOfferRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int RecruitJobCode { get; set; }
        public int ForeignerUserCode { get; set; }
        public int JobOfferCode { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
