/*
 * A compensation allowance type: its code, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class CompensationAllowanceTypeDto
    {
        public int CompensationAllowanceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
