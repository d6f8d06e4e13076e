/*
 * Records a signer's decision on a loan request and then tells the people involved by email and by
 * mobile push notification. SaveSignature drives the flow: it checks the decision against the
 * stored signature, saves it through the unit of work and commits, and uses the next-user code
 * returned by the repository to choose the notification status and whether the next signer gets a
 * pending-request email. Email and mobile templates share GetTemplateFields, which fills Razor
 * placeholders from the request, the requester and the signatory. The other public methods map
 * repository results to DTOs for paged lists, history and signer details.
 */
namespace BLL.Workflow.AppServices.FinancialRequests
{
    using AutoMapper;
    using BLL.Workflow.Helper;
    using DAL.Workflow;
    using DAL.Workflow.Entities.FinancialRequests;
    using DAL.Workflow.Models;
    using DAL.Workflow.Models.Common;
    using Models.Workflow;
    using Models.Workflow.FinancialRequests.Dto;
    using DALTATO.Exceptions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using _BLL = BLL.Workflow;
    using _Helper = BLL.Workflow.Helper;
    using _Localization = Models.Workflow.Resource;
    using RequestTypeEnum = DAL.Workflow.RequestType;

    /// <summary>
    /// The same unit of work and mapper are passed to the base constructor and kept here, so
    /// repository calls and Commit in this class and the base class act on one shared unit of work.
    /// </summary>
    public class LoanRequestSignaturesAppService : WFCommonRequestFunctions, _BLL._IAppServices.FinancialRequests.ILoanRequestSignaturesAppService, _BLL._IAppServices.ILogData, _BLL._IAppServices.ISendMailData
    {
        /// <summary>
        /// Employee type code passed to both GetEmployeeType and GetEmployeeByUserType when
        /// resolving the signatory, in the mail path and the mobile notification path alike.
        /// </summary>
        private const byte LoanRequestEmployeeTypeCode = 15;

        private readonly IMapper _mapper;

        private readonly IUnitOfWork _unitOfWork;

        public LoanRequestSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Runs before anything is saved. An Approved value of 2 with no comment fails only when
        /// the repository setting for refusal comments says a comment is mandatory. An Approved
        /// value of 3 with no comment always fails. The stored signature must then still be
        /// awaiting this user.
        /// </summary>
        private void validateSaveSignature(LoanRequestSignatureDto dto)
        {

            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((byte)RequestTypeEnum.FinLoan) == true)
                    throw new CustomException(_Localization.WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            //if approve with refuse
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
                throw new CustomException(_Localization.WorkflowCommonRes.SignatureCommentInverseRequired);

            #region check Signature
            var oldsignature = GetSignatureById(dto.LoanRequestSignatureId);

            // The Turn checks come before the user check, so a signature that has already been
            // acted on reports that error even to a different user.
            if (oldsignature.Turn == 1)
            {
                throw new CustomException(_Localization.WorkflowCommonRes.SignatureActionTaken);
            }

            else if (oldsignature.Turn == 2)
            {
                throw new CustomException(_Localization.WorkflowCommonRes.SignatureNotPendingYourTurn);

            }
            else if (oldsignature.UserId != dto.UserId)
            {
                throw new CustomException(_Localization.WorkflowCommonRes.SignatureNotPendingInThisUser);
            }
            #endregion
        }

        /// <summary>
        /// Returns the code of the next user in the signing chain. A positive value means another
        /// signature is still pending, and both the mail and the notification status depend on
        /// that.
        /// </summary>
        public int SaveSignature(LoanRequestSignatureDto dto)
        {
            validateSaveSignature(dto);

            long signatureId = 0;
            // Time text comes from the signature date in 24-hour form, so 2:05:09 PM becomes
            // "14:05:09". A null SignatureDate falls back to the default DateTime, which gives
            // "00:00:00".
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = _Helper.DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), 0);
            // Setting Turn to 1 marks the signature as acted on, so a second save of the same
            // signature fails in validateSaveSignature with the action-taken error.
            dto.Turn = 1;
            LoanRequestSignature loanSignature = _mapper.Map<LoanRequestSignature>(dto);
            int nextUser = _unitOfWork.LoanRequestSignatureRepo.SaveSignature(loanSignature, RequestTypeEnum.FinLoan, out signatureId);

