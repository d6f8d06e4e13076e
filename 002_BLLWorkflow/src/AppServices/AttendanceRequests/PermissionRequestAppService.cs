/*
 * Serves permission requests: paged lists, details with the stored attachment as Base64,
 * validation, saving with approval signatures, removal, and cancellation through a new linked
 * request. A save runs ValidatePermissionRequest, fills the year, period and Hijri dates, and then
 * calls Add or Edit. Add or Edit writes the record and its signatures through
 * SavePermissionRequestSignatures and commits the shared unit of work. Only after that does the
 * save store the attachment and send mail. For attachments, a config parameter is read on each
 * call to choose between Azure storage and a local folder, and local file names are confined to
 * the request's folder by GetFilePathInFolder.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AttendanceRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.AttendanceRequests.Resource;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System.Linq;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Helpers called here but not defined in this class, such as SendRequestMail,
    /// SendFirebaseNotification, GetEmployeeByUserType, GetUserTypeName, MapFromEmpDelegation and
    /// LogData, are inherited members, because the class is not partial.
    /// </summary>
    public class PermissionRequestAppService : WFCommonRequestFunctions, IPermissionRequestAppService
    {
        /// <summary>
        /// Holds the same unit of work handed to the base constructor, so repositories and Commit
        /// are shared with the inherited helpers.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Holds the same mapper instance that is passed to the base class.
        /// </summary>
        private readonly IMapper _mapper;
        public PermissionRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }
        /// <summary>
        /// Declared async but contains no await, so it runs synchronously and returns an already
        /// completed task.
        /// </summary>
        public async Task<PagingResult<PermissionRequestDto>> GetAll(RequestSearchDto search)
        {
            RequestSearchModel requestSearchModel = this._mapper.Map<RequestSearchModel>(search);
            // Returns one page of entities. The paging itself happens in the repository, driven by
            // the mapped search model.
            var model = this._unitOfWork.PermissionRequestRepo.GetAll(requestSearchModel);
            // Flattens the signatures of every entity on the page once. Each mapped DTO can then
            // get its approval flag by matching PermissionRequestId, without going back to the
            // entities.
            List<PermissionRequestSignature> listRequestSignatures = model.Items.SelectMany(p => p.PermissionRequestSignatures).ToList();
            PagingResult<PermissionRequestDto> listObj = this._mapper.Map<PagingResult<PermissionRequestDto>>(model);
            listObj.Items.ForEach(p =>
            {
                                    // One repository call per row on the page. A null id is passed
                                    // as 0.
                                    p.TrackCanceledExist = this._unitOfWork.PermissionRequestRepo.TrackCanceledExist(p.PermissionRequestId.GetValueOrDefault());

                                    // An Approved value of 1 or 2 counts as an action already
                                    // taken on the request. A DTO with a null id is compared as 0.
                                    p.HaveAnyApproval = listRequestSignatures.Where(x => x.PermissionRequestId == p.PermissionRequestId.GetValueOrDefault()).Any(s => s.Approved == 1 || s.Approved == 2);
                                    // The flag is only ever set to true here. When the creator
                                    // differs from the searching user, IsEdit keeps whatever value
                                    // the mapper gave it.
                                    if (p.AddBy == requestSearchModel.SrchUserId)// show button Ediit
                                    {
                                        p.IsEdit = true;
                                    }
                                });
            return listObj;
        }
        /// <summary>
        /// Mutates the DTO it is given and returns that same DTO. An empty or null path leaves
        /// FileBase64 untouched.
        /// </summary>
        public async Task<PermissionRequestDto> GetAttachment(PermissionRequestDto permissionDto, bool _isAzureWorked)
        {
            if (!string.IsNullOrEmpty(permissionDto.AttachementFilePath))
            {
                // The long id is cast to int before the storage folder name is built, so ids above
                // int.MaxValue wrap in an unchecked context.
                permissionDto.FileBase64 = _isAzureWorked ? await GetAttachmentAzure((int)permissionDto.PermissionRequestId.GetValueOrDefault(), permissionDto.AttachementFilePath)
                          : GetAttachmentNotAzure((int)permissionDto.PermissionRequestId.GetValueOrDefault(), permissionDto.AttachementFilePath);
            }
            return permissionDto;
        }
        /// <summary>
        /// Builds a display view of one request, with names in the current language. It throws
        /// NotExistException when the request is missing.
        /// </summary>
        public async Task<PermissionRequestDetailsDto> GetDetails(long id)
        {
            var entity = this._unitOfWork.PermissionRequestRepo.GetDetails(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // First throws InvalidOperationException if no lookup row has the request's
            // TimePermissionCode. The kind lookup on the next line works the same way for
            // ComeLateOrOutEarly.
            var permissionType = this._unitOfWork.WfCommenRepo.GetTimePermissionsType().First(a => a.TimePermissionCode == entity.TimePermissionCode);
            var permissionKind = this._unitOfWork.WfCommenRepo.GetTimePermissionsKind().First(a => a.ComeLateOrOutEarly == entity.ComeLateOrOutEarly);
            // Position, section and department may come back null. The initializer below guards
            // them with ?., so a missing one gives a null name.
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(entity.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(entity.EmployeeCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(entity.EmployeeCodeNavigation.DepartmentCode);
            string FileBase64 = string.Empty;
            var permissionRequestDto = this._mapper.Map<PermissionRequestDto>(entity);
            if (!string.IsNullOrEmpty(permissionRequestDto.AttachementFilePath))
            {
                // The setting decides whether the attachment is read from Azure or from disk.
                // Convert.ToBoolean turns a null value into false.
                bool _isAzureWorked = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                // GetAttachment writes FileBase64 onto permissionRequestDto, which the initializer
                // below reads as Filebase64.
                await this.GetAttachment(permissionRequestDto, _isAzureWorked);
            }
            // Every localized pair is chosen by comparing CurrentLanguage with Arabic. Employee,
            // creator and status navigations are dereferenced without null guards, while position,
            // section and department are guarded.
            return new PermissionRequestDetailsDto
            {
                EmployeeId = entity.EmployeeId,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.EmployeeCodeNavigation.ArabicName : entity.EmployeeCodeNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                PermissionType = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? permissionType.Arabic_Name : permissionType.Name,
                PermissionKind = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? permissionKind.Arabic_Name : permissionKind.Name,
                PermissionsDate = entity.PermissionsDate,
                PermissionsDateHijri = entity.PermissionsDateHijri,
                TimeFrom = permissionRequestDto.TimeFromFormatted,
                TimeTo = permissionRequestDto.TimeToFormatted,
                TotalMinutes = entity.TotalMinutes,
                Reason = entity.Reason,
                AddByName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.CreatedByNavigation.Arabic_Name : entity.CreatedByNavigation.Name,
                AddDate = entity.AddDate,
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.WfRequestStatus.RequestStatusName : entity.WfRequestStatus.RequestStatusNameEn,
                AddBy = entity.AddBy,
                HaveAnyApproval= entity.PermissionRequestSignatures.Any(s=>s.Approved==1 || s.Approved==2),
                Closed= entity.Closed.GetValueOrDefault(),
                MainType= entity.MainType,
                Filebase64= permissionRequestDto.FileBase64,
                AttachementFilePath=entity.AttachementFilePath
            };
        }
        /// <summary>
        /// Returns the full mapped DTO rather than the display view. Like GetDetails, it loads the
        /// attachment only when a path is stored and throws NotExistException when the record is
        /// missing.
        /// </summary>
        public async Task<PermissionRequestDto> GetById(long id)
        {

            var model = this._unitOfWork.PermissionRequestRepo.GetById(id);
            if (model == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var permissionDto = this._mapper.Map<PermissionRequestDto>(model);
            if (!string.IsNullOrEmpty(permissionDto.AttachementFilePath))
            {
                bool _isAzureWorked = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await this.GetAttachment(permissionDto, _isAzureWorked);
            }
            return permissionDto;
        }
        /// <summary>
        /// Reads one attachment from Azure storage and returns it as Base64. Any exception returns
        /// an empty string, so a missing blob and a failed read look the same to the caller.
        /// </summary>
        private async Task<string> GetAttachmentAzure(int permissionRequestId, string attachementFilePath)
        {
            try
            {
                // An unset WorkFlowFolder becomes an empty string rather than null.
                var AzureFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                // Pads the id to seven digits, so id 42 becomes "0000042". The same folder naming
                // is used in RemoveAttachment and SaveAttachment, so all three address the same
                // location.
                var requestFolderName = permissionRequestId.ToString("0000000");
                var _azureStorageManagement = new AzureStorageManagement(BLL.Workflow.Helper.AzureServicePlanEnum.Plan1,
                                        AzureFolder, requestFolderName, ((int)RequestType.Permissions).ToString("000"));
                var content = await _azureStorageManagement.ReadFile(attachementFilePath);
                string _fileBase64 = Convert.ToBase64String(content, 0, content.Length);
                return _fileBase64;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads an attachment from the request's local folder. It returns an empty string when the
        /// name resolves outside that folder or when any exception occurs, and null when ReadFile
        /// returns null.
        /// </summary>
        private string GetAttachmentNotAzure(int permissionRequestId, string attachementFilePath)
        {
            try
            {
                string _fileBase64 = null;
                var _localStorageManagement = new LocalStorageManagement();
                // Confines the stored file name to the request's attachment folder before anything
                // is read.
                var SourceFolderPath = GetFilePathInFolder(
                      _localStorageManagement.GetWorkFlowPathAttachment(permissionRequestId, RequestType.Permissions)
                     , attachementFilePath);
                if (SourceFolderPath == null)
                {
                    return string.Empty;
                }
                var content = _localStorageManagement.ReadFile(SourceFolderPath);
                if (content != null)
                {
                    _fileBase64 = Convert.ToBase64String(content, 0, content.Length);
                }
                return _fileBase64;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Resolves fileName under folderPath and returns the absolute path, or null if the result
        /// lies outside the folder. A null or empty folderPath means the current directory.
        /// </summary>
        private static string GetFilePathInFolder(string folderPath, string fileName)
        {
            // GetFullPath resolves "." and ".." segments and makes the base path absolute, so the
            // prefix test below compares normalized paths.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            // The trailing separator stops a sibling folder from passing the prefix test. Without
            // it, a base of ".../0000042" would also accept ".../00000421/x".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // Example: base "/att/0000042/" with "a.pdf" gives "/att/0000042/a.pdf", which is
            // accepted. "../x.pdf" gives "/att/x.pdf", which is rejected. An absolute fileName
            // replaces the base inside Path.Combine and so must itself lie inside the folder.
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // The comparison ignores case. A null fileName makes Path.Combine throw
            // ArgumentNullException before this point.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }
        /// <summary>
        /// Maps a request loaded without its signatures. It throws NotExistException when no record
        /// exists.
        /// </summary>
        public PermissionRequestDto GetWithOutSigById(long id)
        {
            var model = this._unitOfWork.PermissionRequestRepo.GetWithOutSigById(id);
            if (model != null)
                return this._mapper.Map<PermissionRequestDto>(model);
            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }
        /// <summary>
        /// Deletes a request. Only its creator may do this, and only while no signature has
        /// Approved 1 or 2. It returns Commit's result.
        /// </summary>
        public async Task<int> Remove(long id, int actionBy)
        {
            // LogData is handed to the unit of work before any change, so the following writes
            // carry it.
            this._unitOfWork.LogData = LogData;
            var entity = this._unitOfWork.PermissionRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Both refusals, "already acted on" and "not the creator", raise the same
            // CustomException message.
            if (entity.PermissionRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2) || entity.AddBy != actionBy)
                throw new CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            // The attachment is deleted before the record is removed and committed. A Commit that
            // throws does not restore the file.
            await RemoveAttachment(entity);
            this._unitOfWork.PermissionRequestRepo.Remove(entity);
            return this._unitOfWork.Commit();
        }
        /// <summary>
        /// Maps the entity to a DTO to read its id and attachment path. Nothing happens when no
        /// path is stored.
        /// </summary>
        private async Task RemoveAttachment(PermissionRequest entity)
        {
            var permissionDto = this._mapper.Map<PermissionRequestDto>(entity);
            if (!string.IsNullOrEmpty(permissionDto.AttachementFilePath))
            {
                bool _isAzureWorked = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                if (_isAzureWorked)
                {
                    var AzureFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var requestFolderName = (permissionDto.PermissionRequestId.GetValueOrDefault()).ToString("0000000");
                    var _azureStorageManagement = new AzureStorageManagement(BLL.Workflow.Helper.AzureServicePlanEnum.Plan1,
                                            AzureFolder, requestFolderName, ((int)RequestType.Permissions).ToString("000"));
                    // On Azure the whole request folder is deleted, not just the named file.
                    await _azureStorageManagement.DeleteFolder();
                }
                else
                {
                    var _localStorageManagement = new LocalStorageManagement();
                    var SourceFolderPath = GetFilePathInFolder(
                          _localStorageManagement.GetWorkFlowPathAttachment(permissionDto.PermissionRequestId.GetValueOrDefault(), RequestType.Permissions)
                         , permissionDto.AttachementFilePath);
                    // Locally, only the single named file is deleted. A name that resolves outside
                    // the folder, or a file that is not there, is skipped without error.
                    if (SourceFolderPath != null && File.Exists(SourceFolderPath))
                    {
                        File.Delete(SourceFolderPath);
                    }
                }
            }
        }
        /// <summary>
        /// Creates or updates a request: validation, date fields, then Add or Edit, attachment
        /// storage and mail. The id argument only reaches ValidatePermissionRequest, where a value
        /// above zero changes the date window.
        /// </summary>
        public async Task SavePermissionRequest(PermissionRequestDto permissionRequest, long id = 0)
        {
            this._unitOfWork.LogData = LogData;
            int actionBy = 0;
            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // A track code of 0 means none was supplied. The employee's track for the
                // Permissions type is looked up, and a result of 0 throws TrackCodeRequired.
                if (permissionRequest.TrackCode == 0)
                {
                    int TrackCode = this._unitOfWork.WfCommenRepo.GetEmployeeTrackCode(permissionRequest.EmployeeId, Convert.ToInt32(RequestType.Permissions));
                    permissionRequest.TrackCode = TrackCode != 0 ? TrackCode : throw new CustomException(WorkflowCommonRes.TrackCodeRequired);
                }
                // Cuts the time of day, so the date comparisons in validation and the Hijri
                // conversion work on the calendar date alone.
                permissionRequest.PermissionsDate = permissionRequest.PermissionsDate.Date;
                // ValidatePermissionRequest either returns true or throws, so this block runs
                // whenever no exception is raised.
                if (ValidatePermissionRequest(permissionRequest, id))
                {
                    bool isHijri = ApplicationContext.AppConfiguration.IsHijri;
                    int PermissionMissionNo = Convert.ToInt32(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFPermissionMissionNo)));
                    // In Gregorian mode, the year and period come from PermissionsDate unless the
                    // type is the configured mission type. For that type, the supplied PYear and
                    // Period are kept.
                    if (!isHijri && permissionRequest.TimePermissionCode != PermissionMissionNo)
                    {
                        permissionRequest.PYear = (short)permissionRequest.PermissionsDate.Year;
                        permissionRequest.Period = (byte)permissionRequest.PermissionsDate.Month;
                    }
                    else if (isHijri)
                    {
                        if (string.IsNullOrEmpty(permissionRequest.PermissionsDateHijri))
                        {
                            permissionRequest.PermissionsDateHijri = DateUtilities.ConvertDateToHijri(permissionRequest.PermissionsDate);
                        }
                        // Assumes a "yyyy/MM/dd" layout. The year is the first four characters.
                        // The month runs from index 5 to the last '/', so "1445/09/12" gives
                        // Substring(5, 2) = "09", that is 9, and "1445/9/12" gives "9".
                        permissionRequest.PYear = Convert.ToInt16(permissionRequest.PermissionsDateHijri.Substring(0, 4));
                        permissionRequest.Period = Convert.ToByte(permissionRequest.PermissionsDateHijri.Substring(5, permissionRequest.PermissionsDateHijri.LastIndexOf("/") - 5));
                    }
                    if (string.IsNullOrEmpty(permissionRequest.AddDateHijri))
                    {
                        permissionRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(permissionRequest.AddDate);
                    }
                    // In Hijri mode an empty Hijri date is already filled before the period is
                    // read. Otherwise it is filled here.
                    if (string.IsNullOrEmpty(permissionRequest.PermissionsDateHijri))
                    {
                        permissionRequest.PermissionsDateHijri = DateUtilities.ConvertDateToHijri(permissionRequest.PermissionsDate);
                    }
                    // A present id means an update. In that case the mail names LastChangeBy as
                    // the actor, and for a new request it names AddBy.
                    if (permissionRequest.PermissionRequestId.HasValue)
                    {
                        actionBy = permissionRequest.LastChangeBy.GetValueOrDefault();
                        lstMailAddresses = Edit(permissionRequest);
                    }
                    else
                    {
                        actionBy = permissionRequest.AddBy;
                        lstMailAddresses = Add(permissionRequest);
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including the CustomException thrown by validation, is rethrown
                // as a new CustomException that carries only the message. The original exception
                // type and stack are dropped.
                throw new CustomException(e.Message.ToString());
            }
            // Runs after Add or Edit has committed, so a new request already has the
            // PermissionRequestId that names its storage folder. SaveAttachment also requires
            // FileBase64 to be non-empty.
            if (permissionRequest.AttachementFilePath != null)
            {
                await this.SaveAttachment(permissionRequest);
            }
            // The NewPermissionRequest template is used for both creation and update.
            this.SendMail(permissionRequest, actionBy, lstMailAddresses, EmailTemplateCodes.NewPermissionRequest);
        }
        /// <summary>
        /// Inserts the request and its full signature chain, commits once, and returns the
        /// first-step mail recipients.
        /// </summary>
        private List<EmployeeDto> Add(PermissionRequestDto model)
        {
            var entity = this._mapper.Map<PermissionRequestDto, PermissionRequest>(model);
            this._unitOfWork.PermissionRequestRepo.Add(entity);
            List<EmployeeDto> lstMailAddresses;
            List<int> userIdz;
            // With isAdd true, a signature is built for each resolvable track step and attached to
            // the entity before the single Commit.
            this.SavePermissionRequestSignatures(entity, true, out lstMailAddresses, out userIdz);
            this._unitOfWork.Commit();
            // Copies the id held by the entity after Commit back to the DTO. SavePermissionRequest
            // then uses it for the attachment folder and the mail.
            model.PermissionRequestId = entity.PermissionRequestId;
            if (model.IsFromMobile)
            {
                // Looks up the signature the notification should point to, using the request id
                // that was just committed.
                long SignatureId = this._unitOfWork.PermissionRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.PermissionRequestId.GetValueOrDefault());
                FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto()
                {
                    UserIdz = userIdz,
                    RequestType = (byte)RequestType.Permissions,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)MobileNotificationTemplateCodes.NewPermissionRequest,
                    FirebaseRequestDataDto =
                    new FirebaseRequestDataDto
                    {
                        RequestId = model.PermissionRequestId.GetValueOrDefault(),
                        SignatureId = SignatureId,
                        RequestType = (byte)RequestType.Permissions,
                        RequestStatus = (byte)RequestStatuses.Pending//New
                    }
                };
                // Attaches a rendered mobile template and sends the push notification. This
                // happens only for requests flagged IsFromMobile.
                this.SendFirebaseNotification(model, firebaseNotification);
            }

            return lstMailAddresses;
        }
        /// <summary>
        /// Updates the request. With isAdd false no signatures are built or saved, so only the
        /// first-step recipients are worked out for the mail.
        /// </summary>
        private List<EmployeeDto> Edit(PermissionRequestDto model)
        {
            var entity = this._mapper.Map<PermissionRequestDto, PermissionRequest>(model);
            this._unitOfWork.PermissionRequestRepo.Edit(entity);
            List<EmployeeDto> lstMailAddresses;
            List<int> userIdz;
            this.SavePermissionRequestSignatures(entity, false, out lstMailAddresses, out userIdz);
            this._unitOfWork.Commit();
            return lstMailAddresses;
        }
        /// <summary>
        /// Stores the attachment only when both the file name and the Base64 content are non-empty.
        /// Convert.FromBase64String throws FormatException on malformed content.
        /// </summary>
        private async Task SaveAttachment(PermissionRequestDto model)
        {
            if (!string.IsNullOrEmpty(model.AttachementFilePath) && !string.IsNullOrEmpty(model.FileBase64))
            {
                bool _isAzureWorked = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                if (_isAzureWorked)
                {
                    var AzureFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var requestFolderName = (model.PermissionRequestId.GetValueOrDefault()).ToString("0000000");
                    var _azureStorageManagement = new AzureStorageManagement(BLL.Workflow.Helper.AzureServicePlanEnum.Plan1,
                                                        AzureFolder, requestFolderName, ((int)RequestType.Permissions).ToString("000"));

                    var stream = new MemoryStream(Convert.FromBase64String(model.FileBase64));
                    // Deleting the request's folder before the upload leaves the new file as the
                    // only content in that Azure folder.
                    await _azureStorageManagement.DeleteFolder();
                    await _azureStorageManagement.UploadFile(model.AttachementFilePath, stream);
                }
                else
                {
                    var _localStorageManagement = new LocalStorageManagement();
                    var DestFolderPath = _localStorageManagement.GetWorkFlowPathAttachment(model.PermissionRequestId.GetValueOrDefault(), RequestType.Permissions);
                    // This ArgumentException is raised after the record is already committed, and
                    // it lies outside SavePermissionRequest's try, so it reaches the caller as an
                    // ArgumentException.
                    if (GetFilePathInFolder(DestFolderPath, model.AttachementFilePath) == null)
                    {
                        throw new ArgumentException("Invalid attachment file name.", nameof(model.AttachementFilePath));
                    }
                    _localStorageManagement.SaveFile(DestFolderPath, model.FileBase64, model.AttachementFilePath);
                }
            }
        }
        /// <summary>
        /// Chooses the email template by code and by the employee's level, then renders the body
        /// with Razor over the request fields. userCode names the acting user, whose names sign the
        /// message.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(PermissionRequestDto permissionRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            EmployeeInfo employee = this._unitOfWork.EmployeeRepo.GetEmployeeInfo(permissionRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var securityUser = this._unitOfWork.SecurityUserRepo.GetById(userCode);
            // The acting user's employee record is looked up through the security user's
            // EmployeeCode, with 0 when that code is null. If this yields no record,
            // GetTemplateFields falls back to the security user's own names.
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var permissionType = _unitOfWork.WfCommenRepo.GetTimePermissionsType().First(a => a.TimePermissionCode == permissionRequest.TimePermissionCode);
            var result = this._unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);
            var emailTemplateDto = this._mapper.Map<EmailTemplateDto>(result);
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(GetTemplateFields(permissionRequest, lstMailAddresses, employee, securityUser, currentEmployee, permissionType));
            // When an append code is set, a space and the selected employee name are added to the
            // subject. Any other code adds only the space.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                string appendSubject = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        appendSubject = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        appendSubject = employee.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + appendSubject;
            }
            return emailTemplateDto;
        }
        /// <summary>
        /// Builds the Razor model shared by the mail and mobile templates. It is static and reads
        /// only its arguments.
        /// </summary>
        private static PermissionRequestFields GetTemplateFields(PermissionRequestDto permissionRequest, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee, DAL.Workflow.Entities.BasicData.TimePermissionsType permissionType)
        {
            string receiverUserAr;
            string receiverUserEn;
            // With more than one recipient, the fixed Arabic and English words for "all" are used.
            // With exactly one, that recipient's names are used. With none, both are empty.
            if (lstMailAddresses.Count > 1)
            {
                receiverUserAr = "جميعاً";
                receiverUserEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                receiverUserAr = lstMailAddresses[0].Arabic_Name;
                receiverUserEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                receiverUserAr = string.Empty;
                receiverUserEn = string.Empty;
            }
            // Dates are formatted as yyyy-MM-dd. The signatory comes from the acting user's
            // employee record when one exists, and otherwise from the security user.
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
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = receiverUserAr,
                ReceiverUserNameEn = receiverUserEn,
            };
        }
        /// <summary>
        /// Renders the template with actionBy as the signatory and passes the recipients, request
        /// id and track to the inherited SendRequestMail.
        /// </summary>
        private void SendMail(PermissionRequestDto permissionRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            SendCommonMailDto sendCommonMailDto = new SendCommonMailDto()
            {
                EmailTemplateDto = this.GetEmailTemplateForRequest(permissionRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = permissionRequest.PermissionRequestId.GetValueOrDefault(),
                TrackCode = permissionRequest.TrackCode,
                RequestTypeId = (int)RequestType.Permissions
            };
            this.SendRequestMail(sendCommonMailDto);
        }
        /// <summary>
        /// Runs the checks in order, and the first failure throws a CustomException with its own
        /// message. It returns true only after all of them pass.
        /// </summary>
        public bool ValidatePermissionRequest(PermissionRequestDto permissionRequest, long id = 0L)
        {
            // Single throws when no permission type, or more than one, has the request's code.
            var timePermissionsType = this._mapper.Map<TimePermissionsTypeDto>(_unitOfWork.WfCommenRepo.GetTimePermissionsType().Single(p => p.TimePermissionCode == permissionRequest.TimePermissionCode));
            // All of the employee's requests are loaded once. They are reused by the overlap,
            // daily, monthly and flexible-minutes checks.
            var employeeRequestsData = this._unitOfWork.PermissionRequestRepo.GetEmployeePermissionRequests(permissionRequest.EmployeeId);
            var EmployeeRequests = this._mapper.Map<List<PermissionRequestDto>>(employeeRequestsData);
            // Updates are allowed only when no signature has Approved 1 or 2, the request is of
            // the Normal main type, and the editor is its creator. The empty branch means the
            // update passes.
            if (permissionRequest.PermissionRequestId > 0)
            {
                var ent = this._unitOfWork.PermissionRequestRepo.GetById(Convert.ToInt64(permissionRequest.PermissionRequestId));
                if (!ent.PermissionRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2) && ent.MainType == (byte)PermissionMainTypes.Normal && ent.AddBy == permissionRequest.LastChangeBy)
                {

                }
                else
                {
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }
            // Overlapping times on the same date are refused before any count or minute limit is
            // checked.
            if (CheckDuplicatePermissionRequest(permissionRequest, EmployeeRequests))
            {
                throw new CustomException(PermissionRequestRes.MsgEmployeeHaveOverlappedRequests);
            }

            if (!this._unitOfWork.WfCommenRepo.CheckIsValidTrack(permissionRequest.EmployeeId, (int)RequestType.Permissions, permissionRequest.TrackCode))
            {
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }
            if (CheckMaxPermissionRequestsPerDay(permissionRequest, EmployeeRequests, timePermissionsType))
            {
                throw new CustomException(PermissionRequestRes.MsgMaxPermissionRequestsPerDay);
            }
            // Reaching the monthly count throws only when exceeding it is disabled in config and
            // the type's action code is above POPUP. Otherwise the request passes this check.
            if (CheckMaxPermissionRequestsPerMonth(permissionRequest, EmployeeRequests, out int action, timePermissionsType))
            {
                bool pAllowedExceedMaximumMonth = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFPermissionAllowedExceedMaximumMonth)));
                if (!pAllowedExceedMaximumMonth && action > Convert.ToInt32(TimePermissionsTypesActionDetails.POPUP))
                {
                    throw new CustomException(PermissionRequestRes.MsgMaxPermissionRequestsPerMonth);
                }
            }
            // The minute rule depends on a config mode. Fixed checks this request against the
            // type's maximum and minimum. Flexible checks the period's total. Any other value
            // skips minute checks.
            int calcMinuteType = Convert.ToInt32(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFPermissionCalcMinute)));
            if (calcMinuteType == Convert.ToInt32(CalcMinuteTypes.Fixed))
            {
                int Minutes = 0;
                // The helper fills Minutes with the limit, so the message can show it.
                if (CheckMaxMinutesForPermissionRequest(permissionRequest, ref Minutes, timePermissionsType))
                {
                    throw new CustomException(string.Format(PermissionRequestRes.MsgMaxMinutesForPermissionRequest, Minutes));
                }
                if (CheckMinMinutesForPermissionRequest(permissionRequest, ref Minutes, timePermissionsType))
                {
                    throw new CustomException(string.Format(PermissionRequestRes.MsgMinMinutesForPermissionRequest, Minutes));
                }
            }
            else if (calcMinuteType == Convert.ToInt32(CalcMinuteTypes.Flexible))
            {
                int maxMinutes = 0;
                if (CheckFlexibleMinutesForPermissionRequest(permissionRequest, EmployeeRequests, ref maxMinutes, timePermissionsType))
                {
                    throw new CustomException(string.Format(PermissionRequestRes.MsgMaxMinutesForPermissionRequest, maxMinutes));
                }
            }
            // Users without the RequestDateAuthority user type must pass the date window check.
            var hasRequestDateAuthority = this._unitOfWork.WfCommenRepo.CheckAuthorization(permissionRequest.AddBy, (int)UserTypes.RequestDateAuthority);
            if (!hasRequestDateAuthority)
            {
                DateTime fromDate = DateTime.Now.Date;
                DateTime toDate = permissionRequest.PermissionsDate.Date;
                // When id is above zero, the window starts at the request's original AddDate
                // instead of today.
                if (id > 0)
                {
                    fromDate = permissionRequest.AddDate;
                }
                // The Permissions request type's id selects that type's configured submit-before
                // and submit-after days.
                int pPermissionMaximumDaysNo = Convert.ToInt32((int)RequestType.Permissions);
                if (!this._unitOfWork.WfCommenRepo.RequestDateIsValid(toDate, fromDate, pPermissionMaximumDaysNo))
                {
                    throw new CustomException(WorkflowCommonRes.MsgRequestDateNotValid);
                }
            }
            // Types tied to a vacation balance need enough balance. Minutes are converted to
            // working days: 240 minutes at 8 hours a day gives 240/60/8 = 0.5, so the balance must
            // be at least 0.5.
            if (timePermissionsType.VacationAffectionCode.HasValue && timePermissionsType.VacationAffectionCode.Value > 0)
            {
                double employeeBalance = Math.Round(this._unitOfWork.WfCommenRepo.GetEmployeeVacationBalanceSeperated(permissionRequest.EmployeeId, permissionRequest.PermissionsDate,
                    permissionRequest.PermissionsDateHijri, timePermissionsType.VacationAffectionCode.GetValueOrDefault()), 3);
                int dailyWorkingHours = Convert.ToInt32(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDailyWorkingHours)));
                // A configured 0 daily hours gives Infinity, which any finite balance fails, or
                // NaN when TotalMinutes is also 0, which passes because NaN comparisons are false.
                double permissionHours = Math.Round(Convert.ToDouble(permissionRequest.TotalMinutes) / 60 / dailyWorkingHours, 2);
                if (employeeBalance < permissionHours)
                {
                    throw new CustomException(PermissionRequestRes.MsgDontHaveBalanceForTimePermissionType);
                }
            }
            // A reason is required when the global config demands it or the permission type does.
            var toForceEnterReason = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFPermissionRequestReasonRequired)));
            if (string.IsNullOrEmpty(permissionRequest.Reason))
            {
                if (toForceEnterReason || timePermissionsType.ReasonRequired)
                {
                    throw new CustomException(PermissionRequestRes.MsgReasonRequired);
                }
            }
            return true;
        }
        /// <summary>
        /// True when another active request of the employee on the same date has a start or end
        /// time that touches or overlaps the new request's start or end time.
        /// </summary>
        private bool CheckDuplicatePermissionRequest(PermissionRequestDto model, List<PermissionRequestDto> employeeRequests)
        {
            // Active means not refused, not closed, and not itself a cancellation, which is a
            // CancelRequestNumber of 0 or null. On update, the request being edited is excluded.
            int duplicateCount = employeeRequests.Count(p => p.EmployeeId == model.EmployeeId
                            && (!model.PermissionRequestId.HasValue || p.PermissionRequestId != model.PermissionRequestId)
                            && p.DepartmentApproval != (byte)RequestStatuses.Refused
                            && (!p.Closed.HasValue || p.Closed == false)
                            && (p.CancelRequestNumber == 0 || !p.CancelRequestNumber.HasValue)
                            && p.PermissionsDate.Date == model.PermissionsDate.Date
                            && ((p.TimeFrom == model.TimeFrom || p.TimeTo == model.TimeFrom) ||
                               (p.TimeFrom < model.TimeFrom && p.TimeTo > model.TimeFrom) ||
                               (p.TimeTo == model.TimeTo || p.TimeFrom == model.TimeTo) ||
                               (p.TimeFrom < model.TimeTo && p.TimeTo > model.TimeTo)));
            return duplicateCount > 0;
        }
        /// <summary>
        /// True when the employee already has as many active requests of this type on this date as
        /// the daily maximum. A null maximum means no limit.
        /// </summary>
        private bool CheckMaxPermissionRequestsPerDay(PermissionRequestDto model,
            List<PermissionRequestDto> employeeRequests, TimePermissionsTypeDto timePermissionsType)
        {
            if (!timePermissionsType.MaximumCountPerDay.HasValue)
            {
                return false;
            }
            int RequestCount = employeeRequests.Count(p => p.EmployeeId == model.EmployeeId
                          && (!model.PermissionRequestId.HasValue || p.PermissionRequestId != model.PermissionRequestId)
                          && p.PermissionsDate == model.PermissionsDate
                          && p.TimePermissionCode == model.TimePermissionCode
                          && p.DepartmentApproval != (byte)RequestStatuses.Refused
                          && (!p.Closed.HasValue || p.Closed == false)
                          && (p.CancelRequestNumber == 0 || !p.CancelRequestNumber.HasValue));
            // Uses >= because the new request would be one more. With a maximum of 2 and 2
            // existing requests, the new one is refused.
            return RequestCount >= timePermissionsType.MaximumCountPerDay.GetValueOrDefault();
        }
        /// <summary>
        /// Returns the period that contains the permission date. The period starts on the
        /// configured start day and ends on the day before the same day of the next month.
        /// </summary>
        private DateTime GetFromToDate(PermissionRequestDto model, out DateTime toDate)
        {
            DateTime fromDate = new DateTime();
            toDate = new DateTime(); ;
            int StartPeriodTransaction = Convert.ToInt32(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));
            // With start day 20, day 25 of month 3 gives day 20 of month 3 through day 19 of month
            // 4. Day 5 of month 1 falls back to day 20 of month 12 of the previous year.
            if (model.PermissionsDate.Day >= StartPeriodTransaction)
            {
                // A start day of 0, or a start day larger than the month's length, makes the
                // DateTime constructor throw ArgumentOutOfRangeException.
                fromDate = new DateTime(model.PermissionsDate.Year, model.PermissionsDate.Month, StartPeriodTransaction);
            }
            else
            {
                fromDate = model.PermissionsDate.Month == 1 ? new DateTime(model.PermissionsDate.Year - 1, 12, StartPeriodTransaction) : new DateTime(model.PermissionsDate.Year, model.PermissionsDate.Month - 1, StartPeriodTransaction);
            }
            toDate = fromDate.AddMonths(1).AddDays(-1);
            return fromDate;
        }
        /// <summary>
        /// Counts the employee's active requests of this type within the period. actionId returns
        /// the type's configured action code so the caller can decide whether reaching the limit
        /// blocks the request.
        /// </summary>
        private bool CheckMaxPermissionRequestsPerMonth(PermissionRequestDto model, List<PermissionRequestDto> employeeRequests,
            out int actionId, TimePermissionsTypeDto timePermissionsType)
        {
            // A null monthly maximum means no limit. actionId is set to 0.
            if (!timePermissionsType.MaximumCountPerMonth.HasValue)
            {
                actionId = 0;
                return false;
            }
            DateTime fromDate = GetFromToDate(model, out DateTime toDate);
            int RequestCount = employeeRequests.Count(p => p.EmployeeId == model.EmployeeId
                && (!model.PermissionRequestId.HasValue || p.PermissionRequestId != model.PermissionRequestId)
                && p.PermissionsDate >= fromDate && p.PermissionsDate <= toDate
                && p.TimePermissionCode == model.TimePermissionCode
                && p.DepartmentApproval != (byte)RequestStatuses.Refused
                && (!p.Closed.HasValue || p.Closed == false)
                && (p.CancelRequestNumber == 0 || !p.CancelRequestNumber.HasValue));
            actionId = timePermissionsType.MaximumCountPerMonthActionCode.GetValueOrDefault();
            return RequestCount >= timePermissionsType.MaximumCountPerMonth.GetValueOrDefault();
        }
        /// <summary>
        /// Sets minutes to the type's maximum and reports whether this request is longer. A request
        /// exactly at the maximum passes.
        /// </summary>
        private bool CheckMaxMinutesForPermissionRequest(PermissionRequestDto model, ref int minutes,
             TimePermissionsTypeDto timePermissionsType)
        {
            if (!timePermissionsType.MaximumMinutes.HasValue)
            {
                return false;
            }
            minutes = timePermissionsType.MaximumMinutes.GetValueOrDefault();
            return model.TotalMinutes > timePermissionsType.MaximumMinutes.GetValueOrDefault();
        }
        /// <summary>
        /// Sets minutes to the type's minimum and reports whether this request is shorter. A
        /// request exactly at the minimum passes.
        /// </summary>
        private bool CheckMinMinutesForPermissionRequest(PermissionRequestDto model, ref int minutes,
             TimePermissionsTypeDto timePermissionsType)
        {
            if (!timePermissionsType.MinimumMinutes.HasValue)
            {
                return false;
            }
            minutes = timePermissionsType.MinimumMinutes.GetValueOrDefault();
            return model.TotalMinutes < timePermissionsType.MinimumMinutes.GetValueOrDefault();
        }
        /// <summary>
        /// Checks the period's total minutes for this type, including the new request, against a
        /// monthly budget, and reports that budget through minutes.
        /// </summary>
        private bool CheckFlexibleMinutesForPermissionRequest(PermissionRequestDto model, List<PermissionRequestDto> employeeRequests, ref int minutes,
             TimePermissionsTypeDto timePermissionsType)
        {
            int? MaxMin;
            if (!timePermissionsType.MaximumMinutesPerMonth.HasValue)
            {
                // Without an explicit monthly budget, the budget is maximum minutes times maximum
                // count, for example 60 × 4 = 240. If either value is null, the product is null
                // and there is no limit.
                MaxMin = timePermissionsType.MaximumMinutes * timePermissionsType.MaximumCountPerMonth;
            }
            else
            {
                MaxMin = timePermissionsType.MaximumMinutesPerMonth;
            }
            if (!MaxMin.HasValue)
            {
                return false;
            }
            DateTime fromDate = GetFromToDate(model, out DateTime toDate);
            var filterRequests = employeeRequests.Where(p => p.EmployeeId == model.EmployeeId
                && (!model.PermissionRequestId.HasValue || p.PermissionRequestId != model.PermissionRequestId)
                && p.PermissionsDate >= fromDate && p.PermissionsDate <= toDate
                && p.TimePermissionCode == model.TimePermissionCode
                && p.DepartmentApproval != (byte)RequestStatuses.Refused
                && (!p.Closed.HasValue || p.Closed == false)
                && (p.CancelRequestNumber == 0 || !p.CancelRequestNumber.HasValue)
                ).ToList();
            if (filterRequests.Count > 0)
            {
                // Example: a budget of 240 with 200 minutes already taken refuses a new 50-minute
                // request, because 250 > 240.
                int requestMinutes = filterRequests.Select(p => p.TotalMinutes).Sum();
                minutes = MaxMin.GetValueOrDefault();
                return (model.TotalMinutes + requestMinutes) > MaxMin.GetValueOrDefault();
            }
            else
            {
                // With no other requests in the period, only this request is compared with the
                // budget.
                minutes = MaxMin.GetValueOrDefault();
                return model.TotalMinutes > MaxMin.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Resolves the track's approvers. The first step's approver, or that person's delegate, is
        /// always the mail recipient. Signatures are built for every resolvable step only when
        /// isAdd is true. The method returns the same list it assigns to lstMailAddresses.
        /// </summary>
        public List<EmployeeDto> SavePermissionRequestSignatures(PermissionRequest entity, bool isAdd,
            out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            lstMailAddresses = new List<EmployeeDto>();
            int? EmpTypeId = entity.EmployeeId;
            userIdz = new List<int>();
            // GetById by the entity's track code. A null track makes the next line throw
            // NullReferenceException.
            WfTrack trackEntity = this._unitOfWork.TrackRepo.GetById(entity.TrackCode);
            List<PermissionRequestSignature> listSignature = new List<PermissionRequestSignature>();
            int actionStepNo = 0;
            // Steps with user type 22 are excluded. First throws when no other step exists.
            WfTrackDetail trackDetail = trackEntity.WfTrackDetails.Where(p => p.UserTypeId != 22).OrderBy(p => p.StepNumber).First();
            int? EmployeeTypeId = this._unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId, "");
            var emp = GetEmployeeByUserType(EmployeeTypeId, trackDetail.UserTypeId, trackDetail.UserId);
            // The first step must resolve to a user, and it cannot be skipped.
            if (emp == null || emp.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // If the first approver has delegated Permissions requests on the request's AddDate,
            // the delegate receives the mail and the signature.
            var empDelegated = MapFromEmpDelegation(this._unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(
                entity.AddDate, emp.EmployeeCode, RequestType.Permissions, EmpTypeId));
            // A delegation that resolves to UserId 0 is refused in the same way as a missing
            // approver.
            if (empDelegated != null && empDelegated.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            lstMailAddresses.Add(empDelegated ?? emp);
            if (isAdd)
            {
                // The first step keeps its own step number and gets the NormalApproval turn.
                int signatureId = empDelegated?.UserId ?? emp.UserId;
                listSignature.Add(new PermissionRequestSignature()
                {
                    UserId = signatureId,
                    StepNumber = trackDetail.StepNumber,
                    Turn = Convert.ToInt32(UserReplacesTypes.NormalApproval),
                    Approved = (byte)SignatureTypes.NotSigned,
                    PermissionRequestId = entity.PermissionRequestId,
                    UserTypeCode = trackDetail.UserTypeId
                });

                // Later steps are taken in the collection's order, with no explicit sort, and
                // steps with user type 22 are again excluded.
                var LstTrackDetails = trackEntity.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber
                    && p.UserTypeId != 22).ToList();
                foreach (var wfTrackDetail in LstTrackDetails)
                {
                    EmployeeTypeId = this._unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, wfTrackDetail.UserTypeId, wfTrackDetail.UserId, "");
                    var emp2 = GetEmployeeByUserType(EmployeeTypeId, wfTrackDetail.UserTypeId, wfTrackDetail.UserId);
                    if (emp2 == null || emp2.UserId == 0)
                    {
                        // An unresolved step that is skippable is dropped, and each following step
                        // number is lowered by one. With steps 1 to 4 and step 2 skipped, step 3
                        // is saved as 2 and step 4 as 3.
                        if (wfTrackDetail.Skippable)
                        {
                            actionStepNo++;
                        }
                        else
                        {
                            // An unresolved step that is not skippable stops the save.
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(wfTrackDetail.UserTypeId)));
                        }
                    }
                    // A skipped step, where emp2 is null or has UserId 0, adds no signature.
                    if (emp2 != null && emp2.UserId != 0)
                    {
                        listSignature.Add(new PermissionRequestSignature()
                        {
                            UserId = emp2.UserId,
                            StepNumber = wfTrackDetail.StepNumber - actionStepNo,
                            Approved = (byte)SignatureTypes.NotSigned,
                            Turn = Convert.ToInt32(UserReplacesTypes.StepApproval),
                            PermissionRequestId = entity.PermissionRequestId,
                            UserTypeCode = wfTrackDetail.UserTypeId
                        });
                    }
                }

            }
            // With isAdd false the list is empty, so nothing is saved and userIdz stays empty.
            if (listSignature.Any())
            {
                entity.PermissionRequestSignatures = listSignature;
                this._unitOfWork.PermissionRequestRepo.SaveRequestSignatures(entity);
                // userIdz is built from the saved signatures using WhereIf, with the track's
                // IsOrdered flag and a step-number-1 filter, then deduplicated.
                userIdz = listSignature.WhereIf(trackEntity.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
            }
            return lstMailAddresses;
        }
        /// <summary>
        /// Cancels an approved request by inserting a new request of the cancellation type linked
        /// to it. The new request gets its own signature chain, mail and, for mobile requests, a
        /// push notification.
        /// </summary>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            this._unitOfWork.LogData = LogData;
            List<EmployeeDto> lstMailAddresses;
            var model = this._unitOfWork.PermissionRequestRepo.GetWithOutSigById(id);
            if (model == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            bool isTrackCanceledExist = this._unitOfWork.PermissionRequestRepo.TrackCanceledExist(id);
            // Every refusal reuses the not-exist message: the original is not approved, is not of
            // the Normal type, was not created by the actor, or already has a cancellation.
            if (model.DepartmentApproval != (byte)RequestStatuses.Approved || model.MainType != (byte)PermissionMainTypes.Normal || (model.AddBy != actionBy) || isTrackCanceledExist)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var modelDto = this._mapper.Map<PermissionRequestDto>(model);
            // The cancellation copies the original's data through the DTO.
            // ValidatePermissionRequest is not run for it.
            var entity = ResetCancelRequest(modelDto, id, actionBy, actionDate);
            this._unitOfWork.PermissionRequestRepo.Add(entity);
            // Inserting the cancellation, marking the original as canceled and saving the
            // signatures are all committed together in the single Commit below.
            this._unitOfWork.PermissionRequestRepo.SetBaseRequestCanceled(id);
            List<int> userIdz;
            this.SavePermissionRequestSignatures(entity, true, out lstMailAddresses, out userIdz);
            this._unitOfWork.Commit();
            // Mapped after Commit. This DTO, not modelDto, supplies the request id for the mail
            // and the notification.
            var permissionDto = this._mapper.Map<PermissionRequestDto>(entity);
            this.SendMail(permissionDto, actionBy, lstMailAddresses, EmailTemplateCodes.CancelPermission);
            // IsFromMobile is read from modelDto, which ResetCancelRequest leaves unchanged, so it
            // reflects the original request.
            if (modelDto.IsFromMobile)
            {
                this.SendNotification(permissionDto, lstMailAddresses, userIdz);
            }
        }
        /// <summary>
        /// Sends the cancellation push notification. It targets the signature returned for the
        /// request's first sign and uses the NewCancelPermission template.
        /// </summary>
        public void SendNotification(PermissionRequestDto permissionDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            long SignatureId = this._unitOfWork.PermissionRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(permissionDto.PermissionRequestId.GetValueOrDefault());
            FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto()
            {
                UserIdz = userIdz,
                RequestType = (byte)RequestType.Permissions,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (int)MobileNotificationTemplateCodes.NewCancelPermission,
                FirebaseRequestDataDto =
                    new FirebaseRequestDataDto
                    {
                        RequestId = permissionDto.PermissionRequestId.GetValueOrDefault(),
                        SignatureId = SignatureId,
                        RequestType = (byte)RequestType.Permissions,
                        RequestStatus = (byte)RequestStatuses.Pending//New
                    }
            };
            this.SendFirebaseNotification(permissionDto, firebaseNotification);
        }
        /// <summary>
        /// Turns the DTO it is given into a new cancellation entity. Clearing the id makes it an
        /// insert, and CancelRequestNumber links it to the original, which also keeps it out of the
        /// overlap and count checks.
        /// </summary>
        private PermissionRequest ResetCancelRequest(PermissionRequestDto dto, long id, int actionBy, DateTime actionDate)
        {
            dto.PermissionRequestId = null;
            dto.MainType = (byte)PermissionMainTypes.CancelTheRequest;
            dto.Closed = false;
            dto.CancelRequestNumber = id;
            dto.AddDate = actionDate;
            dto.AddDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.AddBy = actionBy;
            dto.DepartmentApproval = (byte)RequestStatuses.Pending;
            dto.HRApproval = (byte)RequestStatuses.Pending;
            // The original's attachment is not carried over to the cancellation.
            dto.AttachementFilePath = null;
            return this._mapper.Map<PermissionRequest>(dto);
        }
        /// <summary>
        /// Renders the template first and then calls the inherited overload that takes only the
        /// notification DTO.
        /// </summary>
        private void SendFirebaseNotification(PermissionRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            this.SendFirebaseNotification(firebaseNotification);
        }
        /// <summary>
        /// Chooses the mobile template by notification code and request type, then renders both the
        /// English and Arabic bodies from the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(PermissionRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            EmployeeInfo employee = this._unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            // The signatory here is the request's creator (AddBy), whereas the mail uses the
            // acting user.
            var securityUser = this._unitOfWork.SecurityUserRepo.GetById(requestDto.AddBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var permissionType = _unitOfWork.WfCommenRepo.GetTimePermissionsType().First(a => a.TimePermissionCode == requestDto.TimePermissionCode);
            var result = this._unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var emailTemplateDto = this._mapper.Map<MobileNotificationTemplateDto>(result);
            // MailingList provides the receiver names, following the same all, single and empty
            // rules as the mail.
            var templateField = GetTemplateFields(requestDto, firebaseNotification.MailingList, employee, securityUser, currentEmployee, permissionType);
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(templateField);
            emailTemplateDto.Arabic_Body = emailTemplateDto.Arabic_Body.RazorParse(templateField);
            return emailTemplateDto;
        }
    }
}
