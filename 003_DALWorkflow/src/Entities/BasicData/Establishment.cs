/*
 * Lookup of an establishment: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Establishment
    {
        public int EstablishmentCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
