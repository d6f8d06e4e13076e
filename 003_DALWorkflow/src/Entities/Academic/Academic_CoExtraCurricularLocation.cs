/*
 * Partial entity class with a readable and settable integer CoExtraCurricularLocationCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CoExtraCurricularLocation
    {
        public int CoExtraCurricularLocationCode { get; set; }
    }
}
