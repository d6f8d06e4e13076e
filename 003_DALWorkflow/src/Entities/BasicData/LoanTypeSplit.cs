/*
 * Row keyed by a loan type code, with a reference to that loan type.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class LoanTypeSplit
    {
        public int LoanTypeCode { get; set; }

        public virtual LoanType LoanTypeCodeNavigation { get; set; }
    }
}
