using System;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.BasicData;
using BLL.Workflow._IAppServices.RecruitRequests;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.RecruitRequests.Dto;
using SharedKernel.Global;
using Xunit;

namespace Workflow.Tests
{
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
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                TestData.Employee(context, employeeCode);
                TestData.Employee(context, signerCode);
                if (context.Find<WfRequestType>(requestTypeId) == null)
                {
                    context.Add(new WfRequestType { RequestTypeId = requestTypeId, RequestTypeName = "Type " + requestTypeId, RequestTypeNameEn = "Type " + requestTypeId, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                }
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                }
                context.Add(new WfTrack { TrackId = trackId, TrackName = "Track " + trackId, TrackNameEn = "Track " + trackId, RequestTypeId = requestTypeId, IsOrdered = true });
                context.Add(new WfTrackDetail { TrackId = trackId, StepNumber = 1, UserTypeId = 15, UserId = signerCode });
                context.Add(new WfEmployeeTrack { EmployeeCode = employeeCode, RequestTypeId = requestTypeId, TrackId = trackId });
                context.SaveChanges();
            }
        }

        /// <summary>The service as a controller readies it: log data and mail settings of the acting user.</summary>
        private T Service<T>(IServiceScope scope, int actionBy = 0)
        {
            var service = scope.ServiceProvider.GetRequiredService<T>();
            if (service is ILogData log)
            {
                log.LogData = HeaderData.CreateLogData("127.0.0.1", actionBy, 0, "test", false);
            }
            if (service is ISendMailData mail)
            {
                mail.SendMailData = HeaderData.SendMailData(false, false);
            }
            return service;
        }

        private static WfMasterRequestDto Request(int requestTypeId, int employeeCode)
        {
            return new WfMasterRequestDto { RequestTypeCode = requestTypeId, EmployeeCode = employeeCode, CreatedBy = employeeCode, RequestDate = DateTime.Today, CreationDate = DateTime.Now, Notes = "filed" };
        }

        [Fact]
        public async Task NewJobRequestIsFiledWithItsFirstSignatureEditedSearchedAndRemoved()
        {
            Track(26, 5001, 5001, 5002);
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<INewJobRequestAppService>(scope);
                var dto = Request(26, 5001);
                dto.NewJobRequestNavigations = new NewJobRequestDto { Name = "Analyst", SectionCode = "S5001" };
                await service.SaveNewJobRequest(dto);
                var saved = await service.GetById(dto.MasterRequestCode.Value);
                Assert.Equal("Analyst", saved.NewJobRequestNavigations.Name);
                var signature = Assert.Single(saved.WfMasterRequestsSignatures);
                Assert.Equal(5002, signature.UserCode);
                Assert.Equal(1, signature.Turn);

                saved.NewJobRequestNavigations.Name = "Engineer";
                saved.ModifiedBy = 5001;
                saved.ModificationDate = DateTime.Now;
                await service.SaveNewJobRequest(saved);
                Assert.Equal("Engineer", service.GetWithOutSigById(dto.MasterRequestCode.Value).NewJobRequestNavigations.Name);
                var found = service.GetAll(new RequestSearchDto { SrchEmployeeId = 5001, PagingRequest = new PagingRequest { PageSize = 10 } });
                Assert.Contains(found.Items, p => p.MasterRequestCode == dto.MasterRequestCode);
                Assert.Equal(1, await service.Remove(dto.MasterRequestCode.Value, 5001) > 0 ? 1 : 0);
            }
        }

        [Fact]
        public void BasicDataServicesListAddEditAndCountVacancies()
        {
            var type = new ScholarshipTypeDto { Name = "Master", Arabic_Name = "M" };
            using (var scope = _factory.Services.CreateScope())
            {
                Service<IScholarshipTypeAppService>(scope).Save(type);
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var types = Service<IScholarshipTypeAppService>(scope);
                types.Save(new ScholarshipTypeDto { Name = "Doctorate", Arabic_Name = "D" }, type.ScholarshipTypeCode);
                Assert.Equal("Doctorate", types.GetById(type.ScholarshipTypeCode).Name);
                Assert.Contains(types.GetAll(), p => p.ScholarshipTypeCode == type.ScholarshipTypeCode);
                types.Remove(type.ScholarshipTypeCode);
                Assert.ThrowsAny<Exception>(() => types.GetById(type.ScholarshipTypeCode));

                var context = Service<WorkflowContext>(scope);
                context.Add(new Budget { SectionCode = "S5010", PositionCode = "P5010", Budget1 = 10, Actual = 7 });
                context.SaveChanges();
                var budget = Service<IBudgetService>(scope).GetPostionBudgetDetails("P5010", "S5010", 5010);
                Assert.Equal(10, budget.Budget1);
                Assert.Equal(3, budget.VacanciesCount);
            }
        }
    }
}
