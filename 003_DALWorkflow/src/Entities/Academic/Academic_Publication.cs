/*
 * Partial entity with integer MasterRequestCode and PublicationTypeCode, plus ImpactFactor, a
 * nullable double.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Publication
    {
        public int MasterRequestCode { get; set; }
        public int PublicationTypeCode { get; set; }
        public double? ImpactFactor { get; set; }
    }
}
