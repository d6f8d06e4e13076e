using AutoMapper;
using BLL.Workflow.Helper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AttendanceRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.AttendanceRequests.Resource;
using Models.Workflow.Resource;
using SharedKernel.Global;
using DALTATO.Exceptions;
using DALTATO.Firebase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using RazorEngine.Templating;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using System.Data.SqlClient;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Readers load one row by id and then every row that shares its UnitNumber. Writers copy one
    /// detail at a time onto the header DTO and save it as its own row. File, mail, track-user and
    /// notification helpers are inherited from WFCommonRequestFunctions and work through the same
    /// unit of work. Most behaviour switches are read from ConfigParametersRepo when they are
    /// needed, so a changed parameter takes effect on the next call.
    /// </summary>
    public class CombinedVacationRequestAppService : WFCommonRequestFunctions, ICombinedVacationRequestAppService, ILogData, ISendMailData
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used only for the gender rule and for counting months between hiring and the vacation
        /// start.
        /// </summary>
        private readonly IWfCommonAppService _wfCommonAppService;
        #region log and Mail data
        /// <summary>
        /// Audit data set by the caller. Remove, SaveVacationRequest and CancelRequest copy it onto
        /// the unit of work before writing, so it must be assigned before those calls.
        /// </summary>
        public LogData LogData { get; set; }
        #endregion
        /// <summary>
        /// The same unit of work and mapper are passed to the base class, so base helpers and this
        /// class share pending changes until Commit.
        /// </summary>
        public CombinedVacationRequestAppService(IUnitOfWork unitOfWork, IMapper mapper,
                                    IWfCommonAppService wfCommonAppService)
        : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _wfCommonAppService = wfCommonAppService;
        }
        /// <summary>
        /// Returns one page of request units for the search, with flags added to each item. When
        /// the result's Count is 0 it throws NotExistException instead of returning an empty page,
        /// so callers must treat that exception as "no matches".
        /// </summary>
        public async Task<PagingResult<CombinedVacationRequestDto>> GetAll(RequestSearchDto search)
        {
            // The mapped model's SrchUserId is compared below to mark the items that the searching
            // user created.
            var searchModel = _mapper.Map<RequestSearchModel>(search);
            var combinedVacationRequestListPagination = _unitOfWork.CombinedVacationRequestRepo.GetAll(searchModel);

            // A Count of 0 takes the else branch and throws.
            if (combinedVacationRequestListPagination.Count > 0)
            {
                // Signatures for every request on the page are loaded in one query and then
                // filtered in memory for each item, instead of one query per item.
                var listRequestSignatures = _unitOfWork.CombinedVacationsRequestSignatureRepo
                    .GetCombinedVacationsRequestSignatureByRequestId(
                    combinedVacationRequestListPagination.Items.Select(p => p.VacationRequestId).ToList());

                var CombinedVacationRequestDtoListPagination =
                    _mapper.Map<PagingResult<CombinedVacationRequestDto>>(combinedVacationRequestListPagination);
                CombinedVacationRequestDtoListPagination.Items.ForEach(p =>
                {
                    // This is a separate repository call for each item: it checks whether a cancel
                    // track already exists for the request. A missing VacationRequestId is looked
                    // up as 0.
                    p.TrackCanceledExist = _unitOfWork.CombinedVacationRequestRepo.
                                           TrackCanceledExist(p.VacationRequestId.GetValueOrDefault());
                    // Counts the distinct vacation types across all rows of the item's unit. Rows
                    // typed 1, 1 and 3 give 2.
                    p.VacationTypeCount = _unitOfWork.CombinedVacationRequestRepo.CombinedVacationsRequestDetails(p.UnitNumber)
                                          .Select(e => (int)e.VacationTypeId).Distinct().Count();
                    // An item has an approval when any of its own signatures has Approved equal to
                    // 1 or 2. Items without signatures get false.
                    p.HaveAnyApproval = listRequestSignatures.Where(x => x.VacationRequestId == p.VacationRequestId.GetValueOrDefault())
                                        .Any(s => s.Approved == 1 || s.Approved == 2);
                    // Only the creator gets IsEdit set to true. For other users the mapped value
                    // is left as it is.
                    if (p.AddBy == searchModel.SrchUserId)
                        p.IsEdit = true;
                });
                return CombinedVacationRequestDtoListPagination;
            }
            else
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }


        /// <summary>
        /// Returns the attachment as Base64, or an empty string when fileName is null or empty. The
        /// unit number is cast to int before the storage folder is built, so 123.0 addresses folder
        /// 123 and any fraction is dropped.
        /// </summary>
        public async Task<string> GetAttachment(double unitNumber, string fileName, bool _isAzureWorked)
        {
            var fileAsBase64 = string.Empty;
            if (!string.IsNullOrEmpty(fileName))
            {
                // The flag chooses remote blob storage or the local attachment folder. Both paths
                // return an empty string when the file cannot be read.
                fileAsBase64 = _isAzureWorked ? await GetAttachmentAzure((int)unitNumber, fileName)
                                              : GetAttachmentNotAzure((int)unitNumber, fileName);
            }
            return fileAsBase64;
        }
        /// <summary>
        /// Builds the full display DTO for one request. It includes header fields, localized names
        /// for the employee, position, section, department, replacement and vacation types,
        /// balances before and after the unit, every detail row and all attachments. Throws
        /// NotExistException when the id is unknown.
        /// </summary>
        public async Task<CombinedVacationRequestDto> GetDetails(long id)
        {
            var vacationRequest = _unitOfWork.CombinedVacationRequestRepo.GetById(id);

            // An unknown id throws before any lookup list is loaded.
            if (vacationRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // The vacation type and mission place lists are loaded once and searched in memory for
            // every detail row.
            var vacTypes = _unitOfWork.WfCommenRepo.GetVacationType();
            var missPlaces = _unitOfWork.WfCommenRepo.GetMissionPlace();
            // Position, section and department are read from the employee's codes. The
            // null-conditional access below leaves their names null when a lookup returns nothing.
            var Position = _unitOfWork.WfCommenRepo.GetPositionByCode(vacationRequest.EmployeeCodeNavigation.PositionCode);
            var Section = _unitOfWork.WfCommenRepo.GetSection(vacationRequest.EmployeeCodeNavigation.SectionCode);
            var Department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(vacationRequest.EmployeeCodeNavigation.DepartmentCode);
            // A missing replacement code is looked up as 0. The result is read only when
            // ReplacementEmployeeCode is not null.
            var replacementEmployee = _unitOfWork.EmployeeRepo.GetById(vacationRequest.ReplacementEmployeeCode.GetValueOrDefault());

            var combinedVacationDto = _mapper.Map<CombinedVacationRequestDto>(vacationRequest);
            var combinedVacationsRequestDetails = _unitOfWork.CombinedVacationRequestRepo
                                                             .CombinedVacationsRequestDetails(vacationRequest.UnitNumber);

            var vacationRequestFileName = string.Empty;
            // Attachments are stored by unit number and request type, not by row id.
            var fileListEntity = GetRequestsFiles(vacationRequest.UnitNumber, (byte)RequestType.VacationRequest);
            var requestsFileDto = _mapper.Map<List<RequestsFileDto>>(fileListEntity);
            // File contents are loaded through GetAttachmentListFiles only when file records
            // exist.
            if (requestsFileDto.Count() != 0)
                await GetAttachmentListFiles(requestsFileDto, id, (byte)RequestType.VacationRequest, false);
            // A file name kept directly on the request row is read separately and appended as one
            // more entry, so the list can hold both the stored files and this file.
            if (!string.IsNullOrEmpty(vacationRequest.FileName))
            {
                // The storage flag is a config string passed to Convert.ToBoolean. Null gives
                // false, "true" or "false" in any letter case parse, and any other text throws
                // FormatException.
                var isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                                               .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                // The unit number, not the row id, chooses the storage folder.
                vacationRequestFileName = await GetAttachment(vacationRequest.UnitNumber, vacationRequest.FileName, isAzureWorked);
                if (requestsFileDto == null)
                    requestsFileDto = new List<RequestsFileDto>();
                // The extra entry carries the row id, the vacation request type code, the Base64
                // content (empty when the read failed) and the stored file name.
                requestsFileDto.Add(new RequestsFileDto { RequestId = id, RequestTypeCode = (int)RequestType.VacationRequest, Filebase64 = vacationRequestFileName, FileName = vacationRequest.FileName });
            }

            // The unit's span runs from its earliest FromDate to its latest ToDate; rows of 5–7
            // May and 10–12 May give 5–12 May. Min and Max throw on an empty sequence, so a unit
            // with no detail rows cannot be shown here.
            var minMonday = combinedVacationsRequestDetails.Select(p => p.FromDate).Min();
            var minMondayHijri = DateUtilities.ConvertDateToHijri(minMonday, 0);
            var maxToDate = combinedVacationsRequestDetails.Select(p => p.ToDate).Max();
            var maxToDateHijri = DateUtilities.ConvertDateToHijri(maxToDate, 0);
            // Balances are computed for the whole span, so the before and after figures cover
            // every row in the unit.
            var employeeVacationBalances = GetEmployeeDetailsAndVacationBalance(
                vacationRequest.EmployeeId,
                vacationRequest.AddDate,
                vacationRequest.AddDateHijri,
                minMonday,
                maxToDate,
                vacationRequest.UnitNumber
            );

            // The mapped DTO is replaced by one built field by field. Each name takes its Arabic
            // or English form from the current UI language, and HaveAnyApproval is read from the
            // row's own signatures.
            combinedVacationDto = new CombinedVacationRequestDto
            {
                EmployeeId = vacationRequest.EmployeeId,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? vacationRequest.EmployeeCodeNavigation.ArabicName : vacationRequest.EmployeeCodeNavigation.Name,

                AddByName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? vacationRequest.CreatedByNavigation.Arabic_Name : vacationRequest.CreatedByNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? Position?.ArabicName : Position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? Section?.ArabicName : Section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? Department?.ArabicName : Department?.Name,
                HaveAnyApproval = vacationRequest.VacationRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2),
                AddDate = vacationRequest.AddDate,
                AddDateHijri = vacationRequest.AddDateHijri,
                Hrapproval = vacationRequest.Hrapproval,
                DepartmentApproval = vacationRequest.DepartmentApproval,
                HrapprovalDate = vacationRequest.HrapprovalDate,
                HrapprovalComment = vacationRequest.HrapprovalComment,
                MainType = vacationRequest.MainType,
                Status = vacationRequest.Status,
                CurrentBalance = vacationRequest.CurrentBalance,
                NewBalance = vacationRequest.NewBalance,
                HrapprovalDateHijri = vacationRequest.HrapprovalDateHijri,
                SalaryAdvanceRequired = vacationRequest.SalaryAdvanceRequired,
                AirTicketRequired = vacationRequest.AirTicketRequired,
                UnitNumber = vacationRequest.UnitNumber,
                IsHaveDisclaimer = vacationRequest.IsHaveDisclaimer,
                ReplacementEmployeeCode = vacationRequest.ReplacementEmployeeCode,
                DisclaimerSignatureDate = vacationRequest.DisclaimerSignatureDate,
                DisclaimerSignatureDateHijri = vacationRequest.DisclaimerSignatureDateHijri,
                ReplacementEmployeeName = vacationRequest.ReplacementEmployeeCode != null ?
                                          ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ?
                                          replacementEmployee.ArabicName : replacementEmployee.Name : null,
                Comment = vacationRequest.Comment,
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ?
                                         vacationRequest.WfRequestStatus.RequestStatusName : vacationRequest.WfRequestStatus.RequestStatusNameEn,
                Canceled = vacationRequest.Canceled.GetValueOrDefault(),

                VacationCurrentBalanceDto = new VacationBalanceDetailsDto
                {
                    Annual = employeeVacationBalances.Anual,
                    Dayoff = employeeVacationBalances.DayOff,
                    OtherBalance = employeeVacationBalances.Other
                },
                VacationEstimatedBalanceDto = new VacationBalanceDetailsDto
                {
                    Annual = employeeVacationBalances.AnualAfter,
                    Dayoff = employeeVacationBalances.DayOffAfter,
                    OtherBalance = employeeVacationBalances.OtherAfter
                },

                CombinedVacationsRequestDetails = combinedVacationsRequestDetails.Select(s => new CombinedVacationsRequestDetailDto
                {
                    VacationRequestId = s.VacationRequestId,
                    VacationTypeId = s.VacationTypeId,
                    VacationTypeName = vacTypes.Where(p => p.VacationCode == s.VacationTypeId).Select(p => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name).FirstOrDefault(),
                    DaysCount = s.DaysCount,
                    FromDate = s.FromDate,
                    ToDate = s.ToDate,
                    FromDateHijri = s.FromDateHijri,
                    ToDateHijri = s.ToDateHijri,
                    TimeFrom = s.TimeFrom,
                    TimeTo = s.TimeTo,
                    ShowVacationTime = s.ShowVacationTime,
                    MissionPlace = s.MissionPlace,
                    MissionPlaceCode = s.MissionPlaceCode,
                    MissionPlaceName = s.MissionPlaceCode != null ? missPlaces.Where(p => p.MissionPlaceCode == s.MissionPlaceCode).Select(p => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name).FirstOrDefault() : null,
                    PYear = s.Pyear,
                    Period = s.Period,
                }).ToList(),
                RequestsFiles = requestsFileDto
            };

            // DaysCount starts at its default of 0 in the new DTO, so after this loop it is the
            // sum of the rows; rows of 3 and 2 days give 5. The text copies hold MissionPlaceCode
            // and Period, with null written as "0".
            foreach (var item in combinedVacationDto.CombinedVacationsRequestDetails)
            {
                combinedVacationDto.DaysCount += item.DaysCount;

                //Hash incase of edit
                combinedVacationDto.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId).MissionPlaceCodeStr = item.MissionPlaceCode.GetValueOrDefault().ToString();
                combinedVacationDto.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId).PeriodStr = item.Period.GetValueOrDefault().ToString();

            }

            return combinedVacationDto;
        }
        /// <summary>
        /// A lighter form of GetDetails. It keeps the mapper's header fields, adds localized detail
        /// rows, recomputes DaysCount and attaches files, but adds no employee names or balances.
        /// SaveCancelRequest also calls it to read the rows of the unit being cancelled.
        /// </summary>
        public async Task<CombinedVacationRequestDto> GetById(long id)
        {
            var result = _unitOfWork.CombinedVacationRequestRepo.GetById(id);
            // An unknown id throws NotExistException before any other lookup.
            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Header fields come from the mapper. Only the detail list, DaysCount and the files
            // are set afterwards.
            var combinedVacationDto = _mapper.Map<CombinedVacationRequestDto>(result);

            // Detail rows are found by the header's UnitNumber.
            var combinedVacationsRequestDetails = _unitOfWork.CombinedVacationRequestRepo.CombinedVacationsRequestDetails(result.UnitNumber);
            var vacTypes = _unitOfWork.WfCommenRepo.GetVacationType();
            var missPlaces = _unitOfWork.WfCommenRepo.GetMissionPlace();
            // Each row gets its localized vacation type and mission place name from the lookup
            // lists, or null when nothing matches.
            combinedVacationDto.CombinedVacationsRequestDetails = combinedVacationsRequestDetails.Select(s => new CombinedVacationsRequestDetailDto
            {
                VacationRequestId = s.VacationRequestId,
                VacationTypeId = s.VacationTypeId,
                VacationTypeName = vacTypes.Where(p => p.VacationCode == s.VacationTypeId).Select(p => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name).FirstOrDefault(),
                DaysCount = s.DaysCount,
                FromDate = s.FromDate,
                ToDate = s.ToDate,
                FromDateHijri = s.FromDateHijri,
                ToDateHijri = s.ToDateHijri,
                TimeFrom = s.TimeFrom,
                TimeTo = s.TimeTo,
                ShowVacationTime = s.ShowVacationTime,
                MissionPlace = s.MissionPlace,
                MissionPlaceCode = s.MissionPlaceCode,
                MissionPlaceName = s.MissionPlaceCode != null ? missPlaces.Where(p => p.MissionPlaceCode == s.MissionPlaceCode).Select(p => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name).FirstOrDefault() : null,
                PYear = s.Pyear,
                Period = s.Period
            }).ToList();


            // The mapped count is the first row's; the unit's count is the sum of its rows.
            combinedVacationDto.DaysCount = 0;
            // Each row's DaysCount is added, and its MissionPlaceCode and Period are copied to
            // text with null written as "0". The lookup finds the first row with the same
            // VacationRequestId, which is the row itself when ids are unique within the unit.
            foreach (var item in combinedVacationDto.CombinedVacationsRequestDetails)
            {
                combinedVacationDto.DaysCount += item.DaysCount;

                //Hash incase of edit
                combinedVacationDto.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId).MissionPlaceCodeStr = item.MissionPlaceCode.GetValueOrDefault().ToString();
                combinedVacationDto.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId).PeriodStr = item.Period.GetValueOrDefault().ToString();

            }

            // Files are looked up by UnitNumber and their contents loaded only when records exist.
            // The request's own FileName, if there is one, is appended after them.
            var fileListEntity = GetRequestsFiles(combinedVacationDto.UnitNumber, (byte)RequestType.VacationRequest);
            var requestsFileDto = _mapper.Map<List<RequestsFileDto>>(fileListEntity);
            if (requestsFileDto.Count() != 0)
                await GetAttachmentListFiles(requestsFileDto, id, (byte)RequestType.VacationRequest, false);
            var vacationRequestFileName = string.Empty;
            if (!string.IsNullOrEmpty(result.FileName))
            {
                var isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                                               .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                vacationRequestFileName = await GetAttachment(result.UnitNumber, result.FileName, isAzureWorked);
                if (requestsFileDto == null)
                    requestsFileDto = new List<RequestsFileDto>();
                requestsFileDto.Add(new RequestsFileDto { RequestId = id, RequestTypeCode = (int)RequestType.VacationRequest, Filebase64 = vacationRequestFileName, FileName = result.FileName });
            }

            combinedVacationDto.RequestsFiles = requestsFileDto;
            return combinedVacationDto;
        }
        /// <summary>
        /// Loads the request through the cancel-specific repository query and then its unit's rows,
        /// without localized names. Throws NotExistException when the query returns nothing.
        /// SaveCancelRequest reads its DepartmentApproval, MainType and AddBy to decide whether
        /// cancelling is allowed.
        /// </summary>
        public async Task<CombinedVacationRequestDto> GetByIdForCancel(long id)
        {
            var result = _unitOfWork.CombinedVacationRequestRepo.GetByIdForCancel(id);
            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var combinedVacationDto = _mapper.Map<CombinedVacationRequestDto>(result);
            // Rows of the same unit, mapped without vacation type or mission place names.
            var combinedVacationsRequestDetails = _unitOfWork.CombinedVacationRequestRepo.CombinedVacationsRequestDetails(result.UnitNumber);

            combinedVacationDto.CombinedVacationsRequestDetails = combinedVacationsRequestDetails.Select(s => new CombinedVacationsRequestDetailDto
            {
                VacationRequestId = s.VacationRequestId,
                VacationTypeId = s.VacationTypeId,
                DaysCount = s.DaysCount,
                FromDate = s.FromDate,
                ToDate = s.ToDate,
                FromDateHijri = s.FromDateHijri,
                ToDateHijri = s.ToDateHijri,
                TimeFrom = s.TimeFrom,
                TimeTo = s.TimeTo,
                ShowVacationTime = s.ShowVacationTime,
                MissionPlace = s.MissionPlace,
                MissionPlaceCode = s.MissionPlaceCode,
                PYear = s.Pyear,
                Period = s.Period
            }).ToList();
            // Adds each row's DaysCount to the header's DaysCount and fills the text copies of
            // MissionPlaceCode and Period, with null becoming "0".
            foreach (var item in combinedVacationDto.CombinedVacationsRequestDetails)
            {
                combinedVacationDto.DaysCount += item.DaysCount;

                //Hash incase of edit
                combinedVacationDto.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId).MissionPlaceCodeStr = item.MissionPlaceCode.GetValueOrDefault().ToString();
                combinedVacationDto.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId).PeriodStr = item.Period.GetValueOrDefault().ToString();

            }
            // Attachment records are fetched, and their contents are loaded through the base
            // helper when any exist.
            var fileListEntity = GetRequestsFiles(combinedVacationDto.UnitNumber, (byte)RequestType.VacationRequest);
            var requestsFileDto = _mapper.Map<List<RequestsFileDto>>(fileListEntity);
            if (requestsFileDto.Count() != 0)
                await GetAttachmentListFiles(requestsFileDto, id, (byte)RequestType.VacationRequest, false);
            if (!string.IsNullOrEmpty(result.FileName))
            {
                var isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                                               .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                var vacationRequestFileName = await GetAttachment(result.UnitNumber, result.FileName, isAzureWorked);
                if (requestsFileDto == null)
                    requestsFileDto = new List<RequestsFileDto>();
                requestsFileDto.Add(new RequestsFileDto { RequestId = id, RequestTypeCode = (int)RequestType.VacationRequest, Filebase64 = vacationRequestFileName, FileName = result.FileName });
            }
            return combinedVacationDto;
        }

        /// <summary>
        /// Reads one attachment from Azure storage and returns it as Base64. The folder path is
        /// built from the configured workflow folder (empty when unset), the id padded to seven
        /// digits (42 becomes "0000042") and the vacation request type code padded to three digits.
        /// Any exception, including a missing file, gives an empty string, so an empty result
        /// covers both cases.
        /// </summary>
        private async Task<string> GetAttachmentAzure(int vacationRequestId, string fileName)
        {
            try
            {
                var foldername = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                var vacationFolderName = vacationRequestId.ToString("0000000");
                var azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, foldername, vacationFolderName, ((int)RequestType.VacationRequest).ToString("000"));
                var file = await azureStorageManagement.ReadFile(fileName);
                // The whole byte array is converted, and an empty file gives an empty string.
                return Convert.ToBase64String(file, 0, file.Length);
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads one attachment from the unit's local workflow folder. The combined path is checked
        /// with IsInsideFolder first, so a name such as "../other/x.pdf" that resolves outside the
        /// folder returns an empty string without any read. A null read result also gives an empty
        /// string.
        /// </summary>
        private string GetAttachmentNotAzure(int vacationRequestId, string fileName)
        {
            string vacationRequestFileName = "";
            var localStorageManagement = new LocalStorageManagement();
            var attachmentFolder = localStorageManagement.GetWorkFlowPathAttachment(vacationRequestId, RequestType.VacationRequest);
            // Path.Combine returns fileName alone when it is rooted, so an absolute name is also
            // caught by the folder check that follows.
            var filePath = Path.Combine(attachmentFolder, fileName);
            if (!IsInsideFolder(attachmentFolder, filePath))
                return vacationRequestFileName;
            var file = localStorageManagement.ReadFile(filePath);
            if (file != null)
            {
                vacationRequestFileName = Convert.ToBase64String(file, 0, file.Length);
            }
            return vacationRequestFileName;
        }

        /// <summary>
        /// Returns true when filePath, after full-path resolution, lies under folder. A separator
        /// is appended to the base path so that "/att/12" does not accept "/att/123/x". An empty
        /// folder means the current directory. The comparison is ordinal, so a path that differs
        /// only in letter case counts as outside, even on file systems that ignore case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            var baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                                   .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fileFullPath = Path.GetFullPath(filePath);
            return fileFullPath.StartsWith(baseFullPath, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the request with its unit's rows, loaded through GetWithOutSigById, without
        /// localized names, a DaysCount sum or files. Throws NotExistException when the id is
        /// unknown.
        /// </summary>
        public CombinedVacationRequestDto GetWithOutSigById(long id)
        {
            var entity = _unitOfWork.CombinedVacationRequestRepo.GetWithOutSigById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var combinedVacationDto = _mapper.Map<CombinedVacationRequestDto>(entity);
            var combinedVacationsRequestDetails = _unitOfWork.CombinedVacationRequestRepo.CombinedVacationsRequestDetails(entity.UnitNumber);

            combinedVacationDto.CombinedVacationsRequestDetails = combinedVacationsRequestDetails.Select(s => new CombinedVacationsRequestDetailDto
            {
                VacationRequestId = s.VacationRequestId,
                VacationTypeId = s.VacationTypeId,
                DaysCount = s.DaysCount,
                FromDate = s.FromDate,
                ToDate = s.ToDate,
                FromDateHijri = s.FromDateHijri,
                ToDateHijri = s.ToDateHijri,
                TimeFrom = s.TimeFrom,
                TimeTo = s.TimeTo,
                ShowVacationTime = s.ShowVacationTime,
                MissionPlace = s.MissionPlace,
                MissionPlaceCode = s.MissionPlaceCode,
                PYear = s.Pyear,
                Period = s.Period
            }).ToList();


            return combinedVacationDto;
        }

        /// <summary>
        /// Deletes every row of a request unit and its file records, then the stored files. Only a
        /// unit created by actionBy, with MainType 0 and no signature approved as 1 or 2, can be
        /// removed, and these checks look at the first row only. Returns the value of Commit.
        /// </summary>
        public async Task<int> Remove(long unitNumber, int actionBy)
        {
            _unitOfWork.LogData = LogData;
            // Loads all rows of the unit together with their signatures so the approval check
            // below can read them.
            var vacationRequest = _unitOfWork.CombinedVacationRequestRepo.GetWithSigByUnitNum(unitNumber);
            // A null or empty result means the unit number is unknown.
            if (vacationRequest == null || !vacationRequest.Any())
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // Any signature with Approved 1 or 2, a MainType other than 0, or a different creator
            // blocks deletion with the same message.
            if (vacationRequest.FirstOrDefault().VacationRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2) ||
                vacationRequest.FirstOrDefault().MainType != 0 ||
                vacationRequest.FirstOrDefault().AddBy != actionBy)
                throw new CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);

            // The whole set of rows in the unit is passed for removal.
            _unitOfWork.CombinedVacationRequestRepo.Remove(vacationRequest);
            // File records are removed before Commit.
            RemoveOldRequestsFiles(unitNumber, (byte)RequestType.VacationRequest);
            var result = _unitOfWork.Commit();
            // Stored files are deleted only after the database Commit, so a commit that throws
            // leaves them in place.
            await RemoveAttachmentListFiles((byte)RequestType.VacationRequest, unitNumber);
            return result;
        }

        /// <summary>
        /// Creates or updates a whole request unit; a UnitNumber of 0 means a new unit. Validation,
        /// saving of each detail row, signatures and the mobile notification run inside one ambient
        /// TransactionScope. Attachments are saved and mail is sent only after that block finishes
        /// without an exception.
        /// </summary>
        public async Task SaveVacationRequest(CombinedVacationRequestDto vacationRequest)
        {
            // Audit data must be on the unit of work before any write below.
            _unitOfWork.LogData = LogData;

            var isAdd = (vacationRequest.UnitNumber == 0);
            int actionBy = 0;
            List<int> userIdz = new List<int>();

            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // Async flow is enabled so the ambient transaction follows the awaits below.
                // Without it, the transaction does not flow across await.
                using (var transaction = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
                {
                    // The Hijri add date is derived from AddDate only when the client sent none.
                    if (String.IsNullOrEmpty(vacationRequest.AddDateHijri))
                        vacationRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(vacationRequest.AddDate, 0);
                    // CheckValidation throws on every failed rule. For edits it also deletes the
                    // rows the client dropped and commits that at once, inside this scope.
                    if (CheckValidation(vacationRequest, isAdd))
                    {
                        // New units take their number from GetMaxUnitNumber before any row is
                        // saved, and that number is then written on every row of the unit.
                        if (isAdd)
                            vacationRequest.UnitNumber = _unitOfWork.CombinedVacationRequestRepo.GetMaxUnitNumber();
                        // Validates, optionally splits, and saves every detail row. Afterwards the
                        // DTO carries the values and VacationRequestId of the last saved row, and
                        // signatures and notifications below attach to that id.
                        vacationRequest.UnitNumber = CheckAndSaveCombinedVacationDetails(vacationRequest, isAdd);

                        // When replacement approval is enabled and a replacement is named, the
                        // replacement employee receives the first signature in place of the
                        // track's first step.
                        var replacementConfigParameterValue = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFReplacementApprove)));
                        if (replacementConfigParameterValue && vacationRequest.ReplacementEmployeeCode != null)
                        {
                            actionBy = vacationRequest.AddBy;
                            // On an edit (isAdd false), this path builds no signatures and only
                            // returns the mail recipient.
                            lstMailAddresses = await SaveReplacementEmployee(vacationRequest, isAdd);
                        }
                        else
                        {
                            // Without a replacement, new units get fresh signatures with the
                            // creator as actor. Edits use ModifiedBy as actor, and signatures are
                            // rebuilt only when WFDeleteSignatureAndAddInRequestModified is on.
                            if (isAdd == true)
                            {
                                actionBy = vacationRequest.AddBy;
                                lstMailAddresses = await AddSignatures(vacationRequest, isAdd);
                            }
                            else
                            {
                                actionBy = vacationRequest.ModifiedBy.GetValueOrDefault();
                                lstMailAddresses = await EditSignatures(vacationRequest, isAdd);
                            }
                        }


                        // Recipients are reduced to distinct user ids for the push notification.
                        userIdz = lstMailAddresses.Select(p => p.UserId).Distinct().ToList();
                        // Push notifications are sent only for requests made from the mobile app,
                        // and they go out inside the transaction block.
                        if (vacationRequest.IsFromMobile)
                        {
                            // The id of the saved row's first signature is included in the
                            // notification data.
                            var SignatureId = _unitOfWork.CombinedVacationsRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(vacationRequest.VacationRequestId.GetValueOrDefault());

                            // The notification carries the recipients, the first-signature
                            // template code and the row's request data, marked NeedConfirm.
                            var firebaseNotification = new FirebaseNotificationCommenDto
                            {
                                UserIdz = userIdz,
                                NotificationTemplateCode = (byte)NotificationTemplateCodes.VacationRequestFirstSignature,
                                RequestType = (byte)RequestType.VacationRequest,
                                FirebaseRequestDataDto = new FirebaseRequestDataDto
                                {
                                    RequestId = vacationRequest.VacationRequestId.GetValueOrDefault(),
                                    RequestType = (byte)RequestType.VacationRequest,
                                    RequestStatus = (byte)DAL.Workflow.RequestStatus.NeedConfirm,
                                    SignatureId = SignatureId
                                },
                                MailingList = lstMailAddresses
                            };
                            // Renders the mobile template and sends it through the base sender.
                            SendFirebaseNotification(vacationRequest, firebaseNotification);
                        }
                        // Without Complete, disposing the scope rolls back the enlisted work,
                        // including the Commit calls made by the helpers when their connection is
                        // enlisted.
                        transaction.Complete();
                    }
                }

            }
            catch (Exception exception)
            {
                // Every failure, whether from validation or elsewhere, reaches the caller as a
                // CustomException that carries only the original message.
                throw new CustomException(exception.Message.ToString());
            }
            // This runs only after the transaction has completed. Attachment content is stored
            // under the unit number.
            await SaveAttachmentListFiles(vacationRequest.RequestsFiles, vacationRequest.UnitNumber, (byte)RequestType.VacationRequest);
            // Mail uses the first-notification template and the recipients returned by the
            // signature step. With an empty list, GetTemplateFields leaves the receiver names
            // empty.
            SendMail(vacationRequest, actionBy, lstMailAddresses, EmailTemplateCodes.FirstVacationMailNotificationToEmployeesInTrack);
        }
        /// <summary>
        /// Builds the rendered mail template and passes it, with the recipients, request id, track
        /// and request type, to the base SendRequestMail.
        /// </summary>
        private void SendMail(CombinedVacationRequestDto vacationRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            var sendMail = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForRequest(vacationRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = vacationRequest.VacationRequestId.GetValueOrDefault(),
                TrackCode = vacationRequest.TrackCode,
                RequestTypeId = (byte)RequestType.VacationRequest
            };
            SendRequestMail(sendMail);
        }
        /// <summary>
        /// Picks the mail template by template code and the requesting employee's level, renders
        /// its body with the request fields, and may append the employee's full Arabic or English
        /// name to the subject.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(CombinedVacationRequestDto vacationRequest, EmailTemplateCodes emailTemplateCodes,
                                                  List<EmployeeDto> lstMailAddresses, int userCode)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(vacationRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            // userCode is a security user id. The signatory is that user's linked employee, and
            // GetTemplateFields falls back to the user's own names when that lookup returns null.
            var SecUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(SecUser.EmployeeCode.GetValueOrDefault());

            // A missing LevelCode is passed as 0.
            var emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());
            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);
            // Fields are built from the DTO, the recipients, the requesting employee and the
            // signatory.
            var templateFields = GetTemplateFields(vacationRequest, lstMailAddresses, employee, SecUser, currentEmployee);

            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(templateFields);
            // SubjectAppendCode chooses which name goes on the subject. Any value other than the
            // two handled leaves the name empty, so only a trailing space is added.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                string employeeName = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.FullArabicName:
                        employeeName = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.FullEnglishName:
                        employeeName = employee.English_Name;
                        break;
                }
                emailTemplateDto.Subject += " " + employeeName;
            }
            return emailTemplateDto;
        }

        #region Checks
        /// <summary>
        /// Runs every check that does not depend on splitting, and returns true or throws. For an
        /// edit it loads the unit's stored request and refuses changes when any signature has
        /// Approved 1 or 2, when MainType is not 0, or when ModifiedBy is not the creator. It then
        /// checks the track, the replacement rule and fingerprints, and for edits removes the rows
        /// the client no longer sends.
        /// </summary>
        public bool CheckValidation(CombinedVacationRequestDto vacationRequest, bool isAdd)
        {
            // Stays 0 for new units. For edits it holds the stored request id, which is given
            // below to a single unsaved row.
            long vacationRequestId = 0;

            if (vacationRequest.UnitNumber > 0)
            {
                // The stored request is looked up by unit number, and its VacationRequestId is
                // kept for the single-row case below.
                var oldRequest = _unitOfWork.CombinedVacationRequestRepo.GetDetails(vacationRequest.UnitNumber);
                vacationRequestId = oldRequest.VacationRequestId;

                if (oldRequest.VacationRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2) ||
                    oldRequest.MainType != 0 ||
                    oldRequest.AddBy != vacationRequest.ModifiedBy)
                {
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }


            // A track chosen by the client (non-zero) must be valid for this employee and request
            // type. A value of 0 means the track is filled in later.
            if (vacationRequest.TrackCode != 0)
            {
                var isValidTrack = _unitOfWork.WfCommenRepo.CheckIsValidTrack(vacationRequest.EmployeeId, (int)RequestType.VacationRequest, vacationRequest.TrackCode);
                if (!isValidTrack)
                {
                    throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
                }
            }

            // When this setting is on, every request must name a replacement employee.
            if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                                  .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFVacationReplacementEmployeeRequired))))
            {
                if (!vacationRequest.ReplacementEmployeeCode.HasValue)
                {
                    throw new CustomException(CombinedVacationRequestRes.ReplacementEmployeeRequired);
                }
            }
            // An edit that sends one row with id 0 reuses the stored request id. That row is then
            // updated instead of added, and it is not removed as "not found" below.
            if (!isAdd && vacationRequest.CombinedVacationsRequestDetails.Count == 1 && vacationRequest.CombinedVacationsRequestDetails[0].VacationRequestId == 0)
            {
                vacationRequest.CombinedVacationsRequestDetails.ForEach(x => x.VacationRequestId = vacationRequestId);
            }
            #region Check Fingerprint
            // Fingerprint checking is optional and reads the attendance tables month by month.
            if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                                  .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacCheckEmpHaveFingerprint))))
                CheckEmpHaveFingerprint(vacationRequest);

            #endregion
            // This runs after the id reuse above, so the kept row is in the list sent to the
            // repository.
            if (!isAdd)
            {
                DeleteVacationNotFound(vacationRequest);
            }

            // Every failure throws, so reaching here means all checks passed.
            return true;
        }
        /// <summary>
        /// Throws when the employee has attendance records on any requested day. Every day of every
        /// row is listed and mapped to a monthly attendance table named "TimeAttend" plus the year
        /// and a two-digit month. Any exception other than CustomException is caught, so a failed
        /// lookup lets the request through.
        /// </summary>
        public void CheckEmpHaveFingerprint(CombinedVacationRequestDto CombinedVacation)
        {
            // N is the day the transaction period starts; 1 means calendar months.
            var startPeriodTransaction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                              .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));
            List<string> vacationDateSTR = new List<string>();
            try
            {
                List<DateTime> listVacationDates = new List<DateTime>();
                List<string> monthsForVacation = new List<string>();
                var details = new List<CombinedVacationsRequestDetailDto>();
                // The copies hold only the dates, so advancing FromDate in the loop does not
                // change the request's own rows.
                foreach (var item in CombinedVacation.CombinedVacationsRequestDetails.Select(x =>
                new CombinedVacationsRequestDetailDto
                {
                    FromDate = x.FromDate,
                    ToDate = x.ToDate
                }).ToList())
                {

                    // Walks the copy one day at a time, including ToDate.
                    while (item.FromDate <= item.ToDate)
                    {
                        DateTime monthDate = item.FromDate;
                        // When N is not 1, days from N onward belong to the next month's table.
                        // With N = 26, 27 March 2024 goes to TimeAttend202404 and 25 March 2024 to
                        // TimeAttend202403. December days from N roll into January of the next
                        // year, because AddMonths also changes the year.
                        if (monthDate.Day >= startPeriodTransaction && startPeriodTransaction != 1)
                        {
                            monthDate = monthDate.AddMonths(1);
                        }
                        string tableName = $"TimeAttend{monthDate.Year.ToString()}{monthDate.Month.ToString("00")}";
                        // One entry is added per day, and duplicates are removed after the loop.
                        monthsForVacation.Add(tableName);
                        // Dates keep their time of day; the overlap test below compares .Date
                        // values.
                        listVacationDates.Add(item.FromDate);
                        item.FromDate = item.FromDate.AddDays(1);
                    }
                }
                monthsForVacation = monthsForVacation.Distinct().ToList();
                List<DateTime> EmpWorkingList = new List<DateTime>();

                // One repository call is made for each distinct monthly table.
                foreach (var item in monthsForVacation)
                {
                    // Returns the dates on which the employee has records in that table.
                    var EmpWorkingDays = _unitOfWork.CombinedVacationRequestRepo.CheckDateByEmployeeInTimeAttend(item, CombinedVacation.EmployeeId);
                    EmpWorkingList.AddRange(EmpWorkingDays);
                }
                // The message lists the matching requested dates as yyyy-MM-dd, joined by commas.
                if (EmpWorkingList.Any() && EmpWorkingList.Any(x => listVacationDates.Any(y => y.Date == x.Date)))
                {
                    foreach (var item in listVacationDates)
                    {
                        if (EmpWorkingList.Contains(item.Date))
                        {
                            vacationDateSTR.Add(item.ToString("yyyy-MM-dd"));

                        }
                    }
                    var resultSTR = string.Join(",", vacationDateSTR);
                    throw new CustomException(string.Format(CombinedVacationRequestRes.MsgEmpHaveFingerprintOnDate, resultSTR));
                }
            }
            catch (CustomException)
            {
                // Rule failures are rethrown unchanged.
                throw;
            }
            catch (Exception e)
            {

            }

        }
        /// <summary>
        /// Sends the ids of the rows that still have a stored id, with the unit number, to the
        /// repository and commits at once. When no row has an id, nothing is called.
        /// </summary>
        public void DeleteVacationNotFound(CombinedVacationRequestDto model)
        {
            var vacationRequestIdList = model.CombinedVacationsRequestDetails.Where(x => x.VacationRequestId != 0)
                                        .Select(s => s.VacationRequestId).ToList();
            if (vacationRequestIdList.Count > 0)
            {
                _unitOfWork.CombinedVacationRequestRepo.DeleteVacationNotFound(vacationRequestIdList, model.UnitNumber);
                // Commits at once, so the removal is written before the new rows are saved.
                _unitOfWork.Commit();
            }


        }
        /// <summary>
        /// Saves each detail row of the unit and returns the unit number. It settles the track and
        /// optionally splits rows. For every row it fills Hijri dates, runs date, type, balance,
        /// replacement, overlap, month and disclaimer checks, copies the row onto the header DTO,
        /// and adds or edits it. Each row is committed as it is saved, so a throw part way leaves
        /// earlier rows to be undone only by the caller's transaction scope.
        /// </summary>
        private double CheckAndSaveCombinedVacationDetails(CombinedVacationRequestDto vacationRequest, bool isAdd)
        {
            var actionBy = vacationRequest.AddBy;
            // The creator is the actor for new units. Edits, or an AddBy of 0, use ModifiedBy
            // instead (0 when null).
            if (actionBy == 0 || !isAdd)
                actionBy = vacationRequest.ModifiedBy.GetValueOrDefault();
            //Start Check if WorkEdit//
            bool isAllowWorkEdit = _unitOfWork.WfCommenRepo.CheckAuthorization(actionBy, 1132);
            //End Check if WorkEdit//

            //Start Check if Work By vacationTrack//
            var WorkByVacationTracks = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.
                                                  GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkByVacationTracks)));

            // A track of 0 is replaced by the employee's default track for vacation requests.
            if (vacationRequest.TrackCode == 0)
            {
                var vacationTrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(vacationRequest.EmployeeId, Convert.ToInt16(RequestType.VacationRequest));
                vacationRequest.TrackCode = vacationTrackCode;
            }

            // With vacation-type tracks enabled and a single row, a type-specific track replaces
            // the default when one exists (non-zero). With several rows, the track is chosen for
            // each row inside the loop, and a missing one there is an error.
            if (WorkByVacationTracks && vacationRequest.CombinedVacationsRequestDetails.Count == 1)
            {
                var vacationsTrackCode = _unitOfWork.WfCommenRepo.GetVacationEmployeeTrackCode(vacationRequest.EmployeeId, Convert.ToInt16(RequestType.VacationRequest), vacationRequest.CombinedVacationsRequestDetails[0].VacationTypeId);
                // A result of 0 keeps the default track.
                if (vacationsTrackCode != 0)
                    vacationRequest.TrackCode = vacationsTrackCode;
            }
            //End Check if Work By vacationTrack//
            //Start AllowMultipleVacationRequest//
            var allowMultipleVacationRequest = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.
                                                            GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFAllowMultipleVacationRequest)));

            // These two values and the row's collect code decide below whether the check for the
            // first months after hiring runs.
            var vacationCalculationWayFirstMonth = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.
                                                            GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacCheckCalculationWays)));

            var balanceCalcPeriod = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.
                                                            GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacBalanceCalcPeriod)));
            // Splitting may turn one row into several typed pieces, and the loop below saves each
            // piece as its own row.
            if (allowMultipleVacationRequest)
            {
                // The returned object is the same DTO with its detail list replaced.
                vacationRequest = SplitVacation(vacationRequest);
            }
            //End AllowMultipleVacationRequest//

            foreach (var item in vacationRequest.CombinedVacationsRequestDetails)
            {
                // Hijri dates are derived when FromDateHijri is empty, and ToDateHijri is
                // overwritten at the same time.
                if (String.IsNullOrEmpty(item.FromDateHijri))
                {
                    item.FromDateHijri = DateUtilities.ConvertDateToHijri(item.FromDate, 0);
                    item.ToDateHijri = DateUtilities.ConvertDateToHijri(item.ToDate, 0);
                }
                //Check Validation 
                if (isAdd && !isAllowWorkEdit)
                {
                    CheckRequestDateValidationByRequestType(item);
                }
                // When the vacation type has a yearly maximum, this call sets the header's
                // FromDate and ToDate to the yearly window. They are overwritten with the row's
                // dates a few lines below, so this call must stay before that copy.
                CheckCombindVacationDetalsValidation(vacationRequest, item);
                // Checks the balance for the row's collect code.
                CheckVacationCollectCode(vacationRequest, item);

                // Each row may run on its own track. The header keeps the last row's track, and
                // the signature step uses that track.
                if (WorkByVacationTracks && vacationRequest.CombinedVacationsRequestDetails.Count > 1)
                {
                    // The vacation type's track overwrites the header's track for this row.
                    vacationRequest.TrackCode = _unitOfWork.WfCommenRepo.GetVacationEmployeeTrackCode(vacationRequest.EmployeeId, Convert.ToInt16(RequestType.VacationRequest), item.VacationTypeId);
                    if (vacationRequest.TrackCode == 0)
                    {
                        var vacationType = _unitOfWork.WfCommenRepo.GetVacationTypeById(item.VacationTypeId);

                        var vacType = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? vacationType.Arabic_Name : vacationType.Name;
                        // The message names the vacation type in the current language.
                        throw new CustomException(CombinedVacationRequestRes.MsgEmployeeDontHavetrack + "(" + vacType + ")");
                    }
                }
                // The header DTO doubles as the row being saved. Its single-row fields are
                // overwritten with this row's values before mapping, so each Add or Edit writes
                // one row that carries the shared header data.
                vacationRequest.VacationTypeId = item.VacationTypeId;
                // Without ShowVacationTime, the dates are stored without a time of day.
                vacationRequest.FromDate = item.FromDate.Date;
                vacationRequest.ToDate = item.ToDate.Date;
                vacationRequest.FromDateHijri = item.FromDateHijri;
                vacationRequest.ToDateHijri = item.ToDateHijri;
                vacationRequest.DaysCount = item.DaysCount;
                vacationRequest.VacationRequestId = item.VacationRequestId;
                // A MissionPlaceCode of 0 is stored as null.
                vacationRequest.MissionPlaceCode = item.MissionPlaceCode == 0 ? null : item.MissionPlaceCode;
                vacationRequest.Period = item.Period;
                vacationRequest.Pyear = item.PYear;
                // EffectDaysCount is set equal to the row's DaysCount.
                vacationRequest.EffectDaysCount = (double)vacationRequest.DaysCount;
                // With ShowVacationTime, the full dates are kept and their time of day is split
                // into TimeFrom and TimeTo; 08:30 gives a TimeSpan of 8 hours 30 minutes.
                if (vacationRequest.ShowVacationTime)
                {
                    vacationRequest.FromDate = item.FromDate;
                    vacationRequest.ToDate = item.ToDate;
                    vacationRequest.TimeFrom = new TimeSpan(0, item.FromDate.Hour, item.FromDate.Minute, item.FromDate.Second, item.FromDate.Millisecond);
                    vacationRequest.TimeTo = new TimeSpan(0, item.ToDate.Hour, item.ToDate.Minute, item.ToDate.Second, item.ToDate.Millisecond);
                }
                var replacementConfigParameterValue = _unitOfWork.ConfigParametersRepo
                                                                 .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFReplacementApprove));

                // The mapped entity is used only for the duplicate checks. Saving maps the DTO
                // again in Add or Edit.
                var result = _mapper.Map<VacationRequest>(vacationRequest);
                // Replacement clash checks run only when replacement approval is enabled and a
                // replacement is named.
                if (Convert.ToBoolean(replacementConfigParameterValue))
                {
                    if (vacationRequest.ReplacementEmployeeCode != null)
                    {
                        // Refused when the repository finds a clashing request for the
                        // replacement. The row's own id is passed along.
                        if (_unitOfWork.CombinedVacationRequestRepo.CheckDuplicateReplacementRequest(result, item.VacationRequestId))
                            throw new CustomException(CombinedVacationRequestRes.ReplacementHaveRequest);

                        // Refused when the repository finds a clashing vacation for the
                        // replacement.
                        if (_unitOfWork.CombinedVacationRequestRepo.CheckDuplicateReplacementVacation(result))
                            throw new CustomException(CombinedVacationRequestRes.ReplacementHaveVacation);
                    }

                }
                // The first-months check runs only for annual-collect types, and only when the
                // setting is on and annual balance uses AlreadyAccumulated.
                var vacationCollectCode = _unitOfWork.WfCommenRepo.GetVacationCollectCode(item.VacationTypeId);
                if (vacationCalculationWayFirstMonth && vacationCollectCode == (byte)VacationCollectCode.Annuals && balanceCalcPeriod == (int)VacBalanceCalcPeriod.AlreadyAccumulated)
                {
                    VacationCalculationWaysforFirstMonthsAfterHiring(vacationRequest, vacationCollectCode);
                }
                //Add Or Update
                if (_unitOfWork.CombinedVacationRequestRepo.CheckDuplicateVacationRequest(result, item.VacationRequestId) &&
                   !Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacOverlappingVacation))))
                    throw new CustomException(CombinedVacationRequestRes.MsgEmployeeHaveOverlappedRequests);

                // Overlapping requests, checked just above, are allowed only when
                // VacOverlappingVacation is on. Overlapping leave transactions are always refused.
                if (_unitOfWork.CombinedVacationRequestRepo.CheckDuplicateLeaveTransaction(result))
                    throw new CustomException(CombinedVacationRequestRes.MsgEmployeeHaveOverlappedLeaveTransaction);

                // In a multi-row unit with ShowVacationTime, all rows must share one Period.
                // CheckDifferentMonth compares the Period values.
                if (vacationRequest.CombinedVacationsRequestDetails != null &&
                    vacationRequest.CombinedVacationsRequestDetails.Count > 1 &&
                    vacationRequest.ShowVacationTime &&
                    CheckDifferentMonth(vacationRequest))
                {
                    throw new CustomException(CombinedVacationRequestRes.MsgCanNotAddMultyVacationTypeWithDifferentMonths); // can not add multi vacationType with different month
                }

                // A request with a disclaimer takes the employee's disclaimer track and starts
                // waiting for department approval. Without a disclaimer, both fields are cleared.
                if (vacationRequest.IsHaveDisclaimer)
                {
                    var haveDisclaimerTrack = _unitOfWork.WfCommenRepo.GetEmployeeTrack(vacationRequest.EmployeeId, (int)RequestType.HaveDisclaimerRequest);
                    // GetValueOrDefault turns a track without an id into 0.
                    vacationRequest.DisclaimerTrackCode = haveDisclaimerTrack.TrackId.GetValueOrDefault();
                    vacationRequest.DisclaimerDepartmentApproval = (byte)DAL.Workflow.DepartmentApprovals.Wait;
                }
                else
                {
                    vacationRequest.DisclaimerTrackCode = null;
                    vacationRequest.DisclaimerDepartmentApproval = null;
                }

                // Attached files are tagged with the vacation request type before saving.
                if (vacationRequest.RequestsFiles != null)
                {
                    vacationRequest.RequestsFiles.ForEach(p => p.RequestTypeCode = (int)RequestType.VacationRequest);
                }

                // Rows with an id are edited only when the unit is being edited; every other row
                // is added. The id is cleared before Add so a stale id from the previous row is
                // not written into the new row, and the generated id is stored back.
                if (item.VacationRequestId != 0 && !isAdd)
                    Edit(vacationRequest);
                else
                {
                    vacationRequest.VacationRequestId = null;
                    vacationRequest.VacationRequestId = Add(vacationRequest);
                }
            }

            return vacationRequest.UnitNumber;
        }
        /// <summary>
        /// Breaks each row whose vacation type allows splitting into runs of consecutive days.
        /// Public holidays become holiday-type pieces, the employee's weekly day-offs become
        /// day-off-type pieces, and the remaining days keep the row's type. Holiday and day-off
        /// pieces are kept only when WFAddSplitDayOffAndHoliday is on, and rows whose type cannot
        /// split pass through unchanged. The input rows' FromDate is advanced during the walk.
        /// </summary>
        public CombinedVacationRequestDto SplitVacation(CombinedVacationRequestDto vacationRequest)
        {
            var multiVacation = new List<CombinedVacationsRequestDetailDto>();

            // Vacation types of all rows are fetched in one lookup to read CanSplitVacation.
            var vacationsTypes = _unitOfWork.WfCommenRepo.GetVacationTypesByIdz(vacationRequest.CombinedVacationsRequestDetails.Select(p => p.VacationTypeId).ToList());
            // These are the day-off and holiday vacation type codes given to the split pieces.
            var dayOffVacationCode = Convert.ToByte(_unitOfWork.ConfigParametersRepo.
                                                     GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDayoffVacationCode)));
            var holidayVacationCode = Convert.ToByte(_unitOfWork.ConfigParametersRepo.
                                                             GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFHolidayVacationCode)));
            var addSplitDayOffAndHoliday = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.
                                                             GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFAddSplitDayOffAndHoliday)));
            // The employee's weekly day-offs, as day-of-week numbers from
            // DateUtilities.GetDayOfWeek.
            var employeeDayOffs = _unitOfWork.WfCommenRepo.GetDayoffForEmp(vacationRequest.EmployeeId);//get dayoff for emp
            // A lone one- or two-day request of a splittable type other than day-off is refused
            // when every one of its days falls on the employee's day-offs, because splitting would
            // leave no day of the requested type.
            if (vacationRequest.CombinedVacationsRequestDetails.Count == 1)
            {
                var vacation = vacationRequest.CombinedVacationsRequestDetails.FirstOrDefault();
                if (vacation.DaysCount == 2 || vacation.DaysCount == 1)
                {
                    if (vacation.VacationTypeId != dayOffVacationCode)
                    {
                        // A type missing from the lookup gives false and is treated as not
                        // splittable.
                        var canSplitVacation = vacationsTypes.Where(p => p.VacationCode == vacation.VacationTypeId).Select(p => p.CanSplitVacation).FirstOrDefault();

                        if (vacation.DaysCount == 1 & canSplitVacation)
                        {
                            int vacationDay = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            if (employeeDayOffs.Contains(vacationDay))
                            {
                                throw new CustomException(CombinedVacationRequestRes.MsgCantSplitVacationCouseVacationType);
                            }
                        }
                        else if (vacation.DaysCount == 2 & canSplitVacation)
                        {
                            int fromDayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            int ToDayOfWeek = DateUtilities.GetDayOfWeek(vacation.ToDate);
                            if (employeeDayOffs.Contains(fromDayOfWeek) && employeeDayOffs.Contains(ToDayOfWeek))
                            {
                                throw new CustomException(CombinedVacationRequestRes.MsgCantSplitVacationCouseVacationType);
                            }
                        }

                    }
                }
            }
            // Stays true only when every day of every splittable row is a holiday and no row was
            // left unsplit.
            var isAllHolidays = true;
            foreach (var vacation in vacationRequest.CombinedVacationsRequestDetails)
            {

                var canSplitVacation = vacationsTypes.Where(p => p.VacationCode == vacation.VacationTypeId).Select(p => p.CanSplitVacation).FirstOrDefault();
                if (canSplitVacation)
                {

                    // Holidays in the row's range are fetched once per row.
                    var holidays = _unitOfWork.WfCommenRepo.GetHolidaysForVacation(vacation.FromDate, vacation.ToDate);
                    // Example: a Thursday–Sunday row of 4 days, with day-offs on Friday and
                    // Saturday and no holidays, gives Thursday (1 day, original type),
                    // Friday–Saturday (2 days, day-off type) and Sunday (1 day, original type).
                    while (vacation.ToDate >= vacation.FromDate)
                    {
                        int dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                        // The holiday test comes first, so a holiday that falls on a day-off is
                        // counted as a holiday.
                        if (holidays.Contains(vacation.FromDate.Date))
                        {
                            // Starts a one-day holiday piece, which the run below widens.
                            var holidayRequestDetail = SetVacationsRequestDetail(vacation, holidayVacationCode);

                            // Advances the walk past the day just used.
                            vacation.FromDate = vacation.FromDate.AddDays(1);


                            // Extends the piece while the next day is consecutive, still inside
                            // the row and still a holiday; DaysCount grows by one for each day.
                            while (holidayRequestDetail.ToDate.AddDays(1) == vacation.FromDate && vacation.ToDate >= vacation.FromDate &&
                                   holidays.Contains(vacation.FromDate.Date))
                            {
                                holidayRequestDetail.ToDate = vacation.FromDate;
                                holidayRequestDetail.ToDateHijri = DateUtilities.ConvertDateToHijri(vacation.FromDate, 0);
                                // The pre-increment followed by assignment raises DaysCount by
                                // exactly one.
                                holidayRequestDetail.DaysCount = ++holidayRequestDetail.DaysCount;
                                vacation.FromDate = vacation.FromDate.AddDays(1);
                            }
                            if (addSplitDayOffAndHoliday)
                                multiVacation.Add(holidayRequestDetail);
                        }
                        else if (employeeDayOffs.Contains(dayOfWeek))
                        {
                            isAllHolidays = false;
                            // Day-off pieces use the configured day-off vacation type.
                            var dayOffRequestDetail = SetVacationsRequestDetail(vacation, dayOffVacationCode);
                            vacation.FromDate = vacation.FromDate.AddDays(1);
                            dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            // A day-off run stops at the first holiday or working day.
                            while (dayOffRequestDetail.ToDate.AddDays(1) == vacation.FromDate &&
                                   vacation.ToDate >= vacation.FromDate && employeeDayOffs.Contains(dayOfWeek) &&
                                     !holidays.Contains(vacation.FromDate.Date))
                            {
                                dayOffRequestDetail.ToDate = vacation.FromDate;
                                dayOffRequestDetail.ToDateHijri = DateUtilities.ConvertDateToHijri(vacation.FromDate, 0);
                                dayOffRequestDetail.DaysCount = ++dayOffRequestDetail.DaysCount;
                                vacation.FromDate = vacation.FromDate.AddDays(1);
                                dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            }
                            if (addSplitDayOffAndHoliday)
                                multiVacation.Add(dayOffRequestDetail);
                        }
                        else
                        {
                            //add Any Vacation type on day
                            isAllHolidays = false;
                            // Working-day runs always produce a piece, whatever the setting.
                            var vacationRequestDetail = SetVacationsRequestDetail(vacation, vacation.VacationTypeId);
                            vacation.FromDate = vacation.FromDate.AddDays(1);
                            dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            // A working-day run stops at a day-off or a holiday.
                            while (vacationRequestDetail.ToDate.AddDays(1) == vacation.FromDate &&
                                   vacation.ToDate >= vacation.FromDate && !employeeDayOffs.Contains(dayOfWeek) &&
                                     !holidays.Contains(vacation.FromDate.Date))
                            {
                                var oldVacationDays = vacationRequestDetail.DaysCount;
                                vacationRequestDetail.ToDate = vacation.FromDate;
                                vacationRequestDetail.ToDateHijri = DateUtilities.ConvertDateToHijri(vacation.FromDate, 0);
                                vacationRequestDetail.DaysCount = ++vacationRequestDetail.DaysCount;
                                vacation.FromDate = vacation.FromDate.AddDays(1);
                                dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            }

                            multiVacation.Add(vacationRequestDetail);
                        }
                    }
                }
                else
                {
                    isAllHolidays = false;
                    // Non-splittable rows are kept as the same object.
                    multiVacation.Add(vacation);
                }
            }
            // A request whose days are all holidays is refused unless every row is already of the
            // holiday type.
            if (isAllHolidays && vacationRequest.CombinedVacationsRequestDetails.Any(p => p.VacationTypeId != holidayVacationCode))
            {
                throw new CustomException(CombinedVacationRequestRes.MsgCantSplitVacationCouseVacationType);
            }
            // The pieces replace the original rows.
            vacationRequest.CombinedVacationsRequestDetails = multiVacation;
            return vacationRequest;
        }
        /// <summary>
        /// Creates a one-day piece that starts at the source row's current FromDate, with the given
        /// type and the source's id and mission place. Callers widen ToDate and DaysCount. Every
        /// piece cut from one source row carries that row's VacationRequestId.
        /// </summary>
        private CombinedVacationsRequestDetailDto SetVacationsRequestDetail(CombinedVacationsRequestDetailDto vacationRequest, byte vacationType)
        {
            var vacationRequestDetailDto = new CombinedVacationsRequestDetailDto();
            // FromDate and ToDate start on the same day, so both Hijri dates are the same.
            var dateHijri = DateUtilities.ConvertDateToHijri(vacationRequest.FromDate, 0);
            vacationRequestDetailDto.VacationRequestId = vacationRequest.VacationRequestId;
            vacationRequestDetailDto.FromDate = vacationRequest.FromDate;
            vacationRequestDetailDto.ToDate = vacationRequest.FromDate;
            vacationRequestDetailDto.DaysCount = 1;
            vacationRequestDetailDto.MissionPlaceCode = vacationRequest.MissionPlaceCode;
            vacationRequestDetailDto.VacationTypeId = vacationType;
            vacationRequestDetailDto.FromDateHijri = dateHijri;
            vacationRequestDetailDto.ToDateHijri = dateHijri;


            return vacationRequestDetailDto;
        }

        /// <summary>
        /// Throws when CheckVacationMonthHaveBalance finds no usable annual balance for the
        /// vacation's month.
        /// </summary>
        private void VacationCalculationWaysforFirstMonthsAfterHiring(CombinedVacationRequestDto vacationRequest, byte vacationCollectCode)
        {
            // FromDate here is the row's date, already copied onto the header.
            var checkBalanceResult = CheckVacationMonthHaveBalance(vacationRequest.EmployeeId, vacationRequest.FromDate, vacationCollectCode);
            if (!checkBalanceResult)
            {
                throw new CustomException(CombinedVacationRequestRes.MsgEmployeeNotHaveVacationBalanceInThisMonth);
            }
        }

        /// <summary>
        /// Decides whether annual leave may be taken during the employee's first months of service.
        /// First, the month's stored balance must be non-zero for the configured source. Then the
        /// months since hiring are compared with the employee's calculation way. Within Months1 or
        /// Months2, the computed balance must be positive and larger than the leave already used or
        /// pending. An AllMonth setting, or being past both limits, allows the leave.
        /// </summary>
        public bool CheckVacationMonthHaveBalance(int employeeCode, DateTime vacationDate,
          byte vacationCollectCode)
        {

            // Balance source: Car uses the yearly due record and Branch the monthly balance rows.
            // Any other value skips the early check.
            var vacationBalanceSource = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                               .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFVacationBalanceSource)));

            // Car source: no yearly due record, or a zero annual figure for the month, means no
            // balance.
            if (vacationBalanceSource == (int)VacBalanceSource.Car)
            {
                //Start Check if  Header balance  is Zero//
                var vacationDue = _unitOfWork.WfCommenRepo.GetEmployeeVacationDue(vacationDate.Year, employeeCode);
                if (vacationDue == null)
                    return false;
                else
                {
                    // The annual figure for the vacation month, read from the due record.
                    var currentMonthBalance = _unitOfWork.WfCommenRepo.GetAnnualByMonth(vacationDate.Month, vacationDue);
                    if (currentMonthBalance == 0)
                        return false;
                }
                //End Check if  Header balance  is Zero//
            }
            else if (vacationBalanceSource == (int)VacBalanceSource.Branch)
            {
                //Start Check if  Branch balance  is Zero//
                var vacationDue = _unitOfWork.CombinedVacationRequestRepo.GetVacationsBalances(vacationDate.Month, vacationDate.Year, employeeCode);
                // Branch source: no monthly record, or a TAnnual equal to 0, means no balance. A
                // null TAnnual passes.
                if (vacationDue == null || vacationDue.TAnnual?.Equals(0) == true)
                    return false;
                //End Check if  Branch balance  is Zero//
            }
            // Calculate balance and get balance of employee
            var employee = _unitOfWork.EmployeeRepo.GetById(employeeCode);
            double balance = 0;
            //Calculate Months Count
            var employeeHiringDate = employee.HiringDate.GetValueOrDefault();
            // Months since hiring are counted to today's date and rounded up. Hired on 15 January
            // with today 20 April of the same year gives 3; 20 January minus 15 January is 5 days,
            // so the result becomes 4.
            var month = (DateTime.Now.Year - employeeHiringDate.Year) * 12 + DateTime.Now.Month - employeeHiringDate.Month;
            var diffrentTime = DateTime.Now.AddMonths(-month) - employeeHiringDate;
            if (diffrentTime.Days > 0)
                month++;
            #region Vacation Calculation Ways
            //Get If Vacation fall in category of calculation
            VacationCalculationWayModel empVacationCalculationWayModel = _unitOfWork.CombinedVacationRequestRepo.GetVacationCalculationWayByCode(employee.VacationCalcCode.GetValueOrDefault());

            // The limits are checked in order. AllMonth allows at once, a month count within a
            // limit requires a balance check, and being beyond both limits, or both unset, allows
            // without a check.
            if (empVacationCalculationWayModel.Months1 == (int)EmpVacationForm.AllMonth)
            {
                return true;
            }
            else if (empVacationCalculationWayModel.Months1 != null && month <= empVacationCalculationWayModel.Months1)
            {
                // Within Months1, the balance is computed.
                balance = GetCalculationWayBalance(employeeCode, vacationDate, vacationBalanceSource);
            }
            else if (empVacationCalculationWayModel.Months2 == (int)EmpVacationForm.AllMonth)
            {
                return true;
            }
            else if (empVacationCalculationWayModel.Months2 != null && month <= empVacationCalculationWayModel.Months2)
            {
                balance = GetCalculationWayBalance(employeeCode, vacationDate, vacationBalanceSource);
            }
            else
            {
                return true;
            }
            #endregion

            // A computed balance of zero refuses the leave.
            if (balance == 0)
                return false;

            #region Vacation Count
            // Used leave equal to or above the balance refuses it; a balance of 5 with 5 days
            // already used gives false.
            if (GetVacationCount(employeeCode, vacationCollectCode) >= balance)
            {
                return false;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Annual balance for the first-months check. Car gives the balance through the month
        /// before the vacation plus the part of the vacation month before its start day. Branch
        /// gives the record chosen by GetEmployeeVacationBalanceProfile, rounded to three places.
        /// Any other source returns 0.
        /// </summary>
        private double GetCalculationWayBalance(int employeeCode, DateTime vacationDate, int vacationBalanceSource)
        {
            double balance = 0;
            if (vacationBalanceSource == (int)VacBalanceSource.Car)
            {
                int year, month;
                // Year and month come from the vacation date, Hijri when IsHijri is set.
                DateUtilities.GetYearMonthFromDate(ApplicationContext.AppConfiguration.IsHijri, vacationDate, "", out year, out month);
                // A vacation on 10 May gives month 4 and 9 days.
                var currentMonth = month - 1;
                var days = vacationDate.Day - 1;
                balance = GetBalanceByVacationDue(year, employeeCode, (int)VacationCollectCode.Annuals, currentMonth, days, vacationDate);
            }
            else if (vacationBalanceSource == (int)VacBalanceSource.Branch)
            {
                var vacationsBalances = _unitOfWork.CombinedVacationRequestRepo.GetEmployeeVacationBalances(employeeCode);
                var monthOfEndYear = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                    .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMonthOfEndYear)));
                // A monthType of 4 matches none of the switch cases there, so month 1 is used.
                var vacationBalance = GetEmployeeVacationBalanceProfile(vacationsBalances, vacationDate, "", null, 4, monthOfEndYear);
                if (vacationBalance != null)
                    balance = Math.Round(vacationBalance.TAnnual.GetValueOrDefault(), 3);
            }
            return balance;
        }

        /// <summary>
        /// Selects the balance record for one month of a balance year. monthType 1 uses today's
        /// month, 2 the configured end-of-year month, and 3 the end-contract month (0 when null);
        /// any other value uses month 1. The year comes from the request date, Gregorian or Hijri
        /// according to IsHijri.
        /// </summary>
        public VacationsBalancesModel GetEmployeeVacationBalanceProfile(List<VacationsBalancesModel> vacationsBalances, DateTime requestDate, string requestDateHijri,
            int? endContractMonth, int monthType, int monthOfEndYear)
        {
            int year, month;
            DateUtilities.GetYearMonthFromDate(ApplicationContext.AppConfiguration.IsHijri, requestDate, requestDateHijri, out year, out month);
            int currentMonth = 1;
            switch (monthType)
            {
                case 1:
                    currentMonth = DateTime.Now.Month;
                    break;
                case 2:
                    currentMonth = monthOfEndYear;
                    break;
                case 3:
                    currentMonth = endContractMonth.GetValueOrDefault();
                    break;
            }
            return GetEmpVacationsBalance(vacationsBalances, monthOfEndYear, year, currentMonth);
        }

        /// <summary>
        /// Finds the record for currentMonth and adjusts the year when the balance year does not
        /// start in January.
        /// </summary>
        private VacationsBalancesModel GetEmpVacationsBalance(List<VacationsBalancesModel> vacationsBalances, int monthOfEndYear, int year, int currentMonth)
        {
            // Month 0 returns period 1 of the year.
            if (currentMonth == 0)
                return vacationsBalances.Where(p => p.PYear == year && p.Period == 1).FirstOrDefault();

            // The balance year starts the month after monthOfEndYear, with 13 wrapping to 1.
            var monthOfBeginYear = monthOfEndYear + 1;
            monthOfBeginYear = monthOfBeginYear == 13 ? 1 : monthOfBeginYear;
            // For a calendar balance year, the period matches currentMonth in the same year.
            if (monthOfBeginYear == 1)
                return vacationsBalances.Where(p => p.PYear == year && p.Period == currentMonth).FirstOrDefault();

            // Example with monthOfEndYear 6 (so the year starts in July) and currentMonth 3: when
            // today is in August, the record is period 3 of the next year; otherwise it is period
            // 3 of the same year. With currentMonth 9, it is period 9 of the same year.
            if (monthOfBeginYear > currentMonth)
            {
                if (DateTime.Now.Month >= monthOfBeginYear)
                {
                    var nextYear = year + 1;
                    vacationsBalances = vacationsBalances.Where(p => (p.Period >= monthOfBeginYear && p.PYear == year) ||
                                                                     (p.Period <= currentMonth && p.PYear == nextYear)).ToList();
                    return vacationsBalances.Where(x => x.Period == currentMonth && x.PYear == nextYear).FirstOrDefault();
                }

                var previousYear = year - 1;
                vacationsBalances = vacationsBalances.Where(p => (p.Period >= monthOfBeginYear && p.PYear == previousYear) ||
                                                                 (p.Period <= currentMonth && p.PYear == year)).ToList();
                return vacationsBalances.Where(x => x.Period == currentMonth && x.PYear == year).FirstOrDefault();
            }

            var lastYear = year - 1;
            vacationsBalances = vacationsBalances.Where(p => (p.Period <= currentMonth && p.PYear == year) ||
                                                             (p.Period >= monthOfBeginYear && p.PYear == lastYear)).ToList();
            return vacationsBalances.Where(x => x.Period == currentMonth && x.PYear == year).FirstOrDefault();
        }

        /// <summary>
        /// Leave used for the collect code. Leave transactions whose code belongs to it count one
        /// each, while pending requests of those types add their DaysCount. Two transactions plus
        /// pending requests of 3 and 4 days give 9.
        /// </summary>
        public int GetVacationCount(int employeeId, byte vacationCollectCode)
        {
            // The vacation type codes that belong to the collect code.
            var vacationCodes = _unitOfWork.WfCommenRepo.GetVacationTypeCodsByVacationCollectCode(vacationCollectCode);
            var leaveTransactionsCount = _unitOfWork.CombinedVacationRequestRepo.GetLeaveTransactionByEmpCode(employeeId)
                                                    .Count(w => vacationCodes.Contains(w.VacationCode.Value));
            var pendingDaysCount = _unitOfWork.CombinedVacationRequestRepo.PendingVacationRequest(employeeId)
                                              .Where(w => vacationCodes.Contains(w.VacationTypeId))
                                              .Sum(x => x.DaysCount);
            return leaveTransactionsCount + pendingDaysCount;
        }

        /// <summary>
        /// Refuses a row whose days exceed the balance of its collect code (annual, day-off,
        /// holiday or other), unless the above-balance allowance covers the difference. Other
        /// collect codes are not checked. The balance is computed for the row's own dates, using
        /// the header's AddDate.
        /// </summary>
        private void CheckVacationCollectCode(CombinedVacationRequestDto vacationRequest, CombinedVacationsRequestDetailDto item)
        {
            var message = string.Empty;
            var fromDate = item.FromDate;
            var fromDateHijri = DateUtilities.ConvertDateToHijri(fromDate, 0);
            var toDate = item.ToDate;
            var toDateHijri = DateUtilities.ConvertDateToHijri(toDate, 0);
            // The row's vacation type decides which balance is checked.
            var vacationCollectCode = _unitOfWork.WfCommenRepo.GetVacationCollectCode(item.VacationTypeId);
            if (vacationCollectCode == (byte)VacationCollectCode.Annuals ||
                vacationCollectCode == (byte)VacationCollectCode.DaysOff ||
                vacationCollectCode == (byte)VacationCollectCode.Holidays ||
                vacationCollectCode == (byte)VacationCollectCode.Other)
            {
                // The balance is rounded to three places before comparing.
                var balance = Math.Round(GetEmployeeVacationBalanceSeperated(vacationRequest.EmployeeId, vacationRequest.AddDate, vacationRequest.AddDateHijri,
                                         vacationCollectCode, fromDate, fromDateHijri, toDate, toDateHijri), 3);
                double daysCount = item.DaysCount;
                // With WFDiscountDayOffAndHolidayFromAnuual on, day-offs and holidays inside an
                // annual row do not use balance; 10 days that include 2 such days count as 8.
                if (vacationCollectCode == (byte)VacationCollectCode.Annuals &&
                    Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDiscountDayOffAndHolidayFromAnuual))))
                {
                    daysCount = item.DaysCount - _unitOfWork.CombinedVacationRequestRepo
                                                            .GetDayOffandHolidayCount(item.FromDate, item.ToDate, vacationRequest.EmployeeId).GetValueOrDefault();
                }
                // Example: a balance of 4.5, 6 days and an allowance of 2 pass, since 6 ≤ 2 + 4.5.
                if (balance < daysCount && !CanTakeVacationAboveBalance(daysCount, balance, vacationCollectCode))
                {
                    switch (vacationCollectCode)
                    {
                        case (byte)VacationCollectCode.Annuals:
                            message = CombinedVacationRequestRes.MsgVacationDaysCountMoreThanAnnualBalance;
                            break;
                        case (byte)VacationCollectCode.DaysOff:
                            message = CombinedVacationRequestRes.MsgVacationDaysCountMoreThanDayoffBalance;
                            break;
                        case (byte)VacationCollectCode.Holidays:
                            message = CombinedVacationRequestRes.MsgVacationDaysCountMoreThanHolidayBalance;
                            break;
                        case (byte)VacationCollectCode.Other:
                            message = CombinedVacationRequestRes.MsgVacationDaysCountMoreThanOtherBalance;
                            break;
                    }
                    // The message names the collect code whose balance is short.
                    throw new CustomException(message);
                }
            }
        }

        /// <summary>
        /// Applies the per-type rules in order and throws on the first failure: yearly maximum,
        /// minimum months since hiring, gender, repeat limits, and maximum days in one request.
        /// </summary>
        private void CheckCombindVacationDetalsValidation(CombinedVacationRequestDto vacationRequest, CombinedVacationsRequestDetailDto item)
        {
            string message = null;
            // The rules come from the row's vacation type record.
            var vacationType = _unitOfWork.WfCommenRepo.GetVacationTypeById(item.VacationTypeId);

            // Only types with a yearly maximum run this check.
            if (vacationType.MaximumDaysConsumedPerYear.HasValue && CheckVacationCountMoreMaxDaysPerYear(vacationType, vacationRequest, item))
            {
                var vacationTypeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? vacationType.Arabic_Name : vacationType.Name;
                message = string.Format(CombinedVacationRequestRes.MsgVacationCountMoreMaxDaysPerYear, vacationTypeName);
                throw new CustomException(message);
            }

            // The hiring rule is checked only when GetVacationForCheckRepeat finds no earlier
            // vacation of this type.
            if (vacationType.HiringFromMonths.HasValue && vacationType.HiringFromMonths > 0 &&
                _unitOfWork.CombinedVacationRequestRepo.GetVacationForCheckRepeat(vacationRequest.VacationRequestId, vacationType.VacationCode, vacationRequest.EmployeeId).Count() == 0)
            {
                if (!CheckEmployeeHiringFromMonths(vacationType.HiringFromMonths.GetValueOrDefault(), vacationRequest.EmployeeId, item.FromDate))
                {
                    message = string.Format(CombinedVacationRequestRes.MsgHiringFromMonthsNotValid, vacationType.HiringFromMonths);
                    throw new CustomException(message);
                }
            }

            // A GenderTypeCode of 0 or null means any gender.
            if (vacationType.GenderTypeCode > 0 &&
                !_wfCommonAppService.CheckEmployeeGenderType(vacationType.GenderTypeCode.GetValueOrDefault(), vacationRequest.EmployeeId))
            {
                // GenderTypeCode 1 shows the male text; any other value shows the female text.
                message = string.Format(CombinedVacationRequestRes.MsgVacationForGenderType,
                                        vacationType.GenderTypeCode == 1 ? WorkflowCommonRes.Male : WorkflowCommonRes.Female);
                throw new CustomException(message);
            }

            // The message names the rule: yearly with RepeatVacationYearlyCount (1 when null),
            // once, or twice. A code other than 1, 2 or 3 leaves the message null.
            if (vacationType.RepeatVacationTypeCode > 0 &&
                CheckEmployeeRepeatVacation(vacationType, vacationRequest, vacationType.VacationCode, item.FromDate))
            {
                if (vacationType.RepeatVacationTypeCode == 1)
                    message = string.Format(CombinedVacationRequestRes.MsgRepeatVacationTypeNotValid,
                                            vacationType.RepeatVacationYearlyCount ?? 1, WorkflowCommonRes.MsgYearly);
                else if (vacationType.RepeatVacationTypeCode == 2)
                    message = string.Format(CombinedVacationRequestRes.MsgRepeatVacationTypeNotValid, WorkflowCommonRes.MsgOneTime);
                else if (vacationType.RepeatVacationTypeCode == 3)
                    message = string.Format(CombinedVacationRequestRes.MsgRepeatVacationTypeNotValid, WorkflowCommonRes.MsgTwoTime);
                throw new CustomException(message);
            }

            // With a limit of 15, a 20-day row is refused. A limit of 0 or null means no limit.
            if (vacationType.TheMaximumNumberOfDaysAtAtime > 0 && item.DaysCount > vacationType.TheMaximumNumberOfDaysAtAtime)
            {
                message = string.Format(CombinedVacationRequestRes.MsgMaximumNumberOfDaysNotValid, vacationType.TheMaximumNumberOfDaysAtAtime);
                throw new CustomException(message);
            }
        }

        /// <summary>
        /// Used only for new units. When the type sets MustRequestBeforeDays, the vacation must
        /// start at least that many days after today; otherwise the repository rule for the request
        /// type decides.
        /// </summary>
        private void CheckRequestDateValidationByRequestType(CombinedVacationsRequestDetailDto item)
        {
            var vacationDate = item.FromDate.Date;
            var today = DateTime.Now.Date;
            var requestType = (int)RequestType.VacationRequest;
            var vacationType = _unitOfWork.WfCommenRepo.GetVacationTypeById(item.VacationTypeId);
            if (vacationType.MustRequestBeforeDays > 0)
            {
                // With 7 required days, a vacation 5 days ahead gives 7 > 5 and is refused, while
                // one 7 days ahead passes.
                if (vacationType.MustRequestBeforeDays > (vacationDate - today).TotalDays)
                    throw new CustomException(string.Format(CombinedVacationRequestRes.MsgVacationDateShouldBeBeforDays, vacationType.MustRequestBeforeDays));
            }
            else if (!_unitOfWork.WfCommenRepo.RequestDateIsValid(vacationDate, today, requestType, item.VacationTypeId))
            {
                throw new CustomException(ValidationMessageRes.MsgRequestDateNotValid);
            }
        }

        #region Repeat Request
        /// <summary>
        /// Returns true when this row would push the type's yearly total over
        /// MaximumDaysConsumedPerYear. When the transaction period starts on a day N other than 1,
        /// the year runs from N December of one year to N−1 December of the next; otherwise it is
        /// the calendar year. The method writes that window into the header's FromDate and ToDate
        /// for the repository calls.
        /// </summary>
        public bool CheckVacationCountMoreMaxDaysPerYear(VacationType vacationType, CombinedVacationRequestDto model, CombinedVacationsRequestDetailDto item)
        {
            // The yearly maximum is truncated to an int.
            var maxDaysPerYear = (int)vacationType.MaximumDaysConsumedPerYear;
            var startPeriodTransaction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                      .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));

            var dateVacationDate = item.FromDate;
            var daysCount = item.DaysCount;
            var periodStartYear = 0;
            var periodStartMonth = 0;
            var periodStartDay = 0;
            var periodEndYear = 0;
            var periodEndMonth = 0;
            var periodEndDay = 0;
            // Example with N = 26: 10 May 2024 falls in 26 Dec 2023 – 25 Dec 2024, 27 Dec 2024
            // falls in 26 Dec 2024 – 25 Dec 2025, and 20 Dec 2024 falls in 26 Dec 2023 – 25 Dec
            // 2024.
            if (startPeriodTransaction != 1 && dateVacationDate.Month != 12)
            {
                periodStartYear = dateVacationDate.Year - 1;
                periodStartMonth = 12;
                periodStartDay = startPeriodTransaction;
                periodEndYear = dateVacationDate.Year;
                periodEndMonth = 12;
                periodEndDay = startPeriodTransaction - 1;
            }
            else if (startPeriodTransaction != 1 && dateVacationDate.Month == 12 && dateVacationDate.Day >= startPeriodTransaction)
            {
                periodStartYear = dateVacationDate.Year;
                periodStartMonth = 12;
                periodStartDay = startPeriodTransaction;
                periodEndYear = dateVacationDate.Year + 1;
                periodEndMonth = 12;
                periodEndDay = startPeriodTransaction - 1;
            }
            else if (startPeriodTransaction != 1 && dateVacationDate.Month == 12 && dateVacationDate.Day < startPeriodTransaction)
            {
                periodStartYear = dateVacationDate.Year - 1;
                periodStartMonth = 12;
                periodStartDay = startPeriodTransaction;
                periodEndYear = dateVacationDate.Year;
                periodEndMonth = 12;
                periodEndDay = startPeriodTransaction - 1;
            }
            else
            {
                // With N = 1, the window is 1 January to 31 December of the vacation's year.
                periodStartYear = dateVacationDate.Year;
                periodStartMonth = 1;
                periodStartDay = startPeriodTransaction;
                periodEndYear = dateVacationDate.Year;
                periodEndMonth = 12;
                periodEndDay = 31;
            }

            var dateFromPreviousYear = new DateTime(periodStartYear, periodStartMonth, periodStartDay);
            var dateToCurrentYear = new DateTime(periodEndYear, periodEndMonth, periodEndDay);

            model.FromDate = dateFromPreviousYear;
            model.ToDate = dateToCurrentYear;
            var balanceFromdb = _unitOfWork.CombinedVacationRequestRepo.
                                GetLeaveTransactionByEmpCodeAndVacationCode(model.EmployeeId, vacationType.VacationCode, model.FromDate, model.ToDate);

            // Counts leave transactions in the window plus this row; with a maximum of 30, 25 days
            // used and 6 requested give true.
            if (balanceFromdb + daysCount > maxDaysPerYear)
                return true;
            else
            {
                // Otherwise, requests in the window are checked the same way, with the current
                // request id passed to the repository. A null result stays null after the addition
                // and never exceeds the maximum.
                double? balance = _unitOfWork.CombinedVacationRequestRepo.
                                GetVacationResult(model.EmployeeId, model.VacationRequestId, vacationType.VacationCode, model.FromDate, model.ToDate);

                balance += daysCount;
                if (balance > maxDaysPerYear)
                    return true;
            }
            return false;
        }
        #region for employess
        /// <summary>
        /// Returns true when at least hiringFromMonths months lie between hiring and the vacation
        /// start. An employee without a hiring date fails.
        /// </summary>
        public bool CheckEmployeeHiringFromMonths(double hiringFromMonths, int employeeId, DateTime fromDate)
        {
            // GetEmployeeHiringDate may return null.
            var hiringDate = _unitOfWork.EmployeeRepo.GetEmployeeHiringDate(employeeId);
            if (hiringDate != null)
            {
                // Month counting is delegated to the common service.
                var monthsHiringDate = _wfCommonAppService.GetMonthsBetween(hiringDate.GetValueOrDefault(), fromDate);
                if (monthsHiringDate >= hiringFromMonths)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when an earlier vacation of this type blocks the new one. Code 1 (yearly)
        /// blocks when the earlier one starts in the same calendar year and
        /// RepeatVacationYearlyCount is 0; with a count and CalcVacationYearlyFromTypeCode 1, it
        /// blocks when the new start is before the earlier start plus that many years. Code 2
        /// blocks on any earlier vacation, and code 3 on two or more. Only the first returned
        /// vacation's date is used.
        /// </summary>
        public bool CheckEmployeeRepeatVacation(VacationType vacationType, CombinedVacationRequestDto model, int vacationCode, DateTime fromDate)
        {
            // Earlier vacations found by the repository for this type and employee; the current
            // request id is passed along.
            var empVacationsLst = _unitOfWork.CombinedVacationRequestRepo.GetVacationForCheckRepeat(model.VacationRequestId, vacationCode, model.EmployeeId);
            var empVacation = empVacationsLst.FirstOrDefault();
            if (empVacation == null)
            {
                return false;
            }
            if (vacationType.RepeatVacationTypeCode == 1)
            {
                int repeatVacationYearlyCount = vacationType.RepeatVacationYearlyCount.GetValueOrDefault();
                // Yearly with a count of 0 allows at most one per calendar year of the start date.
                if (empVacation.FromDate.Year == fromDate.Year && repeatVacationYearlyCount == 0)
                {
                    return true;
                }
                else if (repeatVacationYearlyCount > 0)
                {
                    if (vacationType.CalcVacationYearlyFromTypeCode == 1)
                    {
                        // Count 2, an earlier start of 1 Mar 2022 and a new start of 1 Oct 2023: 1
                        // Mar 2024 is later than the new start, so the vacation is blocked.
                        if (empVacation.FromDate.AddYears(repeatVacationYearlyCount) > fromDate)
                        {
                            return true;
                        }
                    }

                }
            }
            else
            {
                if (empVacation != null)
                {
                    // Code 2: any earlier vacation blocks.
                    if (vacationType.RepeatVacationTypeCode == 2)
                    {
                        return true;
                    }
                }

                if (empVacationsLst.Count() >= 2)
                {
                    // Code 3: two or more earlier vacations block.
                    if (vacationType.RepeatVacationTypeCode == 3)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion


        #region for config parameters
        /// <summary>
        /// Allows a row above balance when VacVacationAboveBalance is exactly "true" and the days
        /// fit within the balance plus the extra days configured for annual, day-off or holiday.
        /// Single throws when a key is missing or repeated.
        /// </summary>
        public bool CanTakeVacationAboveBalance(double vacationDaysCount, double balance, int vacationType)
        {
            // All settings of the vacation category are read once for this decision.
            var configParameters = _unitOfWork.WfCommenRepo.GetConfigParameterByConfigCategory((byte)ConfigParametersCategory.Vacation);
            var value = configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.VacVacationAboveBalance.ToString()).ConfigValue;
            // The comparison is exact, so "True" does not enable the allowance.
            if (value == "true")
            {
                ConfigParameter daysCountParameter = new ConfigParameter();
                if (vacationType == (int)VacationCollectCode.Annuals)
                {
                    daysCountParameter = configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.VacAboveAnnualBalanceDaysCount.ToString());
                }
                else if (vacationType == (int)VacationCollectCode.DaysOff)
                {
                    daysCountParameter = configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.VacAboveDayoffBalanceDaysCount.ToString());
                }
                else if (vacationType == (int)VacationCollectCode.Holidays)
                {
                    daysCountParameter = configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.VacAboveHolidayBalanceDaysCount.ToString());
                }
                // Balance 3, extra 5 and 7 days give 7 ≤ 8, so the row is allowed.
                return vacationDaysCount <= (Convert.ToDouble(daysCountParameter.ConfigValue) + balance);

            }
            return false;

        }
        #endregion
        /// <summary>
        /// Returns true when the rows do not all share the first row's Period. It expects at least
        /// one row and a Period on every row.
        /// </summary>
        public bool CheckDifferentMonth(CombinedVacationRequestDto model)
        {
            var periods = model.CombinedVacationsRequestDetails.Select(p => p.Period).ToList();
            var firstVal = periods.First().Value;
            return periods.Any(x => x.Value != firstVal);
        }

        #endregion
        #endregion


        /// <summary>
        /// Inserts one row and commits at once so the generated VacationRequestId can be returned.
        /// Any file records get the unit number as RequestId and are added before the commit.
        /// </summary>
        private long Add(CombinedVacationRequestDto model)
        {
            var dto = _mapper.Map<CombinedVacationRequestDto, VacationRequest>(model);
            _unitOfWork.CombinedVacationRequestRepo.Add(dto);
            if (model.RequestsFiles != null && model.RequestsFiles.Count > 0)
            {
                // File records point to the unit, so all rows of the unit share them.
                model.RequestsFiles.ForEach(p => p.RequestId = model.UnitNumber);
                var requestsFileListEntity = _mapper.Map<List<RequestsFileDto>, List<RequestsFile>>(model.RequestsFiles);
                AddRequestsFiles(requestsFileListEntity);
            }
            _unitOfWork.Commit();
            // The generated id is available after the commit.
            return dto.VacationRequestId;
        }
        /// <summary>
        /// Updates one row. The unit's file records are removed and then re-added from the DTO
        /// before the commit.
        /// </summary>
        private void Edit(CombinedVacationRequestDto model)
        {
            var dto = _mapper.Map<CombinedVacationRequestDto, VacationRequest>(model);
            _unitOfWork.CombinedVacationRequestRepo.Edit(dto);
            // Old file records of the unit are removed first, then the DTO's list is added again.
            RemoveOldRequestsFiles(model.UnitNumber, (byte)RequestType.VacationRequest);
            if (model.RequestsFiles != null && model.RequestsFiles.Count > 0)
            {
                model.RequestsFiles.ForEach(p => p.RequestId = model.UnitNumber);
                var requestsFileListEntity = _mapper.Map<List<RequestsFileDto>, List<RequestsFile>>(model.RequestsFiles);
                AddRequestsFiles(requestsFileListEntity);
            }
            _unitOfWork.Commit();
        }
        /// <summary>
        /// Builds first-time signatures for the saved row and commits them. Returns the first
        /// approver, or the delegate, for mail.
        /// </summary>
        private async Task<List<EmployeeDto>> AddSignatures(CombinedVacationRequestDto model, bool isAdd)
        {
            List<EmployeeDto> lstMailAddresses;
            List<int> userIdz;
            var entity = _mapper.Map<CombinedVacationRequestDto, VacationRequest>(model);
            SaveVacationRequestSignatures(entity, true, out lstMailAddresses, out userIdz);
            _unitOfWork.Commit();
            return lstMailAddresses;
        }
        /// <summary>
        /// Same as AddSignatures but passes false, so signatures are rebuilt only when
        /// WFDeleteSignatureAndAddInRequestModified is on.
        /// </summary>
        private async Task<List<EmployeeDto>> EditSignatures(CombinedVacationRequestDto model, bool isAdd)
        {
            List<EmployeeDto> lstMailAddresses;
            List<int> userIdz;
            var entity = _mapper.Map<CombinedVacationRequestDto, VacationRequest>(model);
            SaveVacationRequestSignatures(entity, false, out lstMailAddresses, out userIdz);
            _unitOfWork.Commit();
            return lstMailAddresses;
        }
        /// <summary>
        /// Wraps the entity overload: it maps the DTO, builds signatures with the replacement
        /// first, and commits.
        /// </summary>
        private async Task<List<EmployeeDto>> SaveReplacementEmployee(CombinedVacationRequestDto model, bool isAdd)
        {
            var entity = _mapper.Map<CombinedVacationRequestDto, VacationRequest>(model);
            List<EmployeeDto> lstMailAddresses;

            SaveReplacementEmployee(entity, isAdd, out lstMailAddresses);

            _unitOfWork.Commit();
            return lstMailAddresses;
        }

        /// <summary>
        /// Balance of one collect code for a vacation. The year and month start from the request
        /// date, and GetCalcVacationMonthYear may move them to the vacation dates or another month,
        /// according to the code's calculation period. The configured source then chooses the
        /// yearly due record (Car) or the monthly balance record (Branch); any other source gives
        /// 0.
        /// </summary>
        public double GetEmployeeVacationBalanceSeperated(int employeeCode, DateTime requestDate, string requestDateHijri,
           int vacationCollectCode, DateTime vacationDateFrom, string vacationDateFromHijri,
           DateTime vacationDateTo, string vacationDateToHijri)
        {
            int year, month;
            DateUtilities.GetYearMonthFromDate(ApplicationContext.AppConfiguration.IsHijri, requestDate, requestDateHijri, out year, out month);

            int days = 0;
            DateTime balanceDate = new DateTime();
            int currentMonth = 1;
            int monthBalance = 0;
            // The calculation period setting for this collect code.
            var vacBalanceCalcPeriod = GetcBalanceCalcPeriod(vacationCollectCode);
            GetCalcVacationMonthYear(vacationDateFrom, vacationDateFromHijri, vacationDateTo, vacationDateToHijri,
                                     vacBalanceCalcPeriod, ref year, ref month, ref days, ref balanceDate, ref currentMonth);
            double balance = 0;


            var vacationBalanceSource = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                   .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFVacationBalanceSource)));
            if (vacationBalanceSource == (int)VacBalanceSource.Car)
            {
                balance = GetBalanceByVacationDue(year, employeeCode, vacationCollectCode, currentMonth, days, balanceDate);
            }
            if (vacationBalanceSource == (int)VacBalanceSource.Branch)
            {
                // For Branch, the computed month selects the monthly record.
                balance = GetBalanceByVacationBalance(year, employeeCode, vacationCollectCode, currentMonth, days, balanceDate);
            }
            return balance;
        }

        /// <summary>
        /// Turns the calculation period setting into the month and extra days used for the balance
        /// lookup. Before-start-period settings use the month before the vacation start plus the
        /// days before that start. Close-year settings use the month before the vacation end plus
        /// the end day. Last-closed settings use the repository's closing month for the request
        /// year, current-month settings use the request month, and already-accumulated settings use
        /// the configured end-of-year month. Unknown settings leave month 1 and no extra days.
        /// </summary>
        private void GetCalcVacationMonthYear(DateTime vacationDateFrom, string vacationDateFromHijri,
            DateTime vacationDateTo, string vacationDateToHijri, int vacBalanceCalcPeriod, ref int year,
            ref int month, ref int days, ref DateTime balanceDate, ref int currentMonth)
        {
            var DisplayBalanceDependsOnStartEndPeriod = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                   .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WfDisplayVacationsBalanceDependsOnStartEndPeriod)));

            // Each setting family has four equivalent values, and every member of a family takes
            // the same path.
            if (vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.BeforeStartPeriodTransaction ||
               vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.BeforeStartPeriodTransaction2 ||
               vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.BeforeStartPeriodTransaction3 ||
               vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.BeforeStartPeriodTransaction4)
            {
                DateUtilities.GetYearMonthFromDate(ApplicationContext.AppConfiguration.IsHijri, vacationDateFrom, vacationDateFromHijri, out year, out month);
                // A vacation from 10 May gives currentMonth 4 and 9 days: the balance through
                // April plus nine days of May.
                currentMonth = month - 1;
                days = vacationDateFrom.Day - 1;
                balanceDate = vacationDateFrom;
                // With WfDisplayVacationsBalanceDependsOnStartEndPeriod on, the days are counted
                // from the start of the current transaction period instead.
                if (DisplayBalanceDependsOnStartEndPeriod && balanceDate != default(DateTime))
                    days = GetDayesCountDependsOnStartPeriod(balanceDate);
            }
            else if (vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CloseYear1 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CloseYear2 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CloseYear3 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CloseYear4)
            {
                // Year and month come from the vacation end, Gregorian or Hijri according to
                // IsHijri.
                DateUtilities.GetYearMonthFromDate(ApplicationContext.AppConfiguration.IsHijri, vacationDateTo, vacationDateToHijri, out year, out month);
                currentMonth = month - 1;
                // A vacation ending on 12 May gives currentMonth 4 and 12 days.
                days = vacationDateTo.Day;
                balanceDate = vacationDateTo;
                if (DisplayBalanceDependsOnStartEndPeriod)
                {
                    if (balanceDate != default(DateTime))
                        days = GetDayesCountDependsOnStartPeriod(balanceDate);

                }
            }
            else if (vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.LastClosedPeriod ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.LastClosedPeriod2 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.LastClosedPeriod3 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.LastClosedPeriod4 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.Lastclosedcalendarperiod)
            {
                // Uses the year taken from the request date, since this branch does not read the
                // vacation dates.
                currentMonth = _unitOfWork.WfCommenRepo.GetClosingMonth(year);
            }
            else if (vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CurrentMonth ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CurrentMonth2 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CurrentMonth3 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.CurrentMonth4)
            {
                currentMonth = month;
            }
            else if (vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.AlreadyAccumulated ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.AlreadyAccumulated2 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.AlreadyAccumulated3 ||
                    vacBalanceCalcPeriod == (int)VacBalanceCalcPeriod.AlreadyAccumulated4)
            {
                // Already-accumulated settings use the configured end-of-year month.
                currentMonth = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                          .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMonthOfEndYear)));
            }
        }
        /// <summary>
        /// Counts the days from the latest start of the transaction period up to balanceDate, both
        /// days included. With a start day of 26, 10 May 2024 counts from 26 April and gives 15,
        /// while 27 May 2024 counts from 26 May and gives 2. When VacIgnorePlacementVacationBalance
        /// is on, any positive result becomes 30.
        /// </summary>
        private int GetDayesCountDependsOnStartPeriod(DateTime balanceDate)
        {
            var configValueStartPeriodTransaction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                                                .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));
            DateTime dateInConfig = new DateTime();
            // On or after day N, the period began on day N of the same month.
            if (balanceDate.Day >= configValueStartPeriodTransaction)
            {
                dateInConfig = new DateTime(balanceDate.Year, balanceDate.Month, configValueStartPeriodTransaction);
            }
            else
            {
                // Before day N, it began on day N of the previous month, which is December of the
                // previous year for January.
                if (balanceDate.Month == 1)
                    dateInConfig = new DateTime(balanceDate.Year - 1, 12, configValueStartPeriodTransaction);
                else
                    dateInConfig = new DateTime(balanceDate.Year, balanceDate.Month - 1, configValueStartPeriodTransaction);
            }

            var val = (int)(balanceDate.Date - dateInConfig.Date).TotalDays + 1;
            var ignorePlacementVacationBalance = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                                                      .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacIgnorePlacementVacationBalance)));
            if (ignorePlacementVacationBalance && val > 0)
                val = 30;
            return val;
        }

        /// <summary>
        /// Reads the calculation period setting for the collect code; any other code gives 0.
        /// </summary>
        private int GetcBalanceCalcPeriod(int vacationCollectCode)
        {
            int vacBalanceCalcPeriod = 0;
            switch (vacationCollectCode)
            {
                case (byte)VacationCollectCode.Annuals:
                    vacBalanceCalcPeriod = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                                      .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacBalanceCalcPeriod)));
                    break;
                case (byte)VacationCollectCode.DaysOff:
                    vacBalanceCalcPeriod = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                                     .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacDayoffBalanceCalcPeriod)));
                    break;
                case (byte)VacationCollectCode.Holidays:
                    vacBalanceCalcPeriod = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                                      .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacHolidayBalanceCalcPeriod)));
                    break;
                case (byte)VacationCollectCode.Other:
                    vacBalanceCalcPeriod = Convert.ToInt32(_unitOfWork.ConfigParametersRepo
                                                                      .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.VacOtherBalanceCalcPeriod)));
                    break;
            }
            return vacBalanceCalcPeriod;
        }


        /// <summary>
        /// Balance from the employee's yearly due record (0 when there is none). Month 0 takes the
        /// code's opening figure; otherwise the balance through currentMonth is used. With extra
        /// days, annual, day-off and other add the next month's accrual divided by 30 times the
        /// days, then subtract that month's consumption and discount. Holidays instead add the
        /// holidays of balanceDate's month.
        /// </summary>
        private double GetBalanceByVacationDue(int year, int employeeCode, int vacationType,
            int currentMonth, int days, DateTime balanceDate)
        {
            // A year without a due record has no balance.
            var vacationDue = _unitOfWork.WfCommenRepo.GetEmployeeVacationDue(year, employeeCode);
            if (vacationDue == null)
                return 0;
            double balance = 0;

            switch (vacationType)
            {
                case (int)VacationCollectCode.Annuals:
                    if (currentMonth == 0)
                        balance = vacationDue.Open_Balanc.GetValueOrDefault();
                    else
                        balance = _unitOfWork.WfCommenRepo.GetAnnualBalanceByMonth(currentMonth, vacationDue);

                    // Days into the next month add a pro-rata share.
                    if (days > 0)
                    {
                        var valAnnualVacation = _unitOfWork.WfCommenRepo.GetAnnualByMonth(currentMonth + 1, vacationDue);
                        var annualVacationConsumption = _unitOfWork.WfCommenRepo.GetConsumeAnnualByMonth(currentMonth + 1, vacationDue);
                        var annualVacationDiscount = _unitOfWork.WfCommenRepo.GetDiscountAnnualByMonth(currentMonth + 1, vacationDue);
                        // A monthly accrual of 2.5 and 12 days give 2.5 / 30 × 12 = 1, so a
                        // balance of 10 with 0.5 consumed becomes 10.5.
                        var daysVal = (valAnnualVacation / 30) * days;
                        balance = balance + daysVal - annualVacationConsumption - annualVacationDiscount;

                    }
                    break;
                case (int)VacationCollectCode.DaysOff:
                    if (currentMonth == 0)
                        balance = vacationDue.PYB2.GetValueOrDefault();
                    else
                        balance = _unitOfWork.WfCommenRepo.GetDayoffBalanceByMonth(currentMonth, vacationDue);

                    if (days > 0)
                    {
                        var dayoff = _unitOfWork.WfCommenRepo.GetDayoffByMonth(currentMonth + 1, vacationDue);
                        var dayoffConsumption = _unitOfWork.WfCommenRepo.GetConsumeDayoffByMonth(currentMonth + 1, vacationDue);
                        var dayoffDiscount = _unitOfWork.WfCommenRepo.GetDiscountDayoffByMonth(currentMonth + 1, vacationDue);
                        var daysVal = (dayoff / 30) * days;
                        balance = balance + daysVal - dayoffConsumption - dayoffDiscount;

                    }
                    break;
                case (int)VacationCollectCode.Holidays:
                    if (currentMonth == 0)
                        balance = vacationDue.PYB3.GetValueOrDefault();
                    else
                        balance = _unitOfWork.WfCommenRepo.GetHolidayBalanceByMonth(currentMonth, vacationDue);


                    if (days > 0)
                    {
                        // Holidays are not pro-rated; all holidays in balanceDate's month are
                        // added.
                        var holiday = _unitOfWork.WfCommenRepo.GetHolidayByMonth(balanceDate);
                        balance += holiday;
                    }

                    break;
                case (int)VacationCollectCode.Other:
                    if (currentMonth == 0)
                        balance = vacationDue.PYB4.GetValueOrDefault();
                    else
                        balance = _unitOfWork.WfCommenRepo.GetFourthBalanceByMonth(currentMonth, vacationDue);
                    if (days > 0)
                    {
                        var Other = _unitOfWork.WfCommenRepo.GetFourthByMonth(currentMonth + 1, vacationDue);
                        var OtherConsumption = _unitOfWork.WfCommenRepo.GetConsumeFourthByMonth(currentMonth + 1, vacationDue);
                        var OtherDiscount = _unitOfWork.WfCommenRepo.GetDiscountFourthByMonth(currentMonth + 1, vacationDue);
                        var daysVal = (Other / 30) * days;
                        balance = balance + daysVal - OtherConsumption - OtherDiscount;

                    }
                    break;
            }
            return balance;
        }
        /// <summary>
        /// Balance from the monthly branch record for monthBalance and year (0 when there is none).
        /// Each code starts from its P value. With extra days it adds the Due value / 30 × days and
        /// subtracts its C and Dis values, except holidays, which add the holidays of balanceDate's
        /// month.
        /// </summary>
        private double GetBalanceByVacationBalance(int year, int employeeCode, int vacationType,
            int monthBalance, int days, DateTime balanceDate)
        {
            var vacationDue = _unitOfWork.CombinedVacationRequestRepo.GetVacationsBalances(monthBalance, year, employeeCode);
            if (vacationDue == null)
                return 0;

            double balance = 0;

            switch (vacationType)
            {
                case (int)VacationCollectCode.Annuals:
                    balance = vacationDue.PAnnual.GetValueOrDefault();
                    if (days > 0)
                    {
                        var dueAnnual = vacationDue.DueAnnual.GetValueOrDefault();
                        var cAnnual = vacationDue.CAnnual.GetValueOrDefault();
                        var disAnnual = vacationDue.DisAnnual.GetValueOrDefault();
                        var daysVal = (dueAnnual / 30) * days;
                        balance = balance + daysVal - cAnnual - disAnnual;

                    }
                    break;
                case (int)VacationCollectCode.DaysOff:
                    balance = vacationDue.PDayOff.GetValueOrDefault();
                    if (days > 0)
                    {
                        var dueDayOff = vacationDue.DueDayOff.GetValueOrDefault();
                        var cDayOff = vacationDue.CDayOff.GetValueOrDefault();
                        var disDayOff = vacationDue.DisDayOff.GetValueOrDefault();
                        var daysVal = (dueDayOff / 30) * days;
                        balance = balance + daysVal - cDayOff - disDayOff;
                    }
                    break;
                case (int)VacationCollectCode.Holidays:
                    balance = vacationDue.PHolidays.GetValueOrDefault();
                    if (days > 0)
                    {
                        var holiday = _unitOfWork.WfCommenRepo.GetHolidayByMonth(balanceDate);
                        balance += holiday;
                    }

                    break;
                case (int)VacationCollectCode.Other:
                    balance = vacationDue.POther.GetValueOrDefault();
                    if (days > 0)
                    {
                        var dueOther = vacationDue.DueOther.GetValueOrDefault();
                        var coTher = vacationDue.COther.GetValueOrDefault();
                        var disOther = vacationDue.DisOther.GetValueOrDefault();
                        var daysVal = (dueOther / 30) * days;
                        balance = balance + daysVal - coTher - disOther;
                    }
                    break;
            }
            return balance;
        }

        /// <summary>
        /// Builds the approval chain for one saved row from its track, or from the bridge track
        /// when IsBridge is set, and saves it. The first step whose user type is not
        /// CurrentEmployeeBossfromAttend gets a Turn 0 signature for its user or delegate, and
        /// later steps of other user types get Turn 2 signatures. Only the first approver is
        /// returned, also through lstMailAddresses.
        /// </summary>
        public List<EmployeeDto> SaveVacationRequestSignatures(VacationRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            // When this is on, edits rebuild the signature chain as an add does.
            var deleteSignatureAndAddInRequestModified = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo
                                                                            .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));
            lstMailAddresses = new List<EmployeeDto>();
            userIdz = new List<int>();
            var employeeId = new int?(entity.EmployeeId);

            // find employee's track
            WfTrack track;
            if (entity.IsBridge)
            {
                var bridgeTrackId = _unitOfWork.TrackRepo.GetBridgeTrackId();
                track = _unitOfWork.TrackRepo.GetById(bridgeTrackId);
            }
            else
            {
                track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            }
            List<VacationRequestSignature> signaturesList = new List<VacationRequestSignature>();

            // Users are related to this track steps
            var skippedUsersNumber = 0;
            // First() throws when the track has no step of another user type.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)UserTypeEnum.CurrentEmployeeBossfromAttend)
                                  .OrderBy(p => p.StepNumber).First();

            // The step's user type and user id resolve to an employee type for the requester.
            int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId, "");

            // A first step that resolves to no user, or to user id 0, is an error.
            var currentUserMail = GetEmployeeByUserType(employeeType, trackDetail.UserTypeId, trackDetail.UserId);
            if (currentUserMail == null || currentUserMail.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            //Get Employee Delegation for delegator user// 
            var departmentManagerEmpDelegation = _unitOfWork.EmployeeDelegationRepo.
                   GetDelegatorUserId(entity.AddDate, currentUserMail.EmployeeCode, RequestType.VacationRequest, employeeId);
            // A delegation returned for the first approver's employee code on AddDate takes over
            // the first signature. A delegation that maps to user 0 is an error.
            var delegateEmployee = MapFromEmpDelegation(departmentManagerEmpDelegation);
            if (delegateEmployee != null && delegateEmployee.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // The mail goes to the delegate when there is one, otherwise to the approver.
            lstMailAddresses.Add(delegateEmployee ?? currentUserMail);

            // Signatures are written for new requests, and for edits only when
            // WFDeleteSignatureAndAddInRequestModified is on. Otherwise the existing signatures
            // stay and only the recipient is returned.
            if (isAdd | deleteSignatureAndAddInRequestModified)
            {
                int currentEmpUserId = delegateEmployee?.UserId ?? currentUserMail.UserId;
                signaturesList.Add(new VacationRequestSignature
                {
                    UserId = currentEmpUserId,
                    StepNumber = trackDetail.StepNumber,
                    Turn = 0,
                    Approved = (byte)SignatureStatuses.NotApproved,
                    VacationRequestId = entity.VacationRequestId,
                    UserTypeCode = trackDetail.UserTypeId,
                });

                // Later steps follow in track order, and an unresolved step that is not skippable
                // throws.
                foreach (var step in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)UserTypeEnum.CurrentEmployeeBossfromAttend))
                {
                    int? employeeTypeNext = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, step.UserTypeId, step.UserId, "");

                    var userMail = GetEmployeeByUserType(employeeTypeNext, step.UserTypeId, step.UserId);
                    if (userMail == null || userMail.UserId == 0)
                    {
                        if (step.Skippable == false)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(step.UserTypeId)));
                        }
                        // Steps 1, 2 and 3 with step 2 skipped give signatures numbered 1 and 2.
                        skippedUsersNumber++;
                    }
                    if (userMail != null && userMail.UserId != 0)
                    {
                        signaturesList.Add(new VacationRequestSignature
                        {
                            UserId = userMail.UserId,
                            StepNumber = step.StepNumber - skippedUsersNumber,
                            Approved = (byte)SignatureStatuses.NotApproved,
                            Turn = 2,
                            VacationRequestId = entity.VacationRequestId,
                            UserTypeCode = step.UserTypeId,
                        });
                    }
                }


            }


            // Nothing is saved when no signature was created.
            if (signaturesList.Any())
            {
                entity.VacationRequestSignatures = signaturesList;
                _unitOfWork.CombinedVacationRequestRepo.SaveRequestSignatures(entity);
                // Push recipients come from the saved signatures, passed through WhereIf with
                // IsOrdered as the condition and StepNumber 1 as the filter.
                userIdz = signaturesList.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
            }
            return lstMailAddresses;

        }

        /// <summary>
        /// Works like SaveVacationRequestSignatures, but the replacement employee, or the
        /// replacement's delegate, takes the first signature with StepNumber 0 in place of the
        /// track's first step, and later steps follow as usual. Signatures are written only for new
        /// requests. Returns the replacement as the only mail recipient.
        /// </summary>
        public List<EmployeeDto> SaveReplacementEmployee(VacationRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses)
        {
            lstMailAddresses = new List<EmployeeDto>();
            var employeeId = new int?(entity.EmployeeId);

            // find employee's track
            WfTrack track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);

            List<VacationRequestSignature> signaturesList = new List<VacationRequestSignature>();

            // Users are related to this track steps
            var skippedUsersNumber = 0;
            // The first step's user type is recorded on the replacement's signature.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)UserTypeEnum.CurrentEmployeeBossfromAttend)
                                  .OrderBy(p => p.StepNumber).First();
            // The replacement employee is resolved directly by code, with user type 0 and user id
            // 0.
            var replacementUserMail = GetEmployeeByUserType(new int?(entity.ReplacementEmployeeCode.GetValueOrDefault()), 0, new int?(0));
            if (replacementUserMail == null || replacementUserMail.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, replacementUserMail?.Name));
            }

            //Get Employee Delegation for delegator user// 
            var departmentManagerEmpDelegation = _unitOfWork.EmployeeDelegationRepo.
                   GetDelegatorUserId(entity.AddDate, replacementUserMail.EmployeeCode, RequestType.VacationRequest, employeeId);
            var delegateEmployee = MapFromEmpDelegation(departmentManagerEmpDelegation);
            if (delegateEmployee != null && delegateEmployee.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, replacementUserMail.Name));
            }
            lstMailAddresses.Add(delegateEmployee ?? replacementUserMail);

            if (isAdd)
            {
                // Delegation applies to the replacement in the same way.
                int currentEmpUserId = delegateEmployee?.UserId ?? replacementUserMail.UserId;
                signaturesList.Add(new VacationRequestSignature
                {
                    UserId = currentEmpUserId,
                    StepNumber = 0,
                    Turn = 0,
                    Approved = (byte)SignatureStatuses.NotApproved,
                    VacationRequestId = entity.VacationRequestId,
                    UserTypeCode = trackDetail.UserTypeId,
                });

                foreach (var step in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)UserTypeEnum.CurrentEmployeeBossfromAttend))
                {
                    int? employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, step.UserTypeId, step.UserId, "");

                    var userMail = GetEmployeeByUserType(employeeType, step.UserTypeId, step.UserId);
                    if (userMail == null || userMail.UserId == 0)
                    {
                        if (step.Skippable == false)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(step.UserTypeId)));
                        }
                        skippedUsersNumber++;
                    }
                    if (userMail != null && userMail.UserId != 0)
                    {
                        signaturesList.Add(new VacationRequestSignature
                        {
                            UserId = userMail.UserId,
                            StepNumber = step.StepNumber - skippedUsersNumber,
                            Approved = (byte)SignatureStatuses.NotApproved,
                            Turn = 2,
                            VacationRequestId = entity.VacationRequestId,
                            UserTypeCode = step.UserTypeId,
                        });
                    }
                }
            }

            if (signaturesList.Any())
            {
                entity.VacationRequestSignatures = signaturesList;
                _unitOfWork.CombinedVacationRequestRepo.SaveRequestSignatures(entity);
            }
            return lstMailAddresses;

        }
        #region Cancel Request
        /// <summary>
        /// Cancels an approved request. It adds a cancel row for each row of the unit, creates
        /// first-time signatures for them and commits, then mails with the
        /// NotificationToEmployeeDateProcessDeletion template and, for mobile requests, sends a
        /// push notification, all before the scope completes.
        /// </summary>
        public async Task CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            // The scope spans the cancel rows, signatures, commit, mail and notification.
            using (TransactionScope scope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
            {
                using (var conn = new SqlConnection(ApplicationContext.ConnectionManager.BranchConnectionString))
                {
                    _unitOfWork.LogData = LogData;
                    // Validates the request and writes the cancel rows. Returns the cancel DTO
                    // with the id used next.
                    var entity = await SaveCancelRequest(id, actionBy, actionDate);
                    var entityData = _mapper.Map<VacationRequest>(entity);
                    var lstMailAddresses = new List<EmployeeDto>();
                    var userIdz = new List<int>();
                    // Signatures attach to the id that SaveCancelRequest left on the DTO.
                    SaveVacationRequestSignatures(entityData, true, out lstMailAddresses, out userIdz);
                    _unitOfWork.Commit();
                    // A DTO mapped back from the entity feeds the mail template.
                    var model = _mapper.Map<CombinedVacationRequestDto>(entityData);

                    SendMail(model, actionBy, lstMailAddresses, EmailTemplateCodes.NotificationToEmployeeDateProcessDeletion);
                    if (entity.IsFromMobile)
                    {
                        SendNotification(entity, lstMailAddresses, userIdz);
                    }
                }
                // Without Complete, the enlisted work is rolled back.
                scope.Complete();
            }

        }
        /// <summary>
        /// Checks that the request can be cancelled and writes the cancel rows. Cancelling is
        /// allowed only when department approval is Accredit, MainType is RequestHeader, actionBy
        /// is the creator and no cancel track exists; otherwise it throws NotExistException. Each
        /// original row gets a new row in a new unit that points back through CancelRequestNumber
        /// and waits for approval, and the original row is then marked cancelled.
        /// </summary>
        private async Task<CombinedVacationRequestDto> SaveCancelRequest(long id, int actionBy, DateTime actionDate)
        {
            #region Get data and related
            var orgVacationRequest = await GetByIdForCancel(id);
            #endregion

            orgVacationRequest.TrackCodeNavigation = null;
            if (orgVacationRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // An existing cancel track refuses the cancel.
            var isTrackCanceledExist = _unitOfWork.CombinedVacationRequestRepo.TrackCanceledExist(id);
            if (orgVacationRequest.DepartmentApproval != (byte)DepartmentApprovals.Accredit || orgVacationRequest.MainType != (byte)VacationRequestMainType.RequestHeader ||
                orgVacationRequest.AddBy != actionBy || isTrackCanceledExist)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // The full detail rows of the original unit, read through GetById.
            var oldCombinedsRequestDetailDtos = await GetById(id);

            orgVacationRequest.VacationRequestId = null;
            // The cancel rows form a new unit.
            orgVacationRequest.UnitNumber = _unitOfWork.CombinedVacationRequestRepo.GetMaxUnitNumber();
            // VacationRequestId is already null here, so CancelRequestNumber starts as 0; the loop
            // sets it for each row.
            orgVacationRequest = ResetCancelRequest(orgVacationRequest, orgVacationRequest.VacationRequestId.GetValueOrDefault(),
                                                    actionBy, actionDate);
            foreach (var item in oldCombinedsRequestDetailDtos.CombinedVacationsRequestDetails)
            {
                // Each cancel row points to the original row it cancels.
                orgVacationRequest.CancelRequestNumber = item.VacationRequestId;
                orgVacationRequest.FromDate = item.FromDate;
                orgVacationRequest.FromDateHijri = item.FromDateHijri;

                orgVacationRequest.ToDate = item.ToDate;
                orgVacationRequest.ToDateHijri = item.ToDateHijri;
                orgVacationRequest.VacationTypeId = item.VacationTypeId;
                orgVacationRequest.DaysCount = item.DaysCount;

                // Each cancel row waits for department and HR approval.
                orgVacationRequest.DepartmentApproval = (byte)DepartmentApprovals.Wait;
                orgVacationRequest.Hrapproval = (byte)DepartmentHrApprovals.Wait;

                orgVacationRequest.MissionPlace = item.MissionPlace;
                orgVacationRequest.Period = item.Period;
                orgVacationRequest.Pyear = item.PYear;
                // Each cancel row is inserted and committed on its own.
                var newId = Add(orgVacationRequest);
                // After the first insert, the DTO keeps that new row's id when the original row
                // still exists. CancelRequest uses this id for signatures and mail.
                if (orgVacationRequest.VacationRequestId == null)
                {
                    var isOriginalRequestFound = _unitOfWork.CombinedVacationRequestRepo.CheckVacationRequestIdIsFound(item.VacationRequestId);
                    if (isOriginalRequestFound)
                        orgVacationRequest.VacationRequestId = newId;
                }
                _unitOfWork.CombinedVacationRequestRepo.SetBaseRequestCanceled(item.VacationRequestId);
            }
            return orgVacationRequest;
        }
        /// <summary>
        /// Turns the loaded request DTO, in place, into a cancel header: id cleared, cancel main
        /// type, not cancelled, added by actionBy on actionDate with its Hijri date, and both
        /// approvals waiting.
        /// </summary>
        private CombinedVacationRequestDto ResetCancelRequest(CombinedVacationRequestDto dto, long id,
                                                 int actionBy, DateTime actionDate)
        {
            dto.VacationRequestId = null;
            dto.MainType = (byte)VacationRequestMainType.RequestHeaderCancel;
            dto.Canceled = false;
            dto.CancelRequestNumber = id;
            dto.AddDate = actionDate;
            dto.AddDateHijri = DateUtilities.ConvertDateToHijri(actionDate, 0);
            dto.AddBy = actionBy;
            dto.DepartmentApproval = (byte)DepartmentApprovals.Wait;
            dto.Hrapproval = (byte)DepartmentHrApprovals.Wait;

            return dto;
        }
        #endregion
        /// <summary>
        /// Reads all vacation settings in one query and exposes the flags and numbers the client
        /// needs. Single throws when a key is missing or repeated, and Convert throws on values it
        /// cannot parse.
        /// </summary>
        public VacationRequestConfigParameter GetCombinedVacationRequestConfigParameter()
        {
            var configParameters = _unitOfWork.WfCommenRepo.GetConfigParameterByConfigCategory((byte)ConfigParametersCategory.Vacation);

            var result = new VacationRequestConfigParameter()
            {
                WFShowAnnualBalance = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFShowAnnualBalance.ToString()).ConfigValue),
                WFShowDayoffBalance = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFShowDayoffBalance.ToString()).ConfigValue),
                WFShowHolidayBalance = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFShowHolidayBalance.ToString()).ConfigValue),
                WFVacationMissionNumber = Convert.ToInt32(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFVacationMissionNumber.ToString()).ConfigValue),
                WFHaveDisclaimer = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFHaveDisclaimer.ToString()).ConfigValue),
                WfVacMaxDaysDisclaimerDate = Convert.ToInt32(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WfVacMaxDaysDisclaimerDate.ToString()).ConfigValue),
                WfVacMinDaysDisclaimerDate = Convert.ToInt32(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WfVacMinDaysDisclaimerDate.ToString()).ConfigValue),
                WFAllowMultipleVacationRequest = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFAllowMultipleVacationRequest.ToString()).ConfigValue),
                WFVacShowOtherBalance = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFVacShowOtherBalance.ToString()).ConfigValue),
                WFAirTicketRequired = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFAirTicketRequired.ToString()).ConfigValue),
                WFSalaryAdvanceRequired = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFSalaryAdvanceRequired.ToString()).ConfigValue),
                WFShowIsBridge = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == ConfigParametersKeys.WFSalaryAdvanceRequired.ToString()).ConfigValue),
            };

            return result;
        }

        /// <summary>
        /// Returns the employee's hiring date, position and four balances (annual, day-off,
        /// holiday, other) for the span. When a unit number is given, it also returns each balance
        /// after subtracting the unit's rows. An After value stays 0 for any code with no rows in
        /// the unit.
        /// </summary>
        public EmployeeDetailsAndVacationBalance GetEmployeeDetailsAndVacationBalance(int employeeCode, DateTime requestDate, string requestDateHijri, DateTime minFromDate, DateTime maxToDate, double? unitNumber)
        {
            var employee = _unitOfWork.EmployeeRepo.GetById(employeeCode);
            var Position = _unitOfWork.WfCommenRepo.GetEmployeePosition(employeeCode);
            // The request's Hijri date is derived when it is not given.
            if (string.IsNullOrEmpty(requestDateHijri))
                requestDateHijri = DateUtilities.ConvertDateToHijri(requestDate, 0);
            var minFromHijri = DateUtilities.ConvertDateToHijri(minFromDate, 0);
            var maxToDateHijri = DateUtilities.ConvertDateToHijri(maxToDate, 0);

            // The four calls differ only in the collect code argument.
            var anual = Math.Round(GetEmployeeVacationBalanceSeperated(employeeCode, requestDate, requestDateHijri,
               1,
               minFromDate, minFromHijri, maxToDate, maxToDateHijri), 3);
            var dayOff = Math.Round(GetEmployeeVacationBalanceSeperated(employeeCode, requestDate, requestDateHijri,
               2,
               minFromDate, minFromHijri, maxToDate, maxToDateHijri), 3);
            var holiday = Math.Round(GetEmployeeVacationBalanceSeperated(employeeCode, requestDate, requestDateHijri,
               3,
               minFromDate, minFromHijri, maxToDate, maxToDateHijri), 3);
            var other = Math.Round(GetEmployeeVacationBalanceSeperated(employeeCode, requestDate, requestDateHijri,
              8,
              minFromDate, minFromHijri, maxToDate, maxToDateHijri), 3);
            bool IsVacationCollectCodeValid = true;
            double anualAfter = 0;
            double dayOffAfter = 0;
            double holidayAfter = 0;
            double otherAfter = 0;
            // Without a unit number, every After value stays 0.
            if (unitNumber.HasValue)
            {
                var combinedVacation = _unitOfWork.CombinedVacationRequestRepo.CombinedVacationsRequestDetails(unitNumber.GetValueOrDefault());
                // For each row, the total DaysCount of all unit rows with the same collect code is
                // subtracted; an annual balance of 20 with annual rows of 5 and 3 gives 12. A row
                // of any other collect code sets IsVacationCollectCodeValid to false.
                foreach (var item in combinedVacation)
                {
                    var vacationCollectCode = _unitOfWork.WfCommenRepo.GetVacationCollectCode(item.VacationTypeId);
                    switch (vacationCollectCode)
                    {
                        case (byte)VacationCollectCode.Annuals:
                            anualAfter = anual - combinedVacation.Where(d => _unitOfWork.WfCommenRepo.GetVacationCollectCode(d.VacationTypeId) == vacationCollectCode).Sum(d => d.DaysCount);
                            break;
                        case (byte)VacationCollectCode.DaysOff:
                            dayOffAfter = dayOff - combinedVacation.Where(d => _unitOfWork.WfCommenRepo.GetVacationCollectCode(d.VacationTypeId) == vacationCollectCode).Sum(d => d.DaysCount);
                            break;
                        case (byte)VacationCollectCode.Holidays:
                            holidayAfter = holiday - combinedVacation.Where(d => _unitOfWork.WfCommenRepo.GetVacationCollectCode(d.VacationTypeId) == vacationCollectCode).Sum(d => d.DaysCount);
                            break;
                        case (byte)VacationCollectCode.Other:
                            otherAfter = other - combinedVacation.Where(d => _unitOfWork.WfCommenRepo.GetVacationCollectCode(d.VacationTypeId) == vacationCollectCode).Sum(d => d.DaysCount);
                            break;
                        default:
                            IsVacationCollectCodeValid = false;
                            break;
                    }
                }
            }
            // HiringDate is formatted as dd/MM/yyyy and falls back to the default date when
            // missing. The Hijri text is prefixed with " - ".
            return new EmployeeDetailsAndVacationBalance
            {
                Anual = Math.Round(anual, 3),
                DayOff = Math.Round(dayOff, 3),
                Holiday = Math.Round(holiday, 3),
                Other = Math.Round(other, 3),
                HiringDate = employee.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                HiringDateHijri = " - " + employee.HiringDateHijri,
                Position_ArabicName = Position.ArabicName,
                Position_Name = Position.Name,
                AnualAfter = Math.Round(anualAfter, 3),
                DayOffAfter = Math.Round(dayOffAfter, 3),
                HolidayAfter = Math.Round(holidayAfter, 3),
                OtherAfter = Math.Round(otherAfter, 3),
                IsVacationCollectCodeValid = IsVacationCollectCodeValid

            };
        }

        /// <summary>
        /// Push notification for a cancel request, using the cancel first-signature template and
        /// the first signature of the row.
        /// </summary>
        public void SendNotification(CombinedVacationRequestDto combinedVacationRequestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            // The id of the request row's first signature, included in the push data.
            var SignatureId = _unitOfWork.CombinedVacationsRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(combinedVacationRequestDto.VacationRequestId.GetValueOrDefault());

            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (byte)RequestType.VacationRequest,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (byte)NotificationTemplateCodes.VacationRequestCancelFirstSignature,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = combinedVacationRequestDto.VacationRequestId.GetValueOrDefault(),
                    SignatureId = SignatureId,
                    RequestType = (byte)RequestType.VacationRequest,
                    RequestStatus = (byte)DAL.Workflow.RequestStatus.NeedConfirm
                }
            };
            SendFirebaseNotification(combinedVacationRequestDto, firebaseNotification);
        }

        /// <summary>
        /// Renders the mobile template into the notification before passing it to the base sender.
        /// </summary>
        private void SendFirebaseNotification(CombinedVacationRequestDto requestDto,
                                              FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// The template is chosen by notification code and request type, and both the English and
        /// Arabic bodies are rendered with the same fields. The signatory is the request's creator.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(CombinedVacationRequestDto requestDto,
                                                                         FirebaseNotificationCommenDto firebaseNotification)
        {
            var userType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypeEnum.SpecificUser, firebaseNotification.CurrentUserCode, "");
            var SecUser = _unitOfWork.SecurityUserRepo.GetById(requestDto.AddBy);
            // A user without an employee record gives a lookup with code 0.
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(SecUser.EmployeeCode.GetValueOrDefault());
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);

            var emailTemplate = _unitOfWork.WfCommenRepo
                                .GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var emailTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(emailTemplate);
            var templateFields = GetTemplateFields(requestDto, firebaseNotification.MailingList, employee, SecUser, currentEmployee);

            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(templateFields);
            emailTemplateDto.Arabic_Body = emailTemplateDto.Arabic_Body.RazorParse(templateFields);
            return emailTemplateDto;
        }
        /// <summary>
        /// Template fields for mail and push. Receiver names are the single recipient's names, a
        /// fixed Arabic word paired with "All" for several recipients, or empty when there are
        /// none. Dates use yyyy-MM-dd. When called after saving or cancelling, FromDate, ToDate and
        /// DaysCount on the header are those of the last saved row.
        /// </summary>
        private static CombinedVacationsRequestFields GetTemplateFields(CombinedVacationRequestDto vacationRequest,
                            List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string receiverNameAr;
            string receiverNameEn;
            if (lstMailAddresses.Count > 1)
            {
                receiverNameAr = "جميعاً";
                receiverNameEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                receiverNameAr = lstMailAddresses[0].Arabic_Name;
                receiverNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                receiverNameAr = string.Empty;
                receiverNameEn = string.Empty;
            }
            return new CombinedVacationsRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = $"{vacationRequest.AddDate.ToString("yyyy-MM-dd")}",
                FromDate = $"{vacationRequest.FromDate.ToString("yyyy-MM-dd")}",
                ToDate = $"{vacationRequest.ToDate.ToString("yyyy-MM-dd")}",
                DaysCount = vacationRequest.DaysCount.ToString(),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = receiverNameAr,
                ReceiverUserNameEn = receiverNameEn,
            };
        }
    }
}
