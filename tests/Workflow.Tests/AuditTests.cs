/*
 * Checks that filing a reimbursement request over HTTP writes audit rows to the log database only
 * when the IsAuditingDataEnabled header is true. FileAndReadLog seeds the employees and track in
 * one DI scope and saves them. It then posts the request through the factory's client and reads
 * the log database's AuditLog rows for the filer with Dapper. Each test passes its own employee
 * code, so the rows it reads are its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DALTATO.Dapper;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another and share the WorkflowFactory fixture.
    /// </summary>
    [Collection("Workflow")]
    public class AuditTests
    {
        private readonly WorkflowFactory _factory;

        public AuditTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Files a reimbursement request of a new type (id = track id = requester's code) over HTTP
        /// and returns the audit rows of its user in the log database that the branch row names.
        /// </summary>
        private async Task<List<dynamic>> FileAndReadLog(int code, bool auditing)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                // User type 15 is added only when missing, because the factory's database outlives
                // each test and a second insert would repeat the key.
                if (context.Find<UserType>(15) == null)
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                TestData.Employee(context, code);
                TestData.Employee(context, code + 1);
                // A one-step track whose signer is the second employee: for code 20001 the signer
                // is 20002.
                TestData.RequestType(context, code, code).WfTrackDetails.Add(new WfTrackDetail { StepNumber = 1, UserTypeId = 15, UserId = code + 1 });
                // Ties the filer to the new track for this request type.
                context.Add(new WfEmployeeTrack { EmployeeCode = code, RequestTypeId = code, TrackId = code });
                context.SaveChanges();
            }
            var message = new HttpRequestMessage(HttpMethod.Post, "/api/ReimbursementRequest");
            message.Headers.Add("ActionBy", code.ToString());
            message.Headers.Add("IsSendMail", "false");
            message.Headers.Add("IPAddress", "10.0.0.20");
            // bool.ToString gives "True" or "False".
            message.Headers.Add("IsAuditingDataEnabled", auditing.ToString());
            message.Content = JsonContent.Create(new { requestTypeCode = code, employeeCode = code, requestDate = DateTime.Today, createdBy = code, creationDate = DateTime.Today });
            var response = await _factory.CreateClient().SendAsync(message);
            // Uses the response body as the failure message, so a failed post shows the server's
            // reason.
            Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());

            string log = ConnectionStringData.GetConnectionString(null, ConnectionManager.dbServer, "WorkflowLog");
            // Filters on UserCode, so rows logged by other tests, which use other codes, are not
            // returned.
            return DapperDataLayer.Query(log, "SELECT * FROM AuditLog WHERE UserCode = @UserCode", new Dictionary<string, object> { { "UserCode", code } }).ToList();
        }

        [Fact]
        public async Task AFilingWithAuditingOnWritesItsAddedRowsToTheBranchLogDatabase()
        {
            var rows = await FileAndReadLog(20001, true);
            Assert.Contains(rows, r => r.Action == "Added" && r.IPAddress == "10.0.0.20" && r.ActionDate != null);
            // The master request row must be logged with a key value other than "0".
            Assert.Contains(rows, r => r.TableName == "WF_MasterRequests" && r.KeyValues != "0");
        }

        [Fact]
        public async Task AFilingWithAuditingOffWritesNothing()
        {
            // Code 20011 keeps clear of 20001 and 20002, so the first test's rows cannot show up
            // here.
            Assert.Empty(await FileAndReadLog(20011, false));
        }
    }
}
