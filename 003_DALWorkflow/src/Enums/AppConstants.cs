namespace DAL.Workflow
{
    public static class AppConstants
    {
        /// <summary>
        /// Final is the signer named by their user id (<see cref="PersonalUserType.SpecifiedUser"/>);
        /// CEO is the step that a final chain leaves out, numbered as <see cref="UserTypes.Creator"/>.
        /// </summary>
        public enum UserType
        {
            Final = 15,
            CEO = 42
        }

        /// <summary>
        /// None is the pending Approved code 0 of a new signature.
        /// </summary>
        public enum ExceptionRequestExceptionType
        {
            None = 0
        }

        /// <summary>
        /// Numbered as <see cref="AllowanceType"/>.
        /// </summary>
        public enum CompensationRequestDayAllowanceType
        {
            Balance = 1,
            Money = 2
        }

        public enum CompensationRequestDayFactorTypes
        {
            NumberOfMinute = 1
        }

        public enum RequestStatus
        {
            Approved = 1,
            Rejected = 2
        }

        public enum WfNotificationType
        {
            BaseRequestNotification = 1,
            CompensationDayFinalUserApproveTheRequest = 2,
            CompensationDayFinalUserRejectTheRequest = 3
        }
    }
}
