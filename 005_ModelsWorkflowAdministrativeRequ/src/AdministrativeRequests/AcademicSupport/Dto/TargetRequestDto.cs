/*
 * A target request tied to a master request, with an optional status code and an optional measure
 * category code.
 */
namespace Models.Workflow.AdministrativeRequests.AcademicSupport.Dto
{
    public class TargetRequestDto
    {
        public int TargetRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int? TargetAchievementStatusCode { get; set; }
        public int? MeasureCategoryCode { get; set; }
    }
}
