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
    [Collection("Workflow")]
    public class AdministrativeRequestsTests
    {
        private readonly WorkflowFactory _factory;

        public AdministrativeRequestsTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>Employee 3000+10n, signer 3001+10n (user type 15 on step 1), track 3000+n of the type.</summary>
        private (int Employee, int Signer, int Track) Setup(int n, int requestType)
        {
            int employee = 3000 + 10 * n, signer = employee + 1, track = 3000 + n;
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                if (context.Find<WfRequestType>(requestType) == null)
                {
                    context.Add(new WfRequestType { RequestTypeId = requestType, RequestTypeName = "Type " + requestType, RequestTypeNameEn = "Type " + requestType, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                }
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                }
                string unit = "H2-" + n;
                context.Add(new Department { DepartmentCode = unit, Name = unit, ArabicName = unit });
                context.Add(new Section { SectionCode = unit, Name = unit, ArabicName = unit, DepartmentCode = unit, ManagerCode = signer });
                context.Add(new Position { PositionCode = unit, Name = unit, ArabicName = unit });
                var staff = TestData.Employee(context, employee, unit);
                staff.DepartmentCode = unit;
                staff.PositionCode = unit;
                TestData.Employee(context, signer);
                context.Add(new WfTrack { TrackId = track, TrackName = "Track " + track, TrackNameEn = "Track " + track, RequestTypeId = requestType, IsOrdered = true });
                context.Add(new WfTrackDetail { TrackId = track, StepNumber = 1, UserTypeId = 15, UserId = signer });
                context.Add(new WfEmployeeTrack { EmployeeCode = employee, RequestTypeId = requestType, TrackId = track });
                context.SaveChanges();
            }
            return (employee, signer, track);
        }

        private static WfMasterRequestDto Request(int requestType, int employee, int track)
        {
            return new WfMasterRequestDto { RequestTypeCode = requestType, TrackCode = track, EmployeeCode = employee, CreatedBy = employee, RequestDate = DateTime.Today, CreationDate = DateTime.Now };
        }

        private static RequestSearchDto Search(int employee)
        {
            return new RequestSearchDto { SrchEmployeeId = employee, SrchUserId = employee, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageSize = 10 } };
        }

        private T Service<T>(IServiceScope scope) where T : class
        {
            return scope.ServiceProvider.GetRequiredService<T>();
        }

        private List<WfMasterRequestsSignature> Signatures(int masterRequestCode)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                return scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<WfMasterRequestsSignature>().Where(p => p.MasterRequestCode == masterRequestCode).OrderBy(p => p.StepNumber).ToList();
            }
        }

        [Fact]
        public void BackToWorkRequestIsFiledReadEditedSearchedAndRemoved()
        {
            var (employee, signer, track) = Setup(1, 39);
            var dto = Request(39, employee, track);
            dto.BackToWorkRequest = new BackToWorkRequestDto { BackToWorkDate = DateTime.Today };
            using (var scope = _factory.Services.CreateScope())
            {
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
                Assert.ThrowsAsync<ConflictException>(() => service.Remove(code, signer)).Wait();
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IBackToWorkRequestAppService>(scope);
                Assert.True(service.Remove(code, employee).Result > 0);
                Assert.Throws<NotExistException>(() => service.GetById(code));
            }
        }
    }
}
