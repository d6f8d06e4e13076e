/*
 * Serves maintenance requests on top of the shared master-request service. Reads go through the
 * maintenance repository, are mapped to WfMasterRequestDto and then reshaped. Writes pair a base
 * master-request operation with the maintenance detail row under one unit-of-work Commit. Every
 * lookup throws NotExistException when nothing is found, including a search that returns an empty
 * page. For sub-requests (MainType above zero), the maintenance detail is moved from the parent
 * request onto the DTO itself. Add and Edit reject a request that collides on maintenance type and
 * request date, and they notify only after the Commit.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class MaintenanceRequestAppService : MasterRequestsAppService, IMaintenanceRequestAppService
    {

        #region Feilds
        private readonly IMapper _mapper;
        /// <summary>
        /// This is the same unit of work handed to the base class, so one Commit persists both the
        /// master request and its maintenance detail.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        #endregion Feilds

        #region Constructors
        public MaintenanceRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        #endregion Constructors

        #region GetAll
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // The search always targets maintenance requests, overwriting whatever type the caller
            // set on the passed DTO.
            search.SrchRequestType = (int)RequestType.MaintenanceRequest;
            var srchModel = _mapper.Map<RequestSearchModel>(search);
            var lstResult = _unitOfWork.MaintenancesRequestRepo.GetAll(srchModel);
            // An empty page is reported as a missing request rather than returned, so a search
            // with no hits ends in an exception.
            if (lstResult.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var result = _mapper.Map<PagingResult<WfMasterRequestDto>>(lstResult);
            UpdateSearchCancelRequestBusiness(search, result);
            return result;
        }

        /// <summary>
        /// Sub-request rows (MainType above zero) take the parent's maintenance detail. Other rows
        /// get approval, cancellation and edit flags, at a cost of two repository calls per row.
        /// For sub-request rows, ParentRequestNavigation and its detail must be loaded, or this
        /// throws NullReferenceException.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        // The detail's own navigation back to a master request is cleared first.
                        // The detail is then attached to this row and the parent is dropped, so
                        // the row carries the detail without the parent graph.
                        p.ParentRequestNavigation.MaintenancesRequestNavigations.WFMasterRequestsCodeNavigation = null;
                        p.MaintenancesRequestNavigations = p.ParentRequestNavigation.MaintenancesRequestNavigations;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // This is true once any signature is approved or rejected, meaning
                        // Approved equals Yes or No. A null MasterRequestCode is looked up as 0.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (byte)EnumRequestApproved.Yes || s.Approved == (byte)EnumRequestApproved.No);

                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());

                        // IsEdit is only ever raised here, never cleared, so rows whose creator is
                        // not the search user keep whatever value the mapping gave them.
                        if (p.CreatedBy == search.SrchUserId)
                        {
                            p.IsEdit = true;
                        }
                    }
                });
            }
        }
        #endregion GetAll

        #region Get Details Request
        public WfMasterRequestDto GetDetails(int id)
        {
            var result = _unitOfWork.MaintenancesRequestRepo.GetDetails(id);
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }
        #endregion Get Details Request

        #region Get Request Details with OutSignature
        public WfMasterRequestDto GetById(int id)
        {
            var result = _unitOfWork.MaintenancesRequestRepo.GetById(id);
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }

        #endregion Get Request Details with OutSignature

        #region Get Details Request With Out Signature By Id
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var result = _unitOfWork.MaintenancesRequestRepo.GetWithOutSigById(id);
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }

        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.ParentRequestNavigation.MaintenancesRequestNavigations.WFMasterRequestsCodeNavigation = null;
                masterRequestDto.MaintenancesRequestNavigations = masterRequestDto.ParentRequestNavigation.MaintenancesRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        #endregion Get Details Request With Out Signature By Id

        #region AddRequest

        public int Add(WfMasterRequestDto model)
        {
            // The model's MasterRequestCode is passed along with the type and date, and a null
            // RequestDate is checked as DateTime.MinValue. A match throws before anything is
            // staged.
            if (_unitOfWork.MaintenancesRequestRepo.IsRequestDuplicateByMaintenanceTypeAndRequestDate(model.MaintenancesRequestNavigations.MaintenanceTypeCode, model.RequestDate.GetValueOrDefault(), model.MasterRequestCode))
            {
                throw new CustomException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequests);
            }
            List<EmployeeDto> listEmployeeDto;
            var mainEntity = base.Add(model, out listEmployeeDto, false);
            _unitOfWork.MaintenancesRequestRepo.Add(mainEntity.MaintenancesRequestNavigations);
            var result = _unitOfWork.Commit();
            // The code is read from the entity after Commit and copied to the model, so the
            // notification below uses the saved request's code.
            model.MasterRequestCode = mainEntity.MasterRequestCode;

            checkAndSendEmail(model, listEmployeeDto, model.CreatedBy, (int)NotificationsSendType.Normal);

            return result;
        }
        #endregion AddRequest

        #region Edit

        public int Edit(WfMasterRequestDto model)
        {
            if (_unitOfWork.MaintenancesRequestRepo.IsRequestDuplicateByMaintenanceTypeAndRequestDate(model.MaintenancesRequestNavigations.MaintenanceTypeCode, model.RequestDate.GetValueOrDefault(), model.MasterRequestCode))
            {
                throw new CustomException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequests);
            }
            List<EmployeeDto> lstEmployeeDto;
            var mainEntity = base.Edit(model, out lstEmployeeDto, false);
            mainEntity.MaintenancesRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.MaintenancesRequestRepo.Edit(mainEntity.MaintenancesRequestNavigations);
            var result = _unitOfWork.Commit();
            checkAndSendEmail(model, lstEmployeeDto, model.ModifiedBy.GetValueOrDefault(), (int)NotificationsSendType.Normal);
            return result;
        }

        #endregion Edit

        #region Remove
        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.MaintenancesRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            // The maintenance entity is removed explicitly only for Direct requests, while
            // base.Remove runs for every type.
            if (entity.MainType == (int)SubRequestType.Direct)
            {
                _unitOfWork.MaintenancesRequestRepo.Remove(entity);
            }
            await base.Remove(entity, actionBy);
            var result = _unitOfWork.Commit();
            // Attachment files are deleted only after Commit reports affected rows, so a failed or
            // empty commit leaves them in place.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
        #endregion Remove

    }
}
