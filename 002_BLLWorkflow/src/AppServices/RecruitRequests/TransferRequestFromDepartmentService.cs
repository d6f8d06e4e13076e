/*
 * Handles department transfer requests as one kind of workflow master request, building on
 * MasterRequestsAppService for the shared master-request add, edit, remove, condition and
 * attachment steps. Reads map repository entities to WfMasterRequestDto, then fill display names
 * in Arabic or the other language according to the current application language. For follow-up
 * requests (MainType above MainRequest), reads replace the request's transfer data with the parent
 * request's. Saving takes the employee's current placement as the old placement, adds or edits the
 * master request and transfer record, commits, and then sends notification mail. Writes copy
 * LogData into the unit of work first.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.RecruitRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using Models.Workflow;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Encryption;
using System.Dynamic;
using Models.Workflow.BasicData.Dto;
using BLL.Workflow._IAppServices.BasicData;
using Models.Workflow.RecruitRequests.Dto;

namespace BLL.Workflow.AppServices.RecruitRequests
{
    /// <summary>
    /// Keeps its own references to the unit of work and mapper, which are the same instances passed
    /// to the base constructor.
    /// </summary>
    public class TransferRequestFromDepartmentService : MasterRequestsAppService, ITransferRequestFromDepartmentService, ILogData, ISendMailData
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        #region CTOR

        public TransferRequestFromDepartmentService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        #endregion

        #region CRUD
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Forces the request type to this service's type, overwriting whatever the caller set,
            // before the search is mapped to the repository model.
            search.SrchRequestType = RequestsType.TransferRequestFromDepartment;
            var srch = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.TransferRequestFromDepartmentRepo.GetAll(srch);
            // An empty result throws NotExistException instead of returning an empty page, so
            // callers must treat that exception as "no rows".
            if (result.Count == 0) throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            var mapingResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);
            // Post-processes the rows differently for follow-up searches (SrchMainType > 0) and
            // main-request searches. See UpdateSearchCancelRequestBusiness.
            UpdateSearchCancelRequestBusiness(search, mapingResult);

            return mapingResult;
        }

        public WfMasterRequestDto GetById(int id)
        {
            // True selects the Arabic name fields throughout this method, and false selects the
            // plain Name fields.
            var currentLang = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;
            var data = _unitOfWork.TransferRequestFromDepartmentRepo.GetByIdWithOldDataNavigations(id);
            if (data == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var result = _mapper.Map<WfMasterRequestDto>(data);

            // The parent swap runs before any names are filled, so for a follow-up request every
            // name below comes from the parent's transfer data.
            UpdateCancelRequestBusiness(result);
            // A cost centre that is empty or "0" counts as none, and CostCenterName is left as
            // mapped. A lookup that returns null yields a null name through "?.".
            if (!String.IsNullOrEmpty(result.TransferRequestNavigations.CostCenter) && result.TransferRequestNavigations.CostCenter != "0")
            {
                var costCenter = _unitOfWork.WfCommenRepo.GetCostCenterbyCostCenter(result.TransferRequestNavigations.CostCenter);

                result.TransferRequestNavigations.CostCenterName = currentLang == true ? costCenter?.Arabic_Name : costCenter?.Name;
            }
            // The old department, division, position and section navigations are read without null
            // checks, so the repository query must have loaded all four.
            result.TransferRequestNavigations.OldDepartmentName = currentLang == true ? result.TransferRequestNavigations.OldDepartmentCodeNavigation.ArabicName : result.TransferRequestNavigations.OldDepartmentCodeNavigation.Name;
            result.TransferRequestNavigations.OldDivisionName = currentLang == true ? result.TransferRequestNavigations.OldDivisionCodeNavigation.ArabicName : result.TransferRequestNavigations.OldDivisionCodeNavigation.Name;
            result.TransferRequestNavigations.OldPositionName = currentLang == true ? result.TransferRequestNavigations.OldPositionCodeNavigation.Arabic_Name : result.TransferRequestNavigations.OldPositionCodeNavigation.Name;
            result.TransferRequestNavigations.OldSectionName = currentLang == true ? result.TransferRequestNavigations.OldSectionCodeNavigation.ArabicName : result.TransferRequestNavigations.OldSectionCodeNavigation.Name;

            // Reads the level code from the mapped DTO, so it comes from the same record as the
            // other fields after the parent swap above; an unknown code makes
            // FirstOrDefault return null and the next line throw.
            var oldLevel = _unitOfWork.WfCommenRepo.GetLevel(result.TransferRequestNavigations.OldLevelCode)
                          .FirstOrDefault();
            result.TransferRequestNavigations.OldLevelName = currentLang == true ? oldLevel.Arabic_Name : oldLevel.Name;

            return result;
        }

        public WfMasterRequestDto GetDetails(int id)
        {
            // Uses the repository's details query. Unlike GetById, it fills both old and new
            // names, both level names and both cost-centre names, and also attaches the request's
            // conditions.
            var data = _unitOfWork.TransferRequestFromDepartmentRepo.GetDetails(id);
            if (data == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var result = _mapper.Map<WfMasterRequestDto>(data);
            UpdateCancelRequestBusiness(result);
            var currentLang = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;
            result.TransferRequestNavigations.OldDivisionName = currentLang == true ? result.TransferRequestNavigations.OldDivisionCodeNavigation.ArabicName : result.TransferRequestNavigations.OldDivisionCodeNavigation.Name;
            result.TransferRequestNavigations.OldPositionName = currentLang == true ? result.TransferRequestNavigations.OldPositionCodeNavigation.Arabic_Name : result.TransferRequestNavigations.OldPositionCodeNavigation.Name;
            result.TransferRequestNavigations.OldSectionName = currentLang == true ? result.TransferRequestNavigations.OldSectionCodeNavigation.ArabicName : result.TransferRequestNavigations.OldSectionCodeNavigation.Name;
            result.TransferRequestNavigations.NewDepartmentName = currentLang == true ? result.TransferRequestNavigations.NewDepartmentCodeNavigation.ArabicName : result.TransferRequestNavigations.NewDepartmentCodeNavigation.Name;
            result.TransferRequestNavigations.NewDivisionName = currentLang == true ? result.TransferRequestNavigations.NewDivisionCodeNavigation.ArabicName : result.TransferRequestNavigations.NewDivisionCodeNavigation.Name;
            result.TransferRequestNavigations.NewPositionName = currentLang == true ? result.TransferRequestNavigations.NewPositionCodeNavigation.Arabic_Name : result.TransferRequestNavigations.NewPositionCodeNavigation.Name;
            result.TransferRequestNavigations.NewSectionName = currentLang == true ? result.TransferRequestNavigations.NewSectionCodeNavigation.ArabicName : result.TransferRequestNavigations.NewSectionCodeNavigation.Name;

            // Levels are fetched by code here. Their names are read below without null checks, so
            // both the old and the new level code must resolve.
            var oldLevel = _unitOfWork.WfCommenRepo.GetLevelByCode(result.TransferRequestNavigations.OldLevelCode);
            var newLevel = _unitOfWork.WfCommenRepo.GetLevelByCode(result.TransferRequestNavigations.NewLevelCode);

            // The old and new cost centres may be missing and are read with "?.".
            var oldCostCenter = _unitOfWork.WfCommenRepo.GetCostCenterById(result.TransferRequestNavigations.CostCenter);
            var newCostCenter = _unitOfWork.WfCommenRepo.GetCostCenterById(result.TransferRequestNavigations.NewCostCenter);

            result.TransferRequestNavigations.OldLevelName = currentLang == true ? oldLevel.Arabic_Name : oldLevel.Name;
            result.TransferRequestNavigations.NewLevelName = currentLang == true ? newLevel.Arabic_Name : newLevel.Name;
            result.TransferRequestNavigations.CostCenterName = currentLang == true ? oldCostCenter?.LookupNameAr : oldCostCenter?.LookupName;
            result.TransferRequestNavigations.NewCostCenterName = currentLang == true ? newCostCenter?.LookupNameAr : newCostCenter?.LookupName;



            //Get Request Condition
            var requestsCondition = GetMasterRequestsCondition(result.MasterRequestCode).ToList();
            // The conditions come from the base class's GetMasterRequestsCondition. Their mapped
            // DTOs are assigned over whatever condition list the request mapping produced.
            var mappingRequestsCondition = _mapper.Map<List<MasterRequestsConditionDto>>(requestsCondition);
            result.WfMasterRequestsConditionNaviagtions = mappingRequestsCondition;

            return result;
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = this.LogData;
            var entity = _unitOfWork.TransferRequestFromDepartmentRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Only a main request has its transfer record removed here. For a follow-up request,
            // only the base master-request removal runs.
            if (entity.MainType == RequestLinkType.MainRequest)
            {
                _unitOfWork.TransferRequestFromDepartmentRepo.Remove(entity);
            }
            await base.Remove(entity, actionBy);
            // Both removals are committed together after base.Remove. Attachments are removed only
            // when Commit reports more than zero, so a commit that changes nothing leaves them
            // untouched.
            var result = _unitOfWork.Commit();
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            }
            return result;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed Task. An existing request can be
        /// edited only if it has no approval, is a main request, and was created by
        /// actionByRequest; otherwise CustomException is thrown.
        /// </summary>
        public Task SaveTransferRequestFromDepartment(WfMasterRequestDto masterRequest, int actionByRequest)
        {
            _unitOfWork.LogData = LogData;
            try
            {
                if (masterRequest.MasterRequestCode != null)
                {
                    var existingRequest = _unitOfWork.TransferRequestFromDepartmentRepo.GetDetails(masterRequest.MasterRequestCode.GetValueOrDefault());
                    if (masterRequest.HaveAnyApproval || existingRequest.MainType != RequestLinkType.MainRequest || existingRequest.CreatedBy != actionByRequest)
                    {
                        throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                    }
                }

                // Get Department Code from Section 
                DAL.Workflow.Entities.Section section = _unitOfWork.WfCommenRepo.GetSectionByCode(masterRequest.TransferRequestNavigations.OldSectionCode);
                if (section != null)
                    masterRequest.TransferRequestNavigations.OldDepartmentCode = section.DepartmentCode;

                //Get Employee Details                    
                var employeeInfo = _unitOfWork.EmployeeRepo.GetDetailsEmployee(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
                // The old division, position, section and department are taken from the employee's
                // current record, overriding values sent by the client. A missing employee code is
                // looked up as 0.
                masterRequest.TransferRequestNavigations.OldDivisionCode = employeeInfo.DivisionCode;
                masterRequest.TransferRequestNavigations.OldPositionCode = employeeInfo.PositionCode;
                masterRequest.TransferRequestNavigations.OldSectionCode = employeeInfo.SectionCode;
                masterRequest.TransferRequestNavigations.OldDepartmentCode = employeeInfo.DepartmentCode;
                masterRequest.RequestTypeCode = RequestsType.TransferRequestFromDepartment;
                // A request without MasterRequestCode is new and goes to Add; otherwise it goes to
                // Edit. Both commit and return, through the out parameter, the employees to
                // notify.
                bool isEdit = masterRequest.MasterRequestCode == null ? false : true;
                var lstMailAddresses = new List<EmployeeDto>();
                if (!isEdit)
                {
                    Add(masterRequest, out lstMailAddresses);
                }
                else if (isEdit)
                {
                    Edit(masterRequest, out lstMailAddresses);
                }
                // Mail is attributed to ModifiedBy (0 if unset) on edit and to CreatedBy on add.
                // It is sent only after the commit inside Add or Edit, with the Active
                // notification state.
                var actionBy = isEdit == true ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, NotificationStates.Active);
            }
            catch (Exception exp)
            {
                throw new CustomException(exp.Message.ToString());
            }
            return Task.CompletedTask;
        }

        private int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            // base.Add builds the master request and fills the mail list. The transfer record from
            // its result is then added and committed here, and the master request code is copied
            // back so the caller's DTO carries it.
            var masterRequest = base.Add(model, out lstMailAddresses, false);
            _unitOfWork.TransferRequestFromDepartmentRepo.Add(masterRequest.TransferRequestNavigations);
            var result = _unitOfWork.Commit();
            model.MasterRequestCode = masterRequest.MasterRequestCode;

            return result;
        }

        private int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var masterRequest = base.Edit(model, out lstMailAddresses, false);
            // Sets the transfer record's master request code from the model, so the edit is tied
            // to this request; an unset code becomes 0.
            masterRequest.TransferRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();

            _unitOfWork.TransferRequestFromDepartmentRepo.Edit(masterRequest.TransferRequestNavigations);
            return _unitOfWork.Commit();
        }

        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            // For a follow-up request, the parent's transfer data replaces the DTO's own transfer
            // data. That data's link back to its master request is cleared and the parent is
            // dropped, leaving a single transfer record with no reference back to the parent. This
            // requires ParentRequestNavigation and its transfer data to be loaded.
            if (masterRequestDto != null && masterRequestDto.MainType > RequestLinkType.MainRequest)
            {
                masterRequestDto.ParentRequestNavigation.TransferRequestNavigations.MasterRequestCodeNavigation = null;
                masterRequestDto.TransferRequestNavigations = masterRequestDto.ParentRequestNavigation.TransferRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        #endregion      

        #region other method
        /// <summary>
        /// Returns the repository's without-signatures query mapped to a DTO, without the parent
        /// swap, names or conditions that GetById and GetDetails add.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var data = _unitOfWork.TransferRequestFromDepartmentRepo.GetWithOutSigById(id);
            if (data != null)
            {
                return _mapper.Map<WfMasterRequestDto>(data);
            }
            throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
        }

        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            // For follow-up searches, every row gets the same parent swap as
            // UpdateCancelRequestBusiness. Otherwise each row is flagged separately, which costs
            // two repository queries per row: HaveAnyApproval is set when any signature has
            // Approved equal to 1 or 2, and TrackCanceledExist comes from the repository.
            if (search.SrchMainType > 0 && pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    p.ParentRequestNavigation.TransferRequestNavigations.MasterRequestCodeNavigation = null;
                    p.TransferRequestNavigations = p.ParentRequestNavigation.TransferRequestNavigations;
                    p.ParentRequestNavigation = null;
                });
            }
            else
            {
                pagingResult.Items.ForEach(p =>
                {
                    //To Check On Have Any Approval Or Not
                    p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == 1 || s.Approved == 2);
                    p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                    // IsEdit is only ever set to true here, when the searching user created the
                    // row. Rows created by others keep their mapped value.
                    if (p.CreatedBy == search.SrchUserId && search.SrchUserId != null)
                    {
                        p.IsEdit = true;
                    }


                });
            }
        }

        public List<MasterRequestsConditionDto> GetRequestsConditionById(int masterRequestCode)
        {
            // Maps the base class's stored conditions for one master request to DTOs, without the
            // position-based additions of GetPositionConditionRead.
            var requestsCondition = GetMasterRequestsCondition(masterRequestCode).ToList();
            return _mapper.Map<List<MasterRequestsConditionDto>>(requestsCondition);
        }

        /// <summary>
        /// Builds the condition list for a position. It starts with the conditions already stored
        /// on the given request, marked selected, and adds the position's remaining conditions,
        /// unselected. With a null masterRequestCode only the second part runs, with an empty
        /// exclusion list, so every condition of the position is returned unselected with
        /// MasterRequestCode 0.
        /// </summary>
        public List<MasterRequestsConditionDto> GetPositionConditionRead(string positionCode, int? masterRequestCode)
        {
            var requestsCondition = new List<MasterRequestsConditionDto>();
            var reqeustConditioncode = new List<int>();
            if (masterRequestCode != null)
            {
                var masterRequestCondtions = _unitOfWork.TransferRequestFromDepartmentRepo.GetRequestCondition(positionCode, masterRequestCode.GetValueOrDefault());
                // The stored condition codes become the exclusion list for the second query, so no
                // condition appears twice in the result.
                reqeustConditioncode = masterRequestCondtions.Select(p => p.PositionConditionCode).ToList();
                var requestCondition = masterRequestCondtions.Select(p => new MasterRequestsConditionDto
                {
                    IsSelected = true,
                    PositionConditionCode = p.PositionConditionCode,
                    ConditionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.PositionConditionCodeNavigaton.ConditionCodeNavgation.Arabic_Name : p.PositionConditionCodeNavigaton.ConditionCodeNavgation.Name,
                    IsMandatory = p.PositionConditionCodeNavigaton.IsMandatory,
                    MasterRequestCode = p.MasterRequestCode,
                    ConditionCategoryCode = p.PositionConditionCodeNavigaton.ConditionCodeNavgation.ConditioncategoryCode,
                    ConditionCategoryName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.PositionConditionCodeNavigaton.ConditionCodeNavgation.ConditionCategoryCodeNavgation.Arabic_Name : p.PositionConditionCodeNavigaton.ConditionCodeNavgation.ConditionCategoryCodeNavgation.Name
                }).ToList();
                requestsCondition.AddRange(requestCondition);
            }
            // Condition and category names follow the current language, as in the selected part
            // above. The navigations to condition and category must be loaded by the repository.
            var positionCondition = _unitOfWork.TransferRequestFromDepartmentRepo.GetpositionConditionsNotInRequestCondition(positionCode, reqeustConditioncode)
                                        .Select(p => new MasterRequestsConditionDto
                                        {
                                            IsSelected = false,
                                            PositionConditionCode = p.PositionConditionCode,
                                            ConditionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.ConditionCodeNavgation.Arabic_Name : p.ConditionCodeNavgation.Name,
                                            IsMandatory = p.IsMandatory,
                                            MasterRequestCode = masterRequestCode.GetValueOrDefault(),
                                            ConditionCategoryCode = p.ConditionCodeNavgation.ConditioncategoryCode,
                                            ConditionCategoryName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.ConditionCodeNavgation.ConditionCategoryCodeNavgation.Arabic_Name : p.ConditionCodeNavgation.ConditionCategoryCodeNavgation.Name
                                        })
                                        .ToList();
            requestsCondition.AddRange(positionCondition);
            return requestsCondition;
        }

        public WfMasterRequestDto GetRequestDataEmpInfoAndTrack(int employeeCode, int requestTypeId)
        {
            var data = _unitOfWork.WfCommenRepo.GetEmployeeTrack(employeeCode, requestTypeId);
            // data.Track is read directly, so GetEmployeeTrack must return an object for this
            // employee and request type.
            var track = _mapper.Map<WfTrackDto>(data.Track);
            var employeeDetails = _unitOfWork.EmployeeRepo.GetDetailsEmployee(employeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            // Prefills a new transfer request with the employee's track for this request type.
            // Both the old and the new placement are set to the employee's current department,
            // division, section, level, position and cost centre, with names in the current
            // language.
            return new WfMasterRequestDto()
            {
                TrackCodeNavigation = track,
                TransferRequestNavigations = new TransferRequestDto()
                {
                    OldDepartmentCode = employeeDetails.DepartmentCode,
                    OldDepartmentName = employeeDetails.DepartmentName,
                    OldDivisionCode = employeeDetails.DivisionCode,
                    OldDivisionName = employeeDetails.DivisionName,
                    OldSectionCode = employeeDetails.SectionCode,
                    OldSectionName = employeeDetails.SectionName,
                    OldLevelCode = employeeDetails.LevelCode,
                    OldLevelName = employeeDetails.LevelName,
                    OldPositionCode = employeeDetails.PositionCode,
                    OldPositionName = employeeDetails.PositionName,
                    CostCenter = employeeDetails.CostCenter,
                    CostCenterName = employeeDetails.CostCenterName,
                    NewDepartmentCode = employeeDetails.DepartmentCode,
                    NewDepartmentName = employeeDetails.DepartmentName,
                    NewDivisionCode = employeeDetails.DivisionCode,
                    NewDivisionName = employeeDetails.DivisionName,
                    NewSectionCode = employeeDetails.SectionCode,
                    NewSectionName = employeeDetails.SectionName,
                    NewLevelCode = employeeDetails.LevelCode,
                    NewLevelName = employeeDetails.LevelName,
                    NewPositionCode = employeeDetails.PositionCode,
                    NewPositionName = employeeDetails.PositionName,
                    NewCostCenter = employeeDetails.CostCenter,
                    NewCostCenterName = employeeDetails.CostCenterName
                }

            };

        }
        #endregion
    }
}
