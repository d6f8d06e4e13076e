/*
 * Handles fingerprint attendance requests in a workflow: paged listing, detail reads with the
 * attachment loaded as base64, validated saving, removal, cancellation, and building the approval
 * signatures along a track, followed by mail and Firebase notifications. SaveFingerPrintRequest
 * resolves the track code, runs ValidateFingerPrintRequest, then Add or Edit, which map the DTO to
 * an entity, write it, call SaveFingerPrintRequestSignatures and Commit. It then stores the
 * attachment and mails the first signer. Attachments go to Azure storage or a local folder,
 * depending on the WFWorkedAzure config value. All methods share one unit of work, and write paths
 * copy LogData into it before touching any repository.
 */
namespace BLL.Workflow.AppServices.AttendanceRequests
{
    using AutoMapper;
    using BLL.Workflow.Helper;
    using BLL.Workflow._IAppServices.AttendanceRequests;
    using DAL.Workflow;
    using DAL.Workflow.Entities;
    using DAL.Workflow.Entities.AttendanceRequests;
    using DAL.Workflow.Models;
    using DAL.Workflow.IRepositories;
    using Models.Workflow;
    using Models.Workflow.AttendanceRequests.Dto;
    using Models.Workflow.AttendanceRequests.Resource;
    using Models.Workflow.BasicData.Dto;
    using Models.Workflow.Resource;
    using DALTATO.ExtensionMethods;
    using DALTATO.ExtensionMethods.Paging;
    using DALTATO.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Query;
    using System.IO;

