/*
 * Records one signer's decision on a promotion request in a workflow, then tells the people
 * involved by email and by mobile push notification. SaveSignature checks the decision with
 * validateSaveSignature, stamps the time and Hijri date, marks the row as acted on, and saves it
 * through the repository, which returns the next signer's user code and the new signature id.
 * After the commit, the request is reloaded and passed to SendMail and SendFirebaseNotification.
 * Both build their text from GetTemplateFields and RazorParse. The read methods return signatures
 * by user, by id and per request, and return request history.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.FinancialRequests;
using DAL.Workflow;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using DALTATO.ExtensionMethods;
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.Resource;
using System.Threading.Tasks;
using BLL.Workflow.Helper;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    public class PromotionRequestSignaturAppService : WFCommonRequestFunctions, IPromotionRequestSignaturAppService, ILogData, ISendMailData
    {
        /// <summary>
        /// Type code passed to both GetEmployeeType and GetEmployeeByUserType, in SendMail and in
        /// the mobile template builder, to resolve the signing user's employee record.
        /// </summary>
        private const int PromotionRequestEmployeeTypeCode = 15;

        /// <summary>
        /// The same instances are handed to the base constructor, and every repository and mapping
        /// call in this class goes through these fields.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public PromotionRequestSignaturAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        /// <summary>
        /// A refusal without a comment is rejected only when the promotion-request setting makes
        /// refusal comments mandatory. An inverse action with no comment is always rejected. A
        /// refusal that has a comment skips both branches and goes on to the stored-row checks.
        /// </summary>
        private void validateSaveSignature(PromotionRequestSignatureDto dto)
        {
            if (dto.Approved == (byte)ERequestApproved.Refused && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((byte)RequestType.PromotionRequest))
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if (dto.Approved == (byte)ERequestApproved.Inverse && String.IsNullOrEmpty(dto.SignatureComment))
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);

            // Turn and UserCode are read from the stored signature, not from the incoming DTO, so
            // the caller cannot bypass the turn and ownership checks.
            var signature = this.GetSignatureById(dto.PromotionRequestSignatureCode);

            // Turn 1 is the value SaveSignature itself writes, so a second save of the same
            // signature fails here. Turn 2 means the signature is not yet pending this user. Any
            // other Turn passes.
            if (signature.Turn == 1)
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            else if(signature.Turn == 2)
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);

            // The acting user must be the one the pending signature is assigned to.
            if (signature.UserCode != dto.UserCode)
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
        }

        /// <summary>
        /// Returns the next signer's user code from the repository. A value above zero marks the
        /// request as still waiting, which drives the notification status and the extra sending
        /// email.
        /// </summary>
        public int SaveSignature(PromotionRequestSignatureDto dto)
        {
            this.validateSaveSignature(dto);

            var signatureId = 0L;

            // If SignatureDate is null, GetValueOrDefault yields DateTime.MinValue, so the time
            // becomes "00:00:00". HH gives a 24-hour clock, so 2:05 PM is stored as "14:05:05".
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault());

            // Setting Turn to 1 closes this signature for further actions, as checked in
            // validateSaveSignature.
            dto.Turn = 1;

            var entity = _mapper.Map<PromotionRequestSignature>(dto);

            // The repository also returns the new signature id through the out parameter; it is
            // later sent in the push payload.
            var userCode = _unitOfWork.PromotionRequestSignaturRepo.SaveSignature(entity, RequestType.PromotionRequest, out signatureId);

            // The signature is committed before any mail or notification work, so a failure in
            // sending does not roll back the saved decision.
            _unitOfWork.Commit();

            var promotionRequest = _unitOfWork.PromotionRequestRepo.GetById(dto.PromotionRequestCode);

            var requestDto = _mapper.Map<PromotionRequestDto>(promotionRequest);

            this.SendMail(dto, userCode, requestDto);

            // CurrentUserCode is the signer and NextUserId the next signer. The template code is
            // chosen from the signer's decision.
            FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto
            {
                RequestType = (byte)RequestType.PromotionRequest,
                NextUserId = userCode,
                AddBy = requestDto.CreatedBy,
                EmployeeCode = requestDto.EmployeeCode,
                RequestDate = requestDto.EffectDate,
                CurrentUserCode = dto.UserCode,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = dto.PromotionRequestCode,
                    SignatureId = signatureId,
                    RequestStatus = userCode > 0 ? (byte)ERequestApproved.Waiting : dto.Approved,
                    RequestType = (byte)RequestType.PromotionRequest,
                }
            };

            SendFirebaseNotification(requestDto, firebaseNotification);

            return userCode;
        }

        /// <summary>
        /// Approved and Refused each get their own template. Every other value, including Inverse,
        /// falls to the generic action template.
        /// </summary>
        private static int GetNotificationTemplateForRequest(byte Approved)
        {
            if ((int)ERequestApproved.Approved == Approved)
                return (int)EnumNotificationTemplate.TemplateRequestApprovedNotification;
            else if ((int)ERequestApproved.Refused == Approved)
                return (int)EnumNotificationTemplate.TemplateRequestRejectedNotification;
            else
                return (int)EnumNotificationTemplate.TemplateRequestActionNotification;
        }

        /// <summary>
        /// Does nothing unless SendMailData.IsSendMail is set. The signatory is resolved from the
        /// acting user, not from the next signer.
        /// </summary>
        private void SendMail(PromotionRequestSignatureDto dto, int userCode, PromotionRequestDto requestDto)
        {
            if (SendMailData.IsSendMail)
            {
                var signatureEmptype = _unitOfWork.EmployeeRepo.GetEmployeeType(0, PromotionRequestEmployeeTypeCode, dto.UserCode);

                var signatoryEmployee = GetEmployeeByUserType(signatureEmptype, PromotionRequestEmployeeTypeCode, dto.UserCode);

                var mailModel = new SignatureMailDto
                {
                    EmployeeId = requestDto.EmployeeCode,
                    RequestCreatedBy = requestDto.CreatedBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserCode,
                    RequestId = requestDto.PromotionRequestCode.GetValueOrDefault(),
                    RequestTypeId = (byte)RequestType.PromotionRequest,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    DepartmentApproval = requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),//for everyone expect creater
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, (byte)RequestAction.Send, signatoryEmployee, null) : null
                };

                SendSignaturedMail(mailModel);
            }
        }

        /// <summary>
        /// An empty result raises NotExistException instead of returning an empty page, so callers
        /// must handle that exception for users with no signatures.
        /// </summary>
        public PagingResult<PromotionRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var requestFilter = _mapper.Map<RequestSearchModel>(searchDto);

            var entity = _unitOfWork.PromotionRequestSignaturRepo.GetPromotionRequestSignatureByUser(requestFilter);

            if (entity.Count <= 0) throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<PagingResult<PromotionRequestSignatureDto>>(entity);
        }

        /// <summary>
        /// Also used by validateSaveSignature to load the stored signature state.
        /// </summary>
        public PromotionRequestSignatureDto GetSignatureById(long permissionRequestSignatureId)
        {
            return _mapper.Map<PromotionRequestSignatureDto>(_unitOfWork.PromotionRequestSignaturRepo.GetSignatureById(permissionRequestSignatureId));
        }

        /// <summary>
        /// Each signature's navigation user gets its profile image before mapping. The source
        /// depends on the WFWorkedAzure configuration value.
        /// </summary>
        public async Task<List<PromotionRequestSignatureDto>> GetPromotionRequestSignatures(long id)
        {
            var result = _unitOfWork.PromotionRequestSignaturRepo.GetPromotionRequestSignature(id);

            object _val = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(DAL.Workflow.ConfigParametersKeys.WFWorkedAzure));
            // Convert.ToBoolean returns false for a null object, so a missing configuration value
            // selects the non-Azure image lookup.
            bool _isAzureWorked = Convert.ToBoolean(_val);

            //get the profile images for each request signatures
            await result.ForEachAsync(async x =>
            {
                x.SecurityUserCodeNavgation.UserImage = _isAzureWorked ?
                await GetImagesUserAzure(x.SecurityUserCodeNavgation.EmployeeCode.ToString()) :
                GetImagesUserNotAzure(x.SecurityUserCodeNavgation.EmployeeCode.ToString());
            });

            if (result == null) throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<List<PromotionRequestSignatureDto>>(result);
        }

        /// <summary>
        /// Get Request History
        /// </summary>
        /// <param name="requestSearchDto"></param>
        /// <returns></returns>
        public List<PromotionRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            // The search DTO is mapped to the repository's search model, and the rows are mapped
            // back to request DTOs without further filtering here.
            var searchModel = _mapper.Map<RequestSearchModel>(requestSearchDto);

            return _mapper.Map<List<PromotionRequestDto>>(_unitOfWork.PromotionRequestSignaturRepo.GetRequestHistory(searchModel));
        }

        /// <summary>
        /// emptype holds either a RequestAction or an ERequestApproved value. The template is
        /// looked up by type and by the employee's level code, with 0 when the level is null.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(PromotionRequestDto promotionRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(promotionRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateDto emailTemplate = new EmailTemplateDto();

            switch (emptype)
            {
                case (byte)RequestAction.Send:
                // A send action and an inverse action both use the "requested" template, since
                // each puts the request back in front of a signer.
                case (byte)ERequestApproved.Inverse://Fall back
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.TemplatePromotionRequestRequested, employee.LevelCode.GetValueOrDefault()));
                    break;

                case (byte)ERequestApproved.Refused:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.TemplatePromotionRequestRejected
                        , employee.LevelCode.GetValueOrDefault()));
                    break;

                // Any other value, such as Approved, uses the approved template.
                default:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.TemplatePromotionRequestApproved, employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            PromotionRequestFields TemplateFields = GetTemplateFields(promotionRequest, signatoryEmployee, receiverUser, employee);

            // Placeholders in the body are filled from the fields built for the employee, the
            // signatory and the receiver.
            emailTemplate.Body = emailTemplate.Body.RazorParse(TemplateFields);

            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string subjectEnd = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameArabic: subjectEnd = employee.Arabic_Name; break;
                    case SubjectAppendItems.EmployeeNameEnglish: subjectEnd = employee.English_Name; break;
                }
                // If the append code matches neither name option, subjectEnd stays empty and the
                // subject only gains a trailing space.
                emailTemplate.Subject = emailTemplate.Subject + " " + subjectEnd;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Shared by the email and mobile templates. A null signatory or receiver yields empty name
        /// strings, and every call shown passes a null receiver. EffectDate is written as
        /// yyyy-MM-dd, for example "2024-03-01".
        /// </summary>
        private static PromotionRequestFields GetTemplateFields(PromotionRequestDto promotionRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, DAL.Workflow.Models.EmployeeInfo employee)
        {
            return new PromotionRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,

                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,

                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,

                PromotionDate = promotionRequest.EffectDate.ToString("yyyy-MM-dd"),


                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
            };
        }

        /// <summary>
        /// The template is attached to the notification before the send call, because
        /// SendFirebaseNotificationSig receives only the notification object.
        /// </summary>
        private void SendFirebaseNotification(PromotionRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            //get template
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);

            //call end point
            SendFirebaseNotificationSig(firebaseNotification);
        }

        /// <summary>
        /// The signatory is resolved from CurrentUserCode in the same way as SendMail. Employee
        /// details use the current application language, and the template is chosen by notification
        /// code and request type.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(PromotionRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var signatureEmptype = _unitOfWork.EmployeeRepo.GetEmployeeType(0, PromotionRequestEmployeeTypeCode, firebaseNotification.CurrentUserCode);

            var signatoryEmployee = GetEmployeeByUserType(signatureEmptype, PromotionRequestEmployeeTypeCode, firebaseNotification.CurrentUserCode);

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var result = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            var mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(result);

            PromotionRequestFields TemplateFields = GetTemplateFields(requestDto, signatoryEmployee, null, employee);

            // Both the English and Arabic bodies are rendered, so both carry the substituted names
            // and date.
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(TemplateFields);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(TemplateFields);

            return mobileNotificationTemplateDto;
        }
    }
}
