/*
 * Lookup of a resignation reason: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class ResignationReason
    {
        public int ResignationCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
