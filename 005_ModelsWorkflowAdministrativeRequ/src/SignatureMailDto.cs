namespace Models.Workflow
{
    /// <summary>
    /// Input of the common signature mail: the templates and who gets them after a signature.
    /// </summary>
    public class SignatureMailDto
    {
        public EmailTemplateDto emailTemplate { get; set; }
        public EmailTemplateDto sendingEmailTemplate { get; set; }
        public int NextUserTrackCode { get; set; }
        public int RequestTypeId { get; set; }
        public int TrackCode { get; set; }
        public int DepartmentApproval { get; set; }
        public int Approved { get; set; }
        public bool IsHaveFinal { get; set; }
        public int? EmployeeId { get; set; }
        public long RequestId { get; set; }
        public int UserId { get; set; }
        public int RequestCreatedBy { get; set; }
    }
}
