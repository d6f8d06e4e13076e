namespace DAL.Workflow
{
    /// <summary>
    /// Request type codes as int constants, for int members set without a cast.
    /// </summary>
    public static class RequestsType
    {
        public const int TransferRequestFromDepartment = (int)RequestType.TransferRequestFromDepartment;
    }
}
