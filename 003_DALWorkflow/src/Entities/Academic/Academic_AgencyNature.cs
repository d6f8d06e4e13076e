/*
 * Partial entity class with a readable and settable integer AgencyNatureCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_AgencyNature
    {
        public int AgencyNatureCode { get; set; }
    }
}
