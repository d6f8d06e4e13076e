/*
 * Partial entity pairing an integer MasterRequestCode with an integer FundStatusCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Sponser
    {
        public int MasterRequestCode { get; set; }
        public int FundStatusCode { get; set; }
    }
}