            // The commit happens before the request is reloaded and before any mail or push
            // notification runs, so the signature is already stored when those steps execute.
            _unitOfWork.Commit();

            var request = _unitOfWork.LoanRequestRepo.GetById(dto.LoanRequestId);
            var requestDto = _mapper.Map<LoanRequestDto>(request);

            SendMail(dto, nextUser, requestDto);

            var firebaseNotificationDto = new FirebaseNotificationCommenDto()
            {
                RequestType = (byte)RequestTypeEnum.FinLoan,
                NextUserId = nextUser,
                AddBy = request.RecordAddBy,
                EmployeeCode = request.EmployeeId,
                RequestDate = request.RequestDate,
                CurrentUserCode = dto.UserId,
                NotificationTemplateCode = GetNotificationTemplateForRequest((byte)dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto()
                {
                    RequestId = dto.LoanRequestId,
                    SignatureId = signatureId,
                    RequestStatus = nextUser > 0 ? (byte)Enums.RequestStatus.UnderProcess : dto.Approved,
                    RequestType = (byte)RequestTypeEnum.FinLoan
                }
            };

            SendFirebaseNotification(requestDto, firebaseNotificationDto);



            return nextUser;
        }

        /// <summary>
        /// Does nothing unless SendMailData.IsSendMail is set. The first template uses the signer's
        /// decision. The second template, for the next signer, is built only when userCode is
        /// positive, and is null otherwise.
        /// </summary>
        private void SendMail(LoanRequestSignatureDto dto, int userCode, LoanRequestDto requestDto)
        {
            if (SendMailData.IsSendMail)
            {

                var signatoryEmpTypeCode = _unitOfWork.EmployeeRepo.GetEmployeeType(0, LoanRequestEmployeeTypeCode, dto.UserId, string.Empty);

                var signatoryEmployee = GetEmployeeByUserType(signatoryEmpTypeCode, LoanRequestEmployeeTypeCode, dto.UserId);



                SignatureMailDto signatureDto = new SignatureMailDto()
                {
                    EmployeeId = requestDto.EmployeeId,
                    RequestCreatedBy = requestDto.RecordAddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = requestDto.LoanRequestId.GetValueOrDefault(),
                    RequestTypeId = (byte)RequestTypeEnum.FinLoan,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    DepartmentApproval = requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, (byte)Enums.RequestSignature.Pending, signatoryEmployee, null) : null
                };



                SendSignaturedMail(signatureDto);
            }
        }

        /// <summary>
        /// The emptype argument receives a signature status, not an employee type. That status
        /// picks the template, and the requester's level code, taken as 0 when missing, picks the
        /// template variant. Pending and StopPending share the signature-request template.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(LoanRequestDto loanRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(loanRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto emailTemplate = new EmailTemplateDto();
            switch (emptype)
            {
                case (byte)Enums.RequestSignature.Pending:
                case (byte)Enums.RequestSignature.StopPending:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((byte)Enums.NotificationTemplate.FinLoanSignatureRequest, employee.LevelCode.GetValueOrDefault()));

                    break;
                case (byte)Enums.RequestSignature.Accepted:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((byte)Enums.NotificationTemplate.FinLoanSignatureSuccess, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (byte)Enums.RequestSignature.Reject:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((byte)Enums.NotificationTemplate.SignatureRejected, employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            // Only the body is run through the Razor parser. The subject gets at most a name
            // appended, chosen by SubjectAppendCode.
            LoanRequestFields templateFields = GetTemplateFields(loanRequest, signatoryEmployee, receiverUser, employee);

            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            if (emailTemplate.SubjectAppendCode != null)
            {
                string appendsubject = string.Empty;

                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeName_Ar:
                        appendsubject = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeName_En:
                        appendsubject = employee.English_Name;
                        break;
                }

                emailTemplate.Subject += " " + appendsubject;
            }


            return emailTemplate;
        }

        /// <summary>
        /// Shared by the email and mobile paths. It supplies English and Arabic versions of each
        /// name. A null signatory or receiver gives empty strings rather than failing, and the
        /// request date is written as zero-padded year-month-day.
        /// </summary>
        private static LoanRequestFields GetTemplateFields(LoanRequestDto loanRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, DAL.Workflow.Models.EmployeeInfo employee)
        {
            return new LoanRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = loanRequest.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                Amount = loanRequest.LoanAmount.ToString(),
                NumberOfInstallment = loanRequest.NumberOfInstallments.ToString(),
                Notes = loanRequest.RequestReason,

            };
        }

        /// <summary>
        /// An empty result raises NotExistException instead of returning an empty page, so callers
        /// must handle the exception for "no signatures".
        /// </summary>
        public DALTATO.ExtensionMethods.Paging.PagingResult<LoanRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var modelDto = _mapper.Map<RequestSearchModel>(searchDto);
            var entityPaging = _unitOfWork.LoanRequestSignatureRepo.GetLoanRequestSignaturesByUser(modelDto);

            if (entityPaging.Count <= 0)
                throw new NotExistException(_Localization.ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<DALTATO.ExtensionMethods.Paging.PagingResult<LoanRequestSignatureDto>>(entityPaging);
        }

        public LoanRequestSignatureDto GetSignatureById(long loanRequestSignatureId)
        {
            var result = _unitOfWork.LoanRequestSignatureRepo.GetSignatureById(loanRequestSignatureId);
            return _mapper.Map<LoanRequestSignatureDto>(result);
        }

        public async Task<List<LoanRequestSignatureDto>> GetLoanRequestsSignatures(long id)
        {
            var result = _unitOfWork.LoanRequestSignatureRepo.GetLoanRequestsSignatures(id);
            // The Azure flag is read once per call and then applies to every signature in the loop
            // below.
            var configValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(System.Convert.ToString(DAL.Workflow.ConfigParametersKeys.WFWorkedAzure));
            bool _isAzureWorked = System.Convert.ToBoolean(configValue);

            // Each signer's image is set on the navigation entity before mapping, so the returned
            // DTOs carry the images. The Azure path awaits a download, while the other path is
            // synchronous.
            await (result).ForEachAsync(async x =>
            {
                x.UserCodeNavigation.UserImage = _isAzureWorked == true ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString()) : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());
            });
            if (result == null)
                throw new NotExistException(_Localization.ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<List<LoanRequestSignatureDto>>(result);
        }

        public List<LoanRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var model = _mapper.Map<RequestSearchModel>(requestSearchDto);
            var result = _unitOfWork.LoanRequestSignatureRepo.GetRequestHistory(model);
            return _mapper.Map<List<LoanRequestDto>>(result);
        }

        /// <summary>
        /// Compares against FirebaseConfirmState values. Approved maps to the Accepted template,
        /// Rejected maps to the Rejected template, and every other value, including a pending
        /// state, maps to Created.
        /// </summary>
        private static int GetNotificationTemplateForRequest(byte Approved)
        {
            if (Approved == (byte)Enums.FirebaseConfirmState.Approved)
            {
                return (byte)Enums.FirebaseNotificationTemplate.Accepted;

            }
            else if (Approved == (byte)Enums.FirebaseConfirmState.Rejected)
            {
                return (byte)Enums.FirebaseNotificationTemplate.Rejected;
            }
            else
                return (byte)Enums.FirebaseNotificationTemplate.Created;
        }
        /// <summary>
        /// The mobile template must be attached to the notification before
        /// SendFirebaseNotificationSig is called, because the send receives only this notification
        /// object.
        /// </summary>
        private void SendFirebaseNotification(LoanRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }

        /// <summary>
        /// Resolves the signatory from CurrentUserCode, the user who just signed, and looks up the
        /// template by both notification template code and request type. The receiver is passed as
        /// null, so receiver names in the fields are empty.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(LoanRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {

            //get signatory employee
            var signatoryEmpTypeCode = _unitOfWork.EmployeeRepo.GetEmployeeType(0, LoanRequestEmployeeTypeCode, firebaseNotification.CurrentUserCode, string.Empty);
            var signatoryEmployee = GetEmployeeByUserType(signatoryEmpTypeCode, LoanRequestEmployeeTypeCode, firebaseNotification.CurrentUserCode);

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var templateDto = _mapper.Map<MobileNotificationTemplateDto>(template);
            var fields = GetTemplateFields(requestDto, signatoryEmployee, null, employee);
            // The English and Arabic bodies are parsed with the same field set, so each language's
            // template picks its own placeholders from it.
            templateDto.Body = templateDto.Body.RazorParse(fields);
            templateDto.Arabic_Body = templateDto.Arabic_Body.RazorParse(fields);


            return templateDto;
        }

    }
}
