namespace SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests
{
    public static class SupportRequestTypes
    {
        /// <summary>
        /// Request type ids (WF_RequestType.RequestTypeId) of the academic support requests.
        /// </summary>
        public enum RequestTypes
        {
            Vehicle = 8,
            Scholarship = 34
        }
    }
}
