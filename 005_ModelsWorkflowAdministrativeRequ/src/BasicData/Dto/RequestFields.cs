/*
 * Holds the shared text for a request message: the request date, signatory and receiver names in
 * two forms, and a signature link.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class RequestFields
    {
        public string RequestDate { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string SignatureLink { get; set; }
    }
}
