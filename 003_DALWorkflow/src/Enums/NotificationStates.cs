namespace DAL.Workflow
{
    /// <summary>
    /// Template states passed as the byte templateStatus of a request mail.
    /// </summary>
    public static class NotificationStates
    {
        public const byte Active = 1;
    }
}
