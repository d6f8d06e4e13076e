/*
 * Application service for social care financial requests, built on the shared master request
 * service. Saving runs the duplicate and overlap checks first, then the grade-based balance and
 * instalment checks, then adds or edits the master request with its social care detail through the
 * shared unit of work, and finally stores attachments and sends notification mail. Reads go
 * through the social care repository viewed as the common master request repository. Cancel
 * requests are then reshaped so they carry their parent's social care detail. A preview method
 * repeats the balance arithmetic without throwing.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.FinancialRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.FinancialRequests.Resource;
using Models.Workflow.Models;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    public class SocialCareRequestAppService : MasterRequestsAppService, ISocialCareRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The same unit of work and mapper go to the base service and are kept here, so base
        /// operations and the social care repository calls share one unit of work and one Commit.
        /// </summary>
        public SocialCareRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        #region *- apply methods -*

        /// <summary>
        /// The base builds the master entity and collects mail recipients. Its social care detail
        /// is then added and everything is written in a single Commit. The master request code is
        /// copied back onto the model afterwards, so the attachment and mail steps that receive
        /// this model see it. Returns the Commit result.
        /// </summary>
        private int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var entity = base.Add(model, out lstMailAddresses, false);
            _unitOfWork.SocialCareRequestRepo.Add(entity.SocialCareRequestNavigations);
            var result = _unitOfWork.Commit();
            model.MasterRequestCode = entity.MasterRequestCode;
            return result;
        }

        private int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var entity = base.Edit(model, out lstMailAddresses, false);
            // Ties the detail row to the request being edited by copying the code from the model,
            // defaulting to 0 when it is null, before the detail is marked for update.
            entity.SocialCareRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.SocialCareRequestRepo.Edit(entity.SocialCareRequestNavigations);
            var result = _unitOfWork.Commit();
            return result;
        }

        /// <summary>
        /// Both queries pass the request's own code along with the employee, so the same rule
        /// serves new requests and edits. Each check throws at the first positive count.
        /// </summary>
        private void CheckDuplicateRequestByType(WfMasterRequestDto model)
        {
            // Counts requests of the same social care type for this employee in the calendar year
            // of the start booking date.
            int duplicateCount =
                _unitOfWork.SocialCareRequestRepo.ValidateDuplicateRequestByType(model.MasterRequestCode,
                    model.EmployeeCode.GetValueOrDefault(),
                    model.SocialCareRequestNavigations.SocialCareTypeCode,
                    model.SocialCareRequestNavigations.StartBookingDate.Year);

            if (duplicateCount > 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgEmployeeHavePendingRequestsBySameType);
            }

            // Counts requests of the same type whose booking dates overlap the start and end dates
            // given here.
            int overlapCount =
                _unitOfWork.SocialCareRequestRepo.ValidateDuplicateRequestInBookingDate(model.MasterRequestCode,
                    model.EmployeeCode.GetValueOrDefault(),
                    model.SocialCareRequestNavigations.StartBookingDate,
                    model.SocialCareRequestNavigations.EndBookingDate,
                    model.SocialCareRequestNavigations.SocialCareTypeCode);

            if (overlapCount > 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequestsInSameBookingDate);
            }
        }
        #endregion

        #region *- Get methods -*
        public async Task<PagingResult<WfMasterRequestDto>> GetAll(RequestSearchDto search)
        {
            // The request type is forced onto the search, whatever the caller sent, so only social
            // care requests are listed.
            search.SrchRequestType = (int)RequestType.SocialCareRequest;
            var searchModel = _mapper.Map<RequestSearchModel>(search);
            var result = (_unitOfWork.SocialCareRequestRepo as IMasterRequestCommonRepo).GetAll(searchModel);
            // An empty page is treated as an error, not as an empty result.
            if (result.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var resultMapped = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);
            UpdateSearchCancelRequestBusiness(search, resultMapped);
            return resultMapped;
        }

        public async Task<WfMasterRequestDto> GetById(int id)
        {
            // Attachments are loaded only when the mapped request has files. Cancel requests are
            // reshaped before returning.
            var entity = (_unitOfWork.SocialCareRequestRepo as IMasterRequestCommonRepo).GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            WfMasterRequestDto masterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);
            if (masterRequestDto.WfMasterRequestsFiles != null && masterRequestDto.WfMasterRequestsFiles.Count > 0)
            {
                await GetAttachmentListFiles(masterRequestDto);
            }
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }
        public async Task<WfMasterRequestDto> GetDetails(int id)
        {
            var entity = (_unitOfWork.SocialCareRequestRepo as IMasterRequestCommonRepo).GetDetails(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            WfMasterRequestDto masterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);
            // Signatures without a user type are looked up as type 0. All names are then fetched
            // in one query and matched per signature.
            List<int> ids = masterRequestDto.WfMasterRequestsSignatures.Select(p => p.UserTypeCode ?? 0).ToList();
            List<UserType> types = _unitOfWork.SecurityUserRepo.GetUserTypesByIdsList(ids);
            foreach (var item in masterRequestDto.WfMasterRequestsSignatures)
            {
                // Picks the Arabic name when the current language is Arabic and the plain name
                // otherwise. Null when no type matches.
                item.UserTypeName = types.Where(p => p.UserTypeCode == item.UserTypeCode).Select(p => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.ArabicName : p.Name).FirstOrDefault();
            }
            if (entity != null)
            {
                masterRequestDto.MasterRequestsSignatureFiles = GetMasterRequestsSignatureFiles(id);
                var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(entity.EmployeeCode ?? 0, ApplicationContext.AppConfiguration.CurrentLanguage);
                var empMapped = _mapper.Map<EmployeeInfoDto>(employeeInfo);
                masterRequestDto.EmployeeInfo = empMapped;
            }
            if (masterRequestDto.WfMasterRequestsFiles.Count() != 0)
            {
                await GetAttachmentListFiles(masterRequestDto);
            }
            UpdateCancelRequestBusiness(masterRequestDto);
            // Fills the yearly total for the same employee and type in the year of the start
            // booking date. It runs after UpdateCancelRequestBusiness, so for a cancel request it
            // uses the parent's detail.
            masterRequestDto.SocialCareRequestNavigations.ToalCostInYear = _unitOfWork.SocialCareRequestRepo.GetRequestSumCostForEmployee(masterRequestDto.EmployeeCode.GetValueOrDefault(), 
                masterRequestDto.MasterRequestCode, 
                masterRequestDto.SocialCareRequestNavigations.SocialCareTypeCode,
                masterRequestDto.SocialCareRequestNavigations.StartBookingDate.Year);

            return masterRequestDto;
        }
        #endregion

        #region *- Remove method -*
        public async Task<int> Remove(int id, int actionBy)
        {
            // The log data is handed to the unit of work before any change, so the writes below
            // run with it set.
            _unitOfWork.LogData = LogData;
            WfMasterRequest entity = (_unitOfWork.SocialCareRequestRepo as IMasterRequestCommonRepo).GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            try
            {
                // Only a main request is deleted through the repository. Cancel requests skip this
                // step, and both kinds go through the base removal.
                if (entity.MainType == 0) // main request not cancel request
                {
                    (_unitOfWork.SocialCareRequestRepo as IMasterRequestCommonRepo).Remove(entity);
                }

                await base.Remove(entity, actionBy);

                int result = _unitOfWork.Commit();

                // Files are removed only after Commit reports affected rows, so stored attachments
                // stay if nothing was written.
                if (result > 0)
                {
                    await RemoveAttachmentListFiles(entity);
                    await RemoveAttachment(entity);
                }
                return result;
            }
            catch (Exception)
            {
                // Any failure, including one from the file removal, reaches the caller as a
                // general-error NotExistException.
                throw new NotExistException(ValidationMessageRes.MsgGeneralError);
            }

        }
        #endregion
        #region *- Save services Request methods -*
        /// <summary>
        /// An id of 0 or less means a new request, and anything greater means an edit. The same id
        /// also picks ModifiedBy or CreatedBy as the acting user for mail.
        /// </summary>
        public async Task SaveSocialCareRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;
            // The order matters: both validation steps run before Add or Edit, so a rejected
            // request commits nothing. Validation also writes the grade limits onto the model that
            // Add and Edit save.
            try
            {
                CheckDuplicateRequestByType(masterRequest);
                CheckRequestValidationAndSetDataFromType(masterRequest);
                masterRequest.IsApplyDuplicate = true;
                List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();

                if (id <= 0)
                {
                    Add(masterRequest, out lstMailAddresses);
                }
                else
                {
                    Edit(masterRequest, out lstMailAddresses);
                }
                await SaveAttachmentListFiles(masterRequest);

                var actionBy = id > 0 ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, 1, null);

            }
            catch (Exception ex)
            {
                throw new CustomException(ex.Message.ToString());
            }

        }

        /// <summary>
        /// Finds the employee's grade and selects the type's detail row for that grade. The yearly
        /// sum of this employee's requests of the type is then compared with that row's due value.
        /// </summary>
        public void CheckRequestValidationAndSetDataFromType(WfMasterRequestDto masterRequest)
        {
            byte? employeeLevel = _unitOfWork.EmployeeRepo.GetEmployeeLevelCode(masterRequest.EmployeeCode.GetValueOrDefault());

            SocialCareTypeDetials socialCareTypeDetial = _unitOfWork.SocialCareTypeRepo.GetById(masterRequest.SocialCareRequestNavigations.SocialCareTypeCode).SocialCareTypeDetialsNavigation
                              .Where(p => p.LevelCode == employeeLevel).FirstOrDefault();

            double computedTotalCost = socialCareTypeDetial.DueValue;

            double totalCostCompleted = _unitOfWork.SocialCareRequestRepo.GetRequestSumCostForEmployee(masterRequest.EmployeeCode.GetValueOrDefault(), 
                masterRequest.MasterRequestCode, 
                masterRequest.SocialCareRequestNavigations.SocialCareTypeCode, 
                masterRequest.SocialCareRequestNavigations.StartBookingDate.Year);

            // Remaining balance is due value minus the amount already taken. For example, 5000 due
            // with 3000 used leaves 2000 and passes, while 5000 used leaves 0 and is rejected. A
            // due value of 0 keeps remainVal at 0, so it is rejected too.
            double? remainVal = 0;
            if (computedTotalCost > 0)
                remainVal = computedTotalCost - totalCostCompleted;

            // The requested instalment count may equal the grade's maximum but not exceed it.
            if (masterRequest.SocialCareRequestNavigations.LoanInstallments > socialCareTypeDetial.MaxInstallmentsCount)
            {
                throw new CustomException(FinancialRequestsRes.MsgLoanInstallmentsMustLessThanSocialCareTypeInstallments);
            }

            if (remainVal == 0 || remainVal < 0)
            {
                throw new CustomException(FinancialRequestsRes.MsgRemainingBalanceNotValid);
            }

            //set data to DB
            masterRequest.SocialCareRequestNavigations.MaxInstallmentsCount = socialCareTypeDetial.MaxInstallmentsCount;
            masterRequest.SocialCareRequestNavigations.DueValue = socialCareTypeDetial.DueValue;
            masterRequest.SocialCareRequestNavigations.EmployeePercentage = socialCareTypeDetial.EmployeePercentage;

        }


        /// <summary>
        /// Same lookup and cancel reshaping as GetById, but through the repository query named
        /// without signatures, and with no attachment loading.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var entity = (_unitOfWork.SocialCareRequestRepo as IMasterRequestCommonRepo).GetWithOutSigById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }

        /// <summary>
        /// A MainType above 0 marks a cancel request, which has no social care detail of its own.
        /// It takes its parent's detail. That detail's link back to its master request is cleared
        /// and the parent navigation is dropped, so the returned request does not point back to the
        /// parent.
        /// </summary>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.ParentRequestNavigation.SocialCareRequestNavigations.MasterRequestCodeNavigation = null;
                masterRequestDto.SocialCareRequestNavigations = masterRequestDto.ParentRequestNavigation.SocialCareRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        /// <summary>
        /// Applies the same cancel reshaping to each item of a search page. For main requests it
        /// also sets per-item flags, costing two repository queries per item.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        p.ParentRequestNavigation.SocialCareRequestNavigations.MasterRequestCodeNavigation = null;
                        p.SocialCareRequestNavigations = p.ParentRequestNavigation.SocialCareRequestNavigations;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // HaveAnyApproval is true when any signature has Approved equal to 1 or 2.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault())
                           .Any(s => s.Approved == 1 || s.Approved == 2);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                        // IsEdit is only ever set to true here, when the searching user created
                        // the request. Otherwise it keeps its mapped value.
                        if (p.CreatedBy == search.SrchUserId)
                        {
                            p.IsEdit = true;
                        }
                    }
                });
            }
        }
        #endregion



        /// <summary>
        /// This works out the same figures as the save validation but does not throw, so the caller
        /// can show the remaining balance before submitting. When no row matches the grade, the
        /// due value and instalment count are taken as zero.
        /// </summary>
        public SocialCareEmpCheckDataDto GetEmpDataBySocialCareTypeCode(int employeeCode, int socialCareTypeCode, 
            int? masterRequestCode, int year)
        {
            byte? levelCode = _unitOfWork.EmployeeRepo.GetEmployeeLevelCode(employeeCode);

            // Same grade lookup as the save validation, but a missing row falls back to zero
            // values below instead of failing.
            SocialCareTypeDetials socialCareTypeDetial = _unitOfWork.SocialCareTypeRepo.GetById(socialCareTypeCode).SocialCareTypeDetialsNavigation
                              .Where(p => p.LevelCode == levelCode).FirstOrDefault();

            double computedTotalCost = socialCareTypeDetial?.DueValue ?? 0;
            int maxInstallmentsCount = socialCareTypeDetial?.MaxInstallmentsCount ?? 0;

            double totalCostCompleted = _unitOfWork.SocialCareRequestRepo.GetRequestSumCostForEmployee(employeeCode,
                masterRequestCode, socialCareTypeCode, year);

            // With no due value, the remaining balance is reported as 0 rather than a negative
            // figure. For example, 0 due with 1200 already used gives 0, not -1200.
            double? remainVal = 0;
            if (computedTotalCost > 0)
                remainVal = computedTotalCost - totalCostCompleted;
            
            return new SocialCareEmpCheckDataDto
            {
                LevelDueValue = computedTotalCost,
                MaxInstallmentsCount = maxInstallmentsCount,
                RemainingBalance = remainVal,
                TotalCost = totalCostCompleted
            };
        }

    }
}
