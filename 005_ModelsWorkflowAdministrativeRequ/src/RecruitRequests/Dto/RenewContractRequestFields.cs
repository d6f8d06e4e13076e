/*
 * Holds text values of a renew contract request: the request date as a string, the contract name
 * in two forms, signatory and receiver names in two forms, and a signature link.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class RenewContractRequestFields
    {
        public string RequestDate { get; set; }
        public string ContractName { get; set; }
        public string ContractNameAr { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string SignatureLink { get; set; }
    }
}
