/*
 * A letter authority lookup row: AuthorityCode, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class LetterAuthorityDto
    {
        public int AuthorityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
