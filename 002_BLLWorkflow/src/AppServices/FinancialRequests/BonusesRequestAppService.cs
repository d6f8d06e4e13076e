/*
 * Handles bonus requests in a request workflow: listing, reading, signing views, removing and
 * saving them on top of the shared master-request logic in the base class. Reads map repository
 * entities to WfMasterRequestDto and, for requests whose MainType is above zero, move the parent's
 * bonus details onto the request itself. Saving derives the bonus month and year from the request
 * date. It then validates the request against its bonus type (amount, duplicates, count limit,
 * hiring age, penalties, attachment), unless the request comes from an appraisal. Only then does
 * it write the master row and the bonus row in one commit, followed by attachments and e-mail.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AttendanceRequests;
using BLL.Workflow._IAppServices.FinancialRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Resource;
using Models.Workflow.Models;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.BasicData.Dto;
using System.Linq.Expressions;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    /// <summary>
    /// Bonus-specific workflow service; the base class supplies the generic master-request add,
    /// edit, remove, attachment and mail steps that the methods below call in sequence.
    /// </summary>
    public class BonusesRequestAppService : MasterRequestsAppService, IBonusesRequestAppService

    {
        /// <summary>
        /// Held here as well as in the base so the bonus methods can reach the mapper and bonus
        /// repositories directly.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The same unit of work is passed to the base, so base steps and bonus steps stage changes
        /// in one context and are saved together by a single Commit.
        /// </summary>
        public BonusesRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }
        /// <summary>
        /// Forces the search to the bonus request type, so callers cannot list other request kinds
        /// through this service.
        /// </summary>
        public async Task<PagingResult<WfMasterRequestDto>> GetAll(RequestSearchDto search)
        {
            search.SrchRequestType = (int)RequestType.Bonus; 
            var requestSearchModel = _mapper.Map<RequestSearchModel>(search);
            var bonusesRequests = _unitOfWork.BonusesRequestRepo.GetAll(requestSearchModel);
            // An empty page is reported as an error rather than returned, so callers must handle
            // NotExistException for "no results".
            if (bonusesRequests.Count == 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var bonusesRequestDtoPage = _mapper.Map<PagingResult<WfMasterRequestDto>>(bonusesRequests);
            // Post-processing runs on the mapped page, after paging, so the appraisal filter at
            // its end can leave fewer items than the page size.
            UpdateSearchCancelRequestBusiness(search, bonusesRequestDtoPage);
            return bonusesRequestDtoPage;
        }

        /// <summary>
        /// Decorates each listed request with approval, cancel-track and edit flags, then hides
        /// appraisal-generated bonuses.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null)
            {
                if (pagingResult.Items != null)
                {
                    pagingResult.Items.ForEach(p =>
                    {
                        // Requests with MainType above zero take their bonus details from the
                        // parent request. They return early, so they get no approval, track or
                        // edit flags.
                        if (p.MainType > 0)
                        {
                            // Clearing the bonus row's link back to its master and then dropping
                            // the parent leaves the item with the bonus data but without the
                            // parent request attached.
                            p.ParentRequestNavigation.BonusesRequestNavigations.MasterRequestCodeNavigation = null;
                            p.BonusesRequestNavigations = p.ParentRequestNavigation.BonusesRequestNavigations;
                            p.ParentRequestNavigation = null;
                            return;
                        }
                        // A request counts as having an approval when any of its signatures has
                        // Approved set to 1 or 2; a null request code is looked up as 0.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo
                                            .GetMasterRequestsSignatures(p.MasterRequestCode ?? 0)
                                            .Any(s => s.Approved == 1 || s.Approved == 2);

                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode ?? 0);

                        // Edit is allowed only to the creator, and only when the search names a
                        // user; a null SrchUserId never matches.
                        if (p.CreatedBy == search.SrchUserId && search.SrchUserId != null)   
                            p.IsEdit = true;
                    });
                    // Items whose bonus row is marked IsFromAppraisal are removed from the page
                    // after all flags are set.
                    pagingResult.Items = pagingResult.Items.Where(p => p.BonusesRequestNavigations.IsFromAppraisal == false).ToList();
                }
            }
        }

        /// <summary>
        /// Loads one request, fills its attachment if it has a file, and swaps in the parent's
        /// bonus details when MainType is above zero.
        /// </summary>
        public async Task<WfMasterRequestDto> GetById(int id)
        {
            var masterRequest = _unitOfWork.BonusesRequestRepo.GetById(id);
            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var masterRequestModel = _mapper.Map<WfMasterRequestDto>(masterRequest);

            if (!string.IsNullOrEmpty(masterRequestModel.FileName))
            {
                // The WFWorkedAzure config value decides where GetAttachment reads the stored file
                // from; it is read only when a file name exists.
                var storedInAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(masterRequestModel, storedInAzure);
            }
            if (masterRequestModel != null && masterRequestModel.MainType > 0)
            {
                masterRequestModel.BonusesRequestNavigations = masterRequestModel.ParentRequestNavigation.BonusesRequestNavigations;
                masterRequestModel.ParentRequestNavigation = null;
            }
            return masterRequestModel;
        }

        /// <summary>
        /// Builds a flat detail view whose display names follow the current language: Arabic names
        /// when the language is Arabic, the other names otherwise.
        /// </summary>
        public async Task<BonusRequestDetailsDto> GetDetails(int id)
        {
            var masterRequest = _unitOfWork.BonusesRequestRepo.GetDetails(id);
            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            string filebase64 = string.Empty;
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);
            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                var storedInAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(masterRequestDto, storedInAzure);
            }

            // Position, section and department are fetched by the employee's codes. The `?.` uses
            // below turn a missing lookup into a null name instead of an error.
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(masterRequest.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(masterRequest.EmployeeCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(masterRequest.EmployeeCodeNavigation.DepartmentCode);
            BonusRequestDetailsDto model = new BonusRequestDetailsDto()
            {
                EmployeeCode = masterRequestDto.EmployeeCode,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? masterRequestDto.EmployeeCodeNavigation.Arabic_Name : masterRequestDto.EmployeeCodeNavigation.Name,
                BonusTypeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? masterRequestDto.BonusesRequestNavigations.BonusTypeCodeNavigation.Arabic_Name : masterRequestDto.BonusesRequestNavigations.BonusTypeCodeNavigation.Name,
                BonusMonth = masterRequestDto.BonusesRequestNavigations.BonusMonth,
                BonusAmount = masterRequestDto.BonusesRequestNavigations.BonusAmount,
                BonusYear = masterRequestDto.BonusesRequestNavigations.BonusYear,
                HaveAnyApproval = masterRequestDto.WfMasterRequestsSignatures.Any(s => s.Approved == 1 || s.Approved == 2),
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? masterRequestDto.WfRequestStatus.RequestStatusName : masterRequestDto.WfRequestStatus.RequestStatusNameEn,
                UserPendingName = masterRequestDto.DepartmentApproval == 0 ? masterRequestDto.WfMasterRequestsSignatures
                .Where(w => w.Turn == 0 && w.Approved == 0)
                .Select(m => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? m.UserCodeNavigation.EmployeeCodeNavigation.Arabic_Name : m.UserCodeNavigation.EmployeeCodeNavigation.Name).FirstOrDefault() : string.Empty,

                RequestDate = masterRequestDto.RequestDate,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                RequestDateHijri = masterRequestDto.RequestDateHijri,
                MasterRequestCode = masterRequestDto.MasterRequestCode,
                TrackCode = masterRequestDto.TrackCode,
                CreationDate = masterRequestDto.CreationDate,
                CreationDateHijri = masterRequestDto.CreationDateHijri,
                Notes = masterRequestDto.Notes,
                DepartmentApproval = masterRequestDto.DepartmentApproval,
                Canceled = masterRequestDto.Canceled ?? false,
                MainType = masterRequestDto.MainType,
                CreatedByUser = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? masterRequestDto.CreatedByNavigation.Arabic_Name : masterRequestDto.CreatedByNavigation.Name,
                CreatedBy = masterRequestDto.CreatedBy,
                FileName = masterRequestDto.FileName,
                Filebase64 = filebase64
            };
            return model;
        }

        /// <summary>
        /// Same loading as GetDetails, but returns the full DTO with position, section and
        /// department names added. GetBonusRequestDetailsForSign builds on this.
        /// </summary>
        public async Task<WfMasterRequestDto> GetDetailsNavigation(int id)
        {          
            var masterRequest = _unitOfWork.BonusesRequestRepo.GetDetails(id);
            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var filebase64 = string.Empty;
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);
            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                var storedInAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(masterRequestDto, storedInAzure);
            }

            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(masterRequest.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(masterRequest.EmployeeCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(masterRequest.EmployeeCodeNavigation.DepartmentCode);

            masterRequestDto.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name;
            masterRequestDto.SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name;
            masterRequestDto.DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name;
            // As in GetById, a request with MainType above zero shows its parent's bonus details,
            // and the parent reference is then dropped.
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.BonusesRequestNavigations = masterRequestDto.ParentRequestNavigation.BonusesRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
            return masterRequestDto;
        }
        /// <summary>
        /// Projects signature files recorded for the request into DTOs; the optional stepNumber is
        /// handed to the repository to limit which steps are included.
        /// </summary>
        public List<WfMasterRequestsSignatureFilesDto> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber = null)
        {
            return _unitOfWork.BonusesRequestRepo.GetPreviousMasterRequestsSignatureFiles(materRequestCode, stepNumber).Select(p => new WfMasterRequestsSignatureFilesDto
            {
                FileName = p.FileName,
                FileType = p.FileType,
                MasterRequestSignatureCode = p.MasterRequestSignatureCode,
                MasterRequestSignatureFileCode = p.MasterRequestSignatureFileCode,
                StepNumber = p.MasterRequestsSignature.StepNumber
            }).ToList();
        }
        /// <summary>
        /// Gathers what a signer needs: request details, employee info, earlier signature files and
        /// the request type's comment rules. signId must be one of this request's signatures,
        /// because its StepNumber is read directly.
        /// </summary>
        public async Task<BonusRequestCustomDetailsSignDto> GetBonusRequestDetailsForSign(int signId, int requestId)
        {
            BonusRequestCustomDetailsSignDto reqtCustomDetails = new BonusRequestCustomDetailsSignDto();
            WfMasterRequestDto masterRequest = await GetDetailsNavigation(requestId);
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode ?? 0, ApplicationContext.AppConfiguration.CurrentLanguage);
            var employeeInfoDto = _mapper.Map<EmployeeInfoDto>(employeeInfo);
            var requestType = _unitOfWork.WfCommenRepo.GetRequestType(masterRequest.RequestTypeCode);
            var currentRequestSignature = masterRequest.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == signId);
            // The signer's own step number selects which earlier signature files are returned.
            var previousMasterRequestsSignatureFiles = GetPreviousMasterRequestsSignatureFiles(requestId, currentRequestSignature.StepNumber);
            reqtCustomDetails.RequestDetails = masterRequest;
            reqtCustomDetails.EmployeeInfo = employeeInfoDto;
            reqtCustomDetails.PreviousMasterRequestsSignatureFiles = previousMasterRequestsSignatureFiles;
            // These two flags tell the signing screen whether a comment is mandatory when refusing
            // or approving this request type.
            reqtCustomDetails.SignatureRefusedCommentMandatory = requestType.SignatureRefusedComentMandatory;
            reqtCustomDetails.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;


            return reqtCustomDetails;
        }

        /// <summary>
        /// Returns the workflow track configured for an employee and request type, and throws when
        /// no track maps to a DTO.
        /// </summary>
        public WfTrackDto GetEmployeeTrack(int employeeId, int requestTypeId)
        {
            var track = _unitOfWork.WfCommenRepo.GetEmployeeTrack(employeeId, requestTypeId);
            var trackDto = _mapper.Map<WfTrackDto>(track.Track);
            if (trackDto == null)
                throw new NotExistException(WorkflowCommonRes.MsgEmployeeTrackNotExist);
            return trackDto;
        }

        /// <summary>
        /// Deletes a request and returns the number of rows committed.
        /// </summary>
        public async Task<int> Remove(int id, int actionBy)
        {
            // Log data is set on the unit of work before any change, so the removal is recorded
            // with this service's log context.
            _unitOfWork.LogData = this.LogData;
            var entity = _unitOfWork.BonusesRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Only requests with MainType 0 own a bonus row to delete; others reuse the parent's
            // bonus details and only the master part is removed by the base.
            if (entity.MainType == 0)
            {
                _unitOfWork.BonusesRequestRepo.Remove(entity);
            }
            await base.Remove(entity, actionBy);
            var result = _unitOfWork.Commit();
            // Files are deleted only after a commit that changed rows, so a failed or empty commit
            // leaves the attachments in place.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;

        }
        /// <summary>
        /// Loads a request without its signatures and throws NotExistException when it is missing.
        /// </summary>
        private WfMasterRequestDto GetWithOutSigById(int id)
        {
            var masterRequest = _unitOfWork.BonusesRequestRepo.GetWithOutSigById(id);
            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var masterRequestModel = _mapper.Map<WfMasterRequestDto>(masterRequest);
            if (masterRequestModel != null && masterRequestModel.MainType > 0)
            {
                masterRequestModel.VehiclesRequestNavigations = masterRequestModel.ParentRequestNavigation.VehiclesRequestNavigations;
                masterRequestModel.ParentRequestNavigation = null;
            }
            return masterRequestModel;
        }

        /// <summary>
        /// Normal add path: the base builds the master entity and fills the mail recipient list,
        /// then the bonus row is staged and both are committed together.
        /// </summary>
        private int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var bonusesRequestEntity = base.Add(model, out lstMailAddresses);
            _unitOfWork.BonusesRequestRepo.Add(bonusesRequestEntity.BonusesRequestNavigations);
            var result = _unitOfWork.Commit();
            // The key generated by the commit is written back to the DTO, so the attachment and
            // mail steps after saving see the new request code.
            model.MasterRequestCode = bonusesRequestEntity.MasterRequestCode;
            return result;
        }

        /// <summary>
        /// Appraisal add path: maps the DTO straight to an entity and adds master and bonus rows
        /// without the base add, so no mail recipients are produced.
        /// </summary>
        private int Add(WfMasterRequestDto model)
        {
            var bonusesRequestEntity = _mapper.Map<WfMasterRequest>(model);
            _unitOfWork.MasterRequestRepo.Add(bonusesRequestEntity);
            _unitOfWork.BonusesRequestRepo.Add(bonusesRequestEntity.BonusesRequestNavigations);
            var result = _unitOfWork.Commit();
            model.MasterRequestCode = bonusesRequestEntity.MasterRequestCode;
            return result;
        }

        private int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var bonusesRequestEntity = base.Edit(model, out lstMailAddresses);
            // Points the bonus row at its master request before the edit; a null code becomes 0.
            bonusesRequestEntity.BonusesRequestNavigations.MasterRequestCode = model.MasterRequestCode ?? 0;
            _unitOfWork.BonusesRequestRepo.Edit(bonusesRequestEntity.BonusesRequestNavigations);
            var result = _unitOfWork.Commit();
            return result;
        }


        /// <summary>
        /// Validates and saves a bonus request, then stores its attachment and sends mail; any
        /// failure surfaces as CustomException.
        /// </summary>
        public async Task SaveBonusesRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            // Log data must be on the unit of work before the commits inside Add or Edit.
            _unitOfWork.LogData = this.LogData; 
            try
            {
                bool isFromAppraisalRequest = masterRequest.BonusesRequestNavigations.IsFromAppraisal;
                bool checkedBonusTypeValidation = true;
                // The bonus period always comes from RequestDate, which must have a value. For
                // example, a request dated in month 7 gets BonusMonth 7 and the year of that date,
                // overwriting whatever the caller sent.
                masterRequest.BonusesRequestNavigations.BonusMonth = (byte)masterRequest.RequestDate.Value.Month;
                masterRequest.BonusesRequestNavigations.BonusYear = (Int16)masterRequest.RequestDate.Value.Year;
                // Appraisal-generated bonuses skip every bonus-type rule.
                if(!isFromAppraisalRequest)
                {
                    checkedBonusTypeValidation = CheckBonusTypeValidation(masterRequest);
                }

                // CheckBonusTypeValidation either returns true or throws, so this branch runs
                // whenever validation did not throw.
                if (checkedBonusTypeValidation == true)
                {
                    // Captured before Add, because Add writes the new MasterRequestCode back into
                    // the DTO and would make every save look like an edit.
                    bool isEdit = masterRequest.MasterRequestCode.HasValue;
                    List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();

                    // Appraisal requests are always added as new, never edited, and leave the mail
                    // list empty.
                    if (isFromAppraisalRequest)
                    {
                        Add(masterRequest);
                    }
                    else
                    {
                        if (!masterRequest.MasterRequestCode.HasValue)
                            Add(masterRequest, out lstMailAddresses);
                        else
                            Edit(masterRequest, out lstMailAddresses);
                    }
                    await SaveAttachment(masterRequest);
                    // An edit is attributed to ModifiedBy, or to 0 when it is null; a new request
                    // is attributed to CreatedBy.
                    var actionBy = isEdit ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                    checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, (int)MasterRequestTypes.BusinessTrip);
                }
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is kept in the CustomException that
                // is thrown.
                throw new CustomException(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Throws when the employee has a penalty that blocks this bonus type. Each penalty
        /// category linked to the bonus type is checked through every penalty defined in that
        /// category.
        /// </summary>
        private void CheckHavePenalties(BonusTypeDto bonusType, int employeeId, DateTime fromDate)
        {
            foreach (var penaltyCategory in bonusType.BonusTypePenaltyNavigations.ToList())
            {
                foreach (var penalties in _unitOfWork.WfCommenRepo.GetPenaltiesList().Where(p =>
                         p.PenaltyCategoryCode == penaltyCategory.PenaltyCategoryCode).ToList())
                {
                    var penaltyCatogryName = _unitOfWork.WfCommenRepo.GetPenaltyCategories()
                        .FirstOrDefault(p => p.PenaltyCategoryCode == penaltyCategory.PenaltyCategoryCode)?.Name;

                    // Only the employee's most recent occurrence of each penalty code is
                    // considered.
                    var penaltie = _unitOfWork.WfCommenRepo.GetPenalties().Where(p => (int?)p.PenaltyCode == penalties.PenaltyCode
                    && p.EmployeeCode == employeeId).OrderByDescending(p => p.Date).FirstOrDefault();

                    // A category marked PreventFromBonus rejects the bonus whenever any such
                    // penalty exists, whatever its age.
                    if (penaltie != null && penaltyCategory.PreventFromBonus)
                    {
                        throw new CustomException(
                            string.Format(BonusesRequestRes.MsgBonusEmployeeHavePenalty,
                        penaltyCatogryName));
                    }

                    else if (penaltie != null && penaltyCategory.PreventFromBonus == false)
                    {
                        // Otherwise the penalty blocks bonuses for BonusAfterMonthsCount months
                        // after its date. For example, with a penalty on day 10 of a month and 3
                        // waiting months, a request dated in the second month afterwards is
                        // rejected. A null count means no waiting period.
                        if (penaltie.Date.Value.AddMonths(penaltyCategory.BonusAfterMonthsCount ?? 0) > fromDate)
                        {
                            throw new CustomException(
                                string.Format(BonusesRequestRes.MsgBonusEmployeeHavePenalty,
                            penaltyCatogryName));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the bonus type's rules in order and throws a CustomException at the first rule
        /// that fails; returns true only when every rule passes.
        /// </summary>
        private bool CheckBonusTypeValidation(WfMasterRequestDto model)
        {
            var bonusType = _unitOfWork.WfCommenRepo.GetBonusTypeByCode(model.BonusesRequestNavigations.BonusTypeCode);
            var bonusTypeDto = _mapper.Map<BonusTypeDto>(bonusType);
            // With a fixed amount of 500, a request for 400 is rejected. With CanBeLessOfThis and
            // a cap of 500, 400 passes and 600 is rejected.
            if (bonusTypeDto.Type == (int)BonusTypes.Fixed)
            {
                if (bonusTypeDto.Amount != model.BonusesRequestNavigations.BonusAmount)
                    throw new CustomException(string.Format(BonusesRequestRes.MsgBonusAmountFixed, bonusTypeDto.Amount));
            }
            else if (bonusTypeDto.Type == (int)BonusTypes.CanBeLessOfThis)
            {
                if (model.BonusesRequestNavigations.BonusAmount > bonusTypeDto.Amount)
                    throw new CustomException(string.Format(BonusesRequestRes.MsgBonusAmountMaxLimit, bonusTypeDto.Amount));
            }
            // All of the employee's requests are loaded once and shared by the duplicate check and
            // the count-limit check.
            var employeeRequests = _mapper.Map<List<WfMasterRequestDto>>(_unitOfWork.BonusesRequestRepo.GetEmployeeWfMasterRequest(model.EmployeeCode ?? 0));
            if (ValidateDuplicateRequest(model, employeeRequests))
                throw new CustomException(BonusesRequestRes.MsgEmployeeHaveOverlappedRequests);

            // The limit is reached at equality: with MaxRequestCount 2 and two counted requests, a
            // third is rejected. A null count type becomes 0, which applies no period filter.
            if (CheckMaxNumberBonusesRequest(model, employeeRequests, bonusTypeDto.MaxRequestCountType ?? default(int)) >= bonusTypeDto.MaxRequestCount)
                throw new CustomException(BonusesRequestRes.MsgBonusRequestCount);
            var employee = _unitOfWork.EmployeeRepo.GetById(model.EmployeeCode ?? 0);
            if (employee.HiringDate.HasValue)
            {
                // The day threshold comes from the bonus type entity. For example, an employee
                // hired 20 days ago cannot request a type that requires 30 days. Employees without
                // a hiring date skip this rule.
                if ((DateTime.Now - employee.HiringDate.GetValueOrDefault()).TotalDays < bonusType.DaysCountAfterHiring)
                    throw new CustomException(string.Format(BonusesRequestRes.MsgBonusTypeAfterDaysCountHiring, bonusTypeDto.DaysCountAfterHiring));
            }
            // Penalty checks run only when the bonus type has linked penalty categories.
            if (bonusTypeDto.BonusTypePenaltyNavigations.Count > 0)
                CheckHavePenalties(bonusTypeDto, model.EmployeeCode ?? 0, model.RequestDate.GetValueOrDefault());
            if (String.IsNullOrEmpty(model.FileName) && bonusTypeDto.AttachmentRequired)
                throw new CustomException(BonusesRequestRes.AttachmentRequired);
            return true;
        }

        /// <summary>
        /// Counts the employee's active bonus requests of the same request type and bonus type,
        /// within the configured period. Requests with MainType above zero, canceled ones and those
        /// with DepartmentApproval 2 are excluded, as is the request being edited.
        /// </summary>
        public int CheckMaxNumberBonusesRequest(WfMasterRequestDto model, List<WfMasterRequestDto> employeeRequests, int maxRequestCountType)
        {
            try
            {
                var beginDate = DtBeginDate(out var endDate, model.BonusesRequestNavigations.BonusMonth).Date;
                endDate = endDate.Date;
                var bonusesRequest = employeeRequests.Where(p => p.EmployeeCode == model.EmployeeCode)
                    .Where(p => p.MainType == 0 && p.Canceled != true && p.DepartmentApproval != 2)
                    .Where(p => model.MasterRequestCode != null ? p.MasterRequestCode != model.MasterRequestCode : true)
                                     .Where(p => p.RequestTypeCode == model.RequestTypeCode)
                                     .Where(p => p.BonusesRequestNavigations.BonusTypeCode == model.BonusesRequestNavigations.BonusTypeCode)
                                     .AsQueryable();
                // Month period: a transaction month built from BonusMonth by DtBeginDate, compared
                // on whole dates.
                if (maxRequestCountType == (int)MaxRequestCountType.Month)
                {
                    bonusesRequest = bonusesRequest.Where(p => p.RequestDate >= beginDate).Where(p => p.RequestDate <= endDate);
                }
                else if (maxRequestCountType == (int)MaxRequestCountType.Year)
                {
                    // Year period: requests whose RequestDate falls in the bonus year derived from
                    // the new request.
                    var year = model.BonusesRequestNavigations.BonusYear;
                    bonusesRequest = bonusesRequest.Where(p => p.RequestDate.Value.Year == year);
                }
                var bonusRequestsCount = bonusesRequest.Count();
                return bonusRequestsCount;
            }
            catch (Exception) { }
            return 0;
        }
        /// <summary>
        /// Returns the start of the transaction month for month srchPeriod in the current year and
        /// outputs its last day. The month starts on the configured WFStartPeriodTransaction day,
        /// reduced to the month's last day when the month is shorter.
        /// </summary>
        private DateTime DtBeginDate(out DateTime dtEndDate, int srchPeriod)
        {
            var startPeriodTransaction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));
            var currentDay = Convert.ToInt32(DateTime.Now.Day);
            DateTime dtBeginDate;
            // When today's day is before the start day, the window moves back a month. With a
            // start day of 25, period 3 and today the 10th, the window runs from day 25 of month 2
            // to day 24 of month 3. On the 28th it runs from day 25 of month 3 to day 24 of month
            // 4.
            if (startPeriodTransaction > currentDay)
            {
                DateTime dateTime = new DateTime(DateTime.Now.Year, srchPeriod, Math.Min(startPeriodTransaction, DateTime.DaysInMonth(DateTime.Now.Year, srchPeriod)));
                DateTime date = dateTime.AddMonths(-1);
                dtBeginDate = date;
                dtEndDate = date.AddMonths(1).AddDays(-1.0);
            }
            else
            {
                DateTime dateTime = new DateTime(DateTime.Now.Year, srchPeriod, Math.Min(startPeriodTransaction, DateTime.DaysInMonth(DateTime.Now.Year, srchPeriod)));
                dtBeginDate = dateTime;
                dtEndDate = dateTime.AddMonths(1).AddDays(-1.0);
            }
            return dtBeginDate;
        }
        /// <summary>
        /// A request counts as a duplicate when another active request of the same employee and
        /// request type has exactly the same RequestDate. The request being edited, canceled
        /// requests and those with DepartmentApproval 2 are ignored. The bonus type is not
        /// compared.
        /// </summary>
        private bool ValidateDuplicateRequest(WfMasterRequestDto model, List<WfMasterRequestDto> employeeRequests)
        {
            return employeeRequests.Where(p => p.EmployeeCode == model.EmployeeCode)
                                .Where(p => (model.MasterRequestCode.HasValue ? p.MasterRequestCode != model.MasterRequestCode : true) && p.RequestDate == model.RequestDate && p.RequestTypeCode == model.RequestTypeCode)
                                .Where(p => p.RequestDate == model.RequestDate)
                                .Where(p => p.Canceled != true)
                                .Where(p => p.DepartmentApproval != 2)
                                .Count() > 0;
        }
    }

   

    
}
