/*
 * Handles penalty workflow requests: creating, editing, cancelling, deleting, listing and reading
 * them through the unit of work. It builds each request's approval signature chain from its track,
 * then sends mail and, for mobile requests, a Firebase push. SavePenaltyRequest resolves the
 * track, validates, fills Hijri dates and counts earlier penalties before handing off to Add or
 * Edit. CancelRequest instead inserts a new cancel-type request that points back to the original.
 * Every write path sets LogData first, saves signatures through SavePenaltyRequestSignatures and
 * calls Commit before any mail or push is built, so the request code read back from the entity is
 * available to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow.AppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Resource;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using ConfigApplicationContext = DAL.Workflow.ApplicationContext.AppConfiguration;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Helpers such as SendRequestMail, SendFirebaseNotification, GetEmployeeByUserType,
    /// MapFromEmpDelegation, GetUserTypeName and LogData are not defined in this class and are
    /// called unqualified, so they come from WFCommonRequestFunctions.
    /// </summary>
    public class PenaltyRequestAppService : WFCommonRequestFunctions, IPenaltyRequestAppService
    {
        #region Fields

        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        #endregion Fields

        /// <summary>
        /// The same unit of work and mapper are handed to the base class, so the inherited helpers
        /// and this class work against one unit of work.
        /// </summary>
        public PenaltyRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        #region Public Methods

        #region Delete Request

        /// <summary>
        /// Cancelling leaves the original request in place apart from SetBaseRequestCanceled and
        /// adds a second request of the Canceled main type that refers back to it. Only the creator
        /// may cancel, and only an original request (MainType 0) whose DepartmentApproval is 1 and
        /// that has not been cancelled before.
        /// </summary>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            // LogData is set before any repository call so the unit of work holds the caller's log
            // data when the changes below are committed.
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.PenaltyRequestRepo.GetWithOutSigById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            //we Check track code creation cancel to not cancel again

            var trackCodeExist = _unitOfWork.PenaltyRequestRepo.TrackCanceledExist(id);

            // Each failed rule gives the same not-exist error as a missing request. Example:
            // creator 7 cancelling request 42 with DepartmentApproval 1, MainType 0 and no cancel
            // track passes; a different user, or a second cancel by user 7, is rejected.
            if (entity.DepartmentApproval != 1 || entity.MainType != 0 || (entity.CreatedBy != actionBy || trackCodeExist))
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // The entity is mapped into a new DTO, so ResetCancelRequest changes that copy while
            // the loaded entity keeps its own values.
            var dto = _mapper.Map<PenaltyRequestDto>(entity);
            //Insert Request Cancelation

            var cancelledEntity =
                ResetCancelRequest(dto, id, actionBy, actionDate);

            // Both the new cancel row and the flag on the original stay pending until the Commit
            // below.
            _unitOfWork.PenaltyRequestRepo.Add(cancelledEntity);
            _unitOfWork.PenaltyRequestRepo.SetBaseRequestCanceled(id);
            // isAdd is true, so a full signature chain is always built for the cancel request
            // whatever the config flag says. The out lists feed the mail and the push.
            SavePenaltyRequestSignatures(cancelledEntity, true, out var lstMailAddresses, out var userIdz);

            // Commit runs before the cancel entity is mapped back, so the DTO sent by mail and
            // push carries the code read from the saved entity.
            _unitOfWork.Commit();
            var cancelledDto = _mapper.Map<PenaltyRequestDto>(cancelledEntity);
            // actionBy is the canceller and becomes the signatory on the cancellation mail.
            SendMail(cancelledDto, actionBy, lstMailAddresses, EmailTemplateCodes.NotificationForCancelationWFPenalty);

            // IsFromMobile is copied over from the original request by the mapping chain, so a
            // push goes out only when the original came from mobile.
            if (cancelledDto.IsFromMobile)
            {
                SendNotification(cancelledDto, lstMailAddresses, userIdz);
            }
        }

        /// <summary>
        /// Sends a cancellation push with Pending status to the users in userIdz. The signature id
        /// comes from the first-sign lookup for the request.
        /// </summary>
        public void SendNotification(PenaltyRequestDto penaltyRequestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            // GetValueOrDefault turns a missing request code into 0 for the lookup.
            var signatureId = _unitOfWork.PenaltyRequestSignaturesRepo.GetSignatureIdForNotificationFirstSign(penaltyRequestDto.PenaltyRequestCode.GetValueOrDefault());
            var firebaseNotificationCommenDto = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (int)RequestType.Penalty,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (int)MobileNotificationTemplateCode.NotificationForCancelationWFPenalty,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = penaltyRequestDto.PenaltyRequestCode.GetValueOrDefault(),
                    SignatureId = signatureId,
                    RequestType = (int)RequestType.Penalty,
                    RequestStatus = (int)RequestStatus.Pending
                }
            };

            SendFirebaseNotification(penaltyRequestDto, firebaseNotificationCommenDto);
        }

        /// <summary>
        /// Turns the copied DTO into a new request. Clearing PenaltyRequestCode makes the mapped
        /// entity a fresh row. CancelRequestNumber links it to the original, the creation date and
        /// its Hijri form take the action date, the canceller becomes creator, and
        /// DepartmentApproval is reset to 0.
        /// </summary>
        private PenaltyRequest ResetCancelRequest(PenaltyRequestDto dto, long id, int actionBy, DateTime actionDate)
        {
            dto.PenaltyRequestCode = null;
            dto.MainType = (byte) RequestMainType.Canceled;
            dto.Closed = false;
            dto.CancelRequestNumber = (int) id;
            dto.CreationDate = actionDate;
            dto.CreationDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.CreatedBy = actionBy;
            dto.DepartmentApproval = 0;

            return _mapper.Map<PenaltyRequest>(dto);
        }

        #endregion

        /// <summary>
        /// Get All PenaltyRequests
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public PagingResult<PenaltyRequestDto> GetAll(RequestSearchDto search)
        {
            // The search DTO is mapped into the repository's search model. An empty page is
            // reported as a not-exist error instead of being returned empty.
            var entities = _unitOfWork.PenaltyRequestRepo.GetAll(_mapper.Map<RequestSearchModel>(search));
            if (entities.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var dto = _mapper.Map<PagingResult<PenaltyRequestDto>>(entities);

            // Each row triggers two more repository queries. HaveAnyApproval is true if any
            // signature is Accepted or Rejected. IsEdit is set only when the row's creator is the
            // searching user and otherwise keeps the DTO's default.
            dto.Items.ForEach(p =>
            {
                p.HaveAnyApproval = _unitOfWork.PenaltyRequestSignaturesRepo.GetPenaltyRequestSignature(p.PenaltyRequestCode.GetValueOrDefault()).Any(s => s.Approved == (int)ApprovalStatus.Accepted || s.Approved == (int)ApprovalStatus.Rejected);
                p.TrackCanceledExist = _unitOfWork.PenaltyRequestRepo.TrackCanceledExist(p.PenaltyRequestCode.GetValueOrDefault());
                if (p.CreatedBy == search.SrchUserId)
                {
                    p.IsEdit = true;
                }
            });

            return dto;
        }

        /// <summary>
        /// Get PenaltyRequest By Code
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PenaltyRequestDto GetById(long id)
        {
            // Same not-exist rule as the other readers. UpdateDiscount then fills in discount
            // values that are missing on the stored request.
            var entity = _unitOfWork.PenaltyRequestRepo.GetById(id);

            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var penaltyRequestDto = _mapper.Map<PenaltyRequestDto>(entity);

            UpdateDiscount(penaltyRequestDto);
            return penaltyRequestDto;
        }

        /// <summary>
        /// Get PenaltyRequest By Code
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PenaltyRequestDto GetDetails(long id)
        {
            // Unlike GetById, the DTO is built field by field. Every name is taken in Arabic or
            // English according to the current configured language.
            var penaltyRequestDto = new PenaltyRequestDto();
            var entity = _unitOfWork.PenaltyRequestRepo.GetDetails(id);

            if (entity != null)
            {
                // Position, section and department are looked up separately and read with ?., so a
                // missing lookup gives a null name. The employee, penalty, creator, status and
                // track navigations are read directly.
                var position = _unitOfWork.WfCommenRepo.GetPositionByCode(entity.EmployeesCodeNavigation.PositionCode);
                var section = _unitOfWork.WfCommenRepo.GetSection(entity.EmployeesCodeNavigation.SectionCode);
                var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(entity.EmployeesCodeNavigation.DepartmentCode);

                penaltyRequestDto = new PenaltyRequestDto
                {
                    EmployeeCode = entity.EmployeeCode,
                    EmployeeName =
                        ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                            ? entity.EmployeesCodeNavigation.ArabicName
                            : entity.EmployeesCodeNavigation.Name,
                    PositionName =
                        ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                            ? position?.ArabicName
                            : position?.Name,
                    SectionName =
                        ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                            ? section?.ArabicName
                            : section?.Name,
                    DepartmentName = ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                        ? department?.ArabicName
                        : department?.Name,
                    PenaltyDate = entity.PenaltyDate,
                    PenaltyDateHijri = entity.PenaltyDateHijri,
                    HaveAnyApproval = entity.WFPenaltyRequestSignature.Any(s => s.Approved == (int)ApprovalStatus.Accepted || s.Approved == (int)ApprovalStatus.Rejected),
                    PenaltyName = ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                        ? entity.PenaltiesListNavigation.Arabic_Name
                        : entity.PenaltiesListNavigation.Name,
                    CreatedBy = entity.CreatedBy,
                    MainType = entity.MainType,
                    CreationDate = entity.CreationDate,
                    Comment = entity.Comment,
                    CreatorName = ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                        ? entity.CreatorUserNavigation.Arabic_Name
                        : entity.CreatorUserNavigation.Name,
                    DepartmentApprovalName = ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                        ? entity.DepartmentApprovalStatusNavigation.RequestStatusName
                        : entity.DepartmentApprovalStatusNavigation.RequestStatusNameEn,
                    HRApprovalName = ConfigApplicationContext.CurrentLanguage == Languages.Arabic
                        ? entity.HRApprovalStatusNavigation.RequestStatusName
                        : entity.HRApprovalStatusNavigation.RequestStatusNameEn,
                    HRApprovalDate = entity.HRApprovalDate,
                    HRApprovalDateHijri = entity.HRApprovalDateHijri,
                    HRApprovalComment = entity.HRApprovalComment,
                    PenaltyCode = entity.PenaltyCode,
                    PenaltyRepeat = entity.PenaltyRepeat,
                    DiscountByDay = entity.DiscountByDay,
                    DiscountByValue = entity.DiscountByValue,
                    MovePenaltyToNextMonth = entity.MovePenaltyToNextMonth,
                    DiscountByDayNextMonth = entity.DiscountByDayNextMonth,
                    DiscountByValueNextMonth = entity.DiscountByValueNextMonth,
                    TrackIsOrdered = entity.TrackCodeNavigation.IsOrdered,
                    TrackCode = entity.TrackCode
                };
                UpdateDiscount(penaltyRequestDto);
            }
            // The filled DTO is returned only when the entity was found; otherwise the method ends
            // in the not-exist error.
            if (entity != null)
            {
                return penaltyRequestDto;
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// update Penalty Discount
        /// </summary>
        /// <param name="request"></param>
        private void UpdateDiscount(PenaltyRequestDto request)
        {
            // Runs only when both discounts are null, so values already stored are kept. A
            // positive fixed AmountValue from the penalty list wins as a value discount. Otherwise
            // PenaltyRepeat picks a day discount: 1, 2 and 3 map to Amount1 to Amount3, and any
            // other value maps to Amount4. Example: AmountValue 0, repeat 2 and Amount2 1.5 give
            // DiscountByDay 1.5 and DiscountByValue null.
            if (request.DiscountByDay == null && request.DiscountByValue == null)
            {
                var list = _unitOfWork.WfCommenRepo.GetPenaltiesList();
                // SingleOrDefault throws if two list entries share the penalty code.
                var item = list.SingleOrDefault(p => p.PenaltyCode == request.PenaltyCode);

                // A null or zero AmountValue falls through to the repeat-based day table.
                if (item.AmountValue != null && item.AmountValue > 0)
                {
                    request.DiscountByValue = (decimal?)item.AmountValue;
                    request.DiscountByDay = null;
                    return;
                }

                request.DiscountByValue = null;

                switch (request.PenaltyRepeat)
                {
                    case 1:
                        request.DiscountByDay = (decimal?)item.Amount1;
                        return;
                    case 2:
                        request.DiscountByDay = (decimal?)item.Amount2;
                        return;
                    case 3:
                        request.DiscountByDay = (decimal?)item.Amount3;
                        return;
                    default:
                        request.DiscountByDay = (decimal?)item.Amount4;
                        return;
                }
            }
        }

        /// <summary>
        /// Get PenaltyRequest By Code
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PenaltyRequestDto GetWithOutSigById(long id)
        {
            // Maps the result of the repository's GetWithOutSigById call, or throws the not-exist
            // error when nothing is found.
            var request = _unitOfWork.PenaltyRequestRepo.GetWithOutSigById(id);
            if (request != null)
            {
                return _mapper.Map<PenaltyRequestDto>(request);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// Remove PenaltyRequest
        /// </summary>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        /// <returns></returns>
        public int Remove(long id, int actionBy)
        {
            // The creator can delete a request only while no signature is Accepted or Rejected.
            // Whatever Commit returns is passed back to the caller.
            _unitOfWork.LogData = LogData;

            var entity = _unitOfWork.PenaltyRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            if (entity.WFPenaltyRequestSignature.Any(s => s.Approved == (int)ApprovalStatus.Accepted || s.Approved == (int)ApprovalStatus.Rejected)
                || entity.CreatedBy != actionBy)
            {
                throw new CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }

            _unitOfWork.PenaltyRequestRepo.Remove(entity);
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// Save PenaltyRequest
        /// </summary>
        /// <param name="penaltyRequest"></param>
        /// <param name="id"></param>
        public void SavePenaltyRequest(PenaltyRequestDto penaltyRequest, long id = 0)
        {
            // A request with a PenaltyRequestCode is treated as an edit and one without it as an
            // add. Any failure before the mail is rethrown as a CustomException. The mail is sent
            // only after a successful commit.
            _unitOfWork.LogData = LogData;

            var actionByUserId = 0;
            var lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // A TrackCode of 0 means no track was chosen, so the employee's penalty track is
                // looked up. If that lookup also returns 0, the throw expression inside the
                // conditional raises TrackCodeRequired.
                if (penaltyRequest.TrackCode == 0)
                {
                    //get employee track
                    var employeeTrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(penaltyRequest.EmployeeCode, (int)RequestType.Penalty);
                    penaltyRequest.TrackCode = employeeTrackCode == 0
                        ? throw new CustomException(WorkflowCommonRes.TrackCodeRequired)
                        : employeeTrackCode;
                }

                // ValidatePenaltyRequest either returns true or throws, and it is evaluated first.
                // The creation Hijri date is therefore filled in only after validation passes, and
                // only when it is empty.
                if (ValidatePenaltyRequest(penaltyRequest) && string.IsNullOrEmpty(penaltyRequest.CreationDateHijri))
                {
                    penaltyRequest.CreationDateHijri =
                        DateUtilities.ConvertDateToHijri(penaltyRequest.CreationDate);
                }

                if (string.IsNullOrEmpty(penaltyRequest.PenaltyDateHijri))
                {
                    penaltyRequest.PenaltyDateHijri =
                        DateUtilities.ConvertDateToHijri(penaltyRequest.PenaltyDate);
                }

                #region Compute Penalty repeat

                // The config value is a number of months. Convert.ToInt32 throws on a non-numeric
                // value, and the catch below rewraps that error.
                var repeatDuration = _unitOfWork.ConfigParametersRepo
                    .GetConfigParameterValueByKey(Convert
                        .ToString(ConfigParametersKeys.WFPenaltyRepeatDuration));

                // The window runs from PenaltyDate minus that many months up to PenaltyDate, both
                // ends included.
                var fromDate = penaltyRequest.PenaltyDate.AddMonths(Convert.ToInt32(repeatDuration) * -1);
                // The repeat is the number of department-accepted requests in the window for the
                // same employee and penalty code, plus one. Example: a 6-month setting with two
                // such requests in the window gives repeat 3, which UpdateDiscount maps to
                // Amount3.
                penaltyRequest.PenaltyRepeat = _unitOfWork.PenaltyRequestRepo.GetAll()
                    .Where(p => p.DepartmentApproval == (int)ApprovalStatus.Accepted)
                    .Where(p => p.PenaltyDate >= fromDate && p.PenaltyDate <= penaltyRequest.PenaltyDate)
                    .Where(p => p.PenaltyCode == penaltyRequest.PenaltyCode)
                    .WhereIf(penaltyRequest.PenaltyRequestCode.HasValue, p => p.PenaltyRequestCode != penaltyRequest.PenaltyRequestCode)
                    .Where(p => p.EmployeeCode == penaltyRequest.EmployeeCode).Count() + 1;

                #endregion

                // The actor is ModifiedBy for edits (0 when null) and CreatedBy for adds. It
                // becomes the signatory on the mail.
                if (penaltyRequest.PenaltyRequestCode.HasValue) //Edit Request
                {
                    actionByUserId = penaltyRequest.ModifiedBy.GetValueOrDefault();
                    lstMailAddresses = Edit(penaltyRequest);
                }
                else //Add request
                {
                    actionByUserId = penaltyRequest.CreatedBy;
                    lstMailAddresses = Add(penaltyRequest);
                }
            }
            catch (Exception e)
            {
                // Every failure, including the CustomExceptions raised by validation and signature
                // building, reaches the caller as a CustomException carrying only the message.
                throw new CustomException(e.Message);
            }

            // Adds and edits share the AddWFPenaltyRequest template. For adds, the request code
            // was written back onto the DTO inside Add.
            SendMail(penaltyRequest, actionByUserId, lstMailAddresses, EmailTemplateCodes.AddWFPenaltyRequest);
        }

        /// <summary>
        /// Maps, adds, builds the full signature chain and commits. The request code is then copied
        /// back onto the caller's DTO so SavePenaltyRequest's mail and the push below can use it.
        /// </summary>
        private List<EmployeeDto> Add(PenaltyRequestDto model)
        {
            //map
            var entity = _mapper.Map<PenaltyRequest>(model);

            _unitOfWork.PenaltyRequestRepo.Add(entity);
            SavePenaltyRequestSignatures(entity, true, out var lstMailAddresses, out var userIdz);
            _unitOfWork.Commit();

            model.PenaltyRequestCode = entity.PenaltyRequestCode;

            // The first-sign signature id is looked up after Commit, once the signatures have been
            // saved.
            if (model.IsFromMobile)
            {
                var signatureId = _unitOfWork.PenaltyRequestSignaturesRepo.GetSignatureIdForNotificationFirstSign(model.PenaltyRequestCode.GetValueOrDefault());
                var firebaseNotificationCommenDto = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (int)RequestType.Penalty,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)MobileNotificationTemplateCode.AddWFPenaltyRequest,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.PenaltyRequestCode.GetValueOrDefault(),
                        SignatureId = signatureId,
                        RequestType = (int)RequestType.Penalty,
                        RequestStatus = (int)RequestStatus.Pending
                    }
                };

                SendFirebaseNotification(model, firebaseNotificationCommenDto);
            }

            return lstMailAddresses;
        }

        /// <summary>
        /// isAdd is false, so signatures are rebuilt only when the
        /// WFDeleteSignatureAndAddInRequestModified config flag is true. Either way the first-step
        /// recipient is returned for mailing. Edits send no push.
        /// </summary>
        private List<EmployeeDto> Edit(PenaltyRequestDto model)
        {
            //map
            var entity = _mapper.Map<PenaltyRequest>(model);

            _unitOfWork.PenaltyRequestRepo.Edit(entity);

            SavePenaltyRequestSignatures(entity, false, out var lstMailAddresses, out var userIdz);

            _unitOfWork.Commit();

            return lstMailAddresses;
        }

        /// <summary>
        /// Send Mail
        /// </summary>
        /// <param name="penaltyRequest"></param>
        /// <param name="actionBy"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="emailTemplateCodes"></param>
        private void SendMail(PenaltyRequestDto penaltyRequest, int actionBy,
            List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            // RequestId falls back to 0 when the DTO has no request code.
            var mailSendingModel = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForRequest(penaltyRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = penaltyRequest.PenaltyRequestCode.GetValueOrDefault(),
                TrackCode = penaltyRequest.TrackCode,
                RequestTypeId = (int)RequestType.Penalty
            };
            SendRequestMail(mailSendingModel);
        }

        /// <summary>
        /// Get Email Template For Request
        /// </summary>
        /// <param name="penaltyRequest">penaltyRequest</param>
        /// <param name="emailTemplateCodes">Email Template Codes</param>
        /// <param name="lstMailAddresses">list mail Addresses</param>
        /// <param name="userCode">userCode</param>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForRequest(PenaltyRequestDto penaltyRequest,
            EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            //get the employee who is signing the request
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(penaltyRequest.EmployeeCode,
                ConfigApplicationContext.CurrentLanguage);
            // userCode is a security-user id. That user's employee record, fetched through
            // GetValueOrDefault (0 when the user has none), supplies the signatory name when it
            // exists; otherwise GetTemplateFields falls back to the security user's own names.
            var signatoryInfo = _unitOfWork.SecurityUserRepo.GetById(userCode);
            var signatoryEmployee = _unitOfWork.EmployeeRepo.GetById(signatoryInfo.EmployeeCode.GetValueOrDefault());
            //Map
            var templateEntity =
                _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes,
                    employee.LevelCode.GetValueOrDefault());
            // The template is chosen by template code and the requesting employee's level, then
            // its body is rendered with RazorParse using the request fields.
            var templateDto = _mapper.Map<EmailTemplateDto>(templateEntity);
            var requestFields = GetTemplateFields(penaltyRequest, lstMailAddresses, employee, signatoryInfo, signatoryEmployee);
            templateDto.Body = templateDto.Body.RazorParse(requestFields);
            // Without a SubjectAppendCode the subject is used as stored.
            if (templateDto.SubjectAppendCode == null)
            {
                return templateDto;
            }

            var subjectAppendContent = string.Empty;
            // Only the two name items add content. Any other code appends an empty string, which
            // leaves the subject with a trailing space.
            switch ((SubjectAppendItems)templateDto.SubjectAppendCode)
            {
                case SubjectAppendItems.EmployeeArabicName:
                    subjectAppendContent = employee.Arabic_Name;
                    break;
                case SubjectAppendItems.EmployeeEnglishName:
                    subjectAppendContent = employee.English_Name;
                    break;
            }

            templateDto.Subject = templateDto.Subject + " " + subjectAppendContent;
            return templateDto;
        }

        /// <summary>
        /// Builds the fields that the mail and push templates render. The signatory name prefers
        /// the linked employee record and falls back to the security user. The penalty date is
        /// formatted as yyyy-MM-dd.
        /// </summary>
        private static PenaltyRequestFields GetTemplateFields(PenaltyRequestDto penaltyRequest, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string receiverUserNameAr;
            string receiverUserNameEn;

            // With more than one recipient, fixed Arabic and English group labels are used. With
            // exactly one, that recipient's names are used. With none, both labels are empty.
            if (lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                receiverUserNameAr = string.Empty;
                receiverUserNameEn = string.Empty;
            }

            var requestFields = new PenaltyRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PenaltyDate = penaltyRequest.PenaltyDate.ToString("yyyy-MM-dd"),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,

                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn
            };
            return requestFields;
        }

        /// <summary>
        /// The returned list is the same one set through the out parameter, and callers here read
        /// only the out values. The config flag decides whether an edit rebuilds the signatures.
        /// Track details of the Employee user type are ignored throughout.
        /// </summary>
        private List<EmployeeDto> SavePenaltyRequestSignatures(PenaltyRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            var applySignatureChanges = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));

            lstMailAddresses = new List<EmployeeDto>();
            var requestEmployeeCode = entity.EmployeeCode;

            userIdz = new List<int>();
            var track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            var signatures = new List<PenaltyRequestSignature>();

            var skippedCount = 0;

            // The first signing step is the non-Employee detail with the lowest StepNumber. First
            // throws if the track has no such detail.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)UserType.Employee).OrderBy(p => p.StepNumber).First();
            int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, trackDetail.UserTypeId,
                trackDetail.UserId, "");

            // The first step must resolve to a person with a user id. Unlike later steps, it can
            // never be skipped.
            var firstStepEmployee = GetEmployeeByUserType(employeeType, trackDetail.UserTypeId,
                trackDetail.UserId);

            if (firstStepEmployee == null || firstStepEmployee.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }


            // A delegation of the first-step employee that is active on the request's creation
            // date replaces that employee, both as first signer and as mail recipient.
            var delegateEmployee = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.CreationDate,
                firstStepEmployee.EmployeeCode, DAL.Workflow.RequestType.WFPenaltyRequest, requestEmployeeCode));

            // A null delegate means no delegation. A delegate found without a user id is an error.
            if (delegateEmployee != null && delegateEmployee.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            //add first step in mailing list
            lstMailAddresses.Add(delegateEmployee ?? firstStepEmployee);

            // Signatures are built for every add, and for an edit only when the flag is on.
            // Otherwise nothing is saved and userIdz stays empty. The mailing list holds only the
            // first-step person or delegate in both cases.
            if (isAdd || applySignatureChanges)
            {
                //add employee to first level of track with usercode = request employee code
                var firstTrackSignatureUserId = delegateEmployee != null
                    ? delegateEmployee.UserId
                    : firstStepEmployee.UserId;

                // The first signer gets Turn 0 and keeps the track's own step number. Later
                // signers get BlackTurn.
                signatures.Add(new PenaltyRequestSignature()
                {
                    UserCode = firstTrackSignatureUserId,
                    StepNumber = trackDetail.StepNumber,
                    Turn = 0,
                    Approved = (int)ApprovalStatus.NotApproved,
                    PenaltyRequestCode = entity.PenaltyRequestCode,
                    UserTypeCode = trackDetail.UserTypeId
                });


                // Each later step is resolved through its user type. Skipped steps pull the step
                // numbers after them down. Example: steps 1 to 4 with step 3 unresolved but
                // skippable store step 4 as 3.
                foreach (var wfTrackDetail in track.WfTrackDetails.Where(p =>
                    p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)UserType.Employee))
                {
                    int? empType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, wfTrackDetail.UserTypeId, wfTrackDetail.UserId, "");
                    var empOtherStep = GetEmployeeByUserType(empType, wfTrackDetail.UserTypeId, wfTrackDetail.UserId);
                    if (empOtherStep == null || empOtherStep.UserId == 0)
                    {
                        // An unresolved step that is not Skippable aborts the whole save before
                        // Commit.
                        if (!wfTrackDetail.Skippable)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(wfTrackDetail.UserTypeId)));
                        }

                        skippedCount++;
                    }

                    if (empOtherStep != null && empOtherStep.UserId != 0)
                    {
                        signatures.Add(new PenaltyRequestSignature()
                        {
                            UserCode = empOtherStep.UserId,
                            StepNumber = wfTrackDetail.StepNumber - skippedCount,
                            Approved = (int)ApprovalStatus.NotApproved,
                            Turn = (int)TurnStatus.BlackTurn,
                            PenaltyRequestCode = entity.PenaltyRequestCode,
                            UserTypeCode = wfTrackDetail.UserTypeId
                        });
                    }
                }
            }

            // On an ordered track only the signers at step 1 are notified; otherwise every signer
            // is. Duplicate user ids are removed.
            if (signatures.Any())
            {
                entity.WFPenaltyRequestSignature = signatures;
                _unitOfWork.PenaltyRequestRepo.SaveRequestSignatures(entity);
                userIdz = signatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserCode).Distinct().ToList();
            }

            return lstMailAddresses;

        }

        /// <summary>
        /// Returns true or throws. When editing, the stored request must have no Accepted or
        /// Rejected signature, must be of the Request main type, and must have been created by the
        /// editor given in ModifiedBy. A null PenaltyRequestCode compares false, so new requests
        /// skip this check.
        /// </summary>
        public bool ValidatePenaltyRequest(PenaltyRequestDto penaltyRequest)
        {
            if (penaltyRequest.PenaltyRequestCode > 0)
            {
                var request = _unitOfWork.PenaltyRequestRepo.GetById(Convert.ToInt64(penaltyRequest.PenaltyRequestCode));
                if (request.WFPenaltyRequestSignature.Any(s => s.Approved == (int)ApprovalStatus.Accepted || s.Approved == (int)ApprovalStatus.Rejected)
                    || request.MainType != (int)RequestMainType.Request || request.CreatedBy != penaltyRequest.ModifiedBy)
                {
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }

            // Users without the WF_WillCreateRequestInPast permission must pass the request date
            // rule, which compares the penalty date with today's date.
            if (!_unitOfWork.WfCommenRepo.CheckAuthorization(penaltyRequest.CreatedBy, (int)AppScreens.WF_WillCreateRequestInPast))
            {
                if (!_unitOfWork.WfCommenRepo.RequestDateIsValid(penaltyRequest.PenaltyDate.Date, DateTime.Now.Date, (int)RequestType.Penalty))
                {
                    throw new CustomException(WorkflowCommonRes.MsgRequestDateNotValid);
                }
            }

            //Track code Setting
            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(penaltyRequest.EmployeeCode,
                (int)RequestType.Penalty, penaltyRequest.TrackCode))
            {
                // Reached when the track, possibly resolved in SavePenaltyRequest, is not valid
                // for this employee and the penalty request type.
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }

            // Single throws if the penalty code is missing from the list or appears more than
            // once.
            var penalty = _unitOfWork.WfCommenRepo.GetPenaltiesList().Single(p => p.PenaltyCode == penaltyRequest.PenaltyCode);
            var penaltyListDto = _mapper.Map<PenaltiesListDto>(penalty);
            var employeeRequests = _unitOfWork.PenaltyRequestRepo.GetEmployeePenaltyRequests(penaltyRequest.EmployeeCode);
            var requests = _mapper.Map<List<PenaltyRequestDto>>(employeeRequests);

            if (CheckDuplicatepenaltyRequest(penaltyRequest, requests))
            {
                throw new CustomException(PenaltyRequestRes.MsgEmployeeHaveOverlappedRequests);
            }

            return true;
        }

        /// <summary>
        /// A clash is another request by the same employee on the same calendar day that is not
        /// closed, not department-rejected and still NotApproved by HR. The request itself is
        /// excluded when editing. Example: a pending request on that day blocks; an HR-approved one
        /// does not.
        /// </summary>
        private bool CheckDuplicatepenaltyRequest(PenaltyRequestDto model, List<PenaltyRequestDto> employeeRequests)
        {
            return employeeRequests.Count(p =>
                p.EmployeeCode == model.EmployeeCode && (model.PenaltyRequestCode == null || p.PenaltyRequestCode != model.PenaltyRequestCode) && p.PenaltyDate.Date == model.PenaltyDate.Date && p.Closed != true && p.DepartmentApproval != (int)ApprovalStatus.Rejected &&
                p.HRApproval == (int)ApprovalStatus.NotApproved) > 0;
        }

        private void SendFirebaseNotification(PenaltyRequestDto penaltyRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            // The template is filled in first, then the base overload sends the completed payload.
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(penaltyRequest, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(PenaltyRequestDto penaltyRequest,
            FirebaseNotificationCommenDto firebaseNotification)
        {
            //get the employee who is signing the request

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(penaltyRequest.EmployeeCode,
                ConfigApplicationContext.CurrentLanguage);
            // The signatory is the request's CreatedBy, which for a cancellation is the canceller
            // set in ResetCancelRequest.
            var signatoryInfo = _unitOfWork.SecurityUserRepo.GetById(penaltyRequest.CreatedBy);
            var signatoryEmployee = _unitOfWork.EmployeeRepo.GetById(signatoryInfo.EmployeeCode.GetValueOrDefault());

            //Map
            var templateEntity =
                _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(templateEntity);

            // The recipient label comes from the payload's MailingList. Both the English and
            // Arabic bodies are rendered with the same fields.
            var requestFields = GetTemplateFields(penaltyRequest, firebaseNotification.MailingList, employee, signatoryInfo, signatoryEmployee);
            mobileTemplateDto.Body = mobileTemplateDto.Body.RazorParse(requestFields);
            mobileTemplateDto.Arabic_Body = mobileTemplateDto.Arabic_Body.RazorParse(requestFields);

            return mobileTemplateDto;
        }

        #endregion Public Methods
    }
}
