/*
 * A general type keyed by a byte code, the same type as AssignmentRequestDto.GeneralTypeCode.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class GeneralTypesDto
    {
        public byte GeneralTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
