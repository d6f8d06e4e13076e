/*
 * Serves workflow requests that carry time-sheet detail lines, on top of the master-request base
 * class. Add and Edit first check each detail line against its monthly-effect-type limits: a
 * request count per month, per year or overall, and a minimum number of days since hiring. Only
 * then do they let the base class build the master entity, stage the detail lines, commit once and
 * send notification mail. Reads map repository entities to DTOs through AutoMapper, and search
 * results are post-processed per item. Remove commits before deleting attachment files.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.FinancialRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.FinancialRequests.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    public class TimeSheetRequestDetailAppService : MasterRequestsAppService, ITimeSheetRequestDetailAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// The unit of work and mapper instances are also handed to the base class, so changes
        /// staged here and by the base methods go through the same Commit.
        /// </summary>
        public TimeSheetRequestDetailAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Overwrites whatever request type the caller set, so this search is pinned to one
            // type; the caller's search object is changed in place.
            search.SrchRequestType = 55;
            RequestSearchModel model = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.TimeSheetRequestDetailRepo.GetAll(model);
            PagingResult<WfMasterRequestDto> dataResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);
            UpdateSearchCancelRequestBusiness(search, dataResult);
            // An empty result raises NotExistException instead of returning an empty page, so
            // callers must treat the exception as "no matches".
            if (result.Count <= 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            return dataResult;
        }

        /// <summary>
        /// Items with MainType above zero take their detail lines from the parent request, and the
        /// parent navigation is then cleared from the DTO. Each other item costs two repository
        /// queries, one for signatures and one for cancel tracking.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        p.TimeSheetRequestDetail = p.ParentRequestNavigation.TimeSheetRequestDetail;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // True when any signature has Approved equal to 1 or 2.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == 1 || s.Approved == 2);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());

                        // The HasValue test stops a missing user id, read as 0 by
                        // GetValueOrDefault, from matching a CreatedBy of 0.
                        if (p.CreatedBy == search.SrchUserId.GetValueOrDefault() && search.SrchUserId.HasValue)
                            p.IsEdit = true;
                    }

                });
            }
        }

        public WfMasterRequestDto GetDetails(int id)
        {
            WfMasterRequest entity = _unitOfWork.TimeSheetRequestDetailRepo.GetDetails(id);

            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            WfMasterRequestDto wfMasterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);

            // Relies on the employee navigation being loaded with the entity; its codes drive
            // three separate lookups.
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(entity.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(entity.EmployeeCodeNavigation.SectionCode);
            var Department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(entity.EmployeeCodeNavigation.DepartmentCode);

            // Picks the Arabic name under the Arabic language setting and the default name
            // otherwise; a missing lookup leaves the name null through the null-conditional
            // operator.
            wfMasterRequestDto.PositionName = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.Arabic ? position?.ArabicName : position?.Name;
            wfMasterRequestDto.SectionName = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.Arabic ? section?.ArabicName : section?.Name;
            wfMasterRequestDto.DepartmentName = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.Arabic ? Department?.ArabicName : Department?.Name;

            return wfMasterRequestDto;
        }
        public WfMasterRequestDto GetById(int id)
        {
            WfMasterRequest entity = _unitOfWork.TimeSheetRequestDetailRepo.GetById(id);
            if (entity != null)
                return _mapper.Map<WfMasterRequestDto>(entity);
            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }
        /// <summary>
        /// Differs from GetById only in the repository query used; a missing row throws the same
        /// exception.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            WfMasterRequest entity = _unitOfWork.TimeSheetRequestDetailRepo.GetWithOutSigById(id);
            if (entity != null)
                return _mapper.Map<WfMasterRequestDto>(entity);
            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }
        public int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            string errorMessage = string.Empty;
            // Validation runs before anything is staged, so a rejected request leaves the unit of
            // work untouched.
            if (!CheckMonthlyEffectTypeValidation(model, ref errorMessage))
            {
                throw new CustomException(errorMessage);
            }

            var entity = base.Add(model, out lstMailAddresses, false);
            int actionBy = model.CreatedBy;
            _unitOfWork.TimeSheetRequestDetailRepo.Add(entity.TimeSheetRequestDetail);

            // The returned count is the number of rows the single commit changed.
            var count = _unitOfWork.Commit();
            // The generated code is only known after the commit, and it is copied back so the mail
            // step can refer to the saved request.
            model.MasterRequestCode = entity.MasterRequestCode;

            checkAndSendEmail(model, lstMailAddresses, actionBy, 1);
            return count;
        }

        private bool CheckMonthlyEffectTypeValidation(WfMasterRequestDto model, ref string errorMessage)
        {
            var monthlyEffectTypes = _unitOfWork.TimeSheetRequestDetailRepo.GetAllMonthlyEffectType();
            Employee employee = _unitOfWork.EmployeeRepo.GetById(model.EmployeeCode.GetValueOrDefault());
            DateTime endDate;
            // A null RequestDate becomes DateTime.MinValue, so the period for January is used.
            DateTime dtBeginDate = _unitOfWork.WfCommenRepo.DtBeginDate(out endDate, model.RequestDate.GetValueOrDefault().Month);


            var beginDate = dtBeginDate.Date;
            endDate = endDate.Date;


            var timeSheetRequest = _unitOfWork.TimeSheetRequestDetailRepo.GetEmployeeWfMasterRequest(model.EmployeeCode.GetValueOrDefault());
            // Counts only main requests (MainType 0) that are not canceled, do not have
            // DepartmentApproval 2 and share the new request's type. When editing, the request's
            // own code is excluded so it does not count against itself.
            timeSheetRequest = timeSheetRequest.Where(p => p.MainType == 0 && p.Canceled != true && p.DepartmentApproval != 2)
                                                    .Where(p => model.MasterRequestCode == null || !(p.MasterRequestCode == model.MasterRequestCode))
                                                    .Where(p => p.RequestTypeCode == model.RequestTypeCode).ToList();
            var allTimeSheetRequests = timeSheetRequest;



            // Each detail line is checked against the full prior-request list for its own effect
            // type; on the first failing line the method returns with its message.
            foreach (var timeSheetReques in model.TimeSheetRequestDetail)
            {
                var monthEffect = monthlyEffectTypes.FirstOrDefault(x => x.MonthlyEffectTypeCode == timeSheetReques.MonthlyEffectTypeCode);
                // Filters the full history, so the count check for this effect type sees every
                // request carrying this effect type.
                timeSheetRequest = allTimeSheetRequests.Where(x => x.TimeSheetRequestDetail.Any(a => a.MonthlyEffectTypeCode == timeSheetReques.MonthlyEffectTypeCode)).ToList();
                if (timeSheetRequest != null && timeSheetRequest.Count > 0)
                {
                    // Month limits the count to the period from DtBeginDate and Year limits it to
                    // the request's calendar year. Any other value keeps the whole history.
                    if (monthEffect.MaxRequestCountType == (int)MaxRequestCountType.Month)
                    {
                        timeSheetRequest = timeSheetRequest.Where(p => p.RequestDate.Date >= beginDate.Date).Where(p => p.RequestDate.Date <= endDate.Date).ToList();
                    }
                    else if (monthEffect.MaxRequestCountType == (int)MaxRequestCountType.Year)
                    {
                        var current_year = model.RequestDate.GetValueOrDefault().Year;
                        timeSheetRequest = timeSheetRequest.Where(p => p.RequestDate.Year == current_year).ToList();
                    }

                    // With MaxRequestCount 2 and two matching prior requests, 2 >= 2 rejects the
                    // new one; with one prior request it passes. The limit therefore includes the
                    // request being made.
                    if (timeSheetRequest != null && timeSheetRequest.Count > 0 && timeSheetRequest.Count() >= monthEffect.MaxRequestCount)
                    {
                        errorMessage = FinancialRequestsRes.MsgMonthlyEffectRequestCount;
                        return false;
                    }
                }

                // Measured from hiring to the current clock, not to the request date. For example,
                // hired 20 days ago with DaysCountAfterHiring 30 gives 20 < 30, which is rejected
                // with the day count in the message.
                if (employee.HiringDate.HasValue)
                {
                    var hiringDate = employee.HiringDate.GetValueOrDefault();
                    var differnceDate = DateTime.Now - hiringDate;
                    if ((differnceDate).TotalDays < monthEffect.DaysCountAfterHiring)
                    {
                        errorMessage = String.Format(FinancialRequestsRes.MsgMonthlyEffectTypeAfterDaysCountHiring, monthEffect.DaysCountAfterHiring);
                        return false;
                    }
                }
            }

            return true;
        }
        public int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            // Each detail line is stamped with the request's code before validation and the base
            // edit; a null code becomes 0.
            model.TimeSheetRequestDetail.ForEach(x => x.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault());

            string errorMessage = string.Empty;
            if (!CheckMonthlyEffectTypeValidation(model, ref errorMessage))
                throw new CustomException(errorMessage);

            // Validation has already passed at this point, so the base edit and the detail edit
            // are staged together and committed once.
            var entity = base.Edit(model, out lstMailAddresses, false);

            _unitOfWork.TimeSheetRequestDetailRepo.Edit(entity.TimeSheetRequestDetail);
            var count = _unitOfWork.Commit();

            // The modifying user, not the creator, is passed as the actor for the mail step.
            checkAndSendEmail(model, lstMailAddresses, model.ModifiedBy.GetValueOrDefault(), 1);
            return count;
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            // The inherited log data is handed to the unit of work before any removal is staged,
            // so the commit below can use it.
            _unitOfWork.LogData = LogData;
            WfMasterRequest entity = _unitOfWork.TimeSheetRequestDetailRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Detail rows are removed explicitly only for main requests; other types are left to
            // the base removal.
            if (entity.MainType == 0)
            {
                _unitOfWork.TimeSheetRequestDetailRepo.Remove(entity);
            }
            await base.Remove(entity, actionBy);
            var result = _unitOfWork.Commit();
            // Attachment files are deleted only after a commit that changed rows, so a failed or
            // empty commit keeps the files. The list files are removed before the main attachment.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
    }
}
