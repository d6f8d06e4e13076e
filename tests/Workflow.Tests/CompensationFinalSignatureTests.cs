/*
 * Follows a compensation day request from filing, through the department signature, to its
 * final-approval track. Each phase runs in its own DI scope, so each one reads what the previous
 * phase saved. The test checks that the final chain must be signed in step order. It also checks
 * that each final save returns the next signer, 0 after the last step. At the end it checks the
 * approvals and cost center written back to the request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices.AttendanceRequests;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;
using DALTATO.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.Resource;
using Xunit;

namespace Workflow.Tests
{
    [Collection("Workflow")]
    public class CompensationFinalSignatureTests
    {
        private readonly WorkflowFactory _factory;
        /// <summary>
        /// Reuses the attendance tests' Setup, Save and Service helpers over the same factory.
        /// </summary>
        private readonly AttendanceRequestsTests _attendance;

        public CompensationFinalSignatureTests(WorkflowFactory factory)
        {
            _factory = factory;
            _attendance = new AttendanceRequestsTests(factory);
        }

        [Fact]
        public async Task CompensationDayApprovedByTheDepartmentIsSignedAlongItsFinalTrackInTurn()
        {
            _attendance.Setup(4500, (int)RequestType.CompensationDayOfRequest, ("WFStartPeriodTransaction", "1"));
            _attendance.Setup(4510, (int)RequestType.CompensationDayOfRequest);
            _attendance.Save(new FactorType { FactorTypeCode = 1, Name = "Factor 1", Arabic_Name = "Factor 1" }, new CompensationAllowanceType { CompensationAllowanceTypeCode = 4500, Name = "Allowance", Arabic_Name = "Allowance", FactorTypeCode = 1, Factor = 1 },
                new WfTrackDetail { TrackId = 4510, StepNumber = 2, UserTypeId = 15, UserId = 4510 });
            long id;
            using (var scope = _factory.Services.CreateScope())
            {
                var dto = new CompensationRequestForADayOfRestDto { EmployeeCode = 4500, CompensationAllowanceTypeCode = 4500, FinalApprovalTrackCode = 4510, RequestDate = DateTime.Today, RequestReason = "Worked", RecordAddBy = 4500, RecordAddDate = DateTime.Now };
                await _attendance.Service<ICompensationDayOfRequestAppService>(scope).SaveCompensationDayOfRequest(dto);
                // The id comes back on the DTO that the save filled in.
                id = dto.CompensationRequestForADayOfRestId.Value;
            }
            using (var scope = _factory.Services.CreateScope())
            {
                var signatures = _attendance.Service<ICompensationDayOfRequestSignatureAppService>(scope);
                // Single requires that filing created exactly one department signature.
                var signature = (await signatures.GetCompensationRequestsSignatures(id)).Single();
                // Approved = 1 is ApprovedTypes.Approved; this approval is what produces the final
                // signature chain read below.
                signatures.SaveSignature(new CompensationRequestForADayOfRestSignatureDto { CompensationRequestForADayOfRestSignatureId = signature.CompensationRequestForADayOfRestSignatureId, CompensationRequestForADayOfRestId = id, UserId = 4501, Approved = 1, SignatureComment = "Done", SignatureDate = DateTime.Now });
            }
            long[] finalIds;
            using (var scope = _factory.Services.CreateScope())
            {
                // Ordered by StepNumber, so finalIds[0] is step 1 and finalIds[1] is step 2.
                var chain = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<CompensationRequestFinalDayRestSignature>().Where(p => p.CompensationRequestForADayOfRestId == id).OrderBy(p => p.StepNumber).ToList();
                // Step 1 (user 4511) has Turn 0 and step 2 (user 4510) has Turn 2.
                Assert.Equal(new[] { (4511, 0), (4510, 2) }, chain.Select(p => (p.UserId, (int)p.Turn)));
                finalIds = chain.Select(p => p.CompensationRequestFinalDayRestSignatureId).ToArray();
            }
            // Opens a fresh scope for each call to the final signature service.
            T Final<T>(Func<ICompensationDayOfRequestFinalSignatureAppService, T> call)
            {
                using (var scope = _factory.Services.CreateScope())
                {
                    return call(_attendance.Service<ICompensationDayOfRequestFinalSignatureAppService>(scope));
                }
            }
            // CostCenter "CC1" set here is the value later expected on the request itself.
            CompensationRequestFinalDayRestSignatureDto Sign(int step, int user) => new CompensationRequestFinalDayRestSignatureDto { CompensationRequestFinalDayRestSignatureId = finalIds[step], CompensationRequestForADayOfRestId = id, UserId = user, Approved = 1, SignatureDate = DateTime.Now, CompensationDayAfterFactor = 1, CostCenter = "CC1" };
            // Signing step 2 before step 1 must fail with the not-your-turn message.
            var early = Assert.Throws<CustomException>(() => Final(f => f.SaveFinalSignature(Sign(1, 4510))));
            Assert.Equal(WorkflowCommonRes.SignatureNotPendingYourTurn, early.Message);
            // The details carry the allowance type's name saved earlier, "Allowance".
            Assert.Equal("Allowance", Final(f => f.GetFinalSigWithDetails(finalIds[0])).CompensationRequestForAdayOfRest.CompensationAllowanceTypeName);
            // Signing step 1 returns 4510, the user who signs step 2.
            Assert.Equal(4510, Final(f => f.SaveFinalSignature(Sign(0, 4511))));
            // Signing the last step returns 0, as no signer follows.
            Assert.Equal(0, Final(f => f.SaveFinalSignature(Sign(1, 4510))));
            using (var scope = _factory.Services.CreateScope())
            {
                var request = scope.ServiceProvider.GetRequiredService<WorkflowContext>().Set<CompensationRequestForADayOfRest>().Single(p => p.CompensationRequestForADayOfRestId == id);
                // Both approvals read 1 and the final signature's cost center was copied onto the
                // request.
                Assert.Equal((1, 1, "CC1"), ((int)request.DepartmentApproval, (int)request.FinalApproval, request.CostCenter));
            }
        }
    }
}