    /// <summary>
    /// Passes its unit of work and mapper to the base class and keeps its own references for the
    /// repository and mapping calls in this class.
    /// </summary>
    public class FingerPrintRequestAppService : WFCommonRequestFunctions, IFingerPrintRequestAppService
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// Writes made through this unit of work are only persisted by Commit, which Add, Edit,
        /// Remove and CancelRequest call themselves.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        public FingerPrintRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Maps the search DTO to the repository's criteria model, reads one page, and then adds
        /// three per-row values the mapper does not supply: the approval flag, whether a
        /// cancellation already exists, and the edit flag.
        /// </summary>
        public PagingResult<FingerPrintRequestDto> GetAll(RequestSearchDto search)
        {
            var searchCriteria = _mapper.Map<RequestSearchModel>(search);

            var data = _unitOfWork.FingerPrintRequestRepo.GetAll(searchCriteria);

            // An empty page is not returned; the caller gets NotExistException instead and must
            // handle it as the "nothing found" case.
            if (data.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Flattens the signatures of every entity on the page into one list, so each mapped
            // DTO can find its own signatures by FingerPrintRequestId.
            var listRequestSignatures = data.Items.SelectMany(p => p.FingerPrintRequestSignature).ToList();

            var result = _mapper.Map<PagingResult<FingerPrintRequestDto>>(data);

            result.Items.ForEach(p =>
            {
                // A request counts as acted on when any of its signatures has Approved 1 or 2.
                // Example: request 7 with signatures of Approved 0 and 2 gives true, while one
                // with only 0 gives false. A null id becomes 0 and matches only signatures with
                // request id 0.
                p.HaveAnyApproval = listRequestSignatures.Where(x => x.FingerPrintRequestId == p.FingerPrintRequestId.GetValueOrDefault()).Any(s => s.Approved == 1 || s.Approved == 2);
                // Makes one repository query per row on the page.
                p.TrackCanceledExist = _unitOfWork.FingerPrintRequestRepo.TrackCanceledExist(p.FingerPrintRequestId.GetValueOrDefault());
                // IsEdit is only ever set to true here, and only when the searching user created
                // the row; otherwise it keeps whatever the mapper produced.
                if (p.RecordAddBy == search.SrchUserId)
                    p.IsEdit = true;
            });

            return result;
        }

        /// <summary>
        /// Returns the mapped request and fills Filebase64 when it has a file name. The storage
        /// backend is chosen by the WFWorkedAzure config value.
        /// </summary>
        public async Task<FingerPrintRequestDto> GetById(long id)
        {
            var FingerPrint = _unitOfWork.FingerPrintRequestRepo.GetById(id);

            if (FingerPrint == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var fingerPrintRequestDto = _mapper.Map<FingerPrintRequestDto>(FingerPrint);
            if (!string.IsNullOrEmpty(fingerPrintRequestDto.FileName))
            {
                bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey
                    (Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));

                // GetAttachment writes Filebase64 into the same DTO instance, so its return value
                // is not needed here.
                await GetAttachment(fingerPrintRequestDto, _isAzureWorked);
            }
            return fingerPrintRequestDto;
        }
        /// <summary>
        /// Builds a flat, display-ready DTO with names in the current language: Arabic names when
        /// the language is Arabic, English names otherwise. The employee, fingerprint type, creator
        /// and status navigations are dereferenced without null checks, so the repository's
        /// GetDetails must load them.
        /// </summary>
        public async Task<FingerPrintRequestDto> GetDetails(long id)
        {
            var fingerPrint = _unitOfWork.FingerPrintRequestRepo.GetDetails(id);

            if (fingerPrint == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var fingerPrintRequest = _mapper.Map<FingerPrintRequestDto>(fingerPrint);

            // Position, section and department are looked up by the employee's codes. Any of them
            // may be null, in which case the matching name below is null.
            Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(fingerPrint.EmployeeCodeNavigation.PositionCode);
            Section section = _unitOfWork.WfCommenRepo.GetSection(fingerPrint.EmployeeCodeNavigation.SectionCode);
            Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(fingerPrint.EmployeeCodeNavigation.DepartmentCode);

            // The attachment is loaded into the mapped DTO first, and its Filebase64 is then
            // copied into the new DTO further down.
            if (!string.IsNullOrEmpty(fingerPrintRequest.FileName))
            {
                bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey
                    (Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));

                await GetAttachment(fingerPrintRequest, _isAzureWorked);
            }

            // Only the fields listed here reach the caller. Others, such as the request id,
            // TrackCode and FingerPrintTypeCode, keep their defaults in the returned object.
            // DepartmentApprovalName is taken from the request status names.
            FingerPrintRequestDto FingerPrintRequestDto = new FingerPrintRequestDto
            {
                EmployeeId = fingerPrintRequest.EmployeeId,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? fingerPrintRequest.EmployeeCodeNavigation.Arabic_Name :
                                     fingerPrintRequest.EmployeeCodeNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ?
                                     position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ?
                                section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ?
                                department?.ArabicName : department?.Name,
                RequestDate = fingerPrintRequest.RequestDate,
                RequestDateHijri = fingerPrintRequest.RequestDateHijri,
                HaveAnyApproval = fingerPrintRequest.FingerPrintRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2),
                FingerPrintTypeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? fingerPrintRequest.FingerPrintTypeCodeNavigation.Arabic_Name :
                                     fingerPrintRequest.FingerPrintTypeCodeNavigation.Name,
                Direction = fingerPrintRequest.Direction,
                RecordAddBy = fingerPrintRequest.RecordAddBy,
                AddByName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? fingerPrintRequest.CreatedByNavigation.Arabic_Name :
                                     fingerPrintRequest.CreatedByNavigation.Name,
                RecordAddDate = fingerPrintRequest.RecordAddDate,
                MainType = fingerPrintRequest.MainType,
                RequestTime=fingerPrintRequest.RequestTime,
                DepartmentApprovalName=ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic
                                       ?fingerPrintRequest.WfRequestStatus.RequestStatusName:
                                       fingerPrintRequest.WfRequestStatus.RequestStatusNameEn,
                Notes= fingerPrintRequest.Notes,
                FileName=fingerPrintRequest.FileName,
                Filebase64=fingerPrintRequest.Filebase64
            };

            return FingerPrintRequestDto;
        }
        /// <summary>
        /// Reads the request without its signatures and maps it, or throws NotExistException when
        /// it is missing.
        /// </summary>
        public FingerPrintRequestDto GetWithOutSigById(long id)
        {
            var data = _unitOfWork.FingerPrintRequestRepo.GetWithOutSigById(id);

            if (data != null)
                return _mapper.Map<FingerPrintRequestDto>(data);
            else
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
        }
        /// <summary>
        /// Runs the steps in this order: track resolution, validation, add or edit with commit,
        /// attachment storage, then mail. The attachment is saved after the commit because Add
        /// copies the generated FingerPrintRequestId back into the DTO, and the storage path is
        /// built from that id.
        /// </summary>
        public async Task SaveFingerPrintRequest(FingerPrintRequestDto fingerPrintRequest, long id = 0)
        {
            _unitOfWork.LogData = this.LogData;

            int actionBy = 0;
            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            try
            {

                // A TrackCode of 0 means none was chosen, so the employee's track for this request
                // type is used. If the repository also returns 0, the save stops with
                // TrackCodeRequired.
                if (fingerPrintRequest.TrackCode == 0)
                {
                    int TrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(fingerPrintRequest.EmployeeId, (int)RequestType.FingerPrintRequest);

                    fingerPrintRequest.TrackCode = TrackCode != 0 ? TrackCode : throw new CustomException(WorkflowCommonRes.TrackCodeRequired);
                }

                // ValidateFingerPrintRequest either returns true or throws, so reaching the body
                // depends only on it not throwing.
                if (ValidateFingerPrintRequest(fingerPrintRequest))
                {
                    // Both Hijri dates are filled only when the caller left them empty; values
                    // that are already supplied are kept as sent.
                    if (string.IsNullOrEmpty(fingerPrintRequest.AddDateHijri))
                    {
                        fingerPrintRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(fingerPrintRequest.RecordAddDate);
                    }
                    if (string.IsNullOrEmpty(fingerPrintRequest.RequestDateHijri))
                    {
                        fingerPrintRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(fingerPrintRequest.RequestDate);
                    }
                    // A non-null id selects Edit, and the last editor becomes the acting user. A
                    // null id selects Add, and the creator becomes the acting user.
                    if (fingerPrintRequest.FingerPrintRequestId != null)
                    {
                        actionBy = fingerPrintRequest.RecordLastChangeBy.GetValueOrDefault();
                        lstMailAddresses = this.Edit(fingerPrintRequest);
                    }
                    else
                    {
                        actionBy = fingerPrintRequest.RecordAddBy;
                        lstMailAddresses = this.Add(fingerPrintRequest);
                    }
                }
            }
            catch (Exception E)
            {
                // Any exception from the steps above, including NotExistException and the
                // validation errors, reaches the caller as a CustomException that carries only the
                // original message.
                throw new CustomException(E.Message);
            }

            // This runs outside the try block, so attachment errors, such as invalid base64, are
            // not wrapped and arrive after the request has already been committed. If the
            // attachment fails, no mail is sent.
            if (fingerPrintRequest.FileName != null)
            {
                await SaveAttachment(fingerPrintRequest);
            }

            SendMail(fingerPrintRequest, actionBy, lstMailAddresses, EmailTemplateCodes.NewFingerPrintRequest);

        }

