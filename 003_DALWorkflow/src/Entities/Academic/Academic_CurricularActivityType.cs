/*
 * Partial entity class with a readable and settable integer CurricularActivityTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CurricularActivityType
    {
        public int CurricularActivityTypeCode { get; set; }
    }
}
