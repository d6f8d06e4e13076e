namespace Models.Workflow
{
    /// <summary>
    /// An attachment of a request; Filebase64 carries the content to save or the content read back.
    /// </summary>
    public class RequestsFileDto
    {
        public double RequestId { get; set; }
        public int RequestTypeCode { get; set; }
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
    }
}
