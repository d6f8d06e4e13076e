/*
 * A test type lookup row: TestTypeCode, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class TestTypeDto
    {
        public int TestTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
