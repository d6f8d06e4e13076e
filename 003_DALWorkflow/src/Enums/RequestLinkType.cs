namespace DAL.Workflow
{
    /// <summary>
    /// MainType values: 0 is the main request; a higher value is a request linked to a parent.
    /// </summary>
    public static class RequestLinkType
    {
        public const int MainRequest = 0;
    }
}
