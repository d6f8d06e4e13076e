/*
 * Lookup of a nationality: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Nationality
    {
        public int NationalityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
