/*
 * Serves new-job recruit requests on top of the shared master-request service, loading and saving
 * the job detail row alongside each master request. Reads go through NewJobRequestRepo and are
 * mapped with AutoMapper into WfMasterRequestDto. For modify or cancel requests (MainType above
 * AddRequest), the job data is then replaced with the data of the parent request. Writes set
 * LogData on the unit of work, then add or edit the master and detail rows and commit. File
 * attachments and e-mails are handled only after that commit. The WFWorkedAzure config value is
 * read as a boolean and passed to attachment loading.
 */
using AutoMapper;
using DAL.Workflow;
using DAL.Workflow.Enums;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.RecruitRequests.Dto;
using Models.Workflow.Resource;
using Newtonsoft.Json;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static DAL.Workflow.ConfigParametersKeys;

namespace BLL.Workflow.AppServices.RecruitRequests
{
    public class NewJobRequestAppService : MasterRequestsAppService, _IAppServices.RecruitRequests.INewJobRequestAppService
    {

        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// The unit of work and mapper go to the base class and are also kept here, so both layers
        /// share one unit of work and one Commit covers the master and detail changes.
        /// </summary>
        public NewJobRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Overwrites the caller's request type, so this search always lists new-job requests;
            // the change is made on the caller's own search object.
            search.SrchRequestType = (int)RequestType.NewJobRequest;

            var model = _mapper.Map<RequestSearchModel>(search);

            var lst = _unitOfWork.NewJobRequestRepo.GetAll(model);

            // An empty result is reported as NotExistException rather than returned as an empty
            // page, so callers must handle the exception for "no rows".
            if (lst.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var list = _mapper.Map<PagingResult<WfMasterRequestDto>>(lst);
            // Depends on search.SrchMainType, so the same search object must be passed in that was
            // used for the query.
            UpdateSearchCancelRequestBusiness(search, list);
            return list;
        }

        public async Task<WfMasterRequestDto> GetById(int id)
        {
            var masterRequest = _unitOfWork.NewJobRequestRepo.GetById(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var dto = _mapper.Map<WfMasterRequestDto>(masterRequest);
            // Any exception from reading the config flag or loading the attachment is caught and
            // discarded, so the request is still returned, just without its file content.
            try
            {
                if (!string.IsNullOrEmpty(dto.FileName))
                {
                    // The stored config value is converted with Convert.ToBoolean, so it must hold
                    // a boolean text such as "True" or "False".
                    bool value = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(WFWorkedAzure)));
                    await GetAttachment(dto, value);
                }
            }
            catch (Exception)
            {

            }
            // This runs after the attachment step, so a modify or cancel request returns the
            // parent's job data even when loading the file failed.
            UpdateCancelRequestBusiness(dto);
            return dto;
        }

        public async Task<WfMasterRequestDto> GetDetails(int id)
        {
            try
            {
                // The language is read once and reused, so every localized name in the result
                // comes from the same Arabic-or-English choice.
                var isArabicLanguage = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;
                var masterRequest = _unitOfWork.NewJobRequestRepo.GetDetails(id);
                if (masterRequest == null)
                {
                    throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
                }

                var dto = _mapper.Map<WfMasterRequestDto>(masterRequest);

                if (!string.IsNullOrEmpty(dto.FileName))
                {
                    bool value = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(WFWorkedAzure)));
                    await GetAttachment(dto, value);
                }

                // The result is a new trimmed object rather than the mapped dto, so fields not
                // copied below (for example the signature list) are not returned. Any signature
                // with Approved equal to Approvement or Refuse sets HaveAnyApproval.
                // UserPendingName is filled only while DepartmentApproval is 0, and comes from the
                // first signature with Turn 0 and Approved 0.
                var newjobreqestModel = new WfMasterRequestDto()
                {
                    HaveAnyApproval = dto.WfMasterRequestsSignatures.Any(s => s.Approved == (int)DAL.Workflow.Enums.Signature.Approvement || s.Approved == (int)DAL.Workflow.Enums.Signature.Refuse),
                    DepartmentApprovalName = isArabicLanguage ? dto.WfRequestStatus.RequestStatusName : dto.WfRequestStatus.RequestStatusNameEn,
                    UserPendingName = dto.DepartmentApproval == 0
                        ? dto.WfMasterRequestsSignatures.Where(w => w.Turn == 0 && w.Approved == 0).Select(m => isArabicLanguage ? m.UserCodeNavigation.EmployeeCodeNavigation.Arabic_Name : m.UserCodeNavigation.EmployeeCodeNavigation.Name).FirstOrDefault() : string.Empty,
                    RequestDate = dto.RequestDate,
                    RequestDateHijri = dto.RequestDateHijri,
                    MasterRequestCode = dto.MasterRequestCode,
                    TrackCode = dto.TrackCode,
                    CreationDate = dto.CreationDate,
                    CreationDateHijri = dto.CreationDateHijri,
                    Notes = dto.Notes,
                    DepartmentApproval = dto.DepartmentApproval
                };