        /// <summary>
        /// Deletes a request only when the acting user created it and none of its signatures has
        /// Approved 1 or 2. Otherwise it throws MsgCantDeleteRequestHaveAction. It returns the
        /// value from Commit.
        /// </summary>
        public async Task<int> Remove(long id, int actionBy)
        {
            _unitOfWork.LogData = this.LogData;

            var entity = _unitOfWork.FingerPrintRequestRepo.GetById(id);

            if (entity is null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            bool isThereAnyApproval = entity.FingerPrintRequestSignature.Any(s => s.Approved == 1 || s.Approved == 2);

            if (isThereAnyApproval || entity.RecordAddBy != actionBy)
                throw new CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);

            // The stored attachment is deleted before the entity is removed, so the file is
            // already gone if the later Commit throws.
            await RemoveAttachment(entity);
            _unitOfWork.FingerPrintRequestRepo.Remove(entity);
            
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// Cancels a request by adding a separate Cancellation request that points to the original,
        /// marking the original as canceled, and creating signatures for the new request, all under
        /// one Commit. The original must have DepartmentApproval 1, be of the Normal main type,
        /// belong to the acting user and have no existing cancellation. A failed check gives the
        /// same NotExistException as a missing request.
        /// </summary>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            _unitOfWork.LogData = this.LogData;

            var entity = _unitOfWork.FingerPrintRequestRepo.GetWithOutSigById(id);

            if (entity is null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            bool isTrackCanceledExist = _unitOfWork.FingerPrintRequestRepo.TrackCanceledExist(id);

            if (entity.DepartmentApproval != 1 || entity.MainType != (byte)MainRequestTypes.Normal ||
                entity.RecordAddBy != actionBy || isTrackCanceledExist)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var _cancelRequestDto = _mapper.Map<FingerPrintRequestDto>(entity);
            // Turns the mapped copy of the original into a new entity. See ResetCancelRequest for
            // which fields are cleared and which are replaced.
            var cancelRequest = ResetCancelRequest(_cancelRequestDto, id, actionBy, actionDate);

            _unitOfWork.FingerPrintRequestRepo.Add(cancelRequest);

            _unitOfWork.FingerPrintRequestRepo.SetBaseRequestCanceled(id);

            // Passes isAdd as true, so the full track is always rebuilt for the cancellation,
            // whatever the edit-mode config says.
            SaveFingerPrintRequestSignatures(cancelRequest, true, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz);

            _unitOfWork.Commit();

            // Mapped again after Commit, so the mail uses the values the cancellation entity holds
            // at that point, including its id.
            var _fingerPrintRequest = _mapper.Map<FingerPrintRequestDto>(cancelRequest);

            SendMail(_fingerPrintRequest, actionBy, lstMailAddresses, EmailTemplateCodes.FingerPrintRequestCancelled);

            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (int)RequestType.FingerPrintRequest,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (int)MobileNotificationTemplateCodes.RequestCancled,
            };

            // Uses the one-argument overload directly, so no template is rendered by
            // GetNotificationTemplateForRequest for this notification.
            SendFirebaseNotification(firebaseNotification);
        }
        /// <summary>
        /// Wraps the rendered template, the recipients and the request identity into one mail DTO.
        /// A null request id is sent as 0.
        /// </summary>
        private void SendMail(FingerPrintRequestDto fingerPrintRequest, int actionBy, List<EmployeeDto> lstMailAddresses,
            EmailTemplateCodes emailTemplateCodes)
        {
            var mailResource = new SendCommonMailDto
            {
                EmailTemplateDto = this.GetEmailTemplateForRequest(fingerPrintRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = fingerPrintRequest.FingerPrintRequestId.GetValueOrDefault(),
                TrackCode = fingerPrintRequest.TrackCode,
                RequestTypeId = (int)RequestType.FingerPrintRequest
            };

            SendRequestMail(mailResource);
        }
        /// <summary>
        /// Renders the mail body for the request's employee, with userCode as the signer. userCode
        /// must match a security user, because its EmployeeCode is read without a null check. The
        /// template is chosen by template code and by the employee's level, with 0 used when the
        /// level is null.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(FingerPrintRequestDto fingerPrintRequest,
            EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(fingerPrintRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);

            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());

