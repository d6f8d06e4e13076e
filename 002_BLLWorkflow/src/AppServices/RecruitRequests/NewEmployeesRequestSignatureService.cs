/*
 * Records one signer's decision on a new-employees request and lists or reads that request type's
 * signatures for a user. SaveSignature checks the decision with validateSaveSignature, stamps
 * time, Hijri date and turn, and saves through the unit of work. It then commits, reloads the
 * request, and passes it to SendMail and SendFirebaseNotification. Both of those look up the
 * signing employee the same way and fill their templates from GetTemplateFields, so mail and
 * mobile text share one set of placeholder values. The read methods map repository entities to
 * DTOs through AutoMapper, and two of them throw NotExistException when nothing is found.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.RecruitRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.RecruitRequests.Dto;
using Models.Workflow.Resource;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALTATO.ExtensionMethods;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Firebase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace BLL.Workflow.AppServices.RecruitRequests
{
    /// <summary>
    /// Signature workflow service for the new-employees request type; shared helpers such as
    /// SendSignaturedMail, SendFirebaseNotificationSig and GetEmployeeByUserType come from
    /// WFCommonRequestFunctions.
    /// </summary>
    public class NewEmployeesRequestSignatureService : WFCommonRequestFunctions, INewEmployeesRequestSignatureService, ILogData, ISendMailData
    {
        /// <summary>
        /// Type code passed to both GetEmployeeType and GetEmployeeByUserType, in SendMail and in
        /// the mobile template lookup, so both channels resolve the signatory the same way.
        /// </summary>
        private const int EmployeeTypeRequestTypeCode = 15;

        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public NewEmployeesRequestSignatureService(IUnitOfWork unitOfWork, IMapper mapper):base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Throws CustomException on the first failed rule and returns nothing. Comment rules run
        /// first, then the stored signature's state is checked against the caller.
        /// </summary>
        private void validateSaveSignature(NewEmployeesRequestSignatureDto dto)
        {
            // An empty comment with Approved 2 or 1 fails only when the request-type setting makes
            // a comment mandatory. With Approved 3 it always fails. In every other case no comment
            // check is made.
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((int)RequestType.NewEmployeesRequest))
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if (dto.Approved == 1 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureApprovedComentMandatory((int)RequestType.NewEmployeesRequest))
                    throw new CustomException(WorkflowCommonRes.MsgSignatureApprovedComentMandatory);
            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            // Reloads the stored signature, so turn and owner are judged from saved data and not
            // from values the caller put in the DTO.
            var signatureDto = GetSignatureById(dto.NewEmployeesRequestSignatureCode);
            if (signatureDto.Turn == (int)SignatureTurn.ActionTaken)
            {
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            }
            if (signatureDto.Turn == (int)SignatureTurn.NotPendingYourTurn)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            }
            // Stops one user from signing a row assigned to another, even when that row is
            // currently pending.
            if (signatureDto.UserCode != dto.UserCode)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
            }
        }

        /// <summary>
        /// Returns the user code the repository hands back after saving. That value drives the
        /// notification status below: a value above 0 reports Pending, and 0 or less reports the
        /// signer's own decision.
        /// </summary>
        public int SaveSignature(NewEmployeesRequestSignatureDto dto)
        {
            // Validation must run before the DTO is changed, because a failure here leaves nothing
            // saved.
            validateSaveSignature(dto);
            // A null SignatureDate falls back to default(DateTime), so the time string becomes
            // "00:00:00" and the Hijri date is computed from that same default.
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), 0);
            // Marks the row as acted on, which validateSaveSignature later rejects with
            // SignatureActionTaken if the same signature is submitted again.
            dto.Turn = (int)SignatureTurn.ActionTaken;

            long signatureCode;
            var entity = _mapper.Map<WF_NewEmployeesRequestSignature>(dto);
            var userCode = _unitOfWork.NewEmployeesRequestSignatureRepo.SaveSignature(entity, RequestType.NewEmployeesRequest, out signatureCode);
            // The commit happens before any mail or notification work. A failure while sending
            // therefore does not roll back the saved signature.
            _unitOfWork.Commit();// save signature
            // The request is reloaded after the commit so the mail and notification templates see
            // its current state.
            var requestEntity = _unitOfWork.NewEmployeesRequestRepo.GetById(dto.NewEmployeesRequestCode);
            var requestDto = _mapper.Map<NewEmployeesRequestDto>(requestEntity);
            SendMail(dto, userCode, requestDto);

            //Send FireBase Notification
            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                RequestType = (int)RequestType.NewEmployeesRequest,
                NextUserId = userCode,
                AddBy = dto.UserCode,
                RequestDate = requestDto.RequestDate,
                CurrentUserCode = dto.UserCode,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto()
                {
                    RequestId = dto.NewEmployeesRequestCode,
                    SignatureId = signatureCode,
                    RequestStatus = userCode > 0 ? (byte)ApprovedSt.Pending : dto.Approved,
                    RequestType = (int)RequestType.NewEmployeesRequest
                }
            };
            // Runs after SendMail, so a failure while mailing keeps the mobile notification from
            // being sent.
            SendFirebaseNotification(requestDto, firebaseNotification);
            return userCode;
        }

        /// <summary>
        /// Picks the mobile template from the signer's decision alone. For example, Approved cast
        /// to ApprovedSt.Approved gives OnApprove, Refused gives OnReject, and any other value,
        /// including Pending, gives OnCreated.
        /// </summary>
        private int GetNotificationTemplateForRequest(byte Approved)
        {

            if (ApprovedSt.Approved == (ApprovedSt)Approved)
            {
                return (int)NotificationTemplates.OnApprove;
            }

            if (ApprovedSt.Refused == (ApprovedSt)Approved)
            {
                return (int)NotificationTemplates.OnReject;
            }

            return (int)NotificationTemplates.OnCreated;
        }

        private void SendMail(NewEmployeesRequestSignatureDto dto, int userCode, NewEmployeesRequestDto requestDto)
        {

            // Mail is only built when the global switch is on, which also skips the employee and
            // template lookups.
            if (SendMailData.IsSendMail)
            {
                // Resolves the signing user through the shared type code; the result feeds the
                // signatory name placeholders in the template.
                var currentUser = _unitOfWork.EmployeeRepo.GetEmployeeType(0, EmployeeTypeRequestTypeCode, dto.UserCode, "");
                var signatoryEmployee = GetEmployeeByUserType(currentUser, EmployeeTypeRequestTypeCode, dto.UserCode);

                // emailTemplate is chosen from the signer's decision. sendingEmailTemplate uses
                // type 0, which takes the default template branch, and is built only when a next
                // user exists (userCode > 0); otherwise it stays null.
                var sendInfo = new SignatureMailDto
                {
                    RequestCreatedBy = requestDto.CreatedBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserCode,
                    RequestId = requestDto.NewEmployeesRequestCode.GetValueOrDefault(),
                    RequestTypeId = (int)RequestType.NewEmployeesRequest,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    DepartmentApproval = requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, 0, signatoryEmployee, null) : null
                };
                SendSignaturedMail(sendInfo);
            }
        }

        /// <summary>
        /// Maps the search DTO to the repository model and returns one page. An empty page is
        /// treated as a missing request and throws, not returning an empty result.
        /// </summary>
        public PagingResult<NewEmployeesRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(searchDto);
            PagingResult<WF_NewEmployeesRequestSignature> list = _unitOfWork.NewEmployeesRequestSignatureRepo.GetNewEmployeesRequestsByUser(searchModel);
            if (list.Count <= 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<PagingResult<NewEmployeesRequestSignatureDto>>(list);
        }

        /// <summary>
        /// Builds a single filtered query over the user's signatures and materialises it once, at
        /// the ordered ToList. Each optional date or type filter is skipped when its search value
        /// is null.
        /// </summary>
        public List<NewEmployeesRequestDto> GetRequestByUser(RequestSearchDto searchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(searchDto);
            // Only rows in turn Pending or ActionTaken that belong to SrchUserId are kept, so
            // signatures whose turn has not come yet never appear.
            var request = from p in _unitOfWork.NewEmployeesRequestSignatureRepo.GetNewEmployeesRequestsByUserForWeb(searchModel)
                          .Where(p =>
                                (p.Turn == (int)SignatureTurn.Pending || p.Turn == (int)SignatureTurn.ActionTaken)
                                && p.UserCode == searchModel.SrchUserId
                                && (!searchModel.SrchMainType.HasValue || (int)p.NewEmployeesRequestCodeNavigations.MainType == searchModel.SrchMainType)
                                && (!searchModel.FromCreationDate.HasValue || p.NewEmployeesRequestCodeNavigations.CreationDate.Date >= searchModel.FromCreationDate)
                                && (!searchModel.ToCreationDate.HasValue || p.NewEmployeesRequestCodeNavigations.CreationDate.Date <= searchModel.ToCreationDate)

                                && (!searchModel.FromRequestDate.HasValue || p.NewEmployeesRequestCodeNavigations.RequestDate >= searchModel.FromRequestDate)
                                && (!searchModel.ToRequestDate.HasValue || p.NewEmployeesRequestCodeNavigations.RequestDate <= searchModel.ToRequestDate)

                                && ((searchModel.DeptPending && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == (int)ApprovedSt.Pending)
                                        || (searchModel.DeptAccepted && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == (int)ApprovedSt.Approved)
                                        || (searchModel.DeptRefused && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == (int)ApprovedSt.Refused))

                                && (!searchModel.SignaturePendingHaveOldSignature ||
                                        (p.Approved == (int)ApprovedSt.Pending && p.NewEmployeesRequestCodeNavigations.NewEmployeesRequestSignatureNavigationNavigation.Any(x => x.UserCode == p.UserCode && x.Approved == (int)ApprovedSt.Approved)))

                                && ((searchModel.SignaturePending && (p.Approved == (int)ApprovedSt.Pending && p.NewEmployeesRequestCodeNavigations.DepartmentApproval == (int)ApprovedSt.Pending))
                                        || (searchModel.SignatureAccepted && p.Approved == (int)ApprovedSt.Approved)
                                        || (searchModel.SignatureRefused && p.Approved == (int)ApprovedSt.Refused))
                          )
                select new NewEmployeesRequestDto
                {
                    // Names are taken from the Arabic or English columns according to the current
                    // application language, row by row.
                    NewEmployeesRequestCode = p.NewEmployeesRequestCode,
                    NewEmployeesRequestSignatureCode = p.NewEmployeesRequestSignatureCode,
                    SignatureApprove = p.Approved,
                    GeneralTypeCode = p.NewEmployeesRequestCodeNavigations.GeneralTypeCode,
                    CreatorName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.NewEmployeesRequestCodeNavigations.CreatorUserCodeNavigation.Arabic_Name : p.NewEmployeesRequestCodeNavigations.CreatorUserCodeNavigation.Name,
                    RequestDate = p.NewEmployeesRequestCodeNavigations.RequestDate,
                    CreationDate = p.NewEmployeesRequestCodeNavigations.CreationDate,
                    DepartmentApproval = p.NewEmployeesRequestCodeNavigations.DepartmentApproval,
                    DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.NewEmployeesRequestCodeNavigations.DepartmentApprovalStatusCodeNavigation.RequestStatusName : p.NewEmployeesRequestCodeNavigations.DepartmentApprovalStatusCodeNavigation.RequestStatusNameEn,
                    HRApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.NewEmployeesRequestCodeNavigations.HRApprovalStatusCodeNavigation.RequestStatusName : p.NewEmployeesRequestCodeNavigations.HRApprovalStatusCodeNavigation.RequestStatusNameEn,

                    SignatureComment = p.SignatureComment,
                    RequiredNumber = p.NewEmployeesRequestCodeNavigations.RequiredNumber,
                    PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.NewEmployeesRequestCodeNavigations.PositionCodeNavigation.ArabicName : p.NewEmployeesRequestCodeNavigations.PositionCodeNavigation.Name,
                    AdditionalStaffCount = p.NewEmployeesRequestCodeNavigations.AdditionalStaffCount,
                    ReplacementCount = p.NewEmployeesRequestCodeNavigations.ReplacementCount,
                    MainType = p.NewEmployeesRequestCodeNavigations.MainType
                };

            // Newest signature code first. Sorting and materialising happen here, after the
            // projection.
            return request.OrderByDescending(p => p.NewEmployeesRequestSignatureCode).ToList();
        }

        /// <summary>
        /// Maps whatever the repository returns for the code. validateSaveSignature reads Turn and
        /// UserCode from this result without a null check.
        /// </summary>
        public NewEmployeesRequestSignatureDto GetSignatureById(long newEmployeesRequestSignatureCode)
        {
            return _mapper.Map<NewEmployeesRequestSignatureDto>(_unitOfWork.NewEmployeesRequestSignatureRepo.GetSignatureById(newEmployeesRequestSignatureCode));
        }

        /// <summary>
        /// Loads all signatures for one request and attaches each signer's photo before mapping.
        /// The WFWorkedAzure config value chooses between the Azure image helper and the local one.
        /// </summary>
        public async Task<List<NewEmployeesRequestSignatureDto>> GetNewEmployeesRequestSignature(long id)
        {
            var result = _unitOfWork.NewEmployeesRequestSignatureRepo.GetNewEmployeesRequestSignature(id);
            var userIsAzureWorked = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            // Convert.ToBoolean expects a value it can convert, such as "True" or "False". Any
            // other value throws here, before any image is loaded.
            bool _isAzureWorked = Convert.ToBoolean(userIsAzureWorked);

            // The Azure branch is awaited inside the callback. The non-Azure branch runs
            // synchronously, so both yield a value for UserImage.
            await result.ForEachAsync(async x =>
            {
                x.SecurityUserCodeNavigations.UserImage =
                _isAzureWorked ? await GetImagesUserAzure(x.SecurityUserCodeNavigations.EmployeeCode.ToString())
                 : GetImagesUserNotAzure(x.SecurityUserCodeNavigations.EmployeeCode.ToString());
            });

            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<List<NewEmployeesRequestSignatureDto>>(result);
        }

        /// <summary>
        /// emptype picks the stored template id from the creator's level. For example, 1 gives 98,
        /// 2 gives 99, and any other value, including the 0 used for sendingEmailTemplate, gives
        /// 97. The body is then rendered with the request fields, and the subject may get the
        /// creator's name appended.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(NewEmployeesRequestDto newEmployeesRequestDto, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            // Reads EmployeeCode.Value, so the request must carry its creator navigation with a
            // non-null employee code, or this throws.
            var creator = _unitOfWork.EmployeeRepo.GetEmployeeInfo(newEmployeesRequestDto.CreatorUserCodeNavigation.EmployeeCode.Value, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto mailTemplate = new EmailTemplateDto();

            switch (emptype)
            {
                case 1:
                    // A creator with no LevelCode is looked up as level 0.
                    mailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(98, creator.LevelCode ?? 0, null));
                    break;
                case 2:
                    mailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(99, creator.LevelCode ?? 0, null));
                    break;
                default:
                    mailTemplate = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(97, creator.LevelCode ?? 0, null));
                    break;
            }

            var fields = GetTemplateFields(newEmployeesRequestDto, signatoryEmployee, receiverUser);

            mailTemplate.Body = mailTemplate.Body.RazorParse(fields);

            // Only the two name codes add text. Any other SubjectAppendCode still appends a single
            // space, because AppendItem stays empty.
            if (mailTemplate.SubjectAppendCode != null)
            {
                var AppendItem = string.Empty;
                switch ((SubjectAppendItems)mailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeName_Ar:
                        AppendItem = creator.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeName_En:
                        AppendItem = creator.English_Name;
                        break;
                    default:
                        break;
                }
                mailTemplate.Subject += " " + AppendItem;
            }
            return mailTemplate;
        }

        /// <summary>
        /// Builds the placeholder model shared by the mail and mobile templates. A null signatory
        /// or receiver yields empty name strings, not null values, so rendering does not see null
        /// names.
        /// </summary>
        private static NewEmployeesRequestFields GetTemplateFields(NewEmployeesRequestDto newEmployeesRequestDto, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            return new NewEmployeesRequestFields()
            {
                RequestDate = newEmployeesRequestDto.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                RequiredNumber = newEmployeesRequestDto.RequiredNumber,
                ExpectedCommencementDate = newEmployeesRequestDto.ExpectedCommencementDate,
                AdditionalStaffCount = newEmployeesRequestDto.AdditionalStaffCount,
                ReplacementCount = newEmployeesRequestDto.ReplacementCount,
                ReasonForAdditionalStaff = newEmployeesRequestDto.ReasonForAdditionalStaff,
                ProposedSalary = newEmployeesRequestDto.ProposedSalary,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name
            };
        }
        /// <summary>
        /// Attaches the rendered mobile template to the notification before the base helper sends
        /// it, so the template must be built first.
        /// </summary>
        private void SendFirebaseNotification(NewEmployeesRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }
        /// <summary>
        /// Uses the notification's template code and request type to load the stored mobile
        /// template. Body and Arabic_Body are then rendered from the same fields with no receiver,
        /// so both language versions carry the same values.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(NewEmployeesRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            // Repeats the signatory lookup done in SendMail, keyed on CurrentUserCode, which
            // SaveSignature sets to the signing user.
            var currentUser = _unitOfWork.EmployeeRepo.GetEmployeeType(0, EmployeeTypeRequestTypeCode, firebaseNotification.CurrentUserCode, "");
            var signatoryEmployee = GetEmployeeByUserType(currentUser, EmployeeTypeRequestTypeCode, firebaseNotification.CurrentUserCode);

            var creator = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.CreatedBy, ApplicationContext.AppConfiguration.CurrentLanguage);
            var notificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(notificationTemplate);

            var fields = GetTemplateFields(requestDto, signatoryEmployee, null);
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(fields);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(fields);

            return mobileNotificationTemplateDto;
        }



    }
}
