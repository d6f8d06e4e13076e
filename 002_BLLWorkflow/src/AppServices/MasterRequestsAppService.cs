/*
 * Creates, edits and removes workflow master requests, builds their approval signature rows, and
 * stores, reads and deletes each request's attachment. Add and Edit fill in a missing track, map
 * the DTO to an entity and check that the track fits the request type and employee. They then
 * reject duplicate or overlapping requests and out-of-range request dates, fill Hijri dates and
 * persist through the unit of work. Last, they call SaveRequestSignatures, which turns the track's
 * steps into signature rows and returns the first approver for mailing. The attachment methods use
 * Azure storage or a local folder, picked by a config flag or by the caller, and check local file
 * names for folder containment.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// The same mapper and unit of work passed to the base class; kept here so every method in
        /// this class reaches repositories and mapping through them.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public MasterRequestsAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Loads the request type by id from the master-request repository and maps it to its DTO.
        /// </summary>
        public WfRequestTypeDto GetRequestTypeById(int id)
        {
            var requestType = _unitOfWork.MasterRequestRepo.GetRequestTypeById(id);

            return _mapper.Map<WfRequestTypeDto>(requestType);
        }

        /// <summary>
        /// This function used to check if the requests in valid track or not
        /// Example : special request must be in special track
        /// </summary>
        /// <param name="entity"></param>
        /// <returns>true: if the request is valid track</returns>
        private bool CheckIsValidTrack(WfMasterRequest entity)
        {
            // The track is loaded by the request's TrackCode; its own RequestTypeId must equal the
            // request's type, otherwise the track is rejected with false.
            var currTrack = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            if (currTrack.RequestTypeId != entity.RequestTypeCode)
            {
                return false;
            }

            // When the entity has no employee, the employee is taken from the security user: the
            // creator for a new request (MasterRequestCode 0) and the modifier for an existing
            // one, with a null ModifiedBy read as user 0.
            var employeeCode = entity.EmployeeCode ?? _unitOfWork.SecurityUserRepo.GetById(entity.MasterRequestCode == 0 ? entity.CreatedBy : entity.ModifiedBy.GetValueOrDefault()).EmployeeCode;
            // The employee must be linked to this track and request type. DirectEmployeeTransfr
            // and SalaryIncrease requests pass even when that link is missing, and a null employee
            // code is checked as 0.
            if (!_unitOfWork.WfCommenRepo.CheckEmployeeTrack(employeeCode ?? 0, currTrack.RequestTypeId.Value, currTrack.TrackId) && (entity.RequestTypeCode != Convert.ToInt32(RequestType.DirectEmployeeTransfr) && entity.RequestTypeCode != Convert.ToInt32(RequestType.SalaryIncrease)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Method to add new request by admin not employee himself (he creates request from mobile app)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual WfMasterRequest Add(WfMasterRequestDto dto, out List<EmployeeDto> lstMailAddresses, bool cantAddOtherReqWhenHavePending = false)
        {
            // LogData is copied first so the repository calls below carry this service's log
            // context.
            _unitOfWork.LogData = this.LogData;

            // TrackCode 0 means the caller chose no track; it is resolved and written back into
            // the DTO before mapping so the entity receives it, or a CustomException is thrown.
            if (dto.TrackCode == 0)
            {
                SetTrackCodeIFNotExist(dto);
            }
            var entity = _mapper.Map<WfMasterRequest>(dto);

            // The hierarchy code stays empty unless a financial payment HR part is present; it is
            // used only later, by SaveRequestSignatures, to resolve approvers through the chosen
            // cost center.
            string hirarchyCode = "";
            if (dto.FinancialPaymentHrRequestNavigations != null)
            {
                var costcenterCode = dto.FinancialPaymentHrRequestNavigations.CostCenterCode;
                hirarchyCode = _unitOfWork.CostCenterRepo.GetById(costcenterCode).HirarchyCode;

            }

            if (!CheckIsValidTrack(entity))
            {
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }

            #region Validation
            // IsApplyDuplicate lets the caller skip the duplicate check. The check also runs only
            // when the DTO names an employee. The cantAddOtherReqWhenHavePending flag goes to the
            // repository and also picks which message is thrown.
            if (!dto.IsApplyDuplicate)
            {
                // check validate Duplicate Request
                if (dto.EmployeeCode.HasValue && (_unitOfWork.MasterRequestRepo.ValidateDuplicateRequest(entity.MasterRequestCode, entity.RequestTypeCode, entity.EmployeeCode, entity.RequestDate, cantAddOtherReqWhenHavePending)))
                {
                    if (cantAddOtherReqWhenHavePending)
                    {
                        throw new CustomException(ValidationMessageRes.MsgEmployeeHavePendingRequests);
                    }

                    throw new CustomException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequests);
                }
            }

            // The request date window is enforced unless the creator holds the
            // BypassValidateRequestDate permission; an exception is thrown only when both the
            // permission is missing and the date fails validation.
            if (!_unitOfWork.WfCommenRepo.CheckAuthorization(entity.CreatedBy, Convert.ToInt32(ScreenCode.BypassValidateRequestDate)) && !_unitOfWork.MasterRequestRepo.ValidateBeforeAndAfterRequestDate(entity.RequestDate, entity.RequestTypeCode))
            {
                throw new CustomException(ValidationMessageRes.MsgRequestDateNotValid);
            }
            #endregion Validation


            // Calc Hijri Date
            if (string.IsNullOrEmpty(dto.RequestDateHijri))
            {
                // Hijri dates are computed only when the caller sent none. A null RequestDate is
                // converted as DateTime's default value.
                entity.RequestDateHijri = DateUtilities.ConvertDateToHijri(dto.RequestDate.GetValueOrDefault(), 0);
            }

            // Calc Hijri Date
            if (string.IsNullOrEmpty(dto.CreationDateHijri))
            {
                entity.CreationDateHijri = DateUtilities.ConvertDateToHijri(dto.CreationDate, 0);
            }

            // The entity is added before signatures are built, because SaveRequestSignatures
            // stamps each row with the entity's MasterRequestCode and attaches the rows to this
            // entity.
            _unitOfWork.MasterRequestRepo.Add(entity);

            // The DTO is cast to AcademicTrackDto to read AssignmentCode, so a DTO of any other
            // runtime type makes this line throw InvalidCastException.
            SaveRequestSignatures(entity, true, out lstMailAddresses, ((AcademicTrackDto)dto).AssignmentCode, hirarchyCode);

            // SaveRequestSignatures may have filled EmployeeCode from the user account; this puts
            // back the DTO's value, which may be null. MasterRequestNo is then copied back so the
            // caller can see it.
            entity.EmployeeCode = dto.EmployeeCode;
            dto.MasterRequestNo = entity.MasterRequestNo;

            return entity;
        }

        /// <summary>
        /// this function used to set trackCode Manual if it not exist
        /// </summary>
        /// <param name="dto"></param>
        private void SetTrackCodeIFNotExist(WfMasterRequestDto dto)
        {
            // Uses the DTO's employee when set, otherwise the employee linked to the creating
            // user.
            var employeeCode = dto.EmployeeCode ?? _unitOfWork.WfCommenRepo.GetEmployeeCodeByUserCode(dto.CreatedBy);

            // Residence, general and financial payment requests choose their track by subtype from
            // their navigation object, which must not be null. A missing track comes back as 0 and
            // is rejected below.
            if (dto.RequestTypeCode == Convert.ToInt32(RequestType.ResidenceRequests))
            {
                dto.TrackCode = _unitOfWork.WfCommenRepo.GetOtherEmployeeTrack(employeeCode, Convert.ToInt32(RequestType.ResidenceRequests), dto.ResidenceRequestNavigations.ResidenceTypeCode) ?? 0;
            }
            else if (dto.RequestTypeCode == Convert.ToInt32(RequestType.generalsRequest))
            {
                dto.TrackCode = _unitOfWork.WfCommenRepo.GetOtherEmployeeTrack(employeeCode, Convert.ToInt32(RequestType.generalsRequest), dto.GeneralsRequestNavigations.GeneralRequestTypeCode) ?? 0;
            }
            else if (dto.RequestTypeCode == Convert.ToInt32(RequestType.FinancialPaymentRequest))
            {
                dto.TrackCode = _unitOfWork.WfCommenRepo.GetOtherEmployeeTrack(employeeCode, Convert.ToInt32(RequestType.FinancialPaymentRequest), dto.FinancialPaymentRequestNavigations.FinancialPaymentTypeCode) ?? 0;
            }
            else
            {
                // Any other request type takes the employee's track for that type; 0 throws at
                // once.
                var employeeTrackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(employeeCode, dto.RequestTypeCode);
                dto.TrackCode = employeeTrackCode != 0 ? employeeTrackCode : throw new CustomException(WorkflowCommonRes.TrackCodeRequired);

            }

            if (dto.TrackCode == 0)
            {
                throw new CustomException(WorkflowCommonRes.TrackCodeRequired);
            }

        }

        /// <summary>
        /// Method to update new request by admin not employee himself (he creates request from mobile app)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual WfMasterRequest Edit(WfMasterRequestDto dto, out List<EmployeeDto> lstMailAddresses, bool cantAddOtherReqWhenHavePending = false)
        {
            // Edit follows Add's steps, then also checks the stored request, replaces files and
            // conditions, and rebuilds signatures only when configured.
            _unitOfWork.LogData = this.LogData;

            if (dto.TrackCode == 0)
            {
                SetTrackCodeIFNotExist(dto);
            }

            string hirarchyCode = "";
            if (dto.FinancialPaymentHrRequestNavigations != null)
            {
                var costcenterCode = dto.FinancialPaymentHrRequestNavigations.CostCenterCode;
                hirarchyCode = _unitOfWork.CostCenterRepo.GetById(costcenterCode).HirarchyCode;

            }

            var entity = _mapper.Map<WfMasterRequest>(dto);

            if (!CheckIsValidTrack(entity))
            {
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }

            #region Validation
            if (!dto.IsApplyDuplicate)
            {
                // check validate Duplicate Request
                if (dto.EmployeeCode.HasValue && (_unitOfWork.MasterRequestRepo.ValidateDuplicateRequest(entity.MasterRequestCode, entity.RequestTypeCode, entity.EmployeeCode, entity.RequestDate, cantAddOtherReqWhenHavePending)))
                {
                    if (cantAddOtherReqWhenHavePending)
                    {
                        throw new CustomException(ValidationMessageRes.MsgEmployeeHavePendingRequests);
                    }

                    throw new CustomException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequests);
                }
            }

            {
                // Same date-window rule as Add, but the permission is checked for the modifier,
                // with a null ModifiedBy read as 0.
                if (!_unitOfWork.WfCommenRepo.CheckAuthorization(entity.ModifiedBy ?? 0, Convert.ToInt32(ScreenCode.BypassValidateRequestDate)) && !_unitOfWork.MasterRequestRepo.ValidateBeforeAndAfterRequestDate(entity.RequestDate, entity.RequestTypeCode))
                {
                    throw new CustomException(ValidationMessageRes.MsgRequestDateNotValid);
                }
            }

            // Editing is refused once any signature has Approved 1 or 2, when MainType is
            // non-zero, or when the editor is not the creator. For example, a request made by user
            // 7 and edited by user 9 is rejected.
            var storedRequest = _unitOfWork.MasterRequestRepo.GetById(entity.MasterRequestCode);
            if (storedRequest.WfMasterRequestsSignatures.Any(s => s.Approved == 1 || s.Approved == 2) || storedRequest.MainType != 0 || storedRequest.CreatedBy != entity.ModifiedBy)
            {
                throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
            }
            #endregion Validation

            // Calc Hijri ModificationDate
            if (string.IsNullOrEmpty(dto.ModificationDateHijri))
            {
                entity.ModificationDateHijri = DateUtilities.ConvertDateToHijri(dto.ModificationDate.GetValueOrDefault(), 0);
            }

            // Calc Hijri RequestDate
            if (string.IsNullOrEmpty(dto.RequestDateHijri))
            {
                entity.RequestDateHijri = DateUtilities.ConvertDateToHijri(dto.RequestDate.GetValueOrDefault(), 0);
            }

            // Calc Hijri Date
            if (string.IsNullOrEmpty(dto.CreationDateHijri))
            {
                // The Hijri creation date comes from the stored creation date, not from the DTO.
                entity.CreationDateHijri = DateUtilities.ConvertDateToHijri(storedRequest.CreationDate, 0);
            }

            // The stored creation date overwrites the incoming one, so an edit keeps the original
            // value; SaveRequestSignatures also passes this date to the delegation lookup.
            entity.CreationDate = storedRequest.CreationDate;

            _unitOfWork.MasterRequestRepo.Edit(entity);

            #region Files

            // Files are replaced as a whole: all old rows are removed, then the DTO's list is
            // stamped with this request code and added. Sending no files clears them.
            _unitOfWork.MasterRequestRepo.RemoveOldMasterRequestsFiles(entity.MasterRequestCode);

            if (entity.WfMasterRequestsFiles != null && entity.WfMasterRequestsFiles.Any())
            {
                dto.WfMasterRequestsFiles.ForEach(p => p.MasterRequestCode = entity.MasterRequestCode);
                var masterRequestFiles = _mapper.Map<List<WfMasterRequestsFile>>(dto.WfMasterRequestsFiles);
                _unitOfWork.MasterRequestRepo.AddMasterRequestsFiles(masterRequestFiles);
            }
            #endregion Files

            #region MasterRequestCondition
            // Conditions are replaced the same way as files: old rows removed, the DTO's list
            // stamped with the request code and added.
            _unitOfWork.MasterRequestRepo.RemoveOldWfMasterRequestsCondition(entity.MasterRequestCode);

            if (entity.WfMasterRequestsConditionNaviagtions != null && entity.WfMasterRequestsConditionNaviagtions.Any())
            {
                dto.WfMasterRequestsConditionNaviagtions.ForEach(p => p.MasterRequestCode = entity.MasterRequestCode);
                var masterRequestCondition = _mapper.Map<List<WfMasterRequestsCondition>>(dto.WfMasterRequestsConditionNaviagtions);
                _unitOfWork.MasterRequestRepo.AddWfMasterRequestsConditions(masterRequestCondition);
            }
            #endregion MasterRequestCondition

            // With isAdd false, signature rows are rebuilt only when the
            // WFDeleteSignatureAndAddInRequestModified config flag is true; otherwise only the
            // first approver is returned for mailing.
            SaveRequestSignatures(entity, false, out lstMailAddresses, ((AcademicTrackDto)dto).AssignmentCode, hirarchyCode);

            return entity;
        }

        /// <summary>
        /// Removal is allowed only while no signature has Approved 1 or 2 and the actor is the
        /// creator; unlike Edit, MainType is not checked here.
        /// </summary>
        public virtual async Task Remove(WfMasterRequest entity, int actionBy)
        {
            _unitOfWork.LogData = this.LogData;

            if (entity.WfMasterRequestsSignatures.Any(s => s.Approved == 1 || s.Approved == 2) || entity.CreatedBy != actionBy)
            {
                throw new ConflictException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }

            _unitOfWork.MasterRequestRepo.Remove(entity);
        }

        /// <summary>
        /// Save/Edit signature when admin create request
        /// </summary>
        public List<EmployeeDto> SaveRequestSignatures(WfMasterRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, int? assignmentCode = null, string hirarchyCode = "")
        {
            // Sometimes we want to recalc signature (for example change in request I change the school id)
            var isModifyRequestRecalcSignagure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));
            // The mail list always starts empty; every path that returns has added exactly one
            // entry to it, the first approver or that approver's delegator.
            lstMailAddresses = new List<EmployeeDto>();

            // get employee code from user required User Type
            var employeeCode = entity.EmployeeCode;
            // employeeCode keeps the entity's original value, possibly null, for the delegation
            // lookup. The entity itself is given the creator's employee when adding and the
            // modifier's employee when editing.
            if (!entity.EmployeeCode.HasValue)
            {
                entity.EmployeeCode = _unitOfWork.SecurityUserRepo.GetById(isAdd ? entity.CreatedBy : (entity.ModifiedBy ?? 0)).EmployeeCode;
            }

            //Get route list of employee
            var track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);

            //Employee signature sign at the end
            List<WfMasterRequestsSignature> lstOfMasterRequestSignature = new List<WfMasterRequestsSignature>();

            var skipCount = 0;

            // The first approver is the track detail with the lowest StepNumber whose user type is
            // not Employee. First throws when the track has no such detail.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)UserTypes.Employee).OrderBy(p => p.StepNumber).First();

            int? resultValue = 0;

            // A positive assignment code resolves the approver through the academic section;
            // otherwise the employee's type is resolved with the hierarchy code, which may be
            // empty.
            if (assignmentCode.HasValue && assignmentCode > 0)
            {
                resultValue = _unitOfWork.EmployeeRepo.GetEmployeeTypeAcadmicSection(entity.EmployeeCode ?? 0, trackDetail.UserTypeId, trackDetail.UserId, assignmentCode ?? 0);
            }
            else
            {
                resultValue = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode ?? 0, trackDetail.UserTypeId, trackDetail.UserId, hirarchyCode);
            }

            //Get Empolyee data by user type
            var emp = GetEmployeeByUserType(resultValue, trackDetail.UserTypeId, trackDetail.UserId);

            // Check the found user code
            if (emp == null || emp.UserId == 0)
            {
                // The first approver can never be skipped: when it cannot be found, the whole
                // operation fails.
                throw (new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId))));
            }

            // get Delegator employee
            var delegatorEmployee = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.CreationDate, emp.EmployeeCode, (DAL.Workflow.RequestType)entity.RequestTypeCode, employeeCode));

            // Check the found Delegator user code
            if (delegatorEmployee != null && delegatorEmployee.UserId == 0)
            {
                throw (new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId))));
            }

            // Mail goes to the delegator when a delegation exists for the creation date, approver,
            // request type and original employee, otherwise to the approver.
            lstMailAddresses.Add(delegatorEmployee ?? emp);

            {
                // New rows are built only when adding or when the recalculation flag is on;
                // otherwise the method leaves signatures untouched and only returns the mail list.
                if (isAdd || isModifyRequestRecalcSignagure)
                {
                    // if there is no delegation when must put the origin code in first record
                    var employeeUserCode = delegatorEmployee == null ? emp.UserId : delegatorEmployee.UserId;

                    // The first row takes the delegator's user when there is one and always gets
                    // the First turn.
                    lstOfMasterRequestSignature.Add(new WfMasterRequestsSignature()
                    {
                        UserCode = employeeUserCode,
                        StepNumber = trackDetail.StepNumber,
                        Turn = (int)RequestTurns.First,
                        Approved = (byte)SignatureApprove.Wait,
                        MasterRequestCode = entity.MasterRequestCode,
                        UserTypeCode = trackDetail.UserTypeId,
                        IsRecommandOnly = trackDetail.IsRecommandOnly
                    });


                    // Loop from track start from second row
                    foreach (var item in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)UserTypes.Employee))
                    {
                        // Later steps are those after the first approver's step, Employee steps
                        // excluded, visited in the order the track details arrive. Each approver
                        // is resolved the same way as the first.
                        int? salaryType = 0;

                        if (assignmentCode.HasValue && assignmentCode > 0)
                        {
                            salaryType = _unitOfWork.EmployeeRepo.GetEmployeeTypeAcadmicSection(entity.EmployeeCode ?? 0, item.UserTypeId, item.UserId, assignmentCode ?? 0);
                        }
                        else
                        {
                            salaryType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode ?? 0, item.UserTypeId, item.UserId, hirarchyCode);
                        }

                        //Get Empolyee data by user type
                        var emp2 = GetEmployeeByUserType(salaryType, item.UserTypeId, item.UserId);


                        // Check the found user code
                        if (emp2 == null || emp2.UserId == 0)
                        {
                            // An unresolved step fails the request unless it is Skippable; a
                            // skipped step increases skipCount so that later step numbers close
                            // the gap. With steps 1–4 and step 3 skipped, step 4 is saved as step
                            // 3.
                            if (!item.Skippable)
                            {
                                throw (new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(item.UserTypeId))));
                            }
                            else
                            {
                                skipCount++;
                            }
                        }

                        // A skippable step whose user is null or resolved with UserId 0 adds no
                        // signature row.
                        if (emp2 != null && emp2.UserId != 0)
                        {
                            // In an ordered track, later rows get the Second turn so the first
                            // approver acts first; in an unordered track every row gets First.
                            lstOfMasterRequestSignature.Add(new WfMasterRequestsSignature()
                            {
                                UserCode = emp2.UserId,
                                StepNumber = item.StepNumber - skipCount,
                                Approved = (byte)SignatureApprove.Wait,
                                Turn = track.IsOrdered ? (int)RequestTurns.Second : (int)RequestTurns.First,
                                MasterRequestCode = entity.MasterRequestCode,
                                UserTypeCode = item.UserTypeId,
                                IsRecommandOnly = item.IsRecommandOnly
                            });
                        }
                    }
                }
            }

            // Save signature when required User Type is found
            if (lstOfMasterRequestSignature.Any())
            {
                // Rows are saved only when some were built; on add the list always holds at least
                // the first approver's row.
                entity.WfMasterRequestsSignatures = lstOfMasterRequestSignature;
                _unitOfWork.MasterRequestRepo.SaveRequestSignatures(entity);
            }

            return lstMailAddresses;
        }

        /// <summary>
        /// Lists the request's saved conditions, each marked selected. The name is the English one
        /// when English is the current language, otherwise the Arabic one. A null request code is
        /// looked up as 0.
        /// </summary>
        public List<MasterRequestsConditionDto> GetMasterRequestsCondition(int? masterRequestCode)
        {
            List<MasterRequestsConditionDto> lstMasterRequestsCondition = new List<MasterRequestsConditionDto>();

            var masterRequestsConditions = _unitOfWork.MasterRequestRepo.GetMasterRequestsCondition(masterRequestCode.GetValueOrDefault());

            foreach (var masterRequestsCondition in masterRequestsConditions)
            {
                lstMasterRequestsCondition.Add(new MasterRequestsConditionDto()
                {
                    IsSelected = true,
                    PositionConditionCode = masterRequestsCondition.PositionConditionCode,
                    ConditionName = (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.English)
                      ? masterRequestsCondition.PositionConditionCodeNavigaton.ConditionCodeNavgation.Name : masterRequestsCondition.PositionConditionCodeNavigaton.ConditionCodeNavgation.Arabic_Name,
                    IsMandatory = masterRequestsCondition.PositionConditionCodeNavigaton.IsMandatory,
                    MasterRequestConditionCode = masterRequestsCondition.MasterRequestConditionCode,
                    ConditionCategoryCode = masterRequestsCondition.PositionConditionCodeNavigaton.ConditionCodeNavgation.ConditioncategoryCode
                });
            }

            return lstMasterRequestsCondition;
        }
        /// <summary>
        /// Maps the DTO's conditions and adds them. Unlike Edit, existing conditions are not
        /// removed first.
        /// </summary>
        public async Task SaveMasterRequestsCondition(WfMasterRequestDto entity)
        {
            var lstOfMasterRequestsCondition = _mapper.Map<List<WfMasterRequestsCondition>>(entity.WfMasterRequestsConditionNaviagtions);
            _unitOfWork.MasterRequestRepo.AddWfMasterRequestsConditions(lstOfMasterRequestsCondition);
        }

        /// <summary>
        /// Flattens the request's signature files into DTOs, taking each file's step number from
        /// its parent signature.
        /// </summary>
        public List<WfMasterRequestsSignatureFilesDto> GetMasterRequestsSignatureFiles(int materRequestCode)
        {
            return _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatureFiles(materRequestCode).Select(p => new WfMasterRequestsSignatureFilesDto
            {
                FileName = p.FileName,
                FileType = p.FileType,
                MasterRequestSignatureCode = p.MasterRequestSignatureCode,
                MasterRequestSignatureFileCode = p.MasterRequestSignatureFileCode,
                StepNumber = p.MasterRequestsSignature.StepNumber
            }).ToList();
        }

        /// <summary>
        /// Nothing is stored unless both a file name and base64 content are given. The
        /// WFWorkedAzure config flag picks Azure storage over the local folder.
        /// </summary>
        public async Task SaveAttachment(WfMasterRequestDto model)
        {
            if (!string.IsNullOrEmpty(model.FileName) && !string.IsNullOrEmpty(model.Filebase64))
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    var container = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    // The Azure folder is the request code padded to seven digits with the type
                    // code padded to three as the subfolder, so request 42 of type 5 gives
                    // "0000042" and "005".
                    var directory1 = model.MasterRequestCode.GetValueOrDefault().ToString("0000000");

                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, container, directory1, model.RequestTypeCode.ToString("000"));

                    MemoryStream stream = new MemoryStream(Convert.FromBase64String(model.Filebase64));
                    byte[] bytes = Convert.FromBase64String(model.Filebase64);
                    // The request's folder is deleted before uploading, so the folder holds only
                    // the newest file.
                    await _azureStorageManagement.DeleteFolder();

                    using (var ms = new MemoryStream(bytes))
                    {
                        await _azureStorageManagement.UploadFile($"{model.FileName}", ms);
                    }
                    stream.Close();
                }
                else
                {
                    LocalStorageManagement localStorageManagement = new LocalStorageManagement();

                    // Locally the file is saved only when its name resolves inside the request's
                    // attachment folder; otherwise the call silently does nothing.
                    var filePathTo = localStorageManagement.GetWorkFlowPathAttachment(model.MasterRequestCode.GetValueOrDefault(), (RequestType)model.RequestTypeCode);
                    if (IsPathInsideFolder(filePathTo, model.FileName))
                    {
                        var filePathPass = localStorageManagement.SaveFile(filePathTo, model.Filebase64, $"{model.FileName}");
                    }
                }
            }
        }

        /// <summary>
        /// The caller chooses the storage through the flag. An empty FileName leaves Filebase64
        /// unchanged, and the Azure path reads MasterRequestCode.Value, which throws when it is
        /// null.
        /// </summary>
        public async Task<WfMasterRequestDto> GetAttachment(WfMasterRequestDto masterRequestDto, bool _isAzureWorked)
        {
            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                masterRequestDto.Filebase64 =
                        _isAzureWorked ? await GetAttachmentAzure(masterRequestDto.MasterRequestCode.Value, masterRequestDto.FileName, masterRequestDto.RequestTypeCode)
                        : GetAttachmentPhysicalPath(masterRequestDto.MasterRequestCode.GetValueOrDefault(), masterRequestDto.FileName, masterRequestDto.RequestTypeCode);
            }
            return masterRequestDto;

        }

        /// <summary>
        /// Any exception while reading from Azure yields an empty string, so a missing file and a
        /// storage failure look the same to the caller.
        /// </summary>
        private async Task<string> GetAttachmentAzure(int masterRequestCode, string attachementFilePath, int requestTypeCode)
        {
            try
            {
                var container = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                var directory1 = masterRequestCode.ToString("0000000");

                AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, container, directory1, requestTypeCode.ToString("000"));
                var file = await _azureStorageManagement.ReadFile(attachementFilePath);
                return Convert.ToBase64String(file, 0, file.Length);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string when the name escapes the attachment folder or the file does not
        /// exist, otherwise the file as base64.
        /// </summary>
        private string GetAttachmentPhysicalPath(int masterRequestCode, string attachementFilePath, int requestTypeCode)
        {
            LocalStorageManagement localStorageManagement = new LocalStorageManagement();
            var folderPath = localStorageManagement.GetWorkFlowPathAttachment(masterRequestCode, (RequestType)requestTypeCode);
            if (!IsPathInsideFolder(folderPath, attachementFilePath))
            {
                return "";
            }
            var filePath = Path.Combine(folderPath, attachementFilePath);
            if (File.Exists(filePath))
            {
                var file1 = localStorageManagement.ReadFile(filePath);
                return Convert.ToBase64String(file1, 0, file1.Length);
            }
            return "";
        }

        /// <summary>
        /// Resolves both paths fully and requires the file path to start with the folder plus a
        /// separator. "../x.pdf" under "/data/wf/0000042" becomes "/data/wf/x.pdf" and fails; the
        /// trailing separator stops "/data/wf/0000042b" from matching. The check is ordinal and
        /// case-sensitive, and an empty folder means the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string folderPath, string fileName)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// On Azure the whole request folder is deleted; locally only the named file is deleted,
        /// and only when it resolves inside the folder and exists.
        /// </summary>
        public async Task RemoveAttachment(WfMasterRequest entity)
        {
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(entity);
            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    var container = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var directory1 = masterRequestDto.MasterRequestCode.GetValueOrDefault().ToString("0000000");

                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, container, directory1, masterRequestDto.RequestTypeCode.ToString("000"));

                    await _azureStorageManagement.DeleteFolder();
                }
                else
                {
                    LocalStorageManagement localStorageManagement = new LocalStorageManagement();

                    var folderPath = localStorageManagement.GetWorkFlowPathAttachment(masterRequestDto.MasterRequestCode.GetValueOrDefault(), (RequestType)masterRequestDto.RequestTypeCode);
                    var filePath = Path.Combine(folderPath, masterRequestDto.FileName);
                    if (IsPathInsideFolder(folderPath, masterRequestDto.FileName) && File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
        }

    }
}
