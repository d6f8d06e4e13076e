namespace DAL.Workflow.Models
{
    /// <summary>
    /// A disclaimer request signature waiting on a user, as listed to that user.
    /// </summary>
    public class DisclaimerRequestModel
    {
        public int DisclaimerRequestSignatureCode { get; set; }
        public int RequestCode { get; set; }
        public int UserId { get; set; }
        public int StepNumber { get; set; }
    }
}