                // to solve null issue despite that Canceled property has default value as false in its object
                newjobreqestModel.Canceled = dto.Canceled ?? default(bool);


                // GetDetails does not call UpdateCancelRequestBusiness, so the job fields below
                // come from this request's own detail row, not from a parent request.
                newjobreqestModel.MainType = dto.MainType;
                newjobreqestModel.CreatedByUser = isArabicLanguage ? dto.CreatedByNavigation.Arabic_Name : dto.CreatedByNavigation.Name;
                newjobreqestModel.CreatedBy = dto.CreatedBy;

                newjobreqestModel.FileName = dto.FileName;
                newjobreqestModel.Filebase64 = dto.Filebase64;

                newjobreqestModel.NewJobRequestNavigations = new NewJobRequestDto()
                {
                    JobName = isArabicLanguage ? dto.NewJobRequestNavigations.Arabic_Name : dto.NewJobRequestNavigations.Name,
                    Responsibilitie = dto.NewJobRequestNavigations.Responsibilitie,
                    LevelCode = dto.NewJobRequestNavigations.LevelCode,
                    SectionCode = dto.NewJobRequestNavigations.SectionCode,
                    EmployeeGradeCode = dto.NewJobRequestNavigations.EmployeeGradeCode,
                    GeneralTypeCode = dto.NewJobRequestNavigations.GeneralTypeCode
                };

                // A missing LevelCode gives a null LevelName. A missing grade or general type
                // gives an empty string instead, so callers see two different "empty" values.
                newjobreqestModel.NewJobRequestNavigations.LevelName = dto.NewJobRequestNavigations.LevelCode != null ?
                    isArabicLanguage ? dto.NewJobRequestNavigations.LevelCodeNavigation.Arabic_Name :
                        dto.NewJobRequestNavigations.LevelCodeNavigation.Name : null;

                newjobreqestModel.NewJobRequestNavigations.GradeName = dto.NewJobRequestNavigations.EmployeeGradeCode != null ? isArabicLanguage ? dto.NewJobRequestNavigations.EmployeeGradeCodeNavigation.Arabic_Name :
                     dto.NewJobRequestNavigations.EmployeeGradeCodeNavigation.Name : string.Empty;

                newjobreqestModel.NewJobRequestNavigations.GeneralTypeName = dto.NewJobRequestNavigations.GeneralTypeCode != null ?
                    isArabicLanguage ? dto.NewJobRequestNavigations.GeneralTypeCodeNavigation.Arabic_Name :
                    dto.NewJobRequestNavigations.GeneralTypeCodeNavigation.Name : string.Empty;

