/*
 * Handles residence administrative requests on top of MasterRequestsAppService, using the shared
 * unit of work for data access and AutoMapper to turn entities into DTOs. Reads load the request,
 * map it, load its attachments where a file name or file list is present, and finally, for
 * requests whose MainType is above zero, replace the residence details with those of the parent
 * request. Add and Edit validate the track and fee fields, let the base class build the master
 * request and collect mail recipients, add or edit the residence row, and commit once. After the
 * commit they save attachment files and send the email. Lookup helpers supply residence types,
 * active fee types, nationalities, establishments and the employees who can still receive a
 * residence request.
 */
namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    using BLL.Workflow._IAppServices.AdministrativeRequests;
    using BLL.Workflow.AppServices.AdministrativeRequests;
    using AutoMapper;
    using DAL.Workflow;
    using DAL.Workflow.Entities;
    using DAL.Workflow.Entities.AdministrativeRequests;
    using DAL.Workflow.Entities.BasicData;
    using DAL.Workflow.IRepositories;
    using DAL.Workflow.Models;
    using Models.Workflow;
    using Models.Workflow.AdministrativeRequests.Dto;
    using Models.Workflow.AdministrativeRequests.Resource;
    using Models.Workflow.BasicData.Dto;
    using Models.Workflow.Models;
    using Models.Workflow.Resource;
    using DALTATO.Exceptions;
    using DALTATO.ExtensionMethods;
    using DALTATO.ExtensionMethods.Paging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds its own references to the same unit of work and mapper it passes to the base class, so
    /// repository calls made here and in base methods share one unit of work and are saved by the
    /// same Commit.
    /// </summary>
    public class ResidenceRequestAppService : MasterRequestsAppService, IResidenceRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public ResidenceRequestAppService(IUnitOfWork unitOfWork, IMapper mapper)
           : base(unitOfWork, mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        /// <summary>
        /// Returns a page of residence requests after forcing the search to the residence request
        /// type. A Count of zero throws NotExistException rather than returning an empty page, so
        /// callers see no matches as an exception.
        /// </summary>
        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // This overwrites whatever type the caller sent, and the change stays on the caller's
            // search object as well.
            search.SrchRequestType = (int)enOtherWfRequestType.Residence;
            RequestSearchModel mappedSearch = _mapper.Map<RequestSearchModel>(search);
            var pagingResult = this._unitOfWork.ResidenceRequestRepo.GetAll(mappedSearch);
            if (pagingResult.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var mappedPaging = _mapper.Map<PagingResult<WfMasterRequestDto>>(pagingResult);

            // Post-processing reads SrchMainType and SrchUserId from the same search object, so
            // the result depends on those values as well as on the query.
            UpdateSearchCancelRequestBusiness(search, mappedPaging);

            return mappedPaging;
        }

        /// <summary>
        /// Has two modes. When the searched main type is above zero, each item's residence details
        /// are lifted from its parent request. Otherwise each item gets approval, cancelled-track
        /// and edit flags, costing two repository calls per item, so the cost grows with page size.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                // A missing SrchMainType leaves mainType null, and a lifted null > 0 is false, so
                // null, 0 and negative values all take the else branch. For example, SrchMainType
                // 2 takes the first branch, and null or 0 take the second.
                int? mainType = default(int?);

                if (search.SrchMainType.HasValue)
                    mainType = search.SrchMainType;

                if (mainType > 0)
                {
                    // In this branch every item must have ParentRequestNavigation and its
                    // ResidenceRequestNavigations loaded; a null there throws
                    // NullReferenceException.
                    pagingResult.Items.ForEach(p =>
                    {
                        // Clears the details' link back to their master request before moving
                        // them, so the moved details no longer lead back into the parent graph.
                        // The parent is then dropped from the item.
                        p.ParentRequestNavigation.ResidenceRequestNavigations.MasterRequestCodeNavigation = null;
                        p.ResidenceRequestNavigations = p.ParentRequestNavigation.ResidenceRequestNavigations;
                        p.ParentRequestNavigation = null;
                    });
                }
                else
                {
                    pagingResult.Items.ForEach(p =>
                    {
                        // True as soon as any signature is Approved or Reject, meaning at least
                        // one signer has acted. A null MasterRequestCode is passed as 0.
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo
                                                       .GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault())
                                                       .Any(s => s.Approved == (byte)ApproveStatus.Approved ||
                                                                 s.Approved == (byte)ApproveStatus.Reject);

                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo
                                                          .TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());

                        // Both sides being null would make the lifted == true, which the second
                        // test rules out. When the test fails, IsEdit is left as mapped rather
                        // than set to false.
                        if (p.CreatedBy == search.SrchUserId && search.SrchUserId != null)
                        {
                            p.IsEdit = true;
                        }

                    });
                }
            }
        }

        /// <summary>
        /// Builds the fullest view of a request: signatures with their files, the attachment list,
        /// employee info in the current language, the active residency fee types, the main
        /// attachment, and the cancel adjustment applied last.
        /// </summary>
        public async Task<WfMasterRequestDto> GetDetailsWithNavigation(int id)
        {
            var masterRequest = this._unitOfWork.ResidenceRequestRepo.GetDetails(id);
            WfMasterRequestDto masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Copies each signature's StepNumber onto every file under it, so each file carries
            // the step of the signature it belongs to.
            masterRequestDto.WfMasterRequestsSignatures.ForEach(x => x.MasterRequestsSignatureFiles.ForEach(c => c.StepNumber = x.StepNumber));

            // The attachment list is loaded only when the mapped request has at least one file
            // entry.
            if (masterRequestDto.WfMasterRequestsFiles.Count() != 0)
            {
                await GetAttachmentListFiles(masterRequestDto);
            }

            // Uses the same IsActive filter as CheckValidationTypeResidencyFee, so the fee types
            // returned here match the ones enforced on save.
            var tresidencyFeeEntity = _unitOfWork.TypeResidencyFeeRepo.GetAll().Where(p => p.IsActive == true).ToList();
            var tresidencyFeeDto = _mapper.Map<List<TypeResidencyFeesDto>>(tresidencyFeeEntity);

            if (masterRequest != null)
            {
                // Replaces the mapped signature-file collection with one loaded by the base class
                // for this id.
                masterRequestDto.MasterRequestsSignatureFiles = this.GetMasterRequestsSignatureFiles(id);

                // A null EmployeeCode is looked up as 0; the language decides which names the
                // employee info carries.
                EmployeeInfo employee = this._unitOfWork.EmployeeRepo.
                                      GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(),
                                      DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage);

                var employeeDto = _mapper.Map<Models.Workflow.Models.EmployeeInfoDto>(employee);

                masterRequestDto.EmployeeInfo = employeeDto;
                masterRequestDto.ResidencyFees = tresidencyFeeDto;
            }

            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                // The config value for key WFWorkedAzure is converted to bool and passed to
                // GetAttachment. It is read only when a file name is present, so requests without
                // a main file never touch the config.
                var isAzureSave = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await this.GetAttachment(masterRequestDto, isAzureSave);
            }

            // Runs after the attachment loading, so that work sees the DTO before the parent
            // request is removed.
            UpdateCancelRequestBusiness(masterRequestDto);

            return masterRequestDto;
        }

        /// <summary>
        /// Single-DTO form of the first branch of UpdateSearchCancelRequestBusiness. A null DTO, or
        /// a MainType that is null, 0 or negative, is returned unchanged. When it does apply,
        /// ParentRequestNavigation and its residence details must be loaded.
        /// </summary>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            if (masterRequestDto != null && masterRequestDto.MainType > 0)
            {
                masterRequestDto.ParentRequestNavigation.ResidenceRequestNavigations.MasterRequestCodeNavigation = null;
                masterRequestDto.ResidenceRequestNavigations = masterRequestDto.ParentRequestNavigation
                                                                               .ResidenceRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        /// <summary>
        /// Returns a flattened, language-resolved copy holding only selected fields. Collections on
        /// the mapped DTO, such as signatures and file lists, are used to compute values but are
        /// not returned.
        /// </summary>
        public async Task<WfMasterRequestDto> GetDetails(int id)
        {
            var masterRequest = _unitOfWork.ResidenceRequestRepo.GetDetails(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // EmployeeCodeNavigation must be loaded on the entity. The position, section and
            // department may come back null, and the null-conditional reads below then yield null
            // names.
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(masterRequest.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(masterRequest.EmployeeCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(masterRequest.EmployeeCodeNavigation.DepartmentCode);

            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);

            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                var isAzureSave = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await this.GetAttachment(masterRequestDto, isAzureSave);
            }

            UpdateCancelRequestBusiness(masterRequestDto);

            // Chooses Arabic_Name or ArabicName over Name for every display name built below.
            bool isArabicLanguage = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;

            // UserPendingName is filled only while DepartmentApproval is NotComplete: it is the
            // name of the first signature with Turn 0 and Approved 0, or null if none matches. Any
            // other status gives an empty string. For example, signatures (Turn 1, Approved 1) and
            // (Turn 0, Approved 0, employee A) give A's name. A null Canceled becomes false, and
            // the nested residence DTO keeps only the type, the five fees, the expiry date and the
            // payment number.
            var result = new WfMasterRequestDto()
            {
                EmployeeCode = masterRequestDto.EmployeeCode,
                EmployeeName = isArabicLanguage ? masterRequestDto.EmployeeCodeNavigation.Arabic_Name : masterRequestDto.EmployeeCodeNavigation.Name,
                PositionName = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                HaveAnyApproval = masterRequestDto.WfMasterRequestsSignatures.Any(s => s.Approved == (byte)ApproveStatus.Approved || s.Approved == (byte)ApproveStatus.Reject),
                DepartmentApprovalName = isArabicLanguage ? masterRequestDto.WfRequestStatus.RequestStatusName : masterRequestDto.WfRequestStatus.RequestStatusNameEn,
                UserPendingName = masterRequestDto.DepartmentApproval == (int)ApproveStatus.NotComplete ? masterRequestDto.WfMasterRequestsSignatures.Where(w => w.Turn == 0 && w.Approved == 0).Select(m => isArabicLanguage ? m.UserCodeNavigation.EmployeeCodeNavigation.Arabic_Name : m.UserCodeNavigation.EmployeeCodeNavigation.Name).FirstOrDefault() : string.Empty,
                RequestDate = masterRequestDto.RequestDate,
                RequestDateHijri = masterRequestDto.RequestDateHijri,
                MasterRequestCode = masterRequestDto.MasterRequestCode,
                TrackCode = masterRequestDto.TrackCode,
                CreationDate = masterRequestDto.CreationDate,
                CreationDateHijri = masterRequestDto.CreationDateHijri,
                Notes = masterRequestDto.Notes,
                DepartmentApproval = masterRequestDto.DepartmentApproval,
                Canceled = masterRequestDto.Canceled.GetValueOrDefault(),
                MainType = masterRequestDto.MainType,
                CreatedByUser = isArabicLanguage ? masterRequestDto.CreatedByNavigation.Arabic_Name : masterRequestDto.CreatedByNavigation.Name,
                CreatedBy = masterRequestDto.CreatedBy,
                FileName = masterRequestDto.FileName,
                Filebase64 = masterRequestDto.Filebase64,
                ResidenceRequestNavigations = new ResidenceRequestDto()
                {
                    MasterRequestCode = masterRequestDto.MasterRequestCode,
                    ResidenceTypeCode = masterRequestDto.ResidenceRequestNavigations.ResidenceTypeCode,
                    ResidenceRequestTypeName = isArabicLanguage ? masterRequestDto.ResidenceRequestNavigations.ResidenceTypeCodeNavigation.Arabic_Name : masterRequestDto.ResidenceRequestNavigations.ResidenceTypeCodeNavigation.Name,
                    Fee1 = masterRequestDto.ResidenceRequestNavigations.Fee1,
                    Fee2 = masterRequestDto.ResidenceRequestNavigations.Fee2,
                    Fee3 = masterRequestDto.ResidenceRequestNavigations.Fee3,
                    Fee4 = masterRequestDto.ResidenceRequestNavigations.Fee4,
                    Fee5 = masterRequestDto.ResidenceRequestNavigations.Fee5,
                    ResidenceExpireDate = masterRequestDto.ResidenceRequestNavigations.ResidenceExpireDate,
                    PaymentNo = masterRequestDto.ResidenceRequestNavigations.PaymentNo,
                    ResidenceTypeCodeNavigation = new ResidenceTypeDto()
                    {
                        Name = masterRequestDto.ResidenceRequestNavigations.ResidenceTypeCodeNavigation.Name,
                        Arabic_Name = masterRequestDto.ResidenceRequestNavigations.ResidenceTypeCodeNavigation.Arabic_Name
                    }
                }
            };

            return result;
        }

        /// <summary>
        /// Lighter than GetDetailsWithNavigation: no signature files, file list, employee info or
        /// fee types, but it still loads the main attachment and applies the cancel adjustment.
        /// </summary>
        public async Task<WfMasterRequestDto> GetById(int id)
        {
            var masterRequest = this._unitOfWork.ResidenceRequestRepo.GetById(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            WfMasterRequestDto masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);

            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                var isAzureSave = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await this.GetAttachment(masterRequestDto, isAzureSave);
            }

            UpdateCancelRequestBusiness(masterRequestDto);

            return masterRequestDto;
        }

        /// <summary>
        /// Synchronous variant that reads through the repository's GetWithOutSigById and loads no
        /// attachments, then applies the cancel adjustment.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var masterRequest = this._unitOfWork.ResidenceRequestRepo.GetWithOutSigById(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            WfMasterRequestDto masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }

        /// <summary>
        /// Validation runs first and may change the model: the type is forced and inactive fee
        /// slots are cleared. Next the base class builds the master entity and the residence row is
        /// added, then one Commit saves both. Files are saved and mail is sent only after that. The
        /// return value is Commit's result.
        /// </summary>
        public async Task<int> Add(WfMasterRequestDto model)
        {
            // A TrackCode of 0 skips the track check. Any other value must equal the track
            // configured for the employee and residence type, otherwise CustomException or
            // NotExistException is thrown.
            if (model.TrackCode != 0)
            {
                this.CheckTrackForType(model);
            }

            model.RequestTypeCode = (int)enOtherWfRequestType.Residence;

            // ResidenceRequestNavigations must be non-null here; a null or empty PaymentNo throws
            // CustomException before the fee check.
            if (string.IsNullOrEmpty(model.ResidenceRequestNavigations.PaymentNo))
            {
                throw new CustomException(string.Format(ValidationMessageRes.PaymentNumberRequired));
            }

            this.CheckValidationTypeResidencyFee(model);

            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            // base.Add returns the master entity, whose ResidenceRequestNavigations becomes the
            // residence row added next, and fills lstMailAddresses through the out parameter.
            var masterResidenceRequest = base.Add(model, out lstMailAddresses, false);

            this._unitOfWork.ResidenceRequestRepo.Add(masterResidenceRequest.ResidenceRequestNavigations);
            var commitItem = this._unitOfWork.Commit();
            // The master request code is read from the entity after Commit, so
            // SaveAttachmentListFiles works with the code of the saved request rather than the one
            // the caller sent.
            model.MasterRequestCode = masterResidenceRequest.MasterRequestCode;
            await SaveAttachmentListFiles(model);

            // Recipients come from base.Add, and the creator is passed as the acting user.
            checkAndSendEmail(model, lstMailAddresses, model.CreatedBy);

            return commitItem;
        }

        /// <summary>
        /// Unlike Add, Edit checks the track even when TrackCode is 0, so an edit must always carry
        /// a track that matches the employee and residence type.
        /// </summary>
        public async Task<int> Edit(WfMasterRequestDto model)
        {
            model.RequestTypeCode = (int)enOtherWfRequestType.Residence;
            this.CheckTrackForType(model);
            this.CheckValidationTypeResidencyFee(model);

            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();
            var residenceRequest = base.Edit(model, out lstMailAddresses, false);
            // Sets the residence row's key from the model so the edit targets the existing row; a
            // null MasterRequestCode becomes 0.
            residenceRequest.ResidenceRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
            this._unitOfWork.ResidenceRequestRepo.Edit(residenceRequest.ResidenceRequestNavigations);

            var commitItem = this._unitOfWork.Commit();

            await SaveAttachmentListFiles(model);

            // A null ModifiedBy is passed as user 0.
            checkAndSendEmail(model, lstMailAddresses, model.ModifiedBy.GetValueOrDefault());

            return commitItem;
        }

        /// <summary>
        /// Has two ways to fail: NotExistException from GetTrackForResidenceType when the employee
        /// has no track, and CustomException when the track found differs from model.TrackCode. A
        /// null EmployeeCode is looked up as 0.
        /// </summary>
        private void CheckTrackForType(WfMasterRequestDto model)
        {
            var trackRequestTypes = GetTrackForResidenceType(model.EmployeeCode.GetValueOrDefault(), model.ResidenceRequestNavigations.ResidenceTypeCode);

            if (trackRequestTypes.TrackId != model.TrackCode)
            {
                throw new CustomException(AdministrativeRequestsRes.TrackCodeNotValidWithResidenceType);
            }
        }

        /// <summary>
        /// Ties the five fee slots to fee types: Fee1 to VAT, Fee2 to Insurance, Fee3 to Police,
        /// Fee4 to Customs and Fee5 to PassPort. An active type makes its slot required, while an
        /// inactive or absent type clears the slot to null. For example, with only VAT and Police
        /// active, Fee1=10, Fee2=5 and Fee3=null: Fee1 passes, Fee2 is set to null, and Fee3 throws
        /// with the Police name. A value of 0 counts as present.
        /// </summary>
        private void CheckValidationTypeResidencyFee(WfMasterRequestDto model)
        {
            var typeResidencyFeeEntity = _unitOfWork.TypeResidencyFeeRepo.GetAll()
                                           .Where(p => p.IsActive == true)
                                           .ToList();

            bool isArabicLanguage = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;

            // Each pair records whether the fee type is active and its name in the current
            // language, which is used in the error message.
            var firstCode = typeResidencyFeeEntity.Any(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.VAT) ? true : false;
            var firstTypeResidencyFeeName = typeResidencyFeeEntity.Where(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.VAT).Select(p => isArabicLanguage ? p.Arabic_Name : p.Name).FirstOrDefault();
            var secondCode = typeResidencyFeeEntity.Any(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.Insurance) ? true : false;
            var secondTypeResidencyFeeName = typeResidencyFeeEntity.Where(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.Insurance).Select(p => isArabicLanguage ? p.Arabic_Name : p.Name).FirstOrDefault();
            var thirdCode = typeResidencyFeeEntity.Any(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.Police) ? true : false;
            var thirdTypeResidencyFeeName = typeResidencyFeeEntity.Where(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.Police).Select(p => isArabicLanguage ? p.Arabic_Name : p.Name).FirstOrDefault();
            var fourthCode = typeResidencyFeeEntity.Any(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.Customs) ? true : false;
            var fourthTypeResidencyFeeName = typeResidencyFeeEntity.Where(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.Customs).Select(p => isArabicLanguage ? p.Arabic_Name : p.Name).FirstOrDefault();
            var fifthCode = typeResidencyFeeEntity.Any(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.PassPort) ? true : false;
            var fifthTypeResidencyFeeName = typeResidencyFeeEntity.Where(p => p.TypeResidencyFeeCode == (int)eTypeResidencyFee.PassPort).Select(p => isArabicLanguage ? p.Arabic_Name : p.Name).FirstOrDefault();

            // Slots are checked in order from Fee1 to Fee5, and the first failure throws. Slots
            // cleared before that failure stay null on the caller's model.
            if (firstCode)
            {
                if (!model.ResidenceRequestNavigations.Fee1.HasValue)
                {
                    throw new CustomException(string.Format(AdministrativeRequestsRes.MsgFeeRequired, firstTypeResidencyFeeName));
                }
            }
            if (!firstCode)
            {
                model.ResidenceRequestNavigations.Fee1 = null;
            }

            if (secondCode)
            {
                if (!model.ResidenceRequestNavigations.Fee2.HasValue)
                {
                    throw new CustomException(string.Format(AdministrativeRequestsRes.MsgFeeRequired, secondTypeResidencyFeeName));
                }
            }
            if (!secondCode)
            {
                model.ResidenceRequestNavigations.Fee2 = null;
            }

            if (thirdCode)
            {
                if (!model.ResidenceRequestNavigations.Fee3.HasValue)
                {
                    throw new CustomException(string.Format(AdministrativeRequestsRes.MsgFeeRequired, thirdTypeResidencyFeeName));
                }
            }
            if (!thirdCode)
            {
                model.ResidenceRequestNavigations.Fee3 = null;
            }

            if (fourthCode)
            {
                if (!model.ResidenceRequestNavigations.Fee4.HasValue)
                {
                    throw new CustomException(string.Format(AdministrativeRequestsRes.MsgFeeRequired, fourthTypeResidencyFeeName));
                }
            }
            if (!fourthCode)
            {
                model.ResidenceRequestNavigations.Fee4 = null;
            }

            if (fifthCode)
            {
                if (!model.ResidenceRequestNavigations.Fee5.HasValue)
                {
                    throw new CustomException(string.Format(AdministrativeRequestsRes.MsgFeeRequired, fifthTypeResidencyFeeName));
                }
            }
            if (!fifthCode)
            {
                model.ResidenceRequestNavigations.Fee5 = null;
            }
        }

        /// <summary>
        /// The unit of work receives this service's LogData before any change. The residence row is
        /// removed only for MainType Request, and the base class removes the master request.
        /// Everything is saved by one Commit, and files are deleted only when that Commit reports
        /// more than zero, so when the commit reports zero the stored files are left in place.
        /// </summary>
        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = this.LogData;
            var entity = this._unitOfWork.ResidenceRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            if (entity.MainType == (int)RequestMainType.Request)
            {
                this._unitOfWork.ResidenceRequestRepo.Remove(entity);
            }

            await base.Remove(entity, actionBy);

            var commitItem = this._unitOfWork.Commit();

            if (commitItem > 0)
            {
                await this.RemoveAttachmentListFiles(entity);
                await this.RemoveAttachment(entity);
            }

            return commitItem;
        }

        /// <summary>
        /// Lists employees who may get a new residence request. Employees are first restricted by
        /// user, division and HR statuses, and their extended records are filtered by residence
        /// type, expiry date and establishment. The two are then joined, and anyone who already has
        /// a request for this residence type is removed.
        /// </summary>
        public List<EmployeeDto> GetEmployeeByDivisionAndResidenceType(int userCode, SearchEmployeeResidenceDto search)
        {

            var employee = _unitOfWork.ResidenceRequestRepo.GetEmployees(userCode, search.DivisionCode, search.HRStatusCodeList);
            var positions = this._unitOfWork.WfCommenRepo.GetPositionByCods(employee.Select(p => p.PositionCode).ToList());
            var nationalities = this._unitOfWork.WfCommenRepo.GetNationality();
            var divisions = this._unitOfWork.WfCommenRepo.GetAllDivision();
            var employeeLaborOfficeLst = _unitOfWork.WfCommenRepo.GetAllEmployeeLaborOffices();
            // When establishmentCodeList is null, WhereIf skips the filter, but
            // establishmentEmpCode is then never used below. Each output row's EstablishmentCode
            // comes from the employee's first labor-office record, or is null if there is none.
            var establishmentEmpCode = employeeLaborOfficeLst.WhereIf(search.establishmentCodeList != null, p => search.establishmentCodeList.Contains(p.EstablishmentCode)).Select(x => x.EmployeeCode).ToList();
            var sections = this._unitOfWork.WfCommenRepo.GetSectionByCodes(employee.Select(p => p.SectionCode).ToList());
            var depatments = this._unitOfWork.WfCommenRepo.GetDepartmentByCodes(employee.Select(p => p.DepartmentCode).ToList());

            bool isArabicLanguage = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;

            // For any ResidenceTypeCode other than Residence or PassPort, none of the expiry
            // filters apply.
            bool isResidenceType = search.ResidenceTypeCode == (int)enResidenceType.Residence;
            bool isPassPortType = search.ResidenceTypeCode == (int)enResidenceType.PassPort;

            var requestEmployeeCodes = _unitOfWork.ResidenceRequestRepo.GetRequestEmployeeCodes(search.ResidenceTypeCode);

            // For the Residence type, the expiry must be on or before the searched date, or on or
            // before today when no date is given: expiry yesterday passes, tomorrow does not. The
            // PassPort type keeps only records without an expiry. The inner Join drops extended
            // records with no matching employee, and names come out as the code, a dash and the
            // name, e.g. "1234 - Name".
            return _unitOfWork.ResidenceRequestRepo.GetEmployeeExtend()
                                                   .WhereIf(isResidenceType && search.ResidenceExpireDate != null, p => p.ResidenceExpireDate <= search.ResidenceExpireDate)
                                                   .WhereIf(isResidenceType && search.ResidenceExpireDate == null, p => p.ResidenceExpireDate <= DateTime.Today)
                                                   .WhereIf(search.establishmentCodeList != null, p => establishmentEmpCode.Contains(p.EmployeeExtendCode))
                                                   .WhereIf(isPassPortType, p => p.ResidenceExpireDate == null)
                                                   .ToList()
                                                   .Join(employee, ex => ex.EmployeeExtendCode, e => e.EmployeeCode, (ex, e) => new EmployeeDto
                                                   {
                                                       EmployeeCode = e.EmployeeCode,
                                                       Name = e.EmployeeCode.ToString() + " - " + e.Name,
                                                       Arabic_Name = e.EmployeeCode.ToString() + " - " + e.ArabicName,
                                                       PositionName = positions.Where(p => p.PositionCode == e.PositionCode).Select(p => isArabicLanguage ? p.ArabicName : p.Name).FirstOrDefault(),
                                                       ResidenceExpireDate = ex.ResidenceExpireDate,
                                                       ResidenceExpireDateHijiri = ex.ResidenceExpireDateHijri,
                                                       ResidenceNumber = ex.ResidenceNumber,
                                                       TotalSalary = e.TotalSalary,
                                                       ContractExpireDate = e.ContractExpireDate,
                                                       NationalityCode = e.NationalityCode,
                                                       DivisionCode = e.DivisionCode,
                                                       HiringDate = e.HiringDate,
                                                       EstablishmentCode = employeeLaborOfficeLst.Where(w => w.EmployeeCode == e.EmployeeCode).FirstOrDefault()?.EstablishmentCode,
                                                       HiringDateHijri = e.HiringDateHijri,
                                                       DivisionName = divisions.Where(p => p.DivisionCode == e.DivisionCode).Select(p => isArabicLanguage ? p.ArabicName : p.Name).FirstOrDefault(),
                                                       NationalityName = nationalities.Where(p => p.NationalityCode == e.NationalityCode)
                                                                                      .Select(p => isArabicLanguage ? p.Arabic_Name : p.Name).FirstOrDefault()
                                                   }).Where(e => !requestEmployeeCodes.Contains(e.EmployeeCode)).ToList();
        }

        /// <summary>
        /// Returns every residence type, with no active filter.
        /// </summary>
        public List<ResidenceTypeDto> GetResidenceType()
        {
            var residenceTypeEntity = _unitOfWork.ResidenceTypeRepo.GetAll();
            return _mapper.Map<List<ResidenceTypeDto>>(residenceTypeEntity);
        }

        /// <summary>
        /// The id is a request type id. GetRequestType(id) must return a value, and its
        /// RequsetPrint is returned next to all residence types.
        /// </summary>
        public ResidenceTypesAndRequestPrintDto GetResidenceTypeAndRequestPrint(int id)
        {
            ResidenceTypesAndRequestPrintDto result = new ResidenceTypesAndRequestPrintDto();

            var residencyTypeEntity = _unitOfWork.ResidenceTypeRepo.GetAll();
            var residencyTypeDto = _mapper.Map<List<ResidenceTypeDto>>(residencyTypeEntity);

            var requestPrint = _unitOfWork.WfCommenRepo.GetRequestType(id).RequsetPrint;

            result.ResidenceTypesNavigation = residencyTypeDto;
            result.RequestPrint = requestPrint;

            return result;
        }

        /// <summary>
        /// Bundles the active fee types, all nationalities and all establishments for one call. The
        /// fee types are stored in ResidenceTypesNavigation.
        /// </summary>
        public ResidencyFeesNationalitiesEstablishment ResidencyFeesNationalitiesEstablishment()
        {
            ResidencyFeesNationalitiesEstablishment result = new ResidencyFeesNationalitiesEstablishment();
            var tresidencyFeeEntity = _unitOfWork.TypeResidencyFeeRepo.GetAll().Where(p => p.IsActive == true).ToList();
            var tresidencyFeeDto = _mapper.Map<List<TypeResidencyFeesDto>>(tresidencyFeeEntity);
            var residencyNationalityLst = _unitOfWork.WfCommenRepo.GetNationality();
            var residencyNationalityDto = _mapper.Map<List<NationalityDto>>(residencyNationalityLst);
            var residencyEstablishmentLst = _unitOfWork.WfCommenRepo.GetEstablishment();
            var residencyEstablishmentDto = _mapper.Map<List<EstablishmentDto>>(residencyEstablishmentLst);

            result.ResidenceTypesNavigation = tresidencyFeeDto;
            result.NationalityNavigation = residencyNationalityDto;
            result.EstablishmentNavigation = residencyEstablishmentDto;
            
            return result;
        }

        /// <summary>
        /// Uses the same active filter as the fee validation on save.
        /// </summary>
        public List<TypeResidencyFeesDto> GetTypeResidencyFee()
        {
            var tresidencyFeeEntity = _unitOfWork.TypeResidencyFeeRepo.GetAll().Where(p => p.IsActive == true).ToList();
            return _mapper.Map<List<TypeResidencyFeesDto>>(tresidencyFeeEntity);
        }

        /// <summary>
        /// Finds the employee's track for the residence request type and the given residence type.
        /// A null or 0 result throws NotExistException, and so does a track id that maps to null.
        /// CheckTrackForType compares the returned TrackId with the model's TrackCode.
        /// </summary>
        public WfTrackDto GetTrackForResidenceType(int employeeCode, int residenceTypeCode)
        {
            var track = _unitOfWork.WfCommenRepo.GetOtherEmployeeTrack(employeeCode, (int)enOtherWfRequestType.Residence, residenceTypeCode);
            if (track.GetValueOrDefault() == 0)
            {
                throw new NotExistException(WorkflowCommonRes.MsgEmployeeTrackNotExist);
            }

            var trackRequestTypes = this._unitOfWork.TrackRepo.GetById(track.GetValueOrDefault());
            var result = _mapper.Map<WfTrackDto>(trackRequestTypes);
            if (result == null)
            {
                throw new NotExistException(WorkflowCommonRes.MsgEmployeeTrackNotExist);
            }

            return result;
        }
    }
}
