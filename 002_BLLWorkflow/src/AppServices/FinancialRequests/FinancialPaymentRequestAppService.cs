/*
 * Handles financial payment requests on top of the shared master-request workflow. Saving lets the
 * base class build or update the common request entity, then stages the payment detail row on the
 * same unit of work and commits. Reads go through the payment repository, map the entities to
 * WfMasterRequestDto with AutoMapper, load attachments when a file is recorded, and then pass
 * through UpdateCancelRequestBusiness. For requests whose MainType is above Main, that step
 * replaces the request's own payment detail with its parent request's detail. Remove and
 * SaveFinancialPaymentRequest assign LogData to the unit of work before they stage anything.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.FinancialRequests;
using Models.Workflow.FinancialRequests.Dto;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using Models.Workflow;
using System;
using DALTATO.Exceptions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Models.Workflow.Models;
using SharedKernel.Global;
using DALTATO.ExtensionMethods.Paging;
using Models.Workflow.Resource;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    public class FinancialPaymentRequestAppService : MasterRequestsAppService, IFinancialPaymentRequestAppService, ILogData, ISendMailData
    {
        private readonly IMapper _mapper;

        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Keeps its own references to the same unit of work and mapper it hands to the base class.
        /// Repositories used here and in the base methods therefore share one unit of work and one
        /// Commit.
        /// </summary>
        public FinancialPaymentRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// إضافة طلب جديد
        /// </summary>
        /// <param name="model"></param>
        /// <param name="lstMailAddresses"> قائمة الايميلات التي سوف يتم أن يرسل اليها ايميل باشعار بترقية صلاحيته</param>
        /// <returns> كود الطلب الجديد</returns>
        private int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            // The base call returns the master entity with its payment detail navigation filled
            // in. Only that detail is added to the payment repository here, before the single
            // commit below.
            var masterRequest = base.Add(model, out lstMailAddresses, false);

            _unitOfWork.FinancialPaymentRequestRepo.Add(masterRequest.FinancialPaymentRequestNavigations);

            // The method returns the value Commit returns. The new request's code reaches the
            // caller through the model instead, on the next line.
            var result = _unitOfWork.Commit();

            // Copied after Commit, so the model that SaveFinancialPaymentRequest passes on to the
            // attachment and mail steps carries the saved request's code.
            model.MasterRequestCode = masterRequest.MasterRequestCode;

            return result;
        }

        /// <summary>
        /// تعديل طلب موجود
        /// </summary>
        /// <param name="model"></param>
        /// <param name="lstMailAddresses"> قائمة الايميلات التي سوف يتم أن يرسل اليها ايميل باشعار بترقية صلاحيته</param>
        /// <returns></returns>
        private int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var masterRequest = base.Edit(model, out lstMailAddresses, false);

            // Points the edited detail at the request being edited, taking the code from the
            // model. A model without a code gives 0.
            masterRequest.FinancialPaymentRequestNavigations.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();

            _unitOfWork.FinancialPaymentRequestRepo.Edit(masterRequest.FinancialPaymentRequestNavigations);
           

            // Unlike Add, nothing is copied back to the model, because the caller already supplied
            // the request code.
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// التحقق من تكرار نوع الطلب لنفس الموظف في نفس اليوم 
        /// </summary>
        /// <param name="model"></param>
        private void CheckDuplicateRequestByType(WfMasterRequestDto model)
        {
            // Sends the current request code, the employee (0 when EmployeeCode is null), the
            // request date and the payment type to the repository. Any result above zero stops the
            // save. The payment detail must not be null, because its type code is read before the
            // repository is called.
            if (_unitOfWork.FinancialPaymentRequestRepo.ValidateDuplicateRequestByType(model.MasterRequestCode,
                            model.EmployeeCode ?? 0,
                            model.RequestDate,
                            model.FinancialPaymentRequestNavigations.FinancialPaymentTypeCode) > 0)
            {
                // When reached from SaveFinancialPaymentRequest, this exception is rewrapped there
                // as a CustomException with the same message. Because the check runs before Add or
                // Edit, nothing has been staged yet.
                throw new NotExistException(ValidationMessageRes.MsgEmployeeHaveOverlappedRequests);
            }
        }

        /// <summary>
        /// قراءة كل الطلبات 
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        public async Task<PagingResult<WfMasterRequestDto>> GetAll(RequestSearchDto search)
        {
            // Overwrites whatever request type the caller sent, so every search made through this
            // service is scoped to the payment request type.
            search.SrchRequestType = (int)WFRequestTypes.طلب_صرف_مالي;

            var srchModel = _mapper.Map<RequestSearchModel>(search);

            var result = _unitOfWork.FinancialPaymentRequestRepo.GetAll(srchModel);

            // No matches is reported as an error, not as an empty page. Callers must expect
            // NotExistException when a search finds nothing.
            if (result.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var mappedResult = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);

            // Runs after mapping because it works on the DTO items. It either swaps in the
            // parent's detail or computes approval, cancel-track and edit flags for each item.
            UpdateSearchCancelRequestBusiness(search, mappedResult);

            return mappedResult;
        }

        /// <summary>
        /// قراءة طلب معين
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<WfMasterRequestDto> GetById(int id)
        {
            var masterRequest = _unitOfWork.FinancialPaymentRequestRepo.GetById(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);

            // The attachment is only fetched when a file name is recorded. The WFWorkedAzure
            // config value is converted to bool (a null value gives false) and handed to
            // GetAttachment.
            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                var workedAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(masterRequestDto, workedAzure);
            }
            // Runs last, so the attachment is read for the request itself before a child request's
            // payment detail is replaced by its parent's.
            UpdateCancelRequestBusiness(masterRequestDto);
            return masterRequestDto;
        }

        /// <summary>
        /// قراءة تفاصيل الطلب مع البيانات ااساسية لزرها في صفحة تفاصيل الطلب
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<WfMasterRequestDto> GetDetails(int id)
        {
            // Builds a trimmed DTO for the details page. Each display name is picked from its
            // Arabic or English variant according to the current language.
            bool isArabicLanguage = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;

            WfMasterRequest masterRequest = _unitOfWork.FinancialPaymentRequestRepo.GetDetails(id);

            WfMasterRequestDto masterRequestDto;

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);

            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                var workedAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(masterRequestDto, workedAzure);
            }


            // The lookups use the employee's position, section and department codes, so GetDetails
            // must load EmployeeCodeNavigation. A lookup that finds nothing yields a null name
            // below, because of the ?. access.
            Position position = _unitOfWork.WfCommenRepo.GetPositionByCode(masterRequest.EmployeeCodeNavigation.PositionCode);
            Section section = _unitOfWork.WfCommenRepo.GetSection(masterRequest.EmployeeCodeNavigation.SectionCode);
            Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(masterRequest.EmployeeCodeNavigation.DepartmentCode);

            // Despite the variable's name, the value is the request status name taken from
            // WfRequestStatus.
            var DepartmentApprovalName = isArabicLanguage ? masterRequestDto.WfRequestStatus.RequestStatusName
                          : masterRequestDto.WfRequestStatus.RequestStatusNameEn;

            // Filled only when DepartmentApproval equals the القطاع_موافقة status; any other
            // status gives an empty string. In that status, the name comes from the first
            // signature with Turn 0 and Approved 0, or is null if there is none.
            var userPendingName = masterRequestDto.DepartmentApproval != (int)RequestDepartmentStatus.القطاع_موافقة ? string.Empty
              :   masterRequestDto.WfMasterRequestsSignatures.Where(w => w.Turn == 0 && w.Approved == 0)
                .Select(m => isArabicLanguage ? m.UserCodeNavigation.EmployeeCodeNavigation.Arabic_Name
                                  : m.UserCodeNavigation.EmployeeCodeNavigation.Name).FirstOrDefault();
            // Called before the result is built, so for a child request the
            // FinancialPaymentRequestNavigations read below is the parent's detail.
            UpdateCancelRequestBusiness(masterRequestDto);

            // Every navigation read here must be loaded by GetDetails, or building the result
            // throws: employee, creator, payment type and cost center. HaveAnyApproval is true as
            // soon as one signature is Accepted or Rejected.
            return new WfMasterRequestDto
            {
                EmployeeCode = masterRequestDto.EmployeeCode,
                EmployeeName = isArabicLanguage ? masterRequestDto.EmployeeCodeNavigation.Arabic_Name
                    : masterRequestDto.EmployeeCodeNavigation.Name,
                HaveAnyApproval = masterRequestDto.WfMasterRequestsSignatures.Any(s => s.Approved == (int)RequestApprovalStatus.Accepted || s.Approved == (int)RequestApprovalStatus.Rejected),
                DepartmentApprovalName = DepartmentApprovalName,
                UserPendingName = userPendingName,
                RequestDate = masterRequestDto.RequestDate,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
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
                FinancialPaymentRequestNavigations = new FinancialPaymentRequestDto
                {
                    MasterRequestCode = masterRequestDto.MasterRequestCode.GetValueOrDefault(),

                    FinancialPaymentTypeCode = masterRequestDto.FinancialPaymentRequestNavigations.FinancialPaymentTypeCode,
                    FinancialPaymentTypeName = isArabicLanguage ? masterRequestDto.FinancialPaymentRequestNavigations.FinancialPaymentTypeCodeNavigation.Arabic_Name
                        : masterRequestDto.FinancialPaymentRequestNavigations.FinancialPaymentTypeCodeNavigation.Name,

                    InvoiceNumber = masterRequestDto.FinancialPaymentRequestNavigations.InvoiceNumber,

                    InvoiceAmount = masterRequestDto.FinancialPaymentRequestNavigations.InvoiceAmount,

                    CostCenterCode = masterRequestDto.FinancialPaymentRequestNavigations.CostCenterCode,
                    CostCenterName = isArabicLanguage ? masterRequestDto.FinancialPaymentRequestNavigations.CostCenterCodeNavigation.Arabic_Name
                        : masterRequestDto.FinancialPaymentRequestNavigations.CostCenterCodeNavigation.Name,
                }
            };
        }


        /// <summary>
        /// Returns the full mapped request for the front end. It adds signature user-type names,
        /// step numbers on signature files, employee info, the signature file list and request
        /// attachments.
        /// </summary>
        public async Task<WfMasterRequestDto> GetDetailsForFront(int id)
        {
            WfMasterRequest masterRequest = _unitOfWork.FinancialPaymentRequestRepo.GetDetails(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);

            // Gathers each signature's UserTypeCode (0 when missing) and loads the matching user
            // types in a single repository call. Repeated codes are passed as they are.
            var pIds = masterRequestDto.WfMasterRequestsSignatures.Select(p => p.UserTypeCode ?? 0).ToList();

            var userTypes = _unitOfWork.SecurityUserRepo.GetUserTypesByIdsList(pIds);

            foreach (var item in masterRequestDto.WfMasterRequestsSignatures)
            {
                // Matches the user types in memory. A signature whose type is not found gets a
                // null UserTypeName.
                item.UserTypeName = userTypes.Where(p => p.UserTypeCode == item.UserTypeCode)
                                              .Select(p => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? p.ArabicName
                                                : p.Name).FirstOrDefault();
            }


            // Copies each signature's StepNumber onto every file attached to that signature, so
            // each file carries the step it belongs to.
            masterRequestDto.WfMasterRequestsSignatures.ForEach(x =>
           {
               x.MasterRequestsSignatureFiles.ForEach(c =>
               {
                   c.StepNumber = x.StepNumber;
               });
           });
            //get Employee Details if Exist
            if (masterRequest != null)
            {

                // A request without an employee code is looked up as employee 0. The foundation
                // lookup inside must return a record, or this call throws.
                EmployeeInfo employeeInfo = GetEmployeeInfoAndFoundationName(masterRequest.EmployeeCode ?? 0);
                var employeeInfoDto = _mapper.Map<EmployeeInfoDto>(employeeInfo);
                // Replaces the request-level signature file list with the one loaded by request
                // code.
                var masterRequestsSignatureFilesDtoList = GetMasterRequestsSignatureFiles(id);
                masterRequestDto.MasterRequestsSignatureFiles = masterRequestsSignatureFilesDtoList;
                masterRequestDto.EmployeeInfo = employeeInfoDto;
            }

            // Attachment files are only fetched when the request has at least one file record.
            if (masterRequestDto.WfMasterRequestsFiles.Count() != 0)
            {
                await GetAttachmentListFiles(masterRequestDto);
            }

            // Runs after all loading, so a child request's own data is filled first and its
            // payment detail is then replaced by the parent's.
            UpdateCancelRequestBusiness(masterRequestDto);


            return masterRequestDto;
        }

        /// <summary>
        /// حذف طلب
        /// </summary>
        /// <param name="id"></param>
        /// <param name="actionBy"></param>
        /// <returns></returns>
        public async Task<int> Remove(int id, int actionBy)
        {
            // Set before any repository call, so the removal below is staged with the current
            // LogData.
            _unitOfWork.LogData = LogData;//Assign LogData data to Repo layer

            var entity = _unitOfWork.FinancialPaymentRequestRepo.GetById(id);

            if (entity == null)
            {
                // Thrown outside the try block, so a missing request keeps its not-exist message
                // instead of becoming the general error.
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            try
            {
                // The payment detail row is removed only for Main requests. For other types, only
                // the base removal runs before the commit.
                if (entity.MainType == (int)RequestType.Main)
                {
                    _unitOfWork.FinancialPaymentRequestRepo.Remove(entity);
                }

                // The base removal is staged on the same unit of work, so both removals are saved
                // by the single Commit that follows.
                await base.Remove(entity, actionBy);

                var result = _unitOfWork.Commit();

                // Files are deleted only after a commit that reported affected rows. A commit
                // returning 0 leaves the signature and request attachments in place.
                if (result > 0)
                {
                    await RemoveAttachmentListFiles(entity);//Remove Signature Attachment
                    await RemoveAttachment(entity);
                }

                return result;
            }
            catch (Exception e)
            {
                // Any failure inside the try block, including one from attachment removal after a
                // successful commit, surfaces as a general-error NotExistException carrying only
                // that message.
                throw new NotExistException(ValidationMessageRes.MsgGeneralError);
            }
        }

        /// <summary>
        /// اظافة/تعديل طلب صرف مالي
        /// </summary>
        /// <param name="masterRequest"> بيانات الطلب</param>
        /// <param name="id"> كود الطلب للتعديل </param>
        /// <returns></returns>
        public async Task SaveFinancialPaymentRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;//Assign LogData data to Repo layer

            try
            {
                // Runs before anything is staged, so a duplicate request stops the save with no
                // database change.
                CheckDuplicateRequestByType(masterRequest); // ValidateDuplicateRequestByType 
                // Set only after the duplicate check has passed.
                masterRequest.IsApplyDuplicate = true;// ValidateDuplicateRequestByType 

                List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();

                // The id only chooses the path. For example, the default 0 adds a new request,
                // while 15 edits. Edit identifies the row through model.MasterRequestCode, not
                // through this id.
                if (id <= 0)
                {
                    Add(masterRequest, out lstMailAddresses);
                }
                else
                {
                    Edit(masterRequest, out lstMailAddresses);
                }

                // Runs after Add or Edit has committed, so the model already carries the request
                // code.
                await SaveAttachmentListFiles(masterRequest);

                // An edit reports ModifiedBy (0 when null) as the actor, and an add reports
                // CreatedBy. The mail uses the recipient list filled by Add or Edit.
                int actionBy = id > 0 ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, (int)RequestActionTypes.Send, null);

            }
            catch (Exception e)
            {
                // Every failure, including the duplicate-request error, reaches the caller as a
                // CustomException holding only the original message.
                throw new CustomException(e.Message.ToString());
            }
        }

        /// <summary>
        /// Reads a request through the repository's GetWithOutSigById. Unlike GetById, it loads no
        /// attachment and is synchronous.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var masterRequest = _unitOfWork.FinancialPaymentRequestRepo.GetWithOutSigById(id);

            if (masterRequest == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterRequest);

            UpdateCancelRequestBusiness(masterRequestDto);

            return masterRequestDto;
        }

        /// <summary>
        ///تحديث الطلب في حال كان طلب لاستعمال الرصيد الاستباقي
        /// </summary>
        /// <param name="masterRequestDto"></param>
        private void UpdateCancelRequestBusiness(WfMasterRequestDto masterRequestDto)
        {
            // Only MainType values above Main are changed, and those need ParentRequestNavigation
            // and its payment detail loaded. The detail's back-reference to its master request is
            // cleared, the detail is moved onto this request, and the parent reference is dropped.
            if (masterRequestDto != null && masterRequestDto.MainType > (int)RequestType.Main)//use advance Suspense
            {
                masterRequestDto.ParentRequestNavigation.FinancialPaymentRequestNavigations.MasterRequestCodeNavigation = null;
                masterRequestDto.FinancialPaymentRequestNavigations = masterRequestDto.ParentRequestNavigation.FinancialPaymentRequestNavigations;
                masterRequestDto.ParentRequestNavigation = null;
            }
        }

        /// <summary>
        /// Applies the same parent-detail swap to each item of a search page. Items of other types
        /// cost two extra repository queries each, one for signatures and one for the cancel track.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (pagingResult != null && pagingResult.Items != null)
            {
                pagingResult.Items.ForEach(p =>
                {
                    if (p.MainType > (int)RequestType.Main)//use advance Suspense
                    {
                        p.ParentRequestNavigation.FinancialPaymentRequestNavigations.MasterRequestCodeNavigation = null;
                        p.FinancialPaymentRequestNavigations = p.ParentRequestNavigation.FinancialPaymentRequestNavigations;
                        p.ParentRequestNavigation = null;
                    }
                    else
                    {
                        p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (int)RequestApprovalStatus.Accepted || s.Approved == (int)RequestApprovalStatus.Rejected);
                        p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                        // IsEdit is only set to true here, when the searching user created the
                        // request. Otherwise it keeps the mapped value.
                        if (p.CreatedBy == search.SrchUserId)//applicant
                        {
                            p.IsEdit = true;
                        }
                    }
                });

            }
        }

        /// <summary>
        /// استعلام بيانات الموظف واسم المؤسسة التابع لها
        /// </summary>
        /// <param name="employeeCode"></param>
        /// <returns></returns>
        public EmployeeInfo GetEmployeeInfoAndFoundationName(int employeeCode)
        {
            // The employee info and the foundation record must both exist, because their
            // properties are used without null checks. The foundation name is picked by the
            // current language.
            EmployeeInfo employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var foundationName = _unitOfWork.FinancialPaymentRequestRepo.GetEmployeeFoundation(employeeCode);
            employeeInfo.FoundationName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic
                                                                    ? foundationName.Arabic_Name : foundationName.Name;

            return employeeInfo;
        }

        /// <summary>
        /// Builds the signing view from GetDetailsForFront. It adds the employee info, the previous
        /// signature files and the request type's rules for whether a comment is mandatory on
        /// approval or refusal.
        /// </summary>
        public async Task<FinancialPaymentReqtCustomDetailsSignDto> FinancialPaymentRequestDetailsForSignByReqId(int requestId)
        {
            FinancialPaymentReqtCustomDetailsSignDto reqtCustomDetails = new FinancialPaymentReqtCustomDetailsSignDto();
            var masterRequestDto = await GetDetailsForFront(requestId);

            var employeeInfo = GetEmployeeInfoAndFoundationName(masterRequestDto.EmployeeCode ?? 0);
            var employeeInfoDto = _mapper.Map<EmployeeInfoDto>(employeeInfo);

            // The request type is looked up from the request's type code and must exist, because
            // its two flags are read without a null check.
            var requestType = _unitOfWork.WfCommenRepo.GetRequestType(masterRequestDto.RequestTypeCode);
            var previousMasterRequestsSignatureFilesList = GetPreviousMasterRequestsSignatureFiles(requestId);

            reqtCustomDetails.RequestDetails = masterRequestDto;
            reqtCustomDetails.EmployeeInfo = employeeInfoDto;
            reqtCustomDetails.PreviousMasterRequestsSignatureFiles = previousMasterRequestsSignatureFilesList;

            reqtCustomDetails.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            reqtCustomDetails.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            return reqtCustomDetails;
        }

        /// <summary>
        /// Projects the repository's previous signature files into DTOs, taking each file's
        /// StepNumber from its related signature. A null stepNumber is passed to the repository as
        /// it is.
        /// </summary>
        public List<WfMasterRequestsSignatureFilesDto> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber = null)
        {

            return _unitOfWork.FinancialPaymentRequestRepo.GetPreviousMasterRequestsSignatureFiles(materRequestCode, stepNumber)
                .Select(p => new WfMasterRequestsSignatureFilesDto
                {
                    FileName = p.FileName,
                    FileType = p.FileType,
                    MasterRequestSignatureCode = p.MasterRequestSignatureCode,
                    MasterRequestSignatureFileCode = p.MasterRequestSignatureFileCode,
                    StepNumber = p.MasterRequestsSignature.StepNumber
                }).ToList();
        }

    }
}
