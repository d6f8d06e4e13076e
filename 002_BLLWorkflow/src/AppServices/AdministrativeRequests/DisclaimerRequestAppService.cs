/*
 * Builds and queues the signature rows for a disclaimer request from its workflow track. The first
 * step is the lowest-numbered one that is not T_ExceptionalSet. It must resolve to an employee,
 * who may be replaced by a delegate, and that signer is the only one returned to the caller. Each
 * later step is resolved the same way without a delegation lookup. A skippable step with no signer
 * is dropped, and later step numbers shift down to close the gap. An unresolvable first step, or a
 * gap on a non-skippable step, throws CustomException.
 */
using AutoMapper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Helper;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.Resource;
using DALTATO.Encryption;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System.Collections.Generic;
using System.Linq;
using DALTATO.Firebase;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class DisclaimerRequestAppService : WFCommonRequestFunctions, _IAppServices.AdministrativeRequests.IDisclaimerRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public DisclaimerRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns the employees to notify, which is only the first step's signer, or that signer's
        /// delegate. requestType is stored on every row and is also used for the delegation lookup.
        /// </summary>
        public List<EmployeeDto> SaveDisclaimerRequest(DisclaimerRequestDto disclaimerRequestDto
            , RequestType requestType)
        {
            var employeeList = new List<EmployeeDto>();
            var requestEmployeeCode = disclaimerRequestDto.EmployeeCode;
            var wfTrack = _unitOfWork.TrackRepo.GetById(disclaimerRequestDto.DisclaimerTrackCode);
            var disclaimerRequestSignatures = new List<DisclaimerRequestSignature>();
            // counter holds the number of skippable steps dropped so far. Below, First() throws
            // when the track has no step other than T_ExceptionalSet ones.
            var counter = 0;
            //Get first Step
            var trackDetail =
                wfTrack.WfTrackDetails.Where(p => p.UserTypeId != (int)WfUserType.T_ExceptionalSet)
                    .OrderBy(p => p.StepNumber)
                    .First();
            // GetEmployeeType combines the requester with the step's user type and user id, and
            // GetEmployeeByUserType turns that into a concrete employee.
            int? userType = _unitOfWork.EmployeeRepo.GetEmployeeType(disclaimerRequestDto.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId, "");

            var firstTrackEmployee = GetEmployeeByUserType(userType, trackDetail.UserTypeId, trackDetail.UserId);
            // The first step cannot be skipped: a missing employee or a UserId of 0 throws, with
            // the step's user type name in the message.
            if (firstTrackEmployee == null || firstTrackEmployee.UserId == 0)
            {
                throw new CustomException(
                    string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound,
                        GetUserTypeName(trackDetail.UserTypeId)));
            }

            // Looks up a delegate of the first signer for this request type and requester on the
            // request's creation date. A null result keeps the original signer.
            var firstTrackEmployeeDelegation = MapFromEmpDelegation(
                _unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(disclaimerRequestDto.CreationDate
                    , firstTrackEmployee.EmployeeCode, requestType, requestEmployeeCode));

            // A delegation that maps to UserId 0 is an error rather than a fallback to the
            // original signer.
            if (firstTrackEmployeeDelegation != null && firstTrackEmployeeDelegation.UserId == 0)
            {
                throw new CustomException(
                    string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound,
                        GetUserTypeName(trackDetail.UserTypeId)));
            }

            // When a delegate exists, it replaces the original signer both in the returned list
            // and in the row's UserCode.
            employeeList.Add(firstTrackEmployeeDelegation ?? firstTrackEmployee);

            var userCode = firstTrackEmployeeDelegation?.UserId ?? firstTrackEmployee.UserId;

            // The first row gets Turn 0, and every later row gets Turn 2.
            disclaimerRequestSignatures.Add(new DisclaimerRequestSignature
            {
                UserCode = userCode,
                StepNumber = trackDetail.StepNumber,
                Turn = 0,
                Approved = 0,
                RequestCode = disclaimerRequestDto.RequestCode,
                RequestTypeId = (int)requestType,
                UserTypeCode = trackDetail.UserTypeId
            });

            //Get Other Step
            foreach (var track in wfTrack.WfTrackDetails
                .Where(p => p.StepNumber > trackDetail.StepNumber
                && p.UserTypeId != (int)WfUserType.T_ExceptionalSet))
            {
                // Only steps numbered strictly above the first step are visited, in the
                // collection's order. A step that shares the first step's number gets no row.
                userType = _unitOfWork.EmployeeRepo.GetEmployeeType(disclaimerRequestDto.EmployeeCode, track.UserTypeId, track.UserId, "");

                var otherEmployeeTrack = GetEmployeeByUserType(userType, track.UserTypeId, track.UserId);

                if (otherEmployeeTrack == null || otherEmployeeTrack.UserId == 0)
                {
                    // A missing signer is fatal only on a non-skippable step. A skippable step
                    // only increases counter.
                    if (!track.Skippable)
                    {
                        throw new CustomException(
                            string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound,
                                GetUserTypeName(track.UserTypeId)));
                    }

                    counter += 1;
                }

                // A step whose lookup returned no user, or a user with UserId 0, gets no
                // signature row.
                if (otherEmployeeTrack != null && otherEmployeeTrack.UserId != 0)
                {
                    // StepNumber is lowered by the number of steps skipped so far. For example,
                    // steps 1 to 4 with step 2 skipped give rows numbered 1, 2 (from step 3) and 3
                    // (from step 4).
                    disclaimerRequestSignatures.Add(new DisclaimerRequestSignature
                    {
                        UserCode = otherEmployeeTrack.UserId,
                        StepNumber = track.StepNumber - counter,
                        Approved = 0,
                        Turn = 2,
                        RequestCode = disclaimerRequestDto.RequestCode,
                        RequestTypeId = (int)requestType,
                        UserTypeCode = track.UserTypeId
                    });
                }

            }
            // Rows are handed to SaveDisclaimerRequestSignFromReq, and this method never calls
            // Commit itself.
            if (disclaimerRequestSignatures.Any())
                _unitOfWork.DisclaimerRequestSignatureRepo.SaveDisclaimerRequestSignFromReq(disclaimerRequestSignatures);

            return employeeList;
        }
    }
}
