/*
 * Records a signatory's decision on an attendance permission request, and serves signature lists
 * and history for such requests. SaveSignature drives the main path. validateSaveSignature checks
 * the comment rules and whose turn it is, and the signature is then marked Done and stored through
 * the unit of work, which returns the next signer. After Commit, an email and a Firebase mobile
 * notification are built. Both messages fill their Razor templates from the same
 * PermissionRequestFields, built by GetTemplateFields from the requesting employee, the permission
 * type and the signatory. The read methods map search DTOs to repository models and map the
 * resulting entities back to DTOs.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AttendanceRequests;
using DAL.Workflow;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using SharedKernel.Global;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using Models.Workflow.AttendanceRequests;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using static BLL.Workflow.Helper.ExtentionMethods;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Relies on WFCommonRequestFunctions for GetEmployeeByUserType, SendSignaturedMail,
    /// SendFirebaseNotificationSig and the Azure and non-Azure image lookups used below.
    /// </summary>
    public class PermissionRequestSignaturesAppService : WFCommonRequestFunctions, IPermissionRequestSignaturesAppService, ILogData, ISendMailData
    {
        /// <summary>
        /// The same mapper and unit of work are also handed to the base class. This class uses them
        /// for repository access, Commit and DTO mapping.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Keeps its own copies of the injected unit of work and mapper, besides passing them to
        /// the base constructor.
        /// </summary>
        public PermissionRequestSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Throws a CustomException on the first rule broken, so SaveSignature stores nothing when
        /// any check fails. A refusal (Approved 2) with no comment fails only when the repository
        /// reports refused comments as mandatory. Approved 3 with no comment always fails.
        /// </summary>
        private void validateSaveSignature(PermissionRequestSignatureDto dto)
        {
            //if refused then Comment is mondatory according to payroll screen
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                var isCommantMandatory =
                _unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory(2);
                if (isCommantMandatory)
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            // The comment rules run before this read. The stored signature, not the DTO, decides
            // turn and owner: it must be neither Done (already acted on) nor Waiting (earlier
            // signers still pending).
            var signature = GetSignatureById(dto.PermissionRequestSignatureId);
            if (signature.Turn == (byte)SignatureTurnType.Done)
            {
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            }

            if (signature.Turn == (byte)SignatureTurnType.Waiting)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            }
            // Ownership is checked last, so a user acting on a finished or not-yet-due signature
            // gets the turn message rather than the ownership one.
            if (signature.UserId != dto.UserId)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
            }
        }

        /// <summary>
        /// Returns the next signer's user id from the repository. A value above zero means the
        /// request still waits on someone. That value decides whether a second email is built and
        /// which status the notification reports.
        /// </summary>
        public int SaveSignature(PermissionRequestSignatureDto dto)
        {
            this.validateSaveSignature(dto);
            long latestSignatureId = 0;
            // A null SignatureDate falls back to default(DateTime), so the stored time becomes
            // "00:00:00". A date at 14:05:09 gives "14:05:09". The Hijri date is derived from the
            // same value.
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault());
            // The entity is saved with the Done turn, which makes a later validateSaveSignature
            // call for the same signature id throw SignatureActionTaken.
            dto.Turn = (byte)SignatureTurnType.Done;
            var entity = _mapper.Map<PermissionRequestSignature>(dto);
            // The repository fills latestSignatureId through the out parameter. It is sent later
            // as SignatureId in the notification payload.
            var nextUserId = _unitOfWork.PermissionRequestSignatureRepo.SaveSignature(entity,
                RequestType.AttendanceRequests, out latestSignatureId);
            // Commit runs before the request is reloaded and before mail and notification are
            // built, so the signature is already committed when those steps run.
            _unitOfWork.Commit();
            // The request is read by the DTO's PermissionRequestId. Its employee, creator, add
            // date and track code feed both the mail and the notification.
            PermissionRequest request = _unitOfWork.PermissionRequestRepo.GetById(dto.PermissionRequestId);
            var requestDto = _mapper.Map<PermissionRequestDto>(request);
            // The mail goes out before the Firebase notification. SendMail does nothing when mail
            // sending is switched off.
            SendMail(dto, nextUserId, requestDto);
            // NOTIFY USER FIREBASE
            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                RequestType = (byte)RequestType.AttendanceRequests,
                NextUserId = nextUserId,
                AddBy = request.AddBy,
                EmployeeCode = request.EmployeeId,
                RequestDate = request.AddDate,
                CurrentUserCode = dto.UserId,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = dto.PermissionRequestId,
                    SignatureId = latestSignatureId,
                    RequestStatus = nextUserId > 0 ? (byte)RequestStatusType.Waiting : dto.Approved,
                    RequestType = (byte)RequestType.AttendanceRequests,
                }
            };
            // The payload above reports RequestStatus Waiting while another signer remains
            // (nextUserId > 0), and otherwise the signer's own Approved value. For example,
            // nextUserId 0 with Approved 2 reports 2. The mobile template is attached inside
            // SendFirebaseNotification.
            SendFirebaseNotification(requestDto, firebaseNotification);
            return nextUserId;
        }

        /// <summary>
        /// Casts the approval byte to RequestStatusType. Accepted gives RequestAccepted, Refused
        /// gives RequestRefused, and any other value falls back to RequestCreated.
        /// </summary>
        private static int GetNotificationTemplateForRequest(byte Approved)
        {
            if (RequestStatusType.Accepted == (RequestStatusType)Approved)
            {
                return (int)NotificationType.RequestAccepted;
            }
            else if (RequestStatusType.Refused == (RequestStatusType)Approved)
            {
                return (int)NotificationType.RequestRefused;
            }
            else
            {
                return (int)NotificationType.RequestCreated;
            }
        }

        /// <summary>
        /// userCode is the next signer's id. The second template, addressed onward, is built only
        /// when it is above zero, and is null otherwise. Both templates name the acting user as
        /// signatory.
        /// </summary>
        private void SendMail(PermissionRequestSignatureDto dto, int userCode, PermissionRequestDto requestDto)
        {
            if (SendMailData.IsSendMail)
            {
                // Resolves the acting user's employee type so GetEmployeeByUserType can turn the
                // user id into an EmployeeDto for the signatory name fields.
                var empType = _unitOfWork.EmployeeRepo.GetEmployeeType(0,
                    (int)UserTypes.SpecificUser
                    , dto.UserId);

                var signatoryEmployee = GetEmployeeByUserType(empType, (int)UserTypes.SpecificUser, dto.UserId);

                var signatureMailDto = new SignatureMailDto()
                {
                    EmployeeId = requestDto.EmployeeId,
                    RequestCreatedBy = requestDto.AddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = requestDto.PermissionRequestId.GetValueOrDefault(),
                    RequestTypeId = (byte)RequestType.AttendanceRequests,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    DepartmentApproval = requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, 0, signatoryEmployee, null) : null,
                };
                SendSignaturedMail(signatureMailDto);
            }
        }

        /// <summary>
        /// The byte argument is matched against 0 and PrivilegeType values to pick a template, and
        /// callers pass dto.Approved or 0. A value matching no case leaves a fresh
        /// EmailTemplateDto. Lookups are keyed by the requesting employee's level code, or 0 when
        /// it has none.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(PermissionRequestDto permissionRequest, byte emptype,
            EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(permissionRequest.EmployeeId,
                ApplicationContext.AppConfiguration.CurrentLanguage);
            // First throws InvalidOperationException when no time permission type matches the
            // request's TimePermissionCode.
            var permissionType = _unitOfWork.WfCommenRepo.GetTimePermissionsType().First(a => a.TimePermissionCode == permissionRequest.TimePermissionCode)
            ;


            EmailTemplateDto emailTemplate = new EmailTemplateDto();
            switch (emptype)
            {
                // The value 0, passed by SendMail for the next-signer mail, shares the "sent by
                // signatory" template with PMUser.
                case 0:
                case (byte)PrivilegeType.PMUser:
                    emailTemplate =
                        _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(
                            (int)EnumEmailTemplate.PermissionRequestSentBySignatoryEmail, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (byte)PrivilegeType.Employee:
                    emailTemplate =
                        _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(
                            (int)EnumEmailTemplate.PermissionRequestRefusedBySignatoryEmail, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (byte)PrivilegeType.CommitteeMember:
                    emailTemplate =
                        _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(
                            (int)EnumEmailTemplate.PermissionRequestAcceptedBySignatoryEmail, employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            // receiverUser is null from SendMail, so the receiver name fields render as empty
            // strings.
            var templateFields = GetTemplateFields(permissionRequest, signatoryEmployee, receiverUser, employee, permissionType);

            // The body is rendered with Razor against the field set. The subject is not rendered,
            // only extended below.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            // Appends the requesting employee's name after a space. A subject "Permission" with
            // EnglishName gives "Permission " plus English_Name. Any other code still appends the
            // space, with an empty postfix.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string postFix = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArabicName:
                        postFix = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishName:
                        postFix = employee.English_Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + postFix;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Unlike GetRequestHistory, an empty result is an error here: a Count of zero or less
        /// throws NotExistException instead of returning an empty page.
        /// </summary>
        public PagingResult<PermissionRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            RequestSearchModel requestSearchModel = _mapper.Map<RequestSearchModel>(searchDto);
            PagingResult<PermissionRequestSignature> requestSignatures =
                _unitOfWork.PermissionRequestSignatureRepo.GetPermissionRequestSignaturesByUser(requestSearchModel);
            if (requestSignatures.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<PagingResult<PermissionRequestSignatureDto>>(requestSignatures);
        }


        /// <summary>
        /// Also used by validateSaveSignature to read the stored turn and owner before saving.
        /// </summary>
        public PermissionRequestSignatureDto GetSignatureById(long permissionRequestSignatureId)
        {
            PermissionRequestSignature requestSignature =
                _unitOfWork.PermissionRequestSignatureRepo.GetSignatureById(permissionRequestSignatureId);
            return _mapper.Map<PermissionRequestSignatureDto>(requestSignature);
        }

        /// <summary>
        /// Fills each signer's UserImage before mapping. The WFWorkedAzure config value, converted
        /// to bool, chooses between the awaited Azure lookup and the local lookup. Both are keyed
        /// by the signer's employee code as text.
        /// </summary>
        public async Task<List<PermissionRequestSignatureDto>> GetPermissionRequestsSignatures(long id)
        {
            var result = _unitOfWork.PermissionRequestSignatureRepo.GetPermissionRequestsSignatures(id);
            var isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(
                Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
            await result.ForEachAsync(async x =>
            {
                x.UserCodeNavigation.UserImage = isAzureWorked
                    ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString())
                    : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());
            });
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var ret = _mapper.Map<List<PermissionRequestSignatureDto>>(result);
            return ret;
        }

        /// <summary>
        /// Maps the search DTO to the repository model and returns the mapped history list without
        /// an emptiness check.
        /// </summary>
        public List<PermissionRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            RequestSearchModel requestSearchModel = _mapper.Map<RequestSearchModel>(requestSearchDto);
            var result = _unitOfWork.PermissionRequestSignatureRepo.GetRequestHistory(requestSearchModel);
            return _mapper.Map<List<PermissionRequestDto>>(result);
        }

        /// <summary>
        /// Attaches the mobile template just before sending, because it needs the request DTO
        /// loaded after Commit.
        /// </summary>
        private void SendFirebaseNotification(PermissionRequestDto requestDto,
            FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate =
                GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            this.SendFirebaseNotificationSig(firebaseNotification);
        }

        /// <summary>
        /// Fetches the mobile template by the code that the byte overload chose and by the request
        /// type. It then renders both English and Arabic bodies with the same fields. The signatory
        /// is CurrentUserCode, and no receiver is given.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(PermissionRequestDto requestDto,
            FirebaseNotificationCommenDto firebaseNotification)
        {
            var empType = _unitOfWork.EmployeeRepo.GetEmployeeType(0,
                (int)UserTypes.SpecificUser
                , firebaseNotification.CurrentUserCode);

            var signatoryEmployee = GetEmployeeByUserType(empType, (int)UserTypes.SpecificUser,
                firebaseNotification.CurrentUserCode);
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId,
                ApplicationContext.AppConfiguration.CurrentLanguage);
            // Like the email path, First throws when the request's permission type code has no
            // match.
            var permissionType = _unitOfWork.WfCommenRepo.GetTimePermissionsType().First(a => a.TimePermissionCode == requestDto.TimePermissionCode)
            ;
            MobileNotificationTemplate template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(
                firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mappedTemplate = _mapper.Map<MobileNotificationTemplateDto>(template);
            var templateFields = GetTemplateFields(requestDto, signatoryEmployee, null, employee, permissionType);
            mappedTemplate.Body = mappedTemplate.Body.RazorParse(templateFields);
            mappedTemplate.Arabic_Body = mappedTemplate.Arabic_Body.RazorParse(templateFields);
            return mappedTemplate;
        }

        /// <summary>
        /// Builds the field set shared by the email and mobile templates. Request and permission
        /// dates use the yyyy-MM-dd pattern, and times come preformatted from the DTO. A null
        /// signatory or receiver yields empty names. employee and permissionType are dereferenced
        /// without checks.
        /// </summary>
        private static PermissionRequestFields GetTemplateFields(PermissionRequestDto permissionRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employee, TimePermissionsType permissionType)
        {
            return new PermissionRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PermissionTypeName = permissionType.Name,
                PermissionTypeNameAr = permissionType.Arabic_Name,
                RequestDate = permissionRequest.AddDate.ToString("yyyy-MM-dd"),
                PermissionDate = permissionRequest.PermissionsDate.ToString("yyyy-MM-dd"),
                FromTime = permissionRequest.TimeFromFormatted,
                ToTime = permissionRequest.TimeToFormatted,
                TotalMinutes = permissionRequest.TotalMinutes.ToString(),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name
            };
        }
    }
}
