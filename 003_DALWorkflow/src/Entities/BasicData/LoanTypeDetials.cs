/*
 * Holds the rules of one loan type, keyed by its loan type code. They cover hiring periods,
 * guarantor requirements, yearly and monthly request limits, installment limits, salary percentage
 * caps, and the salary items as a string.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class LoanTypeDetials
    {
        public int LoanTypeCode { get; set; }
        public bool DisplayMonthToStartLoanDeduct { get; set; }
        public int? GuaranteeEmployeeCountYear { get; set; }
        public bool GuarantorApprovalRequired { get; set; }
        public bool HasGuarantor { get; set; }
        public int? HiringFromMonthCount { get; set; }
        public int? HiringGuarantorFromMonthCount { get; set; }
        public int? LoanAnnuaNumberInstallments { get; set; }
        public int? LoanAnnualNumberPerYear { get; set; }
        public int LoanDependOnCode { get; set; }
        public bool LoanInstallmentsExceedEmployeeContractEnd { get; set; }
        public int? LoanMonthlyNumberPerMonth { get; set; }
        public int? LoanMonthlyPercentageFromSalary { get; set; }
        public int? LoanMonthlyStartingFrom { get; set; }
        public double? LoansAnnuaMaximumExceedAmount { get; set; }
        public int? LoansAnnuaMaximumExceedSalary { get; set; }
        public int? MaxLoanMonthlyNumberPerYear { get; set; }
        public int? MaxNumberForInstallmentsCount { get; set; }
        /// <summary>
        /// MaximumLoanpercent is required, while most other limits are nullable, so an unset limit
        /// differs from a limit of zero.
        /// </summary>
        public double MaximumLoanpercent { get; set; }
        public bool NoLoanDuringGuaranteeEmployee { get; set; }
        public string SalaryItems { get; set; }

        /// <summary>
        /// Points back to the owning loan type.
        /// </summary>
        public virtual LoanType LoanTypeCodeNavigation { get; set; }
    }
}
