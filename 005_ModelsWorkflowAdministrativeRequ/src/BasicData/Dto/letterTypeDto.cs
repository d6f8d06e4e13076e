/*
 * A letter type lookup row: LetterTypeCode, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class letterTypeDto
    {
        public int LetterTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
