/*
 * Handles scholarship requests in the administrative workflow on top of MasterRequestsAppService,
 * turning repository entities into WfMasterRequestDto objects with AutoMapper. Every read throws
 * NotExistException when the repository returns nothing, and GetAll also reshapes each paged item.
 * Add and Edit first check the scholarship type against the employee's months since hiring and
 * contract type. They then read the duplicate-apply flag, let the base class build the master
 * request, stage the scholarship row, and commit once through the shared unit of work. Remove
 * stages the deletes and commits, and deletes attachment files only after a commit that affected
 * rows.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.AcademicSupport.Dto;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntitiesModel = DAL.Workflow.Models;
using Entities = DAL.Workflow.Entities;
using static SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests.SupportRequestTypes;
using Models.Workflow.AdministrativeRequests.Resource;
using SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests;
using DAL.Workflow.Entities;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Every public method reads or writes through the unit of work that is also handed to the base
    /// constructor, so work staged by base.Add, base.Edit or base.Remove is saved by the Commit
    /// calls made here.
    /// </summary>
    public class ScholarshipRequestAppService : MasterRequestsAppService, IScholarshipRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        public ScholarshipRequestAppService(IUnitOfWork unitOfWork,
                                    IMapper mapper
        ) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // The request type is overwritten with Scholarship before mapping, whatever the caller
            // sent, so the mapped search model always carries it; the caller's search object is
            // changed as well.
            search.SrchRequestType = (int)RequestTypes.Scholarship;
            RequestSearchModel _search = _mapper.Map<RequestSearchModel>(search);
            PagingResult<Entities.WfMasterRequest> data = _unitOfWork.ScholarshipRequestRepo.GetAll(_search);
            // When the repository result has a Count of zero, an empty result becomes an error, so
            // callers see "no matches" as a NotExistException rather than as an empty page.
            if (data.Count == 0) throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            PagingResult<WfMasterRequestDto> pagingResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(data);
            // Each item is adjusted in place after mapping; from the search object only SrchUserId
            // is used.
            UpdateSearchCancelRequestBusiness(search, pagingResult);
            return pagingResult;
        }

        /// <summary>
        /// Items with MainType above zero take their scholarship details from the parent request.
        /// Every other item gets approval, cancel-tracking and edit flags, at a cost of two
        /// repository calls per item.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    // Rows with MainType above zero read ScholarshipRequest through
                    // ParentRequestNavigation, so that navigation has to be loaded on those rows.
                    if (p.MainType > 0)
                    {
                        p.ScholarshipRequest = p.ParentRequestNavigation.ScholarshipRequest;
                        // The parent reference is dropped once its scholarship details are copied,
                        // so the item keeps only the copied details.
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // A signature counts as a decision only when Approved equals Approved or
                        // NotApproved; a null MasterRequestCode is looked up as 0.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (int)ApprovedTypes.Approved || s.Approved == (int)ApprovedTypes.NotApproved);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());

                        // IsEdit is only ever set to true here; for other users it keeps whatever
                        // value the mapping gave it.
                        if (p.CreatedBy == search.SrchUserId)
                            p.IsEdit = true;
                    }
                });
            }
        }
        /// <summary>
        /// Maps the request, then looks up the employee's position, section and department by code.
        /// Each name comes from ArabicName when the current language is Arabic, otherwise from
        /// Name. A lookup that returns null leaves that name null through the ?. operator.
        /// </summary>
        public WfMasterRequestDto GetDetails(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.ScholarshipRequestRepo.GetDetails(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            // General Data
            Entities.Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(data.EmployeeCodeNavigation.PositionCode);
            Entities.Section section = _unitOfWork.WfCommenRepo.GetSection(data.EmployeeCodeNavigation.SectionCode);
            Entities.Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(data.EmployeeCodeNavigation.DepartmentCode);

            result.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name;
            result.SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name;
            result.DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name;

            return result;
        }
        /// <summary>
        /// Unlike GetAll, no reshaping of rows that have a parent is done on this result.
        /// </summary>
        public WfMasterRequestDto GetById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.ScholarshipRequestRepo.GetById(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            return result;
        }

        /// <summary>
        /// Same shape as GetById but backed by the repository's GetWithOutSigById query.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.ScholarshipRequestRepo.GetWithOutSigById(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            return result;
        }
        /// <summary>
        /// Add Master Request With All Details
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            // Validation runs before anything is staged, so a failing rule throws CustomException
            // carrying the message set by CheckScholarshipTypeValidation.
            string errorMessage = string.Empty;
            if (!CheckScholarshipTypeValidation(model, ref errorMessage))
                throw new CustomException(errorMessage);
            
            //---get configuration AcademicScholarshipReqIsApplyDuplicate value
            model.IsApplyDuplicate = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AcademicScholarshipReqIsApplyDuplicate)));
            // Main
            Entities.WfMasterRequest data = base.Add(model, out lstMailAddresses, false);
            // base.Add returns the master entity; only its ScholarshipRequest child is staged
            // here, and the Commit below saves both.
            _unitOfWork.ScholarshipRequestRepo.Add(data.ScholarshipRequest);
            // The count returned by Commit is what Add returns.
            int result = _unitOfWork.Commit();

            // The code of the saved master request is copied back onto the model after the commit,
            // so the email below is built from a model that carries it.
            model.MasterRequestCode = data.MasterRequestCode;

            // Mail goes only after the commit, to the recipients that base.Add returned in
            // lstMailAddresses, with the employee who created the request as the actor.
            checkAndSendEmail(model, lstMailAddresses, model.CreatedBy, (int)AcademicSupportRequestActionToViewMessage.EmailArreviateStage);

            return result;
        }

        /// <summary>
        /// Stops at the first failing rule, setting errorMessage and returning false. The hiring
        /// check is skipped when the employee has no hiring date, but the contract check always
        /// runs. Both lookups are used without null checks, so the type code and employee code must
        /// exist.
        /// </summary>
        private bool CheckScholarshipTypeValidation(WfMasterRequestDto model, ref string errorMessage)
        {
            var scholarshipType = _unitOfWork.ScholarshipTypeRepo.GetById(model.ScholarshipRequest.ScholarshipTypeCode);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(model.EmployeeCode.GetValueOrDefault());
            #region Check Hiring Date
            if (currentEmployee.HiringDate.HasValue)
            {
                DateTime hiringDate = currentEmployee.HiringDate.GetValueOrDefault();
                DateTime now = DateTime.Now;
                // Counts calendar months and ignores the day. For example, a hire in November and
                // a check in February of the next year give (1 × 12) + 2 − 11 = 3.
                int months = (now.Year - hiringDate.Year) * 12 + now.Month - hiringDate.Month;
                // HiringFromMonths is the minimum months of service for this scholarship type; the
                // formatted message includes that number.
                if (months < scholarshipType.HiringFromMonths)
                {
                    errorMessage = string.Format(AdministrativeRequestsRes.MsgScholarshipTypeAfterMonthsCountHiring, scholarshipType.HiringFromMonths);
                    return false;
                }
            }
            #endregion
            #region Check Contract
            // The employee's contract code must be one of the contract codes linked to the
            // scholarship type; ContractCode.Value is read, so a null contract code throws here.
            if (!scholarshipType.ScholarshipTypeContractNavigation.Select(x => x.ContractCode).ToList().Contains((int)currentEmployee.ContractCode.Value))
            {
                errorMessage = AdministrativeRequestsRes.MsgScholarshipTypeContractNothaveEmployeeContract;
                return false;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Edit Master Request With All Details And Update Next Signature If Exist
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            //---get configuration AcademicScholarshipReqIsApplyDuplicate value
            model.IsApplyDuplicate = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AcademicScholarshipReqIsApplyDuplicate)));
            // Here the configuration flag is read before validation, the reverse of Add; both
            // finish before base.Edit stages anything.
            string errorMessage = string.Empty;
            if (!CheckScholarshipTypeValidation(model, ref errorMessage))
                throw new CustomException(errorMessage);

            // Main
            Entities.WfMasterRequest data = base.Edit(model, out lstMailAddresses, false);
            // The scholarship row is tied to the master request code taken from the model; a null
            // code becomes 0.
            data.ScholarshipRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.ScholarshipRequestRepo.Edit(data.ScholarshipRequest);
            // A single commit saves the master changes from base.Edit together with the
            // scholarship row; Edit sends no mail.
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// Delete Master Request and all its data
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> Remove(int id, int actionBy)
        {
            // The base class's LogData is copied onto the unit of work before any change is
            // staged.
            _unitOfWork.LogData = LogData;
            Entities.WfMasterRequest entity = _unitOfWork.ScholarshipRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // The scholarship repository delete is staged only for rows with MainType 0; rows with
            // a parent go only through base.Remove.
            if (entity.MainType == 0)
                _unitOfWork.ScholarshipRequestRepo.Remove(entity);

            await base.Remove(entity, actionBy);
            int result = _unitOfWork.Commit();
            // Attachment files are deleted only when the commit reports affected rows, so a commit
            // of zero leaves the files on disk.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
    }
}
