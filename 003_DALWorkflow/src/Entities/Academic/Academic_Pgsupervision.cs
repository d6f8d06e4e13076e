/*
 * Partial entity pairing an integer MasterRequestCode with an integer InstituteCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Pgsupervision
    {
        public int MasterRequestCode { get; set; }
        public int InstituteCode { get; set; }
    }
}
