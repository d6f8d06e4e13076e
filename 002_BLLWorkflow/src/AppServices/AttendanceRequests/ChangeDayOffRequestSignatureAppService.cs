/*
 * Reads and records signatures on change-day-off requests. The read side has three paths: every
 * signature of one request with each signer's photo filled in; a history search done by the
 * repository; and a signer's inbox query narrowed by advanced filters or by one quick-search text.
 * The write side is SaveSignature. It checks the decision and the signature's turn and owner,
 * stamps time and Hijri date, and lets the repository store the signature and return the next
 * signer. It then sends mail, commits, and pushes a Firebase notification. Mail and push texts are
 * rendered from templates with one shared field object built from the request's employee and the
 * signatory.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AttendanceRrequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.Resource;
using SharedKernel.Global;
using DALTATO.ExtensionMethods;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    public class ChangeDayOffRequestSignatureAppService : WFCommonRequestFunctions, IChangeDayOffRequestSignatureAppService, ILogData, ISendMailData
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Hands the unit of work and mapper to the base class and keeps its own references for the
        /// calls made here.
        /// </summary>
        public ChangeDayOffRequestSignatureAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        /// <summary>
        /// Loads all signatures of request id, swaps in each signer's image from the source chosen
        /// by configuration, and maps them to navigation DTOs.
        /// </summary>
        public async Task<List<ChangeDayoffRequestSignatureWithNavigationDto>> GetChangeDayOffRequestSignatures(long id)
        {
            List<WF_ChangeDayoffRequestSignature> result = _unitOfWork.ChangeDayOffRequestSignatureRepo.GetChangeDayoffRequestSignature(id);

            // The config value is turned into a bool. A null value gives false, so images come
            // from the non-Azure source, and text other than true or false throws FormatException.
            bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));

            await result.ForEachAsync(async x =>
            {
                // The employee code is passed as text to either image helper, and the result
                // overwrites the signer's UserImage on the loaded entity before mapping.
                x.SecurityUser.UserImage = _isAzureWorked ? await GetImagesUserAzure(x.SecurityUser.EmployeeCode.ToString()) : GetImagesUserNotAzure(x.SecurityUser.EmployeeCode.ToString());

            });
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            return _mapper.Map<List<ChangeDayoffRequestSignatureWithNavigationDto>>(result);
        }
        /// <summary>
        /// Maps the search DTO to the repository model; all filtering for history is done inside
        /// the repository call.
        /// </summary>
        public List<ChangeDayoffRequestSignatureDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(requestSearchDto);
            return _mapper.Map<List<ChangeDayoffRequestSignatureDto>>(_unitOfWork.ChangeDayOffRequestSignatureRepo.GetRequestHistory(searchModel));
        }
        /// <summary>
        /// Builds the signer's inbox as a query. The filters only compose the query, and it runs
        /// when the mapper turns it into a list at the end.
        /// </summary>
        public List<ChangeDayoffRequestSignatureWithNavigationDto> GetRequestSignaturesByUser(RequestSearchDto search)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.ChangeDayOffRequestSignatureRepo.GetChangeDayoffRequestSignatureByUser(searchModel);
            // In advanced mode every filter below is applied. A quick search replaces them
            // entirely, and the two are never combined.
            if (!search.IsQuickSearch)
            {
                // Each WhereIf pairs a search flag with a predicate. The section filter uses a
                // plain Where with an empty check instead, so an empty section keeps all rows.
                // Department approval bytes are 0 pending, 1 accepted and 2 refused, and the three
                // Dept flags are OR-ed together. With all three false, no row passes; with only
                // DeptPending set, only requests at 0 remain. The signature-status flags work the
                // same way. A pending signature also needs the department approval still at 0, and
                // SignaturePendingHaveOldSignature keeps pending rows whose user already approved
                // an earlier signature on the same request.
                result = result.WhereIf(searchModel.SrchMainType.HasValue, p => (int)p.WF_ChangeDayoffRequest.MainType == searchModel.SrchMainType)
                                 .WhereIf(searchModel.FromCreationDate.HasValue, p => p.WF_ChangeDayoffRequest.RecordAddDate.Date >= searchModel.FromCreationDate)
                                 .WhereIf(searchModel.ToCreationDate.HasValue, p => p.WF_ChangeDayoffRequest.RecordAddDate.Date <= searchModel.ToCreationDate)
                                 .WhereIf(searchModel.SrchEmployeeId.HasValue, p => p.WF_ChangeDayoffRequest.EmployeeId == searchModel.SrchEmployeeId)
                                 .WhereIf(!string.IsNullOrEmpty(searchModel.SrchDivision), p => p.WF_ChangeDayoffRequest.Employees.DivisionCode == searchModel.SrchDivision)
                                 .WhereIf(!string.IsNullOrEmpty(searchModel.SrchDepartment), p => p.WF_ChangeDayoffRequest.Employees.DepartmentCode == searchModel.SrchDepartment)
                                 .Where(p => string.IsNullOrEmpty(searchModel.SrchSection) || p.WF_ChangeDayoffRequest.Employees.SectionCode == searchModel.SrchSection)
                                 .Where(p => (searchModel.DeptPending && p.WF_ChangeDayoffRequest.DepartmentApproval == (byte)0)
                                 || (searchModel.DeptAccepted && p.WF_ChangeDayoffRequest.DepartmentApproval == (byte)1)
                                 || (searchModel.DeptRefused && p.WF_ChangeDayoffRequest.DepartmentApproval == (byte)2))
                                 .WhereIf(searchModel.SignaturePendingHaveOldSignature, p => p.Approved == (byte)0 && p.WF_ChangeDayoffRequest.ChangeDayoffRequestSignatureCodeNavigation.Where(x => x.ChangeDayoffRequestId == p.ChangeDayoffRequestId && x.UserId == p.UserId).Any(x => x.Approved == (byte)1))
                                 .Where(p => (searchModel.SignaturePending && p.Approved == (byte)0 && p.WF_ChangeDayoffRequest.DepartmentApproval == (byte)0)
                                 || (searchModel.SignatureAccepted && p.Approved == (byte)1)
                                 || (searchModel.SignatureRefused && p.Approved == (byte)2))
                                 .WhereIf(searchModel.SrchSignatureFromDate.HasValue, p => p.SignatureDate >= searchModel.SrchSignatureFromDate)
                                 .WhereIf(searchModel.SrchSignatureToDate.HasValue, p => p.SignatureDate <= searchModel.SrchSignatureToDate)
                                 .WhereIf(searchModel.SrchMasterRequestCode > 0, p => p.ChangeDayoffRequestId == searchModel.SrchMasterRequestCode);
            }
            else if (searchModel.IsQuickSearch && !string.IsNullOrEmpty(searchModel.SrchQuickSearch))
            {
                // Runs only when quick-search text is present. IsQuickSearch with empty text
                // leaves the signer's list unfiltered.
                result = AppalyQuickSearch(searchModel, result);
            }
            // Newest signatures first, ordered by their identity value.
            result = result.OrderByDescending(x => x.ChangeDayoffRequestSignatureId);
            return _mapper.Map<List<ChangeDayoffRequestSignatureWithNavigationDto>>(result);
        }
        /// <summary>
        /// Matches one free-text value against many request fields at once; a row is kept if any
        /// single field matches.
        /// </summary>
        private IQueryable<WF_ChangeDayoffRequestSignature> AppalyQuickSearch(RequestSearchModel searchModel, IQueryable<WF_ChangeDayoffRequestSignature> lstChangeDayoffRequestSignature)
        {
            DateTime? dateNewFromat = null;
            // Text in exact year-month-day form also becomes a date. Otherwise the date stays
            // null, and since a null never equals a DateTime, the two date comparisons match
            // nothing.
            if (DateTime.TryParseExact(searchModel.SrchQuickSearch, "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal, out DateTime ToDate))
            {
                dateNewFromat = ToDate;
            }
            // Names, section names, status names and comment use substring matching. Employee id
            // and section code must equal the whole text, so typing part of an employee id finds
            // nothing through that field.
            lstChangeDayoffRequestSignature = lstChangeDayoffRequestSignature.Where(p => p.WF_ChangeDayoffRequest.Employees.ArabicName.Contains(searchModel.SrchQuickSearch)
                                                           || p.WF_ChangeDayoffRequest.Employees.Name.Contains(searchModel.SrchQuickSearch)
                                                           || p.WF_ChangeDayoffRequest.EmployeeId.ToString() == searchModel.SrchQuickSearch
                                                           || p.WF_ChangeDayoffRequest.Employees.SectionCode == searchModel.SrchQuickSearch
                                                           || p.WF_ChangeDayoffRequest.Employees.SectionCodeNavigation.Name.Contains(searchModel.SrchQuickSearch)
                                                           || p.WF_ChangeDayoffRequest.Employees.SectionCodeNavigation.ArabicName.Contains(searchModel.SrchQuickSearch)
                                                           || p.WF_ChangeDayoffRequest.WF_RequestStatus.RequestStatusName.Contains(searchModel.SrchQuickSearch)
                                                           || p.WF_ChangeDayoffRequest.WF_RequestStatus.RequestStatusNameEn.Contains(searchModel.SrchQuickSearch)
                                                           || p.SignatureComment.Contains(searchModel.SrchQuickSearch)
                                                           || p.WF_ChangeDayoffRequest.RequestDate.Date == dateNewFromat
                                                           || p.WF_ChangeDayoffRequest.RecordAddDate.Date == dateNewFromat);

            return lstChangeDayoffRequestSignature;
        }
        /// <summary>
        /// Fetches one signature by its own id; used by validation to read the stored turn and
        /// owner.
        /// </summary>
        public ChangeDayoffRequestSignatureDto GetSignatureById(long changeDayOffSignatureId)
        {
            return _mapper.Map<ChangeDayoffRequestSignatureDto>(_unitOfWork.ChangeDayOffRequestSignatureRepo.GetSignatureById(changeDayOffSignatureId));
        }
        /// <summary>
        /// Returns the next signer's user code from the repository; a value above zero means the
        /// request still waits on someone.
        /// </summary>
        public int SaveSignature(ChangeDayoffRequestSignatureDto dto)
        {
            validateSaveSignature(dto);
            // Time is stored as 24-hour text. A missing SignatureDate becomes DateTime.MinValue,
            // giving 00:00:00 and the Hijri date of that minimum value.
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), 0);
            // Turn 1 marks the signature as acted on, which is exactly what validation rejects on
            // a second save of the same signature.
            dto.Turn = 1;
            long newSignatureId = 0;
            var entity = _mapper.Map<WF_ChangeDayoffRequestSignature>(dto);
            // The repository stores the signature, reports the new signature's id through the out
            // parameter, and picks the next signer.
            int nextUserId = _unitOfWork.ChangeDayOffRequestSignatureRepo.SaveSignature(entity, RequestType.ChangeDayOffRequest, out newSignatureId);

            // The request is read again after the save, so the mail and notification see its state
            // as changed by the repository.
            Wf_ChangeDayoffRequest request = _unitOfWork.ChangeDayOffRequestRepo.GetById(dto.ChangeDayoffRequestId);
            ChangeDayoffRequestDto changeDayoffRequestDto = _mapper.Map<ChangeDayoffRequestDto>(request);

            SendMail(dto, nextUserId, changeDayoffRequestDto);
            // send eMail before commit while the signature is not saved yet.
            // commit after sending emails, to make sure that they (emails) are sent correctly and there is no rollback required due to an exception.
            _unitOfWork.Commit();

            // Read only after commit, since the step number is looked up by the newly saved
            // signature id.
            int StepNumber = _unitOfWork.ChangeDayOffRequestSignatureRepo.GetSignatureStepNumber(newSignatureId);

            FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto
            {
                RequestType = (byte)RequestType.ChangeDayOffRequest,
                NextUserId = nextUserId,
                AddBy = request.RecordAddBy,
                EmployeeCode = request.EmployeeId,
                RequestDate = request.RecordAddDate,
                CurrentUserCode = dto.UserId,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = dto.ChangeDayoffRequestId,
                    SignatureId = newSignatureId,
                    StepNumber = StepNumber,
                    RequestStatus = (nextUserId > 0) ? (byte)RequestStatus.Pending : dto.Approved,
                    RequestType = (int)RequestType.ChangeDayOffRequest
                }
            };
            SendFirebaseNotification(changeDayoffRequestDto, firebaseNotification);
            return nextUserId;
        }
        /// <summary>
        /// Checks the comment rules first and the stored signature second, throwing CustomException
        /// at the first failure. Only one comment rule applies per decision because of the else-if
        /// chain.
        /// </summary>
        private void validateSaveSignature(ChangeDayoffRequestSignatureDto dto)
        {
            // A refusal without a comment is blocked only when configuration makes refusal
            // comments mandatory for this request type; accept works the same way with its own
            // setting.
            if (dto.Approved == (byte)RequestStatus.Refuse && string.IsNullOrEmpty(dto.SignatureComment) && _unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((int)RequestType.ChangeDayOffRequest))
            {
                throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if (dto.Approved == (byte)RequestStatus.Accept && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureApprovedComentMandatory((int)RequestType.ChangeDayOffRequest))
                {
                    throw new CustomException(WorkflowCommonRes.MsgSignatureApprovedComentMandatory);
                }
            }
            else if (dto.Approved == (byte)RequestStatus.Inverse && string.IsNullOrEmpty(dto.SignatureComment))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            var currentChangeDayoffRequestSignature = GetSignatureById(dto.ChangeDayoffRequestSignatureId);
            // Turn 1 means this signature was already acted on and turn 2 means it is not yet this
            // signer's turn. Any other turn value passes on to the owner check.
            if (currentChangeDayoffRequestSignature.Turn == 1)
            {
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            }

            if (currentChangeDayoffRequestSignature.Turn == 2)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            }

            // The caller's user id must equal the user the signature is assigned to, so one user
            // cannot sign in another's place.
            if (currentChangeDayoffRequestSignature.UserId != dto.UserId)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
            }
        }
        /// <summary>
        /// Picks the push template kind from the decision: accept gives RequestAccepted, refuse
        /// gives RequestRejected, and every other value, inverse included, gives RequestNewOrder.
        /// </summary>
        private int GetNotificationTemplateForRequest(byte Approved)
        {
            if (Approved == (byte)RequestStatus.Accept)
            {
                return (int)EnMobileNotificationTemplateType.RequestAccepted;
            }
            else if (Approved == (byte)RequestStatus.Refuse)
            {
                return (int)EnMobileNotificationTemplateType.RequestRejected;
            }
            else
            {
                return (int)EnMobileNotificationTemplateType.RequestNewOrder;
            }
        }
        /// <summary>
        /// Renders the template into the notification object before handing it to the shared
        /// sender.
        /// </summary>
        private void SendFirebaseNotification(ChangeDayoffRequestDto request, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(request, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }
        /// <summary>
        /// The signatory is resolved from the current user's code as a specific individual user.
        /// The request's employee is read in the current UI language, and the template is chosen by
        /// template kind and request type.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(ChangeDayoffRequestDto request, FirebaseNotificationCommenDto firebaseNotification)
        {
            int? empTypeValue = _unitOfWork.EmployeeRepo.GetEmployeeType((int)ApprovalSetupStepAndApproverType.Individual, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            EmployeeDto signatoryEmployee = GetEmployeeByUserType(empTypeValue, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);

            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(request.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);

            MobileNotificationTemplate template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            MobileNotificationTemplateDto templateDto = _mapper.Map<MobileNotificationTemplateDto>(template);
            ChangeDayOffRequestFields fields = GetTemplateFields(request, signatoryEmployee, null, employee);
            // English and Arabic bodies are Razor-rendered with the same fields; the receiver is
            // passed as null, so receiver names render empty.
            templateDto.Body = templateDto.Body.RazorParse(fields);
            templateDto.Arabic_Body = templateDto.Arabic_Body.RazorParse(fields);
            return templateDto;
        }
        /// <summary>
        /// Shared by mail and push rendering. A null signatory or receiver becomes empty strings,
        /// but employee info must be present because its fields are read directly.
        /// </summary>
        private static ChangeDayOffRequestFields GetTemplateFields(ChangeDayoffRequestDto request, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employee)
        {
            return new ChangeDayOffRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
            };
        }
        /// <summary>
        /// Does nothing unless mail sending is switched on. When it is on, it builds one mail
        /// payload for the shared signature mailer.
        /// </summary>
        private void SendMail(ChangeDayoffRequestSignatureDto dto, int userCode, ChangeDayoffRequestDto requestDto)
        {
            if (SendMailData.IsSendMail)
            {
                int? empTypeValue = _unitOfWork.EmployeeRepo.GetEmployeeType((int)ApprovalSetupStepAndApproverType.Individual, (int)UserTypes.SpecificUser, dto.UserId);
                EmployeeDto signatoryEmployee = GetEmployeeByUserType(empTypeValue, (int)UserTypes.SpecificUser, dto.UserId);

                SignatureMailDto Signature = new SignatureMailDto
                {
                    EmployeeId = requestDto.Employees.EmployeeCode,
                    RequestCreatedBy = requestDto.RecordAddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = requestDto.ChangeDayoffRequestId.GetValueOrDefault(),
                    RequestTypeId = (int)RequestType.ChangeDayOffRequest,
                    TrackCode = requestDto.TrackCode,
                    Approved = (int)dto.Approved,
                    DepartmentApproval = (int)requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, (byte)NotificationType.News, signatoryEmployee, null) : null
                };
                SendSignaturedMail(Signature);
            }
        }
        /// <summary>
        /// Loads the email template for the notification kind and the employee's level, renders its
        /// body, and may extend its subject with the employee's name.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(ChangeDayoffRequestDto Request, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(Request.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateDto templateDto = new EmailTemplateDto();
            // News and Inverse share one template code, while Accepted and Refused each have their
            // own. Any other value keeps the empty DTO created above. A missing level code is sent
            // as 0.
            switch (emptype)
            {
                case (byte)NotificationType.News:
                case (byte)NotificationType.Inverse:
                    templateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(114, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (byte)NotificationType.Accepted:
                    templateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(115, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (byte)NotificationType.Refused:
                    templateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate(116, employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            var fields = GetTemplateFields(Request, signatoryEmployee, receiverUser, employee);

            templateDto.Body = templateDto.Body.RazorParse(fields);
            // When a subject append code is set, a space and the chosen name are appended. For
            // example, subject S with EmployeeEnglishName gives S followed by a space and the
            // English name. An unlisted code appends only the space.
            if (templateDto.SubjectAppendCode.HasValue)
            {
                string empName = string.Empty;
                switch ((SubjectAppendItems)templateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeArabicName:
                        empName = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnglishName:
                        empName = employee.English_Name;
                        break;
                }
                templateDto.Subject = templateDto.Subject + " " + empName;
            }
            return templateDto;
        }
    }
}
