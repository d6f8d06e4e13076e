/*
 * Partial entity class with a readable and settable integer BeneficiaryTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_BeneficiaryType
    {
        public int BeneficiaryTypeCode { get; set; }
    }
}
