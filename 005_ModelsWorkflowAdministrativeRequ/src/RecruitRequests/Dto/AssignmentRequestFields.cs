/*
 * Text values for an assignment request: the request date, the contract start and end dates, and
 * the amount. It also holds general type, subcontract, currency, cost center and unit names, each
 * in a plain and an Ar form, plus the signatory, receiving user and signature link. Every member
 * is a string, so dates and the amount are held as text.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class AssignmentRequestFields
    {
        public string RequestDate { get; set; }
        public string GeneralTypeName { get; set; }
        public string GeneralTypeNameAr { get; set; }
        public string ContractStartDate { get; set; }
        public string ContractEndDate { get; set; }
        public string SubContractName { get; set; }
        public string SubContractNameAr { get; set; }
        public string CurrencyName { get; set; }
        public string CurrencyNameAr { get; set; }
        public string CostCenterName { get; set; }
        public string CostCenterNameAr { get; set; }
        public string Amount { get; set; }
        public string UnitName { get; set; }
        public string UnitNameAr { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string SignatureLink { get; set; }
    }
}
