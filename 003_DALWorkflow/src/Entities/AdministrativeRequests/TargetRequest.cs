/*
 * One target line under a WfMasterRequest, with its own TargetRequestCode plus optional
 * achievement-status and measure-category codes.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class TargetRequest
    {
        public int TargetRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int? TargetAchievementStatusCode { get; set; }
        public int? MeasureCategoryCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