                return newjobreqestModel;

            }
            catch (Exception)
            {
                // A bare rethrow keeps the original exception type and stack trace, unlike Remove
                // and SaveNewJobRequest, which wrap the exceptions they catch.
                throw;
            }
        }

        /// <summary>
        /// Uses the same repository load as GetDetails but returns the full mapped dto with the
        /// cancel-request reshaping applied. Attachment errors here are not caught and reach the
        /// caller.
        /// </summary>
        public async Task<WfMasterRequestDto> GetDetailsForNewJobFront(int id)
        {
            var masterRequest = _unitOfWork.NewJobRequestRepo.GetDetails(id);
            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var dto = _mapper.Map<WfMasterRequestDto>(masterRequest);


            if (!string.IsNullOrEmpty(dto.FileName))
            {
                bool value = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(WFWorkedAzure)));
                await GetAttachment(dto, value);
            }
            UpdateCancelRequestBusiness(dto);
            return dto;
        }

        /// <summary>
        /// A lighter read through GetWithOutSigById, with no attachment loading.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var masterRequest = _unitOfWork.NewJobRequestRepo.GetWithOutSigById(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var dto = _mapper.Map<WfMasterRequestDto>(masterRequest);
            UpdateCancelRequestBusiness(dto);
            return dto;
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            // LogData must be set on the unit of work before any change so the commit can pick it
            // up.
            _unitOfWork.LogData = LogData;

            var entity = _unitOfWork.NewJobRequestRepo.GetById(id);

            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            try
            {
                // The job detail row is removed only for a plain add request (MainType 0). For
                // modify or cancel requests, only the base master-request removal runs.
                if (entity.MainType == 0)
                    _unitOfWork.NewJobRequestRepo.Remove(entity);
                await base.Remove(entity, actionBy);
                // Files are deleted only when the commit reports at least one affected row, so a
                // failed or empty commit leaves the stored files in place.
                var result = _unitOfWork.Commit();
                if (result > 0)
                {
                    await RemoveAttachmentListFiles(entity);
                    await RemoveAttachment(entity);
                }
                return result;
            }
            catch (Exception)
            {
                // Every failure, including those from the commit or file removal, is replaced by a
                // NotExistException carrying the general error message, so the original exception
                // is lost.
                throw new NotExistException(ValidationMessageRes.MsgGeneralError);
            }
        }

        /// <summary>
        /// Private overload used by SaveNewJobRequest. The base builds the master entity without
        /// committing, then the detail row is added and a single Commit saves both.
        /// </summary>
        int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var wfMasterRequestEntity = base.Add(model, out lstMailAddresses, false);
            _unitOfWork.NewJobRequestRepo.Add(wfMasterRequestEntity.NewJobRequestNavigations);
            var result = _unitOfWork.Commit();
            // Copies the generated key back onto the caller's dto after the commit, so
            // SaveAttachment and the e-mail step in SaveNewJobRequest see the new request code.
            model.MasterRequestCode = wfMasterRequestEntity.MasterRequestCode;
            return result;
        }

        int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var wfMasterRequestEntity = base.Edit(model, out lstMailAddresses, false);
            // The detail row is tied to the master through MasterRequestCode. Edit is reached only
            // when that code has a value, so GetValueOrDefault does not fall back to 0 here.
            wfMasterRequestEntity.NewJobRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.NewJobRequestRepo.Edit(wfMasterRequestEntity.NewJobRequestNavigations);
            var result = _unitOfWork.Commit();
            return result;
        }

        public async Task SaveNewJobRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;

            try
            {
                // A dto that already carries a MasterRequestCode is treated as an edit; a null
                // code means a new request.
                bool isEdit = masterRequest.MasterRequestCode.HasValue;
                List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
                if (!isEdit)
                    Add(masterRequest, out lstMailAddresses);
                else
                    Edit(masterRequest, out lstMailAddresses);

                // The attachment is saved after the commit, so a failure here leaves the database
                // changes in place and still surfaces as a CustomException.
                await SaveAttachment(masterRequest);
                // For edits the actor is ModifiedBy, which becomes 0 when null; for new requests
                // it is CreatedBy.
                var actionBy = isEdit ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;

                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy);
            }
            catch (Exception ex)
            {
                // Only the message text is kept; the original exception type and stack trace are
                // not passed on.
                throw new CustomException(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns every condition, with the request's own conditions first (IsSelected true) and
        /// the rest after them (IsSelected false). For example, a request holding conditions 3 and
        /// 5 in a catalog of 1 to 5 yields 3 and 5 selected, then 1, 2 and 4 unselected.
        /// </summary>
        public List<NewJobRequestConditionDto> GetConditionRead(int? masterRequestCode)
        {
            List<NewJobRequestConditionDto> lstNewJobRequestConditionResult = new List<NewJobRequestConditionDto>();
            List<int> listConditionCodeIn = new List<int>();

            if (masterRequestCode != null)
            {
                // Only runs with a request code; otherwise listConditionCodeIn stays empty and the
                // later query returns conditions with nothing excluded.
                var lstNewJobRequestCondition = _unitOfWork.NewJobRequestRepo.GetRequestCondition(masterRequestCode.Value);

                listConditionCodeIn = lstNewJobRequestCondition.Select(p => p.ConditionCode).ToList();

                //selected
                List<NewJobRequestConditionDto> lstNewJobRequestConditionSelected = lstNewJobRequestCondition.Select(p => new NewJobRequestConditionDto
                {
                    IsSelected = true,
                    ConditionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.ConditionCodeNavigation.Arabic_Name : p.ConditionCodeNavigation.Name,
                    MasterRequestCode = p.MasterRequestCode,
                    ConditionCode = p.ConditionCode,
                    ConditionCategoryCode = p.ConditionCodeNavigation.ConditioncategoryCode,
                    ConditionCategoryName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.ConditionCodeNavigation.ConditionCategoryCodeNavgation.Arabic_Name : p.ConditionCodeNavigation.ConditionCategoryCodeNavgation.Name
                }).ToList();
                lstNewJobRequestConditionResult.AddRange(lstNewJobRequestConditionSelected);

            }
            //Not selected
            var lstNewJobRequestConditionNotSelected = _unitOfWork.NewJobRequestRepo.GetConditionsNotInRequestCondition(listConditionCodeIn)
             .Select(p => new NewJobRequestConditionDto
             {
                 IsSelected = false,
                 ConditionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name,
                 MasterRequestCode = masterRequestCode.GetValueOrDefault(),
                 ConditionCode = p.ConditionCode,
                 ConditionCategoryCode = p.ConditioncategoryCode,
                 ConditionCategoryName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.ConditionCategoryCodeNavgation.Arabic_Name : p.ConditionCategoryCodeNavgation.Name
             }).ToList();
            lstNewJobRequestConditionResult.AddRange(lstNewJobRequestConditionNotSelected);


            return lstNewJobRequestConditionResult;
        }



        #region Private Methods
        /// <summary>
        /// For modify or cancel requests, replaces the dto's job data with the parent request's job
        /// data and then drops the parent. The caller sees one flat object, and the job data no
        /// longer points back to its master request.
        /// </summary>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > (int)AddModifyCancelType.AddRequest)
            {
                // This requires ParentRequestNavigation and its job data to be loaded for every
                // request with MainType above AddRequest.
                masterRequestDto.ParentRequestNavigation.NewJobRequestNavigations.MasterRequestsCodeNavigation = null;
                masterRequestDto.NewJobRequestNavigations = masterRequestDto.ParentRequestNavigation.NewJobRequestNavigations;
                masterRequestDto.NewJobRequestNavigations.NewJobRequestConditionNavigations = masterRequestDto.ParentRequestNavigation.NewJobRequestNavigations.NewJobRequestConditionNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }


        /// <summary>
        /// The search's SrchMainType, not each item's MainType, decides which branch runs, so all
        /// items on the page are handled the same way.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (search.SrchMainType > (int)AddModifyCancelType.AddRequest
                && pagingResult != null
                && pagingResult.Items != null
                )
            {
                pagingResult.Items.ForEach(p =>
                {
                    p.ParentRequestNavigation.NewJobRequestNavigations.MasterRequestsCodeNavigation = null;
                    p.NewJobRequestNavigations = p.ParentRequestNavigation.NewJobRequestNavigations;
                    // Conditions are cleared before being copied across, so list items for modify
                    // or cancel searches carry no condition data.
                    p.ParentRequestNavigation.NewJobRequestNavigations.NewJobRequestConditionNavigations = null;
                    p.NewJobRequestNavigations.NewJobRequestConditionNavigations = p.ParentRequestNavigation.NewJobRequestNavigations.NewJobRequestConditionNavigations;
                    p.ParentRequestNavigation = null;
                });
            }
            else
            {
                // Each item triggers two more repository queries, one for signatures and one for
                // TrackCanceledExist, so the cost grows with page size.
                pagingResult.Items.ForEach(p =>
                {
                    p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault())
                            .Any(s => s.Approved == (int)DAL.Workflow.Enums.Signature.Approvement || s.Approved == (int)DAL.Workflow.Enums.Signature.Refuse);
                    p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                    // IsEdit is only ever set to true here, and only for the request's creator;
                    // other users keep the mapped value.
                    if (p.CreatedBy == search.SrchUserId)
                    {
                        p.IsEdit = true;
                    }

                });

            }

        }
        #endregion
    }
}
