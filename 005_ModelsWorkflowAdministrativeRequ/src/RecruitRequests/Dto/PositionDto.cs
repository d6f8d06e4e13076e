/*
 * Holds a position's string code and its Name and Arabic_Name.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class PositionDto
    {
        public string PositionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
