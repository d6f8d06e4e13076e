/*
 * Handles medical insurance requests, which sit on top of the shared master request workflow in
 * the base class. Reads go through the repository and AutoMapper, then reshape each result:
 * requests with MainType above zero take their insurance detail from the parent request, and the
 * others get approval, cancel-tracking and edit flags. Writes run the duplicate check first, let
 * the base class build or update the master request, stage the insurance detail, and commit. After
 * the commit, attachments are saved and emails are sent. Removal commits before any stored files
 * are deleted.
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
    /// <summary>
    /// The constructor keeps its own references to the unit of work and mapper that it also passes
    /// to the base class, so every repository call here uses the same unit of work and one Commit
    /// saves both the base and the detail changes.
    /// </summary>
    public class MedicalInsuranceRequestAppService : MasterRequestsAppService, IMedicalInsuranceRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        public MedicalInsuranceRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        public List<MedicalInsuranceRequestStatusDto> GetMedicalInsuranceRequestStatus()
        {
            // Returns the list of insurance status options mapped to DTOs, with no filtering here.
            var result = _unitOfWork.MedicalInsuranceRequestRepo.GetMedicalInsuranceRequestStatus();
            return _mapper.Map<List<MedicalInsuranceRequestStatusDto>>(result);
        }


        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            RequestSearchModel searchModel = _mapper.Map<RequestSearchModel>(search);
            PagingResult<WfMasterRequest> result = _unitOfWork.MedicalInsuranceRequestRepo.GetAll(searchModel);
            // A search with zero matches is reported as a NotExistException, not as an empty page,
            // so callers must handle the exception.
            if (result.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            PagingResult<WfMasterRequestDto> data = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);
            UpdateSearchCancelRequestBusiness(search, data);

            return data;
        }

        /// <summary>
        /// Post-processes each page item in place. Items with MainType above zero take the parent's
        /// insurance detail and drop the parent link. Every other item costs two repository calls,
        /// one for signatures and one for cancel tracking.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        // Clearing the detail's link back to its master before moving it leaves
                        // the DTO with no path back through the parent.
                        p.ParentRequestNavigation.MedicalInsuranceRequest.MasterRequestCodeNavigation = null;
                        p.MedicalInsuranceRequest = p.ParentRequestNavigation.MedicalInsuranceRequest;

                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // True when at least one signature is marked Yes or No, meaning someone
                        // has already decided either way; signatures with any other Approved value
                        // do not count.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (byte)EnumRequestApproved.Yes || s.Approved == (byte)EnumRequestApproved.No);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                        // Both conditions are needed: without HasValue, a missing user id would
                        // become 0 and would match a CreatedBy of 0.
                        if (p.CreatedBy == search.SrchUserId.GetValueOrDefault() && search.SrchUserId.HasValue) p.IsEdit = true;
                    }
                });
            }
        }
        /// <summary>
        /// Like GetById, but it also fills in the employee's position, section and department
        /// names. When the current language is Arabic the Arabic names are used, otherwise the
        /// default names. A lookup that finds nothing leaves its name null.
        /// </summary>
        public async Task<WfMasterRequestDto> GetDetails(int id)
        {
            WfMasterRequest entity = _unitOfWork.MedicalInsuranceRequestRepo.GetDetails(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            WfMasterRequestDto wfMasterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);

            if (entity != null)
            {
                var position = _unitOfWork.WfCommenRepo.GetPositionByCode(entity.EmployeeCodeNavigation.PositionCode);
                var section = _unitOfWork.WfCommenRepo.GetSection(entity.EmployeeCodeNavigation.SectionCode);
                var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(entity.EmployeeCodeNavigation.DepartmentCode);

                wfMasterRequestDto.PositionName = (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic) ? position?.ArabicName : position?.Name;
                wfMasterRequestDto.SectionName = (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic) ? section?.ArabicName : section?.Name;
                wfMasterRequestDto.DepartmentName = (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic) ? department?.ArabicName : department?.Name;
            }

            // The attachment is loaded only when a file name is present. A configuration parameter
            // decides which storage mode GetAttachment uses.
            if (!string.IsNullOrEmpty(wfMasterRequestDto.FileName))
            {
                bool workOnAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await this.GetAttachment(wfMasterRequestDto, workOnAzure);
            }

            // Must run after mapping, because it rewrites the mapped DTO's navigation properties.
            UpdateCancelRequestBusiness(wfMasterRequestDto);

            return wfMasterRequestDto;
        }

        public async Task<WfMasterRequestDto> GetById(int id)
        {
            WfMasterRequest entity = _unitOfWork.MedicalInsuranceRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            WfMasterRequestDto wfMasterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);

            if (!string.IsNullOrEmpty(wfMasterRequestDto.FileName))
            {
                bool workOnAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await this.GetAttachment(wfMasterRequestDto, workOnAzure);
            }

            UpdateCancelRequestBusiness(wfMasterRequestDto);

            return wfMasterRequestDto;
        }

        /// <summary>
        /// Skips attachment loading entirely, and uses the repository's variant that leaves out
        /// signatures.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            WfMasterRequest entity = _unitOfWork.MedicalInsuranceRequestRepo.GetWithOutSigById(id);

            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            WfMasterRequestDto wfMasterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);

            UpdateCancelRequestBusiness(wfMasterRequestDto);

            return wfMasterRequestDto;
        }

        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            // Applies the same MainType above zero rewrite as the search path to a single DTO; a
            // null DTO passes through unchanged.
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.ParentRequestNavigation.MedicalInsuranceRequest.MasterRequestCodeNavigation = null;
                masterRequestDto.MedicalInsuranceRequest = masterRequestDto.ParentRequestNavigation.MedicalInsuranceRequest;

                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        public int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            // The duplicate check runs before anything is staged, so a rejected request leaves
            // nothing pending in the unit of work.
            CheckDuplicateRequest(model);
            WfMasterRequest masterRequest = base.Add(model, out lstMailAddresses, false);
            _unitOfWork.MedicalInsuranceRequestRepo.Add(masterRequest.MedicalInsuranceRequest);
            var result = _unitOfWork.Commit();
            // The code is copied back only after Commit, so that later steps working from the same
            // DTO, such as attachment saving, see the stored key.
            model.MasterRequestCode = masterRequest.MasterRequestCode;

            return result;
        }

        public int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            // The request being edited is excluded from the search, so it cannot clash with
            // itself.
            CheckDuplicateRequest(model, model.MasterRequestCode);
            WfMasterRequest masterRequest = base.Edit(model, out lstMailAddresses, false);
            // Relinks the detail to its master; a null code becomes 0.
            masterRequest.MedicalInsuranceRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();

            _unitOfWork.MedicalInsuranceRequestRepo.Edit(masterRequest.MedicalInsuranceRequest);
            return _unitOfWork.Commit();
        }

        public async Task SaveMedicalInsuranceRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;

            try
            {
                // A DTO with no MasterRequestCode is treated as new; one with a code is treated as
                // an edit.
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

                await base.SaveAttachmentListFiles(masterRequest);
                // On edit the sender is ModifiedBy, or 0 when that is unset; on add it is
                // CreatedBy.
                int actionBy = (isEdit) ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                base.checkAndSendEmail(masterRequest, lstMailAddresses, actionBy);
            }
            catch (Exception ex)
            {
                // Every failure, including NotExistException and the duplicate errors, is rethrown
                // as a CustomException that carries only the message, so the original exception
                // type and stack trace are lost.
                throw new CustomException(ex.Message.ToString());
            }
        }

        public void CheckDuplicateRequest(WfMasterRequestDto model, int? ExecludedMasterRequestCode = null)
        {
            // Gets the employee's existing requests of the same request type from the repository,
            // leaving out the excluded code. The status below picks which duplicate rules apply.
            // For example, a new request for both the employee and the family fails if an existing
            // HimSelf request exists, or if a family member's ID number matches one on an existing
            // family request.
            List<MedicalInsuranceRequest> duplicatedRequests = _unitOfWork.MedicalInsuranceRequestRepo.GetEmployeeMedicalInsuranceRequestsNotRefused(model.EmployeeCode.GetValueOrDefault(), model.RequestTypeCode, ExecludedMasterRequestCode);

            switch ((MedicalInsuranceStatus)model.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode)
            {
                case MedicalInsuranceStatus.HimSelf:
                    CheckDuplicateHimSelf(duplicatedRequests);
                    break;

                case MedicalInsuranceStatus.HisFamily:
                    CheckDuplicateFamily(model, duplicatedRequests);

                    break;
                case MedicalInsuranceStatus.HimSelfAndHisFamily:
                    CheckDuplicateHimSelf(duplicatedRequests);
                    CheckDuplicateFamily(model, duplicatedRequests);
                    break;


                // Any other status code skips both checks.
                default:
                    break;
            }

        }

        private static void CheckDuplicateFamily(WfMasterRequestDto model, List<MedicalInsuranceRequest> requests)
        {

            // This is a deferred query, so it is enumerated again for each Contains call below. ID
            // numbers are compared by exact string equality.
            IEnumerable<string> modelFamilyIdNumbers = model.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers.Select(x => x.IdNumber);

            // Only requests whose status includes the family are searched. A member on a
            // HimSelf-only request can never cause a clash.
            bool haveDuplicate = requests.Where(p => p.MedicalInsuranceRequestStatusCode == (int)MedicalInsuranceStatus.HisFamily || p.MedicalInsuranceRequestStatusCode == (int)MedicalInsuranceStatus.HimSelfAndHisFamily)
              .SelectMany(p => p.MedicalInsuranceRequestFamilyMembers).Any(p => modelFamilyIdNumbers.Contains(p.IdNumber));


            if (haveDuplicate)
            {
                throw new CustomException(AdministrativeRequestsRes.MsgDuplicateMedicalInsuranceRequestHisFamily);
            }
        }

        private static void CheckDuplicateHimSelf(List<MedicalInsuranceRequest> requests)
        {
            // A new request covering the employee clashes with any existing request whose status
            // also covers the employee.
            if (requests.Any(p => p.MedicalInsuranceRequestStatusCode == (int)MedicalInsuranceStatus.HimSelf || p.MedicalInsuranceRequestStatusCode == (int)MedicalInsuranceStatus.HimSelfAndHisFamily))
            {
                throw new CustomException(AdministrativeRequestsRes.MsgDuplicateMedicalInsuranceRequestHimSelf);
            }
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = LogData;

            WfMasterRequest entity = _unitOfWork.MedicalInsuranceRequestRepo.GetById(id);

            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // The insurance detail is deleted explicitly only when MainType is 0; otherwise only
            // the base removal runs.
            if (entity.MainType == 0)
            {
                _unitOfWork.MedicalInsuranceRequestRepo.Remove(entity);
            }
            await base.Remove(entity, actionBy);

            int result = _unitOfWork.Commit();

            // Stored files are deleted only when the commit reports affected rows, so a failed
            // database delete leaves the files in place.
            if (result > 0)
            {
                await this.RemoveAttachmentListFiles(entity);
                await this.RemoveAttachment(entity);
            }

            return result;
        }
    }
}
