/*
 * Integration tests of the administrative request services, run on the host built by
 * WorkflowFactory. Each test seeds its own rows through a fresh DI scope. Setup builds an
 * employee, a signer, a one-step track and the employee's track row from numbers derived from n,
 * and SpecifiedStep adds a second step. Lookup, Template, Notices, OverTimeSettings and Config add
 * the rows the services read. Services come from Service, which sets the header data a controller
 * would. Filing, editing, signing and reading each run in a new scope, so every phase reads
 * committed rows through a new context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DALTATO.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using SharedKernel.Global;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// The Workflow collection supplies the shared WorkflowFactory; rows stay in the database
    /// between tests, which is why each test uses its own numbers.
    /// </summary>
    [Collection("Workflow")]
    public class AdministrativeRequestsTests
    {
        private readonly WorkflowFactory _factory;

        public AdministrativeRequestsTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>Employee 3000+10n, signer 3001+10n (user type 15 on step 1), track 3000+n of the type.</summary>
        private (int Employee, int Signer, int Track) Setup(int n, int requestType, int userType = 15, int track = 0)
        {
            // n 3 gives employee 3030, signer 3031 and, when track is 0, track 3003; n 1300 gives
            // employee 16000 and signer 16001.
            int employee = 3000 + 10 * n, signer = employee + 1;
            // Tests with a large n pass their own track id instead of 3000 + n.
            track = track == 0 ? 3000 + n : track;
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                // Request and user type rows may already exist from another test, so they are
                // added only when missing. The unit, employees and track below are added
                // unconditionally and would clash on SaveChanges if two tests used the same n.
                if (context.Find<WfRequestType>(requestType) == null)
                {
                    context.Add(new WfRequestType { RequestTypeId = requestType, RequestTypeName = "Type " + requestType, RequestTypeNameEn = "Type " + requestType, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                }
                if (context.Find<UserType>(userType) == null)
                {
                    context.Add(new UserType { UserTypeCode = userType, Name = "User type " + userType, ArabicName = "User type " + userType });
                }
                // The department, section and position share one code per n, and the signer is
                // made manager of that section.
                string unit = "H2-" + n;
                context.Add(new Department { DepartmentCode = unit, Name = unit, ArabicName = unit });
                context.Add(new Section { SectionCode = unit, Name = unit, ArabicName = unit, DepartmentCode = unit, ManagerCode = signer });
                context.Add(new Position { PositionCode = unit, Name = unit, ArabicName = unit });
                // Only the filing employee is put in the unit's department and position; the
                // signer is added as a plain employee.
                var staff = TestData.Employee(context, employee, unit);
                staff.DepartmentCode = unit;
                staff.PositionCode = unit;
                TestData.Employee(context, signer);
                // The track is ordered and its single step names the signer by UserId under the
                // given user type.
                context.Add(new WfTrack { TrackId = track, TrackName = "Track " + track, TrackNameEn = "Track " + track, RequestTypeId = requestType, IsOrdered = true });
                context.Add(new WfTrackDetail { TrackId = track, StepNumber = 1, UserTypeId = userType, UserId = signer });
                // This row links the employee to the track for the request type, so track lookups
                // such as CheckEmployeeTrack find it.
                context.Add(new WfEmployeeTrack { EmployeeCode = employee, RequestTypeId = requestType, TrackId = track });
                // One SaveChanges adds all the seeded rows together.
                context.SaveChanges();
            }
            return (employee, signer, track);
        }

        /// <summary>A second step on the track: a specified user (type 15), employee and user employee + 2.</summary>
        private int SpecifiedStep(int employee, int track)
        {
            // Employee 16000 gives user 16002, one past the step-1 signer that Setup made.
            int user = employee + 2;
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // User type 15 may be missing when Setup ran with another user type.
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "User type 15", ArabicName = "User type 15" });
                }
                TestData.Employee(context, user);
                context.Add(new WfTrackDetail { TrackId = track, StepNumber = 2, UserTypeId = 15, UserId = user });
                context.SaveChanges();
            }
            return user;
        }

        /// <summary>The user's signatures waiting on pending requests.</summary>
        private static RequestSearchDto Inbox(int user)
        {
            // Only pending requests awaiting the user's signature are searched, one page of ten.
            return new RequestSearchDto { SrchUserId = user, DeptPending = true, SignaturePending = true, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageSize = 10 } };
        }

        /// <summary>A lookup row the request points at, added when missing.</summary>
        private void Lookup<T>(object key, T row) where T : class
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // The key is checked first, so tests sharing a lookup code add the row once; the
                // row's own key must equal key.
                if (context.Find<T>(key) == null)
                {
                    context.Add(row);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>A plain mail template of the type, added when the type has none.</summary>
        private void Template(int typeCode)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Checked by template type only; an existing template of the type is kept as it
                // is.
                if (!context.Set<EmailTemplate>().Any(p => p.EmailTemplateTypeCode == typeCode))
                {
                    context.Add(new EmailTemplate { EmailTemplateTypeCode = typeCode, Subject = "Request", Body = "Request" });
                    context.SaveChanges();
                }
            }
        }

        /// <summary>Plain push templates of the request type, added when missing.</summary>
        private void Notices(int requestType, params int[] notificationTypes)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Each push type is checked on its own, and types that already have a template for
                // this request type are skipped; Notices(13, 45, 46, 47) adds at most three rows.
                foreach (var type in notificationTypes.Where(t => !context.Set<MobileNotificationTemplate>().Any(p => p.NotificationType == t && p.RequestTypeCode == requestType)))
                {
                    context.Add(new MobileNotificationTemplate { NotificationType = type, RequestTypeCode = requestType, Title = "Request", Arabic_Title = "Request", Body = "Request", Arabic_Body = "Request" });
                }
                context.SaveChanges();
            }
        }

        /// <summary>Files a request of the type through the service and checks its first signature.</summary>
        private (int Code, int Employee, int Signer) File(int n, int requestType, Action<WfMasterRequestDto> fill, Action<IServiceScope, WfMasterRequestDto> add)
        {
            // Setup with the default user type 15 and track 3000 + n.
            var (employee, signer, track) = Setup(n, requestType);
            var dto = Request(requestType, employee, track);
            // fill runs before the service call, so it can also seed rows that need the employee
            // code, as the residence test does.
            fill(dto);
            using (var scope = _factory.Services.CreateScope())
            {
                // The service and its context live only for this call; a service that saves
                // asynchronously must be waited on inside add.
                add(scope, dto);
            }
            // The service is expected to write the new code into the DTO; the one-step track
            // leaves a single signature, pending (Approved 0) for the signer.
            var signature = Signatures(dto.MasterRequestCode.Value).Single();
            Assert.Equal(signer, signature.UserCode);
            Assert.Equal(0, signature.Approved);
            return (dto.MasterRequestCode.Value, employee, signer);
        }

        private static WfMasterRequestDto Request(int requestType, int employee, int track)
        {
            // Tests that file a second request of the same type shift its RequestDate so it
            // differs from the first.
            return new WfMasterRequestDto { RequestTypeCode = requestType, TrackCode = track, EmployeeCode = employee, CreatedBy = employee, RequestDate = DateTime.Today, CreationDate = DateTime.Now };
        }

        private static RequestSearchDto Search(int employee)
        {
            // Pending, accepted and refused requests are all included, so a request is found in
            // any state.
            return new RequestSearchDto { SrchEmployeeId = employee, SrchUserId = employee, DeptPending = true, DeptAccepted = true, DeptRefused = true, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageSize = 10 } };
        }

        /// <summary>The service under its interface, with the header data a controller would give it.</summary>
        private static T Service<T>(IServiceScope scope, int actionBy = 0) where T : class
        {
            // Resolved by interface, as registered by AddAppServices; the cast to ILogData below
            // throws if a service does not implement it.
            var service = scope.ServiceProvider.GetRequiredService<T>();
            ((BLL.Workflow._IAppServices.ILogData)service).LogData = HeaderData.CreateLogData("127.0.0.1", actionBy, 0, "test", false);
            // Only services that also implement ISendMailData get mail data.
            if (service is BLL.Workflow._IAppServices.ISendMailData mail)
            {
                mail.SendMailData = HeaderData.SendMailData(false, false);
            }
            return service;
        }

        private List<WfMasterRequestsSignature> Signatures(int masterRequestCode)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                // Ordered by step, so the list follows the track's steps.
                return scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<WfMasterRequestsSignature>().Where(p => p.MasterRequestCode == masterRequestCode).OrderBy(p => p.StepNumber).ToList();
            }
        }

        [Fact]
        public void BackToWorkRequestIsFiledReadEditedSearchedAndRemoved()
        {
            // n 1 with request type 39.
            var (employee, signer, track) = Setup(1, 39);
            var dto = Request(39, employee, track);
            dto.BackToWorkRequest = new BackToWorkRequestDto { BackToWorkDate = DateTime.Today };
            using (var scope = _factory.Services.CreateScope())
            {
                // This Add reports the mails it sends; with one step, the only recipient is the
                // signer.
                Service<IBackToWorkRequestAppService>(scope).Add(dto, out var mails);
                Assert.Equal(signer, mails.Single().UserId);
            }
            var code = dto.MasterRequestCode.Value;
            Assert.Equal(signer, Signatures(code).Single().UserCode);
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IBackToWorkRequestAppService>(scope);
                var read = service.GetById(code);
                Assert.Equal(DateTime.Today, read.BackToWorkRequest.BackToWorkDate);
                Assert.NotNull(service.GetDetails(code));
                Assert.NotNull(service.GetWithOutSigById(code));
                Assert.Contains(service.GetAll(Search(employee)).Items, p => p.MasterRequestCode == code);
            }
            // The same DTO, now holding the new code, is sent back with ModifiedBy set and a date
            // one day later.
            dto.ModifiedBy = employee;
            dto.BackToWorkRequest.BackToWorkDate = DateTime.Today.AddDays(1);
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IBackToWorkRequestAppService>(scope).Edit(dto, out _);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IBackToWorkRequestAppService>(scope);
                Assert.Equal(DateTime.Today.AddDays(1), service.GetById(code).BackToWorkRequest.BackToWorkDate);
                // Removal by the signer must raise ConflictException; ThrowsAsync returns a task,
                // so Wait makes the assertion finish before the scope is disposed.
                Assert.ThrowsAsync<ConflictException>(() => service.Remove(code, signer)).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IBackToWorkRequestAppService>(scope);
                // Removal by the filer returns a count above zero, after which GetById throws
                // NotExistException instead of returning null.
                Assert.True(service.Remove(code, employee).Result > 0);
                Assert.Throws<NotExistException>(() => service.GetById(code));
            }
        }
    
        [Fact]
        public void MaintenanceRequestIsFiledAndReadBack()
        {
            // The maintenance type must exist before filing, since the details read its name.
            Lookup(3003, new DAL.Workflow.Entities.BasicData.MaintenanceType { MaintenanceTypeCode = 3003, Name = "Plumbing", Arabic_Name = "Plumbing" });
            // n 3 and request type 3.
            var filed = File(3, 3, d => d.MaintenancesRequestNavigations = new MaintenancesRequestDto { MaintenanceTypeCode = 3003 }, (s, d) => Service<IMaintenanceRequestAppService>(s).Add(d));
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IMaintenanceRequestAppService>(scope);
                Assert.Equal(3003, service.GetById(filed.Code).MaintenancesRequestNavigations.MaintenanceTypeCode);
                // GetDetails loads the maintenance type navigation, so its name is available.
                Assert.Equal("Plumbing", service.GetDetails(filed.Code).MaintenancesRequestNavigations.WFMaintenanceTypeCodeNavigation.Name);
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
            }
        }

        [Fact]
        public void MedicalInquiryRequestIsFiledAndReadBack()
        {
            // A range of two days, checked through its end date.
            var filed = File(4, 4, d => d.MedicalInquiryRequest = new MedicalInquiryRequestDto { FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(2) }, (s, d) => Service<IMedicalInquiryRequestAppService>(s).Add(d));
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IMedicalInquiryRequestAppService>(scope);
                Assert.Equal(DateTime.Today.AddDays(2), service.GetById(filed.Code).MedicalInquiryRequest.ToDate);
                Assert.NotNull(service.GetDetails(filed.Code));
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
            }
        }

        [Fact]
        public void PrintBusinessCardRequestIsFiledAndReadBack()
        {
            // n 5 and request type 36.
            var filed = File(5, 36, d => d.PrintBusinessCardRequest = new PrintBusinessCardRequestDto { CardLanguageCode = 1, Quantity = 100 }, (s, d) => Service<IPrintBusinessCardRequestAppService>(s).Add(d));
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IPrintBusinessCardRequestAppService>(scope);
                Assert.Equal(100, service.GetById(filed.Code).PrintBusinessCardRequest.Quantity);
                Assert.NotNull(service.GetDetails(filed.Code));
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
            }
        }

        [Fact]
        public void VehicleRequestIsFiledAndReadBack()
        {
            // Direction and vehicle type share code 3006 but are in different tables, so each
            // Lookup adds its own row.
            Lookup(3006, new DAL.Workflow.Entities.BasicData.Direction { DirectionCode = 3006 });
            Lookup(3006, new DAL.Workflow.Entities.BasicData.VehicleType { VehicleTypeCode = 3006 });
            // A two-hour slot, 08:00 to 10:00, checked through its end time.
            var filed = File(6, 8, d => d.VehiclesRequestNavigations = new VehiclesRequestDto { DirectionCode = 3006, VehicleTypeCode = 3006, RequestFromTime = TimeSpan.FromHours(8), RequestToTime = TimeSpan.FromHours(10) }, (s, d) => Service<IVehicleRequestAppService>(s).Add(d));
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IVehicleRequestAppService>(scope);
                Assert.Equal(TimeSpan.FromHours(10), service.GetById(filed.Code).VehiclesRequestNavigations.RequestToTime);
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
            }
        }

        [Fact]
        public void HousingEmployeeRequestIsFiledAndReadBack()
        {
            // This service saves asynchronously, so Wait inside add makes the code available
            // before File reads it.
            var filed = File(7, 49, d => d.HousingEmployeeRequestNavigations = new HousingEmployeeRequestDto { HousingDate = DateTime.Today, BuildingCode = "B1", RoomTypeCode = "R1", RoomNumber = "101" }, (s, d) => Service<IHousingEmployeeRequestAppService>(s).SaveHousingEmployeeRequest(d).Wait());
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IHousingEmployeeRequestAppService>(scope);
                Assert.Equal("101", service.GetById(filed.Code).Result.HousingEmployeeRequestNavigations.RoomNumber);
                // A request just filed has no completed signature.
                Assert.False(service.CheckHaveAnySignatureDoneAndNotCanceled(filed.Code));
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
            }
        }

        [Fact]
        public void IntroductionletterRequestIsFiledAndReadBack()
        {
            Lookup(3008, new DAL.Workflow.Entities.BasicData.LetterType { LetterTypeCode = 3008, Name = "Letter" });
            // n 8 and request type 20.
            var filed = File(8, 20, d => d.IntroductionletterRequest = new IntroductionletterRequestDto { LetterTypeCode = 3008 }, (s, d) => Service<IIntroductionletterRequestAppService>(s).SaveIntroductionletterRequest(d).Wait());
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IIntroductionletterRequestAppService>(scope);
                Assert.Equal(3008, service.GetById(filed.Code).Result.IntroductionletterRequest.LetterTypeCode);
                Assert.NotNull(service.GetDetails(filed.Code).Result);
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
            }
        }

        [Fact]
        public void MedicalInsuranceRequestIsFiledEditedKeepingAFamilyMemberAndADuplicateRefused()
        {
            // Status codes 1 and 3 are fixed values, so Lookup adds each only once across tests.
            Lookup(1, new DAL.Workflow.Entities.AdministrativeRequests.MedicalInsuranceRequestStatus { MedicalInsuranceRequestStatusCode = 1, Name = "Himself", Arabic_Name = "Himself" });
            Lookup(3, new DAL.Workflow.Entities.AdministrativeRequests.MedicalInsuranceRequestStatus { MedicalInsuranceRequestStatusCode = 3, Name = "Himself and family", Arabic_Name = "Himself and family" });
            // Filed with status 3 and two family members, A and B.
            var filed = File(9, 54, d => d.MedicalInsuranceRequest = new MedicalInsuranceRequestDto { MedicalInsuranceRequestStatusCode = 3, MedicalInsuranceRequestFamilyMembers = new List<MedicalInsuranceRequestFamilyMemberDto> { new MedicalInsuranceRequestFamilyMemberDto { IdNumber = "A" }, new MedicalInsuranceRequestFamilyMemberDto { IdNumber = "B" } } }, (s, d) => Service<IMedicalInsuranceRequestAppService>(s).Add(d, out _));
            using (var scope = _factory.Services.CreateScope())
            {
                var edit = Service<IMedicalInsuranceRequestAppService>(scope).GetById(filed.Code).Result;
                edit.ModifiedBy = filed.Employee;
                // The edit replaces the list with A and C: A is kept, B dropped and C added.
                edit.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers = new List<MedicalInsuranceRequestFamilyMemberDto> { new MedicalInsuranceRequestFamilyMemberDto { IdNumber = "A" }, new MedicalInsuranceRequestFamilyMemberDto { IdNumber = "C" } };
                // The edit runs with the filing employee as actionBy.
                Service<IMedicalInsuranceRequestAppService>(scope, filed.Employee).Edit(edit, out _);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IMedicalInsuranceRequestAppService>(scope);
                // Sorted before comparing, so the check does not depend on the order rows come
                // back in.
                Assert.Equal(new[] { "A", "C" }, service.GetById(filed.Code).Result.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Select(p => p.IdNumber).OrderBy(p => p));
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
                // Track 3009 is the one Setup made for n 9; a second request of the type by the
                // same employee, a day later and with another status, must be refused while the
                // first is pending.
                var again = Request(54, filed.Employee, 3009);
                again.RequestDate = DateTime.Today.AddDays(1);
                again.MedicalInsuranceRequest = new MedicalInsuranceRequestDto { MedicalInsuranceRequestStatusCode = 1 };
                Assert.Throws<CustomException>(() => service.Add(again, out _));
            }
        }

        [Fact]
        public void ChangeEmployeeDataRequestIsFiledAndReadBack()
        {
            Lookup(3010, new DAL.Workflow.Entities.AdministrativeRequests.EmployeeDataType { EmployeeDataTypeCode = 3010, Name = "Mobile", Arabic_Name = "Mobile", ColumnName = "Mobile" });
            // n 10 and request type 35, with one changed field going from "1" to "2".
            var filed = File(10, 35, d => d.ChangeEmployeeDataRequest = new List<ChangeEmployeeDataRequestDto> { new ChangeEmployeeDataRequestDto { EmployeeDataTypeCode = 3010, OldValue = "1", NewValue = "2" } }, (s, d) => Service<IChangeEmployeeDataRequestAppService>(s).Add(d, out _));
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IChangeEmployeeDataRequestAppService>(scope);
                Assert.Equal("2", service.GetById(filed.Code).Result.ChangeEmployeeDataRequest.Single().NewValue);
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
            }
        }
    
        [Fact]
        public void ResidenceRequestTakesTheTrackOfItsTypeAndNeedsAPaymentNumber()
        {
            Lookup(3011, new DAL.Workflow.Entities.BasicData.ResidenceType { ResidenceTypeCode = 3011, Name = "Renewal", Arabic_Name = "Renewal" });
            var filed = File(11, 37, d =>
            {
                // TrackCode 0 leaves the choice of track to the service; the row added below maps
                // residence type 3011 to track 3011, the one Setup made for n 11.
                d.TrackCode = 0;
                d.ResidenceRequestNavigations = new ResidenceRequestDto { ResidenceTypeCode = 3011, PaymentNo = "P1" };
                using (var scope = _factory.Services.CreateScope())
                {
                    var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                    // d.EmployeeCode is the employee Setup created, filled in by Request.
                    context.Add(new WfOtherEmployeeTrack { EmployeeCode = d.EmployeeCode.Value, RequestTypeId = 37, OtherCode = 3011, TrackId = 3011 });
                    context.SaveChanges();
                }
            }, (s, d) => Service<IResidenceRequestAppService>(s).Add(d).Wait());
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IResidenceRequestAppService>(scope);
                Assert.Equal("P1", service.GetById(filed.Code).Result.ResidenceRequestNavigations.PaymentNo);
                // The pending user's name is expected to be "Employee " followed by the signer's
                // code.
                Assert.Equal("Employee " + filed.Signer, service.GetDetails(filed.Code).Result.UserPendingName);
                Assert.Contains(service.GetAll(Search(filed.Employee)).Items, p => p.MasterRequestCode == filed.Code);
                var unpaid = Request(37, filed.Employee, 3011);
                unpaid.RequestDate = DateTime.Today.AddDays(1);
                unpaid.ResidenceRequestNavigations = new ResidenceRequestDto { ResidenceTypeCode = 3011 };
                // The same request without a PaymentNo, a day later, must be refused.
                Assert.ThrowsAsync<CustomException>(() => service.Add(unpaid)).Wait();
            }
        }

        [Fact]
        public void SectionAndDepartmentRequestsAreFiledAndReadBack()
        {
            // Two requests in one test, with n 12 and 13, each filed with an empty DTO of its
            // type.
            var changed = File(12, 2, d => d.ChangeSectionDepartRequest = new ChangeSectionDepartRequestDto(), (s, d) => Service<IChangeSectionDepartRequestAppService>(s).Add(d, out _));
            var added = File(13, 43, d => d.NewSectionDepartRequest = new NewSectionDepartRequestDto(), (s, d) => Service<INewSectionDepartRequestAppService>(s).Add(d, out _));
            using (var scope = _factory.Services.CreateScope())
            {
                Assert.NotNull(Service<IChangeSectionDepartRequestAppService>(scope).GetById(changed.Code).ChangeSectionDepartRequest);
                Assert.NotNull(Service<INewSectionDepartRequestAppService>(scope).GetById(added.Code).NewSectionDepartRequest);
            }
        }
    
        [Fact]
        public void PenaltyRequestIsFiledAndSignedAlongItsTrack()
        {
            var (employee, signer, track) = Setup(14, 13);
            // Mail template type 2 and push types 45 to 47 of request type 13 are added before
            // filing.
            Template(2);
            Notices(13, 45, 46, 47);
            // PenaltyCode is a short, so the key is passed as short; Find throws when the key's
            // type does not match.
            Lookup((short)3014, new DAL.Workflow.Entities.BasicData.PenaltiesList { PenaltyCode = 3014, Name = "Late", Arabic_Name = "Late", AmountValue = 1 });
            var dto = new PenaltyRequestDto { EmployeeCode = employee, PenaltyCode = 3014, PenaltyDate = DateTime.Today, TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, DiscountByDay = 1 };
            using (var scope = _factory.Services.CreateScope())
            {
                // Filed as the employee; the new code comes back in PenaltyRequestCode.
                Service<IPenaltyRequestAppService>(scope, employee).SavePenaltyRequest(dto);
            }
            var code = dto.PenaltyRequestCode.Value;
            DAL.Workflow.Entities.AdministrativeRequests.PenaltyRequestSignature signature;
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IPenaltyRequestAppService>(scope);
                Assert.Equal(3014, service.GetById(code).PenaltyCode);
                Assert.Contains(service.GetAll(Search(employee)).Items, p => p.PenaltyRequestCode == code);
                // The signature row is read straight from the context to get its code for signing.
                signature = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.PenaltyRequestSignature>().Single(p => p.PenaltyRequestCode == code);
                Assert.Equal(signer, signature.UserCode);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var signing = Service<IPenaltyRequestSignaturesAppService>(scope, employee);
                var sign = new PenaltyRequestSignatureDto { PenaltyRequestSignatureCode = signature.PenaltyRequestSignatureCode, PenaltyRequestCode = code, UserCode = employee, Approved = 1, SignatureDate = DateTime.Now };
                // A signature by a user other than the step's user is refused.
                Assert.Throws<CustomException>(() => signing.SaveSignature(sign));
                sign.UserCode = signer;
                // The same DTO, now carrying the step's user, is accepted.
                signing.SaveSignature(sign);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // Approving the only step sets DepartmentApproval to 1.
                Assert.Equal(1, Service<IPenaltyRequestAppService>(scope).GetById(code).DepartmentApproval);
                // Signing an already signed step again must be refused.
                Assert.Throws<CustomException>(() => Service<IPenaltyRequestSignaturesAppService>(scope).SaveSignature(new PenaltyRequestSignatureDto { PenaltyRequestSignatureCode = signature.PenaltyRequestSignatureCode, PenaltyRequestCode = code, UserCode = signer, Approved = 1 }));
            }
        }
    
        [Fact]
        public void PenaltyRequestIsEditedAndWaitsForEachStepOfItsTrackAndADuplicateIsRefused()
        {
            // n 1300 gives employee 16000 and manager 16001, user type 1 on step 1, track 16000.
            var (employee, manager, track) = Setup(1300, 13, 1, 16000);
            // Step 2 goes to user 16002.
            var specified = SpecifiedStep(employee, track);
            Template(2);
            Notices(13, 45, 46, 47);
            Lookup((short)16000, new DAL.Workflow.Entities.BasicData.PenaltiesList { PenaltyCode = 16000, Name = "Absence", Arabic_Name = "Absence", AmountValue = 1 });
            var dto = new PenaltyRequestDto { EmployeeCode = employee, PenaltyCode = 16000, PenaltyDate = DateTime.Today, TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, DiscountByDay = 1 };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IPenaltyRequestAppService>(scope, employee).SavePenaltyRequest(dto);
            }
            var code = dto.PenaltyRequestCode.Value;
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IPenaltyRequestAppService>(scope, employee);
                var edit = service.GetById(code);
                edit.ModifiedBy = employee;
                edit.Comment = "Edited";
                // Sent back with ModifiedBy set, so the saved comment changes.
                service.SavePenaltyRequest(edit);
            }
            List<DAL.Workflow.Entities.AdministrativeRequests.PenaltyRequestSignature> signatures;
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IPenaltyRequestAppService>(scope, employee);
                Assert.Equal("Edited", service.GetDetails(code).Comment);
                // Same employee, penalty and date as the first, so it must be refused as a
                // duplicate.
                var again = new PenaltyRequestDto { EmployeeCode = employee, PenaltyCode = 16000, PenaltyDate = DateTime.Today, TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, DiscountByDay = 1 };
                Assert.Throws<CustomException>(() => service.SavePenaltyRequest(again));
                // The manager's inbox holds the request, since step 1 is pending.
                Assert.Contains(Service<IPenaltyRequestSignaturesAppService>(scope).GetRequestSignaturesByUser(Inbox(manager)).Items, p => p.PenaltyRequestCode == code);
                signatures = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.PenaltyRequestSignature>().Where(p => p.PenaltyRequestCode == code).OrderBy(p => p.StepNumber).ToList();
                // Step 1 goes to the manager and step 2 to the specified user.
                Assert.Equal(new[] { manager, specified }, signatures.Select(p => p.UserCode));
            }
            // Signed in step order; before each signature the request is still unapproved, so
            // approval waits for the last step.
            foreach (var signature in signatures)
            {
                using (var scope = _factory.Services.CreateScope())
                {
                    Assert.Equal(0, Service<IPenaltyRequestAppService>(scope).GetById(code).DepartmentApproval);
                    Service<IPenaltyRequestSignaturesAppService>(scope, signature.UserCode).SaveSignature(new PenaltyRequestSignatureDto { PenaltyRequestSignatureCode = signature.PenaltyRequestSignatureCode, PenaltyRequestCode = code, UserCode = signature.UserCode, Approved = 1, SignatureDate = DateTime.Now });
                }
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // After both steps are approved, DepartmentApproval is 1.
                Assert.Equal(1, Service<IPenaltyRequestAppService>(scope).GetById(code).DepartmentApproval);
            }
        }
    
        [Fact]
        public void PenaltyAndResignationChainsKeepTheirEmployeeAndRequesterSteps()
        {
            // With user type 0 on step 1, the expected first penalty signer is the employee, not
            // the user Setup put on the step.
            var (employee, _, track) = Setup(1307, 13, 0, 16007);
            var specified = SpecifiedStep(employee, track);
            Template(2);
            Notices(13, 45, 46, 47);
            Lookup((short)16000, new DAL.Workflow.Entities.BasicData.PenaltiesList { PenaltyCode = 16000, Name = "Absence", Arabic_Name = "Absence", AmountValue = 1 });
            var penalty = new PenaltyRequestDto { EmployeeCode = employee, PenaltyCode = 16000, PenaltyDate = DateTime.Today, TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, DiscountByDay = 1 };
            // Resignation uses the EmployeeRequest user type on step 1; n 1308 gives the resigning
            // employee 16080 and requester 16081.
            var (resigning, requester, resignationTrack) = Setup(1308, 9, (int)DAL.Workflow.PersonalUserType.EmployeeRequest, 16008);
            var resignationSpecified = SpecifiedStep(resigning, resignationTrack);
            Template(116);
            // Push templates 1 to 80 of request type 9.
            Notices(9, Enumerable.Range(1, 80).ToArray());
            Lookup(16002, new DAL.Workflow.Entities.BasicData.ResignationReason { ResignationCode = 16002, Name = "Moving", Arabic_Name = "Moving" });
            var resignation = new ResignationRequestDto { EmployeeCode = resigning, ResignationDate = DateTime.Today.AddDays(30), ResignationReasonCode = 16002, TrackCode = resignationTrack, CreatedBy = resigning, CreationDate = DateTime.Now, MainType = 1 };
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // The requester's security user also gets the EmployeeRequest type; the expected
                // resignation chain starts with this requester.
                context.Find<SecurityUser>(requester).UserTypeCode = (int)DAL.Workflow.PersonalUserType.EmployeeRequest;
                context.SaveChanges();
                // Both requests are saved in one scope, so both services share that scope's
                // context.
                Service<IPenaltyRequestAppService>(scope, employee).SavePenaltyRequest(penalty);
                Service<IResignationRequestAppService>(scope, resigning).SaveResignationRequest(resignation).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Penalty: the employee on step 1, then the specified user.
                Assert.Equal(new[] { employee, specified }, context.Set<DAL.Workflow.Entities.AdministrativeRequests.PenaltyRequestSignature>().Where(p => p.PenaltyRequestCode == penalty.PenaltyRequestCode).OrderBy(p => p.StepNumber).Select(p => p.UserCode));
                // Resignation: the requester on step 1, then the specified user.
                Assert.Equal(new[] { requester, resignationSpecified }, context.Set<DAL.Workflow.Entities.AdministrativeRequests.ResignationRequestSignature>().Where(p => p.ResignationRequestCode == resignation.ResignationRequestCode).OrderBy(p => p.StepNumber).Select(p => p.UserCode));
            }
        }

        /// <summary>The overtime settings the filing reads, added when missing.</summary>
        private void OverTimeSettings()
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Values are strings, as ConfigParameter stores them. A start day of 1 makes the
                // transaction period a calendar month (see DtBeginDate), and a maximum of 12 hours
                // is what the 14-hour request in the overtime test goes over.
                var settings = new Dictionary<string, string> { { "WFMinOverTimeHoursCount", "0" }, { "WFMaxOverTimeHoursCount", "12" }, { "WFStartPeriodTransaction", "1" }, { "WFMethodOFCalculateOvertime", "1" }, { "WFChangeOvertimeTrack", "false" }, { "WFOverTimeHoursCountForChangeTrack", "100" }, { "WFCanShowCost", "false" }, { "WFDependsOnTheMonthOfClosure", "false" }, { "WFRequstOverTimeBeforeToday", "true" }, { "WFDisplayOverTimeRequestToDate", "false" }, { "WFOverTimeNumberShiftHours", "0" }, { "WFCheckEligibilityBeforeOverTimeRequest", "false" }, { "WFMonthelyWorkingDays", "30" }, { "WFDailyWorkingHours", "8" }, { "WFIsOvertimeRequestNeedSectionApproval", "false" }, { "WFOverTimeCountPerDay", "2" } };
                // Only missing keys are added, so a value already in the table is kept.
                foreach (var setting in settings.Where(s => context.Find<ConfigParameter>(s.Key) == null))
                {
                    context.Add(new ConfigParameter { ConfigKey = setting.Key, ConfigValue = setting.Value });
                }
                context.SaveChanges();
            }
        }

        [Fact]
        public void OverTimeRequestIsFiledSignedAndRefusedOverItsHourLimit()
        {
            // n 15, request type 5, user type 1 on step 1.
            var (employee, signer, track) = Setup(15, 5, 1);
            // Mail template type 124 and push types 1 to 80 of request type 5 are added before
            // filing.
            Template(124);
            Notices(5, Enumerable.Range(1, 80).ToArray());
            OverTimeSettings();
            // 17:00 to 19:00 is two hours, which GetById reports as HoursCount 2.
            var dto = new OverTimeRequestDto { EmployeeId = employee, SectionCode = "H2-15", RequestDate = DateTime.Today, TimeFrom = TimeSpan.FromHours(17), TimeTo = TimeSpan.FromHours(19), Factor = 1.5, TrackCode = track, RecordAddBy = employee, RecordAddDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                // The second argument is 0 for every filing in these tests.
                Service<IOverTimeRequestAppService>(scope, employee).SaveOverTimeRequest(dto, 0).Wait();
            }
            var code = dto.OverTimeRequestId.Value;
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IOverTimeRequestAppService>(scope);
                Assert.Equal(2, service.GetById(code).Result.HoursCount);
                var signature = service.GetById(code).Result.WfOverTimeRequestSignatures.Single();
                Assert.Equal(signer, signature.UserId);
                // 06:00 to 20:00 is 14 hours, above the maximum of 12, so it must be refused; it
                // is dated the day before so it shares no date with the first request.
                var tooLong = new OverTimeRequestDto { EmployeeId = employee, SectionCode = "H2-15", RequestDate = DateTime.Today.AddDays(-1), TimeFrom = TimeSpan.FromHours(6), TimeTo = TimeSpan.FromHours(20), Factor = 1, TrackCode = track, RecordAddBy = employee, RecordAddDate = DateTime.Now };
                Assert.ThrowsAsync<CustomException>(() => service.SaveOverTimeRequest(tooLong, 0)).Wait();
                // The signer approves the first request's only step.
                Service<IOverTimeRequestSignaturesAppService>(scope, signer).SaveSignature(new OverTimeRequestSignatureDto { OverTimeRequestSignatureId = signature.OverTimeRequestSignatureId, OverTimeRequestId = code, UserId = signer, Approved = 1, SignatureDate = DateTime.Now });
            }
            // An overnight request counts the hours from its start to its end on the next day.
            var overnight = new OverTimeRequestDto { EmployeeId = employee, SectionCode = "H2-15", RequestDate = DateTime.Today.AddDays(-2), TimeFrom = TimeSpan.FromHours(22), TimeTo = TimeSpan.FromHours(1), IsNextDay = true, Factor = 1, TrackCode = track, RecordAddBy = employee, RecordAddDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IOverTimeRequestAppService>(scope, employee).SaveOverTimeRequest(overnight, 0).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // The signed first request is approved, and the overnight request counts 3 hours.
                Assert.Equal(1, Service<IOverTimeRequestAppService>(scope).GetById(code).Result.DepartmentApproval);
                Assert.Equal(3, Service<IOverTimeRequestAppService>(scope).GetById(overnight.OverTimeRequestId.Value).Result.HoursCount);
            }
        }
    
        [Fact]
        public void ResignationRequestIsFiledAndReadBack()
        {
            // n 16 and request type 9.
            var (employee, signer, track) = Setup(16, 9);
            Template(116);
            Notices(9, Enumerable.Range(1, 80).ToArray());
            // The program runs with no branch configured (BranchId 0); attachment folders need one.
            ConnectionManager.Branch ??= new DAL.Workflow.Models.BranchModel { BranchId = 1, DCenterFolderName = "branch" };
            // Three bytes as base64, expected back unchanged after the round trip.
            var content = Convert.ToBase64String(new byte[] { 1, 2, 3 });
            var dto = new ResignationRequestDto { EmployeeCode = employee, ResignationDate = DateTime.Today.AddDays(30), PostingDate = DateTime.Today.AddDays(1), AttachementFilePath = "letter.pdf", FileBase64 = content, TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IResignationRequestAppService>(scope, employee).SaveResignationRequest(dto).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var read = Service<IResignationRequestAppService>(scope).GetById(dto.ResignationRequestCode.Value).Result;
                // One tuple comparison checks the two dates and the file content together.
                Assert.Equal((DateTime.Today.AddDays(30), DateTime.Today.AddDays(1), content), (read.ResignationDate, read.PostingDate, read.FileBase64));
            }
        }
    
        [Fact]
        public void AirTicketRequestIsFiledSignedAndRefusedWithoutAReturnAirline()
        {
            // n 20 gives employee 3200 and signer 3201, with track 3120 passed explicitly.
            var (employee, signer, track) = Setup(20, 1, 15, 3120);
            // Mail template types 41, 1 and 2 are added before filing.
            Template(41);
            Template(1);
            Template(2);
            Notices(1, Enumerable.Range(1, 80).ToArray());
            Lookup(3120, new DAL.Workflow.Entities.BasicData.AirTicketCondition { AirTicketConditionCode = 3120, Name = "One way", Arabic_Name = "One way" });
            Lookup(3120, new DAL.Workflow.Entities.BasicData.Airlines { AirlineCode = 3120, Name = "Air", Arabic_Name = "Air" });
            // The due row links the employee to airline 3120.
            Lookup(3120, new AirTicketDue { AirTicketDueCode = 3120, EmployeeCode = employee, AirlineCode = 3120 });
            var dto = new AirTicketRequestDto { EmployeeCode = employee, TicketFromDate = DateTime.Today.AddDays(10), TicketToDate = DateTime.Today.AddDays(20), TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, AirTicketConditionCode = 3120, GoingAirlineCode = 3120, AdultsCount = 1 };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IAirTicketRequestAppService>(scope, employee).SaveAirTicketRequest(dto).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var signature = Service<IAirTicketRequestAppService>(scope).GetById(dto.AirTicketRequestCode.Value).Result.AirTicketRequestSignatures.Single();
                Assert.Equal(signer, signature.UserCode);
                // The signer approves the only step.
                Service<IAirTicketRequestSignaturesAppService>(scope, signer).SaveSignature(new AirTicketRequestSignatureDto { AirTicketRequestSignatureCode = signature.AirTicketRequestSignatureCode, AirTicketRequestCode = dto.AirTicketRequestCode.Value, UserCode = signer, Approved = 1, SignatureDate = DateTime.Now });
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IAirTicketRequestAppService>(scope, employee);
                Assert.Equal(1, service.GetById(dto.AirTicketRequestCode.Value).Result.DepartmentApproval);
                // Condition 7 with no going airline and later dates than the first request.
                var noReturn = new AirTicketRequestDto { EmployeeCode = employee, TicketFromDate = DateTime.Today.AddDays(40), TicketToDate = DateTime.Today.AddDays(50), TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, AirTicketConditionCode = 7, AdultsCount = 1 };
                // The refusal must carry the BackAirlineRequired text.
                Assert.Equal(Models.Workflow.AdministrativeRequests.Resource.AdministrativeRequestsRes.BackAirlineRequired, Assert.ThrowsAsync<CustomException>(() => service.SaveAirTicketRequest(noReturn)).Result.Message);
                // A refused save leaves the DTO without a code.
                Assert.Null(noReturn.AirTicketRequestCode);
            }
        }

        [Fact]
        public void AirTicketRequestIsEditedSignedAlongItsTrackAndCancelledPending()
        {
            // n 1301 gives employee 16010 and manager 16011, user type 1 on step 1, track 16001.
            var (employee, manager, track) = Setup(1301, 1, 1, 16001);
            var specified = SpecifiedStep(employee, track);
            Template(41);
            Template(1);
            Template(2);
            // Template 110 is added on top of the three the simpler air ticket test uses.
            Template(110);
            Notices(1, Enumerable.Range(1, 80).ToArray());
            Lookup(16001, new DAL.Workflow.Entities.BasicData.AirTicketCondition { AirTicketConditionCode = 16001, Name = "One way", Arabic_Name = "One way" });
            Lookup(16001, new DAL.Workflow.Entities.BasicData.Airlines { AirlineCode = 16001, Name = "Air", Arabic_Name = "Air" });
            Lookup(16001, new AirTicketDue { AirTicketDueCode = 16001, EmployeeCode = employee, AirlineCode = 16001 });
            Lookup(16001, new DAL.Workflow.Entities.AdministrativeRequests.AirlinesCompany { AirlinesCompanyCode = 16001, Name = "Air company", Arabic_Name = "Air company (ar)" });
            var dto = new AirTicketRequestDto { EmployeeCode = employee, TicketFromDate = DateTime.Today.AddDays(10), TicketToDate = DateTime.Today.AddDays(20), TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, AirTicketConditionCode = 16001, GoingAirlineCode = 16001, AdultsCount = 1 };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IAirTicketRequestAppService>(scope, employee).SaveAirTicketRequest(dto).Wait();
            }
            var code = dto.AirTicketRequestCode.Value;
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IAirTicketRequestAppService>(scope, employee);
                var edit = service.GetById(code).Result;
                edit.ModifiedBy = employee;
                // Sent back with ModifiedBy set and two adults instead of one.
                edit.AdultsCount = 2;
                service.SaveAirTicketRequest(edit).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var read = Service<IAirTicketRequestAppService>(scope).GetById(code).Result;
                Assert.Equal(2, read.AdultsCount);
                // After the edit the request still waits in the manager's inbox.
                Assert.Contains(Service<IAirTicketRequestSignaturesAppService>(scope).GetRequestSignaturesByUser(Inbox(manager)).Items, p => p.AirTicketRequestCode == code);
                // The back leg starts on day 10, before the going leg ends on day 11, so the offer
                // must be refused with BackFromDateGreaterThanGoingToDate.
                var roundTrip = new AirTicketOfferDto { AirTicketRequestCode = code, AirTicketConditionCode = 7, GoingFromDate = DateTime.Today.AddDays(10), GoingToDate = DateTime.Today.AddDays(11), BackFromDate = DateTime.Today.AddDays(10), BackToDate = DateTime.Today.AddDays(20), AirlinesCompanyCode = 16001, AdultPrice = 1 };
                Assert.Equal(Models.Workflow.AdministrativeRequests.Resource.AirTicketRequestRes.BackFromDateGreaterThanGoingToDate, Assert.ThrowsAsync<CustomException>(() => Service<IAirTicketRequestSignaturesAppService>(scope, manager).AirTicketOfferSave(roundTrip)).Result.Message);
                // An offer with no files saves (no folder yet) and reads back with its airline's name.
                var offer = new AirTicketOfferDto { AirTicketRequestCode = code, AirTicketConditionCode = 16001, GoingFromDate = DateTime.Today.AddDays(10), GoingToDate = DateTime.Today.AddDays(11), AirlinesCompanyCode = 16001, AdultPrice = 1, WfAirTicketOfferFiles = new List<AirTicketOfferFileDto>() };
                // A positive result is expected, and the new offer code is written into the offer.
                Assert.True(Service<IAirTicketRequestSignaturesAppService>(scope, manager).AirTicketOfferSave(offer).Result > 0);
                // The offer's details carry the company's Name, not its Arabic_Name.
                Assert.Equal("Air company", Service<IAirTicketRequestSignaturesAppService>(scope).AirTicketOfferGetDetails(offer.AirTicketOfferCode.Value).Result.AirlinesCompanyName);
                // Signed in the order of their codes, which are expected to follow steps 1 and 2.
                foreach (var signature in read.AirTicketRequestSignatures.OrderBy(p => p.AirTicketRequestSignatureCode))
                {
                    Service<IAirTicketRequestSignaturesAppService>(scope, signature.UserCode).SaveSignature(new AirTicketRequestSignatureDto { AirTicketRequestSignatureCode = signature.AirTicketRequestSignatureCode, AirTicketRequestCode = code, UserCode = signature.UserCode, Approved = 1, SignatureDate = DateTime.Now });
                }
            }
            using (var scope = _factory.Services.CreateScope())
            {
                Assert.Equal(1, Service<IAirTicketRequestAppService>(scope).GetById(code).Result.DepartmentApproval);
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // IsVoucher is set on the entity directly, before the common sign data is read.
                context.Find<DAL.Workflow.Entities.AdministrativeRequests.WF_AirTicketRequest>(code).IsVoucher = true;
                context.SaveChanges();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var common = Service<IAirTicketRequestSignaturesAppService>(scope).GetAllCommonAirTicketRequestSign(code);
                // The payment period and year are expected to be the current UTC month and year.
                Assert.Equal((DateTime.UtcNow.Month, DateTime.UtcNow.Year), ((int)common.PaymentPeriod, (int)common.PaymentYear));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // Cancelled by the employee after approval.
                Service<IAirTicketRequestAppService>(scope, employee).CancelRequest(code, employee, DateTime.Now);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // Cancelling adds a new request whose CancelRequestNumber is the original code; it
                // starts unapproved, with both of its signatures at 0.
                var cancel = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.WF_AirTicketRequest>().Include(p => p.AirTicketRequestSignatures).Single(p => p.CancelRequestNumber == code);
                Assert.Equal(0, cancel.DepartmentApproval);
                Assert.Equal(new byte[] { 0, 0 }, cancel.AirTicketRequestSignatures.Select(p => p.Approved));
            }
        }

        /// <summary>Sets a config value for the test's run and gives back the old one (null when there was none).</summary>
        private string Config(string key, string value)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                var row = context.Find<ConfigParameter>(key);
                var old = row?.ConfigValue;
                // A missing row with a value is added, an existing row with null is removed and an
                // existing row with a value is updated; a missing row with null changes nothing.
                if (row == null && value != null)
                {
                    context.Add(new ConfigParameter { ConfigKey = key, ConfigValue = value });
                }
                else if (row != null && value == null)
                {
                    context.Remove(row);
                }
                else if (row != null)
                {
                    row.ConfigValue = value;
                }
                context.SaveChanges();
                // The old value lets the caller restore the setting in a finally block.
                return old;
            }
        }

        [Fact]
        public void ResignationRequestIsEditedRemovedSignedAndCancelledOnce()
        {
            // n 22 gives employee 3220 and signer 3221 on track 3122.
            var (employee, signer, track) = Setup(22, 9, 15, 3122);
            Template(116);
            Notices(9, Enumerable.Range(1, 80).ToArray());
            var dto = new ResignationRequestDto { EmployeeCode = employee, ResignationDate = DateTime.Today.AddDays(30), TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, MainType = 1 };
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IResignationRequestAppService>(scope, employee);
                // The first save files the request; the second, with ModifiedBy set and the code
                // now in the DTO, changes the date to day 31.
                service.SaveResignationRequest(dto).Wait();
                dto.ModifiedBy = employee;
                dto.ResignationDate = DateTime.Today.AddDays(31);
                service.SaveResignationRequest(dto).Wait();
                // The signer may not remove the request; the employee may.
                Assert.ThrowsAsync<CustomException>(() => service.Remove(dto.ResignationRequestCode.Value, signer)).Wait();
                Assert.True(service.Remove(dto.ResignationRequestCode.Value, employee).Result > 0);
            }
            // Clearing the code and ModifiedBy makes the same DTO file a new request.
            dto.ResignationRequestCode = null;
            dto.ModifiedBy = null;
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IResignationRequestAppService>(scope, employee).SaveResignationRequest(dto).Wait();
            }
            var code = dto.ResignationRequestCode.Value;
            using (var scope = _factory.Services.CreateScope())
            {
                var signature = Service<IResignationRequestAppService>(scope).GetById(code).Result.ResignationRequestSignatures.Single();
                // The signer approves the only step.
                Service<IResignationRequestSignaturesAppService>(scope, signer).SaveSignature(new ResignationRequestSignatureDto { ResignationRequestSignatureCode = signature.ResignationRequestSignatureCode, ResignationRequestCode = code, UserCode = signer, Approved = 1, SignatureDate = DateTime.Now });
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IResignationRequestAppService>(scope, employee);
                Assert.Equal(1, service.GetById(code).Result.DepartmentApproval);
                dto.ModifiedBy = employee;
                // Once approved, the request can no longer be edited or removed.
                Assert.ThrowsAsync<CustomException>(() => service.SaveResignationRequest(dto)).Wait();
                Assert.ThrowsAsync<CustomException>(() => service.Remove(code, employee)).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // Cancelled by the employee after approval.
                Service<IResignationRequestAppService>(scope, employee).CancelRequest(code, employee, DateTime.Now);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // The cancel request gets one signature, on the same signer as the original's
                // single step.
                var cancel = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.ResignationRequest>().Include(p => p.ResignationRequestSignatures).Single(p => p.CancelRequestNumber == code);
                Assert.Equal(signer, cancel.ResignationRequestSignatures.Single().UserCode);
                // A second cancel of the same code must throw NotExistException.
                Assert.Throws<NotExistException>(() => Service<IResignationRequestAppService>(scope).CancelRequest(code, employee, DateTime.Now));
            }
        }

        [Fact]
        public void ResignationRequestWaitsForItsFirstStepShowsItsDetailsAndASecondIsRefused()
        {
            // n 1302 gives employee 16020 and manager 16021, user type 1 on step 1, track 16002.
            var (employee, manager, track) = Setup(1302, 9, 1, 16002);
            var specified = SpecifiedStep(employee, track);
            Template(116);
            Notices(9, Enumerable.Range(1, 80).ToArray());
            Lookup(16002, new DAL.Workflow.Entities.BasicData.ResignationReason { ResignationCode = 16002, Name = "Moving", Arabic_Name = "Moving" });
            var dto = new ResignationRequestDto { EmployeeCode = employee, ResignationDate = DateTime.Today.AddDays(30), ResignationReasonCode = 16002, TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, MainType = 1 };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IResignationRequestAppService>(scope, employee).SaveResignationRequest(dto).Wait();
            }
            var code = dto.ResignationRequestCode.Value;
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IResignationRequestAppService>(scope, employee);
                // GetDetails resolves the reason code to its name.
                Assert.Equal("Moving", service.GetDetails(code).Result.ResignationReasonName);
                var second = new ResignationRequestDto { EmployeeCode = employee, ResignationDate = DateTime.Today.AddDays(40), ResignationReasonCode = 16002, TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, MainType = 1 };
                // A second resignation while the first is pending must be refused.
                Assert.ThrowsAsync<CustomException>(() => service.SaveResignationRequest(second)).Wait();
                var step2 = service.GetById(code).Result.ResignationRequestSignatures.Single(p => p.UserCode == specified);
                var early = new ResignationRequestSignatureDto { ResignationRequestSignatureCode = step2.ResignationRequestSignatureCode, ResignationRequestCode = code, UserCode = specified, Approved = 1, SignatureDate = DateTime.Now };
                // Step 2 may not sign while step 1 is pending; the message must be
                // SignatureNotPendingYourTurn.
                Assert.Equal(Models.Workflow.Resource.WorkflowCommonRes.SignatureNotPendingYourTurn, Assert.Throws<CustomException>(() => Service<IResignationRequestSignaturesAppService>(scope, specified).SaveSignature(early)).Message);
            }
        }

        [Fact]
        public void ApprovedResignationOpensADisclaimerThatIsSignedAlongItsTrack()
        {
            // n 1305 gives employee 16050 and signer 16051, user type 15, track 16005.
            var (employee, signer, track) = Setup(1305, 9, 15, 16005);
            // This second Setup only builds disclaimer track 16006 of request type 10, with user
            // type 1 on step 1; the specified user goes on step 2.
            var (other, _, disclaimerTrack) = Setup(1306, 10, 1, 16006);
            var clearer = SpecifiedStep(other, disclaimerTrack);
            Template(116);
            foreach (var code in new[] { 1, 2, 3, 4, 5, 6 })
            {
                Template(code);
            }
            Notices(9, Enumerable.Range(1, 80).ToArray());
            Notices(10, Enumerable.Range(1, 80).ToArray());
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // Links the resigning employee to the disclaimer track for request type 10.
                context.Add(new WfEmployeeTrack { EmployeeCode = employee, RequestTypeId = 10, TrackId = disclaimerTrack });
                context.SaveChanges();
            }
            // Switches on the disclaimer-after-approval setting and restores it in finally, since
            // the row is shared by every test.
            var old = Config("WFAddDisclaimerRequestAfterResignationApproval", "true");
            try
            {
                var dto = new ResignationRequestDto { EmployeeCode = employee, ResignationDate = DateTime.Today.AddDays(30), TrackCode = track, CreatedBy = employee, CreationDate = DateTime.Now, MainType = 1 };
                using (var scope = _factory.Services.CreateScope())
                {
                    Service<IResignationRequestAppService>(scope, employee).SaveResignationRequest(dto).Wait();
                }
                var requestCode = dto.ResignationRequestCode.Value;
                using (var scope = _factory.Services.CreateScope())
                {
                    var signature = Service<IResignationRequestAppService>(scope).GetById(requestCode).Result.ResignationRequestSignatures.Single();
                    // Approving the resignation's only step is what opens the disclaimer.
                    Service<IResignationRequestSignaturesAppService>(scope, signer).SaveSignature(new ResignationRequestSignatureDto { ResignationRequestSignatureCode = signature.ResignationRequestSignatureCode, ResignationRequestCode = requestCode, UserCode = signer, Approved = 1, SignatureDate = DateTime.Now });
                }
                List<DAL.Workflow.Entities.AdministrativeRequests.DisclaimerRequestSignature> disclaimers;
                using (var scope = _factory.Services.CreateScope())
                {
                    // Disclaimer signatures are keyed by the resignation's code and request type
                    // 9.
                    disclaimers = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.DisclaimerRequestSignature>().Where(p => p.RequestCode == requestCode && p.RequestTypeId == 9).OrderBy(p => p.StepNumber).ToList();
                    // The expected step-1 signer is the signer, whom Setup(1305) made manager of
                    // the employee's section; step 2 is the specified user.
                    Assert.Equal(new[] { signer, clearer }, disclaimers.Select(p => p.UserCode));
                }
                foreach (var disclaimer in disclaimers)
                {
                    using (var scope = _factory.Services.CreateScope())
                    {
                        // Each disclaimer step is signed by its own user, in step order.
                        Service<IDisclaimerSignaturesAppService>(scope, disclaimer.UserCode).SaveDisclaimerSignature(new DisclaimerSignatureDto { DisclaimerRequestSignatureCode = disclaimer.DisclaimerRequestSignatureCode, RequestCode = requestCode, RequestTypeId = 9, UserCode = disclaimer.UserCode, Approved = 1, SignatureDate = DateTime.Now });
                    }
                }
                using (var scope = _factory.Services.CreateScope())
                {
                    Assert.All(scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.DisclaimerRequestSignature>().Where(p => p.RequestCode == requestCode && p.RequestTypeId == 9), p => Assert.Equal(1, p.Approved));
                }
            }
            finally
            {
                Config("WFAddDisclaimerRequestAfterResignationApproval", old);
            }
        }
    
        [Fact]
        public void OverTimeRequestIsSignedAlongBothStepsOfItsTrackThenAlongItsFinalTrack()
        {
            // n 1303 gives employee 16030 and manager 16031, user type 1 on step 1, track 16003.
            var (employee, manager, track) = Setup(1303, 5, 1, 16003);
            var specified = SpecifiedStep(employee, track);
            // n 1304 builds the final track 16004, with user type 2 on step 1 for its manager
            // 16041.
            var (other, finalManager, finalTrack) = Setup(1304, 5, 2, 16004);
            var finalSpecified = SpecifiedStep(other, finalTrack);
            foreach (var code in new[] { 90, 91, 92, 93, 94, 95, 124, 143, 144, 145 })
            {
                Template(code);
            }
            Notices(5, Enumerable.Range(1, 80).ToArray());
            Notices(6, Enumerable.Range(1, 80).ToArray());
            OverTimeSettings();
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                // The final manager's security user gets user type 2, the type of step 1 on the
                // final track.
                context.Find<SecurityUser>(finalManager).UserTypeCode = 2;
                context.SaveChanges();
            }
            // FinalApprovalTrackCode names the track for the second round of signatures.
            var dto = new OverTimeRequestDto { EmployeeId = employee, SectionCode = "H2-1303", RequestDate = DateTime.Today, TimeFrom = TimeSpan.FromHours(17), TimeTo = TimeSpan.FromHours(19), Factor = 1.5, TrackCode = track, FinalApprovalTrackCode = finalTrack, RecordAddBy = employee, RecordAddDate = DateTime.Now };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IOverTimeRequestAppService>(scope, employee).SaveOverTimeRequest(dto, 0).Wait();
            }
            var id = dto.OverTimeRequestId.Value;
            // WFOverTimeFinalRequired is switched on after filing and before any signing, and
            // restored in finally.
            var old = Config("WFOverTimeFinalRequired", "true");
            try
            {
                List<OverTimeRequestSignatureDto> signatures;
                using (var scope = _factory.Services.CreateScope())
                {
                    var read = Service<IOverTimeRequestAppService>(scope).GetById(id).Result;
                    Assert.Equal(1.5, read.Factor);
                    Assert.NotEqual(0, read.Period);
                    signatures = read.WfOverTimeRequestSignatures.OrderBy(p => p.OverTimeRequestSignatureId).ToList();
                    // The department signatures follow the first track: the manager, then the
                    // specified user.
                    Assert.Equal(new[] { manager, specified }, signatures.Select(p => p.UserId));
                }
                foreach (var signature in signatures)
                {
                    using (var scope = _factory.Services.CreateScope())
                    {
                        Service<IOverTimeRequestSignaturesAppService>(scope, signature.UserId).SaveSignature(new OverTimeRequestSignatureDto { OverTimeRequestSignatureId = signature.OverTimeRequestSignatureId, OverTimeRequestId = id, UserId = signature.UserId, Approved = 1, SignatureDate = DateTime.Now });
                    }
                }
                List<DAL.Workflow.Entities.AdministrativeRequests.OverTimeRequestFinalSignature> finals;
                using (var scope = _factory.Services.CreateScope())
                {
                    Assert.Equal(1, Service<IOverTimeRequestAppService>(scope).GetById(id).Result.DepartmentApproval);
                    // Once the department round is approved, the request waits in the final
                    // manager's inbox.
                    Assert.Contains(Service<IOverTimeRequestFinalSignaturesAppService>(scope).GetOverTimeRequestFinalSignaturesByUser(Inbox(finalManager)).Items, p => p.OverTimeRequestId == id);
                    finals = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.OverTimeRequestFinalSignature>().Where(p => p.OverTimeRequestId == id).OrderBy(p => p.StepNumber).ToList();
                    // The final signatures follow the final track, in step order.
                    Assert.Equal(new[] { finalManager, finalSpecified }, finals.Select(p => p.UserId));
                }
                foreach (var final in finals)
                {
                    using (var scope = _factory.Services.CreateScope())
                    {
                        // Each final step is signed by its own user, giving a cost center.
                        Service<IOverTimeRequestFinalSignaturesAppService>(scope, final.UserId).SaveOverTimeFinalSignature(new OverTimeRequestFinalSignatureDto { OverTimeRequestFinalSignatureId = final.OverTimeRequestFinalSignatureId, OverTimeRequestId = id, UserId = final.UserId, Approved = 1, SignatureDate = DateTime.Now, CostCenter = "CC1" });
                    }
                }
                using (var scope = _factory.Services.CreateScope())
                {
                    // After the last final step, FinalApproval is 1.
                    Assert.Equal(1, Service<IOverTimeRequestAppService>(scope).GetById(id).Result.FinalApproval);
                }
            }
            finally
            {
                Config("WFOverTimeFinalRequired", old);
            }
        }
    }
}
