/*
 * Serves introduction-letter requests on top of MasterRequestsAppService. Listing, detail and
 * by-id reads go through IntroductionletterRequestRepo and are mapped to WfMasterRequestDto. A
 * cancel-type request (MainType above Standard) gets the parent's letter details in place of its
 * parent link. Saves first check for an overlapping request by the same employee for the same
 * letter type and date, then let the base class build the master entity, commit, store the
 * attachment files and send an approval notification with them. Removal, letter-type and authority
 * lookups, and a mail to the employee once a request is answered complete the service.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Class IntroductionletterRequestAppService
    /// </summary>
    public class IntroductionletterRequestAppService : MasterRequestsAppService, IIntroductionletterRequestAppService
    {
        #region Private/Public Fields

        /// <summary>
        /// The same mapper passed to the base constructor; used here for the search, request and
        /// lookup mappings.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// The same unit of work the base class receives; it reaches the letter repository, common
        /// lookups, employees, signatures and config parameters.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        #endregion Private/Public Fields
        #region Constructor

        /// <summary>
        /// Introduction letter Request Constructor
        /// </summary>
        /// <param name="unitOfWork">Unit of work object</param>
        /// <param name="mapper">Mapper object</param>
        public IntroductionletterRequestAppService(IUnitOfWork unitOfWork, IMapper mapper)
            : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Get Introduction letter Requests.
        /// </summary>
        /// <param name="search">Request Search</param>
        /// <returns>Paged requests.</returns>
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Overwrites the caller's request type so only introduction-letter requests are
            // listed; the passed search object is changed as well.
            search.SrchRequestType = (int)WFRequestTypes.forIntroductionLetter;

            var searchReq = _mapper.Map<RequestSearchModel>(search);

            PagingResult<WfMasterRequest> result = _unitOfWork.IntroductionletterRequestRepo.GetAll(searchReq);
            // No matches is an error, not an empty page: callers get NotExistException.
            if (result.Count == 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            PagingResult<WfMasterRequestDto> mappedResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);

            UpdateSearchCancelRequestBusiness(search, mappedResult);

            return mappedResult;
        }

        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            // Each item is handled by its own MainType, so one page can mix reshaped cancel-type
            // items and standard items that carry approval flags.
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > (byte)EnumRequestMainType.Standard)
                    {
                        // The letter details' back-reference is nulled before they move onto the
                        // item, and then the parent link is dropped, so the item holds the
                        // parent's details with no path back to a master request.
                        p.ParentRequestNavigation.IntroductionletterRequest.MasterRequestCodeNavigation = null;
                        p.IntroductionletterRequest = p.ParentRequestNavigation.IntroductionletterRequest;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        // A standard item counts as approved when any signature is Yes or No; with
                        // two repository calls per item, the cost grows with page size.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (byte)EnumRequestApproved.Yes || s.Approved == (byte)EnumRequestApproved.No);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                        // IsEdit is set only for the creator; a null SrchUserId reads as 0 but
                        // fails HasValue, so then no item is marked.
                        if (p.CreatedBy == search.SrchUserId.GetValueOrDefault() && search.SrchUserId.HasValue)
                        {
                            p.IsEdit = true;
                        }
                    }

                });
            }
        }

        /// <summary>
        /// Get Introduction letter Request details by its ID.
        /// </summary>
        /// <param name="id">WfMasterRequestDto ID.</param>
        /// <returns>Return WfMasterRequestDto.</returns>
        public async Task<WfMasterRequestDto> GetDetails(int id)
        {
            // Uses the repository's own GetDetails query rather than GetById, and adds position,
            // section and department names to the result.
            WfMasterRequest masterRequest = _unitOfWork.IntroductionletterRequestRepo.GetDetails(id);
            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Assumes the employee navigation is loaded; a missing position, section or
            // department leaves its name null below.
            Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(masterRequest.EmployeeCodeNavigation.PositionCode);
            Section section = _unitOfWork.WfCommenRepo.GetSection(masterRequest.EmployeeCodeNavigation.SectionCode);
            Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(masterRequest.EmployeeCodeNavigation.DepartmentCode);
            var mappedReuestResult = _mapper.Map<WfMasterRequestDto>(masterRequest);
            // Names follow the current application language: Arabic uses ArabicName, any other
            // language uses Name.
            mappedReuestResult.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name;
            mappedReuestResult.SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name;
            mappedReuestResult.DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name;

            if (mappedReuestResult == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // Attachment files are loaded only when the request lists at least one.
            if (mappedReuestResult.WfMasterRequestsFiles.Count() != 0)
            {
                await GetAttachmentListFiles(mappedReuestResult);
            }
            // The returned object is a new mapping of the enriched DTO, and cancel-type reshaping
            // is applied to that mapping rather than to mappedReuestResult.
            var result = _mapper.Map<WfMasterRequestDto>(mappedReuestResult);

            UpdateCancelRequestBusiness(result);
            return result;
        }

        /// <summary>
        /// update master request with cancel request business
        /// </summary>
        /// <param name="masterRequestDto"></param>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > (byte)EnumRequestMainType.Standard)
            {
                masterRequestDto.ParentRequestNavigation.IntroductionletterRequest.MasterRequestCodeNavigation = null;
                masterRequestDto.IntroductionletterRequest = masterRequestDto.ParentRequestNavigation.IntroductionletterRequest;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        /// <summary>
        /// Same load, attachment and cancel steps as GetDetails, but without the position, section
        /// and department names.
        /// </summary>
        public async Task<WfMasterRequestDto> GetById(int id)
        {
            WfMasterRequest masterRequest = _unitOfWork.IntroductionletterRequestRepo.GetById(id);

            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var mappedReuestResult = _mapper.Map<WfMasterRequestDto>(masterRequest);

            if (mappedReuestResult.WfMasterRequestsFiles.Count() != 0)
            {
                await GetAttachmentListFiles(mappedReuestResult);
            }

            UpdateCancelRequestBusiness(mappedReuestResult);
            return mappedReuestResult;
        }

        /// <summary>
        /// Reads through GetWithOutSigById and skips attachment loading, but still applies
        /// cancel-type reshaping.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            WfMasterRequest masterRequest = _unitOfWork.IntroductionletterRequestRepo.GetWithOutSigById(id);

            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var mappedReuestResult = _mapper.Map<WfMasterRequestDto>(masterRequest);
            UpdateCancelRequestBusiness(mappedReuestResult);
            return mappedReuestResult;
        }

        /// <summary>
        /// The overlap check runs before base.Add, so a duplicate throws before this method stages
        /// anything. After Commit, the stored MasterRequestCode is written back onto the DTO for
        /// the attachment save and email that follow.
        /// </summary>
        private int Add(WfMasterRequestDto model, out System.Collections.Generic.List<EmployeeDto> lstMailAddresses)
        {
            CheckValidateDuplicateRequest(model);
            WfMasterRequest masterRequest = base.Add(model, out lstMailAddresses, false);
            _unitOfWork.IntroductionletterRequestRepo.Add(masterRequest.IntroductionletterRequest);
            int result = _unitOfWork.Commit();
            model.MasterRequestCode = masterRequest.MasterRequestCode;
            return result;
        }

        /// <summary>
        /// Asks the repository for requests with the same employee (0 when EmployeeCode is null),
        /// letter type and request date, passing the request's own code, which is null on add. Any
        /// match throws MsgEmployeeHaveOverlappedRequests. model.IntroductionletterRequest is read
        /// directly, so it must be set.
        /// </summary>
        public void CheckValidateDuplicateRequest(WfMasterRequestDto model)
        {
            var duplicateRequest = _unitOfWork.IntroductionletterRequestRepo.CheckValidateDuplicateRequest(model.EmployeeCode.GetValueOrDefault(), model.IntroductionletterRequest.LetterTypeCode, model.RequestDate, model.MasterRequestCode);

            if (duplicateRequest.Any())
            {
                throw new CustomException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequests);
            }
        }

        private int Edit(WfMasterRequestDto model, out System.Collections.Generic.List<EmployeeDto> lstMailAddresses)
        {
            CheckValidateDuplicateRequest(model);
            WfMasterRequest masterRequest = base.Edit(model, out lstMailAddresses, false);
            // Links the letter row to the edited request's code; SaveIntroductionletterRequest
            // calls Edit only when that code has a value.
            masterRequest.IntroductionletterRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.IntroductionletterRequestRepo.Edit(masterRequest.IntroductionletterRequest);
            return _unitOfWork.Commit();
        }

        #region Masters

        /// <summary>
        /// This method has no catch, so NotExistException and commit or file errors reach the
        /// caller with their own types.
        /// </summary>
        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.IntroductionletterRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            // Only a Standard request has its letter row removed here; a cancel-type request shows
            // its parent's details, so for it only the base removal runs.
            if (entity.MainType == (byte)EnumRequestMainType.Standard)
            {
                _unitOfWork.IntroductionletterRequestRepo.Remove(entity);
            }
            await base.Remove(entity, actionBy);
            int result = _unitOfWork.Commit();
            // Files are removed only when Commit reports affected rows; a commit of zero rows
            // leaves them stored.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }

        /// <summary>
        /// Lookup list of letter types, mapped to DTOs.
        /// </summary>
        public System.Collections.Generic.List<letterTypeDto> GetletterTypes()
        {
            System.Collections.Generic.List<LetterType> result = _unitOfWork.IntroductionletterRequestRepo.GetletterTypes();
            return _mapper.Map<System.Collections.Generic.List<letterTypeDto>>(result);
        }
        /// <summary>
        /// Lookup list of letter authorities, mapped to DTOs.
        /// </summary>
        public System.Collections.Generic.List<Models.Workflow.BasicData.Dto.LetterAuthorityDto> GetLetterAuthorities()
        {
            System.Collections.Generic.List<DAL.Workflow.Entities.BasicData.LetterAuthority> result = _unitOfWork.IntroductionletterRequestRepo.GetLetterAuthorities();
            return _mapper.Map<System.Collections.Generic.List<Models.Workflow.BasicData.Dto.LetterAuthorityDto>>(result);
        }

        /// <summary>
        /// Mails the request's employee with RequestAnsweringNotification and the request's
        /// attachments; nothing is sent when the mapping is null or SendMailData.IsSendMail is
        /// false.
        /// </summary>
        public async Task SendEmailAfterApprovingRequest(int id, int actionBy)
        {
            WfMasterRequest masterRequest = _unitOfWork.IntroductionletterRequestRepo.GetById(id);
            WfMasterRequestDto mappedReuestResult = _mapper.Map<WfMasterRequestDto>(masterRequest);

            if (mappedReuestResult != null && SendMailData.IsSendMail)
            {
                System.Collections.Generic.List<System.Net.Mail.Attachment> lstAttachments = new System.Collections.Generic.List<System.Net.Mail.Attachment>();
                // Passes false here; on save the same flag is true only for a new request.
                lstAttachments = await CheckGetAttachmentTomail(mappedReuestResult, lstAttachments, false);
                // Get Employee Email
                var employee = MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(masterRequest.EmployeeCode));

                var lstMailAddresses = new System.Collections.Generic.List<EmployeeDto>() { employee };

                // With IsGeneralPassword set, every recipient address is replaced by the
                // AlternateReceiveEmail config value, so the employee's own address is not used.
                if (SendMailData.IsGeneralPassword)
                {
                    var alternateReceiveEmail = Convert.ToString(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AlternateReceiveEmail)));
                    lstMailAddresses.ForEach(x => { x.EMail = alternateReceiveEmail; });
                }

                SendEmail(mappedReuestResult, lstMailAddresses, actionBy, SendMailData.IsSendMail, (int)WFNotificationTypes.RequestAnsweringNotification, lstAttachments);

            }
        }

        /// <summary>
        /// A request that already has a MasterRequestCode is edited; one without a code is added
        /// and receives its code from Add.
        /// </summary>
        public async Task SaveIntroductionletterRequest(WfMasterRequestDto masterRequest)
        {
            _unitOfWork.LogData = LogData;
            try
            {
                var isEdit = masterRequest.MasterRequestCode.HasValue;
                var lstMailAddresses = new System.Collections.Generic.List<EmployeeDto>();
                if (!isEdit)
                {

                    Add(masterRequest, out lstMailAddresses);
                }
                else
                {

                    Edit(masterRequest, out lstMailAddresses);
                }
                // Add or Edit has already committed at this point, so a failure in saving files or
                // in mailing leaves the request stored.
                await SaveAttachmentListFiles(masterRequest);
                var actionBy = isEdit ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                System.Collections.Generic.List<System.Net.Mail.Attachment> lstAttachments = new System.Collections.Generic.List<System.Net.Mail.Attachment>();
                // The third argument is true only for a new request.
                lstAttachments = await CheckGetAttachmentTomail(masterRequest, lstAttachments, !isEdit);
                // The approval notification goes to the addresses the base Add or Edit returned,
                // with the collected attachments.
                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, (int)WFNotificationTypes.RequestApprovalNotification, lstAttachments);

            }
            catch (System.Exception ex)
            {
                // Every failure, including the overlap check's CustomException and any
                // NotExistException, is rethrown as CustomException with only the message.
                throw new CustomException(ex.Message.ToString());
            }
        }


        #endregion Masters

        #endregion Public Methods
    }
}
