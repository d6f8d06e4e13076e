/*
 * Records a user's signature on a fingerprint attendance request and reads signatures and request
 * history. SaveSignature checks the incoming signature against the stored one, fills its time,
 * Hijri date and turn, and saves it through the signature repository, which returns the next
 * signer's user id. It then commits and reloads the request, sends an email when sending is
 * enabled, and sends a Firebase notification. The email and the notification both fill the same
 * template fields from the request's employee info and the signing user's employee record, then
 * render the template bodies with RazorParse. The read methods map repository entities to DTOs
 * through AutoMapper.
 */
using AutoMapper;
using DAL.Workflow;
using DAL.Workflow.Entities.AttendanceRequests;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System.Collections.Generic;
using System.Linq;
using Convert = System.Convert;
using DAL.Workflow.ApplicationContext;
using EmployeeInfo = DAL.Workflow.Models.EmployeeInfo;
using BLL.Workflow.Helper;
using DAL.Workflow.Models;
using DAL.Workflow.Entities.BasicData;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    public class FingerPrintRequestSignaturesAppService : WFCommonRequestFunctions, _IAppServices.AttendanceRequests.IFingerPrintRequestSignaturesAppService, _IAppServices.ILogData, _IAppServices.ISendMailData
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        public FingerPrintRequestSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper):base(unitOfWork,mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Only the stored signature decides whether this user may act. A stored Turn of 1 or 2 is
        /// rejected with its own message, and so is a stored UserId that differs from dto.UserId.
        /// An empty comment is rejected always when Approved is 3, but only when the configuration
        /// says so when Approved is 2.
        /// </summary>
        private void validateSaveSignature(FingerPrintRequestSignatureDto dto)
        {
           //Validate Signature Refused Comment
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                // The mandatory-comment setting is looked up per request type, here the
                // fingerprint type, so other request types can differ.
                var refusedCommetMandatrory = _unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((byte)RequestType.FingerprintRequests);
                if(refusedCommetMandatrory)
                throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            // This reads the saved row, not the DTO, because SaveSignature overwrites dto.Turn
            // right after validation.
            var sign = GetSignatureById(dto.FingerPrintRequestSignatureId);
            if (sign.Turn == 1)
             throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            if (sign.Turn == 2)
             throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            if (sign.UserId != dto.UserId)
             throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
        }
        /// <summary>
        /// Returns the next signer's user id from the repository; a value above 0 means another
        /// signature is still pending, which drives both the mail's second template and the
        /// notification status.
        /// </summary>
        public int SaveSignature(FingerPrintRequestSignatureDto dto)
        {
            validateSaveSignature(dto);        
            long fingerPrintSignatureId = 0;
            // If SignatureDate is null, GetValueOrDefault yields DateTime.MinValue, so the time
            // becomes "00:00:00" and the Hijri date is derived from that same minimum date.
            dto.SignatureTime = Convert.ToString(dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss"));
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault());
            // The turn is set before mapping so the saved entity carries the Main turn rather than
            // whatever the caller sent.
            dto.Turn = (int)TurnInSignature.Main;
            var finger = _mapper.Map<FingerPrintRequestSignature>(dto);
            // The out parameter receives the saved signature's id, which is needed later for the
            // notification payload.
            var nextSignatureUserId = _unitOfWork.FingerPrintRequestSignatureRepo.SaveSignature(finger, RequestType.FingerprintRequests, out fingerPrintSignatureId);
            // Commit happens before the request is reloaded and before any message is sent, so the
            // signature stays saved even if mail or notification sending throws afterwards.
            _unitOfWork.Commit();
            var request = _unitOfWork.FingerPrintRequestRepo.GetById(dto.FingerPrintRequestId);
            var fingerPrintRequestDto = _mapper.Map<FingerPrintRequestDto>(request);
            SendMail(dto, nextSignatureUserId, fingerPrintRequestDto);
            // The status reflects the overall request. For example, nextSignatureUserId 15 gives
            // Pending, while 0 with Approved 2 passes 2 through as the final status.
            var firebaseNotification = new FirebaseNotificationCommenDto()
            {
                RequestType = (byte)RequestType.FingerprintRequests,
                NextUserId = nextSignatureUserId,
                AddBy = request.RecordAddBy,
                EmployeeCode = request.EmployeeId,
                RequestDate = request.RequestDate,
                CurrentUserCode = dto.UserId,
                NotificationTemplateCode = (byte)MobileNotificationTemplateTypes.Signature,
                FirebaseRequestDataDto = new FirebaseRequestDataDto()
                {
                    RequestId = dto.FingerPrintRequestId,
                    SignatureId = fingerPrintSignatureId,
                    RequestStatus = (nextSignatureUserId > 0) ? (byte)RequestStatus.Pending : dto.Approved,
                    RequestType = (byte)RequestType.FingerprintRequests
                }
            };
           
            SendFirebaseNotification(fingerPrintRequestDto, firebaseNotification);
            return nextSignatureUserId;
        }

        /// <summary>
        /// The rendered template is stored on the notification object before sending, so the base
        /// sender receives body text that is already filled in.
        /// </summary>
        private void SendFirebaseNotification(FingerPrintRequestDto fingerPrintRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(fingerPrintRequest, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }

        private void SendMail(FingerPrintRequestSignatureDto dto, int userCode, FingerPrintRequestDto requestDto)
        {
            // When mail sending is switched off, no employee lookups or template rendering happen
            // at all.
            if (SendMailData.IsSendMail)
            {
                // The employee type of the signing user resolves the signatory shown in the
                // templates; the specified-user type and the empty string are passed as they stand.
                int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, dto.UserId, "");
                var employee = GetEmployeeByUserType(employeeType, (int)UserTypes.SpecificUser, dto.UserId);
                // Two templates may be built. emailTemplate is chosen by dto.Approved, and
                // sendingEmailTemplate uses case 0 only when a next signer exists. For example,
                // Approved 1 with userCode 7 builds the approved template and the case-0 template,
                // while userCode 0 leaves the second one null.
                SignatureMailDto signatureMailDto = new SignatureMailDto()
                {
                    EmployeeId=requestDto.EmployeeId,
                    RequestCreatedBy = requestDto.RecordAddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = requestDto.FingerPrintRequestId.GetValueOrDefault(),
                    RequestTypeId = (byte)RequestType.FingerprintRequests,
                    TrackCode = requestDto.TrackCode,
                    Approved = (int)dto.Approved,
                    DepartmentApproval = (int)requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, employee, null),
                    sendingEmailTemplate = (userCode > 0) ? GetEmailTemplateForRequest(requestDto, 0, employee, null) : null,

                };
                SendSignaturedMail(signatureMailDto);
            }
        }

        /// <summary>
        /// Picks a template by emptype and the request employee's level code, which becomes 0 when
        /// null. Cases 0 and 3 share one template, 1 and 2 use the approved and rejected templates,
        /// and any other value keeps a new, empty EmailTemplateDto.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(FingerPrintRequestDto fingerPrintRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(fingerPrintRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            // First throws InvalidOperationException when no fingerprint type has the request's
            // code, which aborts template building.
            var fingerPrintType = _unitOfWork.WfCommenRepo.GetFingerPrintType().First(a => a.FingerPrintTypeCode == fingerPrintRequest.FingerPrintTypeCode);
            var emailTemplate = new EmailTemplateDto();
            switch (emptype)
            {
                case 0:
                case 3:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(38, employee.LevelCode.GetValueOrDefault()));
                    break;
                case 1:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)SignatureMailTemplateTypes.PreviousSignatoryRequestApproved, employee.LevelCode.GetValueOrDefault()));
                    break;
                case 2:
                    emailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)SignatureMailTemplateTypes.PreviousSignatoryRequestRejected, employee.LevelCode.GetValueOrDefault()));
                    break;
            }
            var templateFields = GetTemplateFields(fingerPrintRequest, signatoryEmployee, receiverUser, employee);

            // Only the body is rendered with the fields; the subject gets at most a name appended
            // below.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);
            // The subject gains a space plus the employee's Arabic or English name, depending on
            // the append code. An append code matching neither case appends an empty string, so
            // the subject still ends with a trailing space.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        subjectAppend = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        subjectAppend = employee.English_Name;
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + subjectAppend;
            }
            return emailTemplate;
        }

        /// <summary>
        /// A null signatory or receiver becomes empty strings rather than failing. Both callers
        /// here pass null for the receiver, so the receiver fields are always empty. The request
        /// date is formatted yyyy-MM-dd regardless of the current language.
        /// </summary>
        private static FingerPrintRequestFields GetTemplateFields(FingerPrintRequestDto fingerPrintRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employee)
        {
            return new FingerPrintRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = fingerPrintRequest.RequestDate.ToString("yyyy-MM-dd"),
                RequestTime = fingerPrintRequest.RequestTimeFormatted,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = (signatoryEmployee==null)?string.Empty:signatoryEmployee.English_Name,
                SignatoryNameAr = (signatoryEmployee == null) ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = (receiverUser == null) ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = (receiverUser == null) ? string.Empty : receiverUser.Arabic_Name
            };
        }

        /// <summary>
        /// An empty page is not returned: a Count of 0 or less throws NotExistException, so callers
        /// must handle that exception for users with nothing to sign.
        /// </summary>
        public PagingResult<FingerPrintRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(searchDto);
            PagingResult<FingerPrintRequestSignature> signatureResult = _unitOfWork.FingerPrintRequestSignatureRepo.GetFingerPrintRequestSignatureByUser(searchModel);
            if (signatureResult.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            return _mapper.Map<PagingResult<FingerPrintRequestSignatureDto>>(signatureResult);
        }
        public FingerPrintRequestSignatureDto GetSignatureById(long fingerPrintRequestSignatureId)
        {
            return _mapper.Map<FingerPrintRequestSignatureDto>(_unitOfWork.FingerPrintRequestSignatureRepo.GetSignatureById(fingerPrintRequestSignatureId));
        }

        /// <summary>
        /// Each signature's user image is filled in before mapping, so the returned DTOs carry the
        /// images. The source depends on a config flag: the awaited Azure lookup when it is true,
        /// the synchronous lookup otherwise.
        /// </summary>
        public async Task<List<FingerPrintRequestSignatureDto>> GetFingerPrintRequestSignature(long id)
        {
            var result = _unitOfWork.FingerPrintRequestSignatureRepo.GetFingerPrintRequestSignature(id);

            // If the stored value is null, Convert.ToBoolean returns false and the non-Azure image
            // lookup is used; a string that is not a boolean literal throws FormatException.
            var isAzureWorkedObj = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            bool _isAzureWorked = Convert.ToBoolean(isAzureWorkedObj);
            // The images are keyed by the signer's employee code as a string, read through each
            // row's UserCodeNavigation.
            await result.ForEachAsync(async x =>
            {
                x.UserCodeNavigation.UserImage = _isAzureWorked ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString()) : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());

            });
            if (result == null)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // The entities with images already set are mapped as a list.
            return _mapper.Map<List<FingerPrintRequestSignatureDto>>(result);

        }

        /// <summary>
        /// This returns the requests themselves, not their signatures, and unlike
        /// GetRequestSignaturesByUser an empty result is returned as it is, without an exception.
        /// </summary>
        public List<FingerPrintRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(requestSearchDto);
            List<FingerPrintRequest> requestSignatures = _unitOfWork.FingerPrintRequestSignatureRepo.GetRequestHistory(searchModel);
            return _mapper.Map<List<FingerPrintRequestDto>>(requestSignatures);
        }
        /// <summary>
        /// The current user is the signatory, and the template is found by the notification
        /// template code and the request type. The English and Arabic bodies are both rendered with
        /// the same fields, so both languages carry identical values.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(FingerPrintRequestDto fingerPrintRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode, "");
            var employee = GetEmployeeByUserType(employeeType, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            EmployeeInfo employeeinfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(fingerPrintRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var mobileNotificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(mobileNotificationTemplate);
            var templateFields = GetTemplateFields(fingerPrintRequest, employee, null,employeeinfo);
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(templateFields);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(templateFields);
            return mobileNotificationTemplateDto;
        }
    }
}
