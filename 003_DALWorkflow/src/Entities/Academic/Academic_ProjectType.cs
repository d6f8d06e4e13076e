/*
 * Partial entity class with a readable and settable integer ProjectTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ProjectType
    {
        public int ProjectTypeCode { get; set; }
    }
}
