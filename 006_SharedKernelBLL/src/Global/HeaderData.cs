namespace SharedKernel.Global
{
    /// <summary>
    /// Turns the request header values a controller read into the objects the services carry.
    /// </summary>
    public static class HeaderData
    {
        public static LogData CreateLogData(string ipAddress, int actionBy, int menuCode, string winUserName, bool isAuditingDataEnabled)
        {
            return new LogData
            {
                IPAddress = ipAddress,
                UserCode = actionBy,
                MenuCode = menuCode,
                WinUserName = winUserName,
                IsAuditingDataEnabled = isAuditingDataEnabled
            };
        }

        public static SendMailData SendMailData(bool isSendMail, bool isGeneralPassword)
        {
            return new SendMailData { IsSendMail = isSendMail, IsGeneralPassword = isGeneralPassword };
        }
    }
}
