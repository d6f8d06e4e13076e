/*
 * Runs the change-day-off request workflow: listing, reading, creating, editing, cancelling and
 * deleting requests, plus the approval signatures, mails and mobile notifications that go with
 * them. A save flows through SaveChangeDayOffRequest, which fills the track code and Hijri dates,
 * validates, then calls Add or Edit. Add and Edit map the DTO to an entity, register it, build
 * signature rows from the request's track via SaveChangeDayOffRequestSignatures, and commit.
 * Cancelling inserts a new request of the canceled main type that points back to the original.
 * Every write path shares one unit of work, so the request and its signature rows go out in a
 * single Commit, and mail and notification work runs only after that commit has supplied the
 * generated id.
 */
using AutoMapper;
using BLL.Workflow.Helper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AttendanceRrequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.Resource;
using DALTATO.Dapper;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Application service for change-day-off requests, built on the shared workflow helpers in
    /// WFCommonRequestFunctions (mail and Firebase sending, employee resolution by user type, user
    /// type names). It also exposes LogData for the unit of work.
    /// </summary>
    public class ChangeDayOffRequestAppService : WFCommonRequestFunctions, IChangeDayOffRequestAppService, ILogData, ISendMailData
    {
        /// <summary>
        /// Mapper between the workflow DTOs and the entity types. It is also handed to the base
        /// class.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Unit of work that holds every repository used here. Nothing is persisted until Commit is
        /// called on it.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        public ChangeDayOffRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Cancels a request by inserting a new cancellation request that references the original,
        /// rather than changing the original's approval data.
        /// </summary>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            // The service's LogData is passed to the unit of work before any change is registered,
            // so the commit below carries it.
            _unitOfWork.LogData = LogData;

            var entity = _unitOfWork.ChangeDayOffRequestRepo.GetWithOutSigById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var existTrackcancled = _unitOfWork.ChangeDayOffRequestRepo.TrackCanceledExist(id);
            // A request can be cancelled only when it is department-approved (1), is an ordinary
            // request (MainType 0), was created by the caller and has no cancellation recorded
            // yet. Every failed check gives the same not-exist error as a missing request.
            if (entity.DepartmentApproval != 1 || entity.MainType != 0 || entity.RecordAddBy != actionBy || existTrackcancled)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // The loaded entity is copied into a DTO, and ResetCancelRequest turns that DTO into a
            // new, unsaved request. The original entity is left as it was.
            var changeDayOffRequestDto = _mapper.Map<ChangeDayoffRequestDto>(entity);
            var cancelChangeDayoffRequest = ResetCancelRequest(changeDayOffRequestDto, id, actionBy, actionDate);


            _unitOfWork.ChangeDayOffRequestRepo.Add(cancelChangeDayoffRequest);
            // The original request is flagged as cancelled in the same unit of work, so the flag
            // and the new cancellation request are committed together.
            _unitOfWork.ChangeDayOffRequestRepo.SetBaseRequestCanceled(id);
            // Passing true always builds fresh signature rows for the cancellation, whatever the
            // config flag for edits says.
            SaveChangeDayOffRequestSignatures(cancelChangeDayoffRequest, true, out var lstMailAddresses, out var userIdz);
            _unitOfWork.Commit();

            // Mapped again after Commit so the DTO carries the id read back from the saved entity.
            // The mail and the first-signature lookup in SendNotification need that id.
            var changeDayOffRequestDto2 = _mapper.Map<ChangeDayoffRequestDto>(cancelChangeDayoffRequest);

            SendMail(changeDayOffRequestDto2, actionBy, lstMailAddresses, EmailTemplateCodes.AdministrativeRequestCancellationMail);

            if (changeDayOffRequestDto2.IsFromMobile)
            {
                SendNotification(changeDayOffRequestDto2, lstMailAddresses, userIdz);
            }

        }

        /// <summary>
        /// Returns one page of requests for the search. Each row is enriched with its approval
        /// state, its cancellation state, whether the searching user may edit it, and the name of
        /// the user it is waiting on.
        /// </summary>
        public PagingResult<ChangeDayoffRequestDto> GetAll(RequestSearchDto search)
        {
            var requestSearchModel = _mapper.Map<RequestSearchModel>(search);
            var pagingResult = _unitOfWork.ChangeDayOffRequestRepo.GetAll(requestSearchModel);
            // Reads the DisplayUserName flag for this request type from the branch database. It
            // decides which name source is used for pending signers: 0 means the linked employee
            // record, any other value means the security user's own name.
            var displayUserName = DapperDataLayer.Query<byte>(ApplicationContext.ConnectionManager.BranchConnectionString, $"SELECT DisplayUserName  FROM WF_RequestType WHERE RequestTypeId={(int)RequestType.ChangeDayoff}").FirstOrDefault();

            // An empty page is reported as a not-exist error, not returned as an empty result.
            if (pagingResult.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var requests = _mapper.Map<PagingResult<ChangeDayoffRequestDto>>(pagingResult);

            requests.Items.ForEach(p =>
            {
                // Signature states 1 and 2 both count as an action taken on the request. This runs
                // one signature query and one cancellation query per row on the page.
                p.HaveAnyApproval = _unitOfWork.ChangeDayOffRequestSignatureRepo.GetChangeDayoffRequestSignature(p.ChangeDayoffRequestId.GetValueOrDefault()).Any(s => s.Approved == 1 || s.Approved == 2);
                p.TrackCanceledExist = _unitOfWork.ChangeDayOffRequestRepo.TrackCanceledExist(p.ChangeDayoffRequestId.GetValueOrDefault());
                // Only the request's creator gets IsEdit. A search without SrchUserId never marks
                // a row as editable.
                if (p.RecordAddBy == search.SrchUserId.GetValueOrDefault() && search.SrchUserId != null)
                {
                    p.IsEdit = true;
                }
                // The pending name is filled only while DepartmentApproval is 0. It comes from the
                // first signature that is current (Turn 0) and not yet acted on (Approved 0), and
                // the field is chosen by the current language and by displayUserName. Otherwise
                // the name is empty.
                p.UserPendingName = p.DepartmentApproval != 0 ? string.Empty : p.ChangeDayoffRequestSignatureCodeNavigation.Where(w => w.Turn == 0 && w.Approved == 0).Select(m => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.English ? displayUserName == 0 ? m.SecurityUser.EmployeeCodeNavigation.Arabic_Name : m.SecurityUser.Arabic_Name : displayUserName == 0 ? m.SecurityUser.EmployeeCodeNavigation.Name : m.SecurityUser.Name).FirstOrDefault();
            });
            return requests;
        }

        /// <summary>
        /// Loads a request by id, or throws the not-exist error when none is found.
        /// </summary>
        public ChangeDayoffRequestDto GetById(long id)
        {
            var entity = _unitOfWork.ChangeDayOffRequestRepo.GetById(id);

            return entity != null ? _mapper.Map<ChangeDayoffRequestDto>(entity) : throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// Loads the detailed form of a request. The mapping runs before the null check, and a
        /// missing entity ends in the not-exist error.
        /// </summary>
        public ChangeDayoffRequestDto GetDetails(long id)
        {
            var entity = _unitOfWork.ChangeDayOffRequestRepo.GetDetails(id);
            var dto = _mapper.Map<ChangeDayoffRequestDto>(entity);
            return entity != null ? dto : throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// Loads a request through the repository's GetWithOutSigById, or throws the not-exist
        /// error when none is found.
        /// </summary>
        public ChangeDayoffRequestDto GetWithOutSigById(long id)
        {
            var entity = _unitOfWork.ChangeDayOffRequestRepo.GetWithOutSigById(id);

            return entity != null ? _mapper.Map<ChangeDayoffRequestDto>(entity) : throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// Deletes a request and returns the value produced by Commit.
        /// </summary>
        public int Remove(long id, int actionBy)
        {
            _unitOfWork.LogData = LogData;

            var entity = _unitOfWork.ChangeDayOffRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            // Deletion is refused when any signature is approved or rejected (states 1 or 2), or
            // when the caller did not create the request.
            if (entity.ChangeDayoffRequestSignatureCodeNavigation.Any(s => s.Approved == 1 || s.Approved == 2) || entity.RecordAddBy != actionBy)
            {
                throw new CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }
            _unitOfWork.ChangeDayOffRequestRepo.Remove(entity);

            return _unitOfWork.Commit();
        }

        /// <summary>
        /// Entry point for both adding and editing. A null ChangeDayoffRequestId means add, and any
        /// other value means edit.
        /// </summary>
        public void SaveChangeDayOffRequest(ChangeDayoffRequestDto changeDayOffRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;
            var actionBy = 0;
            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // A TrackCode of 0 means no track was chosen, so the employee's track for this
                // request type is looked up before validation checks it.
                if (changeDayOffRequest.TrackCode == 0)
                {
                    var trackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(changeDayOffRequest.EmployeeId, (int)RequestType.ChangeDayoff);
                    changeDayOffRequest.TrackCode = trackCode;
                }
                // ValidatechangeDayOffRequest either returns true or throws. The add-date Hijri
                // conversion therefore runs only after the request has passed every check.
                if (ValidatechangeDayOffRequest(changeDayOffRequest))
                {
                    if (string.IsNullOrEmpty(changeDayOffRequest.AddDateHijri))
                    {
                        changeDayOffRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(changeDayOffRequest.RecordAddDate);
                    }
                }
                if (string.IsNullOrEmpty(changeDayOffRequest.RequestDateHijri))
                {
                    changeDayOffRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(changeDayOffRequest.RequestDate);
                }
                // On edit the acting user is RecordLastChangeBy, with 0 when it is unset. On add
                // it is RecordAddBy. This user becomes the signatory in the mail.
                if (changeDayOffRequest.ChangeDayoffRequestId != null) // Edit Request
                {
                    actionBy = changeDayOffRequest.RecordLastChangeBy.GetValueOrDefault();
                    lstMailAddresses = Edit(changeDayOffRequest);
                }
                else  // Add Request 
                {
                    actionBy = changeDayOffRequest.RecordAddBy;
                    lstMailAddresses = Add(changeDayOffRequest);
                }
            }
            catch (Exception ex)
            {
                throw new CustomException(ex.Message);
            }
            // The mail is sent outside the try, after Add or Edit has committed, so a mail failure
            // cannot undo the saved request.
            SendMail(changeDayOffRequest, actionBy, lstMailAddresses, EmailTemplateCodes.AddEditAdminRequest);
        }

        /// <summary>
        /// Wraps the rendered template, the recipients and the request identity into one DTO for
        /// the shared SendRequestMail helper. A request without an id is sent with RequestId 0.
        /// </summary>
        private void SendMail(ChangeDayoffRequestDto changeDayOffRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            var sendCommonMailDto = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForRequest(changeDayOffRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = changeDayOffRequest.ChangeDayoffRequestId.GetValueOrDefault(),
                TrackCode = changeDayOffRequest.TrackCode,
                RequestTypeId = (int)RequestType.ChangeDayoff,
            };
            SendRequestMail(sendCommonMailDto);
        }

        /// <summary>
        /// userCode is a security user id. Its linked employee becomes the signatory in the
        /// template fields, and the request's employee decides which template level is used.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(ChangeDayoffRequestDto changeDayOffRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(changeDayOffRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());

            // The template is chosen by both the template code and the employee's level code, with
            // level 0 when the employee has none.
            var emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, (byte?)employee.LevelCode.GetValueOrDefault());
            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);
            var fields = GetTemplateFields(changeDayOffRequest, lstMailAddresses, employee, securityUser, currentEmployee);
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(fields);

            // When SubjectAppendCode is set, the subject gets a space and then the employee's
            // Arabic or English name. Any other append code adds only the trailing space.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var subjectAppendCode = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeArabicName:
                        subjectAppendCode = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnglishName:
                        subjectAppendCode = employee.English_Name;
                        break;
                    default:
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + subjectAppendCode;
            }

            return emailTemplateDto;
        }

        /// <summary>
        /// Throws a CustomException on the first rule that fails and returns true only when all of
        /// them pass. The order is edit permission, request date window, track, duplicates, then
        /// day-off or holiday.
        /// </summary>
        public bool ValidatechangeDayOffRequest(ChangeDayoffRequestDto changeDayOffRequest)
        {
            // Only existing requests are checked for edit rights. The request must have no
            // approved or rejected signature, must be an ordinary request (MainType 0), and must
            // be edited by its creator.
            if (changeDayOffRequest.ChangeDayoffRequestId > 0)
            {
                var entity = _unitOfWork.ChangeDayOffRequestRepo.GetById(Convert.ToInt64(changeDayOffRequest.ChangeDayoffRequestId));
                if (entity.ChangeDayoffRequestSignatureCodeNavigation.Any(s => s.Approved == 1 || s.Approved == 2) || entity.MainType != 0 || entity.RecordAddBy != changeDayOffRequest.RecordLastChangeBy)
                {
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }

            // Members of the HR_DayOff user group skip the request-date window check. Everyone
            // else must pass it against today's date.
            if (!_unitOfWork.WfCommenRepo.CheckAuthorization(changeDayOffRequest.RecordAddBy, (int)SecUserGroupCodes.HR_DayOff))
            {
                if (!_unitOfWork.WfCommenRepo.RequestDateIsValid(changeDayOffRequest.RequestDate.Date, DateTime.Now.Date, (int)RequestType.ChangeDayoff))
                {
                    throw new CustomException(WorkflowCommonRes.MsgRequestDateNotValid);
                }
            }

            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(changeDayOffRequest.EmployeeId, (int)RequestType.ChangeDayoff, changeDayOffRequest.TrackCode))
            {
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }

            var requestsForCurrentEmployee = _unitOfWork.ChangeDayOffRequestRepo.GetEmployeeChangeDayOffRequests(changeDayOffRequest.EmployeeId);
            var employeeRequests = _mapper.Map<List<ChangeDayoffRequestDto>>(requestsForCurrentEmployee);

            // Another open, not yet approved request by the same employee on the same date blocks
            // this one.
            if (CheckDuplicateChangeDayoffRequest(changeDayOffRequest, employeeRequests))
            {
                throw new CustomException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequests);
            }

            // Both config values go through Convert.ToInt32, so a missing or non-numeric parameter
            // ends in an exception here.
            var startPeriodTransactionConfig = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));
            var checkDayOffDependOn = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFCheckDayOffDependOn)));

            var isDayOff = false;

            // The config picks where day-off status comes from. With the attendance timetable
            // source the start-period setting is also passed in. The HRApp source treats every
            // date as a day off. Any other value leaves isDayOff false, so only a holiday can make
            // the date valid.
            if (checkDayOffDependOn == (short)DayOffConfigSource.AttendanceTimetable)
            {
                isDayOff = _unitOfWork.EmployeeRepo.CheckDayOffAttendance(changeDayOffRequest.EmployeeId, changeDayOffRequest.RequestDate, startPeriodTransactionConfig);
            }
            else if (checkDayOffDependOn == (short)DayOffConfigSource.AttendanceFixedAll)
            {
                isDayOff = _unitOfWork.EmployeeRepo.CheckDayOff(changeDayOffRequest.EmployeeId, changeDayOffRequest.RequestDate);
            }
            else if (checkDayOffDependOn == (short)DayOffConfigSource.HRApp)
            {
                isDayOff = true;
            }

            var isHoliday = false;

            // The holiday lookup runs only when the date is not already a day off.
            if (!isDayOff)
            {
                isHoliday = _unitOfWork.EmployeeRepo.CheckHoliday(changeDayOffRequest.RequestDate);
            }
            if (!isDayOff && !isHoliday)
            {
                throw new CustomException(ValidationMessageRes.MsgRequestDateNotDayOffOrHoliday);
            }
            return true;
        }

        /// <summary>
        /// Counts the employee's requests on the same calendar date that are not closed and not
        /// department-approved. When editing, the request's own row is left out. For example, an
        /// open request on the same date blocks the save, but an approved one does not.
        /// </summary>
        private bool CheckDuplicateChangeDayoffRequest(ChangeDayoffRequestDto model, List<ChangeDayoffRequestDto> employeeRequests)
        {
            return employeeRequests.Count(p => p.EmployeeId == model.EmployeeId &&
                                                !(model.ChangeDayoffRequestId != null && p.ChangeDayoffRequestId == model.ChangeDayoffRequestId) &&
                                                (p.RequestDate.Date == model.RequestDate.Date && p.Closed != true && p.DepartmentApproval != (int)ApprovalStatus.Approved)) > 0;
        }

        /// <summary>
        /// Inserts a new request together with its signature rows. When the request came from
        /// mobile, it also notifies the first signers.
        /// </summary>
        private List<EmployeeDto> Add(ChangeDayoffRequestDto model)
        {
            var entity = _mapper.Map<ChangeDayoffRequestDto, Wf_ChangeDayoffRequest>(model);
            _unitOfWork.ChangeDayOffRequestRepo.Add(entity);

            // Signature rows are attached before Commit, so the request and its signatures are
            // saved together.
            SaveChangeDayOffRequestSignatures(entity, true, out var lstMailAddresses, out var userIdz);

            _unitOfWork.Commit();

            // The generated id is read back from the entity after Commit and copied to the DTO,
            // where the mail sent by the caller uses it.
            model.ChangeDayoffRequestId = entity.ChangeDayoffRequestId;

            // Mobile requests notify the users collected in userIdz. The payload carries the first
            // signature's id and the Partial status.
            if (model.IsFromMobile)
            {
                var firstSignId = _unitOfWork.ChangeDayOffRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.ChangeDayoffRequestId.GetValueOrDefault());

                var firebaseNotification = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (int)RequestType.ChangeDayoff,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = MobileNotificationTemplateCodes.ChangeDayOffRequestCodeRequest,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.ChangeDayoffRequestId.GetValueOrDefault(),
                        SignatureId = firstSignId,
                        RequestType = (int)RequestType.ChangeDayoff,
                        RequestStatus = (byte)RequestStatus.Partial
                    }
                };

                SendFirebaseNotification(model, firebaseNotification);
            }

            return lstMailAddresses;
        }

        /// <summary>
        /// Builds the approval chain from the request's track, replacing track members with their
        /// delegates where a delegation exists. It collects the mail recipients and the user ids to
        /// notify, and it throws when a required signer cannot be resolved. Rows are built when
        /// adding, or when editing with the WFDeleteSignatureAndAddInRequestModified config flag
        /// set.
        /// </summary>
        private List<EmployeeDto> SaveChangeDayOffRequestSignatures(Wf_ChangeDayoffRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            var deleteSignatureAndAddInRequestModified = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));
            lstMailAddresses = new List<EmployeeDto>();
            int? recordEmpCode = entity.EmployeeId;
            userIdz = new List<int>();
            var track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            var crDayOff = new List<WF_ChangeDayoffRequestSignature>();
            // skipCount grows by one for each skippable step that has no resolvable user. Later
            // rows are renumbered by it, so the step numbers stay continuous.
            var skipCount = 0;

            // Ordered track: only the lowest non-Self step becomes current (Turn 0) and receives
            // mail. Later steps are stored as waiting (Turn 2).
            if (track.IsOrdered)
            {
                // First throws when the track has no step other than Self. Such a failure reaches
                // the caller as a CustomException from SaveChangeDayOffRequest.
                var trkDtlFirstSignOrder = track.WfTrackDetails.Where(p => p.UserTypeId != (int)UserTypes.Self).OrderBy(p => p.StepNumber).First();
                int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trkDtlFirstSignOrder.UserTypeId, trkDtlFirstSignOrder.UserId, "");
                var emp = GetEmployeeByUserType(employeeType, trkDtlFirstSignOrder.UserTypeId, trkDtlFirstSignOrder.UserId);

                // The first signer is required even when its step is marked skippable.
                if (emp == null || emp.UserId == 0)
                {
                    throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trkDtlFirstSignOrder.UserTypeId)));
                }

                // Looks for a delegation on the record's add date. A found delegate with user id 0
                // is an error, and a missing delegate keeps the original signer.
                var employee = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, emp.EmployeeCode, RequestType.ChangeDayoff, recordEmpCode));

                if (employee != null && employee.UserId == 0)
                {
                    throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trkDtlFirstSignOrder.UserTypeId)));
                }

                lstMailAddresses.Add(employee ?? emp);

                if (isAdd || deleteSignatureAndAddInRequestModified)
                {
                    var userId = employee?.UserId ?? emp.UserId;
                    crDayOff.Add(new WF_ChangeDayoffRequestSignature
                    {
                        UserId = userId,
                        StepNumber = trkDtlFirstSignOrder.StepNumber,
                        Turn = 0,
                        Approved = 0,
                        ChangeDayoffRequestId = entity.ChangeDayoffRequestId,
                        UserTypeCode = trkDtlFirstSignOrder.UserTypeId
                    });

                    // Later steps are resolved without any delegation lookup. Example: with steps
                    // 1 to 4 and a skippable step 2 that has no user, step 3 is stored as 2 and
                    // step 4 as 3.
                    foreach (var trkDtl in track.WfTrackDetails.Where(p => p.StepNumber > trkDtlFirstSignOrder.StepNumber && p.UserTypeId != (int)UserTypes.Self))
                    {
                        int? trkDtlEmployeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trkDtl.UserTypeId, trkDtl.UserId, "");
                        var emp2 = GetEmployeeByUserType(trkDtlEmployeeType, trkDtl.UserTypeId, trkDtl.UserId);

                        if (emp2 == null || emp2.UserId == 0)
                        {
                            if (trkDtl.Skippable == false)
                            {
                                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trkDtl.UserTypeId)));
                            }
                            else
                            {
                                skipCount = skipCount + 1;
                            }
                        }

                        // An entry whose user id is 0 gets no signature row here, as in the
                        // unordered branch.
                        if (emp2 != null && emp2.UserId != 0)
                        {
                            crDayOff.Add(new WF_ChangeDayoffRequestSignature
                            {
                                UserId = emp2.UserId,
                                StepNumber = trkDtl.StepNumber - skipCount,
                                Approved = 0,
                                Turn = 2,
                                ChangeDayoffRequestId = entity.ChangeDayoffRequestId,
                                UserTypeCode = trkDtl.UserTypeId
                            });
                        }
                    }
                }
            }
            else
            {
                // Unordered track: every step, Self-typed ones included, becomes a current
                // signature (Turn 0), and every resolved signer receives mail.
                foreach (var trkDtl in track.WfTrackDetails)
                {
                    int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trkDtl.UserTypeId, trkDtl.UserId, "");
                    var emp = GetEmployeeByUserType(employeeType, trkDtl.UserTypeId, trkDtl.UserId);
                    if (emp == null || emp.UserId == 0)
                    {
                        if (trkDtl.Skippable == true)
                        {
                            skipCount = skipCount + 1;
                        }
                        else
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trkDtl.UserTypeId)));
                        }

                    }
                    else if (emp != null)
                    {
                        var empFromDelegation = _unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, emp.EmployeeCode, RequestType.ChangeDayoff, recordEmpCode);
                        var empTemp = MapFromEmpDelegation(empFromDelegation);

                        // A delegate with user id 0 is an error. A delegate with a positive user
                        // id replaces the resolved employee both in the mail list and in the
                        // signature row.
                        if (empTemp != null && empTemp.UserId == 0)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trkDtl.UserTypeId)));
                        }
                        if (empTemp != null && empTemp.UserId > 0)
                        {
                            emp = empTemp;
                        }

                        lstMailAddresses.Add(emp);
                        if (isAdd || deleteSignatureAndAddInRequestModified)
                        {
                            crDayOff.Add(new WF_ChangeDayoffRequestSignature
                            {
                                UserId = emp.UserId,
                                StepNumber = trkDtl.StepNumber - skipCount,
                                Approved = 0,
                                Turn = 0,
                                ChangeDayoffRequestId = entity.ChangeDayoffRequestId,
                                UserTypeCode = trkDtl.UserTypeId
                            });
                        }

                    }
                }
            }

            // Signature rows are saved only when some were built. On an edit with the config flag
            // off nothing is saved, and userIdz stays empty.
            if (crDayOff.Any())
            {
                entity.ChangeDayoffRequestSignatureCodeNavigation = crDayOff;
                _unitOfWork.ChangeDayOffRequestRepo.SaveRequestSignatures(entity);

                // The notify list is the distinct user ids of the built rows, with a StepNumber ==
                // 1 filter tied to track.IsOrdered.
                userIdz = crDayOff.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
            }
            return lstMailAddresses;
        }

        /// <summary>
        /// Updates a request. Signatures are rebuilt only when the
        /// WFDeleteSignatureAndAddInRequestModified flag is set, and the mail recipients are always
        /// recalculated from the track.
        /// </summary>
        private List<EmployeeDto> Edit(ChangeDayoffRequestDto model)
        {
            var changeDayoffRequest = _mapper.Map<ChangeDayoffRequestDto, Wf_ChangeDayoffRequest>(model);
            _unitOfWork.ChangeDayOffRequestRepo.Edit(changeDayoffRequest);

            SaveChangeDayOffRequestSignatures(changeDayoffRequest, false, out var lstMailAddresses, out var userIdz);

            _unitOfWork.Commit();

            return lstMailAddresses;
        }

        /// <summary>
        /// Renders the notification template for the request before handing it to the base class's
        /// Firebase sender.
        /// </summary>
        private void SendFirebaseNotification(ChangeDayoffRequestDto changeDayOffRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(changeDayOffRequest, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// Unlike the mail template, the signatory here is always the request's creator
        /// (RecordAddBy). The English and Arabic bodies are each parsed with the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(ChangeDayoffRequestDto changeDayOffRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(changeDayOffRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(changeDayOffRequest.RecordAddBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var mobileNotificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var notificationTemplate = _mapper.Map<MobileNotificationTemplateDto>(mobileNotificationTemplate);
            var fields = GetTemplateFields(changeDayOffRequest, firebaseNotification.MailingList, employee, securityUser, currentEmployee);
            notificationTemplate.Body = notificationTemplate.Body.RazorParse(fields);
            notificationTemplate.Arabic_Body = notificationTemplate.Arabic_Body.RazorParse(fields);
            return notificationTemplate;
        }

        /// <summary>
        /// Builds the Razor model shared by mail and notification templates. The receiver name
        /// depends on the number of recipients: more than one gives a fixed collective label in
        /// both languages, exactly one gives that person's names, and none gives empty strings.
        /// </summary>
        private static ChangeDayOffRequestFields GetTemplateFields(ChangeDayoffRequestDto changeDayOffRequest, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string arabicName;
            string englishName;
            if (lstMailAddresses.Count > 1)
            {
                arabicName = "جميعاً";
                englishName = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                arabicName = lstMailAddresses[0].Arabic_Name;
                englishName = lstMailAddresses[0].English_Name;
            }
            else
            {
                arabicName = string.Empty;
                englishName = string.Empty;
            }
            var fields = new ChangeDayOffRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = changeDayOffRequest.RequestDate.ToString("yyyy-MM-dd"),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : "",
                ReceiverUserNameAr = arabicName,
                ReceiverUserNameEn = englishName
            };
            return fields;
        }

        /// <summary>
        /// Mutates the copied DTO into a new cancellation request. The id is cleared so the mapped
        /// entity is inserted, the original id is stored narrowed to int as CancelRequestNumber,
        /// and the request is reset to open and queued with the canceller as creator.
        /// </summary>
        private Wf_ChangeDayoffRequest ResetCancelRequest(ChangeDayoffRequestDto dto, long id, int actionBy, DateTime actionDate)
        {
            dto.ChangeDayoffRequestId = null;
            dto.MainType = (int)RequestMainType.Canceled;
            dto.Closed = false;
            dto.CancelRequestNumber = (int)id;
            dto.RecordAddDate = actionDate;
            dto.AddDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.RecordAddBy = actionBy;
            dto.DepartmentApproval = (int)RequestCurrentState.OnQueue;

            return _mapper.Map<Wf_ChangeDayoffRequest>(dto);
        }

        /// <summary>
        /// Sends the cancellation notification for an already committed request. It needs
        /// ChangeDayoffRequestId to be set, to find the first signature.
        /// </summary>
        public void SendNotification(ChangeDayoffRequestDto changeDayoffRequestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            var firstSignId = _unitOfWork.ChangeDayOffRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(changeDayoffRequestDto.ChangeDayoffRequestId.GetValueOrDefault());

            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (int)RequestType.ChangeDayoff,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = MobileNotificationTemplateCodes.ChangeDayOffRequestCodeCancellationRequest,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = changeDayoffRequestDto.ChangeDayoffRequestId.GetValueOrDefault(),
                    SignatureId = firstSignId,
                    RequestType = (int)RequestType.ChangeDayoff,
                    RequestStatus = (byte)RequestStatus.Partial
                }
            };

            SendFirebaseNotification(changeDayoffRequestDto, firebaseNotification);
        }
    }
}
