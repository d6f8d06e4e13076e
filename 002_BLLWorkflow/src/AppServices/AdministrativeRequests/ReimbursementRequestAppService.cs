/*
 * Serves reimbursement requests by narrowing the shared master-request repositories and base-class
 * flow to the reimbursement type. Reads map entities to DTOs through AutoMapper and throw
 * NotExistException when nothing is found. GetAll adds approval, cancel and edit flags to
 * main-type rows, and GetDetails adds position, section and department names in the current
 * language. Add and Edit run the base master-request step, stage the reimbursement detail row,
 * then call Commit. Remove commits before deleting attachment files, so files are touched only
 * after rows are saved.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entities = DAL.Workflow.Entities;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Reimbursement requests on the shared master-request flow; the detail row marks the master
    /// request as a reimbursement. Mail recipients go back to the caller.
    /// </summary>
    public class ReimbursementRequestAppService : MasterRequestsAppService, IReimbursementRequestAppService
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// Kept here as well as passed to the base, so this class reaches the reimbursement and
        /// master-request repositories directly.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public ReimbursementRequestAppService(IUnitOfWork unitOfWork,
                                    IMapper mapper
        ) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Writes the reimbursement type into the caller's own search object, so the caller sees
        /// the change, then maps it to the repository's RequestSearchModel.
        /// </summary>
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            search.SrchRequestType = (int)RequestType.Reimbursement;
            RequestSearchModel _search = _mapper.Map<RequestSearchModel>(search);
            PagingResult<Entities.WfMasterRequest> data = _unitOfWork.ReimbursementRequestRepo.GetAll(_search);
            // An empty page is an error here: callers get NotExistException, never an empty
            // result.
            if (data.Count == 0) throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            PagingResult<WfMasterRequestDto> pagingResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(data);
            if (pagingResult.Items != null)
            {
                // Only rows with MainType 0 get the flags, and each such row costs two repository
                // calls, so a page of 20 main rows makes 40 lookups. A null MasterRequestCode is
                // looked up as 0. HaveAnyApproval is true once any signature is Approved or
                // NotApproved. IsEdit is set only for the creator and otherwise keeps its mapped
                // value.
                pagingResult.Items.Where(p => p.MainType == 0).ToList().ForEach(p =>
                {
                    p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (int)ApprovedTypes.Approved || s.Approved == (int)ApprovedTypes.NotApproved);
                    p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                    if (p.CreatedBy == search.SrchUserId)
                        p.IsEdit = true;
                });
            }
            return pagingResult;
        }

        public WfMasterRequestDto GetDetails(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.ReimbursementRequestRepo.GetDetails(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var result = _mapper.Map<WfMasterRequestDto>(data);
            // The detail query must load EmployeeCodeNavigation, since its three codes drive these
            // lookups; a lookup that finds nothing leaves that name null.
            Entities.Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(data.EmployeeCodeNavigation.PositionCode);
            Entities.Section section = _unitOfWork.WfCommenRepo.GetSection(data.EmployeeCodeNavigation.SectionCode);
            Entities.Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(data.EmployeeCodeNavigation.DepartmentCode);

            // An Arabic UI gets ArabicName, and any other language gets the English Name.
            bool isArabic = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;
            result.PositionName = isArabic ? position?.ArabicName : position?.Name;
            result.SectionName = isArabic ? section?.ArabicName : section?.Name;
            result.DepartmentName = isArabic ? department?.ArabicName : department?.Name;
            return result;
        }

        public WfMasterRequestDto GetById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.ReimbursementRequestRepo.GetById(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            return _mapper.Map<WfMasterRequestDto>(data);
        }

        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            Entities.WfMasterRequest data = _unitOfWork.ReimbursementRequestRepo.GetWithOutSigById(id);
            if (data == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            return _mapper.Map<WfMasterRequestDto>(data);
        }

        public int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            Entities.WfMasterRequest data = base.Add(model, out lstMailAddresses, false);
            // The detail row points at the master entity by navigation, so the single Commit saves
            // both and assigns the key, which is then copied back onto the model; the method
            // returns Commit's count.
            _unitOfWork.ReimbursementRequestRepo.Add(new ReimbursementRequest { MasterRequestCodeNavigation = data });
            int result = _unitOfWork.Commit();
            model.MasterRequestCode = data.MasterRequestCode;
            return result;
        }

        public int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            base.Edit(model, out lstMailAddresses, false);
            // The detail row is built with only its key, so it carries nothing but the link to the
            // master request; a null code becomes 0.
            _unitOfWork.ReimbursementRequestRepo.Edit(new ReimbursementRequest { MasterRequestCode = model.MasterRequestCode.GetValueOrDefault() });
            return _unitOfWork.Commit();
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            // Copies this service's LogData onto the unit of work before any removal is staged.
            _unitOfWork.LogData = LogData;
            Entities.WfMasterRequest entity = _unitOfWork.ReimbursementRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Derived requests share their parent's detail row, which stays.
            if (entity.MainType == 0)
                _unitOfWork.ReimbursementRequestRepo.Remove(entity);

            await base.Remove(entity, actionBy);
            int result = _unitOfWork.Commit();
            // Files are deleted only when Commit reports saved rows, so a commit that saves
            // nothing leaves the attachments in place; list files go before the request's own
            // attachment.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }
    }
}
