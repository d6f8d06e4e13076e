/*
 * Partial entity class with a readable and settable integer AgencyTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_AgencyType
    {
        public int AgencyTypeCode { get; set; }
    }
}
