/*
 * A residency fee type record: integer code, English and Arabic names, and an optional active
 * flag.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class TypeResidencyFee
    {
        public int TypeResidencyFeeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public bool? IsActive { get; set; }
    }
}
