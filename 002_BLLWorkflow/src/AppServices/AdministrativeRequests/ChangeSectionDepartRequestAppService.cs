/*
 * Handles change-of-section or department requests on top of the shared master-request service.
 * Reads go to the dedicated repository and are mapped to WfMasterRequestDto, and an empty or null
 * result throws NotExistException. Add and Edit let the base class prepare the master entity,
 * passing false, then register its ChangeSectionDepartRequest child and call Commit once here.
 * Remove deletes the record, commits, and then deletes attachment files.
 */
using AutoMapper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Firebase;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class ChangeSectionDepartRequestAppService : MasterRequestsAppService, _IAppServices.AdministrativeRequests.IChangeSectionDepartRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public ChangeSectionDepartRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // The request type is written onto the caller's search object. Any type the caller set
            // is ignored, and the object stays changed after the call.
            search.SrchRequestType = (int)RequestType.ChangeSectionDepartRequest;
            var reqSearch = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.ChangeSectionDepartRequestRepo.GetAll(reqSearch);

            // An empty page counts as an error: a Count of 0 throws NotExistException instead of
            // returning an empty PagingResult.
            if (result.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<PagingResult<WfMasterRequestDto>>(result);
        }

        /// <summary>
        /// GetById and GetWithOutSigById below follow the same lookup, map-or-throw pattern; only
        /// the repository query differs.
        /// </summary>
        public WfMasterRequestDto GetDetails(int id)
        {
            var masterRequestEntity = _unitOfWork.ChangeSectionDepartRequestRepo.GetDetails(id);

            if (masterRequestEntity != null)
            {
                return _mapper.Map<WfMasterRequestDto>(masterRequestEntity);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public WfMasterRequestDto GetById(int id)
        {
            var masterRequestEntity = _unitOfWork.ChangeSectionDepartRequestRepo.GetById(id);

            if (masterRequestEntity != null)
            {
                return _mapper.Map<WfMasterRequestDto>(masterRequestEntity);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var masterRequestEntity = _unitOfWork.ChangeSectionDepartRequestRepo.GetWithOutSigById(id);

            if (masterRequestEntity != null)
            {
                return _mapper.Map<WfMasterRequestDto>(masterRequestEntity);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            // The base Add fills lstMailAddresses and returns the master entity that carries the
            // ChangeSectionDepartRequest child, which is added here.
            var masterRequestEntity = base.Add(model, out lstMailAddresses, false);

            _unitOfWork.ChangeSectionDepartRequestRepo.Add(masterRequestEntity.ChangeSectionDepartRequest);

            // One Commit saves everything that the base call and the child Add queued on the unit
            // of work, and its int result is returned.
            var result = _unitOfWork.Commit();

            // Copied back only after Commit, so the caller's model gets the code the entity holds
            // once saved.
            model.MasterRequestCode = masterRequestEntity.MasterRequestCode;

            return result;
        }

        public int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var masterRequestEntity = base.Edit(model, out lstMailAddresses, false);

            // The child's master code comes from the model, and a null MasterRequestCode becomes 0
            // through GetValueOrDefault.
            masterRequestEntity.ChangeSectionDepartRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();

            _unitOfWork.ChangeSectionDepartRequestRepo.Edit(masterRequestEntity.ChangeSectionDepartRequest);

            var result = _unitOfWork.Commit();

            return result;
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            // The base service's LogData is handed to the unit of work before any repository
            // change is made.
            _unitOfWork.LogData = LogData;

            var entity = _unitOfWork.ChangeSectionDepartRequestRepo.GetById(id);

            if (entity == null)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            // The child row is removed only when MainType is 0, while base.Remove runs for any
            // value.
            if (entity.MainType == 0)
            {
                _unitOfWork.ChangeSectionDepartRequestRepo.Remove(entity);
            }
            await base.Remove(entity, actionBy);

            var result = _unitOfWork.Commit();

            // Files are deleted only when the commit reports affected rows, so a result of 0
            // leaves them in place. List files go before the single attachment.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
    }
}
