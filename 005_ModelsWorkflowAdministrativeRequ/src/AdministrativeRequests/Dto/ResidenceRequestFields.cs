/*
 * Holds the string values of a residence request. ResidenceType is a single string with no Ar
 * pair, while signatory and receiver names come in both forms.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ResidenceRequestFields
    {
        public string ResidenceType { get; set; }
        public string RequestDate { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string RequestContent { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string SignatureLink { get; set; }
    }
}
