/*
 * Handles business card print requests on top of the shared master request workflow in
 * MasterRequestsAppService. Each read maps a repository entity to WfMasterRequestDto. For rows
 * whose MainType is above 0, the parent request's card details are moved onto the DTO and the
 * parent links are cleared. Add and Edit let the base build the master request and find the next
 * signers, stage the card row, commit, then send mail. Remove stages the deletion of the request
 * and, once a commit reports saved rows, deletes its attachments.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class PrintBusinessCardRequestAppService : MasterRequestsAppService, IPrintBusinessCardRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public PrintBusinessCardRequestAppService(IUnitOfWork unitOfWork, AutoMapper.IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // The request type is forced onto the search, so only business card requests are
            // listed, whatever the caller sent.
            search.SrchRequestType = (int)RequestType.PrintBusinessCardRequest;

            var pagingFilter = _mapper.Map<RequestSearchModel>(search);

            var result = _unitOfWork.PrintBusinessCardRequestRepo.GetAll(pagingFilter);
            // An empty page raises NotExistException instead of returning no items.
            if (result.Count == 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var list = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);
            UpdateSearchCancelRequestBusiness(search, list);

            return list;
        }

        /// <summary>
        /// For items with MainType above 0, the parent's card record is moved onto the item.
        /// Clearing its MasterRequestCodeNavigation and the item's ParentRequestNavigation leaves
        /// no reference path from the item through its parent back to itself. Those items return
        /// early and get none of the flags below.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        p.ParentRequestNavigation.PrintBusinessCardRequest.MasterRequestCodeNavigation = null;
                        p.PrintBusinessCardRequest = p.ParentRequestNavigation.PrintBusinessCardRequest;
                        p.ParentRequestNavigation = null;
                        return;
                    }
                    // HaveAnyApproval is true when any signature is Yes or No. This makes two
                    // repository calls per listed item.
                    p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (byte)EnumRequestApproved.Yes || s.Approved == (byte)EnumRequestApproved.No);
                    p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                    // IsEdit is only ever set to true here, for the user who created the request;
                    // it is never cleared.
                    if (p.CreatedBy == search.SrchUserId)
                        p.IsEdit = true;
                });
            }
        }

        public WfMasterRequestDto GetDetails(int id)
        {
            var entity = _unitOfWork.PrintBusinessCardRequestRepo.GetDetails(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var dto = _mapper.Map<WfMasterRequestDto>(entity);
            // A missing position, section or department leaves its name null.
            var positionEntity = _unitOfWork.WfCommenRepo.GetPositionByCode(entity.EmployeeCodeNavigation.PositionCode);
            var Section = _unitOfWork.WfCommenRepo.GetSection(entity.EmployeeCodeNavigation.SectionCode);
            var Department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(entity.EmployeeCodeNavigation.DepartmentCode);
            // Names follow the current language: the Arabic name when it is Arabic, otherwise
            // Name.
            dto.PositionName = (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic) ? positionEntity?.ArabicName : positionEntity?.Name;
            dto.SectionName = (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic) ? Section?.ArabicName : Section?.Name;
            dto.DepartmentName = (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic) ? Department?.ArabicName : Department?.Name;

            // Runs last so the parent's card details replace the DTO's own for requests with
            // MainType above 0.
            UpdateCancelRequestBusiness(dto);
            return dto;
        }

        public WfMasterRequestDto GetById(int id)
        {
            var entity = _unitOfWork.PrintBusinessCardRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);


            var dto = _mapper.Map<WfMasterRequestDto>(entity);

            UpdateCancelRequestBusiness(dto);

            return dto;
        }

        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var entity = _unitOfWork.PrintBusinessCardRequestRepo.GetWithOutSigById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var dto = _mapper.Map<WfMasterRequestDto>(entity);

            UpdateCancelRequestBusiness(dto);
            return dto;
        }

        /// <summary>
        /// Does the same as the per-item branch in UpdateSearchCancelRequestBusiness, but for one
        /// DTO. A null DTO, or one with MainType 0, is left unchanged.
        /// </summary>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.ParentRequestNavigation.PrintBusinessCardRequest.MasterRequestCodeNavigation = null;
                masterRequestDto.PrintBusinessCardRequest = masterRequestDto.ParentRequestNavigation.PrintBusinessCardRequest;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        public int Add(WfMasterRequestDto model)
        {
            // The base Add builds the master entity and returns the employees for the next
            // signatures; the card row is then staged on its own repository.
            var entity = Add(model, out List<EmployeeDto> NextSignaturesEmployees, false);
            _unitOfWork.PrintBusinessCardRequestRepo.Add(entity.PrintBusinessCardRequest);
            var result = _unitOfWork.Commit();
            // The master code is copied onto the model after Commit, and checkAndSendEmail then
            // uses that model with the creator as the acting user.
            model.MasterRequestCode = entity.MasterRequestCode;
            checkAndSendEmail(model, NextSignaturesEmployees, model.CreatedBy, 1, null);
            return result;
        }

        public int Edit(WfMasterRequestDto model)
        {
            var entity = Edit(model, out List<EmployeeDto> NextSignaturesEmployees, false);
            // The card row takes the master code from the model; a null code becomes 0.
            entity.PrintBusinessCardRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.PrintBusinessCardRequestRepo.Edit(entity.PrintBusinessCardRequest);
            var result = _unitOfWork.Commit();
            // Mail names ModifiedBy as the acting user, or 0 when it is null.
            checkAndSendEmail(model, NextSignaturesEmployees, model.ModifiedBy.GetValueOrDefault(), 1, null);

            return result;
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            // LogData is set on the unit of work before anything is loaded or removed.
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.PrintBusinessCardRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // The card row is removed only when MainType is 0; for other types, only the base
            // removal runs.
            if (entity.MainType == 0)
                _unitOfWork.PrintBusinessCardRequestRepo.Remove(entity);
            await base.Remove(entity, actionBy);
            int result = _unitOfWork.Commit();
            // Attachment files are deleted only when Commit reports more than zero rows, so a save
            // that writes nothing leaves them in place.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
        
    }
}
