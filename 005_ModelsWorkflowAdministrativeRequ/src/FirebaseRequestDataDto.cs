namespace Models.Workflow
{
    /// <summary>
    /// Extra data sent as JSON with a push notification, so the app can open the request.
    /// </summary>
    public class FirebaseRequestDataDto
    {
        public long? RequestId { get; set; }
        public long? SignatureId { get; set; }
        public int? StepNumber { get; set; }
        public int RequestType { get; set; }
        public int RequestStatus { get; set; }
    }
}
