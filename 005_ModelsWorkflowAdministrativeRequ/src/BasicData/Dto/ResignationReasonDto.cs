/*
 * A resignation reason lookup row: ResignationCode, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class ResignationReasonDto
    {
        public int ResignationCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
