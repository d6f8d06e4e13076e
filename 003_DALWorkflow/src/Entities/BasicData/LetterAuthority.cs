/*
 * Lookup of a letter authority: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class LetterAuthority
    {
        public int AuthorityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
