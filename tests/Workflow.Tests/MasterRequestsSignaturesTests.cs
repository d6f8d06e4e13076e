/*
 * Files a target request on a two-step ordered track and drives its signatures over HTTP. The
 * first test lists the signatures in step order, signs them one by one with each call returning
 * the next signer, watches the approval flags change, finds the request in history and cancels it
 * once. The second test expects refusals for an outsider, for signing out of turn, for canceling
 * an unsigned or unknown request, and for listing signatures of a user who has none. Every call
 * uses a fresh client whose headers name the acting user and switch mail off. Seeding of the track
 * runs only while the track is absent, and each test then files its own request.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class MasterRequestsSignaturesTests
    {
        /// <summary>
        /// Request type 42 is also used by NotificationTests, which is why FileRequest only adds it
        /// when it is missing.
        /// </summary>
        private const int TargetRequestType = 42, Track = 1000, Requester = 1001, FirstSigner = 1002, SecondSigner = 1003;
        private const string Api = "/api/MasterRequestsSignatures/";
        private readonly WorkflowFactory _factory;

        public MasterRequestsSignaturesTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task ARequestIsSignedAlongItsTrackAndThenCanceled()
        {
            // Filed for today; the other test files for yesterday, so the two requests of the same
            // requester differ by date.
            var code = await FileRequest(DateTime.Today);
            var signatures = await Client(Requester).GetFromJsonAsync<WfMasterRequestsSignatureDto[]>(Api + "GetMasterRequestsSignatures/" + code);
            // One signature per track step, in step order: the first signer, then the second.
            Assert.Equal(new[] { FirstSigner, SecondSigner }, signatures.Select(p => p.UserCode));
            // The test expects turn values 0 and 2 for the two signatures.
            Assert.Equal(new byte[] { 0, 2 }, signatures.Select(p => p.Turn));
            // Nothing is signed yet.
            Assert.False(await Client(Requester).GetFromJsonAsync<bool>(Api + "CheckHaveAnySignatureDone?masterRequestCode=" + code));

            // Page 1 of size 10, filtered to this request and type, must hold exactly the first
            // signer's signature.
            var pending = await (await Client(FirstSigner).PostAsJsonAsync(Api + "GetRequestSignaturesByUser", Search(FirstSigner, code))).Content.ReadFromJsonAsync<PagingResult<WfMasterRequestsSignatureDto>>();
            Assert.Equal(signatures[0].MasterRequestSignatureCode, Assert.Single(pending.Items).MasterRequestSignatureCode);

            // Saving a signature returns the user code of the next signer.
            Assert.Equal(SecondSigner, await (await Sign(FirstSigner, signatures[0])).Content.ReadFromJsonAsync<int>());
            Assert.True(await Client(Requester).GetFromJsonAsync<bool>(Api + "CheckHaveAnySignatureDone?masterRequestCode=" + code));
            Assert.Equal(FirstSigner, (await Client(Requester).GetFromJsonAsync<WfMasterRequestsSignatureDto>(Api + "GetPreviousSignatureDone?masterRequestCode=" + code)).UserCode);
            // One of the two steps is done, and department approval is still 0.
            Assert.Equal(0, (await Client(Requester).GetFromJsonAsync<WfMasterRequestDto>(Api + "GetRequestById/" + code)).DepartmentApproval);

            var last = await Sign(SecondSigner, signatures[1]);
            // 0 is returned when no signer is left.
            Assert.Equal(0, await last.Content.ReadFromJsonAsync<int>());
            Assert.Equal(1, (await Client(SecondSigner).GetFromJsonAsync<WfMasterRequestsSignatureDto>(Api + "GetSignatureById/" + signatures[1].MasterRequestSignatureCode)).Approved);
            // After the last step the request's DepartmentApproval turns to 1.
            Assert.Equal(1, (await Client(Requester).GetFromJsonAsync<WfMasterRequestDto>(Api + "GetRequestById/" + code)).DepartmentApproval);

            // History is searched by requester and request type, and must contain this request.
            var history = await (await Client(Requester).PostAsJsonAsync(Api + "GetRequestHistory", new RequestSearchDto { SrchEmployeeId = Requester, SrchRequestType = TargetRequestType })).Content.ReadFromJsonAsync<WfMasterRequestDto[]>();
            Assert.Contains(history, p => p.MasterRequestCode == code);

            var cancel = await Client(Requester).PostAsJsonAsync(Api + "CancelRequest", new WfMasterRequestDto { MasterRequestCode = code, CreationDate = DateTime.Now });
            Assert.Equal(HttpStatusCode.OK, cancel.StatusCode);
            // A second cancel of the same request returns Conflict.
            Assert.Equal(HttpStatusCode.Conflict, (await Client(Requester).PostAsJsonAsync(Api + "CancelRequest", new WfMasterRequestDto { MasterRequestCode = code, CreationDate = DateTime.Now })).StatusCode);
        }

        [Fact]
        public async Task RefusedCallsAndSignaturesOutOfTurnAreRejected()
        {
            var code = await FileRequest(DateTime.Today.AddDays(-1));
            var signatures = await Client(Requester).GetFromJsonAsync<WfMasterRequestsSignatureDto[]>(Api + "GetMasterRequestsSignatures/" + code);

            // User 1999 is on no step of the track, so reading a signature returns Unauthorized.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Client(1999).GetAsync(Api + "GetSignatureById/" + signatures[0].MasterRequestSignatureCode)).StatusCode);
            // The second signer may not sign the first signer's step.
            Assert.Equal(HttpStatusCode.BadRequest, (await Sign(SecondSigner, signatures[0])).StatusCode);
            // On an ordered track the second step cannot be signed before the first.
            Assert.Equal(HttpStatusCode.BadRequest, (await Sign(SecondSigner, signatures[1])).StatusCode);
            // Canceling this unsigned request returns Conflict, while the fully signed request in
            // the other test was canceled with OK.
            Assert.Equal(HttpStatusCode.Conflict, (await Client(Requester).PostAsJsonAsync(Api + "CancelRequest", new WfMasterRequestDto { MasterRequestCode = code, CreationDate = DateTime.Now })).StatusCode);
            // No request has code 1999999.
            Assert.Equal(HttpStatusCode.NotFound, (await Client(Requester).PostAsJsonAsync(Api + "CancelRequest", new WfMasterRequestDto { MasterRequestCode = 1999999, CreationDate = DateTime.Now })).StatusCode);
            // The requester holds no signature on the request.
            Assert.Equal(HttpStatusCode.NotFound, (await Client(Requester).PostAsJsonAsync(Api + "GetRequestSignaturesByUser", Search(Requester, code))).StatusCode);
        }

        /// <summary>
        /// A new client is built per call, so the ActionBy header always names just the one user.
        /// </summary>
        private HttpClient Client(int user)
        {
            var client = _factory.CreateClient();
            client.DefaultRequestHeaders.Add("ActionBy", user.ToString());
            client.DefaultRequestHeaders.Add("IsSendMail", "false");
            return client;
        }

        /// <summary>
        /// Both the request type and the request code narrow the search, with one page of up to ten
        /// rows.
        /// </summary>
        private static RequestSearchDto Search(int user, int code)
        {
            return new RequestSearchDto { SrchUserId = user, SrchMasterRequestCode = code, SrchRequestType = TargetRequestType, SrchMainType = 0, PagingRequest = new PagingRequest { PageIndex = 1, PageSize = 10 } };
        }

        private Task<HttpResponseMessage> Sign(int user, WfMasterRequestsSignatureDto signature)
        {
            // Identity, step and turn are copied from the listed signature; only the user and an
            // approval of 1 come from the caller.
            return Client(user).PostAsJsonAsync(Api + "SaveSignature", new WfMasterRequestsSignatureDto { MasterRequestSignatureCode = signature.MasterRequestSignatureCode, MasterRequestCode = signature.MasterRequestCode, RequestTypeCode = TargetRequestType, UserCode = user, StepNumber = signature.StepNumber, Turn = signature.Turn, Approved = 1, SignatureComment = "ok", SignatureDate = DateTime.Now });
        }

        /// <summary>
        /// Files a target request of the requester through its own controller, on a track whose two
        /// steps name the two signers.
        /// </summary>
        private async Task<int> FileRequest(DateTime requestDate)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Statuses are seeded on every call.
                TestData.Statuses(context);
                // When the track exists, the user type, request type, steps and employees were
                // saved by an earlier call, so the whole block is skipped.
                if (context.Find<WfTrack>(Track) == null)
                {
                    if (context.Find<UserType>(15) == null)
                    {
                        // User type 15 is the one both track steps use, together with an explicit
                        // UserId.
                        context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                    }
                    if (context.Find<WfRequestType>(TargetRequestType) == null)
                    {
                        context.Add(new WfRequestType { RequestTypeId = TargetRequestType, RequestTypeName = "Target", RequestTypeNameEn = "Target", SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                    }
                    // IsOrdered makes the steps sign in sequence, which the out-of-turn checks
                    // rely on.
                    context.Add(new WfTrack { TrackId = Track, TrackName = "Track 1000", TrackNameEn = "Track 1000", RequestTypeId = TargetRequestType, IsOrdered = true });
                    // Links the requester to this track for request type 42.
                    context.Add(new WfEmployeeTrack { EmployeeCode = Requester, RequestTypeId = TargetRequestType, TrackId = Track });
                    context.Add(new WfTrackDetail { TrackId = Track, StepNumber = 1, UserTypeId = 15, UserId = FirstSigner });
                    context.Add(new WfTrackDetail { TrackId = Track, StepNumber = 2, UserTypeId = 15, UserId = SecondSigner });
                    foreach (var code in new[] { Requester, FirstSigner, SecondSigner })
                    {
                        TestData.Employee(context, code);
                    }
                }
                // Also runs when nothing was added, which changes nothing.
                context.SaveChanges();
            }
            var response = await Client(Requester).PostAsJsonAsync("/api/TargetRequest", new WfMasterRequestDto { RequestTypeCode = TargetRequestType, TrackCode = Track, EmployeeCode = Requester, RequestDate = requestDate });
            var body = await response.Content.ReadAsStringAsync();
            // The response body is passed as the message, so a failure shows the server's reply.
            Assert.True(response.IsSuccessStatusCode, body);
            // The JSON uses camelCase names, so the request code is read from "masterRequestCode".
            return JsonDocument.Parse(body).RootElement.GetProperty("masterRequestCode").GetInt32();
        }
    }
}
