using System;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices.AttendanceRequests;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow.AttendanceRequests.Dto;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class CompensationFinalSignatureTests
    {
        private readonly WorkflowFactory _factory;
        private readonly AttendanceRequestsTests _attendance;

        public CompensationFinalSignatureTests(WorkflowFactory factory)
        {
            _factory = factory;
            _attendance = new AttendanceRequestsTests(factory);
        }

        [Fact]
        public async Task CompensationDayApprovedByTheDepartmentIsFinallyApprovedByItsFinalSigner()
        {
            _attendance.Setup(4500, (int)RequestType.CompensationDayOfRequest, ("WFStartPeriodTransaction", "1"));
            _attendance.Setup(4510, (int)RequestType.CompensationDayOfRequest);
            _attendance.Save(new FactorType { FactorTypeCode = 1, Name = "Factor 1", Arabic_Name = "Factor 1" }, new CompensationAllowanceType { CompensationAllowanceTypeCode = 4500, Name = "Allowance", Arabic_Name = "Allowance", FactorTypeCode = 1, Factor = 1 });
            long id;
            using (var scope = _factory.Services.CreateScope())
            {
                var compensations = _attendance.Service<ICompensationDayOfRequestAppService>(scope);
                var dto = new CompensationRequestForADayOfRestDto { EmployeeCode = 4500, CompensationAllowanceTypeCode = 4500, RequestDate = DateTime.Today, RequestReason = "Worked", RecordAddBy = 4500, RecordAddDate = DateTime.Now };
                await compensations.SaveCompensationDayOfRequest(dto);
                id = dto.CompensationRequestForADayOfRestId.Value;
                var signatures = _attendance.Service<ICompensationDayOfRequestSignatureAppService>(scope);
                var signature = (await signatures.GetCompensationRequestsSignatures(id)).Single();
                signatures.SaveSignature(new CompensationRequestForADayOfRestSignatureDto { CompensationRequestForADayOfRestSignatureId = signature.CompensationRequestForADayOfRestSignatureId, CompensationRequestForADayOfRestId = id, UserId = 4501, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now });
            }
            // No code path sets the final track or builds the final rows: they are written here.
            long finalId;
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<WorkflowContext>();
                context.Set<CompensationRequestForADayOfRest>().Single(p => p.CompensationRequestForADayOfRestId == id).FinalApprovalTrackCode = 4510;
                var final = new CompensationRequestFinalDayRestSignature { CompensationRequestForADayOfRestId = id, UserId = 4511, UserTypeCode = 15, StepNumber = 1 };
                context.Add(final);
                context.SaveChanges();
                finalId = final.CompensationRequestFinalDayRestSignatureId;
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var finals = _attendance.Service<ICompensationDayOfRequestFinalSignatureAppService>(scope);
                Assert.Equal(0, finals.SaveFinalSignature(new CompensationRequestFinalDayRestSignatureDto { CompensationRequestFinalDayRestSignatureId = finalId, CompensationRequestForADayOfRestId = id, UserId = 4511, Approved = 1, SignatureDate = DateTime.Now, CompensationDayAfterFactor = 1, CostCenter = "CC1" }));
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var request = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<CompensationRequestForADayOfRest>().Single(p => p.CompensationRequestForADayOfRestId == id);
                Assert.Equal(1, request.DepartmentApproval);
                Assert.Equal(1, request.FinalApproval);
                Assert.Equal("CC1", request.CostCenter);
            }
        }
    }
}
