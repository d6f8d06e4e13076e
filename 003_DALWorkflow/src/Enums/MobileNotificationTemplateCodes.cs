/*
 * Each constant is computed at compile time from a NotificationTemplateCodes member, so
 * renumbering that enum changes these values as well. Code in other assemblies keeps the numbers
 * it was compiled with until it is rebuilt.
 */
namespace DAL.Workflow
{
    /// <summary>
    /// Push template codes as int constants (also set without a cast), numbered as the matching
    /// codes of <see cref="NotificationTemplateCodes"/>.
    /// </summary>
    public static class MobileNotificationTemplateCodes
    {
        public const int NewPermissionRequest = (int)NotificationTemplateCodes.PermissionRequestSending;
        public const int NewCancelPermission = (int)NotificationTemplateCodes.PermissionRequestCancellation;
        public const int NewRequest = (int)NotificationTemplateCodes.OverTimeRequestSending;
        public const int RequestApprove = (int)NotificationTemplateCodes.OverTimeRequestAccept;
        public const int RequestReject = (int)NotificationTemplateCodes.OverTimeRequestRefuse;
        /// <summary>
        /// RequestCancled reads the fingerprint cancellation code, although its neighbours come
        /// from the overtime request codes.
        /// </summary>
        public const int RequestCancled = (int)NotificationTemplateCodes.FingerPrintRequestCancellation;
        /// <summary>
        /// Start and End take the new employees sending and accept codes.
        /// </summary>
        public const int Start = (int)NotificationTemplateCodes.NewEmployeesRequestSending;
        public const int End = (int)NotificationTemplateCodes.NewEmployeesRequestAccept;
        public const int ChangeDayOffRequestCodeRequest = (int)NotificationTemplateCodes.ChangeDayoffRequestSending;
        public const int ChangeDayOffRequestCodeCancellationRequest = (int)NotificationTemplateCodes.ChangeDayoffRequestCancellation;
        /// <summary>
        /// The Final constants come from the final approval overtime codes, a separate set from
        /// RequestApprove and RequestReject.
        /// </summary>
        public const int NewFinalRequest = (int)NotificationTemplateCodes.FinalApprovalForOvertimeRequestSending;
        public const int FinalRequestApprove = (int)NotificationTemplateCodes.FinalApprovalForOvertimeRequestAccept;
        public const int FinalRequestReject = (int)NotificationTemplateCodes.FinalApprovalForOvertimeRequestRefuse;
        public const int SendCompensationRequestForADayOfRestNotificationTemplateCode = (int)NotificationTemplateCodes.CompensationRequestForADayOfRestSending;
    }
}
