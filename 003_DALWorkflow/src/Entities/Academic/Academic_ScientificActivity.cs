/*
 * Partial entity pairing an integer MasterRequestCode with ScientificActivityTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ScientificActivity
    {
        public int MasterRequestCode { get; set; }
        public int ScientificActivityTypeCode { get; set; }
    }
}
