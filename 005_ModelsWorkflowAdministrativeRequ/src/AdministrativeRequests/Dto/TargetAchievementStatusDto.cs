/*
 * A status lookup entry: an int code, a plain Name and an Arabic_Name.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class TargetAchievementStatusDto
    {
        public int TargetAchievementStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
