/*
 * Lookup row for a target achievement status: code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class TargetAchievementStatus
    {
        public int TargetAchievementStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
