/*
 * Runs the promotion-request workflow: reading, listing, creating, editing, deleting and
 * cancelling requests, and notifying the people who must sign them. Add, Edit and CancelRequest
 * each map a DTO to a PromotionRequest entity, register it with the unit of work, and build its
 * signature chain from the workflow track through SavePromotionRequestSignatures. They then commit
 * once, after which mail and, for mobile-originated requests, a Firebase notification are sent
 * from the committed data. Validation (edit rights, track validity, the effect-date window and
 * duplicate effect dates) runs before any write in SavePromotionRequest. Every method shares the
 * injected unit of work, so LogData must be set on it before repository calls that write.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.FinancialRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories;
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.FinancialRequests.Resource;
using Models.Workflow.Resource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using Models.Workflow.BasicData.Dto;
using DAL.Workflow.Enums;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    /// <summary>
    /// Application service for promotion requests; the base class WFCommonRequestFunctions supplies
    /// the shared helpers used here, such as SendRequestMail, the one-argument
    /// SendFirebaseNotification, GetEmployeeByUserType, MapFromEmpDelegation, GetUserTypeName and
    /// LogData.
    /// </summary>
    public class PromotionRequestAppService: WFCommonRequestFunctions, IPromotionRequestAppService
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// Single unit of work used for every repository read and write in this class; one Commit
        /// per public write operation persists everything registered on it.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWfCommonAppService _wfCommonAppService;
        /// <summary>
        /// The unit of work and mapper go to the base class and are also kept in local fields, so
        /// base helpers and this class work against the same instances.
        /// </summary>
        public PromotionRequestAppService(IUnitOfWork unitOfWork,
                                IMapper mapper, IWfCommonAppService wfCommonAppService) : base(unitOfWork, mapper)

        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _wfCommonAppService = wfCommonAppService;
        }
        /// <summary>
        /// Cancel previous Request 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            // LogData is copied onto the unit of work before any write so the add and the cancel
            // flag below are logged with the caller's context.
            _unitOfWork.LogData = LogData;
            List<EmployeeDto> lstMailAddresses;
            List<int> userIdz;
            var request = _unitOfWork.PromotionRequestRepo.GetWithOutSigById(id);
            // A request that already has a cancellation tracked against it cannot be cancelled a
            // second time; that case fails the guard below.
            var requestIsCancled = _unitOfWork.PromotionRequestRepo.TrackCanceledExist(id);
            // Only the creator may cancel, and only while DepartmentApproval equals 1, MainType
            // equals 0 and no cancellation exists; every other case, including a missing id, ends
            // in the same NotExistException.
            if (request != null && request.DepartmentApproval == 1 && request.MainType == 0 && request.CreatedBy == actionBy && !requestIsCancled)
            {
                // The original is mapped to a DTO first so ResetCancelRequest can reuse its fields
                // for the cancellation record, and so IsFromMobile is read from the original
                // request.
                var originalRequestDto = _mapper.Map<PromotionRequestDto>(request);
                var entity = ResetCancelRequest(originalRequestDto, id, actionBy, actionDate);
                // The cancellation is a new request row; the original is only flagged as
                // cancelled, and the three writes plus the signatures go out in the single Commit
                // below.
                _unitOfWork.PromotionRequestRepo.Add(entity);
                _unitOfWork.PromotionRequestRepo.SetBaseRequestCanceled(id);
                // isAdd is true, so a full signature chain is always built for the cancellation;
                // the out lists give the mail recipients and the user ids to notify.
                SavePromotionRequestSignatures(entity, true, out lstMailAddresses, out userIdz);
                _unitOfWork.Commit();
                // The entity is mapped back after Commit so the mail and notification carry the
                // values of the saved cancellation record.
                var promotionRequestDto = _mapper.Map<PromotionRequestDto>(entity);
                SendMail(promotionRequestDto, actionBy, lstMailAddresses, EmailTemplateCodes.PromotionRequestCancelation);
                if (originalRequestDto.IsFromMobile)
                {
                    SendNotification(promotionRequestDto, lstMailAddresses, userIdz);
                }
            }
            else
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
        }

        /// <summary>
        /// send notification to user
        /// </summary>
        /// <param name="promotionRequestDto"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="userIdz"></param>
        public void SendNotification(PromotionRequestDto promotionRequestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            // A null PromotionRequestCode becomes 0 through GetValueOrDefault before the widening
            // cast to long.
            var SignatureId = _unitOfWork.PromotionRequestSignaturRepo.GetSignatureIdForNotificationFirstSign((long)promotionRequestDto.PromotionRequestCode.GetValueOrDefault());
            var notificationDate = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = Common.PromotionRequestTypeId,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (int)WfMobileNotificationTemplateCode.PromotionRequestCancelation,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = (long)promotionRequestDto.PromotionRequestCode.GetValueOrDefault(),
                    SignatureId = SignatureId,
                    RequestType = Common.PromotionRequestTypeId,
                    RequestStatus = (byte)RequestStatus.New
                }
            };
            // Resolves to the private two-argument overload below, which attaches the rendered
            // template before handing off to the base sender.
            SendFirebaseNotification(promotionRequestDto, notificationDate);
        }

        /// <summary>
        /// Reset Cancel Request 
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        /// <returns></returns>
        private PromotionRequest ResetCancelRequest(PromotionRequestDto dto, long id, int actionBy, DateTime actionDate)
        {
            // Clearing the code means the mapped entity carries no existing key, so Add inserts it
            // as a new row instead of touching the original.
            dto.PromotionRequestCode = null;
            dto.MainType = (byte)DAL.Workflow.MainTypes.Cancelation;
            dto.Closed = false;
            // Links the cancellation to the original request; the long id is cast to int, which in
            // an unchecked context keeps only the low 32 bits for ids above int.MaxValue.
            dto.CancelRequestNumber = (int)id;
            // The cancellation takes effect on the action date, with the Hijri form computed from
            // that same date.
            dto.EffectDate = actionDate;
            dto.EffectDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.CreatedBy = actionBy;
            // Both approval states restart as New, so the cancellation goes through its own
            // approvals from the beginning.
            dto.DepartmentApproval = (byte)DAL.Workflow.RequestStatus.New;
            dto.HRApproval = (byte)DAL.Workflow.RequestStatus.New;
            var entity = _mapper.Map<PromotionRequest>(dto);
            return entity;
        }

        /// <summary>
        /// Get all Data related to PromotionRequest Depending on search fields 
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public PagingResult<PromotionRequestDto> GetAll(RequestSearchDto search)
        {
            var requestSearchModel = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.PromotionRequestRepo.GetAll(requestSearchModel);
            // An empty page is reported as NotExistException, not as an empty result, so callers
            // must handle that exception for searches with no matches.
            if (result.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            else
            {
                var requestsDTO = _mapper.Map<PagingResult<PromotionRequestDto>>(result);
                // Each item costs two further repository calls, one for its cancellation track and
                // one for its signatures, so the work grows with the page size.
                requestsDTO.Items.ForEach(p =>
                {
                    p.TrackCanceledExist = _unitOfWork.PromotionRequestRepo.TrackCanceledExist
                    ((long)p.PromotionRequestCode.GetValueOrDefault());
                    // HaveAnyApproval is true when any signature has Approved equal to 1 or 2;
                    // Remove and ValidatePromotionRequest use the same test to block changes.
                    p.HaveAnyApproval = _unitOfWork.PromotionRequestSignaturRepo.GetPromotionRequestSignature((long)p.PromotionRequestCode.GetValueOrDefault()).Any(s => s.Approved == 1 || s.Approved == 2);
                    // IsEdit is only ever set to true here, for the searching user's own requests;
                    // other items keep whatever value the mapper produced.
                    if (p.CreatedBy == requestSearchModel.SrchUserId)
                    {
                        p.IsEdit = true;
                    }
                });
                return requestsDTO;
            }
        }

        /// <summary>
        /// Get Promotion Request By Id 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PromotionRequestDto GetById(long id)
        {
            var result = _unitOfWork.PromotionRequestRepo.GetById(id);
            if (result != null)
            {
                var entity = _mapper.Map<PromotionRequestDto>(result);
                return entity;
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// Get details of Promotion Request By Id 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PromotionRequestDto GetDetails(long id)
        {
            var result = _unitOfWork.PromotionRequestRepo.GetDetails(id);
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            else
            {
                // The employee's position, section, location and level before promotion are stored
                // as codes on the request, so their names are looked up separately here;
                // FirstOrDefault yields null when a code matches nothing.
                var oldLocation = _unitOfWork.WfCommenRepo.GetLocation
                    (result.OldLocationCode).FirstOrDefault();

                var oldLevel = _unitOfWork.WfCommenRepo.GetLevel
                 (result.OldLevelCode).FirstOrDefault();
                var currentPosition = _unitOfWork.WfCommenRepo.GetPosition
                    (result.CurrentPositionCode);
                var oldSection = _unitOfWork.WfCommenRepo.GetSection
                    (result.OldSectionCode);
                // Each name pair is chosen by CurrentLanguage: Arabic picks the Arabic name, any
                // other language picks the English one.
                var requestsDTO = new PromotionRequestDto()
                {

                    PromotionRequestCode = result.PromotionRequestCode,
                    EmployeeCode = result.EmployeeCode,
                    EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.EmployeesCodeNavgation.ArabicName
                    : result.EmployeesCodeNavgation.Name,
                    PromotionReasonName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.PromotionReasonsCodeNagation.Arabic_Name : result.PromotionReasonsCodeNagation.Name,
                    Comment = result.Comment,
                    IsOverloadBudgetTrack = result.TrackCodeNavgation.IsOverloadBudget,
                    CreatorName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.CreatorUserCodeNavgation.Arabic_Name : result.CreatorUserCodeNavgation.Name,
                    CreationDate = result.CreationDate,
                    CreationDateHijri = result.CreationDateHijri,
                    DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.DepartmentApprovalStatusCodeNavgation.RequestStatusName : result.DepartmentApprovalStatusCodeNavgation.RequestStatusNameEn,
                    HRApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.HRApprovalStatusCodeNavgation.RequestStatusName : result.HRApprovalStatusCodeNavgation.RequestStatusNameEn,
                    HRApprovalDate = result.HRApprovalDate,
                    HRApprovalDateHijri = result.HRApprovalDateHijri,
                    HRApprovalComment = result.HRApprovalComment,
                    HaveAnyApproval = result.PromotionRequestSignatureNavigation.Any(s => s.Approved == 1 || s.Approved == 2),
                    MainType = result.MainType,
                    CreatedBy = result.CreatedBy,
                    CostCenter = result.CostCenter,
                    LocationName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.LocationCodeNavgation.ArabicName : result.LocationCodeNavgation.Name,
                    OldLocationName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? oldLocation?.ArabicName : oldLocation?.Name,
                    SectionCode = result.SectionCode,
                    OldSectionCode = oldSection.SectionCode,
                    PositionCode = result.PositionCode,
                    CurrentPositionCode = currentPosition.PositionCode,

                    SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.SectionCodeNavgation.ArabicName : result.SectionCodeNavgation.Name,
                    OldSectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? oldSection?.ArabicName : oldSection?.Name,
                    PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.PositionCodeNavgation.ArabicName : result.PositionCodeNavgation.Name,
                    CurrentPositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? currentPosition?.ArabicName : currentPosition?.Name,
                    LevelName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? result.LevelCodeNavigationCodeNavgation.Arabic_Name : result.LevelCodeNavigationCodeNavgation.Name,
                    OldLevelName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? oldLevel.Arabic_Name : oldLevel.Name,
                    TrackIsOrdered = result.TrackCodeNavgation.IsOrdered,
                    MaximumSalary = currentPosition.MaximumSalary,
                    MinimumSalary = currentPosition.MinimumSalary,
                    PromotionRequestConditionNangation = GetPromotionPositionCondition(result.PromotionRequestCode),
                    PromotionRequestDetailNavigation = GetPromotionEmpSalaryDetails(result.PromotionRequestCode)
                };
                if (requestsDTO != null)
                {
                    return requestsDTO;
                }
            }
            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }
        /// <summary>
        /// Turns the stored salary lines into detail DTOs and marks each line whose amount changes.
        /// </summary>
        private List<PromotionRequestDetailDto> GetPromotionEmpSalaryDetails(int promotionRequestCode)
        {
            // Lines are filtered again by the request code after the repository call, so only rows
            // of this request are kept whatever the repository returns.
            return _unitOfWork.PromotionRequestRepo.GetEmpSalaryDetails(promotionRequestCode)
               .Where(p => p.PromotionRequestCode == promotionRequestCode)
               .Select(e =>
               new PromotionRequestDetailDto
               {
                   OldAmount = e.OldAmount,
                   NewAmount = e.NewAmount,
                   BandCode = e.BandCode,
                   BandName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? e.BasisCodeNavigation.Arabic_Name : e.BasisCodeNavigation.Name,
                   StatusColor = e.OldAmount == e.NewAmount ? "" : "red",
                   EffectAmountValue = e.NewAmount - e.OldAmount
               })
                      .ToList();
        }

        /// <summary>
        /// Get Promotion Request without signatures By Id 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PromotionRequestDto GetWithOutSigById(long id)
        {
            var result = _unitOfWork.PromotionRequestRepo.GetWithOutSigById(id);

            if (result != null)
            {
                return _mapper.Map<PromotionRequestDto>(result);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// Delete PromotionRequest related by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        /// <returns></returns>
        public int Remove(long id, int actionBy)
        {
            _unitOfWork.LogData = LogData;
            var targetEntity = _unitOfWork.PromotionRequestRepo.GetById(id);
            if (targetEntity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            // Any signature with Approved 1 or 2 blocks deletion, and so does a caller other than
            // the creator; both cases raise the same ConflictException.
            if (targetEntity.PromotionRequestSignatureNavigation.Any(s => s.Approved == 1 || s.Approved == 2) || targetEntity.CreatedBy != actionBy)
            {
                throw new ConflictException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }

            _unitOfWork.PromotionRequestRepo.Remove(targetEntity);
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// Save Promotion Requests 
        /// </summary>
        /// <param name="promotionRequest"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task SavePromotionRequest(PromotionRequestDto promotionRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;

            // Stays 0 until Add or Edit is chosen; it then holds the creator or modifier id that
            // SendMail uses as the signatory.
            var actionById = 0;

            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // A TrackCode of 0 means the caller chose no track, so the employee's default
                // promotion track is looked up.
                if (promotionRequest.TrackCode == 0)
                {
                    int trackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(promotionRequest.EmployeeCode, FinancialRequests.Common.PromotionRequestTypeId);
                    // A configuration flag decides whether the over-budget check may switch the
                    // request to the over-budget track.
                    var overloadBudget = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFPromotionCheckIsOverBudget)));

                    // Overload budget Section
                    int isVaildBudget = 0;
                    // The new salary is the sum of NewAmount over all detail lines, converted to
                    // double; for lines of 5000 and 1200 the position is checked against 6200.
                    var isOverloadBudget = _unitOfWork.WfCommenRepo.CheckPositionIsOverloadBudget(promotionRequest.PositionCode, Convert.ToDouble(promotionRequest.PromotionRequestDetailNavigation.Sum(p => p.NewAmount)), out isVaildBudget);
                    // The over-budget track replaces the default only when the configuration flag
                    // and the position check are both true.
                    if (overloadBudget && isOverloadBudget)
                    {
                        trackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackOverLoadBudget(promotionRequest.EmployeeCode, FinancialRequests.Common.PromotionRequestTypeId);
                    }



                    // Neither lookup may return 0; a zero track code ends the save with a
                    // CustomException before any validation.
                    promotionRequest.TrackCode = trackCode != 0 ? trackCode : throw new CustomException(WorkflowCommonRes.TrackCodeRequired);
                }

                // ValidatePromotionRequest returns true or throws, so the body below always runs
                // when no exception is raised.
                if (ValidatePromotionRequest(promotionRequest))
                {
                    // Hijri dates are derived only when the caller sent none, so values supplied
                    // by the caller are kept unchanged.
                    if (string.IsNullOrEmpty(promotionRequest.EffectDateHijri))
                    {
                        promotionRequest.EffectDateHijri = DateUtilities.ConvertDateToHijri(promotionRequest.EffectDate);
                    }

                    if (string.IsNullOrEmpty(promotionRequest.CreationDateHijri))
                    {
                        promotionRequest.CreationDateHijri = DateUtilities.ConvertDateToHijri(promotionRequest.CreationDate);
                    }

                    if (string.IsNullOrEmpty(promotionRequest.ModificationDateHijri))
                    {
                        // The modification date is converted only for existing requests; a null
                        // ModificationDate becomes DateTime's default value before conversion.
                        if (promotionRequest.PromotionRequestCode != null)
                        {
                            promotionRequest.ModificationDateHijri = DateUtilities.ConvertDateToHijri(promotionRequest.ModificationDate.GetValueOrDefault());
                        }
                    }

                    EmployeeInfo employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(promotionRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
                    var sectionDetails = _unitOfWork.WfCommenRepo.GetSectionByCode(promotionRequest.SectionCode);

                    // Department and division come from the new section; when that section is not
                    // found, the DTO keeps the values the caller sent.
                    if (sectionDetails != null)
                    {
                        promotionRequest.DepartmentCode = sectionDetails.DepartmentCode;
                        promotionRequest.DivisionCode = sectionDetails.DepartmentCodeNavigation.DivisionCode;
                    }


                    // The employee's current location, section, level, division, department and
                    // position are copied into the Old fields at every save, so an edit refreshes
                    // them from the employee's present data.
                    promotionRequest.OldLocationCode = employeeInfo.LocationCode.GetValueOrDefault();
                    promotionRequest.OldSectionCode = employeeInfo.SectionCode;
                    promotionRequest.OldLevelCode = employeeInfo.LevelCode.GetValueOrDefault();
                    promotionRequest.OldDivisionCode = employeeInfo.DivisionCode;
                    promotionRequest.OldDepartmentCode = employeeInfo.DepartmentCode;
                    promotionRequest.CurrentPositionCode = employeeInfo.PositionCode;

                    // A non-null request code means an update, attributed to ModifiedBy; a null
                    // code means a new request, attributed to CreatedBy.
                    if (promotionRequest.PromotionRequestCode != null)
                    {
                        actionById = promotionRequest.ModifiedBy.GetValueOrDefault();
                        lstMailAddresses = Edit(promotionRequest);
                    }
                    else
                    {
                        actionById = promotionRequest.CreatedBy;
                        lstMailAddresses = Add(promotionRequest);
                    }
                }
            }
            catch (Exception e)
            {
                throw new CustomException(e.Message.ToString());
            }
            // Runs only when the try finished without an exception, and uses the creation template
            // for both new and edited requests.
            SendMail(promotionRequest, actionById, lstMailAddresses, EmailTemplateCodes.PromotionRequestCreation);

        }

        /// <summary>
        /// Add Promotion Request 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private List<EmployeeDto> Add(PromotionRequestDto model)
        {
            var entity = _mapper.Map<PromotionRequestDto, PromotionRequest>(model);

            _unitOfWork.PromotionRequestRepo.Add(entity);
            List<EmployeeDto> lstMailAddresses;
            List<int> userIdz;
            // isAdd is true, so the full chain is built whatever the delete-signature
            // configuration says.
            SavePromotionRequestSignatures(entity, true, out lstMailAddresses, out userIdz);

            _unitOfWork.Commit();
            // The key exists only after Commit; copying it back lets the notification below and
            // SendMail in the caller use the real request id.
            model.PromotionRequestCode = entity.PromotionRequestCode;

            // Mobile-originated requests also notify their signers through Firebase, using the
            // creation-and-approval template and the user ids collected for the chain.
            if (model.IsFromMobile)
            {
                var SignatureId = _unitOfWork.PromotionRequestSignaturRepo.GetSignatureIdForNotificationFirstSign((long)model.PromotionRequestCode);
                var notificationDate = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = Common.PromotionRequestTypeId,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)WfMobileNotificationTemplateCode.PromotionRequestCreationAndApproval,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = (long)model.PromotionRequestCode,
                        SignatureId = SignatureId,
                        RequestType = Common.PromotionRequestTypeId,
                        RequestStatus = (byte)RequestStatus.New
                    }
                };
                SendFirebaseNotification(model, notificationDate);
            }

            return lstMailAddresses;

        }

        /// <summary>
        /// update Promotion Request 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private List<EmployeeDto> Edit(PromotionRequestDto model)
        {
            var entity = _mapper.Map<PromotionRequestDto, PromotionRequest>(model);
            _unitOfWork.PromotionRequestRepo.Edit(entity);
            List<EmployeeDto> lstMailAddresses;
            List<int> userIdz;
            // With isAdd false, a new chain is built only when the delete-signature configuration
            // flag is set; otherwise no signature rows are written and only the first signer is
            // returned for mail.
            SavePromotionRequestSignatures(entity, false, out lstMailAddresses, out userIdz);

            _unitOfWork.Commit();
            return lstMailAddresses;
        }

        /// <summary>
        /// Save PromotionRequest Signatures 
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isAdd"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="userIdz"></param>
        /// <returns></returns>
        public List<EmployeeDto> SavePromotionRequestSignatures(PromotionRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            // Configuration flag that lets an edit rebuild the signature chain; a new request or a
            // cancellation rebuilds it whatever the flag says.
            var configDeleteSigniture = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));

            lstMailAddresses = new List<EmployeeDto>();
            userIdz = new List<int>();
            int? toBeCreatedBy = entity.EmployeeCode;
            WfTrack track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);

            List<PromotionRequestSignature> requestSignatures = new List<PromotionRequestSignature>();

            var skipableSteps = 0;
            // The first signer is the lowest-numbered step whose user type is not CreatedBy; First
            // throws if the track has no such step.
            var trackDetail = track.WfTrackDetails.OrderBy(p => p.StepNumber)
                                                    .Where(p => p.UserTypeId != (short)UserTypes.CreatedBy)
                                                    .First();


            int? employeeTypeId = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId, "");
            EmployeeDto employeeByUserType = GetEmployeeByUserType(employeeTypeId, trackDetail.UserTypeId, trackDetail.UserId);

            // The first step must resolve to a real user; a null employee or UserId 0 stops the
            // save with a message naming that step's user type.
            if (employeeByUserType == null || employeeByUserType.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            // A delegation active on the request's creation date can replace the first signer; a
            // delegation found with UserId 0 is rejected the same way as a missing signer.
            var mapped = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.CreationDate, employeeByUserType.EmployeeCode, RequestType.PromotionRequest, toBeCreatedBy));
            if (mapped != null && mapped.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            // Only the first signer, or their delegate, is put on the mail list; later signers are
            // not mailed from here.
            lstMailAddresses.Add(mapped ?? employeeByUserType);
            if (isAdd || configDeleteSigniture)
            {
                var employeeBy = mapped?.UserId ?? employeeByUserType.UserId;
                // The first signer row uses the AutoRequest turn and keeps the track's own step
                // number.
                requestSignatures.Add(new PromotionRequestSignature
                {
                    UserCode = employeeBy,
                    StepNumber = trackDetail.StepNumber,
                    Turn = (int)UserTurn.AutoRequest,
                    Approved = (int)RequestStatus.New,
                    PromotionRequestCode = entity.PromotionRequestCode,
                    UserTypeCode = trackDetail.UserTypeId
                });


                // Later steps are taken in the order WfTrackDetails yields them, without a new
                // sort, and CreatedBy steps are left out as before.
                var NextSteps = track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (short)UserTypes.CreatedBy);

                foreach (var item in NextSteps)
                {
                    int? nextEmployeeTypeId = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, item.UserTypeId, item.UserId, "");
                    EmployeeDto employeeByUserType2 = GetEmployeeByUserType(nextEmployeeTypeId, item.UserTypeId, item.UserId);

                    
                    // A later step without a signer aborts the save unless the step is Skippable;
                    // each skipped step increases the offset applied to the steps after it.
                    if (employeeByUserType2 == null || employeeByUserType2.UserId == 0)
                    {
                        if (!item.Skippable)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(item.UserTypeId)));
                        }
                        else
                        {
                            skipableSteps = skipableSteps + 1;
                        }

                    }

                    // A signer that is null or has UserId 0 gets no signature row.
                    if (employeeByUserType2 != null && employeeByUserType2.UserId != 0)
                    {
                        // Step numbers move down by the number of skipped steps so far; with steps
                        // 1 to 4 and an unresolved skippable step 3, step 4 is stored as step 3.
                        requestSignatures.Add(new PromotionRequestSignature
                        {
                            UserCode = employeeByUserType2.UserId,
                            StepNumber = item.StepNumber - skipableSteps,
                            Approved = (int)RequestStatus.New,
                            Turn = (int)UserTurn.OthersApprovals,
                            PromotionRequestCode = entity.PromotionRequestCode,
                            UserTypeCode = item.UserTypeId
                        });
                    }
                }
            }

            // Signature rows are saved and user ids collected only when rows were built, so an
            // edit without the configuration flag leaves userIdz empty.
            if (requestSignatures.Any())
            {
                entity.PromotionRequestSignatureNavigation = requestSignatures;
                _unitOfWork.PromotionRequestRepo.SaveRequestSignatures(entity);
                // For an ordered track, WhereIf narrows the ids to signers of step 1; Distinct
                // keeps one entry per user when a user signs more than one step.
                userIdz = requestSignatures
                    .WhereIf(track.IsOrdered, p => p.StepNumber == 1)
                    .Select(x => x.UserCode)
                    .Distinct()
                    .ToList();
            }

            return lstMailAddresses;
        }

        /// <summary>
        /// Check if there are Duplicated Request 
        /// </summary>
        /// <param name="model"></param>
        /// <param name="employeeRequests"></param>
        /// <returns></returns>

        private bool CheckDuplicatePromotionRequest(PromotionRequestDto model, List<PromotionRequestDto> employeeRequests)
        {
            // Closed requests and those with DepartmentApproval equal to 2 are not counted, and
            // only the date part of EffectDate is compared, so different times on the same day
            // still conflict.
            return employeeRequests.Count(p => p.EmployeeCode == model.EmployeeCode
            && (p.PromotionRequestCode != model.PromotionRequestCode || model.PromotionRequestCode == null)
            && p.EffectDate.Date == model.EffectDate.Date
            && p.Closed != true && p.DepartmentApproval != 2) > 0;
        }

        /// <summary>
        /// Validate that this Request is in authorized Dates
        /// [DateAdded - RequestDate] should be between [SubmitBeforRequestDate - SubmitAfterRequestDate]
        /// </summary>
        /// <param name="requestDate"></param>
        /// <param name="dateAdded"></param>
        /// <param name="requestTypeId"></param>
        /// <returns></returns>
        public bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded, int requestTypeId)
        {
            var RequestType = _unitOfWork.WfCommenRepo.GetRequestType(requestTypeId);
            if (RequestType.SubmitBeforRequestDate != null && RequestType.SubmitBeforRequestDate > 0)
            {
                int submitBefor = (int)RequestType.SubmitBeforRequestDate;
                // The before-limit fails when the request date plus the limit is still earlier
                // than the date added; with a 5-day limit, a request for day 1 added on day 10
                // fails because day 6 is earlier than day 10.
                if (requestDate.AddDays(submitBefor) < dateAdded)
                    return false;
            }
            if (RequestType.SubmitAfterRequestDate != null && RequestType.SubmitAfterRequestDate > 0)
            {
                int submitAfter = (int)RequestType.SubmitAfterRequestDate;
                // The after-limit fails when the date added plus the limit is still earlier than
                // the request date; with a 30-day limit, a request for day 40 added on day 1 fails
                // because day 31 is earlier than day 40.
                if (dateAdded.AddDays(submitAfter) < requestDate)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Get Email Template Data depending on PromotionRequestDto Data, EmailTemplate Code and signatory Code 
        /// </summary>
        /// <param name="promotionRequest"></param>
        /// <param name="emailTemplateCodes"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="userCode"></param>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForRequest(PromotionRequestDto promotionRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(promotionRequest.EmployeeCode,
                                                        ApplicationContext.AppConfiguration.CurrentLanguage);
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            // A security user without an employee code gives 0 here; GetTemplateFields then falls
            // back to the security user's own names when no employee is found.
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());

            var emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate
                                                ((int)emailTemplateCodes,
                                                    employee.LevelCode.GetValueOrDefault(), null);

            var template = _mapper.Map<EmailTemplateDto>(emailTemplate);
            var templateFields = GetTemplateFields(lstMailAddresses, employee, securityUser, currentEmployee);

            // Fills the template body from the fields built by GetTemplateFields.
            template.Body = template.Body.RazorParse(templateFields);

            // An append code adds the employee's Arabic or English name to the subject after a
            // space; any other code value appends an empty string after that space.
            if (template.SubjectAppendCode != null)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)template.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeName:
                        subjectAppend = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnglishName:
                        subjectAppend = employee.English_Name;
                        break;
                }
                template.Subject = template.Subject + " " + subjectAppend;
            }
            return template;
        }

        /// <summary>
        /// Get Template Fields
        /// </summary>
        /// <param name="lstMailAddresses"></param>
        /// <param name="employee"></param>
        /// <param name="securityUser"></param>
        /// <param name="currentEmployee"></param>
        /// <returns></returns>
        private static PromotionRequestFields GetTemplateFields(List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string receiverUserNameAr;
            string receiverUserNameEn;
            // More than one recipient gets the fixed group wording in each language, exactly one
            // gets that person's names, and an empty list gives empty names.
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

            var templateFields = new PromotionRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn
            };
            return templateFields;
        }

        /// <summary>
        /// Send mail for this Request 
        /// </summary>
        /// <param name="promotionRequest"></param>
        /// <param name="actionBy"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="emailTemplateCodes"></param>
        private void SendMail(PromotionRequestDto promotionRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            var sendCommonMailDto = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForRequest(promotionRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = (long)promotionRequest.PromotionRequestCode.GetValueOrDefault(),
                TrackCode = promotionRequest.TrackCode,
                RequestTypeId = Common.PromotionRequestTypeId
            };
            SendRequestMail(sendCommonMailDto);
        }

        /// <summary>
        /// Check if This Request Data is Valid
        /// </summary>
        /// <param name="promotionRequest"></param>
        /// <returns></returns>
        public bool ValidatePromotionRequest(PromotionRequestDto promotionRequest)
        {
            if (promotionRequest.PromotionRequestCode != null)
            {
                // Editing is refused once any signer has acted, for a record whose MainType is not
                // Request, or when the modifier is not the creator.
                var requestData = _unitOfWork.PromotionRequestRepo.GetById(Convert.ToInt64(promotionRequest.PromotionRequestCode));
                if (requestData.PromotionRequestSignatureNavigation.Any(s => s.Approved == 1 || s.Approved == 2) ||
                    requestData.MainType != (byte)MainTypes.Request ||
                    requestData.CreatedBy != promotionRequest.ModifiedBy)
                {
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }
            // The chosen track must be valid for this employee and the promotion request type,
            // which also covers a track filled in by SavePromotionRequest.
            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(
                promotionRequest.EmployeeCode,
                FinancialRequests.Common.PromotionRequestTypeId, promotionRequest.TrackCode))
            {
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }
            var employeePromotionData = _unitOfWork.PromotionRequestRepo.GetEmployeePromotionRequests(promotionRequest.EmployeeCode);
            // The employee's existing requests are mapped to DTOs so the duplicate test can
            // compare them with the incoming DTO.
            var employeeRequests = _mapper.Map<List<PromotionRequestDto>>(employeePromotionData);

            CheckPromotionRequestDay(promotionRequest);

            if (CheckDuplicatePromotionRequest(promotionRequest, employeeRequests))
            {
                throw new ConflictException(PromotionRequestRes.MsgEmployeeHaveOverlappedRequests);
            }
            return true;
        }
        /// <summary>
        /// Applies the submission window to the effect date against today's date; users with the
        /// super promotion permission are exempt from it.
        /// </summary>
        private void CheckPromotionRequestDay(PromotionRequestDto promotionRequest)
        {
            if (!_unitOfWork.WfCommenRepo.CheckAuthorization(promotionRequest.CreatedBy, Common.SuperPromotionPermission))
            {
                // Both dates are reduced to their date part, so the check works in whole days.
                var EffectDateValidation = RequestDateIsValid(promotionRequest.EffectDate.Date, DateTime.Now.Date, Common.PromotionRequestTypeId);
                if (!EffectDateValidation)
                {
                    throw new DependencyException(ValidationMessageRes.MsgRequestDateNotValid);
                }
            }
        }

        /// <summary>
        /// Lists the position conditions stored on a request as DTOs, each marked as selected
        /// because it was saved with the request.
        /// </summary>
        private List<PromotionRequestConditionDto>
           GetPromotionPositionCondition(int promotionRequestCode)
        {
            List<PromotionRequestConditionDto> requestPromotionPositionCondition = new List<PromotionRequestConditionDto>();
            foreach (PromotionRequestCondition itemCondtion in
                _unitOfWork.PromotionRequestRepo.GetPromotionRequestConditions(promotionRequestCode))
            {
                requestPromotionPositionCondition.Add(new PromotionRequestConditionDto
                {
                    IsSelected = true,
                    PositionConditionCode = itemCondtion.PositionConditionCode,
                    ConditionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.English ? itemCondtion.PositionConditionCodeNavgation.ConditionCodeNavgation.Name : itemCondtion.PositionConditionCodeNavgation.ConditionCodeNavgation.Arabic_Name,
                    IsMandatory = itemCondtion.PositionConditionCodeNavgation.IsMandatory,
                    PromotionRequestCode = itemCondtion.PromotionRequestCode,
                    ConditionCategoryCode = itemCondtion.PositionConditionCodeNavgation.ConditionCodeNavgation.ConditioncategoryCode
                });
            }
            return requestPromotionPositionCondition;
        }

        /// <summary>
        /// send notification to signatory user by firebase
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="firebaseNotification"></param>
        private void SendFirebaseNotification(PromotionRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// Get mobile notification template for this Request 
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="firebaseNotification"></param>
        /// <returns></returns>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(PromotionRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode,
                                                        ApplicationContext.AppConfiguration.CurrentLanguage);
            // The signatory shown here is the request's creator, unlike mail, which shows the
            // acting user.
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(requestDto.CreatedBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());

            var mobileNotification = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            var mobileNotificationDto = _mapper.Map<MobileNotificationTemplateDto>(mobileNotification);
            // The mailing list decides the recipient wording, using the same rule as mail.
            var templateFields = GetTemplateFields(firebaseNotification.MailingList, employee, securityUser, currentEmployee);

            mobileNotificationDto.Body = mobileNotificationDto.Body.RazorParse(templateFields);
            mobileNotificationDto.Arabic_Body = mobileNotificationDto.Arabic_Body.RazorParse(templateFields);

            return mobileNotificationDto;
        }

        /// <summary> 
        ///  Get PromotionRequestEmployeeData depending on employeeCode
        /// </summary>
        /// <param name="employeeCode"></param>
        /// <returns></returns>
        public PromotionRequestEmployeeDataDto GetPromotionRequestEmployeeData(int employeeCode)
        {
            var promotionRequestDto = new PromotionRequestEmployeeDataDto();
            var employeeInfoForPromotionRequest = _unitOfWork.EmployeeRepo.
                  GetEmployeeInfoForPromotionRequest(employeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            promotionRequestDto.Name = employeeInfoForPromotionRequest.Name;
            promotionRequestDto.EmployeeCode = employeeInfoForPromotionRequest.EmployeeCode;
            promotionRequestDto.LevelCode = employeeInfoForPromotionRequest.LevelCode;
            promotionRequestDto.LevelName = employeeInfoForPromotionRequest.LevelName;
            promotionRequestDto.SectionCode = employeeInfoForPromotionRequest.SectionCode;
            promotionRequestDto.SectionName = employeeInfoForPromotionRequest.SectionName;
            promotionRequestDto.PositionCode = employeeInfoForPromotionRequest.PositionCode;
            promotionRequestDto.PositionName = employeeInfoForPromotionRequest.PositionName;
            promotionRequestDto.LocationCode = employeeInfoForPromotionRequest.LocationCode;
            promotionRequestDto.LocationName = employeeInfoForPromotionRequest.LocationName;
            promotionRequestDto.PromotionPenaltyCategoryDto =
                  GetPromotionPenalty(employeeCode);
            promotionRequestDto.SalaryItemDto =
                    GetEmpSalaryDetails(employeeInfoForPromotionRequest.EmployeeCode);

            return promotionRequestDto;
        }

        /// <summary>
        /// Get PromotionPenalty by employeeCode
        /// </summary>
        /// <param name="employeeCode"></param>
        /// <returns></returns>
        public List<PromotionPenaltyCategoryDto> GetPromotionPenalty(int? employeeCode)
        {
            List<PromotionPenaltyCategoryDto> promotionPenaltyCategoryDto = new List<PromotionPenaltyCategoryDto>();
            var ConfigCalculatePenalitesCount = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFCalculatePenalitesCountForCategory)));
            // The window starts the configured number of months before now; with 12, only
            // penalties dated after that point count, and with 0 only penalties dated after the
            // current moment count.
            var date = DateTime.Now.AddMonths(-ConfigCalculatePenalitesCount);
            foreach (var item in _unitOfWork.WfCommenRepo.GetPenaltyCategories())
            {
                int PenaltyCategoryCode = item.PenaltyCategoryCode;
                // The penalty list and all penalties are fetched again for each category, and each
                // category's count is then filtered in memory by code, employee and date.
                List<short> penaltyCodeList = _unitOfWork.WfCommenRepo.GetPenaltiesList().Where(p => p.PenaltyCategoryCode == PenaltyCategoryCode).Select(p => p.PenaltyCode).ToList();
                var PenaltiesCount = _unitOfWork.WfCommenRepo.GetPenalties().Count(p => penaltyCodeList.Contains(p.PenaltyCode.Value)
                                                                              && p.EmployeeCode == employeeCode
                                                                              && p.Date > date);
                promotionPenaltyCategoryDto.Add(new PromotionPenaltyCategoryDto
                {
                    PenaltyCategoryName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? item.Arabic_Name : item.Name,
                    PenaltyCategoryCode = item.PenaltyCategoryCode,
                    PenaltiesCount = PenaltiesCount
                });
            }
            return promotionPenaltyCategoryDto;
        }
        /// <summary>
        /// Get Employee Salary Details
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        public List<SalaryItemDto> GetEmpSalaryDetails(int employeeId)
        {
            return _unitOfWork.EmployeeRepo
              .GetEmployeeSalaryDetails(employeeId,
              ApplicationContext.AppConfiguration.CurrentLanguage)
              .Select(e =>
              new SalaryItemDto
              {
                  BandCode = e.BandCode,
                  ItemValue = e.Amount,
                  NewItemValue = e.Amount,
                  ItemName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? e.BasisNameAr : e.BasisNameEn
              })
              .ToList();
        }
    }
}
