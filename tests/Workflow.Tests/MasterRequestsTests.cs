using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DALTATO.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow;
using SharedKernel.Global;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class MasterRequestsTests
    {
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
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                TestData.Statuses(context);
                if (context.Find<UserType>((int)PersonalUserType.SpecifiedUser) == null)
                    context.Add(new UserType { UserTypeCode = (int)PersonalUserType.SpecifiedUser, Name = "Specified", ArabicName = "Specified" });
                foreach (var code in new[] { requester }.Concat(signers).Where(c => context.Find<Employee>(c) == null))
                    TestData.Employee(context, code);
                var track = TestData.RequestType(context, requester, requester);
                track.IsOrdered = ordered;
                for (int i = 0; i < signers.Length; i++)
                    context.Add(new WfTrackDetail { TrackId = requester, StepNumber = i + 1, UserTypeId = (int)PersonalUserType.SpecifiedUser, UserId = signers[i] });
                context.Add(new WfEmployeeTrack { EmployeeCode = requester, RequestTypeId = requester, TrackId = requester });
                context.SaveChanges();
            }
        }

        private int File(int requester, DateTime? requestDate = null)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsAppService>();
                service.LogData = new LogData { UserCode = requester };
                var dto = new WfMasterRequestDto { RequestTypeCode = requester, TrackCode = requester, EmployeeCode = requester, CreatedBy = requester, RequestDate = requestDate ?? DateTime.Today, CreationDate = DateTime.Now };
                var entity = service.Add(dto, out List<EmployeeDto> mail);
                scope.ServiceProvider.GetRequiredService<IUnitOfWork>().Commit();
                return entity.MasterRequestCode;
            }
        }

        private List<WfMasterRequestsSignature> Signatures(int masterRequestCode, out WfMasterRequest request)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                request = context.WfMasterRequests.AsNoTracking().Single(p => p.MasterRequestCode == masterRequestCode);
                return context.Set<WfMasterRequestsSignature>().AsNoTracking().Where(p => p.MasterRequestCode == masterRequestCode).OrderBy(p => p.StepNumber).ToList();
            }
        }

        private async Task<int> Sign(WfMasterRequestsSignature signature, int requestType, byte approved, string comment = "ok", int? user = null)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IMasterRequestsSignatureAppService>();
                service.LogData = new LogData { UserCode = user ?? signature.UserCode };
                service.SendMailData = new SendMailData { IsSendMail = false };
                return await service.SaveSignature(new WfMasterRequestsSignatureDto
                {
                    MasterRequestSignatureCode = signature.MasterRequestSignatureCode, MasterRequestCode = signature.MasterRequestCode, RequestTypeCode = requestType,
                    UserCode = user ?? signature.UserCode, StepNumber = signature.StepNumber, Turn = 1, Approved = approved, SignatureComment = comment, SignatureDate = DateTime.Now
                });
            }
        }

        [Fact]
        public async Task ARequestIsFiledAndSignedAlongItsOrderedTrackToApproval()
        {
            Setup(6001, true, 6002, 6003);
            var code = File(6001);
            var signatures = Signatures(code, out var request);
            Assert.Equal(new[] { 6002, 6003 }, signatures.Select(p => p.UserCode));
            Assert.Equal(new[] { 0, 2 }, signatures.Select(p => (int)p.Turn));

            Assert.Equal(6003, await Sign(signatures[0], 6001, 1));
            signatures = Signatures(code, out request);
            Assert.Equal(0, request.DepartmentApproval);
            Assert.Equal(0, signatures[1].Turn);

            Assert.Equal(0, await Sign(signatures[1], 6001, 1));
            Signatures(code, out request);
            Assert.Equal(1, request.DepartmentApproval);
        }
    }
}
