/*
 * Handles requests for compensation for work on a day of rest: listing, reading, creating,
 * editing, deleting and cancelling them, and notifying approvers. A save runs in a fixed order. It
 * resolves the track, copies factor settings from the chosen allowance type and validates edit
 * rights, overlap, track, payroll period and day off. It then adds or edits the entity, builds its
 * signature chain from the track, commits through the unit of work and finally emails the first
 * approvers. Cancelling an approved request adds a new cancellation-type request that points back
 * at the original and goes through the same signature and mail steps. Email and push bodies are
 * rendered from templates filled by one shared field builder.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.BasicData.Dto;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using Models.Workflow;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices.AttendanceRequests;
using Models.Workflow.Resource;
using Models.Workflow.AttendanceRequests.Resource;
using BLL.Workflow.Helper;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Inherits the shared request helpers used below, such as GetEmployeeByUserType,
    /// MapFromEmpDelegation, SendRequestMail and SendFirebaseNotification, along with the LogData
    /// value this class hands to the unit of work before each write.
    /// </summary>
    public class CompensationDayOfRequestAppService : WFCommonRequestFunctions, ICompensationDayOfRequestAppService, ILogData, ISendMailData
    {
        /// <summary>
        /// These are kept here as well as passed to the base constructor, so this class and the
        /// inherited helpers work on the same mapper and unit of work instances.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public CompensationDayOfRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        /// <summary>
        /// Maps the search DTO to the repository model, pages the results, then enriches every row
        /// with cancellation, approval and edit flags.
        /// </summary>
        public PagingResult<CompensationRequestForADayOfRestDto> GetAll(RequestSearchDto search)
        {
            var models = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.CompensationDayOfRequestRepo.GetAll(models);
            // A search that matches nothing is reported as a not-exist exception rather than
            // returned as an empty page, so callers must expect an exception here.
            if (result.Count==0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var compensationRequestsDto = _mapper.Map<PagingResult<CompensationRequestForADayOfRestDto>>(result);
            // Each row costs two more repository calls: one checks whether a cancellation already
            // exists for it, and one loads its signatures. A request counts as acted on when any
            // signature has Approved 1 or 2, the same test that Remove and the edit validation
            // use.
            compensationRequestsDto.Items.ForEach(p =>
            {
                p.TrackCanceledExist = _unitOfWork.CompensationDayOfRequestRepo.TrackCanceledExist(p.CompensationRequestForADayOfRestId.GetValueOrDefault());
                p.HaveAnyApproval = _unitOfWork.CompensationDayOfRequestSignatureRepo.GetCompensationRequestsSignatures(p.CompensationRequestForADayOfRestId.GetValueOrDefault())
                   .Any(s => s.Approved == 1 || s.Approved == 2);
                // IsEdit is only switched on for rows created by the searching user; other rows
                // keep whatever value the mapper produced.
                if (p.RecordAddBy == models.SrchUserId)
                    p.IsEdit = true;
            });
            return compensationRequestsDto;
        }
        /// <summary>
        /// Builds the detail DTO by hand instead of through the mapper. It resolves the cost
        /// center, allowance type, factor types, position, section and department by separate
        /// lookups, and picks one name of each pair according to the current language.
        /// </summary>
        public CompensationRequestForADayOfRestDto GetDetails(long id)
        {
            var compensationDayOfRequest = _unitOfWork.CompensationDayOfRequestRepo.GetDetails(id);
            if (compensationDayOfRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var costCenter = _unitOfWork.WfCommenRepo.GetCostCenterById(compensationDayOfRequest.CostCenter);
            var allowanceType = Helper.LookupResources.GetAllowanceType().Where(p => p.LookupCode == compensationDayOfRequest.AllowanceType).FirstOrDefault();
            var factorType = _unitOfWork.WfCommenRepo.GetFactorTypeById(compensationDayOfRequest.FactorTypeCode);
            var Position = _unitOfWork.WfCommenRepo.GetPositionByCode(compensationDayOfRequest.EmployeeCodeNavigation.PositionCode);
            var Section = _unitOfWork.WfCommenRepo.GetSection(compensationDayOfRequest.EmployeeCodeNavigation.SectionCode);
            var Department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(compensationDayOfRequest.EmployeeCodeNavigation.DepartmentCode);
            // Starts as an empty FactorType, so when the request has no balance factor type the
            // balance name fields below come out null instead of failing. When a code exists, it
            // is narrowed with Convert.ToInt16 for the lookup.
            FactorType BalanceFactorType = new FactorType();
            if (compensationDayOfRequest.BalanceFactorTypeCode != null)
                BalanceFactorType = _unitOfWork.WfCommenRepo.GetFactorTypeById(Convert.ToInt16(compensationDayOfRequest.BalanceFactorTypeCode));
            var IsEnLang = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.English;
            var compensationRequestDtoResult = new CompensationRequestForADayOfRestDto
            {

                EmployeeCode = compensationDayOfRequest.EmployeeCode,
                EmployeeName = IsEnLang ? compensationDayOfRequest.EmployeeCodeNavigation.ArabicName : compensationDayOfRequest.EmployeeCodeNavigation.Name,
                PositionName = (ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.English ? Position?.ArabicName : Position?.Name),
                SectionName = (ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.English ? Section?.ArabicName : Section?.Name),
                DepartmentName = (ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.English ? Department?.ArabicName : Department?.Name),

                AddByName = IsEnLang
                            ? compensationDayOfRequest.CreatedByNavigation.Arabic_Name
                            : compensationDayOfRequest.CreatedByNavigation.Name,
                DepartmentApprovalName = IsEnLang
                            ? compensationDayOfRequest.WfRequestStatus.RequestStatusName
                            : compensationDayOfRequest.WfRequestStatus.RequestStatusNameEn,
                HaveAnyApproval = compensationDayOfRequest.CompensationRequestForADayOfRestSignatures
                   .Any(s => s.Approved == 1 || s.Approved == 2),

                RequestDate = compensationDayOfRequest.RequestDate,
                RequestDateHijri = compensationDayOfRequest.RequestDateHijri,
                CompensationAllowanceTypeCode = compensationDayOfRequest.CompensationAllowanceTypeCode,
                AllowanceType = compensationDayOfRequest.AllowanceType,

                CompensationAllowanceTypeName = IsEnLang
                            ? compensationDayOfRequest.CompensationAllowanceTypeCodeNavigation.Arabic_Name
                            : compensationDayOfRequest.CompensationAllowanceTypeCodeNavigation.Name,
                AllowanceTypeName = allowanceType?.LookupName,

                BalanceFactor = compensationDayOfRequest.BalanceFactor,
                Factor = compensationDayOfRequest.Factor,
                FactorTypeCode = compensationDayOfRequest.FactorTypeCode,
                FactorTypeName = !IsEnLang ? factorType?.Name : factorType?.Arabic_Name,
                BalanceFactorTypeCode = compensationDayOfRequest.BalanceFactorTypeCode,
                BalanceFactorTypeName = !IsEnLang ? BalanceFactorType?.Name : BalanceFactorType?.Arabic_Name,

                CostCenter = compensationDayOfRequest.CostCenter,
                CostCenterName = !IsEnLang ? costCenter?.LookupName : costCenter?.LookupNameAr,
                FinalApprovalDate = compensationDayOfRequest.FinalApprovalDate,
                RequestReason = compensationDayOfRequest.RequestReason,
                RecordAddDate = compensationDayOfRequest.RecordAddDate,
                HRApprovalComment = compensationDayOfRequest.HRApprovalComment,
                MainType = compensationDayOfRequest.MainType,
                RecordAddBy = compensationDayOfRequest.RecordAddBy

            };
            return compensationRequestDtoResult;
        }
        /// <summary>
        /// Uses the repository's GetById, whose result carries the signature collection that Remove
        /// inspects; GetWithOutSigById below is the loader that CancelRequest uses.
        /// </summary>
        public CompensationRequestForADayOfRestDto GetById(long id)
        {
            var entity = _unitOfWork.CompensationDayOfRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            return _mapper.Map<CompensationRequestForADayOfRestDto>(entity);
        }
        /// <summary>
        /// Same not-exist rule as GetById, with the null test written the other way round.
        /// </summary>
        public CompensationRequestForADayOfRestDto GetWithOutSigById(long id)
        {
            var entity = _unitOfWork.CompensationDayOfRequestRepo.GetWithOutSigById(id);
            if (entity != null)
                return _mapper.Map<CompensationRequestForADayOfRestDto>(entity);
            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }
        /// <summary>
        /// Deletes a request only while no approver has acted on it (no signature with Approved 1
        /// or 2) and only for the user who created it. Either failure gives the same cannot-delete
        /// message; on success the value returned by Commit is passed back.
        /// </summary>
        public int Remove(long id, int actionBy)
        {
            // LogData is placed on the unit of work before anything is committed, so it is present
            // when Commit runs.
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.CompensationDayOfRequestRepo.GetById(id);
            if (entity== null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            if (entity.CompensationRequestForADayOfRestSignatures.Any(s => s.Approved == 1 || s.Approved == 2)
                || entity.RecordAddBy != actionBy)
            {
                throw new CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }
            _unitOfWork.CompensationDayOfRequestRepo.Remove(entity);
            return _unitOfWork.Commit();
        }
        /// <summary>
        /// Creates the request when CompensationRequestForADayOfRestId is null and edits it
        /// otherwise. Any exception inside the try, including validation errors and track lookup
        /// failures, is rethrown as a CustomException carrying only the message text.
        /// </summary>
        public async Task SaveCompensationDayOfRequest(CompensationRequestForADayOfRestDto compensationRequestForADayOfRest, long id = 0)
        {
            _unitOfWork.LogData = LogData;
            // On add this becomes the creator and on edit it becomes RecordLastChangeBy; SendMail
            // later uses it to pick the security user whose name signs the email.
            int actionBy = 0;
            var lstMailAddresses = new List<EmployeeDto>();
            try
            {

                // A zero TrackCode is replaced by the employee's configured track for this request
                // type. When that lookup also yields 0, the throw expression inside the
                // conditional aborts the save.
                if (compensationRequestForADayOfRest.TrackCode == 0)
                    compensationRequestForADayOfRest.TrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(compensationRequestForADayOfRest.EmployeeCode, (int)RequestType.CompensationDayOfRequest) is int trackCode && trackCode != 0 ? trackCode : throw new CustomException(WorkflowCommonRes.TrackCodeRequired);
                // Runs before validation, so the overlap check and the later mapping see the
                // factor values of the chosen allowance type rather than whatever the client sent.
                SetcompensationAllowanceTypeRelatedProp(compensationRequestForADayOfRest);
                // The validator either returns true or throws, so every save that gets past it
                // reaches Add or Edit.
                if (ValidateCompensationRequestForADayOfRest(compensationRequestForADayOfRest))
                {
                    // Hijri dates are filled only when the client left them empty, by converting
                    // the Gregorian request date and add date.
                    if (string.IsNullOrEmpty(compensationRequestForADayOfRest.RequestDateHijri))
                        compensationRequestForADayOfRest.RequestDateHijri = DateUtilities.ConvertDateToHijri(
                            compensationRequestForADayOfRest.RequestDate);
                    if (string.IsNullOrEmpty(compensationRequestForADayOfRest.AddDateHijri))
                        compensationRequestForADayOfRest.AddDateHijri = DateUtilities.ConvertDateToHijri(
                            compensationRequestForADayOfRest.RecordAddDate);


                    if (compensationRequestForADayOfRest.CompensationRequestForADayOfRestId != null)
                    {
                        actionBy = Convert.ToInt32(compensationRequestForADayOfRest.RecordLastChangeBy);
                        lstMailAddresses = Edit(compensationRequestForADayOfRest);
                    }
                    else
                    {
                        actionBy = compensationRequestForADayOfRest.RecordAddBy;
                        lstMailAddresses = Add(compensationRequestForADayOfRest);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CustomException(ex.Message.ToString());
            }
            // Mail goes out after the try block, so a failure here is not rewrapped. It is only
            // reached once Add or Edit has committed, because any earlier error has already
            // thrown.
            SendMail(compensationRequestForADayOfRest, actionBy, lstMailAddresses, EmailTemplateCodes.SendCompensationRequestTemplateCode);
        }

        /// <summary>
        /// Overwrites FactorTypeCode, Factor and AllowanceType from the allowance type row on every
        /// save. Balance factor fields are copied only for the other-allowance type; for any other
        /// type they keep whatever the DTO already holds.
        /// </summary>
        private void SetcompensationAllowanceTypeRelatedProp(CompensationRequestForADayOfRestDto compensationRequestForADayOfRest)
        {
            var compensationAllowanceType = _unitOfWork.CompensationAllowanceTypeRepo.GetById(compensationRequestForADayOfRest.CompensationAllowanceTypeCode);
            compensationRequestForADayOfRest.FactorTypeCode = Convert.ToByte(compensationAllowanceType.FactorTypeCode);
            compensationRequestForADayOfRest.Factor = compensationAllowanceType.Factor;
            compensationRequestForADayOfRest.AllowanceType = compensationAllowanceType.AllowanceType;
            if (compensationRequestForADayOfRest.AllowanceType == (byte)RepositoryLookups.OtherAllowanceType)
            {
                compensationRequestForADayOfRest.BalanceFactor = compensationAllowanceType.BalanceFactor;
                compensationRequestForADayOfRest.BalanceFactorTypeCode = Convert.ToByte(compensationAllowanceType.BalanceFactorTypeCode);
            }
        }
        /// <summary>
        /// Enforced only for allowance types whose vacation type is 1. The WFCheckDayOffDependOn
        /// parameter chooses the source: attendance (with the period start day passed along), the
        /// start-period transaction check, or the vacation setting, which accepts any date. Any
        /// other parameter value leaves IsDayOff false and so rejects the request.
        /// </summary>
        private void CheckRequestDateIsDayOff(CompensationRequestForADayOfRestDto compensationRequestForADayOfRest,int startDay)
        {
            {
                if (_unitOfWork.CompensationAllowanceTypeRepo.GetCompensationAllowanceTypeVacationType(compensationRequestForADayOfRest.CompensationAllowanceTypeCode) == 1)
                {
                    var checkDayOffOn = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(DAL.Workflow.ConfigParametersKeys.WFCheckDayOffDependOn)));
                    var IsDayOff = false;
                    if (checkDayOffOn == (int)RepositoryLookups.Attendance)
                    {
                        IsDayOff = _unitOfWork.EmployeeRepo.CheckDayOffAttendance(compensationRequestForADayOfRest.EmployeeCode, compensationRequestForADayOfRest.RequestDate, startDay);
                    }
                    else if (checkDayOffOn == (int)RepositoryLookups.StartPeriodTransaction)
                    {
                        IsDayOff = _unitOfWork.EmployeeRepo.CheckDayOff(compensationRequestForADayOfRest.EmployeeCode, compensationRequestForADayOfRest.RequestDate);
                    }
                    else if (checkDayOffOn == (int)RepositoryLookups.Vacation)
                    {
                        IsDayOff = true;
                    }
                    if (!IsDayOff)
                        throw new CustomException(CompensationForADayOfRestRequestRes.MsgCompensationRequestDateNotDayOff);
                }
            }
        }

        /// <summary>
        /// Validates a save and also fills derived fields on the DTO: RequesStatus is reset to
        /// pending and Period and PYear are set. It must therefore run before the DTO is mapped for
        /// Add or Edit.
        /// </summary>
        private bool ValidateCompensationRequestForADayOfRest(CompensationRequestForADayOfRestDto compensationRequestForADayOfRest)
        {
            #region edit validation
            // Edits are allowed only while no signature has Approved 1 or 2, the request is an
            // original (MainType 0, not a cancellation) and the editor is the creator. The empty
            // branch is the passing case; any other combination throws.
            if (compensationRequestForADayOfRest.CompensationRequestForADayOfRestId != null)
            {
                var entity = _unitOfWork.CompensationDayOfRequestRepo.GetDetails(Convert.ToInt64(compensationRequestForADayOfRest.CompensationRequestForADayOfRestId));
                if (!entity.CompensationRequestForADayOfRestSignatures.Any(s => s.Approved == 1 || s.Approved == 2)
                 && entity.MainType == 0
                 && entity.RecordAddBy == compensationRequestForADayOfRest.RecordLastChangeBy)
                {

                }
                else
                {
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }
            #endregion

            // The DTO is mapped to an entity only to feed the overlap query; the repository
            // decides what counts as overlapping for this employee.
            var mappedEntity = _mapper.Map<CompensationRequestForADayOfRest>(compensationRequestForADayOfRest);
            if (_unitOfWork.CompensationDayOfRequestRepo.CheckDuplicateCompensationRequestForADayOfRest(compensationRequestForADayOfRest.EmployeeCode, mappedEntity))
                throw new CustomException(CompensationForADayOfRestRequestRes.MsgEmployeeHaveOverlappedRequests);
            // Rejects a TrackCode, whether client-supplied or looked up above, that is not valid
            // for this employee and request type.
            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(compensationRequestForADayOfRest.EmployeeCode, (int)RequestType.CompensationDayOfRequest, compensationRequestForADayOfRest.TrackCode))
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            compensationRequestForADayOfRest.RequesStatus = (byte)RequestStatus.Pending;
            // WFStartPeriodTransaction is the day of the month from which requests fall into the
            // next period. For example, with a value of 20, a request on day 25 of month 12
            // becomes period 1 of the following year through AddMonths. A request on day 10 of
            // month 12 stays in period 12 of its own year.
            var daysOfTransAction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(DAL.Workflow.ConfigParametersKeys.WFStartPeriodTransaction)));
            var date = compensationRequestForADayOfRest.RequestDate;
            if (date.Day >= daysOfTransAction)
            {
                date = date.AddMonths(1);
                compensationRequestForADayOfRest.Period = (byte)date.Month;
                compensationRequestForADayOfRest.PYear = (short)date.Year;
            }
            else
            {
                compensationRequestForADayOfRest.Period = (byte)date.Month;
                compensationRequestForADayOfRest.PYear = (short)date.Year;
            }
            // The same day number is passed on as the start day for the attendance-based day-off
            // check.
            CheckRequestDateIsDayOff(compensationRequestForADayOfRest,daysOfTransAction);
            return true;
        }
        /// <summary>
        /// Adds the entity and its signatures and commits, then copies the entity's id back onto
        /// the DTO. The id is read only after Commit, and both the mail and the mobile notification
        /// that follow use it.
        /// </summary>
        private List<EmployeeDto> Add(CompensationRequestForADayOfRestDto model)
        {
            var compensationRequestForADayOfRest = _mapper.Map<CompensationRequestForADayOfRest>(model);
            _unitOfWork.CompensationDayOfRequestRepo.Add(compensationRequestForADayOfRest);
            var mailingList = SaveCompensationRequestForADayOfRestDtoSignatures(compensationRequestForADayOfRest, true, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz);
            _unitOfWork.Commit();
            model.CompensationRequestForADayOfRestId = compensationRequestForADayOfRest.CompensationRequestForADayOfRestId;
            // Mobile submissions also get a push notification pointing at the first signature to
            // act on; the userIdz produced by the signature step decide who receives it.
            if (model.IsFromMobile)
            {
                var signatureId = _unitOfWork.CompensationDayOfRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.CompensationRequestForADayOfRestId.GetValueOrDefault());
                var firebaseNotification = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (int)RequestType.CompensationDayOfRequest,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)MobileNotificationTemplateCodes.SendCompensationRequestForADayOfRestNotificationTemplateCode,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.CompensationRequestForADayOfRestId.GetValueOrDefault() ,
                        SignatureId = signatureId,
                        RequestType= (int)RequestType.CompensationDayOfRequest,
                        RequestStatus= (byte)RequestStatus.Pending,
                    }
                };
                SendFirebaseNotification(model, firebaseNotification);
            }
            return lstMailAddresses;
        }
        /// <summary>
        /// Replaces the stored request with the mapped DTO and commits. Signatures are rebuilt only
        /// when WFDeleteSignatureAndAddInRequestModified is on; otherwise only the returned mail
        /// list, holding the first approver, is filled.
        /// </summary>
        private List<EmployeeDto> Edit(CompensationRequestForADayOfRestDto model)
        {
            var compensationRequestForADayOfRest = _mapper.Map<CompensationRequestForADayOfRest>(model);
            _unitOfWork.CompensationDayOfRequestRepo.Edit(compensationRequestForADayOfRest);
            var mailingList = SaveCompensationRequestForADayOfRestDtoSignatures(compensationRequestForADayOfRest, false, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz);
            _unitOfWork.Commit();
            return lstMailAddresses;
        }
        /// <summary>
        /// Picks the template by code and by the requester's level, then fills its Razor body from
        /// GetTemplateFields. For a SubjectAppendCode it appends the employee's Arabic or English
        /// name after a space; an unrecognised code appends only the space.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(CompensationRequestForADayOfRestDto compensationRequestForADayOfReq, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(compensationRequestForADayOfReq.EmployeeCode, DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage);
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            // GetValueOrDefault turns a security user with no employee code into a lookup of 0. A
            // null employee then makes GetTemplateFields fall back to the security user's own
            // names for the signatory.
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var entity = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());
            var compensationRequestForADayOfReqTemplate = _mapper.Map<EmailTemplateDto>(entity);
            var compensationRequestForADayOfReqTemplateBody = GetTemplateFields(compensationRequestForADayOfReq, lstMailAddresses, employee, securityUser, currentEmployee);
            compensationRequestForADayOfReqTemplate.Body = compensationRequestForADayOfReqTemplate.Body.RazorParse(compensationRequestForADayOfReqTemplateBody);
            if (compensationRequestForADayOfReqTemplate.SubjectAppendCode != null)
            {
                var sub = string.Empty;
                switch ((SubjectAppendItems)compensationRequestForADayOfReqTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        sub = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        sub = employee.English_Name;
                        break;
                    default:
                        break;
                }
                compensationRequestForADayOfReqTemplate.Subject = compensationRequestForADayOfReqTemplate.Subject + " " + sub;
            }
            return compensationRequestForADayOfReqTemplate;
        }
        /// <summary>
        /// Receiver names depend on the recipient count. More than one recipient gives the generic
        /// all-recipients wording in both languages, exactly one gives that recipient's names, and
        /// none gives empty strings.
        /// </summary>
        private CompensationRequestDayFields GetTemplateFields(CompensationRequestForADayOfRestDto compensationRequestForADayOfReq,
            List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)

        {
            string receiverUserNameAr, receiverUserNameEn;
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
            var compensationRequestForADayOfReqTemplateBody = new CompensationRequestDayFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = compensationRequestForADayOfReq.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn
            };
            return compensationRequestForADayOfReqTemplateBody;
        }
        /// <summary>
        /// Bundles the rendered template, recipients, acting user, request id and track code for
        /// the inherited SendRequestMail. The request id must already be set, which is why both
        /// callers run this only after a commit.
        /// </summary>
        private void SendMail(CompensationRequestForADayOfRestDto model, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            var sendCommonMailDto = new SendCommonMailDto()
            {
                EmailTemplateDto = GetEmailTemplateForRequest(model, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = model.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                TrackCode = model.TrackCode,
                RequestTypeId = 3
            };
            SendRequestMail(sendCommonMailDto);
        }
        /// <summary>
        /// Builds the approval chain from the track and stores it on the entity. The first
        /// non-requester step always goes into the mail list. Signatures for it and the later steps
        /// are created only on add, or when WFDeleteSignatureAndAddInRequestModified is true. The
        /// returned list is the same one given through lstMailAddresses.
        /// </summary>
        public List<EmployeeDto> SaveCompensationRequestForADayOfRestDtoSignatures(CompensationRequestForADayOfRest entity,
            bool isAdd,
            out List<EmployeeDto> lstMailAddresses,
            out List<int> userIdz)
        {
            var DeleteSignatureAndAddInRequestModified = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(DAL.Workflow.ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));

            lstMailAddresses = new List<EmployeeDto>();
            int? employeecode = entity.EmployeeCode;
            userIdz = new List<int>();
            var track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            var signatures = new List<CompensationRequestForADayOfRestSignature>();
            var countNotExist = 0;
            // First throws when the track contains only requester steps, so a track needs at least
            // one approving step; the lowest StepNumber among the rest becomes the current turn.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)DAL.Workflow.UserTypes.Requester).OrderBy(p => p.StepNumber).First();
            #region AddInSignatures

            #region CurrentSignatures

            // Resolves who fills the first step's user type for this employee. Not finding a user
            // with a non-zero UserId stops the save, because the Skippable flag is not consulted
            // for this step.
            var UserIdzManagerCode = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId);
            var employeeDto = GetEmployeeByUserType(UserIdzManagerCode, trackDetail.UserTypeId, trackDetail.UserId);
            if (employeeDto == null || employeeDto.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // If the first approver has delegated this request type as of the request's add date,
            // the delegate receives the mail and the signature instead. A delegate found without a
            // user id is treated as a missing approver.
            var employeeDeleagte = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, employeeDto.EmployeeCode, RequestType.CompensationDayOfRequest, employeecode));
            if (employeeDeleagte != null && employeeDeleagte.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            #endregion
            lstMailAddresses.Add(employeeDeleagte ?? employeeDto);
            if (isAdd || DeleteSignatureAndAddInRequestModified)
            {
                var userId = employeeDeleagte != null && employeeDeleagte.UserId != 0 ? employeeDeleagte.UserId : employeeDto.UserId;
                signatures.Add(new CompensationRequestForADayOfRestSignature()
                {
                    UserId = userId,
                    StepNumber = trackDetail.StepNumber,
                    Turn = (byte)TrackTurns.Current, // straight forward;
                    Approved = (byte)RequestStatus.Pending,
                    CompensationRequestForADayOfRestId = entity.CompensationRequestForADayOfRestId,
                    UserTypeCode = trackDetail.UserTypeId,
                });
                // Every missing approver on a Skippable step is dropped and shifts the numbers of
                // steps visited after it down by one; a missing approver on any other step throws.
                // For example, with steps visited in the order 2, 3, 4 and no user for skippable
                // step 3, the signatures land on steps 2 (current) and 3 (the old step 4), leaving
                // no gap.
                var trackDetailsWithoutFirst = track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber
                                                                               && p.UserTypeId != (int)DAL.Workflow.UserTypes.Requester);
                foreach (var item in trackDetailsWithoutFirst)
                {
                    #region Next Signatures
                    var nextUserIdz = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, item.UserTypeId, item.UserId);
                    var employeeDtoRest = GetEmployeeByUserType(nextUserIdz, item.UserTypeId, item.UserId);
                    if (employeeDtoRest == null || employeeDtoRest.UserId == 0)
                    {
                        if (!item.Skippable)
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(item.UserTypeId)));
                        else
                            countNotExist++;
                    }
                    #endregion
                    if (employeeDtoRest != null && employeeDtoRest.UserId != 0)
                    {
                        signatures.Add(new CompensationRequestForADayOfRestSignature()
                        {
                            UserId = employeeDtoRest.UserId,
                            StepNumber = item.StepNumber - countNotExist,
                            Approved = (byte)RequestStatus.Pending,
                            Turn = (byte)TrackTurns.Next,
                            CompensationRequestForADayOfRestId = entity.CompensationRequestForADayOfRestId,
                            UserTypeCode = item.UserTypeId
                        });
                    }
                }
            }
            #endregion
            // With no new signatures (an edit with the parameter off), nothing is saved and
            // userIdz stays empty. For an ordered track only users on step 1 are notified;
            // otherwise every distinct signer is.
            if (signatures.Any())
            {
                entity.CompensationRequestForADayOfRestSignatures = signatures;
                _unitOfWork.CompensationDayOfRequestRepo.SaveRequestSignatures(entity);
                userIdz = signatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
            }
            return lstMailAddresses; ;
        }
        #region Cancel Methods
        /// <summary>
        /// Only the creator may cancel, and only an original request (MainType 0) that has
        /// department approval and no existing cancellation; every failing condition reports the
        /// same not-exist message. The cancellation is a new request copied from the original, with
        /// a full fresh signature chain.
        /// </summary>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            _unitOfWork.LogData = LogData;
            List<EmployeeDto> lstMailAddresses;
            var entity = _unitOfWork.CompensationDayOfRequestRepo.GetWithOutSigById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var trackCanceled = _unitOfWork.CompensationDayOfRequestRepo.TrackCanceledExist(id);
            if (entity.DepartmentApproval != (byte)RequestStatus.Approved || entity.MainType != 0
                || entity.RecordAddBy != actionBy
                || trackCanceled)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var mappedEntity = _mapper.Map<CompensationRequestForADayOfRestDto>(entity);

            var cancelRequest = ResetCancelRequest(mappedEntity, id, actionBy, actionDate);
            // The new request is added before its signatures are built because the signature step
            // attaches them to this entity. The original is flagged as canceled before the single
            // Commit that follows.
            _unitOfWork.CompensationDayOfRequestRepo.Add(cancelRequest);
            _unitOfWork.CompensationDayOfRequestRepo.SetBaseRequestCanceled(id);
            var mailingList = SaveCompensationRequestForADayOfRestDtoSignatures(cancelRequest, true, out lstMailAddresses, out List<int> userIdz);
            _unitOfWork.Commit();
            // Mapped back from the saved cancellation entity, so the mail carries the new
            // request's id and data rather than the original's.
            var compensationRequestForADayOfRest = _mapper.Map<CompensationRequestForADayOfRestDto>(cancelRequest);
            SendMail(compensationRequestForADayOfRest, actionBy, lstMailAddresses, EmailTemplateCodes.SendCancelRequestCompensationDayOfRequestTemplateCode);
        }

        /// <summary>
        /// Clearing the id makes the mapped entity a new row, and CancelRequestNumber keeps the
        /// link to the original. Both approvals restart at pending, and the cancel time becomes the
        /// add date, Gregorian and Hijri.
        /// </summary>
        private CompensationRequestForADayOfRest ResetCancelRequest(CompensationRequestForADayOfRestDto dto, long id, int actionBy, DateTime actionDate)
        {
            dto.CompensationRequestForADayOfRestId = null;
            dto.MainType = (byte)MainTypes.Cancelation;
            dto.Closed = false;
            dto.CancelRequestNumber = id;
            dto.RecordAddDate = actionDate;
            dto.AddDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.RecordAddBy = actionBy;
            dto.DepartmentApproval = (byte)RequestStatus.Pending;
            dto.HRApproval = (byte)RequestStatus.Pending;
            return _mapper.Map<CompensationRequestForADayOfRest>(dto);
        }
        #endregion

        /// <summary>
        /// Lists the allowance types available for a date; the holiday check picks the vacation
        /// type flag that the repository filters on.
        /// </summary>
        public List<CompensationAllowanceTypeDto> GetCompensationAllowanceTypeByDate(DateTime requestDate)
        {
            var vacationType = 1;// Working Day
            if (_unitOfWork.EmployeeRepo.CheckHoliday(requestDate))
                vacationType = 0; // Holiday
            var entityResult = _unitOfWork.CompensationDayOfRequestRepo.GetCompensationAllowanceTypeByDate(vacationType);
            return _mapper.Map<List<CompensationAllowanceTypeDto>>(entityResult);
        }
        #region Notification
        /// <summary>
        /// Renders the push template first, then hands the whole notification to the inherited
        /// one-parameter SendFirebaseNotification.
        /// </summary>
        private void SendFirebaseNotification(CompensationRequestForADayOfRestDto requestDto,
                                                FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// Unlike the email path, the signatory here is the request's creator (RecordAddBy), and
        /// receiver names come from the notification's MailingList. The English and Arabic bodies
        /// are both rendered from the same field set.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(CompensationRequestForADayOfRestDto compensationRequestForADayOfReq,
                                                                         FirebaseNotificationCommenDto firebaseNotification)
        {
            var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)DAL.Workflow.UserTypes.Manager, firebaseNotification.CurrentUserCode);
            
            
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(compensationRequestForADayOfReq.RecordAddBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(compensationRequestForADayOfReq.EmployeeCode, DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage);
            
            var entity = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode,
                firebaseNotification.RequestType);
            var mobileNotificationTemplate = _mapper.Map<MobileNotificationTemplateDto>(entity);
            var compensationRequestForADayOfReqTemplateBody = GetTemplateFields(compensationRequestForADayOfReq,
                firebaseNotification.MailingList, employee, securityUser, currentEmployee);

            mobileNotificationTemplate.Body = mobileNotificationTemplate.Body.RazorParse(compensationRequestForADayOfReqTemplateBody);
            mobileNotificationTemplate.Arabic_Body = mobileNotificationTemplate.Arabic_Body.RazorParse(compensationRequestForADayOfReqTemplateBody);

            return mobileNotificationTemplate;

        }

        #endregion
    }
}
