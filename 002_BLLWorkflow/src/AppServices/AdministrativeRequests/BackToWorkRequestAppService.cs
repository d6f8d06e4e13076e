/*
 * Serves back-to-work requests on top of MasterRequestsAppService: listing, reading, adding,
 * editing, removing and saving them. Reads go through BackToWorkRequestRepo on the shared
 * IUnitOfWork, and AutoMapper maps the results to WfMasterRequestDto. A missing row or an empty
 * page raises NotExistException. Writes let the base class build the master entity first, then add
 * or edit the back-to-work detail, and save both with one Commit. SaveBackToWorkRequest picks Add
 * or Edit and then mails the addresses the base class collected.
 */
using AutoMapper;
using DAL.Workflow;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices.AdministrativeRequests;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class BackToWorkRequestAppService: MasterRequestsAppService, IBackToWorkRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;



        public BackToWorkRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork,mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Forcing the request type makes the shared search model return only back-to-work
            // requests, whatever the caller sent. This also changes the caller's search object.
            search.SrchRequestType = (int)RequestType.BackToWorkRequest;
            var requestSearchModel = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.BackToWorkRequestRepo.GetAll(requestSearchModel);
			// An empty page is raised as NotExistException rather than returned, so callers must
			// treat that exception as "no results".
			if (result.Count==0)
				throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
			var mappingResData= _mapper.Map<PagingResult<WfMasterRequestDto>>(result);

            UpdateSearchCancelRequestBusiness(search, mappingResData);

            return mappingResData;
        }


        /// <summary>
        /// Updates each row in place, one row at a time, and does nothing when the page or its
        /// Items is null.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {

                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        // A row with MainType above zero shows its parent's back-to-work detail.
                        // The parent link is then cleared so the parent graph is not returned.
                        p.BackToWorkRequest = p.ParentRequestNavigation.BackToWorkRequest;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // Each top-level row costs two extra repository calls, so a page of 20
                        // such rows makes 40 calls. HaveAnyApproval is true when any signature is
                        // Approved or rejected.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (int)RequestStatus.Approved || s.Approved == (int)RequestStatus.rejected);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                        // Only the user who created a row, matched against SrchUserId, gets IsEdit
                        // set.
                        if (p.CreatedBy == search.SrchUserId)
                        {
                            p.IsEdit = true;
                        }
                    }

                });
            }
        }

        public WfMasterRequestDto GetDetails(int id)
        {
            var result = _unitOfWork.BackToWorkRequestRepo.GetDetails(id);
            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var mappingResData = _mapper.Map<WfMasterRequestDto>(result);
            // Department, section and position are looked up separately from the employee's codes.
            // A missing lookup yields a null name through ?., and the Arabic name is used only
            // when the current language is Arabic.
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(result.EmployeeCodeNavigation.DepartmentCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(result.EmployeeCodeNavigation.SectionCode);
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(result.EmployeeCodeNavigation.PositionCode);
            mappingResData.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name;
            mappingResData.SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name;
            mappingResData.DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name;

            return mappingResData;
        }

        public WfMasterRequestDto GetById(int id)
        {
            var result = _unitOfWork.BackToWorkRequestRepo.GetById(id);
            if (result != null)
                return _mapper.Map<WfMasterRequestDto>(result);
            else
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

        }

        /// <summary>
        /// Works like GetById but reads through the repository's GetWithOutSigById query.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var result =_unitOfWork.BackToWorkRequestRepo.GetWithOutSigById(id);
            if (result != null)
            {
                return _mapper.Map<WfMasterRequestDto>(result);
            }
            else
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public int Add(WfMasterRequestDto model,out List<EmployeeDto> lstMailAddresses)
        {

            // base.Add builds the master entity and fills lstMailAddresses. The detail is added
            // afterwards so the single Commit below saves both.
            var entity = base.Add(model, out lstMailAddresses);
            // When the caller sent no Hijri text, it is computed from BackToWorkDate. A supplied
            // value is kept as is.
            if (string.IsNullOrEmpty(model.BackToWorkRequest.BackToWorkDateHijri))
            {
                entity.BackToWorkRequest.BackToWorkDateHijri = BLL.Workflow.Helper.DateUtilities.ConvertDateToHijri(model.BackToWorkRequest.BackToWorkDate);
            }
            _unitOfWork.BackToWorkRequestRepo.Add(entity.BackToWorkRequest);
            var result = _unitOfWork.Commit();
            // The new key is copied back so that SaveBackToWorkRequest and other callers see the
            // created request's code.
            model.MasterRequestCode = entity.MasterRequestCode;
            return result;
        }

        public int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var entity = base.Edit(model, out lstMailAddresses);
            if (string.IsNullOrEmpty(model.BackToWorkRequest.BackToWorkDateHijri))
            {
                entity.BackToWorkRequest.BackToWorkDateHijri = BLL.Workflow.Helper.DateUtilities.ConvertDateToHijri(model.BackToWorkRequest.BackToWorkDate);
            }
            // Ties the detail row to the master code being edited. A null code becomes 0.
            entity.BackToWorkRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.BackToWorkRequestRepo.Edit(entity.BackToWorkRequest);
            var result = _unitOfWork.Commit();
            return result;
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            // LogData is handed to the unit of work before any change so that the removal carries
            // it.
            _unitOfWork.LogData = LogData;
            var entity =  _unitOfWork.BackToWorkRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Only a top-level request (MainType 0) deletes its own detail row. Other requests get
            // only the base removal, which matches GetAll, where such rows read their detail from
            // the parent.
            if (entity.MainType == 0)
                _unitOfWork.BackToWorkRequestRepo.Remove(entity);
            await base.Remove(entity, actionBy);
            var result = _unitOfWork.Commit();
            // Attachment files are deleted only after the commit reports saved rows, so a commit
            // that saves nothing leaves the files in place.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            } 
            return result;
        }


        public Task SaveBackToWorkRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;
            try
            {
                
                // A request that already has a MasterRequestCode is edited; one without a code is
                // added.
                bool isEdit = masterRequest.MasterRequestCode.HasValue;
                List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();

                if (!isEdit)
                {
                    Add(masterRequest, out lstMailAddresses);                    
                }
                else
                {
                    Edit(masterRequest, out lstMailAddresses);
                }
                // Mail is attributed to the modifier on edit, or 0 if none is set, and to the
                // creator on add.
                int actionBy = isEdit ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, (int)RequestStatus.ActionDone);
            }
            catch (System.Exception exc)
            {
                // Every failure, NotExistException included, reaches the caller as a
                // CustomException that carries only the message.
                throw new CustomException(exc.Message.ToString());
            }
            // All the work runs synchronously, so the returned task is already complete.
            return Task.CompletedTask;
        }
    }
}
