/*
 * Handles target requests in the administrative workflow on top of MasterRequestsAppService, with
 * the same read pattern as the other request services. Unlike those services, GetAll keeps the
 * caller's request type as sent. All single-item reads pass through UpdateCancelRequestBusiness,
 * which swaps in target details from the parent request for rows that have one. Edit changes
 * course once any signature is done: it updates only the target rows and sends no mail.
 * UpdateTargetRequest updates the target rows and, while nothing is signed yet, mails the
 * employee. The service also lists achievement statuses and an employee's measure category codes.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.AcademicSupport.Dto;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AdministrativeRequests.Resource;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Entities = DAL.Workflow.Entities;
using DAL.Workflow.Models;
using SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests;
using DAL.Workflow.Entities;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class TargetRequestAppService : MasterRequestsAppService, ITargetRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public TargetRequestAppService(IUnitOfWork unitOfWork,
                                    IMapper mapper
        ) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        /// <summary>
        /// The search is mapped exactly as the caller sent it; no request type is forced here.
        /// </summary>
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            RequestSearchModel _search = _mapper.Map<RequestSearchModel>(search);
            PagingResult<Entities.WfMasterRequest> data = _unitOfWork.TargetRequestRepo.GetAll(_search);
            // A Count of zero is reported as NotExistException rather than as an empty page.
            if (data.Count == 0) throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            PagingResult<WfMasterRequestDto> pagingResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(data);
            UpdateSearchCancelRequestBusiness(search, pagingResult);
            return pagingResult;
        }

        /// <summary>
        /// Rows with a parent take the parent's target details. Main rows get TrackCanceledExist
        /// and, for their creator, IsEdit; unlike the scholarship and vehicle services,
        /// HaveAnyApproval is not filled.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        // Requires ParentRequestNavigation to be loaded on rows whose MainType is
                        // above zero.
                        p.TargetRequestNavigations = p.ParentRequestNavigation.TargetRequestNavigations;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                        if (p.CreatedBy == search.SrchUserId)
                            p.IsEdit = true;
                    }
                });
            }
        }

        /// <summary>
        /// The position, section and department lookups use the entity's EmployeeCodeNavigation, so
        /// that navigation must be loaded. Each name is chosen by the current language, and a
        /// missing lookup leaves it null.
        /// </summary>
        public WfMasterRequestDto GetDetails(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.TargetRequestRepo.GetDetails(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // General Data
            Entities.Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(data.EmployeeCodeNavigation.PositionCode);
            Entities.Section section = _unitOfWork.WfCommenRepo.GetSection(data.EmployeeCodeNavigation.SectionCode);
            Entities.Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(data.EmployeeCodeNavigation.DepartmentCode);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            result.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name;
            result.SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name;
            result.DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name;

            // Rows with a parent get their target details replaced here, the same way GetAll does
            // it per item.
            UpdateCancelRequestBusiness(result);
            return result;
        }

        public WfMasterRequestDto GetById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.TargetRequestRepo.GetById(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            UpdateCancelRequestBusiness(result);
            return result;
        }


        /// <summary>
        /// Shared by GetDetails, GetById and GetWithOutSigById. A null DTO is ignored, but a DTO
        /// with MainType above zero must carry ParentRequestNavigation.
        /// </summary>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.TargetRequestNavigations = masterRequestDto.ParentRequestNavigation.TargetRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }


        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.TargetRequestRepo.GetWithOutSigById(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            UpdateCancelRequestBusiness(result);
            return result;
        }
        /// <summary>
        /// Add Master Request With All Details
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Add(WfMasterRequestDto model)
        {
            // Main
            Entities.WfMasterRequest data = base.Add(model, out List<EmployeeDto> lstMailAddresses, false);
            // Here the whole master entity goes to TargetRequestRepo.Add, not only a child object.
            _unitOfWork.TargetRequestRepo.Add(data);
            int result = _unitOfWork.Commit();

            // Copied after the commit so the email is built with the stored request's code.
            model.MasterRequestCode = data.MasterRequestCode;

            checkAndSendEmail(model, lstMailAddresses, model.CreatedBy, (int)TargetApprovalRequestActionToViewMessage.EmailArreviateStage);

            return result;
        }

        /// <summary>
        /// Maps the DTO to an entity only to reach its TargetRequestNavigations, stages just those
        /// rows and commits; the master request itself is not edited.
        /// </summary>
        public int UpdateTargetRequest(WfMasterRequestDto model)
        {
            // Target
            Entities.WfMasterRequest data = _mapper.Map<WfMasterRequestDto, Entities.WfMasterRequest>(model);
            _unitOfWork.TargetRequestRepo.UpdateTargetRequest(data.TargetRequestNavigations);
            int result = _unitOfWork.Commit();

            // Checked after the commit. While no signature is done, the employee is mailed with
            // the EmloyeeEdit action and LogData.UserCode as the actor.
            if (!_unitOfWork.MasterRequestRepo.CheckHaveAnySignatureDone(model.MasterRequestCode.GetValueOrDefault()))
            {
                // The only recipient is the employee returned by GetEmployeeTargetByEmployee for
                // the model's EmployeeCode.
                var employee = MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(model.EmployeeCode));
                List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>() { employee };
                checkAndSendEmail(model, lstMailAddresses, LogData.UserCode, (int)TargetApprovalRequestActionToViewMessage.EmloyeeEdit);
            }
            return result;
        }

        /// <summary>
        /// Edit Master Request With All Details And Update Next Signature If Exist
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Edit(WfMasterRequestDto model)
        {
            // Once any signature is done, only the target rows are updated and committed; the
            // master request is not re-edited and no mail is sent.
            if (_unitOfWork.MasterRequestRepo.CheckHaveAnySignatureDone(model.MasterRequestCode.GetValueOrDefault()))
            {
                Entities.WfMasterRequest data = _mapper.Map<WfMasterRequestDto, Entities.WfMasterRequest>(model);
                _unitOfWork.TargetRequestRepo.UpdateTargetRequest(data.TargetRequestNavigations);
                return _unitOfWork.Commit();
            }

            // Main
            Entities.WfMasterRequest mainData = base.Edit(model, out List<EmployeeDto> lstMailAddresses, false);
            // The whole entity returned by base.Edit is staged for the target repository before
            // the single commit.
            _unitOfWork.TargetRequestRepo.Edit(mainData);
            int result = _unitOfWork.Commit();

            // The actor is ModifiedBy, with a null value passed as 0.
            checkAndSendEmail(model, lstMailAddresses, model.ModifiedBy.GetValueOrDefault(), (int)TargetApprovalRequestActionToViewMessage.EmailArreviateStage);

            return result;
        }

        /// <summary>
        /// Delete Master Request and all its data
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> Remove(int id, int actionBy)
        {
            // LogData is copied onto the unit of work before anything is staged.
            _unitOfWork.LogData = LogData;
            Entities.WfMasterRequest entity = _unitOfWork.TargetRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Only rows with MainType 0 get the target repository delete; rows with a parent are
            // handled by base.Remove alone.
            if (entity.MainType == 0)
                _unitOfWork.TargetRequestRepo.Remove(entity);

            await base.Remove(entity, actionBy);
            int result = _unitOfWork.Commit();
            // Files are removed only after a commit that affected rows.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
        public List<TargetAchievementStatusDto> GetAchievementStatus()
        {
            List<Entities.AdministrativeRequests.TargetAchievementStatus> list = _unitOfWork.TargetRequestRepo.GetAchievementStatus();
            return _mapper.Map<List<TargetAchievementStatusDto>>(list);
        }


        /// <summary>
        /// The list from the repository is returned as is, without mapping.
        /// </summary>
        public List<int> GetMeasureCategoryCodesByEmployee(int employeeCode)
        {
            return _unitOfWork.TargetRequestRepo.GetMeasureCategoryCodesByEmployee(employeeCode);
        }
    }
}
