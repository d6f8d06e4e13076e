/*
 * Exercises four request controllers end to end over HTTP against an in-process program that the
 * whole collection shares. Each test writes its rows straight through WorkflowContext with Setup
 * or TestData, then files a request with File or Send and reads the JSON back with Json or
 * Problem. Some tests use Sign to flip signatures in the database and put a request into the
 * signed state. Send puts the acting user in the ActionBy header, so the requester is also the
 * caller unless a test passes another code. The database outlives each test, so every test uses
 * its own employee codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// Tests in this collection share one WorkflowFactory and run one at a time, so rows written by
    /// earlier tests are still present.
    /// </summary>
    [Collection("Workflow")]
    public class RequestControllersTests
    {
        private readonly WorkflowFactory _factory;

        /// <summary>
        /// xUnit passes in the collection's single WorkflowFactory instance.
        /// </summary>
        public RequestControllersTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// A requester (code) on a track of the type whose one step is signed by user code + 1,
        /// with the position, section and department that the details read.
        /// </summary>
        private void Setup(int requestTypeId, int code)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Statuses adds only the missing status rows, so repeated Setup calls do not
                // duplicate them.
                TestData.Statuses(context);
                // Request types such as 34 are set up by several tests against the same database,
                // so the type is added only when it is absent.
                if (context.Find<WfRequestType>(requestTypeId) == null)
                {
                    context.Add(new WfRequestType { RequestTypeId = requestTypeId, RequestTypeName = "Type " + requestTypeId, RequestTypeNameEn = "Type " + requestTypeId, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                }
                // User type 15 is the type of the single track step added below, and it too is
                // shared across tests.
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                }
                // Position, department, section and the rows below are keyed by the code and added
                // without a check. Calling Setup twice with the same code would repeat keys, which
                // is why each test passes a code no other test uses.
                string key = code.ToString();
                context.Add(new Position { PositionCode = key, Name = "Position " + key, ArabicName = "Position " + key });
                context.Add(new Department { DepartmentCode = key, Name = "Department " + key, ArabicName = "Department " + key });
                context.Add(new Section { SectionCode = key, Name = "Section " + key, ArabicName = "Section " + key, DepartmentCode = key });
                var employee = TestData.Employee(context, code, key);
                employee.DepartmentCode = key;
                employee.PositionCode = key;
                // The contract code matches the ScholarshipTypeContract added below, linking the
                // requester to that scholarship type.
                employee.ContractCode = code;
                // A hiring date a year back is past both the six months of HiringFromMonths and
                // the 30 days of DaysCountAfterHiring. The refusal test undoes this for one
                // employee by setting the date to today.
                employee.HiringDate = DateTime.Today.AddYears(-1);
                var scholarshipType = new ScholarshipType { ScholarshipTypeCode = code, HiringFromMonths = 6 };
                scholarshipType.ScholarshipTypeContractNavigation.Add(new ScholarshipTypeContract { ScholarshipTypeCode = code, ContractCode = code });
                context.Add(scholarshipType);
                // MaxRequestCount of 1 is what the refusal test relies on when it files a second
                // time sheet request.
                context.Add(new MonthlyEffectType { MonthlyEffectTypeCode = code, DaysCountAfterHiring = 30, MaxRequestCount = 1, MaxRequestCountType = 2 });
                context.Add(new TargetAchievementStatus { TargetAchievementStatusCode = code, Name = "Status " + code, Arabic_Name = "Status " + code });
                // The signer, code + 1, gets its own employee and user rows in the same section.
                TestData.Employee(context, code + 1, key);
                var track = new WfTrack { TrackId = code, TrackName = "Track " + code, TrackNameEn = "Track " + code, RequestTypeId = requestTypeId, IsOrdered = true };
                // The single step names user code + 1, which is the userCode the read in the
                // theory expects on the first signature.
                track.WfTrackDetails.Add(new WfTrackDetail { StepNumber = 1, UserTypeId = 15, UserId = code + 1 });
                context.Add(track);
                context.Add(new WfEmployeeTrack { EmployeeCode = code, RequestTypeId = requestTypeId, TrackId = code });
                context.SaveChanges();
            }
        }

        private async Task<HttpResponseMessage> Send(HttpMethod method, string url, int actionBy, object body = null)
        {
            var message = new HttpRequestMessage(method, url);
            // The acting user comes from this header, so the same body can be sent by the
            // requester or by someone else.
            message.Headers.Add("ActionBy", actionBy.ToString());
            // Asks the program not to send mail for the action.
            message.Headers.Add("IsSendMail", "false");
            if (body != null)
                message.Content = JsonContent.Create(body);
            return await _factory.CreateClient().SendAsync(message);
        }

        private static async Task<JsonElement> Json(HttpResponseMessage response)
        {
            string text = await response.Content.ReadAsStringAsync();
            // The failure message carries the status and body, so a server error shows its text in
            // the test output.
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + text);
            return JsonDocument.Parse(text).RootElement;
        }

        /// <summary>The request as the client sends it, with the detail of its type.</summary>
        private static Dictionary<string, object> Request(int requestTypeId, int code, int? id = null)
        {
            // A null id produces a new filing. With an id, the body becomes an update of that
            // request. The notes follow the id: null gives "Notes " and id 5 gives "Notes 5".
            var body = new Dictionary<string, object> { ["masterRequestCode"] = id, ["requestTypeCode"] = requestTypeId, ["employeeCode"] = code, ["requestDate"] = DateTime.Today, ["notes"] = "Notes " + id, ["createdBy"] = code, ["creationDate"] = DateTime.Today };
            // Each type carries its own detail, under a different JSON name and shape. Type 42 is
            // a single object, type 55 is an array, and type 66 has no detail.
            if (requestTypeId == 34)
                body["scholarshipRequest"] = new { scholarshipTypeCode = code, year = 2026 };
            if (requestTypeId == 42)
                body["targetRequestNavigations"] = new { targetAchievementStatusCode = code };
            if (requestTypeId == 55)
                body["timeSheetRequestDetail"] = new[] { new { monthlyEffectTypeCode = code } };
            return body;
        }

        private async Task<int> File(string api, int requestTypeId, int code)
        {
            // Posts as the requester and returns the masterRequestCode the program assigned.
            return (await Json(await Send(HttpMethod.Post, api, code, Request(requestTypeId, code)))).GetProperty("masterRequestCode").GetInt32();
        }

        [Theory]
        [InlineData("ReimbursementRequest", 66, 2001)]
        [InlineData("ScholarshipRequest", 34, 2011)]
        [InlineData("TargetRequest", 42, 2021)]
        [InlineData("TimeSheetRequest", 55, 2031)]
        public async Task ARequestIsFiledReadEditedSearchedAndDeleted(string controller, int requestTypeId, int code)
        {
            Setup(requestTypeId, code);
            string api = "/api/" + controller;
            // A caller other than the request's employee is expected to get 401 before anything is
            // filed.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Post, api, 2999, Request(requestTypeId, code))).StatusCode);
            int id = await File(api, requestTypeId, code);

            var read = await Json(await Send(HttpMethod.Get, $"{api}/{id}", code));
            // The first signature belongs to code + 1, the user on the track's only step.
            Assert.Equal(code + 1, read.GetProperty("wfMasterRequestsSignatures")[0].GetProperty("userCode").GetInt32());
            Assert.Equal(id, (await Json(await Send(HttpMethod.Get, $"{api}/GetWithOutSigById/{id}", code))).GetProperty("masterRequestCode").GetInt32());
            Assert.Equal("Section " + code, (await Json(await Send(HttpMethod.Get, $"{api}/GetDetails/{id}", code))).GetProperty("sectionName").GetString());

            await Json(await Send(HttpMethod.Put, $"{api}/{id}", code, Request(requestTypeId, code, id)));
            var page = await Json(await Send(HttpMethod.Post, $"{api}/Search{controller}", code, new { srchRequestType = requestTypeId, srchEmployeeId = code, srchUserId = code }));
            var item = page.GetProperty("items").EnumerateArray().Single(p => p.GetProperty("masterRequestCode").GetInt32() == id);
            Assert.Equal("Notes " + id, item.GetProperty("notes").GetString());
            // The request is unsigned and read by its own requester, so the search marks it
            // editable.
            Assert.True(item.GetProperty("isEdit").GetBoolean());

            await Json(await Send(HttpMethod.Delete, $"{api}/{id}", code));
            // After the delete, both a read and a second delete of the same id are expected to
            // give 404.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, $"{api}/{id}", code)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Delete, $"{api}/{id}", code)).StatusCode);
        }
    
        [Fact]
        public async Task AScholarshipRequestIsReadWithItsFacultyAndProgrammeNames()
        {
            const int code = 19041;
            Setup(34, code);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                context.Add(new Academic_SchoolTitleType { SchoolTitleTypeCode = code, Name = "Faculty", Arabic_Name = "Faculty ar" });
                context.Add(new Academic_ProgramTitleType { ProgramTitleTypeCode = code, Name = "Programme", Arabic_Name = "Programme ar" });
                context.SaveChanges();
            }
            string api = "/api/ScholarshipRequest";
            var filing = Request(34, code);
            // Replaces the default scholarship detail so that it also points at the faculty and
            // programme rows added above.
            filing["scholarshipRequest"] = new { scholarshipTypeCode = code, year = 2026, schoolTitleTypeCode = code, programTitleTypeCode = code };
            int id = (await Json(await Send(HttpMethod.Post, api, code, filing))).GetProperty("masterRequestCode").GetInt32();
            // The navigation names must come back from the plain read and from GetDetails alike.
            foreach (var url in new[] { $"{api}/{id}", $"{api}/GetDetails/{id}" })
            {
                var scholarship = (await Json(await Send(HttpMethod.Get, url, code))).GetProperty("scholarshipRequest");
                var school = scholarship.GetProperty("schoolTitleTypeCodeNavigation");
                var program = scholarship.GetProperty("programTitleTypeCodeNavigation");
                Assert.Equal(("Faculty", "Faculty ar", "Programme", "Programme ar"), (school.GetProperty("name").GetString(), school.GetProperty("arabic_Name").GetString(), program.GetProperty("name").GetString(), program.GetProperty("arabic_Name").GetString()));
            }
        }

        private static async Task<string> Problem(HttpResponseMessage response)
        {
            var body = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            // Joins the numeric status with the problem title, for example "409
            // ConflictException".
            return (int)response.StatusCode + " " + body.GetProperty("title").GetString();
        }

        private void Sign(int id)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Approves every signature of the request directly in the database, bypassing the
                // API, so the request counts as signed.
                context.Set<WfMasterRequestsSignature>().Where(p => p.MasterRequestCode == id).ToList().ForEach(p => p.Approved = 1);
                context.SaveChanges();
            }
        }

        [Fact]
        public async Task ATargetRequestKeepsItsTargetsEditableAfterASignatureAndListsStatusesAndCategories()
        {
            const int code = 2041;
            Setup(42, code);
            string api = "/api/TargetRequest";
            var filing = Request(42, code);
            // Category 7 is the value the later checks expect to stay constant through each
            // update.
            filing["targetRequestNavigations"] = new { targetAchievementStatusCode = code, measureCategoryCode = 7 };
            int id = (await Json(await Send(HttpMethod.Post, api, code, filing))).GetProperty("masterRequestCode").GetInt32();
            // Assert.Single requires exactly one category for the employee, so any update that
            // added a second row would fail here.
            async Task<int> Category() => Assert.Single((await Json(await Send(HttpMethod.Get, $"{api}/GetMeasureCategoryCodesByEmployee?employeeCode={code}", code))).EnumerateArray()).GetInt32();
            Assert.Equal(7, await Category());
            Assert.Contains((await Json(await Send(HttpMethod.Get, $"{api}/GetAchievementStatus", code))).EnumerateArray(), p => p.GetProperty("targetAchievementStatusCode").GetInt32() == code);
            // The target row's own key is needed for the update bodies below.
            int targetCode = (await Json(await Send(HttpMethod.Get, $"{api}/{id}", code))).GetProperty("targetRequestNavigations").GetProperty("targetRequestCode").GetInt32();

            var update = Request(42, code, id);
            update["targetRequestNavigations"] = new { targetRequestCode = targetCode, masterRequestCode = id, targetAchievementStatusCode = code + 1, measureCategoryCode = 7 };
            await Json(await Send(HttpMethod.Post, $"{api}/UpdateTargetRequest", code, update));
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Checks the stored row rather than the API response, so the update is known to
                // have reached the database.
                var target = context.Set<TargetRequest>().Single(p => p.MasterRequestCode == id);
                Assert.Equal(code + 1, target.TargetAchievementStatusCode);
            }
            Assert.Equal(7, await Category());

            Sign(id);
            update["notes"] = "Changed";
            update["targetRequestNavigations"] = new { targetRequestCode = targetCode, masterRequestCode = id, targetAchievementStatusCode = code + 2, measureCategoryCode = 7 };
            // Unlike the reimbursement request in the next test, a signed target request still
            // accepts a PUT of its targets.
            await Json(await Send(HttpMethod.Put, $"{api}/{id}", code, update));
            var read = await Json(await Send(HttpMethod.Get, $"{api}/{id}", code));
            Assert.Equal(code + 2, read.GetProperty("targetRequestNavigations").GetProperty("targetAchievementStatusCode").GetInt32());
            // The notes keep the filing's value, "Notes " because the id was null then. Neither
            // UpdateTargetRequest, which sent "Notes " plus the id, nor the signed PUT with
            // "Changed" altered them; only the target status changed.
            Assert.Equal("Notes ", read.GetProperty("notes").GetString());
            Assert.Equal(7, await Category());
            // Deleting stays refused once the request is signed.
            Assert.Equal("409 ConflictException", await Problem(await Send(HttpMethod.Delete, $"{api}/{id}", code)));
        }

        [Fact]
        public async Task ASignedRequestMayNotBeEditedOrDeletedNorByAnotherUser()
        {
            const int code = 2051;
            Setup(66, code);
            string api = "/api/ReimbursementRequest";
            int id = await File(api, 66, code);
            // Before any signature, the signer code + 1 is expected to be refused both an edit
            // (400) and a delete (409) of someone else's request.
            Assert.Equal("400 CustomException", await Problem(await Send(HttpMethod.Put, $"{api}/{id}", code + 1, Request(66, code, id))));
            Assert.Equal("409 ConflictException", await Problem(await Send(HttpMethod.Delete, $"{api}/{id}", code + 1)));
            Sign(id);
            // After signing, the requester gets the same refusals as another user did before.
            Assert.Equal("400 CustomException", await Problem(await Send(HttpMethod.Put, $"{api}/{id}", code, Request(66, code, id))));
            Assert.Equal("409 ConflictException", await Problem(await Send(HttpMethod.Delete, $"{api}/{id}", code)));
        }

        [Fact]
        public async Task AFilingIsRefusedWithoutATrackBeforeTheHiringPeriodOrOverTheRequestLimit()
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // An employee with no track for type 66, so the first filing is expected to be
                // refused.
                TestData.Employee(context, 2061);
                context.SaveChanges();
            }
            Assert.Equal("400 CustomException", await Problem(await Send(HttpMethod.Post, "/api/ReimbursementRequest", 2061, Request(66, 2061))));

            Setup(34, 2071);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Hiring today falls inside the six months that the scholarship type requires.
                context.Employees.Find(2071).HiringDate = DateTime.Today;
                context.SaveChanges();
            }
            Assert.Equal("400 CustomException", await Problem(await Send(HttpMethod.Post, "/api/ScholarshipRequest", 2071, Request(34, 2071))));

            Setup(55, 2081);
            await File("/api/TimeSheetRequest", 55, 2081);
            var second = Request(55, 2081);
            // The second time sheet request is dated a day earlier, so it differs from the first
            // in date. It is still expected to be refused under the limit of one request.
            second["requestDate"] = DateTime.Today.AddDays(-1);
            Assert.Equal("400 CustomException", await Problem(await Send(HttpMethod.Post, "/api/TimeSheetRequest", 2081, second)));
        }
    }
}
