/*
 * Serves housing-employee requests on top of MasterRequestsAppService. Reads go through
 * HousingEmployeeRequestRepo, are mapped to WfMasterRequestDto and are then reshaped: a
 * cancel-type request (MainType above Standard) shows its parent's housing details and has its
 * parent link cleared. Saves and removals combine the base class's master-request handling with
 * the housing detail row and a unit-of-work Commit. Attachments are stored or deleted only after
 * that commit. LogData is assigned to the shared unit of work before every remove and save.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Class HousingEmployeeRequestAppService
    /// </summary>
    public class HousingEmployeeRequestAppService : MasterRequestsAppService, IHousingEmployeeRequestAppService
    {
        #region Private/Public Fields

        /// <summary>
        /// The same mapper instance handed to the base constructor, kept for the mappings done in
        /// this class.
        /// </summary>
        private readonly IMapper _mapper;

        /// <summary>
        /// The same unit of work the base class receives; this class reaches the housing
        /// repository, config parameters and master-request signatures through it.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        #endregion Private/Public Fields
        #region Constructor

        /// <summary>
        /// HousingEmployee Request  Constructor
        /// </summary>
        /// <param name="unitOfWork">Unit of work object</param>
        /// <param name="mapper">Mapper object</param>
        public HousingEmployeeRequestAppService(IUnitOfWork unitOfWork, IMapper mapper)
            : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Get All Housing Employee Requests.
        /// </summary>
        /// <param name="search">Request Search</param>
        /// <returns>Paged requests.</returns>
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Overwrites any caller value so only housing-employee requests are listed; the
            // caller's search object is changed as well.
            search.SrchRequestType = (int)WFRequestTypes.forHousingEmployee;

            var searchReq = _mapper.Map<RequestSearchModel>(search);

            PagingResult<WfMasterRequest> result = _unitOfWork.HousingEmployeeRequestRepo.GetAll(searchReq);
            // An empty page is reported as NotExistException rather than returned, so callers must
            // treat that exception as "no matches".
            if (result.Count == 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            PagingResult<WfMasterRequestDto> mappedResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);

            // The original search DTO is passed because its SrchMainType and SrchUserId decide how
            // each item is reshaped.
            UpdateSearchCancelRequestBusiness(search, mappedResult);

            return mappedResult;
        }

        /// <summary>
        /// Get Housing Employee Request by its ID.
        /// </summary>
        /// <param name="id">WfMasterRequestDto ID.</param>
        /// <returns>Return WfMasterRequestDto.</returns>
        public async Task<WfMasterRequestDto> GetById(int id)
        {
            WfMasterRequest masterRequest = _unitOfWork.HousingEmployeeRequestRepo.GetById(id);

            if (masterRequest == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            WfMasterRequestDto mappedReuestResult = _mapper.Map<WfMasterRequestDto>(masterRequest);

            // The config lookup and attachment load run only when the request has a file name;
            // otherwise no attachment is fetched.
            if (!string.IsNullOrEmpty(mappedReuestResult.FileName))
            {
                // The WFWorkedAzure config value is converted to a boolean and passed to
                // GetAttachment as its flag; Convert.ToBoolean turns null into false and throws on
                // text that is not a boolean.
                var IsAzureAppSettings = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));

                await GetAttachment(mappedReuestResult, IsAzureAppSettings);
            }

            // Runs after the attachment step, so a cancel-type request returns with its parent's
            // housing details in place of its parent link.
            UpdateCancelRequestBusiness(mappedReuestResult);
            return mappedReuestResult;
        }

        /// <summary>
        /// checks has any signature infomation
        /// </summary>
        /// <param name="masterRequestCode"></param>
        /// <returns></returns>
        public bool CheckHaveAnySignatureDoneAndNotCanceled(int masterRequestCode)
        {
            return _unitOfWork.HousingEmployeeRequestRepo.CheckHaveAnySignatureDoneAndNotCanceled(masterRequestCode);
        }

        /// <summary>
        /// Same not-found rule as GetById, but reads through GetWithOutSigById and skips both
        /// attachment loading and cancel-type reshaping.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            WfMasterRequest masterRequest = _unitOfWork.HousingEmployeeRequestRepo.GetWithOutSigById(id);
            if (masterRequest != null)
                return _mapper.Map<WfMasterRequestDto>(masterRequest);

            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.HousingEmployeeRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            try
            {
                // Only a Standard request has its housing row deleted here; cancel-type requests
                // show their parent's details (see UpdateCancelRequestBusiness), so for them only
                // the base removal runs.
                if (entity.MainType == (byte)EnumRequestMainType.Standard)
                {
                    _unitOfWork.HousingEmployeeRequestRepo.Remove(entity);
                }
                await base.Remove(entity, actionBy);

                // Files are deleted only after Commit reports at least one affected row, so a
                // commit of zero rows leaves stored attachments in place.
                int result = _unitOfWork.Commit();
                if (result > 0)
                {
                    await RemoveAttachmentListFiles(entity);
                    await RemoveAttachment(entity);
                }
                return result;
            }
            catch (Exception)
            {
                // Any exception inside the try, from Commit or from file removal, surfaces as
                // NotExistException with the general error message; the not-found check above is
                // outside the try and keeps its own message.
                throw new NotExistException(ValidationMessageRes.MsgGeneralError);
            }
        }

        public async Task SaveHousingEmployeeRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;
            try
            {
                // A request that already has a code is treated as an edit; a new one gets its code
                // from Add.
                var isEdit = masterRequest.MasterRequestCode.HasValue;
                var lstMailAddresses = new System.Collections.Generic.List<EmployeeDto>();
                if (!isEdit)
                {
                    // Add and Edit both commit before attachments are saved, so a failure in
                    // SaveAttachment or in mailing leaves the saved request in place.
                    Add(masterRequest, out lstMailAddresses);
                }
                else
                {
                    Edit(masterRequest, out lstMailAddresses);
                }

                await SaveAttachment(masterRequest);
                // For an edit, a null ModifiedBy becomes 0.
                var actionBy = isEdit ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;

                // The approval notification goes to the addresses the base Add or Edit returned,
                // with no attachments.
                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, (int)WFNotificationTypes.RequestApprovalNotification, null);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as CustomException carrying only the message, so a
                // NotExistException from below reaches callers as a CustomException.
                throw new CustomException(ex.Message.ToString());
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// base.Add builds the master entity; this stages its housing navigation, commits, and
        /// writes MasterRequestCode back onto the DTO so the attachment save and email that follow
        /// refer to the stored request.
        /// </summary>
        private int Add(WfMasterRequestDto model, out System.Collections.Generic.List<EmployeeDto> lstMailAddresses)
        {
            WfMasterRequest masterRequest = base.Add(model, out lstMailAddresses, false);
            _unitOfWork.HousingEmployeeRequestRepo.Add(masterRequest.HousingEmployeeRequestNavigations);
            int result = _unitOfWork.Commit();
            model.MasterRequestCode = masterRequest.MasterRequestCode;
            return result;
        }

        private int Edit(WfMasterRequestDto model, out System.Collections.Generic.List<EmployeeDto> lstMailAddresses)
        {
            WfMasterRequest masterRequest = base.Edit(model, out lstMailAddresses, false);
            // Links the housing row to the edited request's code before staging it;
            // SaveHousingEmployeeRequest calls Edit only when that code has a value, so the 0
            // fallback is not reached from there.
            masterRequest.HousingEmployeeRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.HousingEmployeeRequestRepo.Edit(masterRequest.HousingEmployeeRequestNavigations);
            return _unitOfWork.Commit();
        }
        #endregion Private
        #region cancel request business
        /// <summary>
        /// update master request with cancel request business
        /// </summary>
        /// <param name="masterRequestDto"></param>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            // A cancel-type request takes the parent's housing details. Their back-reference is
            // nulled first and then the parent link, so the returned object holds the details with
            // no path back to a master request.
            if (masterRequestDto != null && masterRequestDto.MainType > (byte)EnumRequestMainType.Standard)
            {
                masterRequestDto.ParentRequestNavigation.HousingEmployeeRequestNavigations.MasterRequestsCodeNavigation = null;
                masterRequestDto.HousingEmployeeRequestNavigations = masterRequestDto.ParentRequestNavigation.HousingEmployeeRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        /// <summary>
        /// update search to show needed data in cancel request business
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pagingResult"></param>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            // The branch is chosen once for the whole page by the search's SrchMainType, not by
            // each item's own MainType.
            if (search.SrchMainType > (byte)EnumRequestMainType.Standard && pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    // Clearing the details' back-reference, then the parent's hold on them, then
                    // the parent link leaves each item holding only the parent's housing details.
                    p.ParentRequestNavigation.HousingEmployeeRequestNavigations.MasterRequestsCodeNavigation = null;
                    p.HousingEmployeeRequestNavigations = p.ParentRequestNavigation.HousingEmployeeRequestNavigations;
                    p.ParentRequestNavigation.HousingEmployeeRequestNavigations = null;
                    p.ParentRequestNavigation = null;
                });
            }
            else
            {
                pagingResult.Items.ForEach(p =>
                {
                    // HaveAnyApproval is true when any signature is decided Yes or No; this branch
                    // makes two repository calls per item, so its cost grows with page size.
                    p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (byte)EnumRequestApproved.Yes || s.Approved == (byte)EnumRequestApproved.No);
                    p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                    // Only the creator gets edit rights: with SrchUserId null, GetValueOrDefault
                    // gives 0 but HasValue is false, so even an item with CreatedBy 0 stays
                    // unmarked.
                    if (p.CreatedBy == search.SrchUserId.GetValueOrDefault() && search.SrchUserId.HasValue)
                    {
                        p.IsEdit = true;
                    }
                });
            }
        }
        #endregion cancel request business
    }
}
