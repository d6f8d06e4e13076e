/*
 * Flat string values for a housing request: the request and housing dates, the signatory and
 * receiver names, and a signature link.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class HousingEmployeeRequestFields
    {
        public string RequestDate { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string SignatureLink { get; set; }
        public string HousingDate { get; set; }
    }
}
