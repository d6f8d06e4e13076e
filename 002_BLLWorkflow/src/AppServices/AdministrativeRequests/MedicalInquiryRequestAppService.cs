/*
 * Serves medical inquiry requests on the shared master-request service. Repository reads are
 * mapped to WfMasterRequestDto, and sub-request rows are given the parent's MedicalInquiryRequest.
 * Writes stage the master request and its inquiry detail for a single Commit, then notify. Add and
 * Edit first fill in missing Hijri dates and the request type. They then enforce a monthly request
 * limit and a financial-effects-month rule on the inquiry period. GetDetails also resolves the
 * employee's position, section and department names in the current language.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow.Helper;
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
    public class MedicalInquiryRequestAppService : MasterRequestsAppService, IMedicalInquiryRequestAppService
    {
        #region Feilds
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        #endregion Feilds

        #region Constructors
        public MedicalInquiryRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        #endregion Constructors

        #region GetAll
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // The search is forced to medical inquiry requests, overwriting the caller's type on
            // the passed DTO.
            search.SrchRequestType = (int)RequestType.MedicalInquiryRequest;
            var srchModel = _mapper.Map<RequestSearchModel>(search);
            var lstResult = _unitOfWork.MedicalInquiryRequestRepo.GetAll(srchModel);
            // A search with no hits throws NotExistException instead of returning an empty page.
            if (lstResult.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var result = _mapper.Map<PagingResult<WfMasterRequestDto>>(lstResult);
            UpdateSearchCancelRequestBusiness(search, result);
            return result;
        }

        /// <summary>
        /// Sub-request rows take the parent's inquiry detail and lose the parent. The rest get
        /// HaveAnyApproval, TrackCanceledExist and IsEdit, with two repository calls per row.
        /// IsEdit is only ever set to true, and only for rows created by SrchUserId.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > 0)
                    {
                        // The inquiry's link back to its master request is cleared before the
                        // inquiry is moved onto this row. ParentRequestNavigation and its inquiry
                        // must be loaded here, or this throws.
                        p.ParentRequestNavigation.MedicalInquiryRequest.MasterRequestCodeNavigation = null;
                        p.MedicalInquiryRequest = p.ParentRequestNavigation.MedicalInquiryRequest;
                        p.ParentRequestNavigation = null;
                    }else
                    {
                        // Any signature already approved or rejected counts, while pending ones do
                        // not. A null MasterRequestCode is queried as 0.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (byte)EnumRequestApproved.Yes || s.Approved == (byte)EnumRequestApproved.No);

                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());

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
            var result = _unitOfWork.MedicalInquiryRequestRepo.GetDetails(id);
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            // These lookups read from the entity's employee navigation, which must be loaded. A
            // lookup that finds nothing leaves the matching name null through the ?. operators.
            var titleDto = _unitOfWork.WfCommenRepo.GetPositionByCode(result.EmployeeCodeNavigation.PositionCode);
            var sectionDTO = _unitOfWork.WfCommenRepo.GetSection(result.EmployeeCodeNavigation.SectionCode);
            var departmentDto = _unitOfWork.WfCommenRepo.GetDepartmentByCode(result.EmployeeCodeNavigation.DepartmentCode);

            // Arabic names are used only when the current language is Arabic; every other language
            // gets Name.
            masterRequestDto.PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? titleDto?.ArabicName : titleDto?.Name;
            masterRequestDto.SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? sectionDTO?.ArabicName : sectionDTO?.Name;
            masterRequestDto.DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? departmentDto?.ArabicName : departmentDto?.Name;
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }
        #endregion Get Details Request

        #region Get Request Details with OutSignature
        public WfMasterRequestDto GetById(int id)
        {
            var result = _unitOfWork.MedicalInquiryRequestRepo.GetById(id);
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
            var result = _unitOfWork.MedicalInquiryRequestRepo.GetWithOutSigById(id);
            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }

        /// <summary>
        /// This is the same reshaping as in the search, applied to a single DTO. A null DTO, or a
        /// top-level request with MainType 0 or less, is left untouched.
        /// </summary>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.ParentRequestNavigation.MedicalInquiryRequest.MasterRequestCodeNavigation = null;
                masterRequestDto.MedicalInquiryRequest = masterRequestDto.ParentRequestNavigation.MedicalInquiryRequest;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        #endregion Get Details Request With Out Signature By Id

        #region AddRequest

        public int Add(WfMasterRequestDto model)
        {
            // SetProperty runs first so that the filled Hijri dates and request type are on the
            // model before it is validated and passed to base.Add.
            SetProperty(model);

            CheckValidateDuplicateRequest(model);

            List<EmployeeDto> listEmployeeDto;
            var mainEntity = base.Add(model, out listEmployeeDto, false);
            _unitOfWork.MedicalInquiryRequestRepo.Add(mainEntity.MedicalInquiryRequest);
            var result = _unitOfWork.Commit();
            // The code is copied from the entity after Commit, so the notification is built with
            // the saved request's code.
            model.MasterRequestCode = mainEntity.MasterRequestCode;
            var CreatedBy = model.CreatedBy;

            checkAndSendEmail(model, listEmployeeDto, CreatedBy, (int)NotificationsSendType.Normal);

            return result;
        }

        /// <summary>
        /// Only empty Hijri strings are filled, so a Hijri date sent by the caller is kept as
        /// given. The conversion passes an adjustment value from HijriAdjustmentDays. A
        /// RequestTypeCode of 0 is treated as unset.
        /// </summary>
        private static void SetProperty(WfMasterRequestDto model)
        {
            if (string.IsNullOrEmpty(model.MedicalInquiryRequest.FromDateHijri))
            {
                model.MedicalInquiryRequest.FromDateHijri = DateUtilities.ConvertDateToHijri(model.MedicalInquiryRequest.FromDate, (int)HijriAdjustmentDays.NumberOfDaysToAddAndSubtract);
            }

            if (string.IsNullOrEmpty(model.MedicalInquiryRequest.ToDateHijri))
            {
                model.MedicalInquiryRequest.ToDateHijri = DateUtilities.ConvertDateToHijri(model.MedicalInquiryRequest.ToDate, (int)HijriAdjustmentDays.NumberOfDaysToAddAndSubtract);
            }

            if (model.RequestTypeCode == 0)
            {
                model.RequestTypeCode = (short)RequestType.MedicalInquiryRequest;
            }
        }

        /// <summary>
        /// The monthly limit is checked against the employee, the request date and the model's own
        /// MasterRequestCode, with nulls read as 0 or DateTime.MinValue. The inquiry's FromDate and
        /// ToDate must then satisfy the financial-effects-month rule. The first rule that fails
        /// throws CustomException, and nothing is staged.
        /// </summary>
        public void CheckValidateDuplicateRequest(WfMasterRequestDto model)
        {
            if (!_unitOfWork.MedicalInquiryRequestRepo.CheckValidateNumberOfRequestedPerMonth(model.EmployeeCode.GetValueOrDefault(), model.RequestDate.GetValueOrDefault(), model.MasterRequestCode))
            {
                throw new CustomException(WorkflowCommonRes.MsgNumberOfRequestedPerMonthValidator);
            }

            if (!_unitOfWork.MedicalInquiryRequestRepo.CheckValidateRequestDateDependentOnFinancialEffectsMonth(model.MedicalInquiryRequest.FromDate, model.MedicalInquiryRequest.ToDate))
            {
                throw new CustomException(WorkflowCommonRes.MsgRequestDateDependentOnFinancialEffectsMonthValidator);
            }
        }

        #endregion AddRequest

        #region Edit

        public int Edit(WfMasterRequestDto model)
        {
            SetProperty(model);

            CheckValidateDuplicateRequest(model);

            List<EmployeeDto> lstEmployeeDto;
            var mainEntity = base.Edit(model, out lstEmployeeDto, false);
            // The inquiry row is keyed to the master request being edited; a null code becomes 0.
            mainEntity.MedicalInquiryRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            _unitOfWork.MedicalInquiryRequestRepo.Edit(mainEntity.MedicalInquiryRequest);
            var result = _unitOfWork.Commit();
            // A null ModifiedBy is passed to the notification as user 0.
            var ModifiedBy = model.ModifiedBy.GetValueOrDefault();

            checkAndSendEmail(model, lstEmployeeDto, ModifiedBy, (int)NotificationsSendType.Normal);
            return result;
        }

        #endregion Edit

        #region Remove
        public async Task<int> Remove(int id, int actionBy)
        {
            // LogData is copied onto the unit of work before the lookup and the removals that
            // follow.
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.MedicalInquiryRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            // The inquiry entity is removed explicitly only for Direct requests, while base.Remove
            // runs for every type.
            if (entity.MainType == (int)SubRequestType.Direct)
            {
                _unitOfWork.MedicalInquiryRequestRepo.Remove(entity);
            }

            await base.Remove(entity, actionBy);
            var result = _unitOfWork.Commit();
            // Attachments are deleted only when Commit reports affected rows, so nothing is
            // removed if the database delete did not take effect.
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
