namespace DAL.Workflow.Models.Common
{
    /// <summary>
    /// Codes of the loan signature flow.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Signature states; 0, 1 and 2 are the pending, approved and refused Approved codes.
        /// </summary>
        public enum RequestSignature
        {
            Pending = 0,
            Accepted = 1,
            Reject = 2,
            StopPending = 3
        }

        /// <summary>
        /// A request still waiting on a signer has the pending code 0.
        /// </summary>
        public enum RequestStatus
        {
            UnderProcess = 0
        }

        public enum FirebaseConfirmState
        {
            Approved = 1,
            Rejected = 2
        }

        /// <summary>
        /// Loan push templates, numbered as the loan codes of NotificationTemplateCodes.
        /// </summary>
        public enum FirebaseNotificationTemplate
        {
            Created = 29,
            Accepted = 30,
            Rejected = 31
        }

        /// <summary>
        /// Mail template types of the loan signature.
        /// </summary>
        public enum NotificationTemplate
        {
            FinLoanSignatureRequest = 1,
            FinLoanSignatureSuccess = 2,
            SignatureRejected = 3
        }
    }
}
