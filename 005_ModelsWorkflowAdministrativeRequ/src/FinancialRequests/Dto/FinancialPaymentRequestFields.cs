/*
 * Text values for a financial payment request: employee, department and section names in English
 * and Arabic forms, the signatory's and the receiving user's names in two forms each, and a
 * signature link.
 */
namespace Models.Workflow.FinancialRequests.Dto
{
    public class FinancialPaymentRequestFields
    {
        public string EmployeeName { get; set; }
        public string EmployeeNameAr { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentNameAr { get; set; }
        public string SectionName { get; set; }
        public string SectionNameAr { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string SignatureLink { get; set; }
    }
}
