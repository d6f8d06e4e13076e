/*
 * Checks the notifications raised when a target request is filed. The next signer's device gets a
 * push rendered from the mobile template, in English or Arabic by the signer's mobile language. A
 * mail send that fails is logged with its error. Each test seeds its own requester, signer, track
 * and device token, and turns push and mail on for request type 42 only for its own filing. It
 * then polls, because the assertions wait for a pushed message or a log row to appear rather than
 * expecting it when the HTTP call returns. A local FCM server stands in for the push service and
 * keeps the messages it receives.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Dapper;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DALTATO.Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class NotificationTests
    {
        private const int TargetRequestType = 42;
        private readonly WorkflowFactory _factory;

        public NotificationTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task FilingATargetRequestPushesTheTemplateToTheNextSignersDevice()
        {
            // The FCM server is disposed at the end, so the next push test can listen on the same
            // address.
            using (var fcm = new Fcm.FcmServer("http://127.0.0.1:5090/"))
            {
                // Mail is off here, so only the push is awaited.
                await FileTargetRequest(7001, 7002, false);
                // Looks for the message whose registration_ids include the signer's device token
                // seeded by FileTargetRequest.
                var push = await Poll(() => fcm.Received.FirstOrDefault(m => m["registration_ids"].Values<string>().Contains("token-7002")));
                Assert.NotNull(push);
                Assert.Equal("Target request", (string)push["data"]["fcmTitle"]);
                // The English body replaces @Model.ReceiverUserNameEn with the signer's name and
                // @Model.RequestDate with today in yyyy-MM-dd.
                Assert.Equal("Employee 7002, a target request of " + DateTime.Today.ToString("yyyy-MM-dd") + " waits for you", (string)push["data"]["fcmBody"]);
            }
        }

        [Fact]
        public async Task APushInArabicCarriesTheModelsArabicLettersAsTheyAre()
        {
            using (var fcm = new Fcm.FcmServer("http://127.0.0.1:5090/"))
            {
                // Giving an Arabic name sets the signer's mobile language to "ar", so the Arabic
                // template is used.
                await FileTargetRequest(19071, 19072, false, "كريم");
                var push = await Poll(() => fcm.Received.FirstOrDefault(m => m["registration_ids"].Values<string>().Contains("token-19072")));
                Assert.NotNull(push);
                // The Arabic body must carry the signer's Arabic name in place of
                // @Model.ReceiverUserNameAr, with the rest of the template unchanged.
                Assert.Equal("كريم، طلب هدف بانتظارك", (string)push["data"]["fcmBody"]);
            }
        }

        [Fact]
        public async Task AMailThatCannotBeSentIsLoggedAsFailed()
        {
            var code = await FileTargetRequest(7011, 7012, true);
            // Each attempt opens its own scope and reads without tracking, so every poll queries
            // the database again.
            var log = await Poll(() =>
            {
                using (var scope = _factory.Services.CreateScope())
                {
                    return scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<EmailNotificationLog>().AsNoTracking().FirstOrDefault(p => p.TransactionCode == code && p.RequestTypeId == TargetRequestType);
                }
            });
            Assert.NotNull(log);
            // Status false marks the failed send, the recipient is the signer's mail, and the
            // message is the one the failed send produced.
            Assert.False(log.Status);
            Assert.Equal("employee7012@example.test", log.ToUsers);
            Assert.Equal("Failure sending mail.", log.ErrorMessage);
        }

        /// <summary>
        /// A target request of the requester on its own track, signed first by the signer (who has a device,
        /// and reads Arabic when an Arabic name is given).
        /// </summary>
        private async Task<long> FileTargetRequest(int requester, int signer, bool isSendMail, string signerArabicName = null)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                // The request type may already exist from another test, so it is loaded and
                // changed rather than added twice.
                var requestType = context.Find<WfRequestType>(TargetRequestType);
                if (requestType == null)
                {
                    requestType = new WfRequestType { RequestTypeId = TargetRequestType, RequestTypeName = "Target", RequestTypeNameEn = "Target", SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" };
                    context.Add(requestType);
                }
                requestType.IsMobile = true;
                requestType.SendEmailNotification = true;
                // Template 177 for type 42 is added once; English and Arabic bodies use different
                // receiver-name fields.
                if (!context.Set<MobileNotificationTemplate>().Any(p => p.NotificationType == 177 && p.RequestTypeCode == TargetRequestType))
                {
                    context.Add(new MobileNotificationTemplate { NotificationType = 177, RequestTypeCode = TargetRequestType, Title = "Target request", Arabic_Title = "Target request", Body = "@Model.ReceiverUserNameEn, a target request of @Model.RequestDate waits for you", Arabic_Body = "@Model.ReceiverUserNameAr، طلب هدف بانتظارك" });
                }
                // Mail template type 19 is added once, with a body that uses the request date.
                if (!context.Set<EmailTemplate>().Any(p => p.EmailTemplateTypeCode == 19))
                {
                    context.Add(new EmailTemplate { EmailTemplateTypeCode = 19, Subject = "Target request", Body = "A target request of @Model.RequestDate" });
                }
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                }
                TestData.Employee(context, requester);
                // The Arabic name defaults to the English form "Employee <code>" when none is
                // given.
                TestData.Employee(context, signer).ArabicName = signerArabicName ?? "Employee " + signer;
                // The track id equals the requester's code, so each requester gets a track of its
                // own with one step for the signer.
                context.Add(new WfTrack { TrackId = requester, TrackName = "Track " + requester, TrackNameEn = "Track " + requester, RequestTypeId = TargetRequestType, IsOrdered = true });
                context.Add(new WfTrackDetail { TrackId = requester, StepNumber = 1, UserTypeId = 15, UserId = signer });
                context.Add(new WfEmployeeTrack { EmployeeCode = requester, RequestTypeId = TargetRequestType, TrackId = requester });
                // The signer's mobile language decides which template body the push uses.
                context.Find<SecurityUser>(signer).MobileLang = signerArabicName == null ? "en" : "ar";
                context.Find<SecurityUser>(requester).UserTypeCode = (int)UserGroups.HRStaff;
                context.SaveChanges();
                // ExecuteSql turns the interpolated values into SQL parameters; the token
                // "token-<signer>" is what the tests search for.
                context.Database.ExecuteSql($"INSERT INTO MobileDevices (SecurityUserCode, DeviceId) VALUES ({signer}, {"token-" + signer})");
            }
            // Only the mail path needs a branch loaded.
            if (isSendMail)
            {
                LoadBranch();
            }
            var request = new HttpRequestMessage(HttpMethod.Post, "/api/TargetRequest")
            {
                Content = JsonContent.Create(new { RequestTypeCode = TargetRequestType, TrackCode = requester, EmployeeCode = requester, RequestDate = DateTime.Today })
            };
            request.Headers.Add("ActionBy", requester.ToString());
            // The header passes "True" or "False" as bool.ToString gives it.
            request.Headers.Add("IsSendMail", isSendMail.ToString());
            var response = await _factory.CreateClient().SendAsync(request);
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, body);
            using (var scope = _factory.Services.CreateScope())
            {
                // Other tests file target requests too, with no templates for push or mail.
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                var requestType = context.Find<WfRequestType>(TargetRequestType);
                // Both flags are switched off after the filing.
                requestType.IsMobile = false;
                requestType.SendEmailNotification = false;
                context.SaveChanges();
                // Single expects exactly one request per requester, which holds because each test
                // uses its own requester code.
                return context.WfMasterRequests.Where(p => p.EmployeeCode == requester).Select(p => p.MasterRequestCode).Single();
            }
        }

        /// <summary>
        /// Mail reads the branch's folder, which the program loads at start only for a BranchId: load
        /// branch 7000 the same way, with the settings the program already has.
        /// </summary>
        private static void LoadBranch()
        {
            // ConnectionManager is static, so the branch is inserted and loaded at most once per
            // test process.
            if (ConnectionManager.Branch != null)
            {
                return;
            }
            // Branches lives in the ERP client database.
            using (var connection = new SqlConnection(ConnectionStringData.GetConnectionString(null, ConnectionManager.dbClientServer, ConnectionManager.dbClientName)))
            {
                // Dapper maps the anonymous object's members to the @ parameters by name, copying
                // the server and database settings already in ConnectionManager.
                connection.Execute("INSERT INTO Branches (BranchId, ServerName, DataBaseName, LogDatabaseName, PayrollServerName, PayrollDataBaseName, DCenterFolderName) VALUES (7000, @dbServer, @dbName, @logDbName, @PayrollServerName, @PayrollDataBaseName, 'Branch7000')",
                    new { ConnectionManager.dbServer, ConnectionManager.dbName, ConnectionManager.logDbName, ConnectionManager.PayrollServerName, ConnectionManager.PayrollDataBaseName });
            }
            ConnectionManager.BranchId = 7000;
            // Runs after BranchId is set, so the payroll string is derived for branch 7000.
            ConnectionManager.SetPayrollConnectionString();
        }

        /// <summary>
        /// Tries up to 100 times, 100 ms apart, about ten seconds in all; on timeout it returns
        /// null, so the caller's NotNull fails.
        /// </summary>
        internal static async Task<T> Poll<T>(Func<T> read) where T : class
        {
            for (var i = 0; i < 100; i++)
            {
                var value = read();
                if (value != null)
                {
                    return value;
                }
                await Task.Delay(100);
            }
            return null;
        }
    }
}
