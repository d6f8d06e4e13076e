using System;
using System.Linq;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AttendanceRrequests;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DALTATO.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using SharedKernel.Global;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class AttendanceRequestsTests
    {
        private readonly WorkflowFactory _factory;

        public AttendanceRequestsTests(WorkflowFactory factory)
        {
            _factory = factory;
        }

        /// <summary>Employee <paramref name="id"/> and signer id+1 on track id for the request type.</summary>
        private void Setup(int id, int requestTypeId, params (string Key, string Value)[] config)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                TestData.Employee(context, id);
                TestData.Employee(context, id + 1);
                if (context.Find<WfRequestType>(requestTypeId) == null)
                {
                    context.Add(new WfRequestType { RequestTypeId = requestTypeId, RequestTypeName = "Type " + requestTypeId, RequestTypeNameEn = "Type " + requestTypeId, SenderFrom = "workflow@example.test", SenderHostName = "127.0.0.1", SenderName = "Workflow", SenderPassword = "", SenderUserName = "" });
                }
                if (context.Find<UserType>(15) == null)
                {
                    context.Add(new UserType { UserTypeCode = 15, Name = "Specified user", ArabicName = "Specified user" });
                }
                var track = new WfTrack { TrackId = id, TrackName = "Track " + id, TrackNameEn = "Track " + id, RequestTypeId = requestTypeId, IsOrdered = true };
                track.WfTrackDetails.Add(new WfTrackDetail { StepNumber = 1, UserTypeId = 15, UserId = id + 1 });
                context.Add(track);
                context.Add(new WfEmployeeTrack { EmployeeCode = id, RequestTypeId = requestTypeId, TrackId = id });
                foreach (var item in config.Where(c => context.Find<ConfigParameter>(c.Key) == null))
                {
                    context.Add(new ConfigParameter { ConfigKey = item.Key, ConfigValue = item.Value });
                }
                foreach (var code in new[] { 1, 2, 3, 4, 5, 6, 7, 8 }.Where(c => !context.Set<EmailTemplate>().Any(t => t.EmailTemplateTypeCode == c)))
                {
                    context.Add(new EmailTemplate { EmailTemplateTypeCode = code, Subject = "Subject " + code, Body = "Body " + code });
                }
                context.SaveChanges();
            }
        }

        private T Service<T>(IServiceScope scope)
        {
            var service = scope.ServiceProvider.GetRequiredService<T>();
            if (service is ILogData logData)
            {
                logData.LogData = HeaderData.CreateLogData("127.0.0.1", 4000, 0, "test", false);
            }
            if (service is ISendMailData sendMailData)
            {
                sendMailData.SendMailData = HeaderData.SendMailData(false, false);
            }
            return service;
        }

        [Fact]
        public void ChangeDayOffRequestIsFiledReadSearchedAndRemoved()
        {
            Setup(4000, 12, ("WFCheckDayOffDependOn", "3"));
            using (var scope = _factory.Services.CreateScope())
            {
                var service = Service<IChangeDayOffRequestAppService>(scope);
                var dto = new ChangeDayoffRequestDto { EmployeeId = 4000, RequestDate = DateTime.Today, RecordAddBy = 4000, RecordAddDate = DateTime.Now };
                service.SaveChangeDayOffRequest(dto);
                var id = dto.ChangeDayoffRequestId.Value;
                var saved = service.GetById(id);
                Assert.Equal(4000, saved.TrackCode);
                Assert.Equal(4001, saved.ChangeDayoffRequestSignatureCodeNavigation.Single().UserId);
                Assert.NotNull(service.GetDetails(id));
                var page = service.GetAll(new RequestSearchDto { SrchEmployeeId = 4000, SrchUserId = 4000, DeptPending = true, PagingRequest = new DALTATO.ExtensionMethods.Paging.PagingRequest { PageIndex = 1, PageSize = 10 } });
                Assert.True(page.Items.Single(p => p.ChangeDayoffRequestId == id).IsEdit);
                var twice = Assert.Throws<CustomException>(() => service.SaveChangeDayOffRequest(new ChangeDayoffRequestDto { EmployeeId = 4000, RequestDate = DateTime.Today, RecordAddBy = 4000, RecordAddDate = DateTime.Now }));
                Assert.Throws<CustomException>(() => service.Remove(id, 4001));
                Assert.Equal(1, service.Remove(id, 4000) > 0 ? 1 : 0);
                Assert.Throws<NotExistException>(() => service.GetById(id));
            }
        }
    }
}
