/*
 * Handles vehicle requests in the administrative workflow on top of MasterRequestsAppService,
 * following the same layout as the scholarship service. GetAll forces the Vehicle request type,
 * and each page item is reshaped. Rows with a parent request take their vehicle details from the
 * parent, and that detail object's back-reference to its master is cleared. Add and Edit run no
 * extra validation: base.Add or base.Edit builds the master entity, the vehicle detail is staged
 * and committed once, and mail is sent afterwards. Remove deletes attachment files only after a
 * commit that affected rows.
 */
using AutoMapper;

using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using Models.Workflow;
using Models.Workflow.Resource;
using SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Entities = DAL.Workflow.Entities;
using EntitiesModel = DAL.Workflow.Models;
using Resources = Models.Workflow.Resource;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class VehicleRequestAppService : MasterRequestsAppService, IVehicleRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        public VehicleRequestAppService(IUnitOfWork unitOfWork,
                                    IMapper mapper
        ) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // The request type is set to Vehicle on the caller's object before mapping, overriding
            // any value it held.
            search.SrchRequestType = (int)SupportRequestTypes.RequestTypes.Vehicle;
            var _search = _mapper.Map<EntitiesModel.RequestSearchModel>(search);
            var data = _unitOfWork.VehicleRequestRepo.GetAll(_search);
            // A Count of zero becomes NotExistException instead of an empty page.
            if (data.Count == 0) throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            PagingResult<WfMasterRequestDto> pagingResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(data);
            UpdateSearchCancelRequestBusiness(search, pagingResult);
            return pagingResult;
        }

        /// <summary>
        /// Rows with a parent get their vehicle details moved over from the parent. Main rows get
        /// HaveAnyApproval, TrackCanceledExist and, for their creator, IsEdit, with two repository
        /// calls per main row.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        // The vehicle details' link back to their master is cleared before the
                        // same object is attached to p. As a result, p.VehiclesRequestNavigations
                        // carries no reference back to a master request.
                        p.ParentRequestNavigation.VehiclesRequestNavigations.MasterRequestCodeNavigation = null;
                        p.VehiclesRequestNavigations = p.ParentRequestNavigation.VehiclesRequestNavigations;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // Only signatures marked Approved or NotApproved count; a null
                        // MasterRequestCode is looked up as 0.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (int)ApprovedTypes.Approved || s.Approved == (int)ApprovedTypes.NotApproved);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());

                        if (p.CreatedBy == search.SrchUserId)
                            p.IsEdit = true;
                    }
                });
            }
        }
        /// <summary>
        /// The position, section and department lookups need EmployeeCodeNavigation loaded. The
        /// names follow the current language, with Arabic names when it is Arabic, and stay null
        /// when a lookup finds nothing.
        /// </summary>
        public WfMasterRequestDto GetDetails(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.VehicleRequestRepo.GetDetails(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            // General Data
            Entities.Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(data.EmployeeCodeNavigation.PositionCode);
            Entities.Section section = _unitOfWork.WfCommenRepo.GetSection(data.EmployeeCodeNavigation.SectionCode);
            Entities.Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(data.EmployeeCodeNavigation.DepartmentCode);

            result.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.Arabic ? position?.ArabicName : position?.Name;
            result.SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.Arabic ? section?.ArabicName : section?.Name;
            result.DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == DAL.Workflow.Languages.Arabic ? department?.ArabicName : department?.Name;

            UpdateCancelRequestBusiness(result);
            return result;
        }

        public WfMasterRequestDto GetById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.VehicleRequestRepo.GetById(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            UpdateCancelRequestBusiness(result);
            return result;
        }

        /// <summary>
        /// Same reshaping as in GetAll, applied to a single result. A null DTO is skipped, but
        /// MainType above zero requires ParentRequestNavigation and its vehicle details to be
        /// loaded.
        /// </summary>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.ParentRequestNavigation.VehiclesRequestNavigations.MasterRequestCodeNavigation = null;
                masterRequestDto.VehiclesRequestNavigations = masterRequestDto.ParentRequestNavigation.VehiclesRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.VehicleRequestRepo.GetWithOutSigById(id);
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
            Entities.WfMasterRequest data = base.Add(model, out List<EmployeeDto> lstMailAddresses,false);
            // Only the vehicle detail object of the master entity is staged here; the one commit
            // below saves it with the master built by base.Add.
            _unitOfWork.VehicleRequestRepo.Add(data.VehiclesRequestNavigations);
            int result = _unitOfWork.Commit();

            // The stored request's code is copied back after the commit for use in the email.
            model.MasterRequestCode = data.MasterRequestCode;

            checkAndSendEmail(model, lstMailAddresses, model.CreatedBy, (int)VehicleRequestActionToViewMessage.EmailArreviateStage);

            return result;
        }

        /// <summary>
        /// Edit Master Request With All Details And Update Next Signature If Exist
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Edit(WfMasterRequestDto model)
        {
            // Main
            Entities.WfMasterRequest data = base.Edit(model, out List<EmployeeDto> lstMailAddresses,false);
            // The vehicle detail is tied to the model's master request code before it is staged; a
            // null code becomes 0.
            data.VehiclesRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.VehicleRequestRepo.Edit(data.VehiclesRequestNavigations);
            int result = _unitOfWork.Commit();

            // Unlike the scholarship service, Edit also mails the recipients from base.Edit after
            // committing, with ModifiedBy (or 0 when null) as the actor.
            checkAndSendEmail(model, lstMailAddresses, model.ModifiedBy.GetValueOrDefault(), (int)VehicleRequestActionToViewMessage.EmailArreviateStage);

            return result;
        }

        /// <summary>
        /// Delete Master Request and all its data
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> Remove(int id, int actionBy)
        {
            // LogData is copied onto the unit of work before any delete is staged.
            _unitOfWork.LogData = LogData;
            Entities.WfMasterRequest entity = _unitOfWork.VehicleRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // The vehicle repository delete is staged only for rows with MainType 0; rows with a
            // parent go only through base.Remove.
            if (entity.MainType == 0)
                _unitOfWork.VehicleRequestRepo.Remove(entity);

            await base.Remove(entity, actionBy);
            int result = _unitOfWork.Commit();
            // Attachment files are removed only when the commit reports affected rows.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
    }
}
