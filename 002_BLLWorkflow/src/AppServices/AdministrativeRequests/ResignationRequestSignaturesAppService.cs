/*
 * Records a signer's decision on a resignation request and fans the result out as e-mail and push
 * notifications. SaveSignature is the entry point: it validates the caller's turn, saves the
 * signature through the unit of work, and gets back the next signer's user id. When a
 * configuration flag and the request's state allow it, it also creates a follow-up disclaimer
 * request and notifies that request's recipients. The private helpers pick an e-mail or mobile
 * template, fill its Razor body from employee and signatory details, and pass it to the shared
 * sending methods of the base class. The read methods map repository results to DTOs.
 */
using AutoMapper;
using BLL.Workflow.Helper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Holds the signing workflow for resignation requests; the unit of work and mapper go both to
    /// the base class and into this class's own fields, so both layers use the same instances.
    /// </summary>
    public class ResignationRequestSignaturesAppService : WFCommonRequestFunctions, IResignationRequestSignaturesAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used only inside SaveSignature, to create the disclaimer request that follows an
        /// approved resignation.
        /// </summary>
        private readonly IDisclaimerRequestAppService _disclaimerRequestAppService;
        public ResignationRequestSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper
            , IDisclaimerRequestAppService disclaimerRequestAppService) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _disclaimerRequestAppService = disclaimerRequestAppService;
        }
        /// <summary>
        /// Rejects a signature before anything is written. The comment rules run first: value 2
        /// with an empty comment is refused only when the configured check for this request type
        /// says so, while value 3 with an empty comment is always refused. A pending value of 0 is
        /// refused next. Then the stored signature row must not already carry Turn 1, which
        /// SaveSignature stamps on every signature it saves, and must not be in Turn 2. It must
        /// also belong to the calling user.
        /// </summary>
        private void validateSaveSignature(ResignationRequestSignatureDto dto)
        {
            if ((dto.Approved == 2) && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((int)RequestType.ResignationRequest))
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if ((dto.Approved == 3) && string.IsNullOrEmpty(dto.SignatureComment)) throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);

            if (dto.Approved == 0) throw new CustomException(WorkflowCommonRes.ApprovedActionCantBePending);
            // A missing signature code becomes 0 here, so the lookup runs with id 0 instead of
            // failing on the null.
            var resignationRequestSignature = GetSignatureById(dto.ResignationRequestSignatureCode.GetValueOrDefault());

            if (resignationRequestSignature.Turn == 1) throw new CustomException(WorkflowCommonRes.SignatureActionTaken);

            if (resignationRequestSignature.Turn == 2) throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);

            if (resignationRequestSignature.UserCode != dto.UserCode) throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);

        }
        /// <summary>
        /// Returns the user id of the next signer, which the repository works out while saving; a
        /// value of 0 or less means no one is waiting, and the notification status below depends on
        /// that.
        /// </summary>
        public int SaveSignature(ResignationRequestSignatureDto dto)
        {
            validateSaveSignature(dto);
            // The time is cut from the same date that feeds the Hijri value; a null date falls
            // back to DateTime's default, which gives "00:00:00".
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), 0);

            // Turn 1 marks this row as acted on, which makes validateSaveSignature turn away a
            // second submission for the same row.
            dto.Turn = 1;
            long signatureId;

            var resignationRequestSignature = _mapper.Map<ResignationRequestSignature>(dto);

            // The repository fills signatureId through the out parameter; it is needed later for
            // the step-number lookup and the push payload.
            int nextUserId = _unitOfWork.ResignationRequestSignatureRepo.SaveSignature(resignationRequestSignature
                , RequestType.ResignationRequest, out signatureId);
            // The flag is stored as text and converted with Convert.ToBoolean, so anything other
            // than a true/false value makes the conversion throw before the request is loaded.
            var addDisclaimerAfterApproval = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFAddDisclaimerRequestAfterResignationApproval)));
            var resignationRequest = _unitOfWork.ResignationRequestRepo.GetById(dto.ResignationRequestCode);

            var mailingList = new List<EmployeeDto>();
            // A disclaimer request is created only when all four conditions hold: the flag is on,
            // the request has a disclaimer track above 0, department approval is Approved, and the
            // resignation's main type is Straightforward. In every other case mailingList stays
            // empty, and the disclaimer e-mail at the end is skipped.
            if (addDisclaimerAfterApproval && resignationRequest.DisclaimerTrackCode > 0)
            {
                if (resignationRequest.DepartmentApproval == (int)RequestApprovalStatus.Approved && resignationRequest.MainType == (int)ResignationType.Straightforward)
                {
                    var disclaimerRequest = new DisclaimerRequestDto
                    {
                        RequestCode = resignationRequest.ResignationRequestCode,
                        CreationDate = resignationRequest.CreationDate,
                        DisclaimerTrackCode = resignationRequest.DisclaimerTrackCode.GetValueOrDefault(),
                        EmployeeCode = resignationRequest.EmployeeCode,
                    };

                    // The disclaimer service returns the employees to notify; that list feeds the
                    // push recipients here and the e-mail sent at the end of this method.
                    mailingList = _disclaimerRequestAppService.SaveDisclaimerRequest(disclaimerRequest, RequestType.ResignationRequest);
                    // Saving here, before the lookup below, makes the new disclaimer's signature
                    // rows exist when the repository queries for the first signer's signature id.
                    _unitOfWork.Commit();

                    var signatureIdFs = _unitOfWork.DisclaimerRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(disclaimerRequest.RequestCode);
                    // The disclaimer push reuses nextUserId and the template code derived from
                    // this resignation decision, but its payload points at the new disclaimer
                    // request at step 1 with Pending status. Recipients come from the mailing
                    // list's user ids.
                    var firebaseNotificationDisJob = new FirebaseNotificationCommenDto()
                    {
                        RequestType = (int)RequestType.DisclaimerRequest,
                        NextUserId = nextUserId,
                        AddBy = resignationRequest.CreatedBy,
                        EmployeeCode = resignationRequest.EmployeeCode,
                        RequestDate = resignationRequest.CreationDate,
                        CurrentUserCode = dto.UserCode,
                        MailingList = mailingList,
                        userIdFinal = mailingList.Select(p=> p.UserId).ToList(),
                        NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                        FirebaseRequestDataDto = new FirebaseRequestDataDto
                        {
                            RequestId = disclaimerRequest.RequestCode,
                            SignatureId = signatureIdFs,
                            StepNumber = 1,
                            RequestStatus = (byte)RequestApprovalStatus.Pending,
                            RequestType = (int)RequestType.DisclaimerRequest,
                        }
                    };
                    SendFirebaseNotificationForDisclaimerSig(disclaimerRequest, firebaseNotificationDisJob);
                }
            }
            // This second commit saves the resignation signature itself and runs whether or not
            // the disclaimer branch ran.
            _unitOfWork.Commit();

            // Maps the request entity loaded before the commits; the e-mail and push helpers below
            // read names, dates and codes from this copy.
            var requestDto = _mapper.Map<ResignationRequestDto>(resignationRequest);

            SendMail(dto, nextUserId, requestDto);

            // The step number is read back by the id the save produced, so the push payload names
            // the step that was just signed.
            int stepNumber = _unitOfWork.ResignationRequestSignatureRepo.GetSignatureStepNumber(signatureId);
            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                RequestType = (int)RequestType.ResignationRequest,
                NextUserId = nextUserId,
                AddBy = resignationRequest.CreatedBy,
                EmployeeCode = resignationRequest.EmployeeCode,
                RequestDate = resignationRequest.CreationDate,
                CurrentUserCode = dto.UserCode,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = dto.ResignationRequestCode,
                    SignatureId = signatureId,
                    StepNumber = stepNumber,
                    RequestStatus = (nextUserId > 0) ? (byte)RequestApprovalStatus.Pending : dto.Approved,
                    RequestType = 11
                }
            };
            SendFirebaseNotification(requestDto, firebaseNotification);
            

            // The disclaimer e-mail goes out after the resignation notifications, and only when
            // the disclaimer branch produced recipients and mail sending is switched on.
            if (mailingList.Any())
            {
                if (SendMailData.IsSendMail)
                {
                    SendEMailForDisclaimer(dto, mailingList);
                }
            }


            return nextUserId;
        }
        /// <summary>
        /// Builds and sends the e-mail that tells the disclaimer recipients about the new request,
        /// signed in the name of the user who approved the resignation. The request is reloaded
        /// without its signatures to supply the resignation date and the disclaimer track code.
        /// </summary>
        private void SendEMailForDisclaimer(ResignationRequestSignatureDto dto, List<EmployeeDto> disclaimerMailingList)
        {
            // The arguments 0, the specified-user type and "" are passed as they stand in every employee-type lookup in
            // this class.
            var emptype = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, dto.UserCode, "");
            var resignationRequest = _unitOfWork.ResignationRequestRepo.GetWithOutSigById(dto.ResignationRequestCode);
            var signatoryEmployee = GetEmployeeByUserType(emptype, (int)UserTypes.SpecificUser, dto.UserCode);

            var requestDto = _mapper.Map<ResignationRequestDto>(resignationRequest);
            // The resignation date, not the disclaimer's creation date, is shown as the disclaimer
            // date in this e-mail.
            var disclaimerDate = requestDto.ResignationDate.ToString("yyyy-MM-dd");
            SendCommonMailDto sendCommonMailDto = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForDisclaimerRequest(requestDto.EmployeeCode, (byte)0, signatoryEmployee, disclaimerDate, disclaimerMailingList),
                ActionBy = dto.UserCode,
                lstMailAddresses = disclaimerMailingList,
                RequestId = (long)(requestDto.ResignationRequestCode ?? 0),
                TrackCode = requestDto.DisclaimerTrackCode ?? 0,
                RequestTypeId = (int)RequestType.DisclaimerRequest,
            };
            SendRequestMail(sendCommonMailDto);
        }
        /// <summary>
        /// Chooses a disclaimer template by matching emptype against EmployeeType values and the
        /// employee's level code, then fills its body and subject. No default case exists, so an
        /// unmatched value keeps the freshly constructed template.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForDisclaimerRequest(int employeeCode, byte emptype, EmployeeDto signatoryEmployee, string disclaimerDate, List<EmployeeDto> lstMailAddresses)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var emailTemplate = new EmailTemplateDto();

            switch (emptype)
            {
                case ((byte)EmployeeType.Production):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.DisclaimerRequestEmployeeProduction, employee.LevelCode, null));
                        break;
                    }
                case ((byte)EmployeeType.DirectAndFirstLine):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.DisclaimerRequestEmployeeIndirect, employee.LevelCode, null));
                        break;
                    }
                case ((byte)EmployeeType.InDirectSalariedEmployee):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.DisclaimerRequestEmployeeInSalary, employee.LevelCode, null));
                        break;
                    }
                // Security/internal agency staff share the Production template code; only the
                // DirectAndFirstLine and InDirectSalariedEmployee cases pick their own codes.
                case ((byte)EmployeeType.SecurityInternalAgencies):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.DisclaimerRequestEmployeeProduction, employee.LevelCode, null));
                        break;
                    }
            }
            var fields = GetTemplateFieldsDis(signatoryEmployee, disclaimerDate, lstMailAddresses, employee);
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            // With an append code set, a space and the employee's name in the chosen language are
            // added to the subject. For example, "Disclaimer" with the EnglishName code becomes
            // "Disclaimer John Smith". Any other code still adds the trailing space, because
            // subjectAppend stays empty.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string subjectAppend = string.Empty;

                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArabicName:
                        {
                            subjectAppend = employee.Arabic_Name;
                            break;
                        }
                    case SubjectAppendItems.EnglishName:
                        {
                            subjectAppend = employee.English_Name;
                            break;
                        }
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + subjectAppend;
            }

            return emailTemplate;
        }
        /// <summary>
        /// Collects the values the disclaimer templates render. A null signatory gives empty
        /// signatory names, and the receiver names come from the size of the mailing list.
        /// </summary>
        private static DisclaimerRequestFields GetTemplateFieldsDis(EmployeeDto signatoryEmployee, string disclaimerDate, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee)
        {
            GetReceiverUser(lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn);
            return new DisclaimerRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                DisclaimerDate = disclaimerDate,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
            };
        }
        /// <summary>
        /// Picks the receiver label from the recipient count: more than one gives the fixed
        /// collective labels, exactly one gives that employee's own names, and null or empty gives
        /// empty strings. For example, three recipients produce "All" for the English name,
        /// whatever their names are.
        /// </summary>
        private static void GetReceiverUser(List<EmployeeDto> lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn)
        {
            if (lstMailAddresses != null && lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
                return;
            }
            if (lstMailAddresses != null && lstMailAddresses.Count == 1)
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
                return;
            }
            receiverUserNameAr = string.Empty;
            receiverUserNameEn = string.Empty;
        }
        /// <summary>
        /// Sends the signature e-mails only while mail sending is enabled. The userCode argument is
        /// the next signer's id: when it is above 0, a second template built for the Pending state
        /// is attached for that signer, and otherwise sendingEmailTemplate stays null.
        /// </summary>
        private void SendMail(ResignationRequestSignatureDto dto, int userCode, ResignationRequestDto requestDto)
        {
            if (SendMailData.IsSendMail)
            {
                var emptype = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, dto.UserCode, "");
                var signatoryEmployee = GetEmployeeByUserType(emptype, (int)UserTypes.SpecificUser, dto.UserCode);

                var signatureMailDto = new SignatureMailDto
                {
                    EmployeeId = requestDto.EmployeeCode,
                    RequestCreatedBy = requestDto.CreatedBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserCode,
                    RequestId = (long)(requestDto.ResignationRequestCode ?? 0),
                    RequestTypeId = (int)RequestType.ResignationRequest,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    DepartmentApproval = requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, (int)RequestApprovalStatus.Pending, signatoryEmployee, null) : null
                };

                SendSignaturedMail(signatureMailDto);
            }
        }
        /// <summary>
        /// Works like the disclaimer template builder but uses the resignation e-mail codes and
        /// resignation fields. The same rules apply: no default case, Production codes shared with
        /// security/internal agencies, and the same subject-append behaviour.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(ResignationRequestDto resignationRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(resignationRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var emailTemplate = new EmailTemplateDto();

            switch (emptype)
            {
                case ((byte)EmployeeType.Production):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.ResignationRequestEmployeeProduction, employee.LevelCode, null));
                        break;
                    }
                case ((byte)EmployeeType.DirectAndFirstLine):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.ResignationRequestEmployeeIndirect, employee.LevelCode, null));
                        break;
                    }
                case ((byte)EmployeeType.InDirectSalariedEmployee):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.ResignationRequestEmployeeInSalary, employee.LevelCode, null));
                        break;
                    }
                case ((byte)EmployeeType.SecurityInternalAgencies):
                    {
                        emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailConfigCode.ResignationRequestEmployeeProduction, employee.LevelCode, null));
                        break;
                    }
            }

            var fields = GetTemplateFields(resignationRequest, signatoryEmployee, receiverUser, employee);

            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            if (emailTemplate.SubjectAppendCode != null)
            {
                string subjectAppend = string.Empty;

                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArabicName:
                        {
                            subjectAppend = employee.Arabic_Name;
                            break;
                        }
                    case SubjectAppendItems.EnglishName:
                        {
                            subjectAppend = employee.English_Name;
                            break;
                        }
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + subjectAppend;
            }

            return emailTemplate;
        }
        /// <summary>
        /// Values available to resignation templates. The request date shown is the resignation
        /// date in yyyy-MM-dd form, and a null signatory or receiver gives empty names.
        /// </summary>
        private static ResignationRequestFields GetTemplateFields(ResignationRequestDto resignationRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employee)
        {
            return new ResignationRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                RequestDate = resignationRequest.ResignationDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name
            };
        }
        /// <summary>
        /// An empty page is reported by throwing NotExistException, not by returning an empty
        /// result, so callers must treat "no signatures for this user" as an exception.
        /// </summary>
        public PagingResult<ResignationRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var _searchDto = _mapper.Map<RequestSearchModel>(searchDto);

            PagingResult<ResignationRequestSignature> signatures = _unitOfWork.ResignationRequestSignatureRepo.GetResignationRequestSignaturesByUser(_searchDto);

            if (signatures.Count <= 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            return _mapper.Map<PagingResult<ResignationRequestSignatureDto>>(signatures);
        }

        /// <summary>
        /// The workflow validation uses this lookup to read a signature's Turn and UserCode before
        /// saving.
        /// </summary>
        public ResignationRequestSignatureDto GetSignatureById(int resignationRequestSignatureId)
        {
            var resignationRequestSignature = _unitOfWork.ResignationRequestSignatureRepo.GetSignatureById(resignationRequestSignatureId);
            return _mapper.Map<ResignationRequestSignatureDto>(resignationRequestSignature);
        }

        /// <summary>
        /// Loads all signatures of one request and attaches each signer's picture before mapping.
        /// The configuration flag decides, once for the whole list, whether pictures are fetched
        /// from Azure asynchronously or looked up locally, keyed by the signer's employee code.
        /// </summary>
        public async Task<List<ResignationRequestSignatureDto>> GetResignationRequestsSignatures(int id)
        {
            var result = _unitOfWork.ResignationRequestSignatureRepo.GetResignationRequestsSignatures(id);
            var azureWorkedValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(
                Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            var _isAzureWorked = Convert.ToBoolean(azureWorkedValue);
            await result.ForEachAsync(async x =>
            {
                var user = x.SecurityUserNavigation;

                string tempUserImage;
                if (_isAzureWorked)
                {
                    tempUserImage = await GetImagesUserAzure(x.SecurityUserNavigation.EmployeeCode.ToString());
                }
                else
                {
                    tempUserImage = GetImagesUserNotAzure(x.SecurityUserNavigation.EmployeeCode.ToString());
                }
                // The image is set on the navigated security user entity, so the mapping at the
                // end carries it into the returned DTOs.
                user.UserImage = tempUserImage;
            });
            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            return _mapper.Map<List<ResignationRequestSignatureDto>>(result);
        }

        /// <summary>
        /// Maps the search criteria to the repository model and maps the history rows back to
        /// request DTOs; no existence check applies here, so an empty list is returned as is.
        /// </summary>
        public List<ResignationRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var _searchDto = _mapper.Map<RequestSearchModel>(requestSearchDto);
            return _mapper.Map<List<ResignationRequestDto>>(_unitOfWork.ResignationRequestSignatureRepo.GetRequestHistory(_searchDto));
        }
        /// <summary>
        /// Renders the resignation mobile template into the notification before handing it to the
        /// shared sender; callers must set CurrentUserCode, NotificationTemplateCode and
        /// RequestType first, because the rendering reads them.
        /// </summary>
        private void SendFirebaseNotification(ResignationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }
        /// <summary>
        /// Copies the precomputed recipient ids into UserIdz and renders the disclaimer template
        /// before calling the single-argument send.
        /// </summary>
        private void SendFirebaseNotificationForDisclaimerSig(DisclaimerRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            
            firebaseNotification.UserIdz = firebaseNotification.userIdFinal;
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequestDis(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }
        /// <summary>
        /// Fills both the English and Arabic bodies with the same resignation fields. The receiver
        /// is passed as null, so receiver names render empty in push messages.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(ResignationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var emptype = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode, "");
            var signatoryEmployee = GetEmployeeByUserType(emptype, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var notificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var notificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(notificationTemplate);
            var fields = GetTemplateFields(requestDto, signatoryEmployee, null, employee);
            notificationTemplateDto.Body = notificationTemplateDto.Body.RazorParse(fields);
            notificationTemplateDto.Arabic_Body = notificationTemplateDto.Arabic_Body.RazorParse(fields);
            return notificationTemplateDto;
        }

        /// <summary>
        /// Uses the disclaimer's creation date as its displayed date, and takes the receiver label
        /// from the notification's mailing list, so one recipient is named and several are shown
        /// with the collective label.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequestDis(DisclaimerRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var emptype = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode, "");
            var signatoryEmployee = GetEmployeeByUserType(emptype, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var disclaimerDate = requestDto.CreationDate.ToString("yyyy-MM-dd");
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var notificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var notificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(notificationTemplate);
            var fields = GetTemplateFieldsDis(signatoryEmployee, disclaimerDate, firebaseNotification.MailingList, employee);
            notificationTemplateDto.Body = notificationTemplateDto.Body.RazorParse(fields);
            notificationTemplateDto.Arabic_Body = notificationTemplateDto.Arabic_Body.RazorParse(fields);
            return notificationTemplateDto;
        }
        /// <summary>
        /// Maps a decision to a notification template code: Approved gives
        /// ResignationRequestApprovedOrInverse, Reject gives ResignationRequestRejected, and any
        /// other value, such as 3, gives ResignationRequestSigned.
        /// </summary>
        private int GetNotificationTemplateForRequest(byte Approved)
        {
            if (Approved == (int)RequestApprovalStatus.Approved)
            {
                return (int)NotificationTemplate.ResignationRequestApprovedOrInverse;
            }

            if (Approved == (int)RequestApprovalStatus.Reject)
            {
                return (int)NotificationTemplate.ResignationRequestRejected;
            }
            else return (int)NotificationTemplate.ResignationRequestSigned;
        }

    }
}
