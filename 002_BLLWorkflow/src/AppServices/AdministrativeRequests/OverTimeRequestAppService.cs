/*
 * Manages workflow overtime requests: listing them, reading them with attachments, validating and
 * costing them, saving them with approval signatures, removing them, and cancelling approved ones.
 * Saving runs ValidateOverTimeRequest first, which fills minutes, hours, cost and track code on
 * the incoming dto. Add or Edit then persists the entity and its signature chain inside one
 * TransactionScope. Only after that scope closes are the attachment stored and the start mail
 * sent. Configuration values read through the unit of work steer most branches: the date range,
 * period rollover, track switching, eligibility checks and the overtime calculation method.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AdministrativeRequests.Resource;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.Resource;
using Newtonsoft.Json;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Application service for overtime requests. The base type gets the same unit of work and
    /// mapper, and calls such as SendRequestMail, GetEmployeeByUserType, MapFromEmpDelegation and
    /// LogData resolve outside this class.
    /// </summary>
    public class OverTimeRequestAppService : WFCommonRequestFunctions, IOverTimeRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The same IUnitOfWork instance is stored here and handed to the base, so one Commit
        /// covers changes tracked through either side.
        /// </summary>
        public OverTimeRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        #region GetAll
        /// <summary>
        /// Maps the search dto to a repository model and returns one page of requests. An empty
        /// page is an error, not an empty result.
        /// </summary>
        public async Task<PagingResult<OverTimeRequestDto>> GetAll(RequestSearchDto search)
        {
            var model = _mapper.Map<RequestSearchModel>(search);

            var result = _unitOfWork.OverTimeRequestRepo.GetAll(model);

            // Zero rows raises NotExistException, so callers must treat "no requests" as an
            // exception path.
            if (result.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var resultDto = _mapper.Map<PagingResult<OverTimeRequestDto>>(result);

            // Each item on the page costs two more repository calls, a signature lookup and a
            // cancel-track check, so page size drives the query count.
            resultDto.Items.ForEach(p =>
            {
                // HaveAnyApproval is true once any signer has approved or rejected. A Waiting
                // signature does not count. The same test blocks Remove and Edit.
                p.HaveAnyApproval = _unitOfWork.OverTimeRequestSignatureRepo.GetOverTimeRequestsSignatures(p.OverTimeRequestId.GetValueOrDefault()).Any(s =>
                  s.Approved == (byte)ApproveStatus.Approve || s.Approved == (byte)ApproveStatus.Reject);

                p.TrackCanceledExist = _unitOfWork.OverTimeRequestRepo.TrackCanceledExist(p.OverTimeRequestId.GetValueOrDefault());

                // IsEdit is set only for rows created by the searching user. For other rows it
                // keeps whatever value the mapper produced.
                if (p.RecordAddBy == search.SrchUserId)
                {
                    p.IsEdit = true;
                }
            });

            return resultDto;
        } 
        #endregion


        #region GetAttachment
        /// <summary>
        /// Fills Filebase64 on the given dto and returns that same instance. When FileName is empty
        /// the dto comes back untouched.
        /// </summary>
        public async Task<OverTimeRequestDto> GetAttachment(OverTimeRequestDto overTimeRequestDto, bool _isAzureWorked)
        {
            if (!string.IsNullOrEmpty(overTimeRequestDto.FileName))
            {
                overTimeRequestDto.Filebase64 = _isAzureWorked
                    ? await GetAttachmentAzure((int)overTimeRequestDto.OverTimeRequestId.GetValueOrDefault(),
                        overTimeRequestDto.FileName)
                    : GetAttachmentNotAzure((int)overTimeRequestDto.OverTimeRequestId.GetValueOrDefault(),
                        overTimeRequestDto.FileName);
            }
            return overTimeRequestDto;
        }


        /// <summary>
        /// Reads the attachment from Azure storage and returns it as base64. Any exception, such as
        /// a missing blob or a connection failure, yields an empty string instead of propagating.
        /// </summary>
        private async Task<string> GetAttachmentAzure(int overTimeRequestId, string attachementFilePath)
        {
            try
            {
                var directoryName = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";

                // The storage path uses fixed-width folder names. Request id 42 becomes "0000042",
                // and the request-type number is padded to three digits. SaveAttachment builds the
                // same names, so both must change together.
                string requestId = overTimeRequestId.ToString("0000000");

                var requestTypeFolder = ((int)RequestType.OverTimeRequest).ToString("000");

                AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, directoryName, requestId, requestTypeFolder);

                var filesBytes = await _azureStorageManagement.ReadFile(attachementFilePath);

                return Convert.ToBase64String(filesBytes, 0, filesBytes.Length);
            }
            catch (Exception)
            {
                return string.Empty;
            }


        }

        /// <summary>
        /// Reads the attachment from the local workflow folder for this request. It returns an
        /// empty string when FileName would resolve outside that folder.
        /// </summary>
        private string GetAttachmentNotAzure(int overTimeRequestId, string attachementFilePath)
        {
            LocalStorageManagement local = new LocalStorageManagement();
            string folderName = local.GetWorkFlowPathAttachment(overTimeRequestId, RequestType.OverTimeRequest);
            string filePath = Path.Combine(folderName, attachementFilePath);
            if (!IsInsideFolder(folderName, filePath))
            {
                return string.Empty;
            }
            var filesBytes = local.ReadFile(filePath);
            return Convert.ToBase64String(filesBytes, 0, filesBytes.Length);
        }

        /// <summary>
        /// Reports whether filePath, once made absolute, lies under folderName. An empty folderName
        /// means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folderName, string filePath)
        {
            string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folderName) ? "." : folderName);
            // The trailing separator stops a sibling folder from matching by prefix. Without it,
            // base "…\req1" would accept "…\req10\a.pdf".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(folderName) ? Path.Combine(".", filePath) : filePath);
            // The comparison ignores case, matching case-insensitive file systems.
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }


        #endregion

        #region GetDetails

        /// <summary>
        /// Builds a display dto for one request. It uses the full entity with its navigations,
        /// localized names for employee, position, section, department, status and overtime type,
        /// and the attachment content.
        /// </summary>
        public async Task<OverTimeRequestDto> GetDetails(long id)
        {
            var overTimeRequest = _unitOfWork.OverTimeRequestRepo.GetDetails(id);
            // This if has no braces, so only the throw is guarded. A missing request ends here
            // before any navigation property is touched.
            if (overTimeRequest == null)

                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            OvertimeType overTimeType = _unitOfWork.OverTimeTypeRepo.GetById(overTimeRequest.OvertimeTypeCode.GetValueOrDefault());

            // Both lookups translate stored codes into display names from LookupResources.
            var overtimeDependOnName = GetOvertimeDependOnType(overTimeRequest.DependOn);
            var overtimeEffectName = GetAllowanceType(overTimeRequest.OvertimeEffectCode.GetValueOrDefault());

            // Position, section and department are fetched by the employee's codes. Null results
            // are tolerated below through ?. and leave the names null.
            Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(overTimeRequest.EmployeeCodeNavigation.PositionCode);
            Section section = _unitOfWork.WfCommenRepo.GetSection(overTimeRequest.EmployeeCodeNavigation.SectionCode);
            Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(overTimeRequest.EmployeeCodeNavigation.DepartmentCode);
            // This mapped dto is used only to fetch the attachment. The method returns the
            // hand-built result below, which copies just Filebase64 from it.
            var overTimeRequestDto = _mapper.Map<OverTimeRequestDto>(overTimeRequest);

            if (!string.IsNullOrEmpty(overTimeRequestDto.FileName))
            {
                // The WFWorkedAzure config value picks the storage backend. It is read as a
                // boolean string, and Convert.ToBoolean throws on anything other than true or
                // false.
                var isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(overTimeRequestDto, isAzureWorked);
            }

            // Every localized field picks the Arabic name when the current language is Arabic and
            // the English or default name otherwise.
            var result = new OverTimeRequestDto
            {
                EmployeeId = overTimeRequest.EmployeeId,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? overTimeRequest.EmployeeCodeNavigation.ArabicName : overTimeRequest.EmployeeCodeNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                RequestDate = overTimeRequest.RequestDate,
                RequestDateHijri = overTimeRequest.RequestDateHijri,
                RequestDateTo = overTimeRequest.RequestDateTo,
                RequestDateToHijri = overTimeRequest.RequestDateToHijri,
                IsOverloadBudgetTrack = overTimeRequest.TrackCodeNavigation.IsOverloadBudget,
                HaveAnyApproval = overTimeRequest.WfOverTimeRequestSignatures.Any(s =>
                    s.Approved == (byte)ApproveStatus.Approve || s.Approved == (byte)ApproveStatus.Reject),
                RecordAddBy = overTimeRequest.RecordAddBy,
                MainType = overTimeRequest.MainType,
                MinutesCount = overTimeRequest.MinutesCount,
                HoursCount = overTimeRequest.HoursCount.GetValueOrDefault(),
                RequestReason = overTimeRequest.RequestReason,
                AddByName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? overTimeRequest.CreatedByNavigation.Arabic_Name : overTimeRequest.CreatedByNavigation.Name,
                RecordAddDate = overTimeRequest.RecordAddDate,
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? overTimeRequest.WfRequestStatus.RequestStatusName : overTimeRequest.WfRequestStatus.RequestStatusNameEn,
                HRApprovalComment = overTimeRequest.HRApprovalComment,
                TimeFrom = overTimeRequest.TimeFrom.GetValueOrDefault(),
                TimeTo = overTimeRequest.TimeTo.GetValueOrDefault(),
                OverTimeTypeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? overTimeType.Arabic_Name : overTimeType.Name,
                OvertimeTypeCode = overTimeRequest.OvertimeTypeCode.GetValueOrDefault(),
                MinutesCountAfterFactor = overTimeRequest.MinutesCountAfterFactor.GetValueOrDefault(),
                HoursCountAfterFactor = overTimeRequest.HoursCountAfterFactor.GetValueOrDefault(),
                Cost = overTimeRequest.Cost.GetValueOrDefault(),
                CostCenter = overTimeRequest.CostCenter,
                OvertimeEffectCode = overTimeRequest.OvertimeEffectCode.GetValueOrDefault(),
                Filebase64 = overTimeRequestDto.Filebase64,
                FileName = overTimeRequest.FileName,
                OvertimeDependOnName = overtimeDependOnName,
                OvertimeEffectName = overtimeEffectName
            };

            return result;
        }

        /// <summary>
        /// Returns the display name of the depend-on lookup whose LookupCode matches.
        /// </summary>
        public string GetOvertimeDependOnType(int lookupCode)
        {
            return LookupResources.GetOvertimeDependOnType().Where(p => p.LookupCode == lookupCode).FirstOrDefault().LookupName;
        }

        /// <summary>
        /// Returns the display name of the allowance-type lookup whose LookupCode matches.
        /// GetDetails uses it for OvertimeEffectName.
        /// </summary>
        public string GetAllowanceType(int lookupCode)
        {
            return LookupResources.GetAllowanceType().Where(p => p.LookupCode == lookupCode).FirstOrDefault().LookupName;
        }

        /// <summary>
        /// Returns the mapped request with the attachment loaded when FileName is set. It throws
        /// NotExistException when the id is unknown.
        /// </summary>
        public async Task<OverTimeRequestDto> GetById(long id)
        {
            var overTimeRequest = _unitOfWork.OverTimeRequestRepo.GetById(id);
            if (overTimeRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var overTimeRequestDto = _mapper.Map<OverTimeRequestDto>(overTimeRequest);
            if (!string.IsNullOrEmpty(overTimeRequestDto.FileName))
            {
                var isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(overTimeRequestDto, isAzureWorked);
            }
            return overTimeRequestDto;
        }
        /// <summary>
        /// Loads the request through GetWithOutSigById and maps it. It throws NotExistException
        /// when nothing is found.
        /// </summary>
        public OverTimeRequestDto GetWithOutSigById(long id)
        {
            var OverTimeRequestwithOutSig = _unitOfWork.OverTimeRequestRepo.GetWithOutSigById(id);
            if (OverTimeRequestwithOutSig != null)
            {
                return _mapper.Map<OverTimeRequestDto>(OverTimeRequestwithOutSig);
            }
            else
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
        }

        #endregion

        #region Remove or Delete
        /// <summary>
        /// Deletes a request and returns the value of Commit. Only the creator may delete, and only
        /// while no signer has acted.
        /// </summary>
        public int Remove(long id, int actionBy)
        {
            // LogData is copied to the unit of work before any change so the commit is logged with
            // the caller's context. Save and Cancel do the same.
            _unitOfWork.LogData = LogData;
            var request = _unitOfWork.OverTimeRequestRepo.GetById(id);

            if (request == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Any approve or reject signature, or a caller other than RecordAddBy, blocks the
            // delete with a ConflictException.
            if (request.WfOverTimeRequestSignatures.Any(s =>
                    s.Approved == (byte)ApproveStatus.Approve || s.Approved == (byte)ApproveStatus.Reject) || request.RecordAddBy != actionBy)
            {
                throw new ConflictException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }

            _unitOfWork.OverTimeRequestRepo.Remove(request);
            return _unitOfWork.Commit();
        }

        #endregion

        #region Save OverTimeRequest And Attachment
        /// <summary>
        /// Validates, stores, attaches and notifies for a new request (null OverTimeRequestId) or
        /// an edited one (id set). The id parameter is not read.
        /// </summary>
        public async Task SaveOverTimeRequest(OverTimeRequestDto overTimeRequest, long id)
        {
            _unitOfWork.LogData = LogData;
            // actionBy becomes the creator on add and the last changer on edit. SendMail uses it
            // as the acting user.
            int actionBy = 0;
            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            // Every exception inside, including validation CustomExceptions, is rethrown as a new
            // CustomException carrying only the message, so the original type and stack are lost.
            try
            {
                // TransactionScopeAsyncFlowOption.Enabled lets the ambient transaction follow
                // awaits. Commits made by Add or Edit are enlisted and roll back unless
                // scope.Complete runs.
                using (var scope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
                {
                    #region Validation
                    // ValidateOverTimeRequest either returns true or throws, so this branch always
                    // runs when no exception occurs. It also mutates the dto: hours, cost and
                    // track code.
                    if (ValidateOverTimeRequest(overTimeRequest))
                    {
                        // Missing Hijri strings are derived from the Gregorian dates so later
                        // code, such as the Hijri period parsing, always has them.
                        if (string.IsNullOrEmpty(overTimeRequest.AddDateHijri))
                        {
                            overTimeRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(overTimeRequest.RecordAddDate, 0);
                        }
                        if (string.IsNullOrEmpty(overTimeRequest.RequestDateHijri))
                        {
                            overTimeRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(overTimeRequest.RequestDate, 0);
                        }

                        #region DisplayOverTimeRequestToDate
                        // When WFDisplayOverTimeRequestToDate is off, the request covers a single
                        // day and the end date is forced to the start date.
                        if (!Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDisplayOverTimeRequestToDate))))
                        {
                            overTimeRequest.RequestDateTo = overTimeRequest.RequestDate;
                            overTimeRequest.RequestDateToHijri = overTimeRequest.RequestDateHijri;
                        }
                        else
                        {
                            // With ranges enabled, an end date is required. A null RequestDateTo
                            // raises OverTimeDateToRequired.
                            if (overTimeRequest.RequestDateTo == null)
                            {
                                throw new CustomException(OverTimeRequestRes.OverTimeDateToRequired);
                            }

                            if (string.IsNullOrEmpty(overTimeRequest.RequestDateToHijri))
                            {
                                overTimeRequest.RequestDateToHijri = DateUtilities.ConvertDateToHijri(overTimeRequest.RequestDateTo.GetValueOrDefault(), 0);
                            }

                            // One detail row per calendar day, both ends included. A request from
                            // day 3 to day 5 adds three rows. Rows are appended to any existing
                            // list, and for a new request their OverTimeRequestId is 0.
                            for (DateTime item = overTimeRequest.RequestDate; item <= overTimeRequest.RequestDateTo; item = item.AddDays(1))
                            {
                                var overRequestDetail = new OverTimeRequestDetailsDto
                                {
                                    OverTimeRequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                                    RequestDetailDate = item,
                                };
                                if (overTimeRequest.WfOverTimeRequestDetails == null)
                                {
                                    overTimeRequest.WfOverTimeRequestDetails = new List<OverTimeRequestDetailsDto>();
                                }
                                overTimeRequest.WfOverTimeRequestDetails.Add(overRequestDetail);
                            }
                        }
                        #endregion

                        // The period rolls to the next month only when WFStartPeriodTransaction is
                        // at least 20 and the request day is on or after it. With 25, a request on
                        // day 27 of month 12 gets Period 1 of the next year. A request on day 24
                        // keeps month 12.
                        int startPeriodTransaction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));
                        bool isChangePeriod = startPeriodTransaction >= 20 && overTimeRequest.RequestDate.Day >= startPeriodTransaction;

                        if (!ApplicationContext.AppConfiguration.IsHijri)
                        {
                            overTimeRequest.PYear = (short)(!isChangePeriod ? overTimeRequest.RequestDate.Year : overTimeRequest.RequestDate.AddMonths(1).Year);
                            overTimeRequest.Period = (byte)(!isChangePeriod ? overTimeRequest.RequestDate.Month : overTimeRequest.RequestDate.AddMonths(1).Month);
                        }
                        else
                        {
                            // Hijri mode reads the year from the first four characters and the
                            // month from index 5 up to the last slash. "1445/09/12" gives year
                            // 1445 and month 9, so RequestDateHijri must follow that layout.
                            overTimeRequest.PYear = (Convert.ToInt16(overTimeRequest.RequestDateHijri.Substring(0, 4)));
                            byte month = Convert.ToByte(overTimeRequest.RequestDateHijri.Substring(5, overTimeRequest.RequestDateHijri.LastIndexOf("/") - 5));
                            // A period change wraps month 12 to 1 and moves PYear to the next
                            // year.
                            if (isChangePeriod && month == 12)
                            {
                                overTimeRequest.PYear++;
                            }
                            month = isChangePeriod ? (month == 12 ? (byte)1 : (byte)(month + 1)) : month;
                            overTimeRequest.Period = month;
                        }

                        // WFIsOvertimeRequestNeedSectionApproval is passed to Add or Edit. There
                        // it selects section-manager signatures when the request's SectionCode
                        // differs from the employee's current section.
                        bool configReplacementApprove = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFIsOvertimeRequestNeedSectionApproval)));

                        if (overTimeRequest.OverTimeRequestId != null)
                        {
                            actionBy = overTimeRequest.RecordLastChangeBy.GetValueOrDefault();
                            lstMailAddresses = Edit(overTimeRequest, configReplacementApprove);
                        }
                        else
                        {
                            actionBy = overTimeRequest.RecordAddBy;
                            lstMailAddresses = Add(overTimeRequest, configReplacementApprove);
                            }
                        #endregion

                        // Complete is reached only after Add or Edit returns. Any exception before
                        // this point leaves the scope incomplete, and disposing it rolls back the
                        // saved rows.
                        scope.Complete();
                    }
                }

            }
            catch (Exception ex)
            {
                throw new CustomException(ex.Message.ToString());
            }

            // The attachment and mail run after the transaction has closed. A failure here does
            // not undo the saved request and its signatures.
            if (overTimeRequest.FileName != null)
            {
                await SaveAttachment(overTimeRequest);
            }

            // The mail goes to the addresses collected while building signatures: the first
            // approver, or their delegate.
            SendMail(overTimeRequest, actionBy, lstMailAddresses, EmailTemplateCodes.SendMailToStart);
        }

        /// <summary>
        /// Persists a new request with its signatures, commits, and copies the generated id back
        /// into the dto. It returns the mail recipients.
        /// </summary>
        private List<EmployeeDto> Add(OverTimeRequestDto model, bool configReplacementApprove)
        {
            List<EmployeeDto> lstMailAddresses;
            OverTimeRequest entity = _mapper.Map<OverTimeRequestDto, OverTimeRequest>(model);//ToEntity
            
            _unitOfWork.OverTimeRequestRepo.Add(entity);

            var userIdz = new List<int>();
            string sectionCode = _unitOfWork.EmployeeRepo.GetEmployeeSectionCode(model.EmployeeId);
            // The section-approval route applies only when the config flag is on and the
            // employee's current section differs from the SectionCode on the request.
            if (configReplacementApprove && sectionCode != model.SectionCode)
            {
                SaveRequestSignaturesWithSectionApproval(entity, true,  out lstMailAddresses);
            }
            else
            {
                SaveOverTimeRequestSignatures(entity, true,  out lstMailAddresses, out userIdz);
            }

            // The commit comes before the id copy so entity.OverTimeRequestId holds the generated
            // key. SaveAttachment and SendMail then use it for the folder name and RequestId.
            _unitOfWork.Commit();
            model.OverTimeRequestId = entity.OverTimeRequestId;
            // Mobile submissions also send a Firebase notification about the first signature. On
            // the section-approval route userIdz stays empty.
            if (model.IsFromMobile)
            {
                long signatureId = _unitOfWork.OverTimeRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.OverTimeRequestId.GetValueOrDefault());
                FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (int)RequestType.OverTimeRequest,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)NotificationTemplateCode.SendToApproval,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.OverTimeRequestId.GetValueOrDefault(),
                        SignatureId = signatureId,
                        RequestType = (int)RequestType.OverTimeRequest,
                        RequestStatus = (byte)RequestStatus.Standard
                    }
                };
                SendFirebaseNotification(model, firebaseNotification);
            }

            return lstMailAddresses;
        }

        /// <summary>
        /// Updates an existing request and rebuilds signatures with isAdd false. It commits and
        /// returns the mail recipients.
        /// </summary>
        private List<EmployeeDto> Edit(OverTimeRequestDto model, bool configReplacementApprove)
        {

            List<EmployeeDto> lstMailAddresses;

            OverTimeRequest entity = _mapper.Map<OverTimeRequestDto, OverTimeRequest>(model);//ToEntity
            _unitOfWork.OverTimeRequestRepo.Edit(entity);

            string sectionCode = _unitOfWork.EmployeeRepo.GetEmployeeSectionCode(model.EmployeeId);

            if (configReplacementApprove && sectionCode != model.SectionCode)
            {
                SaveRequestSignaturesWithSectionApproval(entity, false,  out lstMailAddresses);
            }
            else
            {
                // userIdz is required by the signature method but not used on edit.
                List<int> userIdz;
                SaveOverTimeRequestSignatures(entity, false, out lstMailAddresses, out userIdz);
            }

            _unitOfWork.Commit();


            return lstMailAddresses;

        }

        /// <summary>
        /// Stores the base64 attachment only when both FileName and Filebase64 are non-empty. It
        /// runs after OverTimeRequestId has been assigned.
        /// </summary>
        private async Task SaveAttachment(OverTimeRequestDto model)
        {
            if (!string.IsNullOrEmpty(model.FileName) && !string.IsNullOrEmpty(model.Filebase64))
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {

                    var directoryName = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";

                    // The folder naming matches GetAttachmentAzure, so a saved file can be read
                    // back under the same request id.
                    string requestId = model.OverTimeRequestId.GetValueOrDefault().ToString("0000000");

                    var requestTypeFolder = ((int)RequestType.OverTimeRequest).ToString("000");

                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, directoryName, requestId, requestTypeFolder);

                    var stream = new MemoryStream(Convert.FromBase64String(model.Filebase64));

                    // The order is fixed: DeleteFolder is awaited first, then the decoded bytes
                    // are uploaded under FileName.
                    await _azureStorageManagement.DeleteFolder();

                    await _azureStorageManagement.UploadFile(model.FileName, stream);

                }
                else
                {
                    LocalStorageManagement local = new LocalStorageManagement();
                    string folderName = local.GetWorkFlowPathAttachment(model.OverTimeRequestId.GetValueOrDefault(), RequestType.OverTimeRequest);
                    // A FileName that resolves outside the request folder, for example one with
                    // "..", raises ArgumentException instead of being written.
                    if (!IsInsideFolder(folderName, Path.Combine(folderName, model.FileName)))
                    {
                        throw new ArgumentException("Invalid file name.", nameof(model));
                    }
                    local.SaveFile(folderName, model.Filebase64, model.FileName);
                }
            }
        }

        /// <summary>
        /// Loads the template by code and the employee's level and renders its body with the
        /// request fields. When SubjectAppendCode is set, it appends the submitter's Arabic or
        /// English name to the subject.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(OverTimeRequestDto overTimeRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(overTimeRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            SecurityUser securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            // The signatory comes from the employee linked to the acting security user. A user
            // without an employee link yields EmployeeCode 0.
            Employee currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            var emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);
            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);
            var templateFields = GetTemplateFields(overTimeRequest, lstMailAddresses, employee, securityUser, currentEmployee);
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(templateFields);

            if (emailTemplateDto.SubjectAppendCode != null)
            {
                string text = string.Empty;
                // An append code that matches neither case leaves text empty, so the subject only
                // gains a trailing space.
                switch (emailTemplateDto.SubjectAppendCode.Value)
                {
                    case (int)SubjectAppendItems.SubmittedName:
                        text = employee.Arabic_Name;
                        break;
                    case (int)SubjectAppendItems.SubmittedEnName:
                        text = employee.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + text;
            }

            return emailTemplateDto;
        }

        /// <summary>
        /// Builds the mail dto with the rendered template, the recipients and the request identity,
        /// then hands it to SendRequestMail.
        /// </summary>
        private void SendMail(OverTimeRequestDto overTimeRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            var emailTemplateObj = GetEmailTemplateForRequest(overTimeRequest, emailTemplateCodes, lstMailAddresses, actionBy);
            SendCommonMailDto sendCommonMailDto = new SendCommonMailDto
            {
                EmailTemplateDto = emailTemplateObj,
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = overTimeRequest.OverTimeRequestId.GetValueOrDefault(),
                TrackCode = overTimeRequest.TrackCode,
                RequestTypeId= (int)RequestType.OverTimeRequest
            };

            SendRequestMail(sendCommonMailDto);
        }

        /// <summary>
        /// Fetches twelve overtime settings in one repository call from a quoted, comma-separated
        /// key list and converts each to its typed property.
        /// </summary>
        private OverTimeRequestConfigParameter GetOverTimeRequestConfigParameter()
        {
            string parameterKeyList = "'WFMinOverTimeHoursCount','WFMaxOverTimeHoursCount','WFStartPeriodTransaction','WFMethodOFCalculateOvertime','WFChangeOvertimeTrack','WFOverTimeHoursCountForChangeTrack','WFCanShowCost','WFDependsOnTheMonthOfClosure','WFRequstOverTimeBeforeToday','WFDisplayOverTimeRequestToDate','WFOverTimeNumberShiftHours', 'WFCheckEligibilityBeforeOverTimeRequest'";
            // Single throws when a key is missing or appears twice, and each Convert call throws
            // on a value of the wrong form. Every listed key must exist exactly once with a
            // parsable value.
            var result = _unitOfWork.WfCommenRepo.GetConfigParameterByConfigKeyListString(parameterKeyList);

            var response = new OverTimeRequestConfigParameter
            {
                WFMinOverTimeHoursCount = Convert.ToInt32(result.Single(p => p.ConfigKey == "WFMinOverTimeHoursCount").ConfigValue),
                WFMaxOverTimeHoursCount = Convert.ToDouble(result.Single(p => p.ConfigKey == "WFMaxOverTimeHoursCount").ConfigValue),
                WFStartPeriodTransaction = Convert.ToInt32(result.Single(p => p.ConfigKey == "WFStartPeriodTransaction").ConfigValue),
                WFMethodOFCalculateOvertime = Convert.ToInt32(result.Single(p => p.ConfigKey == "WFMethodOFCalculateOvertime").ConfigValue),
                WFChangeOvertimeTrack = Convert.ToBoolean(result.Single(p => p.ConfigKey == "WFChangeOvertimeTrack").ConfigValue),
                WFOverTimeHoursCountForChangeTrack = Convert.ToDouble(result.Single(p => p.ConfigKey == "WFOverTimeHoursCountForChangeTrack").ConfigValue),
                WFCanShowCost = Convert.ToBoolean(result.Single(p => p.ConfigKey == "WFCanShowCost").ConfigValue),
                WFDependsOnTheMonthOfClosure = Convert.ToBoolean(result.Single(p => p.ConfigKey == "WFDependsOnTheMonthOfClosure").ConfigValue),
                WFRequstOverTimeBeforeToday = Convert.ToBoolean(result.Single(p => p.ConfigKey == "WFRequstOverTimeBeforeToday").ConfigValue),
                WFDisplayOverTimeRequestToDate = Convert.ToBoolean(result.Single(p => p.ConfigKey == "WFDisplayOverTimeRequestToDate").ConfigValue),
                WFOverTimeNumberShiftHours = Convert.ToDouble(result.Single(p => p.ConfigKey == "WFOverTimeNumberShiftHours").ConfigValue),
                WFCheckEligibilityBeforeOverTimeRequest = Convert.ToBoolean(result.Single(p => p.ConfigKey == "WFCheckEligibilityBeforeOverTimeRequest").ConfigValue)
            };
            return response;

        }

        #endregion

        #region Validation and Calculations

        /// <summary>
        /// Checks that an edit is allowed, computes duration and cost, applies the hour limits,
        /// resolves the track, checks eligibility, date rules, legal time windows and duplicates,
        /// and then returns true. Any failure throws a CustomException.
        /// </summary>
        public bool ValidateOverTimeRequest(OverTimeRequestDto overTimeRequest)
        {
            #region Calculate OverTime Cost

            // Edits are refused once a signer has acted, when the stored request is not an
            // original (MainType not 0), or when the editor is not the creator.
            if (overTimeRequest.OverTimeRequestId != null)
            {
                var overTimeRequestDetail = _unitOfWork.OverTimeRequestRepo.GetDetails(Convert.ToInt64(overTimeRequest.OverTimeRequestId));
                if (overTimeRequestDetail.WfOverTimeRequestSignatures.Any(s => s.Approved == (byte)ApproveStatus.Approve || s.Approved == (byte)ApproveStatus.Reject)
                    || overTimeRequestDetail.MainType != 0
                    || overTimeRequestDetail.RecordAddBy != overTimeRequest.RecordLastChangeBy)
                {
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }
            int startPeriodTransaction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));
            // The hourly rate uses the employee's salary item with BandCode 1, divided by monthly
            // working days and then by daily working hours. A salary of 9600 over 30 days of 8
            // hours gives 40 per hour. A missing item counts as 0.
            double? salary = _unitOfWork.EmployeeRepo.GetEmployeeSalaryDetails(overTimeRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage).Where(p => p.BandCode == 1).Select(p => p.Amount).FirstOrDefault();
            int monthelyWorkingDay = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMonthelyWorkingDays)));
            int dailyWorkingHours = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDailyWorkingHours)));
            double SalaryForHour = salary.GetValueOrDefault() / monthelyWorkingDay / dailyWorkingHours;

            // Minutes are TimeTo minus TimeFrom. Without IsNextDay a negative difference is
            // clamped to 0; IsNextDay adds 1440 minutes. For example, 18:00 to 21:30 gives 210
            // minutes and 3.5 hours.
            var TotalMinutes = (overTimeRequest.TimeTo.TotalMinutes - overTimeRequest.TimeFrom.TotalMinutes);
            // Without IsNextDay, a negative difference is clamped to 0. The minimum-hours rule
            // then rejects it unless that minimum is 0.
            if (TotalMinutes < 0 && !overTimeRequest.IsNextDay)
            {
                TotalMinutes = 0;
            }
            // IsNextDay always adds a full day, whatever the sign. 22:00 to 02:00 gives -1200 +
            // 1440 = 240 minutes, which is 4 hours.
            if (overTimeRequest.IsNextDay)
            {
                TotalMinutes = TotalMinutes + new TimeSpan(24, 0, 0).TotalMinutes;
            }

            overTimeRequest.MinutesCount = TotalMinutes;
            overTimeRequest.HoursCount = Math.Round((TotalMinutes / 60), 2);
            // Factor scales both counts. 3.5 hours at factor 1.5 gives 5.25 hours, and at 40 per
            // hour the cost is 210. Each value is rounded to two decimals.
            overTimeRequest.HoursCountAfterFactor = Math.Round(overTimeRequest.HoursCount.GetValueOrDefault() * overTimeRequest.Factor, 2);
            overTimeRequest.MinutesCountAfterFactor = Math.Round(TotalMinutes * overTimeRequest.Factor, 2);
            overTimeRequest.Cost = Math.Round(overTimeRequest.HoursCountAfterFactor.GetValueOrDefault() * SalaryForHour, 2);

            #endregion

            var overTimeRequestConfigParameter = GetOverTimeRequestConfigParameter();

            // The maximum is exclusive: hours equal to WFMaxOverTimeHoursCount pass. The minimum
            // below is inclusive.
            if (overTimeRequest.HoursCount > overTimeRequestConfigParameter.WFMaxOverTimeHoursCount)
            {

                throw new CustomException(string.Format(OverTimeRequestRes.OverTimeRequired, overTimeRequestConfigParameter.WFMaxOverTimeHoursCount));
            }

            if (overTimeRequest.HoursCount < overTimeRequestConfigParameter.WFMinOverTimeHoursCount)
            {

                throw new CustomException(string.Format(OverTimeRequestRes.MinHourOverTimeRequired, overTimeRequestConfigParameter.WFMinOverTimeHoursCount));
            }

            // Day-effect requests need at least WFOverTimeNumberShiftHours. Night-effect requests
            // below need strictly more. With 8, exactly 8 hours passes for Day and fails for
            // Night.
            if (overTimeRequest.OvertimeEffectCode == (int)OvertimeEffectTypes.Day)
            {
                if (overTimeRequest.HoursCount < overTimeRequestConfigParameter.WFOverTimeNumberShiftHours)
                {

                    throw new CustomException(string.Format(OverTimeRequestRes.OvertimeHoursShouldBeMoreThanOrEqualOverTimeShiftHours, overTimeRequestConfigParameter.WFOverTimeNumberShiftHours));
                }
            }

            if (overTimeRequest.OvertimeEffectCode == (int)OvertimeEffectTypes.Night)
            {
                if (overTimeRequest.HoursCount <= overTimeRequestConfigParameter.WFOverTimeNumberShiftHours)
                {

                    throw new CustomException(string.Format(OverTimeRequestRes.OvertimeHoursShouldBeMoreThanOverTimeShiftHours, overTimeRequestConfigParameter.WFOverTimeNumberShiftHours));
                }
            }

            // TrackCode 0 means no track was chosen, so one is derived. A track supplied by the
            // client is only checked for validity against the request type.
            if (overTimeRequest.TrackCode == 0)
            {
                if (overTimeRequestConfigParameter.WFChangeOvertimeTrack)
                {
                    // With track switching on, the employee's own track is used first. If that
                    // track is an overload-budget one and the hours exceed the switch threshold, a
                    // level-based track is tried, then an overload-budget track.
                    var employeeTrackNameAndCode = _unitOfWork.WfCommenRepo.GetEmployeeTrack(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest);
                    var isOverLoadBudget = employeeTrackNameAndCode.Track.IsOverloadBudget;
                    overTimeRequest.TrackCode = employeeTrackNameAndCode.Track.TrackId;
                    if (isOverLoadBudget)
                    {
                        if (overTimeRequest.HoursCount > overTimeRequestConfigParameter.WFOverTimeHoursCountForChangeTrack)
                        {
                            overTimeRequest.TrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCodeByLevels(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest, true);
                            if (overTimeRequest.TrackCode == 0)
                            {
                                overTimeRequest.TrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackOverLoadBudget(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest);
                            }
                        }
                    }
                }
                else
                {
                    overTimeRequest.TrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest);
                }
                // A track still 0 after resolution aborts with TrackCodeRequired.
                if (overTimeRequest.TrackCode == 0)
                {
                    throw new CustomException(WorkflowCommonRes.TrackCodeRequired);
                }
            }
            else
            {
                if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest, overTimeRequest.TrackCode))
                {
                    throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
                }
            }

            // The hours must match the kind of track returned by GetEmployeeTrack. A regular track
            // may not exceed the switch threshold, and an overload track may not fall below it.
            // With threshold 10, 12 hours fails on a regular track and 8 hours fails on an
            // overload track.
            if (overTimeRequestConfigParameter.WFChangeOvertimeTrack)
            {
                var employeeTrack = _unitOfWork.WfCommenRepo.GetEmployeeTrack(overTimeRequest.EmployeeId, (int)RequestType.OverTimeRequest);
                var isOverLoadBudget = employeeTrack.Track.IsOverloadBudget;
                if (!isOverLoadBudget)
                {
                    if (overTimeRequest.HoursCount > overTimeRequestConfigParameter.WFOverTimeHoursCountForChangeTrack)
                    {
                        throw new CustomException(OverTimeRequestRes.MsgOverTimeHoursCountTrack);
                    }
                }

                if (isOverLoadBudget)
                {
                    if (overTimeRequest.HoursCount < overTimeRequestConfigParameter.WFOverTimeHoursCountForChangeTrack)
                    {

                        throw new CustomException(OverTimeRequestRes.MsgThisTrackRelatedToOvertimeHoursCount);
                    }
                }
            }

            if (overTimeRequestConfigParameter.WFCheckEligibilityBeforeOverTimeRequest)
            {
                if (overTimeRequest.DependOn == (byte)OverTimeDependOn.DependOnAttendance)
                {
                    #region DependOnAttendance
                    var overTimeDate = overTimeRequest.RequestDate;
                    // Attendance is checked for each day from RequestDate to RequestDateTo
                    // inclusive. A null RequestDateTo checks the single start day.
                    while (overTimeDate <= (overTimeRequest.RequestDateTo ?? overTimeRequest.RequestDate))
                    {

                        var employeeOverTimeAttandace = _unitOfWork.EmployeeRepo.GetEmployeeOverTimeMinutes(overTimeRequest.EmployeeId, overTimeDate, startPeriodTransaction);
                        // On a flexible shift the hours worked must reach ShiftWorkingHours. On a
                        // fixed shift the attendance window must exist and the requested TimeTo
                        // must not pass its end.
                        if (employeeOverTimeAttandace.ShifFlexible)
                        {
                            double minutesDueAmountInCalculatingOverTime = employeeOverTimeAttandace.WorkMinutes / 60;
                            if (employeeOverTimeAttandace.ShiftWorkingHours > minutesDueAmountInCalculatingOverTime)
                            {
                                throw new CustomException(ValidationMessageRes.MsgOvertimeAttandanceNotVaild);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(employeeOverTimeAttandace.overTimeTo) || string.IsNullOrEmpty(employeeOverTimeAttandace.overTimeFrom))
                            {
                                throw new CustomException(ValidationMessageRes.MsgOvertimeAttandanceNotVaild);
                            }

                            // overTimeTo is parsed as "HH:mm". Only hours and minutes are used,
                            // and a string without a colon fails on toTime[1].
                            var toTime = employeeOverTimeAttandace.overTimeTo.Split(':');
                            var toTime1 = new TimeSpan(Convert.ToInt32(toTime[0]), Convert.ToInt32(toTime[1]), 0);
                            if (overTimeRequest.TimeTo > toTime1)
                            {
                                throw new CustomException(ValidationMessageRes.MsgOvertimeAttandanceNotVaild);
                            }

                        }

                        overTimeDate = overTimeDate.AddDays(1);
                    }
                    #endregion
                }
                else if (overTimeRequest.DependOn == (byte)OverTimeDependOn.DependOnVacationTime)
                {
                    #region DependOnVacation
                    // Vacation-based overtime needs a time-based vacation record in the date
                    // range. A null RequestDateTo becomes DateTime.MinValue here.
                    var filterResult = _unitOfWork.CombinedVacationRequestRepo.CheckIfEmpHaveVacationByTime(overTimeRequest.EmployeeId, overTimeRequest.RequestDate, overTimeRequest.RequestDateTo.GetValueOrDefault());
                    if (filterResult == null)
                    {
                        throw new CustomException(OverTimeRequestRes.MsgEmpDontHaveVacationByTime);
                    }
                    #endregion
                }
                else if (overTimeRequest.DependOn == (byte)OverTimeDependOn.DependOnMissionPermission)
                {
                    #region DependOnPermission
                    // Permission-based overtime needs a permission on the request date. Its TimeTo
                    // caps the requested end time.
                    PermissionRequest filterResult = _unitOfWork.PermissionRequestRepo.CheckIfEmpHavePermissionHaveOverTime(overTimeRequest.EmployeeId, overTimeRequest.RequestDate) ?? throw new CustomException(OverTimeRequestRes.MsgEmpDontHavePermissionsRequest);

                    if (overTimeRequest.TimeTo > filterResult.TimeTo)
                    {
                        throw new CustomException(ValidationMessageRes.MsgOvertimeRequestTimeToNotVaild);
                    }
                    #endregion
                }
            }

            // Users with the back-office overtime screen skip the request-date rule. Everyone else
            // must pass RequestDateIsValid against today's date.
            var checkAuthorization = _unitOfWork.WfCommenRepo.CheckAuthorization(overTimeRequest.RecordAddBy, (int)ScreenCodes.OverTimeRequestBackOffice);
            var isOvertimeCountAllowed = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMethodOFCalculateOvertime));
            var overtimeCountPerDay = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFOverTimeCountPerDay));



            if (!checkAuthorization)
            {
                CheckRequestDateValidationByRequestType(overTimeRequest);
            }

            // The time-window checks apply only when the configured calculation method is
            // EgyptianLow.
            if (Convert.ToInt32(isOvertimeCountAllowed) == (int)OvertimeComputeMethode.EgyptianLow)
                CheckOverTimeTimeForEgyptianLow(overTimeRequest);


            // The duplicate and per-day checks run last, on the dto after hours and track have
            // been set.
            CheckDuplicateOverTimeRequest(overTimeRequest, Convert.ToInt32(overtimeCountPerDay));

            return true;
        }

        /// <summary>
        /// Compares the request date with today through the repository rule for the overtime
        /// request type. An invalid date raises MsgRequestDateNotValid.
        /// </summary>
        private void CheckRequestDateValidationByRequestType(OverTimeRequestDto overTimeRequest)
        {
            DateTime requestDate = overTimeRequest.RequestDate.Date;
            DateTime requestDateNow = DateTime.Now.Date;
            int requestType = (int)RequestType.OverTimeRequest;
            bool requestDateIsValid = _unitOfWork.WfCommenRepo.RequestDateIsValid(requestDate, requestDateNow, requestType);
            if (!requestDateIsValid)
                throw new CustomException(ValidationMessageRes.MsgRequestDateNotValid);
        }

        /// <summary>
        /// Enforces end-time limits stored on the overtime type records for the EgyptianLow method.
        /// Before-day-shift requests may not end after that type's ToTime.
        /// </summary>
        private void CheckOverTimeTimeForEgyptianLow(OverTimeRequestDto overTimeRequest)
        {
            if (overTimeRequest.OvertimeTypeCode == (int)OverTimeTypes.EgyptianLowBeforeDayShift)
            {
                OvertimeType overTime = _unitOfWork.OverTimeTypeRepo.GetById((int)OverTimeTypes.EgyptianLowBeforeDayShiftTo);
                if (overTimeRequest.TimeTo > overTime.ToTime)
                {
                    throw new CustomException(string.Format(OverTimeRequestRes.OverTimeTimeToOutOfRangeOverTimeMorning, overTime.ToTime));
                }
            }
            // After-shift holiday and day-off requests may end no later than the next day at the
            // ToTime of the EgyptianLowAfterDayShiftTo type. With ToTime 06:00, an end of 02:00
            // with IsNextDay passes, and 07:00 with IsNextDay fails.
            if (overTimeRequest.OvertimeTypeCode == (int)OverTimeTypes.EgyptianLowAfterDayShiftHoliday || overTimeRequest.OvertimeTypeCode == (int)OverTimeTypes.EgyptianLowAfterDayShiftDayOff)
            {
                // These DateTime.Now values are placeholders and are overwritten before use.
                DateTime overTimeTimeToCheck = DateTime.Now;
                DateTime overTimeTimeCheckOverTimeType = DateTime.Now;

                var tempDate = overTimeRequest.IsNextDay ?
                               overTimeRequest.RequestDate.AddDays(1).AddHours(overTimeRequest.TimeTo.Hours).AddMinutes(overTimeRequest.TimeTo.Minutes)

                               : overTimeRequest.RequestDate.AddHours(overTimeRequest.TimeTo.Hours).AddMinutes(overTimeRequest.TimeTo.Minutes);

                overTimeTimeToCheck = tempDate;

                OvertimeType overtimeTypeOther = _unitOfWork.OverTimeTypeRepo.GetById((int)OverTimeTypes.EgyptianLowAfterDayShiftTo);
                overTimeTimeCheckOverTimeType = overTimeRequest.RequestDate.AddDays(1).AddHours(overtimeTypeOther.ToTime.Value.Hours).AddMinutes(overtimeTypeOther.ToTime.Value.Minutes);

                if (overTimeTimeToCheck > overTimeTimeCheckOverTimeType)
                {
                    throw new CustomException(string.Format(OverTimeRequestRes.OverTimeTimeToOutOfRangeOverTimeEvening, overtimeTypeOther.ToTime));
                }
            }
        }
        /// <summary>
        /// Rejects any time overlap with the employee's existing requests. Otherwise it rejects
        /// when the count of requests on the same date has reached the daily limit: with a limit of
        /// 2 and two existing, the third fails.
        /// </summary>
        private void CheckDuplicateOverTimeRequest(OverTimeRequestDto model, int overTimeCountPerDay)
        {
            var overTimeRequest = _mapper.Map<OverTimeRequest>(model);//ToEntity
            if (_unitOfWork.OverTimeRequestRepo.CheckDuplicateOverTimeRequest(overTimeRequest) > 0)
            {
                throw new CustomException(OverTimeRequestRes.MsgEmployeeHaveOverlappedRequestsTime);
            }
            else
            {
                if (_unitOfWork.OverTimeRequestRepo.CheckDateConflictOverTimeRequest(overTimeRequest) >= overTimeCountPerDay)
                {
                    throw new CustomException(OverTimeRequestRes.MsgEmployeeHaveOverlappedRequests);
                }
            }

        }

        #endregion
        #region Signature

        /// <summary>
        /// Builds the approval chain from the request's track for the first approver and, on add or
        /// when WFDeleteSignatureAndAddInRequestModified is on, for every later step. It saves the
        /// chain and reports mail recipients and the users to notify.
        /// </summary>
        public List<EmployeeDto> SaveOverTimeRequestSignatures(OverTimeRequest entity, bool isAdd,  out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            var configDeleteSignatureAndAddSignatureInRequestModified = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));
            lstMailAddresses = new List<EmployeeDto>();
            int? employeeCode = new int?(entity.EmployeeId);
            userIdz = new List<int>();
            WfTrack track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            List<OverTimeRequestSignature> model = new List<OverTimeRequestSignature>();
            int skipped = 0;
            // The first approver is the non-Custom track detail with the lowest StepNumber. First
            // throws if the track has no such detail.
            WfTrackDetail trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)UserType.Custom).OrderBy(p => p.StepNumber).First();
            int? userType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId, "");
            EmployeeDto employee = GetEmployeeByUserType(userType, trackDetail.UserTypeId, trackDetail.UserId);

            if (employee == null || employee.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            // When the first approver has delegated overtime requests on the request's add date,
            // the delegate replaces them. A delegate record with UserId 0 is an error.
            EmployeeDto empByDelegatorUserId = this.MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, employee.EmployeeCode, DAL.Workflow.RequestType.OverTimeRequest, employeeCode));

            if (empByDelegatorUserId != null && empByDelegatorUserId.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // Mail always goes to the first approver or their delegate, even on edits that write
            // no signatures.
            lstMailAddresses.Add(empByDelegatorUserId ?? employee);
            if ((isAdd || (configDeleteSignatureAndAddSignatureInRequestModified)))
            {

                var userId = empByDelegatorUserId != null ? empByDelegatorUserId.UserId : employee.UserId;

                // The first signer gets Turn 0 and later signers get Turn 2. All start with
                // Approved 0.
                model.Add(new OverTimeRequestSignature()
                {

                    UserId = userId,
                    StepNumber = trackDetail.StepNumber,
                    Turn = 0,
                    Approved = 0,
                    OverTimeRequestId = entity.OverTimeRequestId,
                    UserTypeCode = trackDetail.UserTypeId

                });

                foreach (var item in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)UserType.Custom))
                {
                    int? userType1 = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, item.UserTypeId, item.UserId, "");
                    EmployeeDto employee1 = GetEmployeeByUserType(userType1, item.UserTypeId, item.UserId);
                    if (employee1 == null || employee1.UserId == 0)
                    {

                        // A missing approver on a non-skippable step aborts the save. A skippable
                        // step is left out, and skipped grows by one.
                        if (!item.Skippable)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(item.UserTypeId)));
                        }
                        else
                        {
                            skipped++;
                        }
                    }
                    if (employee1 != null && employee1.UserId != 0)
                    {

                        // Step numbers after a skipped step shift down to close the gap. With
                        // steps 1 to 4 and step 2 skipped, step 3 is saved as 2 and step 4 as 3.
                        model.Add(new OverTimeRequestSignature()
                        {
                            UserId = employee1.UserId,
                            StepNumber = item.StepNumber - skipped,
                            Approved = 0,
                            Turn = 2,
                            OverTimeRequestId = entity.OverTimeRequestId,
                            UserTypeCode = item.UserTypeId
                        });
                    }
                }

            }

            // On an edit with the config flag off the list is empty, nothing is saved and userIdz
            // stays empty.
            if (model.Any())
            {
                entity.WfOverTimeRequestSignatures = model;
                _unitOfWork.OverTimeRequestRepo.SaveRequestSignatures(entity);
                // WhereIf receives track.IsOrdered and a step-1 filter. The distinct user ids
                // become the Firebase recipients in Add.
                userIdz = model.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
            }
            return lstMailAddresses;
        }



        /// <summary>
        /// Used when the request's section differs from the employee's. It makes the section's
        /// manager, or their delegate, the first signer, then adds the track's approvers. Any
        /// exception inside becomes MsgSaveReplacementEmployeeError.
        /// </summary>
        private List<EmployeeDto> SaveRequestSignaturesWithSectionApproval(OverTimeRequest entity, bool isAdd,  out List<EmployeeDto> lstMailAddresses)
        {

            try
            {
                lstMailAddresses = new List<EmployeeDto>();
                List<OverTimeRequestSignature> model = new List<OverTimeRequestSignature>();
                Section section = _unitOfWork.WfCommenRepo.GetSectionByCode(entity.SectionCode);
                // The manager is resolved from the section's ManagerCode, with 0 as the user type
                // and user id.
                EmployeeDto sectionManagerEmp = GetEmployeeByUserType(section.ManagerCode.GetValueOrDefault(), 0, 0);
                if (sectionManagerEmp == null || sectionManagerEmp.UserId == 0)
                {
                    throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, sectionManagerEmp.Name));

                }
                EmployeeDto employee = this.MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, sectionManagerEmp.EmployeeCode, DAL.Workflow.RequestType.OverTimeRequest, entity.EmployeeId));

                if (employee != null && employee.UserId == 0)
                {
                    throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, employee.Name));

                }
                WfTrack track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
                // The manager or their delegate is always the mail recipient, even when no
                // signatures are written.
                lstMailAddresses.Add(employee ?? sectionManagerEmp);

                // Signatures are written only on add. On edit this route leaves the existing chain
                // unchanged.
                if (isAdd)
                {
                    WfTrackDetail trackDetails = track.WfTrackDetails.OrderBy(p => p.StepNumber).First();
                    var userId = employee != null ? employee.UserId : sectionManagerEmp.UserId;

                    model.Add(new OverTimeRequestSignature()
                    {
                        UserId = userId,
                        StepNumber = trackDetails.StepNumber,
                        Turn = 0,
                        Approved = 0,
                        OverTimeRequestId = entity.OverTimeRequestId,
                        UserTypeCode = trackDetails.UserTypeId

                    });
                    // Every track detail is resolved against the requesting employee, including
                    // Custom types. Missing skippable approvers are dropped without renumbering
                    // the later steps.
                    foreach (var item in track.WfTrackDetails)
                    {
                        EmployeeDto employee1 = GetEmployeeByUserType(entity.EmployeeId, item.UserTypeId, item.UserId);
                        if (employee1 == null || employee1.UserId == 0)
                        {


                            if (!item.Skippable)
                            {
                                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(item.UserTypeId)));
                            }


                        }
                        if (employee1 != null && employee1.UserId != 0)
                        {

                            model.Add(new OverTimeRequestSignature()
                            {
                                UserId = employee1.UserId,
                                StepNumber = item.StepNumber,
                                Approved = 0,
                                Turn = 2,
                                OverTimeRequestId = entity.OverTimeRequestId,
                                UserTypeCode = item.UserTypeId
                            });
                        }
                    }

                }
                if (model.Any())
                {
                    entity.WfOverTimeRequestSignatures = model;
                    _unitOfWork.OverTimeRequestRepo.SaveRequestSignatures(entity);
                }
            }
            catch (Exception)
            {
                throw new CustomException(OverTimeRequestRes.MsgSaveReplacementEmployeeError);
            }
            return lstMailAddresses;
        }

        #endregion

        #region CancelRequest
        /// <summary>
        /// Creates a cancellation request for an approved original and marks the original as
        /// canceled. It builds new signatures, commits, and mails the cancel notice.
        /// </summary>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            _unitOfWork.LogData = LogData;
            var overTimeRequestWithOutSig = _unitOfWork.OverTimeRequestRepo.GetWithOutSigById(id);
            if (overTimeRequestWithOutSig == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            bool isExistTrackCanceled = _unitOfWork.OverTimeRequestRepo.TrackCanceledExist(id);
            // Cancelling requires department approval, an original request (MainType 0) and the
            // creator as caller, with no earlier cancellation. Any other case is reported as
            // NotExistException.
            if ((overTimeRequestWithOutSig.DepartmentApproval == (byte)ApproveStatus.Approve
                 && overTimeRequestWithOutSig.MainType == 0
                 && overTimeRequestWithOutSig.RecordAddBy == actionBy) == false || isExistTrackCanceled == true)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            List<EmployeeDto> lstMailAddresses;
            OverTimeRequestDto dto = _mapper.Map<OverTimeRequestDto>(overTimeRequestWithOutSig);
            OverTimeRequest canceledRequest = ResetCancelRequest(dto, id, actionBy, actionDate);
            // The new request and the flag on the base request share the single Commit below, so
            // neither is stored without the other.
            _unitOfWork.OverTimeRequestRepo.Add(canceledRequest);
            _unitOfWork.OverTimeRequestRepo.SetBaseRequestCanceled(id);

            List<int> userIdz;

            // Signatures are always built as an add, so the cancellation goes through the full
            // track again.
            SaveOverTimeRequestSignatures(canceledRequest, true,  out lstMailAddresses, out userIdz);

            _unitOfWork.Commit();


            var overTimeRequestDto = _mapper.Map<OverTimeRequestDto>(canceledRequest);
            SendMail(overTimeRequestDto, actionBy, lstMailAddresses, DAL.Workflow.EmailTemplateCodes.SendMailToOverTimeRequestCanceled);
        }

        /// <summary>
        /// Turns a copy of the original into a new cancellation record. A null id makes it insert
        /// as a new row, MainType 1 marks a cancellation, and CancelRequestNumber links it to the
        /// original.
        /// </summary>
        private OverTimeRequest ResetCancelRequest(OverTimeRequestDto dto, long id, int actionBy, DateTime actionDate)
        {

            dto.OverTimeRequestId = null;
            dto.MainType = 1;
            dto.Closed = false;
            dto.CancelRequestNumber = id;
            dto.RecordAddDate = actionDate;
            dto.AddDateHijri = DateUtilities.ConvertDateToHijri(actionDate, 0);
            dto.RecordAddBy = actionBy;
            dto.DepartmentApproval = (byte)ApproveStatus.Waiting;
            dto.HRApproval = (byte)ApproveStatus.Waiting;
            // Approvals reset to Waiting and the attachment reference is dropped, so the cancel
            // starts unsigned and without a file.
            dto.FileName = null;

            return _mapper.Map<OverTimeRequest>(dto);
        }
        #endregion

        /// <summary>
        /// Parses "HH:mm" start and end strings, picks the overtime type, and adds the hourly rate.
        /// The rate uses the same salary, working-days and working-hours formula as
        /// ValidateOverTimeRequest.
        /// </summary>
        public OverTimeTypeDto GetOvertimeType(int? employeecode, DateTime? overtimeDate, string stringTimeFrom, string stringTimeTo, bool isNextDay)
        {

            var fromTime = stringTimeFrom.Split(':');
            var openFromResultTime = new TimeSpan(Convert.ToInt32(fromTime[0]), Convert.ToInt32(fromTime[1]), 0);

            var toTime = stringTimeTo.Split(':');
            var openToResultTime = new TimeSpan(Convert.ToInt32(toTime[0]), Convert.ToInt32(toTime[1]), 0);

            OverTimeTypeDto result = GetOverTimeFactor(employeecode, overtimeDate, openFromResultTime, openToResultTime, isNextDay);

            double? salary = _unitOfWork.EmployeeRepo.GetEmployeeSalaryDetails(employeecode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage).Where(p => p.BandCode == 1).Select(p => p.Amount).FirstOrDefault();
            int monthelyWorkingDay = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMonthelyWorkingDays)));
            int dailyWorkingHours = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDailyWorkingHours)));
            double SalaryForHour = salary.GetValueOrDefault() / monthelyWorkingDay / dailyWorkingHours;

            result.SalaryForHour = SalaryForHour;
            return result;
        }

        /// <summary>
        /// Chooses the overtime type by the configured method, whose value is held in
        /// isOvertimeCountAllowed. EgyptianLow and OpenLaw select by time range, and any other
        /// value selects by the kind of day.
        /// </summary>
        private OverTimeTypeDto GetOverTimeFactor(int? employeecode, DateTime? overtimeDate, TimeSpan? timeFrom, TimeSpan? timeTo, bool isNextDay, bool isOpen = false)
        {
            OvertimeType overTimeType;
            var isOvertimeCountAllowed = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMethodOFCalculateOvertime)));

            if (isOvertimeCountAllowed == (int)OvertimeComputeMethode.EgyptianLow)
            {
                overTimeType = _unitOfWork.OverTimeTypeRepo.GetOvertimeTypeByHour(timeFrom, timeTo);
            }
            else if (isOvertimeCountAllowed == (int)OvertimeComputeMethode.OpenLaw)
            {
                bool checkFroOfWorkOpenEvening;

                bool checkFromAndToTimeMorning = _unitOfWork.OverTimeTypeRepo.CheckFromAndToTimeMorning(timeFrom, timeTo);
                bool checkFromAndToTimeEvening = _unitOfWork.OverTimeTypeRepo.CheckFromAndToTimeEvening(timeFrom, timeTo, out checkFroOfWorkOpenEvening);

                // OpenLaw prefers the morning type when the period crosses midnight and fits the
                // morning window. Next it tries the evening type when both evening checks pass,
                // and otherwise uses the general OpenLaw type.
                if (isNextDay && checkFromAndToTimeMorning)
                {
                    overTimeType = _unitOfWork.OverTimeTypeRepo.GetOvertimeTypeOpenLawMorning(timeFrom, timeTo);
                }
                else if (checkFroOfWorkOpenEvening && checkFromAndToTimeEvening)
                {
                    overTimeType = _unitOfWork.OverTimeTypeRepo.GetOvertimeTypeOpenLawEvening(timeFrom, timeTo);
                }
                else
                {
                    overTimeType = _unitOfWork.OverTimeTypeRepo.GetOvertimeTypeOpenLaw(timeFrom, timeTo);
                }

            }
            else
            {
                bool checkEmployeeChangeDayOff = _unitOfWork.OverTimeRequestRepo.CheckEmployeeChangeDayOff(employeecode.GetValueOrDefault(), overtimeDate.GetValueOrDefault());
                // A day off applies only when isOpen is false, but a changed day off applies
                // always. It takes precedence over a holiday, and a holiday over a normal day,
                // which selects type id 2, 3 or 1 in that order.
                if ((!isOpen && _unitOfWork.EmployeeRepo.CheckDayOff(employeecode.GetValueOrDefault(), overtimeDate.GetValueOrDefault())) || checkEmployeeChangeDayOff)
                {
                    overTimeType = _unitOfWork.OverTimeTypeRepo.GetById(2);
                }
                else if (_unitOfWork.EmployeeRepo.CheckHoliday(overtimeDate.GetValueOrDefault()))
                {
                    overTimeType = _unitOfWork.OverTimeTypeRepo.GetById(3);
                }
                else
                {
                    overTimeType = _unitOfWork.OverTimeTypeRepo.GetById(1);
                }

            }
            return _mapper.Map<OverTimeTypeDto>(overTimeType);
        }
        #region FirebaseNotification


        /// <summary>
        /// Attaches the rendered mobile template to the notification and passes it to the base
        /// SendFirebaseNotification overload.
        /// </summary>
        private void SendFirebaseNotification(OverTimeRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// Renders both the default and the Arabic body of the notification template for this
        /// request type with the request fields. The creator is used as the signatory.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(OverTimeRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var typeUser = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode, "");

            SecurityUser securityUser = _unitOfWork.SecurityUserRepo.GetById(requestDto.RecordAddBy);
            Employee currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            MobileNotificationTemplate emailTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(emailTemplate);
            var templateFields = GetTemplateFields(requestDto, firebaseNotification.MailingList,  employee, securityUser, currentEmployee);
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(templateFields);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(templateFields);
            return mobileNotificationTemplateDto;
        }

        #endregion


        /// <summary>
        /// Builds the Razor model shared by mail and mobile templates.
        /// </summary>
        private static OverTimeRequestFields GetTemplateFields(OverTimeRequestDto overTimeRequest, List<EmployeeDto> lstMailAddresses,  EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string receiverUserNameAr, receiverUserNameEn;
            // Several recipients get a collective "All" name pair, and exactly one gets that
            // person's names. No recipients leaves both empty.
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


            var templateFields = new OverTimeRequestFields
            {

                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = overTimeRequest.RequestDate.ToString("yyyy-MM-dd"),
                TotalMinutes = overTimeRequest.MinutesCount,
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn
            };
            return templateFields;
        }


        /// <summary>
        /// Returns true only when WFChangeOvertimeTrack is on and hourCount is strictly above
        /// WFOverTimeHoursCountForChangeTrack. A null hourCount compares false.
        /// </summary>
        public bool CheckOverTimeHoursForChangeTrack(double? hourCount)
        {
            var changeTrackOvertimeConfigValue = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFChangeOvertimeTrack)));
            var overTimeHoursCountForChangeTrack = Convert.ToDouble(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFOverTimeHoursCountForChangeTrack)));
            if (changeTrackOvertimeConfigValue)
            {
                if (hourCount > overTimeHoursCountForChangeTrack)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
