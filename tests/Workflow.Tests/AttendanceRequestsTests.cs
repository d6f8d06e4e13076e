/*
 * Integration tests that drive the attendance-request app services through the
 * dependency-injection container and database of a shared WorkflowFactory. The covered requests
 * are change of day off, finger print, permission, compensation for a day of rest and combined
 * vacation, plus a scholarship-type round trip. Each test first seeds an employee, a signer and a
 * one-step track with Setup, and reference rows with Save. It then files a request in one scope
 * and reads, searches, signs, edits, cancels or removes it in later scopes. Service<T> resolves
 * each service and stamps the log and mail header data that services taking them expect. Every
 * test uses its own employee ids so that rows seeded by different tests never share keys.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AttendanceRrequests;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DALTATO.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using DAL.Workflow;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using BLL.Workflow._IAppServices.AttendanceRequests;
using BLL.Workflow._IAppServices.BasicData;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.Resource;
using SharedKernel.Global;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;
using Xunit;

namespace Workflow.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests do not race each
    /// other on the shared database, and it hands the factory to the constructor.
    /// </summary>
    [Collection("Workflow")]
    public class AttendanceRequestsTests
    {
        /// <summary>
        /// Root of every scope the tests open; each filing, read and check creates its own scope
        /// from it.
        /// </summary>
        private readonly WorkflowFactory _factory;

        public AttendanceRequestsTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>Employee <paramref name="id"/> and signer id+1 on track id for the request type.</summary>
        internal void Setup(int id, int requestTypeId, params (string Key, string Value)[] config)
        {
            // The program runs with no branch configured (BranchId 0); attachment folders need one.
            ConnectionManager.Branch ??= new BranchModel { BranchId = 1, DCenterFolderName = "branch" };
            // One scope and one context take every seeded row, and they are written together by
            // the single SaveChanges at the end.
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                // Codes are built from the id, so id 4010 gives D4010, S4010 and P4010; the finger
                // print test reads "Position 4010" back through GetDetails. These rows are added
                // without a lookup, so Setup expects an id that has not been seeded yet.
                context.Add(new Department { DepartmentCode = "D" + id, Name = "Department " + id, ArabicName = "Department " + id });
                context.Add(new Section { SectionCode = "S" + id, Name = "Section " + id, ArabicName = "Section " + id, DepartmentCode = "D" + id });
                context.Add(new Position { PositionCode = "P" + id, Name = "Position " + id, ArabicName = "Position " + id });
                // The filing employee is placed in the new section and then given the department
                // and position above, so request details can resolve their names.
                var employee = TestData.Employee(context, id, "S" + id);
                employee.DepartmentCode = "D" + id;
                employee.PositionCode = "P" + id;
                // The employee at id+1 becomes the only signer of the track built below, for
                // example 4001 for employee 4000, which is what the tests assert as UserId and
                // pending name.
                TestData.Employee(context, id + 1);
                // Several tests share a request type id (7, 11, 12 and 16), so the type is added
                // only by the first Setup that needs it.
                if (context.Find<WfRequestType>(requestTypeId) == null)
                {
                    context.Add(new WfRequestType { RequestTypeId = requestTypeId, RequestTypeName = "Type " + requestTypeId, RequestTypeNameEn = "Type " + requestTypeId, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                }
                // The track step below names user type 15 together with a concrete user id, so
                // that row has to exist once before any track refers to it.
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                }
                // The track id equals the employee id, which is why the tests expect TrackCode to
                // equal the employee code. The single ordered step sends every request to id+1.
                var track = new WfTrack { TrackId = id, TrackName = "Track " + id, TrackNameEn = "Track " + id, RequestTypeId = requestTypeId, IsOrdered = true };
                track.WfTrackDetails.Add(new WfTrackDetail { StepNumber = 1, UserTypeId = 15, UserId = id + 1 });
                context.Add(track);
                // Binds the employee to the track for this request type; without it, filing has no
                // track to attach signatures to.
                context.Add(new WfEmployeeTrack { EmployeeCode = id, RequestTypeId = requestTypeId, TrackId = id });
                // A key that is already present keeps its stored value, so the first Setup to pass
                // a key fixes it for the whole run and a later Setup with a different value
                // changes nothing.
                foreach (var item in config.Where(c => context.Find<ConfigParameter>(c.Key) == null))
                {
                    context.Add(new ConfigParameter { ConfigKey = item.Key, ConfigValue = item.Value });
                }
                // ToList runs every existence check against the database before any template is
                // added, giving one template per distinct EmailTemplateCodes value that has none
                // yet.
                foreach (var code in Enum.GetValues<EmailTemplateCodes>().Select(c => (int)c).Distinct().Where(c => !context.Set<EmailTemplate>().Any(t => t.EmailTemplateTypeCode == c)).ToList())
                {
                    context.Add(new EmailTemplate { EmailTemplateTypeCode = code, Subject = "Subject " + code, Body = "Body " + code });
                }
                // Compensation pushes also go out under its signature type (14).
                foreach (var pushType in new[] { requestTypeId, requestTypeId == 22 ? 14 : requestTypeId }.Distinct())
                {
                    // Notification types already stored for this request type. Only the database
                    // is read here, which is enough because each pushType is visited once.
                    var held = context.Set<MobileNotificationTemplate>().Where(t => t.RequestTypeCode == pushType).Select(t => t.NotificationType).ToList();
                    // The int values of NotificationTemplateCodes and of NotificationType are
                    // merged and made distinct, then the held ones are removed. Each request type
                    // therefore ends with at most one seeded template per notification code.
                    foreach (var code in Enum.GetValues<NotificationTemplateCodes>().Select(c => (int)c).Concat(Enum.GetValues<NotificationType>().Select(c => (int)c)).Distinct().Except(held))
                    {
                        context.Add(new MobileNotificationTemplate { NotificationType = code, RequestTypeCode = pushType, Title = "Title " + code, Arabic_Title = "Title " + code, Body = "Body " + code, Arabic_Body = "Body " + code });
                    }
                }
                // EF Core maps a scalar raw query onto a column named Value, hence the alias. The
                // count decides whether the table is still empty.
                if (!context.Database.SqlQueryRaw<int>("SELECT COUNT(*) AS Value FROM ClosingPeriod").AsEnumerable().Any(c => c > 0))
                {
                    // Runs at once rather than at SaveChanges, with the two values sent as
                    // parameters. The only closing period seeded is the current month, and only
                    // when the table holds no row.
                    context.Database.ExecuteSqlRaw("INSERT INTO ClosingPeriod (ClosingYear, ClosingMonth) VALUES ({0}, {1})", DateTime.Today.Year, DateTime.Today.Month);
                }
                // Writes every entity added above in one call; the raw insert has already run.
                context.SaveChanges();
            }
        }

        /// <summary>Adds the rows; a row whose key (first value) is already held is left as it is.</summary>
        internal void Save(params object[] rows)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                foreach (var row in rows)
                {
                    // Reads the entity's primary key values from EF metadata by reflection, in key
                    // order, so a composite key yields several values for Find.
                    var key = context.Entry(row).Metadata.FindPrimaryKey().Properties.Select(p => p.PropertyInfo.GetValue(row)).ToArray();
                    // Find looks in the change tracker and then the database. A row whose key
                    // already exists is skipped and not updated, so a second test saving the same
                    // reference row keeps the first one's values.
                    if (context.Find(row.GetType(), key) == null)
                    {
                        context.Add(row);
                    }
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Resolves T from the caller's scope, so two calls in one scope return the scope's
        /// instance; the finger print test relies on that when it changes a request type through
        /// one call and saves through another.
        /// </summary>
        internal T Service<T>(IServiceScope scope)
        {
            var service = scope.ServiceProvider.GetRequiredService<T>();
            // Services that log get fixed log header data before use.
            if (service is ILogData logData)
            {
                logData.LogData = HeaderData.CreateLogData("127.0.0.1", 4000, 0, "test", false);
            }
            if (service is ISendMailData sendMailData)
            {
                // Mail header data defaults to SendMailData(false, false); tests that want a mail
                // sent replace it after resolving the service.
                sendMailData.SendMailData = HeaderData.SendMailData(false, false);
            }
            return service;
        }

        [Fact]
        public void ChangeDayOffRequestIsFiledReadSearchedAndRemoved()
        {
            // Employee 4000 files day-off changes for type 12, signed by 4001.
            Setup(4000, 12, ("WFCheckDayOffDependOn", "3"));
            long id;
            using (var scope = _factory.Services.CreateScope())
            {
                // The save fills ChangeDayoffRequestId back into the dto, which is how the test
                // learns the new id.
                var dto = new ChangeDayoffRequestDto { EmployeeId = 4000, RequestDate = DateTime.Today, RecordAddBy = 4000, RecordAddDate = DateTime.Now };
                Service<IChangeDayOffRequestAppService>(scope).SaveChangeDayOffRequest(dto);
                id = dto.ChangeDayoffRequestId.Value;
            }
            // A new scope, so the following reads do not reuse the filing scope's services.
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IChangeDayOffRequestAppService>(scope);
                // Search by the employee as both filer and user with DeptPending on, first page of
                // ten; Single requires the filed request to appear exactly once.
                var found = service.GetAll(new RequestSearchDto { SrchEmployeeId = 4000, SrchUserId = 4000, DeptPending = true, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageIndex = 1, PageSize = 10 } }).Items.Single(p => p.ChangeDayoffRequestId == id);
                // The filer may still edit the request because no signature has acted on it.
                Assert.True(found.IsEdit);
                Assert.Equal("Employee 4001", found.UserPendingName);
                var saved = service.GetById(id);
                Assert.Equal(4000, saved.TrackCode);
                Assert.Equal(4001, saved.ChangeDayoffRequestSignatureCodeNavigation.Single().UserId);
                Assert.NotNull(service.GetDetails(id));
                // A second filing for the same employee and date is refused.
                var twice = Assert.Throws<CustomException>(() => service.SaveChangeDayOffRequest(new ChangeDayoffRequestDto { EmployeeId = 4000, RequestDate = DateTime.Today, RecordAddBy = 4000, RecordAddDate = DateTime.Now }));
                // The owner's edit carries the id, track and original add date, and moves the date
                // three days ahead.
                service.SaveChangeDayOffRequest(new ChangeDayoffRequestDto { ChangeDayoffRequestId = id, EmployeeId = 4000, TrackCode = 4000, RequestDate = DateTime.Today.AddDays(3), RecordAddBy = 4000, RecordAddDate = saved.RecordAddDate, RecordLastChangeBy = 4000 });
                Assert.Equal(DateTime.Today.AddDays(3), service.GetWithOutSigById(id).RequestDate);
                // The same edit made by 4001, who did not file the request, is refused.
                Assert.Throws<CustomException>(() => service.SaveChangeDayOffRequest(new ChangeDayoffRequestDto { ChangeDayoffRequestId = id, EmployeeId = 4000, TrackCode = 4000, RequestDate = DateTime.Today.AddDays(4), RecordAddBy = 4000, RecordAddDate = saved.RecordAddDate, RecordLastChangeBy = 4001 }));
                // Removal by the signer is refused, while removal by the owner returns a positive
                // count.
                Assert.Throws<CustomException>(() => service.Remove(id, 4001));
                Assert.Equal(1, service.Remove(id, 4000) > 0 ? 1 : 0);
                // After removal the request can no longer be read.
                Assert.Throws<NotExistException>(() => service.GetById(id));
            }
        }
    
        [Fact]
        public async Task FingerPrintRequestIsFiledReadSearchedAndRemoved()
        {
            // Finger print requests are type 7, and at most two of type 4010 are allowed per
            // month.
            Setup(4010, 7, ("WFStartPeriodTransaction", "1"));
            Save(new FingerPrintType { FingerPrintTypeCode = 4010, Name = "Finger print 4010", Arabic_Name = "Finger print 4010", RequestMaxNumberInMonth = 2 });
            long id;
            using (var scope = _factory.Services.CreateScope())
            {
                // Switches on e-mail notification for type 7. The change is saved to the shared
                // row, so later tests that reuse type 7 find it already on.
                Service<WorkflowContext>(scope).Find<WfRequestType>(7).SendEmailNotification = true;
                Service<WorkflowContext>(scope).SaveChanges();
                var dto = new FingerPrintRequestDto { EmployeeId = 4010, FingerPrintTypeCode = 4010, RequestDate = DateTime.Today, RequestTime = new TimeSpan(8, 0, 0), RecordAddBy = 4010, RecordAddDate = DateTime.Now };
                var filing = Service<IFingerPrintRequestAppService>(scope);
                ((ISendMailData)filing).SendMailData = HeaderData.SendMailData(true, false);
                await filing.SaveFingerPrintRequest(dto);
                id = dto.FingerPrintRequestId.Value;
            }
            // The filing mails the track's first signer.
            var mail = await NotificationTests.Poll(() =>
            {
                using (var scope = _factory.Services.CreateScope())
                {
                    return Service<WorkflowContext>(scope).Set<EmailNotificationLog>().AsNoTracking().FirstOrDefault(p => p.TransactionCode == id && p.RequestTypeId == 7);
                }
            });
            // The mail goes to employee 4011, the only step of the track.
            Assert.Equal("employee4011@example.test", mail.ToUsers);
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IFingerPrintRequestAppService>(scope);
                var details = await service.GetDetails(id);
                // The position name comes from the P4010 row that Setup linked to the employee.
                Assert.Equal("Position 4010", details.PositionName);
                Assert.Equal("Finger print 4010", details.FingerPrintTypeName);
                var saved = await service.GetById(id);
                Assert.Equal(4011, saved.FingerPrintRequestSignatures.Single().UserId);
                Assert.NotNull(service.GetWithOutSigById(id));
                var page = service.GetAll(Search(4010));
                Assert.Contains(page.Items, p => p.FingerPrintRequestId == id);
                // The signer cannot remove the request; the filer can.
                await Assert.ThrowsAsync<CustomException>(() => service.Remove(id, 4011));
                Assert.True(await service.Remove(id, 4010) > 0);
            }
        }

        [Fact]
        public async Task PermissionRequestIsFiledReadSearchedAndRemoved()
        {
            // Permission requests are type 16; no config keys are passed.
            Setup(4020, 16);
            Save(new TimePermissionsKind { ComeLateOrOutEarly = 1, Name = "Kind 1", Arabic_Name = "Kind 1" }, new TimePermissionsType { TimePermissionCode = 4020, Name = "Permission", Arabic_Name = "Permission" });
            long id;
            using (var scope = _factory.Services.CreateScope())
            {
                // A one-hour permission from 9:00 to 10:00, with TotalMinutes matching the span.
                var dto = new PermissionRequestDto { EmployeeId = 4020, TimePermissionCode = 4020, ComeLateOrOutEarly = 1, PermissionsDate = DateTime.Today, TimeFrom = new TimeSpan(9, 0, 0), TimeTo = new TimeSpan(10, 0, 0), TotalMinutes = 60, Reason = "Errand", AddBy = 4020, AddDate = DateTime.Now };
                await Service<IPermissionRequestAppService>(scope).SavePermissionRequest(dto);
                id = dto.PermissionRequestId.Value;
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IPermissionRequestAppService>(scope);
                var saved = await service.GetById(id);
                Assert.Equal(4020, saved.TrackCode);
                // The stored payroll period is today's year and month, read back as ints.
                Assert.Equal((DateTime.Today.Year, DateTime.Today.Month), ((int)saved.PYear, (int)saved.Period));
                Assert.NotNull(await service.GetDetails(id));
                Assert.Contains((await service.GetAll(Search(4020))).Items, p => p.PermissionRequestId == id);
                // A second permission from 9:30 to 10:30 overlaps the first hour and is refused.
                await Assert.ThrowsAsync<CustomException>(() => service.SavePermissionRequest(new PermissionRequestDto { EmployeeId = 4020, TimePermissionCode = 4020, ComeLateOrOutEarly = 1, PermissionsDate = DateTime.Today, TimeFrom = new TimeSpan(9, 30, 0), TimeTo = new TimeSpan(10, 30, 0), TotalMinutes = 60, Reason = "Again", AddBy = 4020, AddDate = DateTime.Now }));
                Assert.True(await service.Remove(id, 4020) > 0);
            }
        }

        [Fact]
        public async Task CompensationDayOfRequestIsFiledReadSearchedAndRemoved()
        {
            // With WFStartPeriodTransaction 1, unless an earlier Setup already stored that key.
            Setup(4030, (int)RequestType.CompensationDayOfRequest, ("WFStartPeriodTransaction", "1"));
            // The allowance type carries factor 1.5 through factor type 1.
            Save(new FactorType { FactorTypeCode = 1, Name = "Factor 1", Arabic_Name = "Factor 1" }, new CompensationAllowanceType { CompensationAllowanceTypeCode = 4030, Name = "Allowance", Arabic_Name = "Allowance", FactorTypeCode = 1, Factor = 1.5 });
            long id;
            using (var scope = _factory.Services.CreateScope())
            {
                var dto = new CompensationRequestForADayOfRestDto { EmployeeCode = 4030, CompensationAllowanceTypeCode = 4030, RequestDate = DateTime.Today, RequestReason = "Worked", RecordAddBy = 4030, RecordAddDate = DateTime.Now };
                await Service<ICompensationDayOfRequestAppService>(scope).SaveCompensationDayOfRequest(dto);
                id = dto.CompensationRequestForADayOfRestId.Value;
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ICompensationDayOfRequestAppService>(scope);
                // Details resolve the allowance type's name.
                Assert.Equal("Allowance", service.GetDetails(id).CompensationAllowanceTypeName);
                var saved = service.GetById(id);
                // The factor is copied from the allowance type onto the request.
                Assert.Equal(1.5, saved.Factor);
                // WFStartPeriodTransaction 1: every day belongs to the next month's payroll period.
                Assert.Equal((DateTime.Today.AddMonths(1).Year, DateTime.Today.AddMonths(1).Month), ((int)saved.PYear, (int)saved.Period));
                // Only the filer's removal succeeds; the signer 4031 is refused.
                Assert.Contains(service.GetAll(Search(4030)).Items, p => p.CompensationRequestForADayOfRestId == id);
                Assert.Throws<CustomException>(() => service.Remove(id, 4031));
                Assert.True(service.Remove(id, 4030) > 0);
            }
        }

        [Fact]
        public async Task CombinedVacationRequestIsFiledReadAndRemovedAndRefusedBeyondItsBalance()
        {
            // Vacation requests are type 11, with the two balance config keys this test depends
            // on.
            Setup(4040, 11, ("WFVacationBalanceSource", "1"), ("VacOtherBalanceCalcPeriod", "2"));
            // Type 240 has no collect code, 241 collects as code 1, and 242 collects as Other.
            // VacVacationAboveBalance false refuses requests larger than the balance.
            Save(new VacationType { VacationCode = 240, Name = "Unpaid", Arabic_Name = "Unpaid" }, new VacationType { VacationCode = 241, Name = "Annual", Arabic_Name = "Annual", VacationCollectCode = 1 }, new VacationType { VacationCode = 242, Name = "Other", Arabic_Name = "Other", VacationCollectCode = (byte)VacationCollectCode.Other }, new ConfigParameter { ConfigKey = "VacVacationAboveBalance", ConfigValue = "false", ConfigCategoryCode = (int)ConfigParametersCategory.Vacation });
            // An other-type vacation from the 15th takes the month's accrual (3) for 14 days: 1.4, not the month's closing balance (300).
            var fifteenth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15).AddMonths(1);
            using (var scope = _factory.Services.CreateScope())
            {
                var context = Service<WorkflowContext>(scope);
                // Vacation due row for next month's year; an earlier test may already hold one for
                // this employee under a different id, but 4040 is used only here.
                var due = new VacationDue { EmployeeCode = 4040, Year = fifteenth.Year };
                context.Add(due);
                // Monthly columns are chosen by name, so with a fifteenth in month 7 the values go
                // to Fourth7 (3) and FourthBalance7 (300).
                context.Entry(due).Property<double?>("Fourth" + fifteenth.Month).CurrentValue = 3;
                context.Entry(due).Property<double?>("FourthBalance" + fifteenth.Month).CurrentValue = 300;
                context.SaveChanges();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ICombinedVacationRequestAppService>(scope);
                var from = DateTime.Today.AddDays(1);
                // Type 240 for tomorrow and the day after.
                var dto = Vacation(4040, 240, from);
                await service.SaveVacationRequest(dto);
                // The save fills UnitNumber back into the dto, and it serves as the request id for
                // reads and removal.
                var saved = await service.GetById((long)dto.UnitNumber);
                Assert.Equal(4040, saved.TrackCode);
                // The single signature belongs to 4041, the track's one signer.
                Assert.Equal(4041, (await Service<ICombinedVacationsRequestSignatureAppService>(scope).GetCombinedVacationsRequestSignature(saved.VacationRequestId.Value)).Single().UserId);
                Assert.Equal(240, saved.CombinedVacationsRequestDetails.Single().VacationTypeId);
                Assert.Contains((await service.GetAll(Search(4040))).Items, p => p.UnitNumber == dto.UnitNumber);
                // Filing the same dates again is refused as an overlap.
                var overlap = await Assert.ThrowsAsync<CustomException>(() => service.SaveVacationRequest(Vacation(4040, 240, from)));
                // A type 241 request ten days later is refused as well, and the differing messages
                // show that two separate checks were hit.
                var balance = await Assert.ThrowsAsync<CustomException>(() => service.SaveVacationRequest(Vacation(4040, 241, from.AddDays(10))));
                Assert.NotEqual(overlap.Message, balance.Message);
                // The Other balance for a request starting on the fifteenth is 1.4, as worked out
                // in the comment above, and not the stored 300.
                Assert.Equal(1.4, service.GetEmployeeDetailsAndVacationBalance(4040, DateTime.Today, null, fifteenth, fifteenth.AddDays(1), null).Other);
                // The type 242 request asks for 2 days against the 1.4 available and fails with
                // the Other-balance message.
                Assert.Equal(Models.Workflow.AttendanceRequests.Resource.CombinedVacationRequestRes.MsgVacationDaysCountMoreThanOtherBalance, (await Assert.ThrowsAsync<CustomException>(() => service.SaveVacationRequest(Vacation(4040, 242, fifteenth)))).Message);
                Assert.True(await service.Remove((long)dto.UnitNumber, 4040) > 0);
            }
        }

        private static CombinedVacationRequestDto Vacation(int employee, byte type, DateTime from)
        {
            // One detail spanning two calendar days, counted as 2 days and added by the employee
            // themself.
            var detail = new CombinedVacationsRequestDetailDto { VacationTypeId = type, FromDate = from, ToDate = from.AddDays(1), DaysCount = 2 };
            return new CombinedVacationRequestDto { EmployeeId = employee, AddBy = employee, AddDate = DateTime.Now, CombinedVacationsRequestDetails = new System.Collections.Generic.List<CombinedVacationsRequestDetailDto> { detail } };
        }

        [Fact]
        public async Task CombinedVacationOfTwoDetailsCountsItsDaysOnceAndIsNeitherEditedNorRemovedOnceApproved()
        {
            // Employee 17040 on type 11, signed by 17041.
            Setup(17040, 11);
            Save(new VacationType { VacationCode = 240, Name = "Unpaid", Arabic_Name = "Unpaid" });
            var from = DateTime.Today.AddDays(1);
            var dto = Vacation(17040, 240, from);
            // A second two-day detail four days later, so the request holds two separate ranges.
            dto.CombinedVacationsRequestDetails.Add(new CombinedVacationsRequestDetailDto { VacationTypeId = 240, FromDate = from.AddDays(4), ToDate = from.AddDays(5), DaysCount = 2 });
            using (var scope = _factory.Services.CreateScope())
            {
                await Service<ICombinedVacationRequestAppService>(scope).SaveVacationRequest(dto);
            }
            var unit = (long)dto.UnitNumber;
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ICombinedVacationRequestAppService>(scope);
                // Both reads report 4 days, the 2+2 of the two details, counted once.
                Assert.Equal(4d, (await service.GetById(unit)).DaysCount);
                Assert.Equal(4d, (await service.GetDetails(unit)).DaysCount);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var signatures = Service<ICombinedVacationsRequestSignatureAppService>(scope);
                var signature = (await signatures.GetCombinedVacationsRequestSignature(unit)).Single();
                // Approval by the only signer returns 0.
                Assert.Equal(0, signatures.SaveSignature(new CombinedVacationRequestSignatureDto { VacationRequestSignatureId = signature.VacationRequestSignatureId, VacationRequestId = signature.VacationRequestId, UserId = 17041, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now }));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<ICombinedVacationRequestAppService>(scope);
                // An edit that carries the approved request's UnitNumber and the owner as
                // modifier.
                var edit = Vacation(17040, 240, from.AddDays(10));
                edit.UnitNumber = unit;
                edit.ModifiedBy = 17040;
                // Once a signature has acted, both the edit and the removal are refused with the
                // common workflow messages.
                Assert.Equal(WorkflowCommonRes.MsgCantEditRequestHaveAction, (await Assert.ThrowsAsync<CustomException>(() => service.SaveVacationRequest(edit))).Message);
                Assert.Equal(WorkflowCommonRes.MsgCantDeleteRequestHaveAction, (await Assert.ThrowsAsync<CustomException>(() => service.Remove(unit, 17040))).Message);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // The refused edit left the stored days count at 4.
                Assert.Equal(4d, (await Service<ICombinedVacationRequestAppService>(scope).GetById(unit)).DaysCount);
            }
        }

        [Fact]
        public async Task ApprovedCombinedVacationWithADisclaimerOpensTheDisclaimer()
        {
            // Employee 17050 has a vacation track signed by 17051, and employee 17060 has a
            // disclaimer track signed by 17061.
            Setup(17050, 11);
            Setup(17060, (int)RequestType.HaveDisclaimerRequest);
            // Binds 17050 to track 17060 for the disclaimer request type, so the disclaimer
            // follows that track.
            Save(new VacationType { VacationCode = 240, Name = "Unpaid", Arabic_Name = "Unpaid" }, new WfEmployeeTrack { EmployeeCode = 17050, RequestTypeId = (int)RequestType.HaveDisclaimerRequest, TrackId = 17060 });
            var dto = Vacation(17050, 240, DateTime.Today.AddDays(1));
            // Marks the vacation as having a disclaimer.
            dto.IsHaveDisclaimer = true;
            using (var scope = _factory.Services.CreateScope())
            {
                await Service<ICombinedVacationRequestAppService>(scope).SaveVacationRequest(dto);
            }
            var unit = (long)dto.UnitNumber;
            using (var scope = _factory.Services.CreateScope())
            {
                var signatures = Service<ICombinedVacationsRequestSignatureAppService>(scope);
                var signature = (await signatures.GetCombinedVacationsRequestSignature(unit)).Single();
                // Approval by 17051, the vacation track's only signer.
                signatures.SaveSignature(new CombinedVacationRequestSignatureDto { VacationRequestSignatureId = signature.VacationRequestSignatureId, VacationRequestId = signature.VacationRequestId, UserId = 17051, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now });
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // The approval creates a disclaimer signature keyed by the vacation unit and the
                // vacations request type, addressed to 17061 on the disclaimer track.
                var disclaimer = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<DAL.Workflow.Entities.AdministrativeRequests.DisclaimerRequestSignature>().Single(p => p.RequestCode == unit && p.RequestTypeId == (int)RequestType.VacationsRequest);
                Assert.Equal(17061, disclaimer.UserCode);
            }
        }

        [Fact]
        public async Task CombinedVacationIsApprovedWithMailOn()
        {
            Setup(17080, 11);
            Save(new VacationType { VacationCode = 240, Name = "Unpaid", Arabic_Name = "Unpaid" });
            var dto = Vacation(17080, 240, DateTime.Today.AddDays(1));
            using (var scope = _factory.Services.CreateScope())
            {
                await Service<ICombinedVacationRequestAppService>(scope).SaveVacationRequest(dto);
            }
            var unit = (long)dto.UnitNumber;
            using (var scope = _factory.Services.CreateScope())
            {
                var signatures = Service<ICombinedVacationsRequestSignatureAppService>(scope);
                // Mail is switched on for the signature service only, after Service set it off.
                signatures.SendMailData = HeaderData.SendMailData(true, false);
                var signature = (await signatures.GetCombinedVacationsRequestSignature(unit)).Single();
                // Approving with mail on still returns 0, and the request then reads back as
                // DepartmentApproval 1.
                Assert.Equal(0, signatures.SaveSignature(new CombinedVacationRequestSignatureDto { VacationRequestSignatureId = signature.VacationRequestSignatureId, VacationRequestId = signature.VacationRequestId, UserId = 17081, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now }));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                Assert.Equal(1, (await Service<ICombinedVacationRequestAppService>(scope).GetById(unit)).DepartmentApproval);
            }
        }

        [Fact]
        public void RenamedScholarshipTypeKeepsItsHiringMonths()
        {
            // Saved directly with HiringFromMonths 18, a value the rename below must keep.
            Save(new ScholarshipType { ScholarshipTypeCode = 17070, Name = "Scholarship 17070", Arabic_Name = "Scholarship 17070", HiringFromMonths = 18 });
            ScholarshipTypeDto dto;
            using (var scope = _factory.Services.CreateScope())
            {
                // The dto is read in one scope and saved in another, so the save works only from
                // what the dto carries.
                dto = Service<IScholarshipTypeAppService>(scope).GetById(17070);
            }
            dto.Name = "Renamed 17070";
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IScholarshipTypeAppService>(scope).Save(dto, 17070);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                // Read straight from the context to check the stored row instead of the service's
                // mapping.
                var type = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<ScholarshipType>().Single(p => p.ScholarshipTypeCode == 17070);
                Assert.Equal(("Renamed 17070", 18), (type.Name, type.HiringFromMonths));
            }
        }

        [Fact]
        public async Task ChangeDayOffSignaturesApproveOrRefuseAndAnApprovedRequestIsCancelled()
        {
            // Employee 4100 files day-off changes for type 12, signed by 4101.
            Setup(4100, 12, ("WFCheckDayOffDependOn", "3"));
            var ids = new long[2];
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IChangeDayOffRequestAppService>(scope);
                var signatures = Service<IChangeDayOffRequestSignatureAppService>(scope);
                // Two requests, for today and tomorrow, each signed at once in the same scope.
                for (var i = 0; i < 2; i++)
                {
                    var dto = new ChangeDayoffRequestDto { EmployeeId = 4100, RequestDate = DateTime.Today.AddDays(i), RecordAddBy = 4100, RecordAddDate = DateTime.Now };
                    service.SaveChangeDayOffRequest(dto);
                    ids[i] = dto.ChangeDayoffRequestId.Value;
                    var signature = (await signatures.GetChangeDayOffRequestSignatures(ids[i])).Single();
                    // Approved takes i+1, so the first request is approved (1) and the second
                    // refused (2). Each SaveSignature returns 0.
                    Assert.Equal(0, signatures.SaveSignature(new ChangeDayoffRequestSignatureDto { ChangeDayoffRequestSignatureId = signature.ChangeDayoffRequestSignatureId, ChangeDayoffRequestId = ids[i], UserId = 4101, StepNumber = 1, Approved = (byte)(i + 1), SignatureComment = "Done", SignatureDate = DateTime.Now }));
                }
                // DepartmentApproval takes the signature's value: 1 for the approved request and 2
                // for the refused one.
                Assert.Equal(1, service.GetById(ids[0]).DepartmentApproval);
                Assert.Equal(2, service.GetById(ids[1]).DepartmentApproval);
                // An approved request can no longer be removed by its filer.
                Assert.Throws<CustomException>(() => service.Remove(ids[0], 4100));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IChangeDayOffRequestAppService>(scope);
                // Cancelling the approved request succeeds once.
                service.CancelRequest(ids[0], 4100, DateTime.Now);
                // A repeated cancel and a cancel of the refused request both fail as not existing.
                Assert.Throws<NotExistException>(() => service.CancelRequest(ids[0], 4100, DateTime.Now));
                Assert.Throws<NotExistException>(() => service.CancelRequest(ids[1], 4100, DateTime.Now));
            }
        }

        [Fact]
        public async Task AttendanceSignaturesMoveTheirRequestsToApproved()
        {
            // Four employees with their own tracks for finger print, permission, compensation and
            // vacation, signed by 4111, 4121, 4131 and 4141.
            Setup(4110, 7, ("WFStartPeriodTransaction", "1"));
            Setup(4120, 16);
            Setup(4130, (int)RequestType.CompensationDayOfRequest);
            Setup(4140, 11);
            // The finger print type here has no name; it only needs a monthly limit of 2.
            Save(new FingerPrintType { FingerPrintTypeCode = 4110, RequestMaxNumberInMonth = 2 }, new TimePermissionsKind { ComeLateOrOutEarly = 1, Name = "Kind 1", Arabic_Name = "Kind 1" }, new TimePermissionsType { TimePermissionCode = 4120, Name = "Permission", Arabic_Name = "Permission" },
                new FactorType { FactorTypeCode = 1, Name = "Factor 1", Arabic_Name = "Factor 1" }, new CompensationAllowanceType { CompensationAllowanceTypeCode = 4130, Name = "Allowance", Arabic_Name = "Allowance", FactorTypeCode = 1, Factor = 1 },
                new VacationType { VacationCode = 240, Name = "Unpaid", Arabic_Name = "Unpaid" });
            using (var scope = _factory.Services.CreateScope())
            {
                var fingerPrints = Service<IFingerPrintRequestAppService>(scope);
                var fingerPrint = new FingerPrintRequestDto { EmployeeId = 4110, FingerPrintTypeCode = 4110, RequestDate = DateTime.Today, RequestTime = new TimeSpan(8, 0, 0), RecordAddBy = 4110, RecordAddDate = DateTime.Now };
                await fingerPrints.SaveFingerPrintRequest(fingerPrint);
                var fingerPrintSignatures = Service<IFingerPrintRequestSignaturesAppService>(scope);
                var fingerPrintSignature = (await fingerPrintSignatures.GetFingerPrintRequestSignature(fingerPrint.FingerPrintRequestId.Value)).Single();
                // Each block files a request, reads its single signature, approves it as the
                // track's signer, and expects 0 back and then DepartmentApproval 1.
                Assert.Equal(0, fingerPrintSignatures.SaveSignature(new FingerPrintRequestSignatureDto { FingerPrintRequestSignatureId = fingerPrintSignature.FingerPrintRequestSignatureId, FingerPrintRequestId = fingerPrint.FingerPrintRequestId.Value, UserId = 4111, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now }));
                Assert.Equal(1, (await fingerPrints.GetById(fingerPrint.FingerPrintRequestId.Value)).DepartmentApproval);

                var permissions = Service<IPermissionRequestAppService>(scope);
                var permission = new PermissionRequestDto { EmployeeId = 4120, TimePermissionCode = 4120, ComeLateOrOutEarly = 1, PermissionsDate = DateTime.Today, TimeFrom = new TimeSpan(9, 0, 0), TimeTo = new TimeSpan(10, 0, 0), TotalMinutes = 60, Reason = "Errand", AddBy = 4120, AddDate = DateTime.Now };
                await permissions.SavePermissionRequest(permission);
                var permissionSignatures = Service<IPermissionRequestSignaturesAppService>(scope);
                var permissionSignature = (await permissionSignatures.GetPermissionRequestsSignatures(permission.PermissionRequestId.Value)).Single();
                Assert.Equal(0, permissionSignatures.SaveSignature(new PermissionRequestSignatureDto { PermissionRequestSignatureId = permissionSignature.PermissionRequestSignatureId, PermissionRequestId = permission.PermissionRequestId.Value, UserId = 4121, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now }));
                Assert.Equal(1, (await permissions.GetById(permission.PermissionRequestId.Value)).DepartmentApproval);

                var compensations = Service<ICompensationDayOfRequestAppService>(scope);
                var compensation = new CompensationRequestForADayOfRestDto { EmployeeCode = 4130, CompensationAllowanceTypeCode = 4130, RequestDate = DateTime.Today, RequestReason = "Worked", RecordAddBy = 4130, RecordAddDate = DateTime.Now };
                await compensations.SaveCompensationDayOfRequest(compensation);
                var compensationId = compensation.CompensationRequestForADayOfRestId.Value;
                var compensationSignatures = Service<ICompensationDayOfRequestSignatureAppService>(scope);
                var compensationSignature = (await compensationSignatures.GetCompensationRequestsSignatures(compensationId)).Single();
                Assert.Equal(0, compensationSignatures.SaveSignature(new CompensationRequestForADayOfRestSignatureDto { CompensationRequestForADayOfRestSignatureId = compensationSignature.CompensationRequestForADayOfRestSignatureId, CompensationRequestForADayOfRestId = compensationId, UserId = 4131, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now }));
                Assert.Equal(1, compensations.GetById(compensationId).DepartmentApproval);

                var vacations = Service<ICombinedVacationRequestAppService>(scope);
                var vacation = Vacation(4140, 240, DateTime.Today.AddDays(1));
                await vacations.SaveVacationRequest(vacation);
                // The vacation signature lookup takes the VacationRequestId read back through
                // GetById for the filed unit.
                var vacationId = (await vacations.GetById((long)vacation.UnitNumber)).VacationRequestId.Value;
                var vacationSignatures = Service<ICombinedVacationsRequestSignatureAppService>(scope);
                var vacationSignature = (await vacationSignatures.GetCombinedVacationsRequestSignature(vacationId)).Single();
                Assert.Equal(0, vacationSignatures.SaveSignature(new CombinedVacationRequestSignatureDto { VacationRequestSignatureId = vacationSignature.VacationRequestSignatureId, VacationRequestId = vacationId, UserId = 4141, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now }));
                Assert.Equal(1, (await vacations.GetById((long)vacation.UnitNumber)).DepartmentApproval);
            }
        }

        [Fact]
        public async Task APermissionWithoutItsRequiredReasonAndAFingerPrintBeyondTheMonthlyLimitAreRefused()
        {
            // Permissions use type 16 for 4150, and finger prints use type 7 with a limit of one
            // per month for 4160.
            Setup(4150, 16);
            Setup(4160, 7, ("WFStartPeriodTransaction", "1"));
            Save(new TimePermissionsKind { ComeLateOrOutEarly = 1, Name = "Kind 1", Arabic_Name = "Kind 1" }, new TimePermissionsType { TimePermissionCode = 4150, Name = "Reasoned", Arabic_Name = "Reasoned", ReasonRequired = true }, new FingerPrintType { FingerPrintTypeCode = 4160, RequestMaxNumberInMonth = 1 });
            using (var scope = _factory.Services.CreateScope())
            {
                var permissions = Service<IPermissionRequestAppService>(scope);
                // Type 4150 requires a reason, and this dto gives none.
                var permission = new PermissionRequestDto { EmployeeId = 4150, TimePermissionCode = 4150, ComeLateOrOutEarly = 1, PermissionsDate = DateTime.Today, TimeFrom = new TimeSpan(9, 0, 0), TimeTo = new TimeSpan(10, 0, 0), TotalMinutes = 60, AddBy = 4150, AddDate = DateTime.Now };
                await Assert.ThrowsAsync<CustomException>(() => permissions.SavePermissionRequest(permission));
                // The refused save leaves the dto without an id.
                Assert.Null(permission.PermissionRequestId);
                var fingerPrints = Service<IFingerPrintRequestAppService>(scope);
                // The first finger print of the month is accepted; the second, at 17:00 the same
                // day, exceeds the limit of 1 and is refused.
                await fingerPrints.SaveFingerPrintRequest(new FingerPrintRequestDto { EmployeeId = 4160, FingerPrintTypeCode = 4160, RequestDate = DateTime.Today, RequestTime = new TimeSpan(8, 0, 0), RecordAddBy = 4160, RecordAddDate = DateTime.Now });
                await Assert.ThrowsAsync<CustomException>(() => fingerPrints.SaveFingerPrintRequest(new FingerPrintRequestDto { EmployeeId = 4160, FingerPrintTypeCode = 4160, RequestDate = DateTime.Today, RequestTime = new TimeSpan(17, 0, 0), RecordAddBy = 4160, RecordAddDate = DateTime.Now }));
            }
        }

        /// <summary>
        /// Search filter shared by the tests: the employee as both filer and user, DeptPending on,
        /// first page of ten rows.
        /// </summary>
        private static RequestSearchDto Search(int employee)
        {
            return new RequestSearchDto { SrchEmployeeId = employee, SrchUserId = employee, DeptPending = true, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageIndex = 1, PageSize = 10 } };
        }
    }
}
