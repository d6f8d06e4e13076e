/*
 * Builds T-SQL scripts as strings for SQL Server: seed rows for two lookup tables, two bulk
 * updates and a guarded table creation. Nothing here runs them; each method returns a new string
 * whose statements are separated by line breaks. UpdateQueryAchievementStatus only changes a row
 * when a row with code 4 exists, such as the one InsertQueryAchievementStatus adds, so it must run
 * after that insert.
 */
using System.Text;

namespace Migrations.Workflow
{
    public static class InsertQuery
    {

        public static string InsertQueryAchievementStatus()
        {
            StringBuilder b = new StringBuilder();
            // Lets the INSERTs supply explicit codes for the identity column. It is switched OFF
            // at the end because a session can have IDENTITY_INSERT ON for only one table at a
            // time.
            b.AppendLine("SET IDENTITY_INSERT [dbo].[WF_TargetAchievementStatus] ON");
            b.AppendLine("INSERT INTO [dbo].[WF_TargetAchievementStatus] ([TargetAchievementStatusCode], [Arabic_Name] ,[Name],[Factor]) VALUES (1, N'Upper', N'Upper',1.67)");
            b.AppendLine("INSERT INTO [dbo].[WF_TargetAchievementStatus] ([TargetAchievementStatusCode], [Arabic_Name] ,[Name],[Factor]) VALUES (2, N'Lower', N'Lower',0.77)");
            b.AppendLine("INSERT INTO [dbo].[WF_TargetAchievementStatus] ([TargetAchievementStatusCode], [Arabic_Name] ,[Name],[Factor]) VALUES (3, N'Achieved', N'Achieved',1.0)");
            b.AppendLine("INSERT INTO [dbo].[WF_TargetAchievementStatus] ([TargetAchievementStatusCode], [Arabic_Name] ,[Name],[Factor]) VALUES (4, N'Waived', N'Waived',0.0)");
            b.AppendLine("SET IDENTITY_INSERT [dbo].[WF_TargetAchievementStatus] OFF");
            return b.ToString();
        }

        public static string UpdateQueryAchievementStatus()
        {
            StringBuilder b = new StringBuilder();
            // Matches only code 4. If that row is absent, zero rows change and no error is raised.
            b.AppendLine("Update [dbo].[WF_TargetAchievementStatus] set Arabic_Name=N'Not Achieved',Name=N'Not Achieved' where TargetAchievementStatusCode=4 ");
            return b.ToString();
        }

        public static string UpdateQueryIntroletterReqAuthorityArabic()
        {
            StringBuilder b = new StringBuilder();
            // There is no WHERE clause, so every row's LetterAuthorityArabic_Name is overwritten
            // with its LetterAuthorityName.
            b.AppendLine("UPDATE[WF_IntroductionletterRequest] set LetterAuthorityArabic_Name = LetterAuthorityName");
            return b.ToString();
        }

        public static string InsertRecommendationTypes()
        {
            StringBuilder b = new StringBuilder();
            b.AppendLine("SET IDENTITY_INSERT [dbo].[WF_RecommendationTypes] ON");
            // CommentMandatory is 0 here and 1 for code 2. GETDATE() is evaluated by the server
            // when the script runs.
            b.AppendLine("INSERT INTO [dbo].[WF_RecommendationTypes] ([RecommendationTypeCode], [Arabic_Name] ,[Name],[CommentMandatory],[Audit_CreatedBy],[Audit_CreationDate]) VALUES (1, N'أوافق', N'I agree to renew',0,1,GETDATE())");
            b.AppendLine("INSERT INTO [dbo].[WF_RecommendationTypes] ([RecommendationTypeCode], [Arabic_Name] ,[Name],[CommentMandatory],[Audit_CreatedBy],[Audit_CreationDate]) VALUES (2, N'لأ اوافق بسبب الأتى', N'I Dont agree to renew',1,1,GETDATE())");
            b.AppendLine("SET IDENTITY_INSERT [dbo].[WF_RecommendationTypes] OFF");
            return b.ToString();
        }
        public static string AddFingerAreaMobileDevicesTable()
        {
            StringBuilder b = new StringBuilder();
            // The name check makes the script rerunnable. It matches a table of that name in any
            // schema.
            b.AppendLine("IF NOT EXISTS(SELECT * FROM sys.tables WHERE name='MobileDevices')");
            b.AppendLine("BEGIN");
            b.AppendLine("CREATE TABLE [dbo].[MobileDevices](");
            b.AppendLine("[MobileDeviceCode] [int] IDENTITY(1,1) NOT NULL,");
            b.AppendLine("[SecurityUserCode] [int] NOT NULL,");
            b.AppendLine("[DeviceId] [nvarchar](max) NOT NULL,");
            b.AppendLine("CONSTRAINT [PK_MobileDevices] PRIMARY KEY CLUSTERED");
            b.AppendLine("([MobileDeviceCode] ASC");
            b.AppendLine(")WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]");
            // TEXTIMAGE_ON puts the nvarchar(max) DeviceId data on the PRIMARY filegroup.
            b.AppendLine(") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]");
            b.AppendLine("END");
            return b.ToString();
        }
    }
}
