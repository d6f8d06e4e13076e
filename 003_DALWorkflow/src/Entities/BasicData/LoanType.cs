/*
 * Defines a loan type with names, an optional visibility flag, a category byte and a split flag,
 * linked by single references to its detail and split rows.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class LoanType
    {
        public int LoanTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public bool? IsVisible { get; set; }
        public byte LoanCategoryCode { get; set; }
        public bool IsSplitLoan { get; set; }

        public virtual LoanTypeDetials LoanTypeDetialsNavigation { get; set; }
        public virtual LoanTypeSplit LoanTypeSplitNavigation { get; set; }
    }
}
