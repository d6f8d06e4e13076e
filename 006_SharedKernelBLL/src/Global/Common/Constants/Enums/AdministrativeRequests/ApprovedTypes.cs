namespace SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests
{
    /// <summary>
    /// A signature's decision, as stored in its Approved column (0 is still pending).
    /// </summary>
    public enum ApprovedTypes
    {
        Approved = 1,
        NotApproved = 2
    }
}
