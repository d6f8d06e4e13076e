/*
 * Integration tests that drive the master-request workflow services from a shared WorkflowFactory
 * host, against the database and file storage it sets up. Four helpers carry most tests: Setup
 * seeds a request type and track whose ids equal the requester's code, File files a request and
 * commits it, Signatures re-reads a request and its signature rows, and Sign saves one signature
 * decision. Each helper opens its own service scope, so every read sees only what an earlier step
 * committed. Each test works with its own range of employee codes because the seeded rows stay in
 * the shared database for later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.MasterRequest.Dto;
using SharedKernel.Global;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// Membership in this collection makes xUnit run these tests one after another with the same
    /// WorkflowFactory instance. Database rows, files on disk and static settings such as
    /// ConnectionManager.Branch therefore carry over from one test to the next.
    /// </summary>
    [Collection("Workflow")]
    public class MasterRequestsTests
    {
        /// <summary>
        /// Shared host. Its Services root provides the scoped context and app services, and
        /// CreateClient gives an HTTP client for the API test.
        /// </summary>
        private readonly WorkflowFactory _factory;

        public MasterRequestsTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// A request type (id = track id = requester's code) whose track names the given signers
        /// as specified users, step 1 onward; the requester is on the track.
        /// </summary>
        private void Setup(int requester, bool ordered, params int[] signers)
        {
            // Each check-before-add below lets Setup reuse a user type or employee that an earlier
            // test already seeded instead of inserting it again. Example: Setup(6001, true, 6002,
            // 6003) seeds employees 6001 to 6003 and track 6001, with step 1 for 6002 and step 2
            // for 6003, and links employee 6001 to that track.
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                if (context.Find<UserType>((int)PersonalUserType.SpecifiedUser) == null)
                    context.Add(new UserType { UserTypeCode = (int)PersonalUserType.SpecifiedUser, Name = "Specified", ArabicName = "Specified" });
                // The requester is listed first so it is seeded even when it has no signers; codes
                // already present in the database are skipped.
                foreach (var code in new[] { requester }.Concat(signers).Where(c => context.Find<Employee>(c) == null))
                    TestData.Employee(context, code);
                var track = TestData.RequestType(context, requester, requester);
                // IsOrdered decides whether signers act one after another or all at once, as the
                // ordered and unordered tests below expect.
                track.IsOrdered = ordered;
                // Step numbers start at 1 and follow the order of the signers argument, and each
                // step names one employee directly through the specified-user type.
                for (int i = 0; i < signers.Length; i++)
                    context.Add(new WfTrackDetail { TrackId = requester, StepNumber = i + 1, UserTypeId = (int)PersonalUserType.SpecifiedUser, UserId = signers[i] });
                // Links the requester to the track for its request type. Filing without a
                // TrackCode depends on this link, as the test for that case shows.
                context.Add(new WfEmployeeTrack { EmployeeCode = requester, RequestTypeId = requester, TrackId = requester });
                // A single SaveChanges writes all the seeded rows before the scope and its context
                // are disposed.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Files a request of the requester's own type and track on the requester's behalf and
        /// returns its MasterRequestCode. Add only stages the request; the unit-of-work Commit
        /// writes it, and Commit is resolved from the same scope so both share one context. The
        /// mail list returned by Add is ignored. RequestDate defaults to today, and callers can
        /// pass another date to file dated requests.
        /// </summary>
        private int File(int requester, DateTime? requestDate = null)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                // LogData is set before Add and names the acting user.
                service.LogData = new LogData { UserCode = requester };
                var dto = new WfMasterRequestDto { RequestTypeCode = requester, TrackCode = requester, EmployeeCode = requester, CreatedBy = requester, RequestDate = requestDate ?? DateTime.Today, CreationDate = DateTime.Now };
                var entity = service.Add(dto, out List<EmployeeDto> mail);
                scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Commit();
                // The code taken from the returned entity is the key that every later lookup in
                // the tests uses.
                return entity.MasterRequestCode;
            }
        }

        /// <summary>
        /// Reads the request and its signature rows in a fresh scope with AsNoTracking, so the
        /// values are the ones last committed. Rows are sorted by StepNumber, so index 0 is step 1.
        /// Single throws if the request does not exist.
        /// </summary>
        private List<WfMasterRequestsSignature> Signatures(int masterRequestCode, out WfMasterRequest request)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                request = context.WfMasterRequests.AsNoTracking().Single(p => p.MasterRequestCode == masterRequestCode);
                return context.Set<WfMasterRequestsSignature>().AsNoTracking().Where(p => p.MasterRequestCode == masterRequestCode).OrderBy(p => p.StepNumber).ToList();
            }
        }

        /// <summary>
        /// Saves one signature decision and returns the result of SaveSignature. The tests expect
        /// that result to be the next user to act, or 0 when the request needs no further
        /// signature. Approved follows the values the tests use: 1 approves, 2 refuses, 3 returns
        /// for amendment, and 0 is rejected. Turn is always sent as 1, whatever the row holds, and
        /// mail is switched off.
        /// </summary>
        private async Task<int> Sign(WfMasterRequestsSignature signature, int requestType, byte approved, string comment = "ok", int? user = null, List<WfMasterRequestsSignatureFilesDto> files = null)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsSignatureAppService>();
                // The user argument overrides both the acting user in LogData and the claimed
                // signer, which lets tests try to sign as someone other than the row's user.
                service.LogData = new LogData { UserCode = user ?? signature.UserCode };
                service.SendMailData = new SendMailData { IsSendMail = false };
                return await service.SaveSignature(new WfMasterRequestsSignatureDto
                {
                    MasterRequestSignatureCode = signature.MasterRequestSignatureCode, MasterRequestCode = signature.MasterRequestCode, RequestTypeCode = requestType,
                    UserCode = user ?? signature.UserCode, StepNumber = signature.StepNumber, Turn = 1, Approved = approved, SignatureComment = comment, SignatureDate = DateTime.Now, MasterRequestsSignatureFiles = files
                });
            }
        }

        /// <summary>
        /// Two-step ordered track. At filing only step 1 is open (Turn 0), and step 2 waits (Turn
        /// 2). Approving step 1 returns the next signer, 6003, and opens step 2 while
        /// DepartmentApproval stays 0. Approving step 2 returns 0 and sets DepartmentApproval to 1.
        /// </summary>
        [Fact]
        public async Task ARequestIsFiledAndSignedAlongItsOrderedTrackToApproval()
        {
            Setup(6001, true, 6002, 6003);
            var code = File(6001);
            var signatures = Signatures(code, out var request);
            Assert.Equal(new[] { 6002, 6003 }, signatures.Select(p => p.UserCode));
            // Turn 0 marks the step that may sign now; 2 marks a step still waiting for an earlier
            // one.
            Assert.Equal(new[] { 0, 2 }, signatures.Select(p => (int)p.Turn));

            // Approving step 1 returns the user who acts next.
            Assert.Equal(6003, await Sign(signatures[0], 6001, 1));
            signatures = Signatures(code, out request);
            Assert.Equal(0, request.DepartmentApproval);
            Assert.Equal(0, signatures[1].Turn);

            // The last approval returns 0 because no signer is left, and only then is the whole
            // request marked approved.
            Assert.Equal(0, await Sign(signatures[1], 6001, 1));
            Signatures(code, out request);
            Assert.Equal(1, request.DepartmentApproval);
        }

        /// <summary>
        /// Each attempt breaks one rule and must throw: signing step 2 before step 1, signing step
        /// 1 as another user, sending Approved 0, returning for amendment (3) with an empty
        /// comment, and passing a request type code that does not match the request.
        /// </summary>
        [Fact]
        public async Task SigningIsRefusedOutOfTurnForAnotherUserWhilePendingAndOnAnUncommentedReturn()
        {
            Setup(6011, true, 6012, 6013);
            var signatures = Signatures(File(6011), out _);
            await Assert.ThrowsAsync<CustomException>(() => Sign(signatures[1], 6011, 1));
            await Assert.ThrowsAsync<CustomException>(() => Sign(signatures[0], 6011, 1, user: 6013));
            await Assert.ThrowsAsync<CustomException>(() => Sign(signatures[0], 6011, 0));
            await Assert.ThrowsAsync<CustomException>(() => Sign(signatures[0], 6011, 3, ""));
            await Assert.ThrowsAsync<CustomException>(() => Sign(signatures[0], 6001, 1));
            // None of the refused attempts may have recorded a decision on any row.
            Assert.All(Signatures(signatures[0].MasterRequestCode, out _), p => Assert.Equal(0, p.Approved));
        }

        /// <summary>
        /// After step 1 approves, step 2 returns the request for amendment and gets back the
        /// previous signer, 6022. Step 1 is then reopened with Approved reset to 0, while step 2
        /// keeps 3 and waits again. When step 1 then refuses (2), the call returns 0 and the
        /// request's DepartmentApproval becomes 2.
        /// </summary>
        [Fact]
        public async Task ReturnForAmendmentHandsTheTurnBackAndARefusalClosesTheRequest()
        {
            Setup(6021, true, 6022, 6023);
            var code = File(6021);
            var signatures = Signatures(code, out _);
            await Sign(signatures[0], 6021, 1);
            // The rows are re-read so that step 2 is signed with its state after step 1's
            // approval.
            Assert.Equal(6022, await Sign(Signatures(code, out _)[1], 6021, 3, "amend"));
            signatures = Signatures(code, out var request);
            Assert.Equal(new[] { 0, 2 }, signatures.Select(p => (int)p.Turn));
            Assert.Equal(new[] { 0, 3 }, signatures.Select(p => (int)p.Approved));
            Assert.Equal(0, request.DepartmentApproval);

            Assert.Equal(0, await Sign(signatures[0], 6021, 2));
            Signatures(code, out request);
            Assert.Equal(2, request.DepartmentApproval);
        }

        /// <summary>
        /// With IsOrdered false every row starts open, so step 2 may sign first. Its approval
        /// returns 0 because no one waits on it, and the request is approved only when both rows
        /// are approved.
        /// </summary>
        [Fact]
        public async Task AnUnorderedTrackLetsEverySignerActInAnyOrder()
        {
            Setup(6031, false, 6032, 6033);
            var code = File(6031);
            var signatures = Signatures(code, out _);
            Assert.All(signatures, p => Assert.Equal(0, p.Turn));
            Assert.Equal(0, await Sign(signatures[1], 6031, 1));
            Signatures(code, out var request);
            Assert.Equal(0, request.DepartmentApproval);
            await Sign(signatures[0], 6031, 1);
            Signatures(code, out request);
            Assert.Equal(1, request.DepartmentApproval);
        }

        /// <summary>
        /// Delegations valid from yesterday to tomorrow and limited to delegation type 6041, which
        /// is the request type's code, hand the steps of 6042 and 6043 to 6044 and 6045. The test
        /// expects the delegate on step 1 at filing, Sign to return step 2's delegate, and step 2's
        /// row to name that delegate once it opens.
        /// </summary>
        [Fact]
        public async Task ADelegateSignsInPlaceOfTheSignerOnFilingAndOnTheNextStep()
        {
            Setup(6041, true, 6042, 6043);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Employee(context, 6044);
                TestData.Employee(context, 6045);
                // Each tuple pairs a track signer with the employee that replaces it; EmployeeId
                // and DelegatorId are filled exactly as the entity defines them.
                foreach (var (employee, delegate_) in new[] { (6042, 6044), (6043, 6045) })
                {
                    var delegation = new EmpDelegation { EmployeeId = employee, DelegatorId = delegate_, FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), RowStatusCode = 1 };
                    delegation.EmpDelegationDetails.Add(new EmpDelegationDetail { DelegationTypeId = 6041 });
                    context.Add(delegation);
                }
                context.SaveChanges();
            }
            var code = File(6041);
            var signatures = Signatures(code, out _);
            Assert.Equal(6044, signatures[0].UserCode);
            Assert.Equal(6045, await Sign(signatures[0], 6041, 1));
            Assert.Equal(6045, Signatures(code, out _)[1].UserCode);
        }

        /// <summary>
        /// Two requests wait on signer 6202, one dated a day earlier. With page size 1, each page
        /// holds one item while Count reports both matches, and the two pages together cover both
        /// codes. Both sides are sorted so the test does not depend on the inbox order.
        /// </summary>
        [Fact]
        public void TheInboxIsReadPageByPageWithTheCountOfEveryMatch()
        {
            Setup(6201, true, 6202);
            var codes = new[] { File(6201), File(6201, DateTime.Today.AddDays(-1)) };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsSignatureAppService>();
                var pages = new[] { 1, 2 }.Select(index => service.GetRequestSignaturesByUser(new RequestSearchDto { SrchUserId = 6202, SrchMainType = 0, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageIndex = index, PageSize = 1 } })).ToList();
                Assert.All(pages, page => Assert.Equal(2, page.Count));
                Assert.Equal(codes.OrderBy(c => c), pages.Select(page => Assert.Single(page.Items).MasterRequestCode).OrderBy(c => c));
            }
        }

        /// <summary>
        /// Before any signature, CheckHaveAnySignatureDone is false, the signer's inbox holds the
        /// request, and the requester, who has nothing to sign, gets NotExistException. After the
        /// signature, the previous signature and the signature list show 6052. The history for the
        /// request lists the requester's other request of the same type but not the request itself.
        /// </summary>
        [Fact]
        public async Task TheSignerReadsItsInboxAndHistoryAndTheCreatorCancelsAnApprovedRequestOnce()
        {
            Setup(6051, true, 6052);
            var code = File(6051);
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsSignatureAppService>();
                Assert.False(service.CheckHaveAnySignatureDone(code));
                var inbox = service.GetRequestSignaturesByUser(new RequestSearchDto { SrchUserId = 6052, SrchMainType = 0, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageIndex = 1, PageSize = 10 } });
                Assert.Equal(code, inbox.Items.Single().MasterRequestCode);
                Assert.Throws<NotExistException>(() => service.GetRequestSignaturesByUser(new RequestSearchDto { SrchUserId = 6051, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageIndex = 1, PageSize = 10 } }));
            }
            await Sign(Signatures(code, out _)[0], 6051, 1);
            // A second request, dated a day earlier, is filed so the history query has an entry to
            // return.
            var older = File(6051, DateTime.Today.AddDays(-1));
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsSignatureAppService>();
                service.LogData = new LogData { UserCode = 6051 };
                service.SendMailData = new SendMailData { IsSendMail = false };
                Assert.True(service.CheckHaveAnySignatureDone(code));
                Assert.Equal(6052, service.GetPrevSignatureById(code).UserCode);
                Assert.Single(await service.GetMasterRequestsSignatures(code));
                Assert.Equal(older, service.GetRequestHistory(new RequestSearchDto { SrchMasterRequestCode = code, SrchRequestType = 6051 }).Single().MasterRequestCode);
                // Only the creator may cancel. Another user's attempt throws ConflictException,
                // and the creator's cancel succeeds and reports signer 6052 in the mail list. A
                // second cancel of the same request throws again.
                Assert.Throws<ConflictException>(() => service.CancelRequest(new WfMasterRequestDto { MasterRequestCode = code, CreatedBy = 6052, CreationDate = DateTime.Now }, out _));
                service.CancelRequest(new WfMasterRequestDto { MasterRequestCode = code, CreatedBy = 6051, CreationDate = DateTime.Now }, out var mail);
                Assert.Equal(6052, mail.Single().UserId);
                Assert.Throws<ConflictException>(() => service.CancelRequest(new WfMasterRequestDto { MasterRequestCode = code, CreatedBy = 6051, CreationDate = DateTime.Now }, out _));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // Cancelling marks the original request Canceled and files a new request whose
                // CancelRequestNumber points back at it, with one signature row for the same
                // signer.
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                Assert.True(context.WfMasterRequests.Single(p => p.MasterRequestCode == code).Canceled);
                var cancel = context.WfMasterRequests.Include(p => p.WfMasterRequestsSignatures).Single(p => p.CancelRequestNumber == code);
                Assert.Equal(6052, cancel.WfMasterRequestsSignatures.Single().UserCode);
            }
        }

        /// <summary>
        /// Two tracks are prepared. Track 6061 has one specified signer, and track 6063 gets an
        /// extra step 2 for the section-manager user type.
        /// </summary>
        [Fact]
        public async Task FilingEditingAndRemovingFollowTheTrackAndTheCreatorsRights()
        {
            Setup(6061, true, 6062);
            Setup(6063, true, 6064);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                if (context.Find<UserType>((int)PersonalUserType.SectionManager) == null)
                    context.Add(new UserType { UserTypeCode = (int)PersonalUserType.SectionManager, Name = "Section manager", ArabicName = "Section manager" });
                context.Add(new WfTrackDetail { TrackId = 6063, StepNumber = 2, UserTypeId = (int)PersonalUserType.SectionManager });
                context.SaveChanges();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                service.LogData = new LogData { UserCode = 6061 };
                // A request type combined with another type's track is refused.
                Assert.Throws<CustomException>(() => service.Add(new WfMasterRequestDto { RequestTypeCode = 6061, TrackCode = 6063, EmployeeCode = 6061, CreatedBy = 6061, RequestDate = DateTime.Today, CreationDate = DateTime.Now }, out _));
                // Filing on track 6063 fails, and the error message carries the name of the step's
                // user type as seeded above.
                Assert.Contains("Section manager", Assert.Throws<CustomException>(() => service.Add(new WfMasterRequestDto { RequestTypeCode = 6063, TrackCode = 6063, EmployeeCode = 6063, CreatedBy = 6063, RequestDate = DateTime.Today, CreationDate = DateTime.Now }, out _)).Message);
            }
            var code = File(6061);
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                service.LogData = new LogData { UserCode = 6061 };
                // A second request of the same type by the same employee is refused while the
                // first one is on file.
                Assert.Throws<CustomException>(() => service.Add(new WfMasterRequestDto { RequestTypeCode = 6061, TrackCode = 6061, EmployeeCode = 6061, CreatedBy = 6061, RequestDate = DateTime.Today, CreationDate = DateTime.Now }, out _));
                // An edit whose ModifiedBy differs from the creator is refused. The creator's edit
                // replaces the notes and adds a file, and it is committed the same way as a
                // filing.
                Assert.Throws<CustomException>(() => service.Edit(new WfMasterRequestDto { MasterRequestCode = code, RequestTypeCode = 6061, TrackCode = 6061, EmployeeCode = 6061, CreatedBy = 6061, ModifiedBy = 6062, RequestDate = DateTime.Today, ModificationDate = DateTime.Now }, out _));
                service.Edit(new WfMasterRequestDto { MasterRequestCode = code, RequestTypeCode = 6061, TrackCode = 6061, EmployeeCode = 6061, CreatedBy = 6061, ModifiedBy = 6061, RequestDate = DateTime.Today.AddDays(1), ModificationDate = DateTime.Now, Notes = "edited", WfMasterRequestsFiles = new List<WfMasterRequestsFileDto> { new WfMasterRequestsFileDto { FileName = "e.pdf" } } }, out _);
                scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Commit();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                // The request is read through the repository with its file list, which the next
                // two assertions check.
                var entity = scope.ServiceProvider.GetRequiredService<IUnitOfWork>().MasterRequestRepo.GetById(code);
                Assert.Equal("edited", entity.Notes);
                Assert.Equal("e.pdf", entity.WfMasterRequestsFiles.Single().FileName);
                // Removal by a user other than the creator throws ConflictException. The creator's
                // removal, once committed, deletes the request together with its signature rows.
                await Assert.ThrowsAsync<ConflictException>(() => service.Remove(entity, 6062));
                await service.Remove(entity, 6061);
                scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Commit();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                Assert.False(context.WfMasterRequests.Any(p => p.MasterRequestCode == code));
                Assert.False(context.Set<WfMasterRequestsSignature>().Any(p => p.MasterRequestCode == code));
            }
        }

        /// <summary>
        /// Attachments are written and read by request code and request type code. Codes 6071 and
        /// 6072 are never filed as requests, so this test touches only file storage.
        /// </summary>
        [Fact]
        public async Task AttachmentsAreKeptInTheRequestsLocalFolderReadBackAndRemoved()
        {
            var content = Convert.ToBase64String(new byte[] { 1, 2, 3 });
            // The branch row (configured by BranchId) names the attachment folder; the test program has none.
            if (ConnectionManager.Branch == null)
                ConnectionManager.Branch = new BranchModel { BranchId = 1, DCenterFolderName = "Branch1" };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                // The name of b.pdf carries a parent-directory segment. The test expects it to
                // read back with no content, while a.pdf reads back as written.
                var files = new List<WfMasterRequestsFileDto> { new WfMasterRequestsFileDto { FileName = "a.pdf", Filebase64 = content }, new WfMasterRequestsFileDto { FileName = "../b.pdf", Filebase64 = content } };
                await service.SaveAttachmentListFiles(new WfMasterRequestDto { MasterRequestCode = 6071, RequestTypeCode = 6071, WfMasterRequestsFiles = files });
                // SaveAttachment stores the request's single FileName and Filebase64 instead of a
                // file list.
                await service.SaveAttachment(new WfMasterRequestDto { MasterRequestCode = 6072, RequestTypeCode = 6071, FileName = "c.pdf", Filebase64 = content });

                var read = new WfMasterRequestDto { MasterRequestCode = 6071, RequestTypeCode = 6071, WfMasterRequestsFiles = new List<WfMasterRequestsFileDto> { new WfMasterRequestsFileDto { FileName = "a.pdf" }, new WfMasterRequestsFileDto { FileName = "../b.pdf" } } };
                // GetAttachmentListFiles fills Filebase64 on the passed items in place, so the
                // test reads the same object back.
                await service.GetAttachmentListFiles(read);
                Assert.Equal(new[] { content, null }, read.WfMasterRequestsFiles.Select(p => p.Filebase64));
                Assert.Equal(content, (await service.GetAttachment(new WfMasterRequestDto { MasterRequestCode = 6072, RequestTypeCode = 6071, FileName = "c.pdf" }, false)).Filebase64);

                // Removal takes the entity type and deletes only the named file, so a.pdf
                // afterwards reads back as null.
                await service.RemoveAttachmentListFiles(new WfMasterRequest { MasterRequestCode = 6071, RequestTypeCode = 6071, WfMasterRequestsFiles = new List<WfMasterRequestsFile> { new WfMasterRequestsFile { FileName = "a.pdf" } } });
                await service.GetAttachmentListFiles(read = new WfMasterRequestDto { MasterRequestCode = 6071, RequestTypeCode = 6071, WfMasterRequestsFiles = new List<WfMasterRequestsFileDto> { new WfMasterRequestsFileDto { FileName = "a.pdf" } } });
                Assert.Null(read.WfMasterRequestsFiles.Single().Filebase64);
            }
        }

        /// <summary>
        /// The housing service stores a request together with its attachment and writes the new
        /// code into dto.MasterRequestCode, which the later steps use. GetById returns the stored
        /// content. After the creator removes the request, the attachment reads back with no
        /// content through the master-request service.
        /// </summary>
        [Fact]
        public async Task AStoredRequestsAttachmentIsReadBackWithItAndRemovedWithIt()
        {
            // The branch is set only when no earlier test has set it, because
            // ConnectionManager.Branch is static and shared by every test.
            if (ConnectionManager.Branch == null)
                ConnectionManager.Branch = new BranchModel { BranchId = 1, DCenterFolderName = "Branch1" };
            Setup(19021, true, 19022);
            var content = Convert.ToBase64String(new byte[] { 4, 5, 6 });
            var dto = new WfMasterRequestDto { RequestTypeCode = 19021, TrackCode = 19021, EmployeeCode = 19021, CreatedBy = 19021, RequestDate = DateTime.Today, CreationDate = DateTime.Now, FileName = "h.pdf", Filebase64 = content, HousingEmployeeRequestNavigations = new HousingEmployeeRequestDto { HousingDate = DateTime.Today, RoomNumber = "1" } };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IHousingEmployeeRequestAppService>();
                service.LogData = new LogData { UserCode = 19021 };
                service.SendMailData = new SendMailData { IsSendMail = false };
                await service.SaveHousingEmployeeRequest(dto);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                Assert.Equal(content, (await scope.ServiceProvider.GetRequiredService<IHousingEmployeeRequestAppService>().GetById(dto.MasterRequestCode.Value)).Filebase64);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IHousingEmployeeRequestAppService>();
                service.LogData = new LogData { UserCode = 19021 };
                await service.Remove(dto.MasterRequestCode.Value, 19021);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var read = new WfMasterRequestDto { MasterRequestCode = dto.MasterRequestCode, RequestTypeCode = 19021, FileName = "h.pdf" };
                Assert.Equal("", (await scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>().GetAttachment(read, false)).Filebase64);
            }
        }

        /// <summary>
        /// The cast works only if the registered IMasterRequestsAppService is a
        /// WFCommonRequestFunctions. For an employee seeded by TestData, the lookup by the
        /// section-manager type is expected to return that same employee, with its code as user id
        /// and its seeded mail address.
        /// </summary>
        [Fact]
        public void AnEmployeeReadByUserTypeOnAConnectionCarriesItsUser()
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Employee(context, 19031);
                context.SaveChanges();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var common = (BLL.Workflow.AppServices.WFCommonRequestFunctions)scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                var employee = common.GetEmployeeByUserType(19031, (int)PersonalUserType.SectionManager, null, ConnectionManager.BranchConnectionString);
                Assert.Equal((19031, 19031, "employee19031@example.test"), (employee.EmployeeCode, employee.UserId, employee.EMail));
            }
        }

        /// <summary>
        /// Places an image for signer 19082 under ErpPhysicalPath plus _DC, then the branch folder,
        /// EmployeesImage and the signer's code. The signature list fetched over HTTP must carry a
        /// URL built from ErpPublishURL along the same path. The file is written as 0.Png, while
        /// the expected URL ends in 0.png.
        /// </summary>
        [Fact]
        public async Task ARequestsSignaturesCarryTheSignersImage()
        {
            if (ConnectionManager.Branch == null)
                ConnectionManager.Branch = new BranchModel { BranchId = 1, DCenterFolderName = "Branch1" };
            Setup(19081, true, 19082);
            var code = File(19081);
            var folder = System.IO.Path.Combine(AppConfiguration.ErpPhysicalPath + "_DC", ConnectionManager.Branch.DCenterFolderName, "EmployeesImage", "19082");
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "0.Png"), new byte[] { 1 });
            var client = _factory.CreateClient();
            // The ActionBy header names the acting user for the API call.
            client.DefaultRequestHeaders.Add("ActionBy", "19081");
            var signature = Assert.Single(await client.GetFromJsonAsync<WfMasterRequestsSignatureDto[]>("/api/MasterRequestsSignatures/GetMasterRequestsSignatures/" + code));
            Assert.Equal(AppConfiguration.ErpPublishURL.TrimEnd('/') + "/_DC/" + ConnectionManager.Branch.DCenterFolderName + "/EmployeesImage/19082/0.png", signature.UserCodeNavigation.UserImage);
        }

        /// <summary>
        /// Turns on mobile use and e-mail notification for type 6081 and gives it a notification
        /// area, controller and action. The mail and push paths then run with IsSendMail false. The
        /// signature link must join area, controller and action with the request id as requestId,
        /// and GetUserTypeName must return Name rather than ArabicName.
        /// </summary>
        [Fact]
        public async Task MailAndPushFlowsRunWithMailOffAndNoSignerToken()
        {
            Setup(6081, true, 6082);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                var type = context.Find<WfRequestType>(6081);
                type.IsMobile = true;
                type.SendEmailNotification = true;
                type.NotifSignCountArea = "Workflow";
                type.NotifSignCountController = "Sign";
                type.NotifSignCountAction = "Index";
                context.Add(new UserType { UserTypeCode = 6081, Name = "Signer", ArabicName = "Signer (ar)" });
                // Employee 6083 is added directly rather than through TestData, and the second
                // SendSignaturedMail call below must still complete for it.
                context.Add(new Employee { EmployeeCode = 6083, Name = "Employee 6083", ArabicName = "Employee 6083", Email = "employee6083@example.test" });
                context.SaveChanges();
            }
            var code = File(6081);
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                // The same cast as above gives access to members that are not on the interface.
                // Because both variables refer to one object, SendMailData set here also applies
                // to the service calls.
                var common = (BLL.Workflow.AppServices.WFCommonRequestFunctions)service;
                common.SendMailData = new SendMailData { IsSendMail = false };
                var dto = new WfMasterRequestDto { MasterRequestCode = code, RequestTypeCode = 6081, TrackCode = 6081, EmployeeCode = 6081, CreatedBy = 6081 };
                service.checkAndSendEmail(dto, new List<EmployeeDto> { new EmployeeDto { UserId = 6082, EMail = "employee6082@example.test" } }, 6081);
                Assert.NotNull(service.GetNotificationTemplate(dto, new FirebaseNotificationCommenDto()));
                Assert.Contains("Workflow/Sign/Index?requestId=" + code, common.GetSignatureLink(service.GetRequestTypeById(6081), code));
                Assert.Equal("Signer", common.GetUserTypeName(6081));
                common.SendSignaturedMail(new SignatureMailDto { emailTemplate = new EmailTemplateDto { Subject = "s", Body = "b" }, sendingEmailTemplate = new EmailTemplateDto { Subject = "s", Body = "b" }, RequestTypeId = 6081, TrackCode = 6081, DepartmentApproval = 1, Approved = 1, EmployeeId = 6081, RequestId = code, UserId = 6082, RequestCreatedBy = 6081 });
                // The signature mail to an employee with no user account goes through.
                common.SendSignaturedMail(new SignatureMailDto { emailTemplate = new EmailTemplateDto { Subject = "s", Body = "b" }, sendingEmailTemplate = new EmailTemplateDto { Subject = "s", Body = "b" }, RequestTypeId = 6081, TrackCode = 6081, DepartmentApproval = 1, Approved = 1, EmployeeId = 6083, RequestId = code, UserId = 6082, RequestCreatedBy = 6081 });
            }
            // Signing step 1 must leave a notification for requester 6081 whose notification row
            // points at this request.
            await Sign(Signatures(code, out _)[0], 6081, 1);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                Assert.True(context.Set<NotificationUser>().Any(p => p.UserCode == 6081 && p.NotificationCodeNavigation.EntityCode == code));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsSignatureAppService>();
                service.LogData = new LogData { UserCode = 6081 };
                service.SendMailData = new SendMailData { IsSendMail = false };
                // Cancelling with IsFromMobile set must also complete while mail is off.
                service.CancelRequest(new WfMasterRequestDto { MasterRequestCode = code, CreatedBy = 6081, CreationDate = DateTime.Now, IsFromMobile = true }, out _);
            }
        }

        /// <summary>
        /// The same signer holds steps 1 and 2. One signature with an attachment approves both rows
        /// and the request and returns 0. The attachment is stored once, under step 1.
        /// </summary>
        [Fact]
        public async Task ASignerOfConsecutiveStepsSignsOnceAndItsAttachmentIsKept()
        {
            if (ConnectionManager.Branch == null)
                ConnectionManager.Branch = new BranchModel { BranchId = 1, DCenterFolderName = "Branch1" };
            Setup(6091, true, 6092, 6092);
            var code = File(6091);
            var file = new WfMasterRequestsSignatureFilesDto { FileName = "s.pdf", FileType = "pdf", Filebase64 = Convert.ToBase64String(new byte[] { 7 }) };
            Assert.Equal(0, await Sign(Signatures(code, out _)[0], 6091, 1, files: new List<WfMasterRequestsSignatureFilesDto> { file }));
            var signatures = Signatures(code, out var request);
            Assert.Equal(1, request.DepartmentApproval);
            Assert.All(signatures, p => Assert.Equal(1, p.Approved));
            using (var scope = _factory.Services.CreateScope())
            {
                var saved = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>().GetMasterRequestsSignatureFiles(code).Single();
                Assert.Equal(("s.pdf", 1), (saved.FileName, saved.StepNumber));
            }
        }

        /// <summary>
        /// Track 6101 gains a skippable section-manager step 2 and a specified-user step 3 for
        /// 6103. SubmitBeforRequestDate 7 and SubmitAfterRequestDate 2 limit the request date: the
        /// test expects 8 days back and 5 days ahead to be refused and 5 days back to be accepted.
        /// </summary>
        [Fact]
        public void AFilingWithoutTrackTakesTheEmployeesTrackSkipsAMissingSkippableSignerAndKeepsTheDateWindow()
        {
            Setup(6101, true, 6102);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                if (context.Find<UserType>((int)PersonalUserType.SectionManager) == null)
                    context.Add(new UserType { UserTypeCode = (int)PersonalUserType.SectionManager, Name = "Section manager", ArabicName = "Section manager" });
                TestData.Employee(context, 6103);
                TestData.Employee(context, 6104);
                context.Add(new WfTrackDetail { TrackId = 6101, StepNumber = 2, UserTypeId = (int)PersonalUserType.SectionManager, Skippable = true });
                context.Add(new WfTrackDetail { TrackId = 6101, StepNumber = 3, UserTypeId = (int)PersonalUserType.SpecifiedUser, UserId = 6103 });
                context.Find<WfRequestType>(6101).SubmitBeforRequestDate = 7;
                context.Find<WfRequestType>(6101).SubmitAfterRequestDate = 2;
                context.SaveChanges();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                service.LogData = new LogData { UserCode = 6101 };
                // No TrackCode is given, so the service has to find the track from the employee's
                // WfEmployeeTrack link.
                Func<int, DateTime, WfMasterRequest> add = (employee, date) => service.Add(new WfMasterRequestDto { RequestTypeCode = 6101, EmployeeCode = employee, CreatedBy = employee, RequestDate = date, CreationDate = DateTime.Now }, out _);
                // Employee 6104 has no WfEmployeeTrack row, so filing fails.
                Assert.Throws<CustomException>(() => add(6104, DateTime.Today));
                Assert.Throws<CustomException>(() => add(6101, DateTime.Today.AddDays(-8)));
                Assert.Throws<CustomException>(() => add(6101, DateTime.Today.AddDays(5)));
                // The accepted request takes the employee's track. The skippable step is left out,
                // and the step for 6103 becomes step 2 among the signatures.
                var entity = add(6101, DateTime.Today.AddDays(-5));
                scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Commit();
                Assert.Equal(6101, entity.TrackCode);
                // Signatures opens its own scope and can see the rows because Commit has already
                // run.
                var signatures = Signatures(entity.MasterRequestCode, out _);
                Assert.Equal(new[] { (1, 6102), (2, 6103) }, signatures.Select(p => (p.StepNumber, p.UserCode)));
            }
        }

        /// <summary>
        /// A condition and a mandatory position condition are seeded, linked to the request,
        /// committed, and read back. The result carries the condition's name, IsMandatory from the
        /// position condition, and IsSelected set to true.
        /// </summary>
        [Fact]
        public async Task TheConditionsOfARequestAreSavedAndReadWithTheirNames()
        {
            Setup(6111, true, 6112);
            var code = File(6111);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                context.Add(new Condition { ConditionCode = 6111, Name = "Degree", Arabic_Name = "Degree" });
                context.Add(new DAL.Workflow.Entities.BasicData.PositionCondition { PositionConditionCode = 6111, PositionCode = "P6111", ConditionCode = 6111, IsMandatory = true });
                context.SaveChanges();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                // The DTO carries only the condition list, and each item names the request it
                // belongs to.
                await service.SaveMasterRequestsCondition(new WfMasterRequestDto { WfMasterRequestsConditionNaviagtions = new List<MasterRequestsConditionDto> { new MasterRequestsConditionDto { MasterRequestCode = code, PositionConditionCode = 6111 } } });
                scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Commit();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var condition = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>().GetMasterRequestsCondition(code).Single();
                Assert.Equal(("Degree", true, true), (condition.ConditionName, condition.IsMandatory, condition.IsSelected));
            }
        }
    }
}
