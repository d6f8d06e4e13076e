/*
 * Runs the workflow for new-employees requests: creating and editing them, cancelling, removing,
 * listing, reading, storing attachments, and sending mail and mobile notifications.
 * SaveNewEmployeesRequest checks the file name and fills in the track code and Hijri dates. It
 * then goes to Add or Edit, which map the DTO to an entity, build the signature chain through
 * SaveNewEmployeesRequestSignatures and commit. The attachment is saved and mail is sent only
 * after the commit, because the storage folder is named from the request code that the save
 * produces. CancelRequest does not change the original request; it inserts a copy of cancel type.
 * Every write path first copies the inherited LogData onto the shared unit of work.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.RecruitRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.RecruitRequests.Dto;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Exceptions = DALTATO.Exceptions;
using ExtensionMethods = DALTATO.ExtensionMethods;

namespace BLL.Workflow.AppServices.RecruitRequests
{
    /// <summary>
    /// NewEmployeesRequestService
    /// </summary>
    public class NewEmployeesRequestService : WFCommonRequestFunctions, INewEmployeesRequestService
    {
        #region Constructors

        /// <summary>
        /// These fields hold the same unit of work and mapper that are also handed to the base
        /// class, so reads and writes here and in the inherited helpers go through one instance.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWfCommonAppService _wfCommonAppService;

        /// <summary>
        /// NewEmployeesRequestService
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="mapper"></param>
        /// <param name="wfCommonAppService"></param>
        public NewEmployeesRequestService(IUnitOfWork unitOfWork,
            IMapper mapper,
            IWfCommonAppService wfCommonAppService) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _wfCommonAppService = wfCommonAppService;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// CancelRequest
        /// </summary>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        /// <param name="actionDate"></param>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            // The inherited LogData is copied onto the unit of work before any write in this call.
            _unitOfWork.LogData = LogData;
            var entityItem = _unitOfWork.NewEmployeesRequestRepo.GetWithOutSigById(id);
            var hasCanceled = _unitOfWork.NewEmployeesRequestRepo.TrackCanceledExist(id);
            // A request can be cancelled only if it exists, has DepartmentApproval 1 and MainType
            // 0, was created by the caller, and has no cancel track yet. Every failing case raises
            // the same not-exist error, so the caller cannot tell which rule failed.
            if (entityItem == null || entityItem.DepartmentApproval != 1 || entityItem.MainType != 0 || entityItem.CreatedBy != actionBy || hasCanceled)
            {
                throw new Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // The loaded entity is mapped to a DTO so that ResetCancelRequest can reshape it into
            // a new cancel request.
            var entity = _mapper.Map<NewEmployeesRequestDto>(entityItem);

            // The result has a null code and cancel main type, and points back to the original
            // through CancelRequestNumber, so it is added as a new row.
            var newEntityItem = ResetCancelRequest(entity, id, actionBy, actionDate);

            // The cancel request is added and the original is flagged as cancelled before the
            // single Commit below.
            _unitOfWork.NewEmployeesRequestRepo.Add(newEntityItem);
            _unitOfWork.NewEmployeesRequestRepo.SetBaseRequestCanceled(id);

            // isAdd is true, so the cancel request always gets a full signature chain whatever the
            // delete-and-add setting is. The return value is ignored because the same list comes
            // back through the out parameter.
            SaveNewEmployeesRequestSignatures(newEntityItem, true, out var lstMailAddresses, actionBy, out var userIdz);

            _unitOfWork.Commit();

            #region Mail

            // The DTO is mapped again from the saved cancel entity so that the mail and
            // notification describe the new cancel request and not the original id.
            var newEmployeesRequestDto = _mapper.Map<NewEmployeesRequestDto>(newEntityItem);
            SendMail(newEmployeesRequestDto, actionBy, lstMailAddresses, EmailTemplateCodes.RequestCanceledByTimeIssue);

            #endregion Mail

            #region Mobile Notifications

            // entity is the DTO reshaped by ResetCancelRequest, but IsFromMobile is not touched
            // there, so this reflects the original request.
            if (entity.IsFromMobile)
            {
                // This uses the End template, whereas Add uses Start.
                SendNotification(newEmployeesRequestDto, lstMailAddresses, userIdz);
            }

            #endregion Mobile Notifications
        }

        /// <summary>
        /// SendNotification
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="userIdz"></param>
        public void SendNotification(NewEmployeesRequestDto requestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            // Finds the signature of the first signer for this request. A null request code is
            // looked up as 0.
            var signatureId = _unitOfWork.NewEmployeesRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(requestDto.NewEmployeesRequestCode.GetValueOrDefault());

            // The notification always reports Pending status for this request type. The mailing
            // list is passed on so the template can resolve receiver names.
            var firebaseNotifications = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (byte)RequestType.NewEmployees,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (byte)MobileNotificationTemplateCodes.End,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = requestDto.NewEmployeesRequestCode.GetValueOrDefault(),
                    SignatureId = signatureId,
                    RequestType = (byte)RequestType.NewEmployees,
                    RequestStatus = (byte)RequestStatus.Pending
                }
            };

            SendFirebaseNotification(requestDto, firebaseNotifications);
        }

        /// <summary>
        /// GetAll
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public ExtensionMethods.Paging.PagingResult<NewEmployeesRequestDto> GetAll(RequestSearchDto search)
        {
            // The search date range is copied onto the request-date bounds by hand after mapping.
            var searchModel = _mapper.Map<RequestSearchModel>(search);
            searchModel.FromRequestDate = search.SrchFromDate;
            searchModel.ToRequestDate = search.SrchToDate;

            var entities = _unitOfWork.NewEmployeesRequestRepo.GetAll(searchModel);

            // Reads the display-name setting for this request type with a raw query on the branch
            // connection. The id in the SQL comes from an enum constant. If no row is found,
            // FirstOrDefault gives 0, which then matches no EmployeeName comparison below.
            var displayUserName = DALTATO.Dapper.DapperDataLayer.Query<byte>(ApplicationContext.ConnectionManager.BranchConnectionString,
                        $"SELECT DisplayUserName  FROM WF_RequestType WHERE RequestTypeId={(byte)RequestType.NewEmployees}", null).FirstOrDefault();

            // An empty page is reported as not-exist instead of being returned as an empty result.
            // The display setting has already been queried by this point.
            if (entities.Count == 0) throw new Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<ExtensionMethods.Paging.PagingResult<NewEmployeesRequestDto>>(entities);

            if (result.Items.Any())
            {
                result.Items.ForEach(p =>
                {
                    // HaveAnyApproval is true once any signer has approved or rejected (Yes or
                    // No); Pending signatures do not count. This and the TrackCanceledExist call
                    // each add a repository call for every row on the page.
                    p.HaveAnyApproval = _unitOfWork.NewEmployeesRequestSignatureRepo.GetNewEmployeesRequestSignature(p.NewEmployeesRequestCode.GetValueOrDefault()).Any(s => s.Approved is (byte)YesNo.Yes or (byte)YesNo.No);
                    p.TrackCanceledExist = _unitOfWork.NewEmployeesRequestRepo.TrackCanceledExist(p.NewEmployeesRequestCode.GetValueOrDefault());
                    // IsEdit is only ever set to true here. It needs a non-null search user who is
                    // also the creator.
                    if (p.CreatedBy == search.SrchUserId && search.SrchUserId != null) p.IsEdit = true;
                    // Rows with DepartmentApproval other than 0 get an empty name. Otherwise the
                    // first signature whose Turn and Approved are both Pending supplies the name.
                    // In Arabic, an EmployeeName setting picks the linked employee's Arabic name
                    // and any other setting picks the security user's Arabic name; English works
                    // the same way. The result is null when no signature is pending.
                    p.PendingUserName = p.DepartmentApproval != 0 ? string.Empty : p.NewEmployeesRequestSignatureNavigationNavigation
                        .Where(w => w.Turn == (byte)YesNo.Pending && w.Approved == (byte)YesNo.Pending)
                        .Select(m => (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? displayUserName == (byte)EmpExchangeDisplayUserName.EmployeeName ? m.SecurityUserCodeNavigations.EmployeeCodeNavigation.Arabic_Name : m.SecurityUserCodeNavigations.Arabic_Name : displayUserName == (byte)EmpExchangeDisplayUserName.EmployeeName ? m.SecurityUserCodeNavigations.EmployeeCodeNavigation.Name : m.SecurityUserCodeNavigations.Name)).FirstOrDefault();
                });
            }

            return result;
        }

        /// <summary>
        /// GetById
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NewEmployeesRequestDto GetById(long id)
        {
            // GetById must load the track, position, creator and replacement-employee navigations,
            // because every one of them is dereferenced below without a null check.
            var entity = _unitOfWork.NewEmployeesRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var configureResult = _mapper.Map<NewEmployeesRequestDto>(entity);
            configureResult.TrackName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.TrackCodeNavigation.TrackName : entity.TrackCodeNavigation.TrackNameEn;
            configureResult.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.PositionCodeNavigation.ArabicName : entity.PositionCodeNavigation.Name;
            configureResult.CreatorName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.CreatorUserCodeNavigation.Arabic_Name : entity.CreatorUserCodeNavigation.Name;

            // Each parallel iteration writes only the name of its own replacement item.
            Parallel.ForEach(configureResult.StaffReplacementNavigation, p =>
            {
                p.EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.EmployeesCodeNavigations.Arabic_Name : p.EmployeesCodeNavigations.Name;
            });

            return configureResult;
        }

        /// <summary>
        /// GetDetails
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NewEmployeesRequestDto GetDetails(long id)
        {
            // GetDetails builds the replacement list by hand instead of mapping it, and resolves
            // resignation names from one full load of resignation reasons.
            var entity = _unitOfWork.NewEmployeesRequestRepo.GetDetails(id);

            if (entity == null)
            {
                throw new Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var configureResult = _mapper.Map<NewEmployeesRequestDto>(entity);
            var resignationReasons = GetResignationReasons();
            configureResult.TrackName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.TrackCodeNavigation.TrackName : entity.TrackCodeNavigation.TrackNameEn;
            // A replacement with no linked employee gets a null name through the null-conditional
            // access, not an exception.
            configureResult.StaffReplacementNavigation = entity.StaffReplacementNavigation.Select(x => new StaffReplacementDto
            {
                EmployeeCode = x.EmployeeCode,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? x.EmployeesCodeNavigations?.ArabicName : x.EmployeesCodeNavigations?.Name,
                SeparationDate = x.SeparationDate,
                ResignationCode = x.ResignationCode
            }).ToList();
            foreach (var item in configureResult.StaffReplacementNavigation)
            {
                // The name is matched by ResignationCode against the preloaded list. If no reason
                // has that code, the name is null.
                item.ResignationName = resignationReasons.Where(x => x.ResignationCode == item.ResignationCode)
                    .Select(x => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic
                    ? x?.Arabic_Name
                    : x?.Name).FirstOrDefault();
            }

            if (configureResult != null)
            {
                return configureResult;
            }

            throw new Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// GetResignationReasons
        /// </summary>
        /// <returns></returns>
        public List<ResignationReasonDto> GetResignationReasons()
        {
            // Returns every resignation reason, with no filtering.
            var entities = _unitOfWork.ResignationReasonRepo.GetAll();
            var dtos = _mapper.Map<List<ResignationReasonDto>>(entities);
            return dtos;
        }

        /// <summary>
        /// GetWithOutSigById
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NewEmployeesRequestDto GetWithOutSigById(long id)
        {
            // Loads the request without its signature rows. A missing request raises the same
            // not-exist error as the other readers.
            var entity = _unitOfWork.NewEmployeesRequestRepo.GetWithOutSigById(id);

            if (entity != null)
            {
                return _mapper.Map<NewEmployeesRequestDto>(entity);
            }

            throw new Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        /// <returns></returns>
        public async Task<int> Remove(long id, int actionBy)
        {
            // The inherited LogData is copied onto the unit of work before the delete.
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.NewEmployeesRequestRepo.GetById(id);

            if (entity == null) throw new Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // Deletion is refused once any signer has approved or rejected, or when the caller is
            // not the creator. Both cases give the same conflict message.
            if (entity.NewEmployeesRequestSignatureNavigationNavigation
                     .Any(s => s.Approved == (byte)YesNo.Yes || s.Approved == (byte)YesNo.No) || entity.CreatedBy != actionBy)
            {
                throw new Exceptions.ConflictException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }

            // The attachment is removed and awaited before the entity is removed, so if deleting
            // the file throws, the request row is not removed.
            if (entity.FileName != null) await RemoveAttachment(entity);

            _unitOfWork.NewEmployeesRequestRepo.Remove(entity);
            // Returns whatever count Commit reports.
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// SaveNewEmployeesRequest
        /// </summary>
        /// <param name="newEmployeesRequest"></param>
        /// <param name="id"></param>
        /// <param name="actioBy"></param>
        public void SaveNewEmployeesRequest(NewEmployeesRequestDto newEmployeesRequest, long id, int actioBy)
        {
            _unitOfWork.LogData = LogData;
            // createdBy records which user the mail is sent as: the modifier on edit and the
            // creator on add.
            var createdBy = 0;
            var lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // The file name is checked before anything is saved, so a name with a path part
                // stops the request up front.
                if (!string.IsNullOrEmpty(newEmployeesRequest.FileName) && !IsPlainFileName(newEmployeesRequest.FileName))
                {
                    throw new ArgumentException("Invalid file name.", nameof(newEmployeesRequest));
                }

                // A TrackCode of 0 means no track was chosen. The caller's employee track for this
                // request type is used instead, and a lookup that returns 0 raises
                // TrackCodeRequired.
                if (newEmployeesRequest.TrackCode == 0)
                {
                    var employeeCode = _unitOfWork.WfCommenRepo.GetEmployeeCodeByUserCode(actioBy);
                    var result = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(employeeCode, (byte)RequestType.NewEmployees);

                    newEmployeesRequest.TrackCode = result != 0 ? result : throw new Exceptions.CustomException(WorkflowCommonRes.TrackCodeRequired);
                }

                // The Hijri dates are filled in only when blank. The modification date is
                // converted only on edit, when the request code is set; a null ModificationDate
                // converts DateTime.MinValue.
                if (string.IsNullOrEmpty(newEmployeesRequest.RequestDateHijri))
                {
                    newEmployeesRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(newEmployeesRequest.RequestDate);
                }
                if (string.IsNullOrEmpty(newEmployeesRequest.CreationDateHijri))
                {
                    newEmployeesRequest.CreationDateHijri = DateUtilities.ConvertDateToHijri(newEmployeesRequest.CreationDate);
                }
                if (string.IsNullOrEmpty(newEmployeesRequest.ModificationDateHijri))
                {
                    if (newEmployeesRequest.NewEmployeesRequestCode != null)
                    {
                        newEmployeesRequest.ModificationDateHijri = DateUtilities.ConvertDateToHijri(newEmployeesRequest.ModificationDate.GetValueOrDefault());
                    }
                }
                // A non-null request code means edit, and the mail is sent as ModifiedBy, or 0 if
                // that is null. Otherwise the request is added and the mail is sent as CreatedBy.
                if (newEmployeesRequest.NewEmployeesRequestCode != null)
                {
                    createdBy = newEmployeesRequest.ModifiedBy.GetValueOrDefault();
                    lstMailAddresses = Edit(newEmployeesRequest, actioBy);
                }
                else
                {
                    createdBy = newEmployeesRequest.CreatedBy;
                    lstMailAddresses = Add(newEmployeesRequest, actioBy);
                }
            }
            catch (Exception ex)
            {
                // Every failure above, including the ArgumentException and any CustomException, is
                // rethrown as a CustomException that carries only the message.
                throw new Exceptions.CustomException(ex.Message.ToString());
            }

            // The attachment is saved after the try block, and so after the commit in Add or Edit.
            // By then Add has copied the new code onto the DTO, which is what names the storage
            // folder. Errors from here on are not wrapped.
            if (newEmployeesRequest.FileName != null)
            {
                SaveAttachment(newEmployeesRequest);
            }

            #region Mail

            // Add and edit both send the same submit template.
            SendMail(newEmployeesRequest, createdBy, lstMailAddresses, EmailTemplateCodes.EmployeeSubmitNewRequestHumanResource);

            #endregion Mail
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <param name="actionBy"></param>
        /// <returns></returns>
        private List<EmployeeDto> Add(NewEmployeesRequestDto model, int actionBy)
        {
            // The new request is mapped from the DTO, including any child rows it carries, and
            // queued on the repository.
            var entity = _mapper.Map<NewEmployeesRequestDto, WF_NewEmployeesRequest>(model);
            _unitOfWork.NewEmployeesRequestRepo.Add(entity);
            // isAdd is true, so the whole signature chain is built for a new request.
            SaveNewEmployeesRequestSignatures(entity, true, out var lstMailAddresses, actionBy, out var userIdz);
            _unitOfWork.Commit();

            #region Mobile Notifications

            // The generated code is copied back onto the caller's DTO. SaveNewEmployeesRequest
            // relies on it afterwards for the attachment folder and the mail.
            model.NewEmployeesRequestCode = entity.NewEmployeesRequestCode;
            if (model.IsFromMobile)
            {
                var signatureId = _unitOfWork.NewEmployeesRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.NewEmployeesRequestCode.GetValueOrDefault());

                var firebaseNotifications = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (byte)RequestType.NewEmployees,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (byte)MobileNotificationTemplateCodes.Start,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.NewEmployeesRequestCode.GetValueOrDefault(),
                        SignatureId = signatureId,
                        RequestType = (byte)RequestType.NewEmployees,
                        RequestStatus = (byte)RequestStatus.Pending
                    }
                };
                // New requests use the Start notification template.
                SendFirebaseNotification(model, firebaseNotifications);
            }
            #endregion Mobile Notifications

            return lstMailAddresses;
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="model"></param>
        /// <param name="actionBy"></param>
        /// <returns></returns>
        private List<EmployeeDto> Edit(NewEmployeesRequestDto model, int actionBy)
        {
            // Each replacement row is stamped with the parent request code before mapping, so the
            // edited children link to this request.
            if (model.StaffReplacementNavigation.Any())
            {
                model.StaffReplacementNavigation.ForEach(p =>
                {
                    p.NewEmployeesRequestCode = model.NewEmployeesRequestCode.GetValueOrDefault();
                });
            }

            var entity = _mapper.Map<NewEmployeesRequestDto, WF_NewEmployeesRequest>(model);
            _unitOfWork.NewEmployeesRequestRepo.Edit(entity);
            // isAdd is false, so signatures are rebuilt only when the delete-and-add setting is
            // on. Either way the first signer is resolved and returned for mail.
            SaveNewEmployeesRequestSignatures(entity, false, out var lstMailAddresses, actionBy, out var userIdz);
            _unitOfWork.Commit();
            return lstMailAddresses;
        }

        /// <summary>
        /// SaveNewEmployeesRequestSignatures
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isAdd"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="actionBy"></param>
        /// <param name="userIdz"></param>
        public List<EmployeeDto> SaveNewEmployeesRequestSignatures(WF_NewEmployeesRequest entity, bool isAdd,
            out List<EmployeeDto> lstMailAddresses, int actionBy, out List<int> userIdz)
        {
            // The setting is read through Convert.ToBoolean. When it is true, editing a request
            // rebuilds its signatures just as adding does.
            var deleteSignatureAndAdd = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));
            // The acting user's EmployeeCode anchors every role lookup below. A null code is
            // looked up as 0.
            var user = _unitOfWork.SecurityUserRepo.GetById(actionBy);
            var currentUser = _unitOfWork.EmployeeRepo.GetById(user.EmployeeCode ?? 0);

            lstMailAddresses = new List<EmployeeDto>();
            userIdz = new List<int>();
            int? currentEmpCode = user.EmployeeCode;
            var track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            var signatures = new List<WF_NewEmployeesRequestSignature>();
            var roundsWithoutEmployees = 0;
            // The first signer is the lowest-numbered step that is not a Finance step. First
            // throws if the track has only Finance steps.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (byte)UserType.Finance).OrderBy(p => p.StepNumber).First();

            #region employees need to save at first

            // Works out who fills the step's role for the acting user's employee, for example that
            // employee's manager for a manager-type step.
            int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(user.EmployeeCode ?? 0, trackDetail.UserTypeId, trackDetail.UserId, "");
            var currentUserEmp = GetEmployeeByUserType(employeeType, trackDetail.UserTypeId, trackDetail.UserId);

            // The first step can never be skipped. If no user is found for it, the request cannot
            // be saved.
            if (currentUserEmp == null || currentUserEmp.UserId == 0)
            {
                throw new Exceptions.CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound,
                    GetUserTypeName(trackDetail.UserTypeId)));
            }

            // Delegation is looked up for the first signer only, as of the request's CreationDate.
            // A delegate that is found takes the first signer's place, but a delegate with user id
            // 0 is an error.
            var currentDelegateUser = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.CreationDate, currentUserEmp.EmployeeCode, RequestType.NewEmployees, currentEmpCode));
            if (currentDelegateUser != null && currentDelegateUser.UserId == 0)
            {
                throw new Exceptions.CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound,
                    GetUserTypeName(trackDetail.UserTypeId)));
            }

            // Only the first signer, or their delegate, is put on the mail list. Later signers are
            // not mailed here.
            lstMailAddresses.Add(currentDelegateUser ?? currentUserEmp);

            #endregion employees need to save at first

            #region Add currents

            // Without isAdd or the delete-and-add setting, signatures stays empty.
            // SaveRequestSignatures is then not called, and userIdz stays empty.
            if (isAdd || deleteSignatureAndAdd)
            {
                var userCode = currentDelegateUser?.UserId ?? currentUserEmp.UserId;
                // The first signature gets Turn Pending, which makes it the active one. Later
                // signatures get Turn No until their turn comes.
                signatures.Add(new WF_NewEmployeesRequestSignature
                {
                    UserCode = userCode,
                    StepNumber = trackDetail.StepNumber,
                    Turn = (byte)YesNo.Pending,
                    Approved = (byte)YesNo.Pending,
                    NewEmployeesRequestCode = entity.NewEmployeesRequestCode,
                    UserTypeCode = trackDetail.UserTypeId
                });
                // This walks the later non-Finance steps in the order WfTrackDetails holds them,
                // which is not re-sorted here. Each step that is skipped lowers the numbers of the
                // steps after it.
                foreach (var item in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (byte)UserType.Finance))
                {
                    int? empType = _unitOfWork.EmployeeRepo.GetEmployeeType(user.EmployeeCode ?? 0, item.UserTypeId, item.UserId, "");

                    var nextEmp = GetEmployeeByUserType(empType, item.UserTypeId, item.UserId);

                    if (nextEmp == null || nextEmp.UserId == 0)
                    {
                        // A step that cannot be resolved and is not Skippable aborts the whole
                        // save.
                        if (!item.Skippable)
                        {
                            throw new Exceptions.CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(item.UserTypeId)));
                        }

                        // Example, when the details come in step order: for steps 1, 2, 3 and 4
                        // where step 3 is skippable and unresolved, step 2 keeps 2 and step 4 is
                        // saved as 3.
                        roundsWithoutEmployees++;
                    }

                    // This test is the exact inverse of the one above, so only resolved users get
                    // a signature row.
                    if (nextEmp != null && nextEmp.UserId != 0)
                    {
                        signatures.Add(new WF_NewEmployeesRequestSignature
                        {
                            UserCode = nextEmp.UserId,
                            StepNumber = item.StepNumber - roundsWithoutEmployees,
                            Approved = (byte)YesNo.Pending,
                            Turn = (byte)YesNo.No,
                            NewEmployeesRequestCode = entity.NewEmployeesRequestCode,
                            UserTypeCode = item.UserTypeId
                        });
                    }
                }
            }

            #endregion Add current step

            if (signatures.Any())
            {
                entity.NewEmployeesRequestSignatureNavigationNavigation = signatures;
                _unitOfWork.NewEmployeesRequestRepo.SaveRequestSignatures(entity);
                // On an ordered track, only signers with StepNumber 1 are notified. Otherwise
                // every signer is notified, with each user id once. If the first non-Finance step
                // is numbered above 1, an ordered track notifies nobody.
                userIdz = signatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserCode).Distinct().ToList();
            }

            // Returns the same list that was handed out through lstMailAddresses.
            return lstMailAddresses;
        }

        /// <summary>
        /// ResetCancelRequest
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        /// <param name="actionDate"></param>
        /// <returns></returns>
        private WF_NewEmployeesRequest ResetCancelRequest(NewEmployeesRequestDto dto, long id, int actionBy, DateTime actionDate)
        {
            // Clearing the code makes the mapped entity a new row instead of an update of the
            // original.
            dto.NewEmployeesRequestCode = null;
            dto.MainType = (byte)RequestMainType.Canceled;
            dto.Canceled = false;
            // The original id is kept as CancelRequestNumber, cast to int.
            dto.CancelRequestNumber = (int)id;
            dto.RequestDate = actionDate;
            dto.RequestDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.CreatedBy = actionBy;
            // Both approvals are reset to 0 so that the cancel request starts undecided. The
            // request and Hijri dates take the cancel action's date.
            dto.DepartmentApproval = 0;
            dto.HRApproval = 0;
            var cancelRequest = _mapper.Map<WF_NewEmployeesRequest>(dto);
            return cancelRequest;
        }

        /// <summary>
        /// SendMail
        /// </summary>
        /// <param name="newEmployeesRequest"></param>
        /// <param name="actionBy"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="emailTemplateCodes"></param>
        private void SendMail(NewEmployeesRequestDto newEmployeesRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            // A request with a null code is mailed with RequestId 0.
            var sendMailDto = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForRequest(newEmployeesRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = newEmployeesRequest.NewEmployeesRequestCode.GetValueOrDefault(),
                TrackCode = newEmployeesRequest.TrackCode,
                RequestTypeId = (byte)RequestType.NewEmployees
            };

            SendRequestMail(sendMailDto);
        }

        /// <summary>
        /// GetEmailTemplateForRequest
        /// </summary>
        /// <param name="model"></param>
        /// <param name="emailTemplateCodes"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="userCode"></param>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForRequest(NewEmployeesRequestDto model, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            // The signatory in the template is the user who sent the mail (actionBy), not always
            // the creator.
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode ?? 0);
            var dbTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((byte)emailTemplateCodes, null, null);
            var template = _mapper.Map<EmailTemplateDto>(dbTemplate);
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(model.PositionCode);
            var fields = GetTemplateFields(model, lstMailAddresses, securityUser, currentEmployee, position);
            // Only the body is run through RazorParse; the subject is not.
            template.Body = template.Body.RazorParse(fields);

            // The subject gets a space and the acting employee's Arabic or English name. A code
            // that matches neither case adds only the space. For example, "New request" with
            // CurrentEmployeeEn becomes "New request " followed by the employee's Name.
            if (template.SubjectAppendCode != null)
            {
                var subjectAppendWord = string.Empty;
                switch (template.SubjectAppendCode.GetValueOrDefault())
                {
                    case (byte)SubjectAppendItems.CurrentEmployeeAr:
                        subjectAppendWord = currentEmployee.ArabicName;
                        break;

                    case (byte)SubjectAppendItems.CurrentEmployeeEn:
                        subjectAppendWord = currentEmployee.Name;
                        break;
                }

                template.Subject = template.Subject + " " + subjectAppendWord;
            }

            return template;
        }

        /// <summary>
        /// GetTemplateFields
        /// </summary>
        /// <param name="model"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="securityUser"></param>
        /// <param name="currentEmployee"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private static NewEmployeesRequestFields GetTemplateFields(NewEmployeesRequestDto model,
            List<EmployeeDto> lstMailAddresses, SecurityUser securityUser, Employee currentEmployee, Position position)

        {
            string receiverUserNameAr;
            string receiverUserNameEn;

            // The receiver name depends on the mailing list: a generic all-recipients wording when
            // it has more than one entry, that person's names when it has exactly one, and empty
            // strings when it is empty.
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

            // The signatory falls back to the security user's names when there is no employee
            // record. The position name is null when the position lookup fails, and the request
            // date is formatted as yyyy-MM-dd.
            var result = new NewEmployeesRequestFields
            {
                RequestDate = model.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                RequiredNumber = model.RequiredNumber,
                ExpectedCommencementDate = model.ExpectedCommencementDate,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic
                    ? position?.ArabicName
                    : position?.Name,
                AdditionalStaffCount = model.AdditionalStaffCount,
                ReplacementCount = model.ReplacementCount,
                ReasonForAdditionalStaff = model.ReasonForAdditionalStaff,
                ProposedSalary = model.ProposedSalary,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn
            };
            return result;
        }

        /// <summary>
        /// RemoveAttachment
        /// </summary>
        /// <param name="entity"></param>
        private async Task RemoveAttachment(WF_NewEmployeesRequest entity)
        {
            // Mapped to a DTO only to read FileName and the request code.
            var item = _mapper.Map<NewEmployeesRequestDto>(entity);

            if (!string.IsNullOrEmpty(item.FileName))
            {
                // The storage backend is chosen by a configuration flag, and SaveAttachment reads
                // the same flag.
                var hasAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                if (hasAzure)
                {
                    #region Azure

                    var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    // The folder name is the request code padded to seven digits (42 becomes
                    // 0000042), and the request type is padded to three digits.
                    var saveFolder = item.NewEmployeesRequestCode.GetValueOrDefault().ToString("0000000");
                    var azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, saveFolder, ((int)RequestType.NewEmployees).ToString("000"));
                    // In Azure storage the whole request folder is deleted, not just the named
                    // file.
                    await azureStorageManagement.DeleteFolder();

                    #endregion Azure
                }
                else
                {
                    #region Local, DataBase

                    var storage = new LocalStorageManagement();
                    var path = storage.GetWorkFlowPathAttachment(item.NewEmployeesRequestCode.GetValueOrDefault(), RequestType.NewEmployees);
                    // Locally, only the named file is deleted, and only if the stored name passes
                    // IsPlainFileName; otherwise nothing is removed.
                    if (IsPlainFileName(item.FileName))
                    {
                        var filePath = Path.Combine(path, item.FileName);
                        if (File.Exists(filePath)) File.Delete(filePath);
                    }

                    #endregion Local, DataBase
                }
            }
        }

        /// <summary>
        /// SaveAttachment
        /// </summary>
        /// <param name="model"></param>
        private void SaveAttachment(NewEmployeesRequestDto model)
        {
            // Nothing happens unless there is a name, Base64 content and a plain file name. Bad
            // Base64 makes FromBase64String throw in the Azure branch.
            if (!string.IsNullOrEmpty(model.FileName) && !string.IsNullOrEmpty(model.FileBase64) && IsPlainFileName(model.FileName))
            {
                var hasAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                if (hasAzure)
                {
                    #region Azure

                    var fileBuffer = Convert.FromBase64String(model.FileBase64);
                    var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var saveFolder = model.NewEmployeesRequestCode.GetValueOrDefault().ToString("0000000");
                    var azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, saveFolder, ((int)RequestType.NewEmployees).ToString("000"));
                    var stream = new MemoryStream(fileBuffer);
                    // DeleteFolder runs before UploadFile, and each call blocks the thread until
                    // it completes.
                    azureStorageManagement.DeleteFolder().GetAwaiter().GetResult();
                    azureStorageManagement.UploadFile(model.FileName, stream).GetAwaiter().GetResult();

                    #endregion Azure
                }
                else
                {
                    #region Local, DataBase

                    var storage = new LocalStorageManagement();
                    var workFlowPath = storage.GetWorkFlowPathAttachment(model.NewEmployeesRequestCode.GetValueOrDefault(), RequestType.NewEmployees);
                    // Locally, the Base64 content and name are handed to LocalStorageManagement to
                    // write under the request's attachment path.
                    storage.SaveFile(workFlowPath, model.FileBase64, model.FileName);

                    #endregion Local, DataBase
                }
                // The temporary upload copy is deleted after a save in either backend.
                DeleteFileFromTemp(model.FileName);
            }
        }

        protected string GetWorkFlowSourceFileAttachment(string fileName)
        {
            // The temp path is TempArchiveFolder joined by plain concatenation with the current
            // ActionBy padded to seven digits, so any separator must already end
            // TempArchiveFolder. For example, ActionBy 15 gives a folder ending in 0000015.
            var tempCode = ApplicationContext.ConnectionManager.ActionBy.ToString("0000000");
            return Path.Combine(ApplicationContext.AppConfiguration.TempArchiveFolder + tempCode, fileName);
        }

        private void DeleteFileFromTemp(string fileName)
        {
            // Names that are not plain are ignored here, so no path outside the temp folder is
            // deleted.
            if (!IsPlainFileName(fileName)) return;
            var path = GetWorkFlowSourceFileAttachment(fileName);
            if (File.Exists(path)) File.Delete(path);
        }

        private static bool IsPlainFileName(string fileName)
        {
            // Accepts only a bare file name. Empty, "." and "..", any slash or backslash, invalid
            // file-name characters, and anything Path.GetFileName would shorten are all rejected.
            // For example, "cv.pdf" passes and "a/cv.pdf" fails.
            return !string.IsNullOrEmpty(fileName)
                && fileName != "." && fileName != ".."
                && fileName.IndexOfAny(new[] { '/', '\\' }) < 0
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && Path.GetFileName(fileName) == fileName;
        }

        /// <summary>
        /// SendFirebaseNotification
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="firebaseNotification"></param>
        private void SendFirebaseNotification(NewEmployeesRequestDto requestDto,
            FirebaseNotificationCommenDto firebaseNotification)
        {
            // Fills in the rendered template first, then hands the DTO to the inherited
            // single-argument overload to send it.
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);

            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// GetNotificationTemplateForRequest
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="firebaseNotification"></param>
        /// <returns></returns>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(NewEmployeesRequestDto requestDto,
            FirebaseNotificationCommenDto firebaseNotification)
        {
            // The signatory is the request's creator here, unlike mail, which uses the user who
            // acted.
            var securityUser = _unitOfWork.SecurityUserRepo.GetById(requestDto.CreatedBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode ?? 0);
            var dbTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var template = _mapper.Map<MobileNotificationTemplateDto>(dbTemplate);
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(requestDto.PositionCode);
            var fields = GetTemplateFields(requestDto, firebaseNotification.MailingList, securityUser, currentEmployee, position);
            // Both the English and Arabic bodies are rendered with the same fields, and receiver
            // names come from the notification's MailingList.
            template.Body = template.Body.RazorParse(fields);
            template.Arabic_Body = template.Arabic_Body.RazorParse(fields);
            return template;
        }

        public List<SecurityUserDto> FindUsersByGroup(int locationCode, int userCode, int? groupCode)
        {
            // The location-mandatory setting is passed to the repository search as its branch
            // flag.
            var branchSetup = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.LocationManadatory)));
            var result = _unitOfWork.SecurityUserRepo.FindUsersByGroup(locationCode, userCode, branchSetup, groupCode);
            return _mapper.Map<List<SecurityUser>, List<SecurityUserDto>>(result);
        }

        #endregion Private Methods
    }
}
