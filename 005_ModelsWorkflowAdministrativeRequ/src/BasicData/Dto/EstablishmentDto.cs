/*
 * An establishment as a lookup row: its code, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class EstablishmentDto
    {
        public int EstablishmentCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
