/*
 * A nationality lookup row: NationalityCode, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class NationalityDto
    {
        public int NationalityCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
