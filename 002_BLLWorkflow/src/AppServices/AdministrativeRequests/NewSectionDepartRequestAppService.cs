/*
 * Handles new section or department requests on top of the shared master request workflow.
 * Searches are always forced to one fixed request type. Reads map repository entities to DTOs with
 * no reshaping afterward. Add and Edit let the base class build the master request, stage the
 * detail, and commit in the same unit of work; Add has no duplicate check. Removal deletes stored
 * files only after a successful commit.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AdministrativeRequests.Resource;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class NewSectionDepartRequestAppService : MasterRequestsAppService, INewSectionDepartRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Keeps references to the unit of work and mapper, which are also passed to the base
        /// class, so the base's staged changes and this class's detail changes go out in one
        /// Commit.
        /// </summary>
        public NewSectionDepartRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Overwrites any request type the caller set, so this service never returns requests
            // of another type.
            search.SrchRequestType = 43;
            RequestSearchModel searchModel = _mapper.Map<RequestSearchModel>(search);
            PagingResult<WfMasterRequest> result = _unitOfWork.NewSectionDepartRequestRepo.GetAll(searchModel);
            // An empty result is reported as NotExistException, not as an empty page.
            if (result.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<PagingResult<WfMasterRequestDto>>(result);
        }

        /// <summary>
        /// A missing id throws NotExistException. Unlike the medical insurance service, this one
        /// does not load attachments or resolve organization names.
        /// </summary>
        public WfMasterRequestDto GetDetails(int id)
        {
            WfMasterRequest entity = _unitOfWork.NewSectionDepartRequestRepo.GetDetails(id);
            if (entity != null)
            {
                return _mapper.Map<WfMasterRequestDto>(entity);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public WfMasterRequestDto GetById(int id)
        {
            WfMasterRequest entity = _unitOfWork.NewSectionDepartRequestRepo.GetById(id);
            if (entity != null)
            {
                return _mapper.Map<WfMasterRequestDto>(entity);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            WfMasterRequest entity = _unitOfWork.NewSectionDepartRequestRepo.GetWithOutSigById(id);
            if (entity != null)
            {
                return _mapper.Map<WfMasterRequestDto>(entity);
            }

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            WfMasterRequest masterRequest = base.Add(model, out lstMailAddresses, false);
            _unitOfWork.NewSectionDepartRequestRepo.Add(masterRequest.NewSectionDepartRequest);
            var result = _unitOfWork.Commit();
            // The code is copied back only after Commit has run, so callers holding the DTO see
            // the stored key.
            model.MasterRequestCode = masterRequest.MasterRequestCode;

            return result;
        }

        public int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            WfMasterRequest masterRequest = base.Edit(model, out lstMailAddresses, false);
            // Relinks the detail to its master before staging it; a null code becomes 0.
            masterRequest.NewSectionDepartRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.NewSectionDepartRequestRepo.Edit(masterRequest.NewSectionDepartRequest);
            return _unitOfWork.Commit();
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = LogData;

            WfMasterRequest entity = _unitOfWork.NewSectionDepartRequestRepo.GetById(id);

            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // The detail row is deleted explicitly only when MainType is 0; the base removal runs
            // in every case.
            if (entity.MainType == 0)
            {
                _unitOfWork.NewSectionDepartRequestRepo.Remove(entity);
            }

            await base.Remove(entity, actionBy);

            int result = _unitOfWork.Commit();

            // Attachment files are deleted only when the commit affected rows, so a failed
            // database delete leaves them in place.
            if (result > 0)
            {
                await this.RemoveAttachmentListFiles(entity);
                await this.RemoveAttachment(entity);
            }

            return result;
        }

    }
}
