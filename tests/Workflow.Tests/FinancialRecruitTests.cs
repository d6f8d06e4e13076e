/*
 * Drives the workflow request services end to end against the shared test database: seed a request
 * type and track, file a request as the employee, sign or refuse it as the signer, then read,
 * edit, search, cancel or remove it. Track lays down the reference data and a one-step track.
 * ManagerFirst, run after Track for the same track, puts a manager step in front of it. Service
 * resolves a service and fills in the acting user's log and mail data. Phases run in separate
 * scopes, so each phase reads only what earlier ones saved. Each test keeps its own code range
 * because the database outlives one test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.BasicData;
using BLL.Workflow._IAppServices.FinancialRequests;
using BLL.Workflow._IAppServices.RecruitRequests;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.RecruitRequests.Dto;
using SharedKernel.Global;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// Being in the same Workflow collection as DataLayerTests keeps these classes from running in
    /// parallel against the one factory.
    /// </summary>
    [Collection("Workflow")]
    public class FinancialRecruitTests
    {
        private readonly WorkflowFactory _factory;

        public FinancialRecruitTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>Employee and signer (employee + user), and a one-step track of the type set for the employee.</summary>
        private void Track(int requestTypeId, int trackId, int employeeCode, int signerCode)
        {
            // All rows here are saved by the single SaveChanges at the end. The track, its detail
            // and the employee-track row are added without checking for an existing row, so each
            // call needs a trackId not used before.
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                TestData.Employee(context, employeeCode);
                TestData.Employee(context, signerCode);
                // Request type ids are reused across tests (26, 17, 19 and 52 each appear twice),
                // so the type is created only on the first call.
                if (context.Find<WfRequestType>(requestTypeId) == null)
                {
                    context.Add(new WfRequestType { RequestTypeId = requestTypeId, RequestTypeName = "Type " + requestTypeId, RequestTypeNameEn = "Type " + requestTypeId, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                }
                // User type 15 is the one named by the track detail below; it is shared by every
                // track and created only once.
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                }
                // Existing template codes are read once before the loop. Rows added inside the
                // loop are not in that list, so Distinct is what stops enum members sharing a
                // value from adding the same code twice.
                var templates = context.Set<EmailTemplate>().Select(p => p.EmailTemplateTypeCode).ToList();
                foreach (int code in Enum.GetValues(typeof(EmailTemplateCodes)).Cast<int>().Distinct().Where(c => !templates.Contains(c)))
                {
                    context.Add(new EmailTemplate { EmailTemplateTypeCode = code, Subject = "Request", Body = "Request" });
                }
                // For each of the six notification types, the Any query checks the database for
                // this request type. Rows added here before SaveChanges are not seen by it, which
                // does no harm because the array holds no repeats.
                foreach (int type in new[] { 1, 2, 3, 29, 30, 31 }.Where(t => !context.Set<MobileNotificationTemplate>().Any(p => p.NotificationType == t && p.RequestTypeCode == requestTypeId)))
                {
                    context.Add(new MobileNotificationTemplate { NotificationType = type, RequestTypeCode = requestTypeId, Title = "Request", Arabic_Title = "Request", Body = "Request", Arabic_Body = "Request" });
                }
                // The track gets one detail: step 1, user type 15, with UserId set to the signer.
                // The tests then expect this signer as the only pending signature.
                context.Add(new WfTrack { TrackId = trackId, TrackName = "Track " + trackId, TrackNameEn = "Track " + trackId, RequestTypeId = requestTypeId, IsOrdered = true });
                context.Add(new WfTrackDetail { TrackId = trackId, StepNumber = 1, UserTypeId = 15, UserId = signerCode });
                // Ties the employee and request type to this track. Most tests file a request with
                // only the type and employee, and expect this track's signer on it.
                context.Add(new WfEmployeeTrack { EmployeeCode = employeeCode, RequestTypeId = requestTypeId, TrackId = trackId });
                context.SaveChanges();
            }
        }

        /// <summary>The manager of the user type signs first, before the track's specified user: the section manager of the employee's section for type 1, the user of that type otherwise.</summary>
        private void ManagerFirst(int trackId, int employeeCode, int userType, int managerCode)
        {
            // Must run after Track for the same trackId and employee. It reads the employee
            // through Find and expects exactly one WfTrackDetail on the track, so a null employee
            // or zero or two details throws.
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                if (context.Find<UserType>(userType) == null)
                {
                    context.Add(new UserType { UserTypeCode = userType, Name = "User type " + userType, ArabicName = "User type " + userType });
                }
                // The department and section share one code built from the track, e.g. trackId
                // 18010 gives "S18010". They are added unconditionally, so ManagerFirst can run
                // only once per track.
                string unit = "S" + trackId;
                context.Add(new Department { DepartmentCode = unit, Name = unit, ArabicName = unit });
                context.Add(new Section { SectionCode = unit, DepartmentCode = unit, Name = unit, ArabicName = unit, ManagerCode = managerCode });
                // Moving the employee into the new section makes managerCode that employee's
                // section manager.
                context.Find<Employee>(employeeCode).SectionCode = unit;
                TestData.Employee(context, managerCode);
                // Find<SecurityUser> expects the user that TestData.Employee seeds for the
                // manager. Find also looks at entities that are added but not yet saved, so the
                // user type can be set either way.
                context.Find<SecurityUser>(managerCode).UserTypeCode = userType;
                // The signer's detail moves from step 1 to step 2 and the new manager detail takes
                // step 1, so the manager signs first.
                context.Set<WfTrackDetail>().Single(p => p.TrackId == trackId).StepNumber = 2;
                context.Add(new WfTrackDetail { TrackId = trackId, StepNumber = 1, UserTypeId = userType, UserId = managerCode });
                context.SaveChanges();
            }
        }

        /// <summary>The service as a controller readies it: log data and mail settings of the acting user.</summary>
        private T Service<T>(IServiceScope scope, int actionBy = 0)
        {
            // WorkflowContext, and any other type that is neither ILogData nor ISendMailData, is
            // returned untouched.
            var service = scope.ServiceProvider.GetRequiredService<T>();
            if (service is ILogData log)
            {
                // actionBy becomes the acting user in the log data; read-only calls leave it at 0.
                // Filing passes the requester, and signing passes the signer.
                log.LogData = HeaderData.CreateLogData("127.0.0.1", actionBy, 0, "test", false);
            }
            if (service is ISendMailData mail)
            {
                mail.SendMailData = HeaderData.SendMailData(false, false);
            }
            return service;
        }

        /// <summary>
        /// Builds a master-request DTO for the given type, created by and for the employee, with no
        /// track code. The generated MasterRequestCode is written into this same DTO on save, and
        /// the tests read it back from there.
        /// </summary>
        private static WfMasterRequestDto Request(int requestTypeId, int employeeCode)
        {
            return new WfMasterRequestDto { RequestTypeCode = requestTypeId, EmployeeCode = employeeCode, CreatedBy = employeeCode, RequestDate = DateTime.Today, CreationDate = DateTime.Now, Notes = "filed" };
        }

        [Fact]
        public async Task NewJobRequestIsFiledWithItsFirstSignatureEditedSearchedAndRemoved()
        {
            // Request type 26 on track 5001, filed by employee 5001 and signed by 5002.
            Track(26, 5001, 5001, 5002);
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<INewJobRequestAppService>(scope);
                var dto = Request(26, 5001);
                dto.NewJobRequestNavigations = new NewJobRequestDto { Name = "Analyst", SectionCode = "S5001" };
                // Saving writes the new key into dto.MasterRequestCode, which every later call
                // here uses.
                await service.SaveNewJobRequest(dto);
                var saved = await service.GetById(dto.MasterRequestCode.Value);
                Assert.Equal("Analyst", saved.NewJobRequestNavigations.Name);
                // The one-step track yields exactly one signature, for 5002 at Turn 0.
                var signature = Assert.Single(saved.WfMasterRequestsSignatures);
                Assert.Equal(5002, signature.UserCode);
                Assert.Equal(0, signature.Turn);

                saved.NewJobRequestNavigations.Name = "Engineer";
                saved.ModifiedBy = 5001;
                saved.ModificationDate = DateTime.Now;
                // Saves the fetched DTO, which still carries its MasterRequestCode, with
                // ModifiedBy and ModificationDate set. The read below finds the new name under the
                // same code.
                await service.SaveNewJobRequest(saved);
                Assert.Equal("Engineer", service.GetWithOutSigById(dto.MasterRequestCode.Value).NewJobRequestNavigations.Name);
                var found = service.GetAll(new RequestSearchDto { SrchEmployeeId = 5001, PagingRequest = new PagingRequest { PageSize = 10 } });
                Assert.Contains(found.Items, p => p.MasterRequestCode == dto.MasterRequestCode);
                // Remove returns a count; the comparison turns any positive count into 1.
                Assert.Equal(1, await service.Remove(dto.MasterRequestCode.Value, 5001) > 0 ? 1 : 0);
            }
        }

        [Fact]
        public async Task LoanRequestIsFiledWithinItsLimitAndApprovedAlongItsTrack()
        {
            Track(17, 5020, 5020, 5021);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                // TotalSalary 1000 and LoanMonthlyPercentageFromSalary 50 set the limit the two
                // filings below probe: half of 1000 is 500.
                context.Find<Employee>(5020).TotalSalary = 1000;
                context.Add(new LoanType { LoanTypeCode = 5020, Name = "Loan", Arabic_Name = "Loan", LoanCategoryCode = 2 });
                context.Add(new LoanTypeDetials { LoanTypeCode = 5020, LoanDependOnCode = 1, LoanMonthlyNumberPerMonth = 1, MaxLoanMonthlyNumberPerYear = 5, MaxNumberForInstallmentsCount = 12, LoanMonthlyPercentageFromSalary = 50, LoanInstallmentsExceedEmployeeContractEnd = true });
                context.SaveChanges();
            }
            var loan = new LoanRequestDto { EmployeeId = 5020, LoanTypeCode = 5020, RequestDate = DateTime.Today, LoanAmount = 600, NumberOfInstallments = 4, RecordAddBy = 5020, RecordAddDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ILoanRequestAppService>(scope, 5020);
                // 600 is expected to be refused and 400 accepted, amounts on either side of 500.
                await Assert.ThrowsAnyAsync<Exception>(() => service.SaveLoanRequest(loan));
                loan.LoanAmount = 400;
                // On success the service writes LoanRequestId back into loan, and the later scopes
                // use it.
                await service.SaveLoanRequest(loan);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var signatures = Service<ILoanRequestSignaturesAppService>(scope, 5021);
                var pending = Assert.Single(await signatures.GetLoanRequestsSignatures(loan.LoanRequestId.Value));
                Assert.Equal(5021, pending.UserId);
                Assert.Equal(0, pending.Approved);
                // A signature by the requester 5020, in place of the pending user 5021, is
                // refused.
                Assert.ThrowsAny<Exception>(() => signatures.SaveSignature(new LoanRequestSignatureDto { LoanRequestSignatureId = pending.LoanRequestSignatureId, LoanRequestId = loan.LoanRequestId.Value, UserId = 5020, Approved = 1, SignatureDate = DateTime.Now }));
                // Approved 3 is refused even from the right user, so the check covers the value
                // and not only the signer.
                Assert.ThrowsAny<Exception>(() => signatures.SaveSignature(new LoanRequestSignatureDto { LoanRequestSignatureId = pending.LoanRequestSignatureId, LoanRequestId = loan.LoanRequestId.Value, UserId = 5021, Approved = 3, SignatureDate = DateTime.Now }));
                // SaveSignature returns 0 for the accepted approval.
                Assert.Equal(0, signatures.SaveSignature(new LoanRequestSignatureDto { LoanRequestSignatureId = pending.LoanRequestSignatureId, LoanRequestId = loan.LoanRequestId.Value, UserId = 5021, Approved = 1, SignatureDate = DateTime.Now }));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ILoanRequestAppService>(scope, 5020);
                // With the only step approved, the loan's DepartmentApproval reads 1 in a fresh
                // scope.
                Assert.Equal(1, service.GetById(loan.LoanRequestId.Value).DepartmentApproval);
                // Once the loan is approved it can no longer be removed. It can be cancelled once,
                // and a second cancel throws.
                Assert.ThrowsAny<Exception>(() => service.Remove(loan.LoanRequestId.Value, 5020));
                service.CancelRequest(loan.LoanRequestId.Value, 5020, DateTime.Now);
                Assert.ThrowsAny<Exception>(() => service.CancelRequest(loan.LoanRequestId.Value, 5020, DateTime.Now));
            }
        }

        [Fact]
        public async Task PromotionRequestIsFiledAndRefusedAlongItsTrack()
        {
            Track(19, 5030, 5030, 5031);
            // The detail list is empty, so this promotion carries no salary lines.
            var promotion = new PromotionRequestDto { EmployeeCode = 5030, EffectDate = DateTime.Today, Comment = "promote", CreatedBy = 5030, CreationDate = DateTime.Now, PromotionRequestDetailNavigation = new System.Collections.Generic.List<PromotionRequestDetailDto>() };
            using (var scope = _factory.Services.CreateScope())
            {
                await Service<IPromotionRequestAppService>(scope, 5030).SavePromotionRequest(promotion);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var signatures = Service<IPromotionRequestSignaturAppService>(scope, 5031);
                var pending = Assert.Single(await signatures.GetPromotionRequestSignatures(promotion.PromotionRequestCode.Value));
                Assert.Equal(5031, pending.UserCode);
                var refusal = new PromotionRequestSignatureDto { PromotionRequestSignatureCode = pending.PromotionRequestSignatureCode, PromotionRequestCode = promotion.PromotionRequestCode.Value, UserCode = 5031, Approved = 2, SignatureComment = "no", SignatureDate = DateTime.Now };
                // Refuses with Approved 2. Saving the same refusal a second time throws.
                signatures.SaveSignature(refusal);
                Assert.ThrowsAny<Exception>(() => signatures.SaveSignature(refusal));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // The refusal shows up as DepartmentApproval 2, read in a fresh scope.
                Assert.Equal(2, Service<IPromotionRequestAppService>(scope).GetById(promotion.PromotionRequestCode.Value).DepartmentApproval);
            }
        }

        [Fact]
        public async Task NewEmployeesRequestIsFiledAndApprovedAlongItsTrack()
        {
            Track(52, 5040, 5040, 5041);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                // Seeds position P5040 so that the request below can name it.
                context.Add(new Position { PositionCode = "P5040", Name = "Clerk", ArabicName = "Clerk" });
                context.SaveChanges();
            }
            var request = new NewEmployeesRequestDto { PositionCode = "P5040", RequiredNumber = 2, RequestDate = DateTime.Today, CreatedBy = 5040, CreationDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                // Filed with 5040 as both CreatedBy and the third argument. The generated code is
                // written into request.NewEmployeesRequestCode.
                Service<INewEmployeesRequestService>(scope, 5040).SaveNewEmployeesRequest(request, 0, 5040);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var signatures = Service<INewEmployeesRequestSignatureService>(scope, 5041);
                var pending = Assert.Single(await signatures.GetNewEmployeesRequestSignature(request.NewEmployeesRequestCode.Value));
                Assert.Equal(5041, pending.UserCode);
                // The requester cannot sign the pending step that belongs to 5041.
                Assert.ThrowsAny<Exception>(() => signatures.SaveSignature(new NewEmployeesRequestSignatureDto { NewEmployeesRequestSignatureCode = pending.NewEmployeesRequestSignatureCode, NewEmployeesRequestCode = request.NewEmployeesRequestCode.Value, UserCode = 5040, Approved = 1, SignatureDate = DateTime.Now }));
                signatures.SaveSignature(new NewEmployeesRequestSignatureDto { NewEmployeesRequestSignatureCode = pending.NewEmployeesRequestSignatureCode, NewEmployeesRequestCode = request.NewEmployeesRequestCode.Value, UserCode = 5041, Approved = 1, SignatureDate = DateTime.Now });
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<INewEmployeesRequestService>(scope);
                Assert.Equal(1, service.GetById(request.NewEmployeesRequestCode.Value).DepartmentApproval);
                // After approval, the request appears in a search by user 5040 with DeptAccepted
                // set.
                Assert.Contains(service.GetAll(new RequestSearchDto { SrchUserId = 5040, DeptAccepted = true, PagingRequest = new PagingRequest { PageSize = 10 } }).Items, p => p.NewEmployeesRequestCode == request.NewEmployeesRequestCode);
            }
        }

        [Fact]
        public async Task SocialCareRequestIsFiledWithinItsTypeAndRemoved()
        {
            Track(65, 5050, 5050, 5051);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                // The employee's level 50 matches the only detail row of the social care type
                // added below.
                context.Find<Employee>(5050).LevelCode = 50;
                var type = new SocialCareType { SocialCareTypeCode = 5050, Name = "Hotel", Arabic_Name = "Hotel" };
                // The detail for level 50 gives DueValue 1000 and MaxInstallmentsCount 3, the
                // figures the filings below are checked against.
                type.SocialCareTypeDetialsNavigation.Add(new SocialCareTypeDetials { LevelCode = 50, DueValue = 1000, EmployeePercentage = 20, MaxInstallmentsCount = 3 });
                context.Add(type);
                context.SaveChanges();
            }
            var dto = Request(65, 5050);
            dto.SocialCareRequestNavigations = new SocialCareRequestDto { SocialCareTypeCode = 5050, StartBookingDate = DateTime.Today.AddDays(5), EndBookingDate = DateTime.Today.AddDays(7), HotelName = "Inn", IndividualsNumber = 2, Cost = 500, LoanInstallments = 4 };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ISocialCareRequestAppService>(scope, 5050);
                // LoanInstallments 4 is above MaxInstallmentsCount 3 and is expected to be
                // refused. The retry with 2 is accepted.
                await Assert.ThrowsAnyAsync<Exception>(() => service.SaveSocialCareRequest(dto));
                dto.SocialCareRequestNavigations.LoanInstallments = 2;
                await service.SaveSocialCareRequest(dto);
                var saved = await service.GetById(dto.MasterRequestCode.Value);
                // The DTO never set DueValue, and it sent a Cost of 500, yet 1000 is read back:
                // the type detail's DueValue for level 50.
                Assert.Equal(1000, saved.SocialCareRequestNavigations.DueValue);
                Assert.Equal(5051, Assert.Single(saved.WfMasterRequestsSignatures).UserCode);
                Assert.Contains((await service.GetAll(new RequestSearchDto { SrchEmployeeId = 5050, PagingRequest = new PagingRequest { PageSize = 10 } })).Items, p => p.MasterRequestCode == dto.MasterRequestCode);
                Assert.True(await service.Remove(dto.MasterRequestCode.Value, 5050) > 0);
            }
        }

        [Fact]
        public async Task TransferRequestIsFiledRefusedToAnotherEditorAndRemoved()
        {
            Track(29, 5060, 5060, 5061);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                context.Add(new Division { DivisionCode = "V5060", Name = "Division", ArabicName = "Division" });
                context.Add(new Department { DepartmentCode = "D5060", DivisionCode = "V5060", Name = "Department", ArabicName = "Department" });
                context.Add(new Section { SectionCode = "S5060", DepartmentCode = "D5060", Name = "Section", ArabicName = "Section" });
                context.Add(new Position { PositionCode = "P5060", Name = "Clerk", ArabicName = "Clerk" });
                // Find needs the key in the byte type of LevelCode, hence the cast; the level is
                // added only if it is absent.
                if (context.Find<Levels>((byte)60) == null)
                {
                    context.Add(new Levels { LevelCode = 60, Name = "Level", Arabic_Name = "Level" });
                }
                // Places the employee in the seeded division, department, section and position
                // before the transfer is filed.
                var employee = context.Find<Employee>(5060);
                employee.DivisionCode = "V5060";
                employee.DepartmentCode = "D5060";
                employee.SectionCode = "S5060";
                employee.PositionCode = "P5060";
                context.SaveChanges();
            }
            var dto = Request(29, 5060);
            dto.TransferRequestNavigations = new TransferRequestDto { CostCenter = "C1", NewCostCenter = "C2", OldLevelCode = 60 };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ITransferRequestFromDepartmentService>(scope, 5060);
                // The second argument is the acting user, here the requester 5060.
                await service.SaveTransferRequestFromDepartment(dto, 5060);
                var saved = service.GetById(dto.MasterRequestCode.Value);
                Assert.Equal("C2", saved.TransferRequestNavigations.NewCostCenter);
                Assert.Equal(5061, Assert.Single(saved.WfMasterRequestsSignatures).UserCode);
                saved.ModifiedBy = 5061;
                // The signer 5061 saving the request as its modifier is refused.
                await Assert.ThrowsAnyAsync<Exception>(() => service.SaveTransferRequestFromDepartment(saved, 5061));
                Assert.Contains(service.GetAll(new RequestSearchDto { SrchEmployeeId = 5060, PagingRequest = new PagingRequest { PageSize = 10 } }).Items, p => p.MasterRequestCode == dto.MasterRequestCode);
                // The requester can still remove the request.
                Assert.True(await service.Remove(dto.MasterRequestCode.Value, 5060) > 0);
            }
        }

        [Fact]
        public async Task FinancialPaymentRequestIsFiledOnItsTrackAndRemoved()
        {
            Track(41, 5070, 5070, 5071);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                context.Add(new FinancialPaymentType { FinancialPaymentTypeCode = 5070, Name = "Invoice", Arabic_Name = "Invoice" });
                context.Add(new WfCostCenter { CostCenterCode = 5070, Name = "Cost 5070", Arabic_Name = "Cost 5070" });
                // Details name the employee's position, section and department.
                context.Add(new Department { DepartmentCode = "P5070", Name = "P5070", ArabicName = "P5070" });
                // 5071 is both this section's manager and the track's signer, the single signature
                // expected below.
                context.Add(new Section { SectionCode = "P5070", Name = "P5070", ArabicName = "P5070", DepartmentCode = "P5070", ManagerCode = 5071 });
                context.Add(new Position { PositionCode = "P5070", Name = "P5070", ArabicName = "P5070" });
                var staff = context.Find<Employee>(5070);
                staff.SectionCode = staff.DepartmentCode = staff.PositionCode = "P5070";
                context.SaveChanges();
            }
            var dto = Request(41, 5070);
            // This request names its track explicitly, the same 5070 that Track assigned to the
            // employee.
            dto.TrackCode = 5070;
            dto.FinancialPaymentRequestNavigations = new FinancialPaymentRequestDto { FinancialPaymentTypeCode = 5070, InvoiceNumber = "INV-1", InvoiceAmount = 250, CostCenterCode = 5070 };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IFinancialPaymentRequestAppService>(scope, 5070);
                await service.SaveFinancialPaymentRequest(dto);
                var saved = await service.GetById(dto.MasterRequestCode.Value);
                Assert.Equal("INV-1", saved.FinancialPaymentRequestNavigations.InvoiceNumber);
                Assert.Equal(5071, Assert.Single(saved.WfMasterRequestsSignatures).UserCode);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IFinancialPaymentRequestAppService>(scope, 5070);
                // Read in a fresh scope, GetDetails turns cost center code 5070 into its seeded
                // name.
                Assert.Equal("Cost 5070", (await service.GetDetails(dto.MasterRequestCode.Value)).FinancialPaymentRequestNavigations.CostCenterName);
                Assert.Contains((await service.GetAll(new RequestSearchDto { SrchEmployeeId = 5070, PagingRequest = new PagingRequest { PageSize = 10 } })).Items, p => p.MasterRequestCode == dto.MasterRequestCode);
                // The signer 5071 may not remove the request; the requester 5070 may.
                await Assert.ThrowsAnyAsync<Exception>(() => service.Remove(dto.MasterRequestCode.Value, 5071));
                Assert.True(await service.Remove(dto.MasterRequestCode.Value, 5070) > 0);
            }
        }

        [Fact]
        public async Task BonusRequestIsFiledAtItsTypesAmountAndRemoved()
        {
            Track(15, 5080, 5080, 5081);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                // The type's Amount of 300 is the figure the two filings below are checked
                // against.
                context.Add(new BonusType { BonusTypeCode = 5080, Name = "Bonus", Arabic_Name = "Bonus", Type = 1, Amount = 300 });
                context.SaveChanges();
            }
            var dto = Request(15, 5080);
            dto.BonusesRequestNavigations = new BonusesRequestDto { BonusTypeCode = 5080, BonusAmount = 400 };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IBonusesRequestAppService>(scope, 5080);
                // 400 differs from the type's 300 and is refused. 300 is accepted and read back
                // unchanged.
                await Assert.ThrowsAnyAsync<Exception>(() => service.SaveBonusesRequest(dto));
                dto.BonusesRequestNavigations.BonusAmount = 300;
                await service.SaveBonusesRequest(dto);
                var saved = await service.GetById(dto.MasterRequestCode.Value);
                Assert.Equal(300, saved.BonusesRequestNavigations.BonusAmount);
                Assert.Equal(5081, Assert.Single(saved.WfMasterRequestsSignatures).UserCode);
                Assert.Contains((await service.GetAll(new RequestSearchDto { SrchEmployeeId = 5080, PagingRequest = new PagingRequest { PageSize = 10 } })).Items, p => p.MasterRequestCode == dto.MasterRequestCode);
                Assert.True(await service.Remove(dto.MasterRequestCode.Value, 5080) > 0);
            }
        }

        [Fact]
        public async Task NewJobRequestDetailsNameThePendingSigner()
        {
            // Request type 26 again, now on track 18001. Track's guards skip the type and
            // templates that already exist.
            Track(26, 18001, 18001, 18002);
            var dto = Request(26, 18001);
            dto.NewJobRequestNavigations = new NewJobRequestDto { Name = "Analyst", SectionCode = "S18001" };
            using (var scope = _factory.Services.CreateScope())
            {
                await Service<INewJobRequestAppService>(scope, 18001).SaveNewJobRequest(dto);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var details = await Service<INewJobRequestAppService>(scope, 18001).GetDetails(dto.MasterRequestCode.Value);
                // The pending signer's name is the one seeded for 18002, in the same "Employee"
                // plus code form that the data-layer test reads.
                Assert.Equal("Employee 18002", details.UserPendingName);
            }
        }

        [Fact]
        public async Task ManagerStepsStayInLoanAndNewEmployeesChains()
        {
            Track(17, 18010, 18010, 18011);
            // Puts section manager 18012 in front of signer 18011 on the loan track.
            ManagerFirst(18010, 18010, (int)PersonalUserType.SectionManager, 18012);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                context.Find<Employee>(18010).TotalSalary = 1000;
                context.Add(new LoanType { LoanTypeCode = 18010, Name = "Loan", Arabic_Name = "Loan", LoanCategoryCode = 2 });
                context.Add(new LoanTypeDetials { LoanTypeCode = 18010, LoanDependOnCode = 1, LoanMonthlyNumberPerMonth = 1, MaxLoanMonthlyNumberPerYear = 5, MaxNumberForInstallmentsCount = 12, LoanMonthlyPercentageFromSalary = 50, LoanInstallmentsExceedEmployeeContractEnd = true });
                context.SaveChanges();
            }
            var loan = new LoanRequestDto { EmployeeId = 18010, LoanTypeCode = 18010, RequestDate = DateTime.Today, LoanAmount = 400, NumberOfInstallments = 4, RecordAddBy = 18010, RecordAddDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                await Service<ILoanRequestAppService>(scope, 18010).SaveLoanRequest(loan);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var chain = await Service<ILoanRequestSignaturesAppService>(scope, 18012).GetLoanRequestsSignatures(loan.LoanRequestId.Value);
                // Ordered by Turn, the manager holds Turn 0 and the track's specified user holds
                // Turn 2, so both steps stay in the loan chain.
                Assert.Equal(new[] { (18012, 0), (18011, 2) }, chain.OrderBy(p => p.Turn).Select(p => (p.UserId, p.Turn)));
            }

            Track(52, 18015, 18015, 18016);
            // Here the manager step uses the FCManager user type, with manager 18017 in front of
            // signer 18016.
            ManagerFirst(18015, 18015, (int)PersonalUserType.FCManager, 18017);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                context.Add(new Position { PositionCode = "P18015", Name = "Clerk", ArabicName = "Clerk" });
                context.SaveChanges();
            }
            var request = new NewEmployeesRequestDto { PositionCode = "P18015", RequiredNumber = 1, RequestDate = DateTime.Today, CreatedBy = 18015, CreationDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<INewEmployeesRequestService>(scope, 18015).SaveNewEmployeesRequest(request, 0, 18015);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var chain = (await Service<INewEmployeesRequestSignatureService>(scope, 18017).GetNewEmployeesRequestSignature(request.NewEmployeesRequestCode.Value)).OrderBy(p => p.StepNumber).ToList();
                // Ordered by StepNumber, the manager 18017 comes before the signer 18016.
                Assert.Equal(new[] { 18017, 18016 }, chain.Select(p => p.UserCode));
            }
        }

        [Fact]
        public async Task PromotionRequestDetailsReadAndAnEditSavesItsSalaryLines()
        {
            Track(19, 18020, 18020, 18021);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                context.Add(new PromotionReasons { PromotionReasonCode = 18020, Name = "Merit", Arabic_Name = "Merit" });
                // Each name seeded here is one that the details call below must resolve from a
                // code on the request.
                context.Add(new Location { LocationCode = 180, Name = "Head office", ArabicName = "Head office" });
                context.Add(new Levels { LevelCode = 180, Name = "Senior", Arabic_Name = "Senior" });
                context.Add(new Basis { BandCode = 18020, Name = "Basic salary", Arabic_Name = "Basic salary" });
                context.Add(new Department { DepartmentCode = "D18020", Name = "Department", ArabicName = "Department" });
                context.Add(new Section { SectionCode = "S18020", DepartmentCode = "D18020", Name = "Sales", ArabicName = "Sales" });
                context.Add(new Position { PositionCode = "P18020", Name = "Lead", ArabicName = "Lead" });
                var employee = context.Find<Employee>(18020);
                employee.LocationCode = 180;
                employee.LevelCode = 180;
                employee.DepartmentCode = "D18020";
                employee.SectionCode = "S18020";
                employee.PositionCode = "P18020";
                context.SaveChanges();
            }
            // One salary line for band 18020, raising 4000 to 4600. HRApproval 0 is read back
            // below as a status name.
            var promotion = new PromotionRequestDto { EmployeeCode = 18020, EffectDate = DateTime.Today, PromotionReasonCode = 18020, LocationCode = 180, LevelCode = 180, SectionCode = "S18020", PositionCode = "P18020", HRApproval = 0, CreatedBy = 18020, CreationDate = DateTime.Now, PromotionRequestDetailNavigation = new System.Collections.Generic.List<PromotionRequestDetailDto> { new PromotionRequestDetailDto { BandCode = 18020, OldAmount = 4000, NewAmount = 4600 } } };
            using (var scope = _factory.Services.CreateScope())
            {
                await Service<IPromotionRequestAppService>(scope, 18020).SavePromotionRequest(promotion);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var details = Service<IPromotionRequestAppService>(scope, 18020).GetDetails(promotion.PromotionRequestCode.Value);
                Assert.Equal("Merit", details.PromotionReasonName);
                Assert.Equal("Head office", details.LocationName);
                Assert.Equal("Senior", details.LevelName);
                Assert.Equal("Sales", details.SectionName);
                Assert.Equal("Lead", details.PositionName);
                // "Status 0" is the name expected for status code 0 among the statuses seeded
                // through TestData.Statuses.
                Assert.Equal("Status 0", details.HRApprovalName);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IPromotionRequestAppService>(scope, 18020);
                var saved = service.GetById(promotion.PromotionRequestCode.Value);
                // Changes the request's only salary line from 4600 to 4700 and saves it as a
                // modification. A fresh scope then reads 4700 back.
                saved.PromotionRequestDetailNavigation.Single().NewAmount = 4700;
                saved.ModifiedBy = 18020;
                saved.ModificationDate = DateTime.Now;
                await service.SavePromotionRequest(saved);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                Assert.Equal(4700, Service<IPromotionRequestAppService>(scope).GetById(promotion.PromotionRequestCode.Value).PromotionRequestDetailNavigation.Single().NewAmount);
            }
        }

        [Fact]
        public void BasicDataServicesListAddEditAndCountVacancies()
        {
            var type = new ScholarshipTypeDto { Name = "Master", Arabic_Name = "M" };
            using (var scope = _factory.Services.CreateScope())
            {
                // Save writes the generated ScholarshipTypeCode into type, which the edit below
                // uses.
                Service<IScholarshipTypeAppService>(scope).Save(type);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var types = Service<IScholarshipTypeAppService>(scope);
                // Passing the existing code as the second argument edits that row; GetById then
                // returns the new name.
                types.Save(new ScholarshipTypeDto { Name = "Doctorate", Arabic_Name = "D" }, type.ScholarshipTypeCode);
                Assert.Equal("Doctorate", types.GetById(type.ScholarshipTypeCode).Name);
                Assert.Contains(types.GetAll(), p => p.ScholarshipTypeCode == type.ScholarshipTypeCode);
                types.Remove(type.ScholarshipTypeCode);
                // After Remove, GetById throws for the removed code.
                Assert.ThrowsAny<Exception>(() => types.GetById(type.ScholarshipTypeCode));

                var context = Service<WorkflowContext>(scope);
                context.Add(new Budget { SectionCode = "S5010", PositionCode = "P5010", Budget1 = 10, Actual = 7 });
                context.SaveChanges();
                var budget = Service<IBudgetService>(scope).GetPostionBudgetDetails("P5010", "S5010", 5010);
                Assert.Equal(10, budget.Budget1);
                // Expected 3, which is Budget1 10 less Actual 7.
                Assert.Equal(3, budget.VacanciesCount);
            }
        }
    }
}
