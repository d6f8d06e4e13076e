/*
 * Records one approver's decision on a signature row of a compensation-for-a-day-of-rest request,
 * then sends emails and Firebase notifications about it. SaveSignature checks the input through
 * validateSaveSignature and saves the row inside a TransactionScope. When the request has
 * department approval enabled and a final-approval track, SaveCompensationRequestFinalSignatures
 * then builds a second chain of final signatures from that track. Email templates come from
 * GetEmailTemplateForRequest and mobile templates from the GetNotificationTemplateForRequest
 * overloads, and both fill their placeholders from GetTemplateFields. The remaining public methods
 * read signatures or request history from the repositories and map them to DTOs.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AttendanceRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Application service for signature actions on compensation-day-of-rest requests. It inherits
    /// shared request helpers such as GetEmployeeByUserType, the send methods and image lookups
    /// from WFCommonRequestFunctions, and is also passed to that base with the same unit of work
    /// and mapper.
    /// </summary>
    public class CompensationDayOfRequestSignatureAppService : WFCommonRequestFunctions, ICompensationDayOfRequestSignatureAppService, ILogData, ISendMailData
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// Shared unit of work: every repository call and both Commit calls in SaveSignature go
        /// through this one instance.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Assigned in the constructor but not read by any method in this class.
        /// </summary>
        private readonly IWfCommonAppService _wfCommonAppService;

        public CompensationDayOfRequestSignatureAppService(IUnitOfWork unitOfWork, IMapper mapper, IWfCommonAppService wfCommonAppService) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _wfCommonAppService = wfCommonAppService;
        }

        /// <summary>
        /// Rejects a signature action before anything is written. An empty comment on a refusal
        /// fails only when the repository reports comments as mandatory for this request type, but
        /// an empty comment on an inverse action always fails. The stored row must then be neither
        /// already acted on nor waiting on an earlier signer, and it must belong to dto.UserId.
        /// </summary>
        private void validateSaveSignature(CompensationRequestForADayOfRestSignatureDto dto)
        {
            if (dto.Approved == (int)RequestActions.Refuse && (string.IsNullOrEmpty(dto.SignatureComment)))
            {
                var isSignCommentMandatory = _unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((short)RequestType.CompensationRequestForADayOfRest);

                if (isSignCommentMandatory)
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if (dto.Approved == (int)RequestActions.Inverse && (string.IsNullOrEmpty(dto.SignatureComment)))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            // Loads the stored row through this class's own GetSignatureById, so the checks below
            // see the mapped DTO and not the request's values.
            var entitydto = GetSignatureById(dto.CompensationRequestForADayOfRestSignatureId);
            if (entitydto.Turn == (int)RequestSignatureTurn.ActionTaken)
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            // Rows in any other Turn state, such as Pending, pass on to the owner check.
            if (entitydto.Turn == (int)RequestSignatureTurn.NotPending)
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            if (entitydto.UserId!= dto.UserId)
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
        }

        /// <summary>
        /// Saves one signer's action and returns the user id of the next signer from the
        /// repository. The returned value is also used for the email and the notifications, where a
        /// value above zero is treated as a request that is still pending.
        /// </summary>
        public int SaveSignature(CompensationRequestForADayOfRestSignatureDto dto)
        {
            validateSaveSignature(dto);
            var signerId = 0L;
            var nextSignatureUserId = 0;
            // Reads the raw repository entity, not the mapped DTO, and checks the action-taken
            // state again just before the write.
            var entitydto = _unitOfWork.CompensationDayOfRequestSignatureRepo.GetSignatureById(dto.CompensationRequestForADayOfRestSignatureId);
            if (entitydto.Turn == (int)RequestSignatureTurn.ActionTaken)
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            signerId = 0;
            #region TIme
            // A null SignatureDate becomes DateTime.MinValue, so the stored time is then
            // "00:00:00" and the Hijri date below is built from that same minimum date.
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            #endregion TIme

            #region Save
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault());
            // Marks the incoming DTO as acted on so that the mapped entity is saved in the
            // ActionTaken state.
            dto.Turn = (int)RequestSignatureTurn.ActionTaken;
            nextSignatureUserId = 0;
            // Both Commit calls below enlist in this ambient scope, which allows async flow.
            // Nothing is made durable until transaction.Complete(), so an exception from saving,
            // mailing or either notification rolls all of it back when the scope is disposed.
            using var transaction = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled);
            
            var entity = _mapper.Map<CompensationRequestForADayOfRestSignature>(dto);
            // The repository saves the signature, returns the next signer's user id and puts the
            // id of the saved signature into signerId, which the first notification reports.
            nextSignatureUserId = _unitOfWork.CompensationDayOfRequestSignatureRepo.SaveSignature(entity, RequestType.CompensationRequestForADayOfRest, out signerId);
            _unitOfWork.Commit();
            //Send Mails
            
            CompensationRequestForADayOfRest requestEntity = _unitOfWork.CompensationDayOfRequestRepo.GetById(dto.CompensationRequestForADayOfRestId);
            var requestDto = _mapper.Map<CompensationRequestForADayOfRestDto>(requestEntity);
            // A null FinalApprovalTrackCode becomes 0, and that makes both final-signature
            // branches below be skipped.
            var trackCode = requestEntity.FinalApprovalTrackCode ?? default;
            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            List<int> userIdzFinal = new List<int>();
            if (requestEntity.DepartmentApproval == (int)DAL.Workflow.DepartmentApproval.Enabled && trackCode > 0)
            {
                // Builds the final-approval signature rows. Their first signer (or that signer's
                // delegate) is written into lstMailAddresses, and the user ids to be notified are
                // written into userIdzFinal.
                SaveCompensationRequestFinalSignatures(requestEntity, out lstMailAddresses, out userIdzFinal);
                var nextSignFinaltUserId = lstMailAddresses.FirstOrDefault()?.UserId;
            }
            _unitOfWork.Commit();
            // Sends email to the next signer after the database work above, but still inside the
            // transaction scope.
            SendMail(dto, nextSignatureUserId, requestDto);
            
            // Notification for the regular signature chain. MailingList stays empty unless the
            // final-signature branch has filled it.
            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                RequestType = (int)RequestType.CompensationRequestForADayOfRest,
                NextUserId = nextSignatureUserId,
                AddBy = requestEntity.RecordAddBy,
                EmployeeCode = requestEntity.EmployeeCode,
                RequestDate = requestEntity.RequestDate,
                CurrentUserCode = dto.UserId,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved, (int)RequestType.CompensationRequestForADayOfRest),
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = dto.CompensationRequestForADayOfRestId,
                    SignatureId = signerId,
                    RequestStatus = nextSignatureUserId > 0 ? (byte)RequestSignatureStatus.Pending : dto.Approved,
                    RequestType = (int)RequestType.CompensationRequestForADayOfRest
                }
            };
            SendFirebaseNotification(requestDto, firebaseNotification);
            // A second notification goes only to the final-approval signers, under the _Sig
            // request type, so that its template is chosen for that type.
            if (requestEntity.DepartmentApproval == (int)DAL.Workflow.DepartmentApproval.Enabled && trackCode > 0)
            {
                #region sig
                // The id of the first final signature row, read back after the rows above have
                // been saved and committed.
                long signatureid = _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.GetSignatureIdForNotificationFirstSign(dto.CompensationRequestForADayOfRestId);
                var firebaseNotification2 = new FirebaseNotificationCommenDto
                {
                    RequestType = (int)RequestType.CompensationRequestForADayOfRest_Sig,
                    NextUserId = nextSignatureUserId,
                    AddBy = requestEntity.RecordAddBy,
                    EmployeeCode = requestEntity.EmployeeCode,
                    RequestDate = requestEntity.RequestDate,
                    CurrentUserCode = dto.UserId,
                    userIdFinal = userIdzFinal,
                    NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved, (int)RequestType.CompensationRequestForADayOfRest_Sig),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = dto.CompensationRequestForADayOfRestId,
                        SignatureId = signatureid,
                        RequestStatus = nextSignatureUserId > 0 ? (byte)RequestSignatureStatus.Pending : dto.Approved,
                        RequestType = (int)RequestType.CompensationRequestForADayOfRest_Sig
                    }
                };


                SendFirebaseNotificationForFinalSig(requestDto, firebaseNotification2);
                #endregion sig
            }
            
            // Marks the scope as done. It must stay after every send, since any exception thrown
            // before it undoes the saved signature.
            transaction.Complete();
            #endregion Save
            return nextSignatureUserId;
        }
        /// <summary>
        /// Emails the parties about this action. It returns early when SendMailData.IsSendMail is
        /// false. The userCode argument is the next signer's id returned by the repository.
        /// </summary>
        private void SendMail(CompensationRequestForADayOfRestSignatureDto dto, int userCode, CompensationRequestForADayOfRestDto requestDto)
        {
            if (!SendMailData.IsSendMail)
                return;
            // Resolves the signing user as a specific user with employee code 0, so the request's
            // own employee plays no part in the lookup.
            var currentUserType =  _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, dto.UserId);
            var signatoryEmployee = GetEmployeeByUserType(
                currentUserType,
                (int)UserTypes.SpecificUser, dto.UserId);
            
            var empMail = new SignatureMailDto
            {
                EmployeeId = requestDto.EmployeeCode,
                RequestCreatedBy = requestDto.RecordAddBy,
                NextUserTrackCode = userCode,
                UserId = dto.UserId,
                RequestId = requestDto.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                RequestTypeId = (int)RequestType.CompensationRequestForADayOfRest,
                TrackCode = requestDto.TrackCode,
                Approved = dto.Approved,
                DepartmentApproval= requestDto.DepartmentApproval,
                emailTemplate = GetEmailTemplateForRequest(
                    compensationRequest: requestDto,
                    emptype: dto.Approved,
                    signatoryEmployee: signatoryEmployee,
                    receiverUser:null),
                sendingEmailTemplate = userCode > 0
                    ? GetEmailTemplateForRequest(
                        compensationRequest: requestDto,
                        emptype: (byte)RequestActions.Saved,
                        signatoryEmployee: signatoryEmployee,
                        receiverUser:null)
                    : null
            };

            SendSignaturedMail(empMail);
        }

        /// <summary>
        /// Loads the email template for an action type and fills it for the requesting employee.
        /// Saved and Converted share one template type, and Approve, Refuse and
        /// RequestAmmendAndApprove each have their own. Any other action keeps the new, empty
        /// EmailTemplateDto. The template lookup is keyed on the employee's level code, which is 0
        /// when none is set.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(CompensationRequestForADayOfRestDto compensationRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            // The employee lookup uses the current application language, so the names and
            // departments in the fields depend on it.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(compensationRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var emailTemplate = new EmailTemplateDto();
            switch (emptype)
            {
                case (int)RequestActions.Saved:
                case (int)RequestActions.Converted:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((short)EmailType.AttendanceCompensationDayOfRest, employeeInfo.LevelCode.GetValueOrDefault()));
                    break;
                case (int)RequestActions.Approve:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((short)EmailType.AttendanceCompensationDayOfRestApproveAction, employeeInfo.LevelCode.GetValueOrDefault()));
                    break;
                case (int)RequestActions.Refuse:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((short)EmailType.AttendanceCompensationDayOfRestRefuseAction, employeeInfo.LevelCode.GetValueOrDefault()));
                    break;
                case (int)RequestActions.RequestAmmendAndApprove:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((short)EmailType.AttendanceCompensationDayOfRestConvertActionAmmend, employeeInfo.LevelCode.GetValueOrDefault()));
                    break;
            }

            var fields = GetTemplateFields(compensationRequest: compensationRequest, signatoryEmployee: signatoryEmployee, receiverUser: receiverUser, employeeInfo: employeeInfo);
            
            // Replaces the Razor placeholders in the body with the values from GetTemplateFields.
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            // When the template asks for it, an employee name is appended after one space. For
            // example, a subject "Request" with EmployeeEnName becomes "Request " followed by the
            // English name. An unrecognised code still appends the space with an empty name.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string _emp = string.Empty;

                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeArbName:
                        _emp = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnName:
                        _emp = employeeInfo.English_Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + _emp;
            }
            return emailTemplate;
        }
        /// <summary>
        /// Returns the paged signatures for a search. An empty result raises NotExistException and
        /// does not return an empty page.
        /// </summary>
        public PagingResult<CompensationRequestForADayOfRestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var model = _mapper.Map<RequestSearchModel>(searchDto);
            var entities = _unitOfWork.CompensationDayOfRequestSignatureRepo.GetCompensationDayOfRequestSignaturesByUser(model);
            if (entities.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<PagingResult<CompensationRequestForADayOfRestSignatureDto>>(entities);

        }
        /// <summary>
        /// Maps the repository signature entity to its DTO. validateSaveSignature depends on this
        /// to read Turn and UserId.
        /// </summary>
        public CompensationRequestForADayOfRestSignatureDto GetSignatureById(long compensationRequestSignatureId)
        {
            return _mapper.Map<CompensationRequestForADayOfRestSignatureDto>(_unitOfWork.CompensationDayOfRequestSignatureRepo.GetSignatureById(compensationRequestSignatureId));

        }
        /// <summary>
        /// Returns all signatures of one request, each with its signer's image set on
        /// UserCodeNavigation before mapping.
        /// </summary>
        public async Task<List<CompensationRequestForADayOfRestSignatureDto>> GetCompensationRequestsSignatures(long id)
        {
            var result = _unitOfWork.CompensationDayOfRequestSignatureRepo.GetCompensationRequestsSignatures( id); 
            // The WFWorkedAzure config value is parsed with Convert.ToBoolean. A null value gives
            // false, and text other than "true" or "false" throws a FormatException.
            var configValue =  _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            var _isAzureWorked = Convert.ToBoolean(configValue);

            await result.ForEachAsync(async x =>
            {
                // Images are looked up by the employee code as text, asynchronously from Azure
                // when the flag is set and directly otherwise.
                x.UserCodeNavigation.UserImage =
                    _isAzureWorked
                        ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString())
                        : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());
            });
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<List<CompensationRequestForADayOfRestSignatureDto>>(result);
        }

        /// <summary>
        /// Maps the search criteria to the repository model and returns the request history with no
        /// existence check, so an empty list can come back.
        /// </summary>
        public List<CompensationRequestForADayOfRestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var model = _mapper.Map<RequestSearchModel>(requestSearchDto);
            return _mapper.Map<List<CompensationRequestForADayOfRestDto>>(_unitOfWork.CompensationDayOfRequestSignatureRepo.GetRequestHistory(model));
        }
        /// <summary>
        /// Creates the final-approval signature rows from the request's final track. Only the first
        /// non-Creator step becomes Pending, and later steps start as NotPending. It returns the
        /// first signer (or that signer's delegate) both as the result and through
        /// lstMailAddresses.
        /// </summary>
        public List<EmployeeDto> SaveCompensationRequestFinalSignatures(CompensationRequestForADayOfRest entity, out List<EmployeeDto> lstMailAddresses, out List<int> userIdzFinal)
        {

            lstMailAddresses = new List<EmployeeDto>();
            int? empCode = entity.EmployeeCode;
            userIdzFinal=new List<int>();

            #region get track data and save signatures
            // The track's own steps, in WfTrackDetails, decide who signs. The ?? default turns a
            // null code into 0.
            var track = _unitOfWork.TrackRepo.GetById(entity.FinalApprovalTrackCode ?? default);

            var finalSigntures = new List<CompensationRequestFinalDayRestSignature>();
            int pLus = 0;

            // Picks the lowest-numbered step whose user type is not Creator. First() throws when
            // the track has no such step.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)UserTypes.Creator).OrderBy(p => p.StepNumber).First();
            int? DepCode = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId);
            var drs = GetEmployeeByUserType(DepCode, trackDetail.UserTypeId, trackDetail.UserId);

            // The first step can never be skipped, so an unresolved employee throws a message
            // naming the user type.
            if (drs == null || drs.UserId == 0)
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            // Looks for a delegation of the first signer that is active on the request's creation
            // date. A delegate found with UserId 0 is rejected, and one with a real id takes the
            // first signer's place.
            var del = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, drs.EmployeeCode, RequestType.CompensationRequestForADayOfRest, empCode));
            if (del !=null && del.UserId == 0)
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));

            lstMailAddresses.Add(del ?? drs);
            var UserId = del?.UserId ?? drs.UserId;
            finalSigntures.Add(new CompensationRequestFinalDayRestSignature
            {
                UserId = UserId,
                StepNumber = trackDetail.StepNumber,
                Turn = (int)RequestSignatureTurn.Pending,
                Approved = (int)RequestSignatureStatus.Pending,
                CompensationRequestForADayOfRestId = entity.CompensationRequestForADayOfRestId,
                UserTypeCode = trackDetail.UserTypeId,
            });
            // Only the first step is checked for delegation. Later steps are taken in the order
            // WfTrackDetails yields them, and each one is resolved and added as NotPending.
            foreach (var item in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)UserTypes.Creator ))
            {
                int? DepCode1 = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, item.UserTypeId, item.UserId);

                var drs1 = GetEmployeeByUserType(DepCode1, item.UserTypeId, item.UserId);
                if (drs1 == null || drs1.UserId == 0)
                {
                    // An unresolved step that is not Skippable aborts the whole build. A skippable
                    // one is dropped and counted in pLus.
                    if (!(item.Skippable)) throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(item.UserTypeId)));
                    pLus += 1;
                }
                // A signer that is null or resolves with UserId 0 adds to pLus and leaves the
                // row out.
                if (drs1 != null && drs1.UserId != 0)
                {
                    finalSigntures.Add(new CompensationRequestFinalDayRestSignature
                    {
                        UserId = drs1.UserId,
                        StepNumber = item.StepNumber - pLus,
                        Approved = (int)RequestSignatureStatus.Pending,
                        Turn = (int)RequestSignatureTurn.NotPending,
                        CompensationRequestForADayOfRestId = entity.CompensationRequestForADayOfRestId,
                        UserTypeCode = item.UserTypeId,

                    });
                }
                

            }

            if (finalSigntures.Any())
            {
                // Saves the rows through the request repository, and the commit that follows in
                // SaveSignature makes them part of the same transaction.
                _unitOfWork.CompensationDayOfRequestRepo.SaveRequestFinalSignatures(finalSigntures);
                
                // On an ordered track, only step-1 signers are notified. Otherwise every distinct
                // signer in the chain is notified.
                userIdzFinal = finalSigntures
                .WhereIf(track.IsOrdered, p => p.StepNumber == 1)
                .Select(x => x.UserId).Distinct().ToList();
            }
            #endregion

            return lstMailAddresses;
        }

        /// <summary>
        /// Picks the notification type from the action and the request type. The plain request type
        /// gets the NoCompensationDay variants and any other type, such as the _Sig one, gets the
        /// FinalSig variants. For example, Refuse with the _Sig type gives
        /// RequestDenied_NoCompensationDayFinalSig. Actions other than Approve and Refuse give
        /// ApproveNow.
        /// </summary>
        private static int GetNotificationTemplateForRequest(byte approved, int requestType)
        {
            if ((int)RequestActions.Approve == approved && (int)RequestType.CompensationRequestForADayOfRest == requestType)
            {
                return (int)NotificationType.RequestApproved_NoCompensationDay;
            }
            else if ((int)RequestActions.Approve == approved)
            {
                return (int)NotificationType.RequestApproved_NoCompensationDayFinalSig;
            }
            else if ((int)RequestActions.Refuse == approved && (int)RequestType.CompensationRequestForADayOfRest == requestType)
            {
                return (int)NotificationType.RequestDenied_NoCompensationDay;
            }
            else if ((int)RequestActions.Refuse == approved)
            {
                return (int)NotificationType.RequestDenied_NoCompensationDayFinalSig;
            }
            else if ((int)RequestType.CompensationRequestForADayOfRest == requestType)
            {
                return (int)NotificationType.ApproveNow_NoCompensationDay;
            }
            else
            {
                return (int)NotificationType.ApproveNow_NoCompensationDayFinalSig;
            }
        }

        /// <summary>
        /// Fills the mobile template and sends it through the base class's
        /// SendFirebaseNotificationSig. The recipients are the ones set on the DTO by the caller.
        /// </summary>
        private void SendFirebaseNotification(CompensationRequestForADayOfRestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }
        private void SendFirebaseNotificationForFinalSig(CompensationRequestForADayOfRestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            // Copies the final-signature user ids into UserIdz, so that the base
            // SendFirebaseNotification sends to that list.
            firebaseNotification.UserIdz = firebaseNotification.userIdFinal;
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }
        /// <summary>
        /// Builds the mobile template for the notification's NotificationTemplateCode and
        /// RequestType. Both the English and the Arabic bodies are filled from the same fields,
        /// with the current user as the signatory.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(CompensationRequestForADayOfRestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var currentUserType =  _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var signatoryEmployee = GetEmployeeByUserType(
                currentUserType,
                (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var notificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var temp = _mapper.Map<MobileNotificationTemplateDto>(notificationTemplate);
            var fields = GetTemplateFields(compensationRequest: requestDto, signatoryEmployee: signatoryEmployee, receiverUser: null, employeeInfo: employeeInfo);
            temp.Body = temp.Body.RazorParse(fields);
            temp.Arabic_Body = temp.Arabic_Body.RazorParse(fields);
            return temp;
        }
        /// <summary>
        /// Collects the placeholder values used by the email and mobile templates. The request date
        /// is formatted as yyyy-MM-dd, and a missing signatory or receiver gives empty names
        /// instead of an error.
        /// </summary>
        private static CompensationRequestDayFields GetTemplateFields(CompensationRequestForADayOfRestDto compensationRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employeeInfo)
        {
            return new CompensationRequestDayFields()
            {
                EmployeeName = employeeInfo.English_Name,
                EmployeeNameAr = employeeInfo.Arabic_Name,
                DepartmentName = employeeInfo.DepartmentName,
                DepartmentNameAr = employeeInfo.DepartmentNameAr,
                SectionName = employeeInfo.SectionName,
                SectionNameAr = employeeInfo.SectionNameAr,
                RequestDate = compensationRequest.RequestDate.ToString("yyyy-MM-dd"),                
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name
            };
        }

    }
}
