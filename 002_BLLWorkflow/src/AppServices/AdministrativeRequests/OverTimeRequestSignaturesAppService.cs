/*
 * Records one signer's decision on an overtime request and then, when configuration requires it,
 * builds the chain of final-approval signatures and sends e-mail and mobile notifications about
 * the outcome. SaveSignature drives the flow. It validates the decision against the stored
 * signature and saves it through the unit of work inside a TransactionScope. If the
 * final-signature parameter is on, the department has approved and a final track exists, it calls
 * SaveOverTimeRequestFinalSignatures to create the final rows. Mail and notification texts are
 * templates looked up by code, with bodies rendered by RazorParse against an OverTimeRequestFields
 * object built from the request and employee data. The remaining public methods are read queries
 * that map repository entities to DTOs, and some of them throw NotExistException when nothing is
 * found.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AdministrativeRequests.Resource;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Transactions;
using BLL.Workflow.AppServices;
using DAL.Workflow.Entities;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// The mapper and unit of work are passed to the base constructor and also kept in this class's
    /// own fields, so this class can reach repositories and Commit directly.
    /// </summary>
    public class OverTimeRequestSignaturesAppService : WFCommonRequestFunctions, IOverTimeRequestSignaturesAppService, ILogData, ISendMailData
    {
        #region Fields & Ctor

        private readonly IMapper _mapper;
        /// <summary>
        /// Every repository used below, and Commit, which persists pending changes, are reached
        /// through this one object, so reads and writes in SaveSignature share it.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public OverTimeRequestSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        #endregion

        #region Signatures

        /// <summary>
        /// Runs before anything is written. Approved 2 with an empty comment fails only when the
        /// workflow setting makes refusal comments mandatory for overtime requests. Approved 3 with
        /// an empty comment always fails, and a pending value fails. The stored signature must then
        /// still await this caller: rows already Taken or marked NotificationOnly are refused, as
        /// is a row belonging to another user.
        /// </summary>
        private void validateSaveSignature(OverTimeRequestSignatureDto dto)
        {
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((int)RequestType.OverTimeRequest))
                {
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
                }
            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            else if (dto.Approved == (int)Approved.pending)
            {
                throw new CustomException(WorkflowCommonRes.ApprovedActionCantBePending);
            }
            // A null signature id is looked up as 0, and the result's Turn is read straight away,
            // so the id must name an existing signature.
            var signature = GetSignatureById(dto.OverTimeRequestSignatureId.GetValueOrDefault());
            if (signature.Turn == (int)Turn.Taken)
            {
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            }
            else if (signature.Turn == (int)Turn.NotificationOnly)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            }
            else if (signature.UserId != dto.UserId)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
            }
        }

        /// <summary>
        /// Returns the next signer's user id as reported by the repository. Further down, a value
        /// above 0 is treated as the request still pending, and any other value as the request
        /// taking this signer's decision.
        /// </summary>
        public int SaveSignature(OverTimeRequestSignatureDto dto)
        {
            validateSaveSignature(dto);
            // A null SignatureDate becomes DateTime.MinValue, so the stored time is then 00:00:00.
            // Otherwise the time part is kept as 24-hour text, e.g. 14:05:09, next to a Hijri date
            // written without slashes.
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), (int)Hijri.WithOutSlash);
            // Marking the row Taken is what makes validateSaveSignature refuse a second decision
            // on the same signature.
            dto.Turn = (int)Turn.Taken;

            OverTimeRequestSignature entity = _mapper.Map<OverTimeRequestSignature>(dto);
            long overTimeRequestSignatureId = 0;
            List<int> userIdz = new List<int>();

            int nextUserId = 0;
            int nextuseridFinal = 0;

            // All work below runs in one ambient transaction with async flow enabled. Database
            // work enlisted in it is kept only when scope.Complete runs, so any exception before
            // that point, including the final-track check, discards the saved signature even
            // though Commit was already called.
            using (TransactionScope scope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
            {
                // The repository saves the decision and returns the next signer. The saved row's
                // id comes back through the out parameter and is used later for the step number
                // and the notification payload.
                nextUserId = _unitOfWork.OverTimeRequestSignatureRepo.SaveSignature(entity, RequestType.OverTimeRequest, out overTimeRequestSignatureId);
                // Committing before the request is read back means the read sees whatever this
                // save persisted. The final-signature checks below depend on DepartmentApproval
                // from that read.
                _unitOfWork.Commit();
                var OverTimeRequest1 = _unitOfWork.OverTimeRequestRepo.GetById(dto.OverTimeRequestId);
             
                // The parameter value goes through Convert.ToBoolean, so a null value gives false
                // and the text must be True or False in any letter case.
                bool isFinalSignatureRequired = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFOverTimeFinalRequired)));
                // A missing final track code reads as 0, which the checks below treat as having no
                // final track.
                int FinalTrackCode = OverTimeRequest1.FinalApprovalTrackCode.GetValueOrDefault();

                #region Final signature validation
                // Final approval is required and the department has approved (DepartmentApproval
                // 1), but there is no track to route the request to. Throwing here abandons the
                // whole save along with the transaction.
                if (isFinalSignatureRequired && OverTimeRequest1.DepartmentApproval == 1 && FinalTrackCode == 0)
                {
                    throw new CustomException(OverTimeRequestRes.MsgOverTimeRequestFinalApprovalTrack);
                }

                #endregion
                List<EmployeeDto> lstmailFinal = new List<EmployeeDto>();
                var overTimeRequest1 = _unitOfWork.OverTimeRequestRepo.GetById(dto.OverTimeRequestId);
                // This request DTO feeds every e-mail and notification template built below.
                OverTimeRequestDto requestDtoFinal = _mapper.Map<OverTimeRequestDto>(overTimeRequest1);

                #region Final signature configuration

                // Same conditions as above, but with a track present. The final rows are created,
                // and the single address returned (the first step's signer or that signer's
                // delegate) becomes the next final user for the mail.
                if (isFinalSignatureRequired && OverTimeRequest1.DepartmentApproval == 1 && FinalTrackCode > 0)
                {
                    SaveOverTimeRequestFinalSignatures(OverTimeRequest1, out lstmailFinal, out userIdz);
                    nextuseridFinal = lstmailFinal.FirstOrDefault().UserId;
                    SendMailFinal(requestDtoFinal, nextuseridFinal, lstmailFinal, EmailTemplateCodes.OverTimeRequestFinalConfiguration);
                }
                #endregion

                _unitOfWork.Commit();       // Saving SaveOverTimeRequestFinalSignatures() results.

                // Send e-mails.
                SendMail(dto, nextUserId, requestDtoFinal);

                // The step number of the signature saved above is read by its id and carried in
                // the notification payload.
                int stepNumber = _unitOfWork.OverTimeRequestSignatureRepo.GetSignatureStepNumber(overTimeRequestSignatureId);

                // RequestStatus is pending while another ordinary signer remains. Otherwise it
                // carries this decision: Approved 2 with nextUserId 0 reports 2. MailingList holds
                // the first final signer only when this call built a final chain; otherwise it is
                // empty.
                FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto()
                {
                    RequestType = (int)RequestType.OverTimeRequest,
                    NextUserId = nextUserId,
                    AddBy = overTimeRequest1.RecordAddBy,
                    EmployeeCode = overTimeRequest1.EmployeeId,
                    RequestDate = overTimeRequest1.RequestDate,
                    CurrentUserCode = dto.UserId,                   
                    MailingList = lstmailFinal,
                    NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved, (int)RequestType.OverTimeRequest),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = dto.OverTimeRequestId,
                        SignatureId = overTimeRequestSignatureId,
                        StepNumber = stepNumber,
                        RequestStatus = nextUserId > 0 ? (byte)Approved.pending : (byte)dto.Approved,
                        RequestType = (int)RequestType.OverTimeRequest
                    }
                };

                // send firebase notification.
                SendFirebaseNotification(requestDtoFinal, firebaseNotification);

                //#########################final Signature firebase send

                if (isFinalSignatureRequired && OverTimeRequest1.DepartmentApproval == 1 && FinalTrackCode > 0)
                {
                    // The second notification is sent under the OtherRequestFinal type to userIdz,
                    // the ids returned by SaveOverTimeRequestFinalSignatures. It points at the
                    // final signature id that the repository picks for the first notification.
                    long signatureId = _unitOfWork.OverTimeRequestFinalSignatureRepo.GetSignatureIdForNotificationFirstSign(dto.OverTimeRequestId);

                    // Its status follows the same pending-or-decision rule as the first
                    // notification, based on the ordinary next signer rather than on the final
                    // chain.
                    FirebaseNotificationCommenDto firebaseNotification2 = new FirebaseNotificationCommenDto()
                    {
                        RequestType = (int)RequestType.OtherRequestFinal,
                        NextUserId = nextUserId,
                        AddBy = overTimeRequest1.RecordAddBy,
                        EmployeeCode = overTimeRequest1.EmployeeId,
                        RequestDate = overTimeRequest1.RequestDate,
                        CurrentUserCode = dto.UserId,
                        userIdFinal = userIdz,
                        NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved,(int)RequestType.OtherRequestFinal),
                        FirebaseRequestDataDto = new FirebaseRequestDataDto
                        {
                            RequestId = dto.OverTimeRequestId,
                            SignatureId = signatureId,                            
                            RequestStatus = nextUserId > 0 ? (byte)Approved.pending : (byte)dto.Approved,
                            RequestType = (int)RequestType.OtherRequestFinal
                        }
                    };
                    // send firebase notification.
                    SendFirebaseNotificationForFinalSig(requestDtoFinal, firebaseNotification2);
                }

                // Reached only if nothing above threw. Without it, disposing the scope at the end
                // of the using block rolls the enlisted work back.
                scope.Complete();
            }
            // Callers can tell from this value whether another ordinary signer is still waiting.
            return nextUserId;
        }
       
        /// <summary>
        /// Picks a mobile notification template code; the overload below that takes a request DTO
        /// returns the rendered template instead. Request type 3 uses the regular codes and any
        /// other type uses the final ones. Approved 1 maps to approve, 2 to reject, and every other
        /// value to a new-request code. For example, (1, 3) gives RequestApprove, (2, 5) gives
        /// FinalRequestReject and (0, 3) gives NewRequest.
        /// </summary>
        int GetNotificationTemplateForRequest(byte Approved, int requestType)
        {

            if (1 == Approved)
            {
                if(3 == requestType)
                {
                    return (int)MobileNotificationTemplateCodes.RequestApprove;
                }
                return (int)MobileNotificationTemplateCodes.FinalRequestApprove;
            }
            else if (2 == Approved)
            {
                if (3 == requestType)
                {
                    return (int)MobileNotificationTemplateCodes.RequestReject;
                }
                return (int)MobileNotificationTemplateCodes.FinalRequestReject;
            }
            if (3 == requestType)
            {
                return (int)MobileNotificationTemplateCodes.NewRequest;
            }
            return (int)MobileNotificationTemplateCodes.NewFinalRequest;

        }


        void SendMailFinal(OverTimeRequestDto overTimeRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
           
        }

        /// <summary>
        /// Builds the e-mail for the final-approval chain. The template is chosen by code and by
        /// the requesting employee's level: emptype 0 and 3 select the final-configuration
        /// template, 1 the approve one and 2 the reject one. Any other value keeps the empty
        /// EmailTemplateDto created first. The fields are filled here directly and carry only the
        /// employee, department, section, date and minutes.
        /// </summary>
        EmailTemplateDto GetEmailTemplateForFinalRequest(OverTimeRequestDto overTimeRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            // Names, department and section come in the application's current language. LevelCode
            // picks the template variant, and a missing level is looked up as 0.
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(overTimeRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto emailTemplateDto = new EmailTemplateDto();
            switch (emptype)
            {
                case 0: // request created
                case 3: // request created
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeRequestFinalConfiguration, employee.LevelCode.GetValueOrDefault()));
                    break;
                case 1: // request approved
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeRequestFinalConfigurationApprove, employee.LevelCode.GetValueOrDefault()));
                    break;
                case 2: // request refused
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeRequestFinalConfigurationReject, employee.LevelCode.GetValueOrDefault()));
                    break;
            }



            OverTimeRequestFields templateFields = new OverTimeRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = overTimeRequest.RequestDate.ToString("yyyy-MM-dd"),
                TotalMinutes = overTimeRequest.MinutesCount
            };

            // RazorParse fills the stored body's placeholders from the OverTimeRequestFields
            // values.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(templateFields);

            // SubjectAppendCode chooses which employee name is added to the subject after a space,
            // e.g. subject X with ArabicName becomes X followed by a space and the Arabic name.
            // Any other code appends the space followed by an empty string.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                string appendSubject = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArabicName:
                        appendSubject = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishName:
                        appendSubject = employee.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + appendSubject;
            }
            return emailTemplateDto;
        }

        /// <summary>
        /// Does nothing unless SendMailData.IsSendMail is set. The acting user is resolved as the
        /// signatory employee. The template for the decision, plus a SendingMail template only when
        /// a next signer exists (userCode above 0), go into a SignatureMailDto that
        /// SendSignaturedMail delivers.
        /// </summary>
        void SendMail(OverTimeRequestSignatureDto dto, int userCode, OverTimeRequestDto requestDto)
        {
            if (SendMailData.IsSendMail)
            {
                var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserType.Employee, dto.UserId);
                var signatoryEmployee = GetEmployeeByUserType(employeeType, (int)UserType.Employee, dto.UserId);

                // The setting is read again here and passed on as IsHaveFinal alongside
                // DepartmentApproval. A null value gives false.
                bool isFinalSignatureRequired = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFOverTimeFinalRequired)));


                SignatureMailDto signatureMailDto = new SignatureMailDto
                {
                    EmployeeId = requestDto.EmployeeId,
                    RequestCreatedBy = requestDto.RecordAddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = requestDto.OverTimeRequestId.GetValueOrDefault(),
                    RequestTypeId = (int)RequestType.OverTimeRequest,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    IsHaveFinal = isFinalSignatureRequired,
                    DepartmentApproval = requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, (byte)Emails.SendingMail, signatoryEmployee, null) : null
                };

                SendSignaturedMail(signatureMailDto);
            }
        }

        /// <summary>
        /// Works like the final-chain variant but uses the ordinary overtime templates: emptype 0
        /// and 3 select new, 1 approve, 2 reject and 4 final configuration. SendMail passes the
        /// decision value as emptype, and Emails.SendingMail for the next-signer mail. Fields come
        /// from GetTemplateFields, so signatory and receiver names are included, left empty when
        /// null.
        /// </summary>
        EmailTemplateDto GetEmailTemplateForRequest(OverTimeRequestDto overTimeRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(overTimeRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto emailTemplateDto = new EmailTemplateDto();
            switch (emptype)
            {
                case 0:
                case 3:
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeRequestNew, employee.LevelCode.GetValueOrDefault()));
                    break;
                case 1:
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeRequestApprove, employee.LevelCode.GetValueOrDefault()));
                    break;
                case 2:
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeRequestReject, employee.LevelCode.GetValueOrDefault()));
                    break;
                case 4: // final configuration
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.OverTimeRequestFinalConfiguration, employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            // receiverUser is null for every call made from SendMail, so the receiver name fields
            // render empty in those mails.
            OverTimeRequestFields templateFields = GetTemplateFields(overTimeRequest, signatoryEmployee, receiverUser, employee);

            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(templateFields);
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                string appendSubject = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArabicName:
                        appendSubject = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishName:
                        appendSubject = employee.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + appendSubject;
            }
            return emailTemplateDto;
        }

        /// <summary>
        /// Maps the search DTO to the repository model and runs the paged query. A result whose
        /// Count is 0 or less is raised as NotExistException, so an empty search reaches the caller
        /// as an error rather than an empty page.
        /// </summary>
        public PagingResult<OverTimeRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(searchDto);

            PagingResult<OverTimeRequestSignature> result = _unitOfWork.OverTimeRequestSignatureRepo.GetOverTimeRequestSignaturesByUser(searchModel);
            if (result.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<PagingResult<OverTimeRequestSignatureDto>>(result);
        }
        /// <summary>
        /// Plain lookup and mapping. validateSaveSignature relies on it to read the stored Turn and
        /// UserId.
        /// </summary>
        public OverTimeRequestSignatureDto GetSignatureById(long overTimeRequestSignatureId)
        {
            return _mapper.Map<OverTimeRequestSignatureDto>(
                _unitOfWork.OverTimeRequestSignatureRepo.GetSignatureById(overTimeRequestSignatureId));
        }

        /// <summary>
        /// Loads the request's signatures and sets each signer's UserImage from the employee code.
        /// When the WFWorkedAzure parameter converts to true it awaits GetImagesUserAzure;
        /// otherwise it calls GetImagesUserNotAzure. The images are set on the entities before they
        /// are mapped to DTOs.
        /// </summary>
        public async Task<List<OverTimeRequestSignatureDto>> GetOverTimeRequestsSignatures(long id)
        {
            List<OverTimeRequestSignature> result = _unitOfWork.OverTimeRequestSignatureRepo.GetOverTimeRequestsSignatures(id); ;
            var isAzureWorkedValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));

            bool _isAzureWorked = Convert.ToBoolean(isAzureWorkedValue);

            // Each signature needs its UserCodeNavigation loaded, because the image is written
            // onto that object.
            await result.ForEachAsync(async x =>
            {

                x.UserCodeNavigation.UserImage = _isAzureWorked ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString()) : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());

            });

            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            return _mapper.Map<List<OverTimeRequestSignatureDto>>(result);
        }

        /// <summary>
        /// Returns whatever the repository yields, with no empty check. The results are mapped to
        /// request DTOs, not signature DTOs.
        /// </summary>
        public List<OverTimeRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(requestSearchDto);
            return _mapper.Map<List<OverTimeRequestDto>>(_unitOfWork.OverTimeRequestSignatureRepo.GetRequestHistory(searchModel));
        }

        #endregion

        #region Final POC


        /// <summary>
        /// Builds the final-approval chain from the request's final track, ignoring steps of the
        /// EmployeeManager user type. The lowest-numbered remaining step gets the first signer or
        /// that signer's delegate. Each later step is added as NotificationOnly, with its step
        /// number lowered by the count of skipped signers before it. The method itself calls no
        /// Commit. The address list always holds exactly one employee and is both returned and
        /// given out through the out parameter.
        /// </summary>
        public List<EmployeeDto> SaveOverTimeRequestFinalSignatures(OverTimeRequest entity, out List<EmployeeDto> lstMailAddresses, out List<int> userIdzFinal)
        {
            lstMailAddresses = new List<EmployeeDto>();

            #region Get history trace

            // Cast to nullable int for the delegation lookup further down.
            var EmployeeCode = (int?)entity.EmployeeId;
            #endregion
            userIdzFinal = new List<int>();

            // A missing final track code is looked up as 0. SaveSignature calls this method only
            // when the code is above 0.
            WfTrack FinalPOCTrack = _unitOfWork.TrackRepo.GetById(entity.FinalApprovalTrackCode.GetValueOrDefault());

            List<OverTimeRequestFinalSignature> overTimeRequestFinalSignatures = new List<OverTimeRequestFinalSignature>();

            #region OverTime Request track

            int removed = 0;
            // First throws when every step has the EmployeeManager type, because then no first
            // signer exists.
            WfTrackDetail trackDetail = FinalPOCTrack.WfTrackDetails.Where(p => p.UserTypeId != (int)UserType.EmployeeManager).OrderBy(p => p.StepNumber).First();
            // The step's user type and configured user id are resolved against the requesting
            // employee to find a concrete employee for this request.
            int? userType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId);
            EmployeeDto employee = GetEmployeeByUserType(userType, trackDetail.UserTypeId, trackDetail.UserId);


            #region Check if employee exists

            // The first step cannot be skipped. A signer who is null or has user id 0 aborts the
            // save, and the message names the step's user type.
            if (employee is null || employee.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            #endregion

            // Checks whether the first signer has delegated overtime requests for this employee as
            // of the request's add date. A delegate found here takes the signer's place in both
            // the address list and the signature row.
            EmployeeDto DelegatorEmployee = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, employee.EmployeeCode, RequestType.OverTimeRequest, EmployeeCode));


            #region Check if Delegator employee exists

            // A delegation that resolves to user id 0 is rejected in the same way as an unresolved
            // signer.
            if (DelegatorEmployee is not null && DelegatorEmployee.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            #endregion

            lstMailAddresses.Add(DelegatorEmployee ?? employee);


            int DeleUserId = DelegatorEmployee?.UserId ?? employee.UserId;

            // Only this first row gets Turn 0. Every later row is written with Turn
            // NotificationOnly.
            overTimeRequestFinalSignatures.Add(new OverTimeRequestFinalSignature()
            {
                UserId = DeleUserId,
                StepNumber = trackDetail.StepNumber,
                Turn = 0,
                Approved = (byte)Approved.pending,
                OverTimeRequestId = entity.OverTimeRequestId,
                UserTypeCode = trackDetail.UserTypeId
            });

            // Walks the later non-manager steps in the track's stored order. A missing signer on a
            // step whose Skippable is exactly false aborts the save. Any other value, including
            // null on a nullable flag, lets the step be dropped and counted in removed.
            foreach (WfTrackDetail track in FinalPOCTrack.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)UserType.EmployeeManager))
            {
                userType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, track.UserTypeId, track.UserId);
                EmployeeDto employee2 = GetEmployeeByUserType(userType, track.UserTypeId, track.UserId);

                #region Check if employee exists

                if (employee2 is null || employee2.UserId == 0)
                {
                    if (track.Skippable == false)
                    {
                        throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(track.UserTypeId)));
                    }
                    removed++;
                }

                #endregion

                // Renumbering closes the gaps left by dropped steps. For steps 1, 2, 3 and 4 where
                // step 2 is dropped, step 3 is saved as 2 and step 4 as 3.
                if (employee2 is not null && employee2.UserId != 0)
                    overTimeRequestFinalSignatures.Add(new OverTimeRequestFinalSignature()
                    {
                        UserId = employee2.UserId,
                        StepNumber = track.StepNumber - removed,
                        Approved = (byte)Approved.pending,
                        Turn = (int)Turn.NotificationOnly,
                        OverTimeRequestId = entity.OverTimeRequestId,
                        UserTypeCode = track.UserTypeId
                    });
            }


           
            if (overTimeRequestFinalSignatures.Any())
            {
               
                _unitOfWork.OverTimeRequestRepo.SaveRequestFinalSignatures(overTimeRequestFinalSignatures);


                // For an ordered track, only rows whose stored step number is exactly 1 are
                // notified. Otherwise every signer in the chain is notified, once each, because
                // Distinct removes repeats.
                userIdzFinal = overTimeRequestFinalSignatures
                          .WhereIf(FinalPOCTrack.IsOrdered, p => p.StepNumber == 1)
                          .Select(x => x.UserId).Distinct().ToList();
            }

            #endregion


            // The same list instance also went out through lstMailAddresses.
            return lstMailAddresses;
        }

        #endregion

        #region Firebase notifications

        /// <summary>
        /// Renders the mobile template for this request onto the notification and hands it to
        /// SendFirebaseNotificationSig for delivery.
        /// </summary>
        private void SendFirebaseNotification(OverTimeRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);


            SendFirebaseNotificationSig(firebaseNotification);
        }


        /// <summary>
        /// Send Firebase Notification For Final Signature
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="firebaseNotification"></param>
        private void SendFirebaseNotificationForFinalSig(OverTimeRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            
            // The final chain's user ids are copied into UserIdz before sending. Delivery then
            // goes through the one-argument SendFirebaseNotification rather than
            // SendFirebaseNotificationSig.
            firebaseNotification.UserIdz = firebaseNotification.userIdFinal;
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// Resolves the acting user as signatory and reads the requesting employee in the current
        /// language. It fetches the template chosen by the code and request type set on the
        /// notification, then renders both Body and Arabic_Body from the same fields, with the
        /// receiver name left empty.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(OverTimeRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var currentUserType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserType.Employee, firebaseNotification.CurrentUserCode);
            EmployeeDto signatoryEmployee = GetEmployeeByUserType(currentUserType, (int)UserType.Employee, firebaseNotification.CurrentUserCode);

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var mobileNotificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);


            MobileNotificationTemplateDto mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(mobileNotificationTemplate);

            OverTimeRequestFields templateFields = GetTemplateFields(requestDto, signatoryEmployee, null, employee);
          
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(templateFields);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(templateFields);
            
            return mobileNotificationTemplateDto;
        }

        /// <summary>
        /// Shared by the e-mail and mobile templates. A null signatory or receiver gives empty
        /// names, so templates still render. RequestDate is written as zero-padded year-month-day,
        /// and TotalMinutes is copied from MinutesCount.
        /// </summary>
        private static OverTimeRequestFields GetTemplateFields(OverTimeRequestDto overTimeRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employee)
        {
            return new OverTimeRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = overTimeRequest.RequestDate.ToString("yyyy-MM-dd"),
                TotalMinutes = overTimeRequest.MinutesCount,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name
            };
        }
        #endregion
    }
}