            var emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);

            var templateFields = GetTemplateFields(fingerPrintRequest, lstMailAddresses, employee, securityUser, currentEmployee);

            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(templateFields);

            // Without a subject append code, the subject is kept exactly as stored.
            if (!emailTemplateDto.SubjectAppendCode.HasValue) return emailTemplateDto;

            var subject = string.Empty;

            // Only the two name codes add text. Example: with EmployeeName, the subject becomes
            // the stored subject, a space and the employee's Arabic name. Any other code leaves
            // the subject empty, so only a trailing space is appended.
            switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
            {
                case SubjectAppendItems.EmployeeName:
                    subject = employee.Arabic_Name;
                    break;
                case SubjectAppendItems.EmployeeName_English:
                    subject = employee.English_Name;
                    break;
            }
            emailTemplateDto.Subject += " " + subject;

            return emailTemplateDto;
        }
        /// <summary>
        /// Collects the values the Razor templates use. The signatory is the user's employee record
        /// when one exists, or the security user's own names otherwise. RequestDate is formatted as
        /// a four-digit year, a two-digit month and a two-digit day, joined by hyphens.
        /// </summary>
        private static FingerPrintRequestFields GetTemplateFields(FingerPrintRequestDto fingerPrintRequest,
            List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string receiverUser_NameAr, receiverUser_NameEn;
            // With several recipients, the receiver is the fixed pair whose English part is "All".
            // With exactly one, it is that employee's two names. With none, both names are empty.
            if (lstMailAddresses.Count > 1)
            {
                (receiverUser_NameAr, receiverUser_NameEn) = ("جميعاً", "All");
            }
            else
                if (lstMailAddresses.Count == 1)
            {
                (receiverUser_NameAr, receiverUser_NameEn) = (lstMailAddresses[0].Arabic_Name, lstMailAddresses[0].English_Name);
            }
            else
            {
                (receiverUser_NameAr, receiverUser_NameEn) = (string.Empty, string.Empty);
            }
            return new FingerPrintRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = fingerPrintRequest.RequestDate.ToString("yyyy-MM-dd"),
                RequestTime=fingerPrintRequest.RequestTimeFormatted,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = receiverUser_NameAr,
                ReceiverUserNameEn = receiverUser_NameEn
            };
        }

        /// <summary>
        /// Builds the signature rows for a request from its track. Delegation is checked only for
        /// the first step. The mail list holds exactly one entry when this method returns: the
        /// first step's delegate if one exists, or its own user. userIdz receives the users to
        /// notify. The return value is the same list as lstMailAddresses.
        /// </summary>
        private List<EmployeeDto> SaveFingerPrintRequestSignatures(FingerPrintRequest entity, bool isAdd,
            out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            // When this config value is false, an edit (isAdd false) keeps the existing
            // signatures, and only the mail recipient is worked out.
            var createTrackStepsAfterEditMode = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey
                (Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));

            userIdz = new List<int>();

            lstMailAddresses = new List<EmployeeDto>();

            int? requestEmployeeId = entity.EmployeeId;

            var track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);

            List<FingerPrintRequestSignature> lstSignatures = new();
            int skippableCount = 0;
            // The first step is the lowest StepNumber that is not an AlternativeManager. First
            // throws when a track has no such detail.
            var trackDetail = track.WfTrackDetails
                             .Where(p => p.UserTypeId != (int)UserTypes.AlternativeManager)
                            .OrderBy(p => p.StepNumber).First();

            int? empTypeCode = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId, "");
            var t = GetEmployeeByUserType(empTypeCode, trackDetail.UserTypeId, trackDetail.UserId);

            // The first step must resolve to a real user; this check is not affected by the
            // Skippable flag used for later steps.
            if (t == null || t.UserId == 0)
            {
                throw new CustomException(
                    string.Format(
                    ValidationMessageRes.MsgEmployeeInTrackNotFound,
                    GetUserTypeName(trackDetail.UserTypeId)));
            }


            var empDelegation = MapFromEmpDelegation
                                    (
                                    _unitOfWork.EmployeeDelegationRepo.
                                        GetDelegatorUserId(entity.RecordAddDate, t.EmployeeCode, RequestType.FingerPrintRequest, requestEmployeeId)
                                    );

            // A delegation record that exists but has no user id is treated like an unresolved
            // first step.
            if (empDelegation != null && empDelegation.UserId == 0)
            {
                throw new CustomException(
                   string.Format(
                   ValidationMessageRes.MsgEmployeeInTrackNotFound,
                   GetUserTypeName(trackDetail.UserTypeId)));
            }

            lstMailAddresses.Add(empDelegation ?? t);

            if ((isAdd) || createTrackStepsAfterEditMode)
            {
                // The first signature goes to the delegate when there is one, and always gets Turn
                // 0.
                int finalUserId = empDelegation != null ? empDelegation.UserId : t.UserId;

                lstSignatures.Add(new FingerPrintRequestSignature
                {
                    UserId = finalUserId,
                    StepNumber = trackDetail.StepNumber,
                    Turn = 0,
                    Approved = (byte)SignatureStatus.NotSeenYet,
                    FingerPrintRequestId = entity.FingerPrintRequestId,
                    UserTypeCode = trackDetail.UserTypeId
                });

                // Track steps except first step.
                var trackUsersExceptFirstStep = track.WfTrackDetails
                    .Where(p => (p.StepNumber > trackDetail.StepNumber) && p.UserTypeId != (int)UserTypes.AlternativeManager).ToList();

                // The numbering below assumes the details arrive in ascending StepNumber order,
                // because this list is not sorted. Details that share the first step's number are
                // excluded by the greater-than filter.
                foreach (var item in trackUsersExceptFirstStep)
                {
                    int? empTypeCode2 = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, item.UserTypeId, item.UserId, "");

                    var item2 = GetEmployeeByUserType(empTypeCode2, item.UserTypeId, item.UserId);
                    if (item2 == null || item2.UserId == 0)
                    {

                        // An unresolved step that is not skippable stops the whole save. A
                        // skippable one gets no signature and shifts all later step numbers down
                        // by one.
                        if (!item.Skippable)
                        {
                            throw new CustomException(
                            string.Format(
                            ValidationMessageRes.MsgEmployeeInTrackNotFound,
                            GetUserTypeName(item.UserTypeId)));
                        }
                        skippableCount++;
                    }
                    if (item2 != null && item2.UserId != 0)
                    {
                        lstSignatures.Add(new FingerPrintRequestSignature
                        {
                            UserId = item2.UserId,
                            StepNumber = item.StepNumber - skippableCount,
                            Approved = (byte)SignatureStatus.NotSeenYet,
                            Turn = 2,
                            FingerPrintRequestId = entity.FingerPrintRequestId,
                            UserTypeCode = item.UserTypeId
                        });
                    }
                }
            }

            if (lstSignatures.Any())
            {
                entity.FingerPrintRequestSignature = lstSignatures;

                _unitOfWork.FingerPrintRequestRepo.SaveRequestSignatures(entity);

                // On an ordered track, only the signers at stored step 1 are notified; otherwise
                // every signer is. Duplicate user ids are removed. When no signatures were built,
                // userIdz stays empty.
                userIdz = lstSignatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
            }

            return lstMailAddresses;
        }

        /// <summary>
        /// Turns a copy of the original request into a new, unsaved cancellation entity. The id is
        /// cleared so the mapped entity is added as a new row. CancelRequestNumber keeps the link
        /// to the original, and the add date, Hijri date and creator become those of the cancelling
        /// action. The employee, request date, time, type and track are carried over unchanged.
        /// </summary>
        private FingerPrintRequest ResetCancelRequest(FingerPrintRequestDto dto, long id, int actionBy, DateTime actionDate)
        {
            dto.FingerPrintRequestId = null;

            dto.MainType = (byte)MainRequestTypes.Cancellation;
            dto.Closed = false;

            dto.CancelRequestNumber = id;
            dto.RecordAddDate = actionDate;
            dto.AddDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.RecordAddBy = actionBy;
            dto.DepartmentApproval = (byte)DepartmentApproval.NeedConfirmation;

            return _mapper.Map<FingerPrintRequest>(dto);
        }
        /// <summary>
        /// Inserts the request, builds its full signature track and commits, then copies the
        /// generated id back into the DTO for the attachment and mail steps that follow. A push
        /// notification is sent only for requests marked as coming from mobile.
        /// </summary>
        private List<EmployeeDto> Add(FingerPrintRequestDto model)
        {
            var entity = _mapper.Map<FingerPrintRequestDto, FingerPrintRequest>(model);

            _unitOfWork.FingerPrintRequestRepo.Add(entity);

            SaveFingerPrintRequestSignatures(entity, true, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz);

            _unitOfWork.Commit();

            model.FingerPrintRequestId = entity.FingerPrintRequestId;

            if(model.IsFromMobile)
            {
                // Looks up the first signature's id after the commit, so the notification data can
                // point the mobile app to that signature.
                long signatureId =_unitOfWork.FingerPrintRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.FingerPrintRequestId.GetValueOrDefault());

                var firebaseNotification = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (int)RequestType.FingerPrintRequest,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode =(int)MobileNotificationTemplateCodes.NewRequest,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.FingerPrintRequestId.GetValueOrDefault(),
                        SignatureId= signatureId,
                        RequestType = (int)RequestType.FingerPrintRequest,
                        RequestStatus= (byte)RequestStatues.WaitingApproval
                    }
                };

                this.SendFirebaseNotification(model, firebaseNotification);
            }
            return lstMailAddresses;
        }
        /// <summary>
        /// Updates the request and commits. With isAdd false, signatures are rebuilt only when the
        /// edit-mode config value is true. No push notification is sent for edits.
        /// </summary>
        private List<EmployeeDto> Edit(FingerPrintRequestDto model)
        {
            var entity = _mapper.Map<FingerPrintRequestDto, FingerPrintRequest>(model);

            _unitOfWork.FingerPrintRequestRepo.Edit(entity);

            SaveFingerPrintRequestSignatures(entity, false, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz);

            _unitOfWork.Commit();

            return lstMailAddresses;
        }
        /// <summary>
        /// Returns true or throws a CustomException describing the first rule that failed: edit
        /// permission, track validity, an overlapping request, or the monthly limit. Single throws
        /// when the type code matches no fingerprint type or more than one. The employee's requests
        /// are loaded once and shared by both counting checks.
        /// </summary>
        public bool ValidateFingerPrintRequest(FingerPrintRequestDto fingerPrintRequest)
        {
            var fingerPrintType = _unitOfWork.WfCommenRepo.GetFingerPrintType().Single(p => p.FingerPrintTypeCode == fingerPrintRequest.FingerPrintTypeCode);
            var fingerPrintTypeDto = _mapper.Map<FingerPrintTypeDto>(fingerPrintType);

            var employeeRequestDb = _unitOfWork.FingerPrintRequestRepo.GetEmployeeFingerPrintRequests(fingerPrintRequest.EmployeeId);

            var employeeRequests = _mapper.Map<List<FingerPrintRequestDto>>(employeeRequestDb);

            //Get maximum number of this type of request
            int requestMaxNumberInMonth = _unitOfWork.WfCommenRepo.GetFingerPrintTypeById(fingerPrintRequest.FingerPrintTypeCode.GetValueOrDefault()).RequestMaxNumberInMonth;
            // For a new request, the null id makes this comparison false. An edited request must
            // have no signature with Approved 1 or 2, be of the Normal type, and be edited by its
            // creator. The stored row is assumed to exist.
            if (fingerPrintRequest.FingerPrintRequestId > 0)
            {
                var requestDb = _unitOfWork.FingerPrintRequestRepo.GetById(Convert.ToInt64(fingerPrintRequest.FingerPrintRequestId));

                if (requestDb.FingerPrintRequestSignature.Any(s => s.Approved == 1 || s.Approved == 2) ||
                    requestDb.MainType != (byte)MainRequestTypes.Normal || requestDb.RecordAddBy != fingerPrintRequest.RecordLastChangeBy)
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
            }

            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(fingerPrintRequest.EmployeeId, (int)RequestType.FingerPrintRequest, fingerPrintRequest.TrackCode))
            {
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }

            //Check request duplication
            var duplicatingFingerPrintRequest = CheckDuplicateFingerPrintRequest(fingerPrintRequest, employeeRequests);
            if (duplicatingFingerPrintRequest)
            {
                throw new CustomException(FingerPrintRequestRes.MsgEmployeeHaveOverlappedRequests);
            }
            //Check maximum
            int requestNumbersInMonth = CheckMaxNumberFingerPrintRequest(fingerPrintRequest, employeeRequests);
            // The limit counts other open requests in the period. Example: with a limit of 3 and 3
            // such requests, this request would be the fourth, so it is rejected. A limit of 0
            // rejects every request.
            if (requestNumbersInMonth >= requestMaxNumberInMonth)
            {
                throw new CustomException(FingerPrintRequestRes.MsgFingerPrintRequestMaxNumber);
            }
            return true;
        }

        /// <summary>
        /// A duplicate is another request of the same employee on the same calendar day with an
        /// equal RequestTime that is neither closed nor approved. When editing, the request itself
        /// is excluded by its id. The fingerprint type is not compared.
        /// </summary>
        private bool CheckDuplicateFingerPrintRequest(FingerPrintRequestDto model, List<FingerPrintRequestDto> employeeRequests)
        {
            return employeeRequests.Count(p => p.EmployeeId == model.EmployeeId &&
            !(model.FingerPrintRequestId != null && p.FingerPrintRequestId == model.FingerPrintRequestId) &&
                                                        (p.RequestDate.Date == model.RequestDate.Date && p.RequestTime == model.RequestTime) &&
                                                            !(p.Closed == true || p.DepartmentApproval == (byte)DepartmentApproval.Approved)
                                                        ) > 0;
        }
        /// <summary>
        /// Counts the employee's other open, unapproved requests of the same fingerprint type whose
        /// RequestDate falls in the current closing period. The period comes from the closing year
        /// and month in the repository, not from today's date.
        /// </summary>
        public int CheckMaxNumberFingerPrintRequest(FingerPrintRequestDto model, List<FingerPrintRequestDto> employeeRequests)
        {
            //Get Current year and month
            var year = _unitOfWork.WfCommenRepo.GetClosingYear();
            var month = _unitOfWork.WfCommenRepo.GetClosingMonth(year);
            // This value must be at least 1; 0 or a negative day makes the DateTime constructor
            // below throw ArgumentOutOfRangeException.
            var dayNum = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey
                                                (Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));

            // The period starts on day WFStartPeriodTransaction of the closing month and ends the
            // day before that day in the next month. Example: with day 21 and closing month 3, the
            // period runs from 21/3 to 20/4. A day number past the month's length is taken as
            // the month's last day.
            DateTime monthStartDate = new(year, month, Math.Min(dayNum, DateTime.DaysInMonth(year, month)));

            // AddMonths clamps to the shorter month. Example: a start on day 31 of month 1 moves
            // to day 28 of month 2 in a non-leap year, so the period ends on day 27 of month 2.
            DateTime monthEndDateTemp = monthStartDate.AddMonths(1);
            DateTime monthEndDate = monthEndDateTemp.AddDays(-1);

            // monthEndDate is at midnight, and RequestDate is compared including its time of day,
            // so on the last day only a request stamped exactly at midnight falls inside the
            // period.
            return employeeRequests.Count(p => (p.FingerPrintTypeCode == model.FingerPrintTypeCode) && (p.EmployeeId == model.EmployeeId)
                            && !(model.FingerPrintRequestId != null && p.FingerPrintRequestId == model.FingerPrintRequestId) &&
                            (p.RequestDate >= monthStartDate && p.RequestDate <= monthEndDate &&
                                                    !(p.Closed == true || p.DepartmentApproval == (byte)DepartmentApproval.Approved))
                            );
        }

        /// <summary>
        /// Fills Filebase64 on the given DTO and returns that same instance. The Azure path takes
        /// the id as a long, and the local path casts it to int.
        /// </summary>
        public async Task<FingerPrintRequestDto> GetAttachment(FingerPrintRequestDto fingerPrintReques, bool _isAzureWorked)
        {
            if (!string.IsNullOrEmpty(fingerPrintReques.FileName))
            {
                fingerPrintReques.Filebase64 = _isAzureWorked == true
                    ? await this.GetAttachmentAzure(fingerPrintReques.FingerPrintRequestId.GetValueOrDefault(), fingerPrintReques.FileName)
                    : this.GetAttachmentNotAzure((int)fingerPrintReques.FingerPrintRequestId.GetValueOrDefault(), fingerPrintReques.FileName);
            }
            return fingerPrintReques;
        }
        /// <summary>
        /// Reads the file from the request's Azure folder. The id is padded to seven digits, so 42
        /// becomes "0000042", and the request type is padded to three digits. Any failure,
        /// including a missing file, returns an empty string, so it looks the same as having no
        /// attachment.
        /// </summary>
        private async Task<string> GetAttachmentAzure(long FingerPrintRequestId, string FileName)
        {
            try
            {
                var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                var requestId = FingerPrintRequestId.ToString("0000000");

                AzureStorageManagement _serviceFilesStorageService = new AzureStorageManagement(AzureServicePlanEnum.Plan1,
                                                                                                                  workFlowFolder,
                                                                                                                  requestId,
                                                                                                                  ((int)RequestType.FingerPrintRequest)
                                                                                                                  .ToString("000"));
                byte[] byteFile = await _serviceFilesStorageService.ReadFile(FileName);
                return Convert.ToBase64String(byteFile, 0, byteFile.Length);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns an empty string when the file name resolves outside the request's folder, or
        /// when the storage read returns null.
        /// </summary>
        private string GetAttachmentNotAzure(int FingerPrintRequestId, string attachementFilePath)
        {
            var _serviceFilesStorageService = new LocalStorageManagement();

            var attachementFolder = _serviceFilesStorageService.GetWorkFlowPathAttachment(FingerPrintRequestId,
                                     RequestType.FingerPrintRequest);

            if (!IsWithinFolder(attachementFolder, attachementFilePath))
            {
                return string.Empty;
            }

            var attachementFile = Path.Combine(attachementFolder, attachementFilePath);

            byte[] bytes = _serviceFilesStorageService.ReadFile(attachementFile);

            string base64File = string.Empty; // for api one file to add 
            if (bytes != null)
            {
                base64File = Convert.ToBase64String(bytes, 0, bytes.Length);
            };

            return base64File;
        }

        /// <summary>
        /// Does nothing unless both a file name and base64 content are present.
        /// Convert.FromBase64String throws FormatException on invalid content.
        /// </summary>
        private async Task SaveAttachment(FingerPrintRequestDto model)
        {
            if (!string.IsNullOrEmpty(model.FileName) && !string.IsNullOrEmpty(model.Filebase64))
            {
                bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey
                    (Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                if (_isAzureWorked)
                {
                    var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var requestId = model.FingerPrintRequestId.GetValueOrDefault().ToString("0000000");

                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, 
                        workFlowFolder, requestId, ((int)RequestType.FingerPrintRequest).ToString("000"));
                    MemoryStream stream = new MemoryStream(Convert.FromBase64String(model.Filebase64));
                    // The request's Azure folder is emptied before the upload, so each request
                    // keeps at most the one file uploaded last.
                    await _azureStorageManagement.DeleteFolder();
                    await _azureStorageManagement.UploadFile(model.FileName, stream);
                }
                else
                {
                    LocalStorageManagement _serviceFilesStorageService = new LocalStorageManagement();
                    string AttachementFolder = _serviceFilesStorageService.GetWorkFlowPathAttachment(model.FingerPrintRequestId.GetValueOrDefault(), RequestType.FingerPrintRequest);
                    // File names that would resolve outside the request's folder, for example
                    // through "..", are rejected before anything is written.
                    if (!IsWithinFolder(AttachementFolder, model.FileName))
                    {
                        throw new CustomException("Invalid attachment file name.");
                    }
                    _serviceFilesStorageService.SaveFile(AttachementFolder, model.Filebase64, model.FileName);
                }
            }
        }
        /// <summary>
        /// Mirrors SaveAttachment when a request is deleted. On Azure the whole request folder is
        /// removed. Locally, only the named file is deleted, and only when it lies inside the
        /// folder and exists; otherwise nothing happens and no error is raised.
        /// </summary>
        private async Task RemoveAttachment(FingerPrintRequest entity)
        {
            var model = _mapper.Map<FingerPrintRequestDto>(entity);

            if (!string.IsNullOrEmpty(model.FileName))
            {
                bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey
                    (Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));

                if (_isAzureWorked)
                {
                    var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var requestId = model.FingerPrintRequestId.GetValueOrDefault().ToString("0000000");

                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1,
                        workFlowFolder, requestId, ((int)RequestType.FingerPrintRequest).ToString("000"));

                    await _azureStorageManagement.DeleteFolder();
                }
                else
                {
                    LocalStorageManagement _serviceFilesStorageService = new LocalStorageManagement();
                    var attachementFolder = _serviceFilesStorageService.GetWorkFlowPathAttachment(model.FingerPrintRequestId.GetValueOrDefault(),
                                                                                RequestType.FingerPrintRequest);
                    var attachementFile = Path.Combine(attachementFolder, model.FileName);

                    if (IsWithinFolder(attachementFolder, model.FileName) && File.Exists(attachementFile))
                    {
                        File.Delete(attachementFile);
                    }
                }
            }
        }    
        /// <summary>
        /// Resolves both paths to absolute form and checks, ignoring case, that the target starts
        /// with the folder plus a separator. The separator stops a folder such as /data/42 from
        /// matching /data/420/x. Example: folder /data/42 with "../43/x.pdf" resolves to
        /// /data/43/x.pdf and gives false. A rooted file name replaces the folder in Path.Combine
        /// and is rejected. An empty file name resolves to the folder itself, which lacks the
        /// trailing separator, and also gives false.
        /// </summary>
        private static bool IsWithinFolder(string folder, string fileName)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            var targetFull = Path.GetFullPath(Path.Combine(baseFull, fileName));
            var prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            return targetFull.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Renders the template for the request first and then hands the filled DTO to the
        /// one-argument overload that sends it.
        /// </summary>
        private void SendFirebaseNotification(FingerPrintRequestDto fingerPrintRequest,FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = this.GetNotificationTemplateForRequest(fingerPrintRequest, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }
        /// <summary>
        /// Unlike the mail template, the signatory here is the request's creator (RecordAddBy), not
        /// the acting user. The template is chosen by notification code and request type, and both
        /// the English and the Arabic bodies are rendered with the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(FingerPrintRequestDto fingerPrintRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(fingerPrintRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);

            var securityUser = _unitOfWork.SecurityUserRepo.GetById(fingerPrintRequest.RecordAddBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());

            var mobileNotificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode,
                                                                                                                firebaseNotification.RequestType);
            var mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(mobileNotificationTemplate);

            var templateFields = GetTemplateFields(fingerPrintRequest, firebaseNotification.MailingList, employee, securityUser, currentEmployee);

            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(templateFields);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(templateFields);

            return mobileNotificationTemplateDto;
        }
    }
}
