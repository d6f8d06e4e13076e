/*
 * Handles resignation requests in a workflow: listing, loading, creating, editing, removing and
 * cancelling them. Saving validates the request, fills any missing Hijri dates, writes the request
 * and a chain of approval signatures built from the employee's track, and commits through the unit
 * of work. Only after that does it store the attachment and send mail, plus a Firebase
 * notification for requests from mobile. Attachments go to Azure storage or a local folder, chosen
 * by a config parameter and keyed by the request code; local paths are checked to stay inside the
 * request's folder. Cancelling inserts a new request that points back to the approved one and
 * marks the original canceled.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System.Linq;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using BLL.Workflow._IAppServices.AdministrativeRequests;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Signature building, mail, notifications and the Azure/local storage helpers here work
    /// alongside base-class members (SendRequestMail, SendFirebaseNotification,
    /// GetEmployeeByUserType, MapFromEmpDelegation, LogData, SendMailData) that this class calls
    /// but does not define.
    /// </summary>
    public class ResignationRequestAppService : WFCommonRequestFunctions, IResignationRequestAppService
    {


        #region ---------------- Define variables and constructor ----------------
        /// <summary>
        /// The same mapper and unit of work are also passed to the base constructor. Every Add,
        /// Edit or Remove this class makes through a repository is followed by _unitOfWork.Commit.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public ResignationRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        #endregion
        /// <summary>
        /// An empty result page is not returned; zero matches raise NotExistException. Each
        /// returned item then costs two extra repository queries: one for its signatures and one
        /// for a cancel-track check.
        /// </summary>
        public PagingResult<ResignationRequestDto> GetAll(RequestSearchDto search)
        {
            var dbSearch = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.ResignationRequestRepo.GetAll(dbSearch);
            if (result.Count == 0)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            var dto = _mapper.Map<PagingResult<ResignationRequestDto>>(result);
            dto.Items.ForEach(p =>
            {
                // An item counts as acted upon once any signature is Approved or NotApproved.
                // Initialized signatures do not count. The same test gates Edit, Remove and
                // GetDetails.
                p.HaveAnyApproval = _unitOfWork.ResignationRequestSignatureRepo.GetResignationRequestsSignatures(p.ResignationRequestCode.GetValueOrDefault()).Any(s => s.Approved == ((byte)Approved.Approved) || s.Approved == ((byte)Approved.NotApproved));
                p.TrackCanceledExist = _unitOfWork.ResignationRequestRepo.TrackCanceledExist(p.ResignationRequestCode.GetValueOrDefault());
                // IsEdit is set only when the search carries a user id and that user created the
                // item. Otherwise it keeps whatever value the mapper gave it.
                if (p.CreatedBy == search.SrchUserId && search.SrchUserId.HasValue)
                {
                    p.IsEdit = true;
                }
            });

            return dto;
        }
        /// <summary>
        /// Builds a flattened, language-specific view. Each display name takes the Arabic or
        /// English variant from the current language. The attachment, if any, is loaded as Base64
        /// before the fields are copied into a new DTO.
        /// </summary>
        public async Task<ResignationRequestDto> GetDetails(int id)
        {
            var model = _unitOfWork.ResignationRequestRepo.GetDetails(id);
            if (model == null)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            // Position, section and department are looked up by the employee's codes. Their names
            // are read with ?. so a missing lookup yields a null name. The navigation properties
            // used below are dereferenced directly.
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(model.EmployeesCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(model.EmployeesCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(model.EmployeesCodeNavigation.DepartmentCode);
            var positionName = string.Empty;
            var resignationRequest = _mapper.Map<ResignationRequestDto>(model);
            if (!string.IsNullOrEmpty(resignationRequest.AttachementFilePath))
            {
                // The WFWorkedAzure config value, read as a boolean, picks Azure storage over the
                // local folder for reading the attachment.
                var _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(resignationRequest, _isAzureWorked);
            }
            var dto = new ResignationRequestDto
            {
                ResignationRequestCode = resignationRequest.ResignationRequestCode,
                EmployeeCode = resignationRequest.EmployeeCode,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? resignationRequest.EmployeesCodeNavigation.Arabic_Name : resignationRequest.EmployeesCodeNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                CreatorName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? resignationRequest.CreatorUserNavigation.Arabic_Name : resignationRequest.CreatorUserNavigation.Name,
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? resignationRequest.DepartmentApprovalStatusNavigation.RequestStatusName : resignationRequest.DepartmentApprovalStatusNavigation.RequestStatusNameEn,
                HaveAnyApproval = resignationRequest.ResignationRequestSignatures.Any(s => s.Approved == ((byte)Approved.Approved) || s.Approved == ((byte)Approved.NotApproved)),
                ResignationReasonName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? resignationRequest.ResignationReasonCodeNavigation.Arabic_Name : resignationRequest.ResignationReasonCodeNavigation.Name,
                HRApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? resignationRequest.HRApprovalStatusNavigation.RequestStatusName : resignationRequest.HRApprovalStatusNavigation.RequestStatusNameEn,
                ResignationDate = resignationRequest.ResignationDate,
                PostingDate = resignationRequest.PostingDate,
                CreationDate = resignationRequest.CreationDate,
                CreationDateHijri = resignationRequest.CreationDateHijri,
                CreatedBy = resignationRequest.CreatedBy,
                HRApprovalComment = resignationRequest.HRApprovalComment,
                MainType = resignationRequest.MainType,
                HrapprovalDate = resignationRequest.HrapprovalDate,
                HRApprovalDateHijri = resignationRequest.HRApprovalDateHijri,
                Comment = resignationRequest.Comment,
                FileBase64 = resignationRequest.FileBase64,
                AttachementFilePath = resignationRequest.AttachementFilePath
            };
            return dto;
        }
        /// <summary>
        /// Unlike GetDetails, this returns the mapped DTO as is, with FileBase64 filled from
        /// storage when an attachment path is present.
        /// </summary>
        public async Task<ResignationRequestDto> GetById(int id)
        {
            var model = _unitOfWork.ResignationRequestRepo.GetById(id);
            if (model == null)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            var resignationDto = _mapper.Map<ResignationRequestDto>(model);

            if (!string.IsNullOrEmpty(resignationDto.AttachementFilePath))
            {
                var _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(resignationDto, _isAzureWorked);
            }

            return (resignationDto);
        }
        /// <summary>
        /// Returns the mapped request without loading any attachment; a missing row raises
        /// NotExistException.
        /// </summary>
        public ResignationRequestDto GetWithOutSigById(int id)
        {
            var entity = _unitOfWork.ResignationRequestRepo.GetWithOutSigById(id);

            if (entity != null)
            {
                return _mapper.Map<ResignationRequestDto>(entity);
            }

            throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
        }
        /// <summary>
        /// Deletion follows the same rules as editing: no signature may be Approved or NotApproved,
        /// the request must still be in Save state, and only its creator may remove it. Breaking
        /// any rule raises CustomException. The attachment is deleted before the row is removed and
        /// committed, and the result is whatever Commit returns.
        /// </summary>
        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.ResignationRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            if (entity.ResignationRequestSignatures.Any(s => s.Approved == ((byte)Approved.Approved) || s.Approved == ((byte)Approved.NotApproved)) || entity.MainType != (byte)RequestSubmitType.Save || entity.CreatedBy != actionBy)
            {
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }
            await RemoveAttachment(entity);
            _unitOfWork.ResignationRequestRepo.Remove(entity);
            return _unitOfWork.Commit();
        }
        /// <summary>
        /// Central save path for both new and edited requests. A request with no
        /// ResignationRequestCode is added; one with a code is edited. Any failure inside the try
        /// is rethrown as CustomException with only the original message. Attachment storage and
        /// mail happen only after the database work succeeded, so a failed save sends nothing.
        /// </summary>
        public async Task SaveResignationRequest(ResignationRequestDto resignationRequest, int id = 0)
        {
            _unitOfWork.LogData = LogData;
            var actionBy = 0;
            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // A TrackCode of 0 means none was supplied. The employee's resignation track is
                // then looked up, and a lookup result of 0 aborts through the throw expression on
                // the next line.
                if (resignationRequest.TrackCode == 0)
                {
                    var employeeTrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(resignationRequest.EmployeeCode, ((byte)RequestType.Resignation));
                    resignationRequest.TrackCode = employeeTrackCode == 0 ? throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.TrackCodeRequired) : employeeTrackCode;
                }
                // ValidateResignationRequest either returns true or throws, so in practice this
                // block always runs once validation passes.
                if (ValidateResignationRequest(resignationRequest))
                {
                    {
                        // Each Hijri date is derived from its Gregorian counterpart only when the
                        // caller left it empty, so a caller-supplied Hijri value is kept
                        // unchanged. A missing PostingDate converts its default value.
                        if (string.IsNullOrEmpty(resignationRequest.PostingDateHijri))
                            resignationRequest.PostingDateHijri = Helper.DateUtilities.ConvertDateToHijri(resignationRequest.PostingDate.GetValueOrDefault());
                    }
                    if (string.IsNullOrEmpty(resignationRequest.ResignationDateHijri))
                    {
                        resignationRequest.ResignationDateHijri = Helper.DateUtilities.ConvertDateToHijri(resignationRequest.ResignationDate);
                    }

                    if (string.IsNullOrEmpty(resignationRequest.CreationDateHijri))
                    {
                        resignationRequest.CreationDateHijri = Helper.DateUtilities.ConvertDateToHijri(resignationRequest.CreationDate);
                    }
                    // For edits the mail is sent as ModifiedBy; for new requests it is sent as
                    // CreatedBy.
                    if (resignationRequest.ResignationRequestCode != null)
                    {
                        actionBy = resignationRequest.ModifiedBy.GetValueOrDefault();
                        lstMailAddresses = Edit(resignationRequest);
                    }
                    else
                    {

                        // When the WFAddDisclaimerRequestAfterResignationApproval config value is
                        // true, a new request must also carry the employee's disclaimer track,
                        // with its department approval initialized. A missing or zero track id
                        // stops the save.
                        if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFAddDisclaimerRequestAfterResignationApproval))))
                        {
                            var employeeTrack = _unitOfWork.WfCommenRepo.GetEmployeeTrack(resignationRequest.EmployeeCode, (byte)RequestType.Disclaimer);

                            if (employeeTrack.TrackId == null || employeeTrack.TrackId == 0)
                            {
                                throw new CustomException(Models.Workflow.AdministrativeRequests.Resource.AdministrativeRequestsRes.DisclaimerTrackCodeRequired);
                            }
                            resignationRequest.DisclaimerTrackCode = employeeTrack.TrackId;
                            resignationRequest.DisclaimerDepartmentApproval = (byte)DepartmentApproval.Initialized;
                        }
                        actionBy = resignationRequest.CreatedBy;
                        lstMailAddresses = Add(resignationRequest);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CustomException(ex.Message.ToString());
            }

            // This runs after Add, which has copied the generated ResignationRequestCode back onto
            // the DTO. The storage folder or Azure prefix derived from that code therefore points
            // at the saved request.
            if (resignationRequest.AttachementFilePath != null)
            {
                await SaveAttachment(resignationRequest);
            }
            SendMail(resignationRequest, actionBy, lstMailAddresses, EmailTemplateCodes.Resignation);
        }
        /// <summary>
        /// Inserts the request and its signatures, then commits. Once committed, the generated key
        /// is copied back to the DTO for the caller's attachment and mail steps. For mobile
        /// requests, a submit notification is then sent to the users returned in userIdz. The
        /// first-sign signature id it needs exists only after the commit, and a second commit
        /// follows the notification step.
        /// </summary>
        private List<EmployeeDto> Add(ResignationRequestDto model)
        {
            var entity = _mapper.Map<ResignationRequest>(model);

            _unitOfWork.ResignationRequestRepo.Add(entity);
            var result = SaveResignationRequestSignatures(entity, true, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz);
            _unitOfWork.Commit();

            model.ResignationRequestCode = entity.ResignationRequestCode;
            if (model.IsFromMobile)
            {
                long signatureId = _unitOfWork.ResignationRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.ResignationRequestCode.GetValueOrDefault());
                FirebaseNotificationCommenDto firebaseNotificationCommen = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (byte)RequestType.Resignation,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)MobileNotificationTemplateEnum.SubmitResignation,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.ResignationRequestCode.GetValueOrDefault(),
                        SignatureId = signatureId,
                        RequestType = (int)RequestType.Resignation,
                        RequestStatus = 0
                    }
                };
                SendFirebaseNotification(model, firebaseNotificationCommen);

            }
            _unitOfWork.Commit();
            return lstMailAddresses;
        }
        /// <summary>
        /// Updates the request. Signatures are rebuilt only when the config allows it; otherwise
        /// only the first approver's mail address is gathered for notification.
        /// </summary>
        private List<EmployeeDto> Edit(ResignationRequestDto model)
        {
            var entity = _mapper.Map<ResignationRequest>(model);
            _unitOfWork.ResignationRequestRepo.Edit(entity);
            SaveResignationRequestSignatures(entity, false, out List<EmployeeDto> lstMailAddresses, out List<int> _);
            _unitOfWork.Commit();

            return lstMailAddresses;
        }
        /// <summary>
        /// The template is chosen by code and by the level of the employee the request is for.
        /// userCode picks the signatory, so mails name the acting user rather than the request's
        /// employee.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(ResignationRequestDto resignationRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(resignationRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());
            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);
            var fields = GetTemplateFields(resignationRequest, lstMailAddresses, employee, securityUser, currentEmployee);
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(fields);
            // SubjectAppendCode adds the employee's Arabic or English name to the subject. Any
            // other code appends an empty string, so the subject just gains a trailing space.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var appendSubject = string.Empty;
                switch (emailTemplateDto.SubjectAppendCode.Value)
                {
                    case (int)SubjectAppendItems.EmpNameAr: appendSubject = employee.Arabic_Name; break;
                    case (int)SubjectAppendItems.EmpNameEn: appendSubject = employee.English_Name; break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + appendSubject;
            }
            return emailTemplateDto;
        }

        /// <summary>
        /// Sends nothing unless SendMailData.IsSendMail is set. In general-password mode every
        /// recipient's EMail is overwritten in place with one alternate address, and callers
        /// holding the same list see the change. The sender is ModifiedBy (or CreatedBy) for
        /// existing requests, else CreatedBy.
        /// </summary>
        private void CheckSendMail(ResignationRequestDto model, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCode)
        {
            if (SendMailData.IsSendMail)
            {
                if (SendMailData.IsGeneralPassword)
                {
                    var alternateReceiveEmail = Convert.ToString(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AlternateReceiveEmail)));
                    lstMailAddresses.ForEach(x => x.EMail = alternateReceiveEmail);
                }
                var actionBy = model.ResignationRequestCode.HasValue ? model.ModifiedBy ?? model.CreatedBy : model.CreatedBy;
                SendMail(model, actionBy, lstMailAddresses, EmailTemplateCodes.ResignationAction);
            }
        }

        /// <summary>
        /// Packs the rendered template, recipients, request id and track into a SendCommonMailDto
        /// for the base class's SendRequestMail. A new request missing a code would send request id
        /// 0.
        /// </summary>
        private void SendMail(ResignationRequestDto resignationRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            var sendCommonModel = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForRequest(resignationRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = resignationRequest.ResignationRequestCode.GetValueOrDefault(),
                TrackCode = resignationRequest.TrackCode,
                RequestTypeId = (byte)RequestType.Resignation,
            };
            SendRequestMail(sendCommonModel);
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure throws. The order is: edit permission,
        /// submission-date window, vacation conflict, overlapping request, pending request or one
        /// already this month, mandatory attachment, and track validity. The method never returns
        /// false.
        /// </summary>
        public bool ValidateResignationRequest(ResignationRequestDto resignationRequest)
        {

            if (resignationRequest.ResignationRequestCode != null)
            {
                var resignationRequestData = _unitOfWork.ResignationRequestRepo.GetDetails(resignationRequest.ResignationRequestCode.GetValueOrDefault());
                if (resignationRequestData.ResignationRequestSignatures.Any(s => (s.Approved == ((byte)Approved.Approved) || s.Approved == ((byte)Approved.NotApproved))) || resignationRequestData.MainType != ((byte)RequestSubmitType.Save) || resignationRequestData.CreatedBy != resignationRequest.ModifiedBy)
                {

                    throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }
            // Users holding the ManageResignationActionBeforeDays operation skip the date-window
            // check entirely.
            if (!_unitOfWork.WfCommenRepo.CheckAuthorization(resignationRequest.CreatedBy, (int)Operations.ManageResignationActionBeforeDays))
            {
                CheckResignationRequestDay(resignationRequest);
            }
            // The vacation check uses the resignation date as both start and end, so only a
            // vacation covering that single day conflicts.
            if (_unitOfWork.CombinedVacationRequestRepo.CheckEmpHaveVacationRequestInDate(resignationRequest.ResignationDate, resignationRequest.ResignationDate, resignationRequest.EmployeeCode))
            {
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.MsgHaveConflictWithVacation);
            }

            var resignationRequestEntity = _mapper.Map<ResignationRequest>(resignationRequest);
            if (_unitOfWork.ResignationRequestRepo.CheckDuplicateResignationRequest(resignationRequestEntity) > 0)
            {

                throw new CustomException(Models.Workflow.AdministrativeRequests.Resource.AdministrativeRequestsRes.MsgEmployeeHaveOverlappedRequests);
            }

            var hasPendeningReqest = _unitOfWork.ResignationRequestRepo.CheckHavePendeningReqest(resignationRequestEntity);
            var LastRequestInCurrentMonth = _unitOfWork.ResignationRequestRepo.CheckLastRequestInCurrentMonth(resignationRequestEntity);
            // A pending request (count above 0) and a request already made this month each block
            // the new one with the same message. Both repository checks run before the test.
            if (hasPendeningReqest > 0 | LastRequestInCurrentMonth)
            {
                throw new CustomException(Models.Workflow.AdministrativeRequests.Resource.AdministrativeRequestsRes.MsgEmployeeHaveResignationRequests);
            }
            // The attachment is mandatory only when the WFAttachmentMandatory config value is true
            // and the request has neither Base64 content nor a file path.
            if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFAttachmentMandatory))) && string.IsNullOrEmpty(resignationRequest.FileBase64) && string.IsNullOrEmpty(resignationRequest.AttachementFilePath))
            {
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.AttachmentMandatory);
            }
            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(resignationRequest.EmployeeCode, (byte)RequestType.Resignation, resignationRequest.TrackCode))
            {
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }
            return true;
        }

        /// <summary>
        /// A positive WFMustRequestBeforeDays value means the resignation date must be at least
        /// that many days after today. For example, with 7: a date 5 days ahead gives diff 5, and 7
        /// &gt; 5 throws, while a date 7 days ahead passes. A zero or negative value falls back to
        /// the request type's before/after window.
        /// </summary>
        private void CheckResignationRequestDay(ResignationRequestDto resignationRequest)
        {
            var requestDate = resignationRequest.ResignationDate.Date;
            var dateAdded = DateTime.Now.Date;
            var requestTypeId = (int)RequestType.Resignation;
            var SubmitBeforeDay = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMustRequestBeforeDays)));
            if (SubmitBeforeDay > 0)
            {
                var diff = (requestDate - dateAdded).TotalDays;
                if (SubmitBeforeDay > diff)
                {
                    throw new CustomException(String.Format(Models.Workflow.AdministrativeRequests.Resource.AdministrativeRequestsRes.MsgResignationDateShouldBeBeforDays, SubmitBeforeDay));
                }
            }
            else
            {
                if (!RequestDateIsValid(requestDate, dateAdded, requestTypeId))
                {
                    throw new CustomException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestDateNotValid);
                }
            }

        }
        /// <summary>
        /// Checks the submission date against the request type's two windows, where a null or
        /// non-positive window is ignored. With SubmitBeforRequestDate 3, a date 5 days in the past
        /// fails because it plus 3 days is still before today. With SubmitAfterRequestDate 30, a
        /// date 40 days ahead fails because today plus 30 days is before it.
        /// </summary>
        public bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded, int requestTypeId)
        {
            var requestType = _unitOfWork.WfCommenRepo.GetRequestType(requestTypeId);

            if (requestType.SubmitBeforRequestDate != null && requestType.SubmitBeforRequestDate > 0)
            {
                var SubmitBeforRequestDate = requestType.SubmitBeforRequestDate.GetValueOrDefault();

                if (requestDate.AddDays(SubmitBeforRequestDate) < dateAdded)
                {
                    return false;
                }
            }

            if (requestType.SubmitAfterRequestDate != null && requestType.SubmitAfterRequestDate > 0)
            {

                var SubmitAfterRequestDate = requestType.SubmitAfterRequestDate.GetValueOrDefault();

                if (dateAdded.AddDays(SubmitAfterRequestDate) < requestDate)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds one signature per track step that has a resolvable user, skipping Creator steps.
        /// Only the first step is checked for a delegate, and only the first step's user (or
        /// delegate) goes into lstMailAddresses. Signatures are built only when adding or when the
        /// config allows rebuilding on edit; otherwise the mail list is filled and userIdz stays
        /// empty. The return value is the same list as lstMailAddresses.
        /// </summary>
        public List<EmployeeDto> SaveResignationRequestSignatures(ResignationRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            var modifyRequestSignature = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));
            lstMailAddresses = new List<EmployeeDto>();
            var empCode = entity.EmployeeCode;
            userIdz = new List<int>();

            var track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            var ResignationRequestSignature = new List<ResignationRequestSignature>();
            var stepCount = 0;

            // The first non-Creator step by StepNumber is the first approver. If the track has no
            // such step, First throws InvalidOperationException.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (byte)UserType.Creator).OrderBy(p => p.StepNumber).First();

            int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId);
            var employee = GetEmployeeByUserType(employeeType, trackDetail.UserTypeId, trackDetail.UserId);
            if (employee == null || employee.UserId == 0)
            {
                throw new CustomException(string.Format(Models.Workflow.Resource.ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // A delegate found for the first approver replaces them for both the mail and the
            // signature. A delegate with UserId 0 is treated as a missing approver and fails.
            var employeeDelegation = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.CreationDate, employee.EmployeeCode, RequestType.Resignation, empCode));
            if (employeeDelegation != null && employeeDelegation.UserId == 0)
            {
                throw new CustomException(string.Format(Models.Workflow.Resource.ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            lstMailAddresses.Add(employeeDelegation ?? employee);
            if (isAdd || modifyRequestSignature)
            {
                var userCode = employeeDelegation?.UserId ?? employee.UserId;
                // The first signature gets Turn 0, while later steps are created as NotInTurn. All
                // start as Initialized.
                ResignationRequestSignature.Add(new ResignationRequestSignature
                {
                    UserCode = userCode,
                    StepNumber = trackDetail.StepNumber,
                    Turn = 0,
                    Approved = (byte)Approved.Initialized,
                    ResignationRequestCode = entity.ResignationRequestCode,
                    UserTypeCode = trackDetail.UserTypeId
                });


                // A missing user on a non-skippable step aborts the save. Each skipped step shifts
                // later step numbers down by one. For example, if step 2 is skippable and
                // unresolved and step 3 resolves, step 3 is saved as step 2. The first step keeps
                // its own number.
                foreach (var itemTrackDetail in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (byte)UserType.Creator))
                {
                    int? employeeTypeNext = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, itemTrackDetail.UserTypeId, itemTrackDetail.UserId);
                    var itemEmployee = GetEmployeeByUserType(employeeTypeNext, itemTrackDetail.UserTypeId, itemTrackDetail.UserId);
                    if (itemEmployee == null || itemEmployee.UserId == 0)
                    {
                        if (!itemTrackDetail.Skippable)
                        {
                            throw new CustomException(string.Format(Models.Workflow.Resource.ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(itemTrackDetail.UserTypeId)));
                        }
                        stepCount++;
                    }

                    // An employee found with UserId 0 on a skippable step is skipped like a
                    // missing one.
                    if (itemEmployee != null && itemEmployee.UserId != 0)
                    {
                        ResignationRequestSignature.Add(new ResignationRequestSignature
                        {
                            UserCode = itemEmployee.UserId,
                            StepNumber = itemTrackDetail.StepNumber - stepCount,
                            Approved = (int)Approved.Initialized,
                            Turn = (int)Turn.NotInTurn,
                            ResignationRequestCode = entity.ResignationRequestCode,
                            UserTypeCode = itemTrackDetail.UserTypeId,
                        });
                    }

                }
            }

            if (ResignationRequestSignature.Any())
            {
                entity.ResignationRequestSignatures = ResignationRequestSignature;
                _unitOfWork.ResignationRequestRepo.SaveRequestSignatures(entity);
                // For an ordered track only users at step 1 are notified; for an unordered track
                // every distinct signer is. userIdz stays empty if no signature was built.
                userIdz = ResignationRequestSignature.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserCode).Distinct().ToList();
            }
            return lstMailAddresses;
        }
        /// <summary>
        /// Cancellation is allowed only for the creator of a Save-state request whose department
        /// approval is Approved, and only if no cancel exists yet. Failing any of these raises the
        /// same NotExistException as a missing request. The original row is kept and marked
        /// canceled, while a new cancel request gets its own signature chain from the same track.
        /// </summary>
        public void CancelRequest(int id, int actionBy, DateTime actionDate)
        {
            _unitOfWork.LogData = LogData;
            List<EmployeeDto> lstMailAddresses;
            var entity = _unitOfWork.ResignationRequestRepo.GetWithOutSigById(id);
            if (entity == null)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            var cancelExist = _unitOfWork.ResignationRequestRepo.TrackCanceledExist(id);
            if (entity.DepartmentApproval != (byte)DepartmentApproval.Approved || entity.MainType != (byte)RequestSubmitType.Save || entity.CreatedBy != actionBy || cancelExist)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }

            // The cancel copy is mapped back after the commit so mail and notification use the
            // generated code. IsFromMobile is carried over from the original request.
            var dto = _mapper.Map<ResignationRequestDto>(entity);
            var cancelModel = ResetCancelRequest(dto, id, actionBy, actionDate);
            _unitOfWork.ResignationRequestRepo.Add(cancelModel);
            _unitOfWork.ResignationRequestRepo.SetBaseRequestCanceled(id);
            SaveResignationRequestSignatures(cancelModel, true, out lstMailAddresses, out var userIdz);
            _unitOfWork.Commit();

            var cancelModelDto = _mapper.Map<ResignationRequestDto>(cancelModel);
            CheckSendMail(cancelModelDto, lstMailAddresses, EmailTemplateCodes.ResignationAction);
            if (cancelModelDto.IsFromMobile)
            {
                SendNotification(cancelModelDto, lstMailAddresses, userIdz);
            }
        }
        /// <summary>
        /// Same Firebase payload as in Add, but with the ActionResignation template. The signature
        /// id is read from the committed request's first signature.
        /// </summary>
        public void SendNotification(ResignationRequestDto resignationRequestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            long signatureId = _unitOfWork.ResignationRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(resignationRequestDto.ResignationRequestCode.GetValueOrDefault());
            FirebaseNotificationCommenDto firebaseNotificationCommen = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (byte)RequestType.Resignation,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (int)MobileNotificationTemplateEnum.ActionResignation,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = resignationRequestDto.ResignationRequestCode.GetValueOrDefault(),
                    SignatureId = signatureId,
                    RequestType = (int)RequestType.Resignation,
                    RequestStatus = 0
                }
            };
            SendFirebaseNotification(resignationRequestDto, firebaseNotificationCommen);
        }
        /// <summary>
        /// Clearing the code makes the copy insert as a new row. CancelRequestNumber links it to
        /// the original id. The creation date and creator become the cancel action's, and both
        /// approvals restart as Initialized.
        /// </summary>
        private ResignationRequest ResetCancelRequest(ResignationRequestDto dto, int id, int actionBy, DateTime actionDate)
        {
            dto.ResignationRequestCode = null;
            dto.MainType = (byte)RequestSubmitType.SubmitAction;
            dto.Closed = false;
            dto.CancelRequestNumber = id;
            dto.CreationDate = actionDate;
            dto.CreationDateHijri = Helper.DateUtilities.ConvertDateToHijri(actionDate);
            dto.CreatedBy = actionBy;
            dto.DepartmentApproval = (byte)DepartmentApproval.Initialized;
            dto.HRApproval = (byte)HRApproval.Initialized;
            return _mapper.Map<ResignationRequest>(dto);
        }
        /// <summary>
        /// Fills FileBase64 only when a path exists, reading from Azure or the local folder
        /// according to the flag. The same DTO is changed in place and returned.
        /// </summary>
        public async Task<ResignationRequestDto> GetAttachment(ResignationRequestDto resignationRequest, bool _isAzureWorked)
        {
            if (!string.IsNullOrEmpty(resignationRequest.AttachementFilePath))
            {
                resignationRequest.FileBase64 = _isAzureWorked
                    ? await GetAttachmentAzure(resignationRequest.ResignationRequestCode.GetValueOrDefault(), resignationRequest.AttachementFilePath)
                    : GetAttachmentNotAzure(resignationRequest.ResignationRequestCode.GetValueOrDefault(), resignationRequest.AttachementFilePath);
            }

            return resignationRequest;
        }

        /// <summary>
        /// Azure objects are grouped by the work-flow folder, the request code padded to seven
        /// digits (42 becomes 0000042) and the request type padded to three. Any read failure
        /// yields an empty string instead of an exception.
        /// </summary>
        private async Task<string> GetAttachmentAzure(int ResignationRequestCode, string attachementFilePath)
        {
            try
            {

                var _attachmentFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";


                var requestCode = ResignationRequestCode.ToString(("0000000"));

                var _azureStorageManagement = new Helper.AzureStorageManagement(Helper.AzureServicePlanEnum.Plan1, _attachmentFolder, requestCode, ((int)RequestType.Resignation).ToString("000"));
                var objFile = await _azureStorageManagement.ReadFile(attachementFilePath);
                return Convert.ToBase64String(objFile, 0, objFile.Length);
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
        /// <summary>
        /// A file name that resolves outside the request's folder returns an empty string, as does
        /// a read that returns null.
        /// </summary>
        private string GetAttachmentNotAzure(int resignationRequestCode, string attachementFilePath)
        {
            var localStorageManagement = new Helper.LocalStorageManagement();
            var folder = localStorageManagement.GetWorkFlowPathAttachment(resignationRequestCode, RequestType.Resignation);
            if (!IsWithinFolder(folder, attachementFilePath))
            {
                return string.Empty;
            }
            var path = Path.Combine(folder, attachementFilePath);
            var objFile = localStorageManagement.ReadFile(path);
            var base64File = string.Empty;
            if (objFile != null)
            {
                base64File = Convert.ToBase64String(objFile, 0, objFile.Length);
            }

            return base64File;
        }
        /// <summary>
        /// Nothing is stored unless both the file name and the Base64 content are present. On Azure
        /// the request's folder is deleted before the upload, so a request holds at most the newest
        /// attachment there. Locally the file is written only if its name stays inside the
        /// request's folder.
        /// </summary>
        private async Task SaveAttachment(ResignationRequestDto model)
        {

            if (!string.IsNullOrEmpty(model.AttachementFilePath) && !string.IsNullOrEmpty(model.FileBase64))
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    var _attachmentFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var requestCode = model.ResignationRequestCode.GetValueOrDefault().ToString(("0000000"));
                    var _azureStorageManagement = new Helper.AzureStorageManagement(Helper.AzureServicePlanEnum.Plan1, _attachmentFolder, requestCode, ((int)RequestType.Resignation).ToString("000"));
                    MemoryStream stream = new MemoryStream(Convert.FromBase64String(model.FileBase64));

                    await _azureStorageManagement.DeleteFolder();
                    await _azureStorageManagement.UploadFile(model.AttachementFilePath, stream);
                }
                else
                {
                    var localStorageManagement = new Helper.LocalStorageManagement();
                    var path = localStorageManagement.GetWorkFlowPathAttachment(model.ResignationRequestCode.GetValueOrDefault(), RequestType.Resignation);
                    if (IsWithinFolder(path, model.AttachementFilePath))
                    {
                        localStorageManagement.SaveFile(path, model.FileBase64, model.AttachementFilePath);
                    }
                }


            }

        }
        /// <summary>
        /// Mirrors SaveAttachment. On Azure the request's whole folder is deleted. Locally only the
        /// named file is deleted, and only when it resolves inside the folder and exists.
        /// </summary>
        private async Task RemoveAttachment(ResignationRequest entity)
        {
            var dto = _mapper.Map<ResignationRequestDto>(entity);
            if (!string.IsNullOrEmpty(dto.AttachementFilePath))
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    var _attachmentFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var requestCode = dto.ResignationRequestCode.GetValueOrDefault().ToString(("0000000"));
                    var _azureStorageManagement = new Helper.AzureStorageManagement(Helper.AzureServicePlanEnum.Plan1, _attachmentFolder, requestCode, ((int)RequestType.Resignation).ToString("000"));
                    await _azureStorageManagement.DeleteFolder();
                }
                else
                {
                    var localStorageManagement = new Helper.LocalStorageManagement();
                    var folder = localStorageManagement.GetWorkFlowPathAttachment(dto.ResignationRequestCode.GetValueOrDefault(), RequestType.Resignation);
                    var path = Path.Combine(folder, dto.AttachementFilePath);
                    if (IsWithinFolder(folder, dto.AttachementFilePath) && File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }

            }

        }
        /// <summary>
        /// Resolves both paths to absolute form and checks the file path starts with the folder
        /// plus a separator. The separator makes /data/12 not match /data/123/x. For example,
        /// folder /data/12 with ../x.pdf resolves to /data/x.pdf and is rejected. The comparison is
        /// ordinal, so case differences count. An empty folder means the current directory.
        /// </summary>
        private static bool IsWithinFolder(string folder, string fileName)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.Ordinal);
        }
        private void SendFirebaseNotification(ResignationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }
        /// <summary>
        /// The signatory fields come from the request's creator, not the acting user as in mails.
        /// Both the English and Arabic bodies are rendered with the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(ResignationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserType.InHand, firebaseNotification.CurrentUserCode);
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(requestDto.CreatedBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var mailTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(mailTemplate);
            var fields = GetTemplateFields(requestDto, firebaseNotification.MailingList, employee, securityUser, currentEmployee);
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(fields);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(fields);

            return mobileNotificationTemplateDto;
        }
        /// <summary>
        /// The receiver name depends on the recipient count. More than one gives fixed collective
        /// words in Arabic and English, exactly one gives that person's names, and none gives empty
        /// strings. The signatory uses the linked employee's names when that record exists, else
        /// the security user's own names.
        /// </summary>
        private static ResignationRequestFields GetTemplateFields(ResignationRequestDto resignationRequest, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, DAL.Workflow.Entities.SecurityUser securityUser, Employee currentEmployee)
        {
            string ReceiverUserNameAr;
            string ReceiverUserNameEn;
            if (lstMailAddresses.Count > 1)
            {
                ReceiverUserNameAr = "جميعاً";
                ReceiverUserNameEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                ReceiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                ReceiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                ReceiverUserNameAr = string.Empty;
                ReceiverUserNameEn = string.Empty;
            }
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
                ResignationDate = resignationRequest.ResignationDate.ToString("yyyy-MM-dd"),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn
            };
        }
    }
}
