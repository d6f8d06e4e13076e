/*
 * A level keyed by a byte code, the same type as LevelCode in the promotion DTOs.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class LevelsDto
    {
        public byte LevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
