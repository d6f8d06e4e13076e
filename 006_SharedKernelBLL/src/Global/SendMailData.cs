namespace SharedKernel.Global
{
    /// <summary>
    /// Whether the request's mails go out, and whether the general mail password is used.
    /// </summary>
    public class SendMailData
    {
        public bool IsSendMail { get; set; }
        public bool IsGeneralPassword { get; set; }
    }
}
