/*
 * Manages workflow loan requests: listing, reading, creating, editing, deleting and cancelling
 * them, and routing each one to the people who must sign it. SaveLoanRequest resolves a track
 * code, runs ValidateLoanRequest, then hands off to Add or Edit. Those map the DTO to an entity,
 * build signature rows through SaveGuarantorEmployee or SaveLoanRequestSignatures, and commit the
 * shared unit of work. The recipients gathered while building signatures are then used to render
 * the email template and, for mobile-originated requests, a Firebase notification. CancelRequest
 * stores a new cancellation request linked to an approved original and sends it through the same
 * signature and mail path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using BLL.Workflow._IAppServices.FinancialRequests;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using Models.Workflow.Resource;
using Models.Workflow.FinancialRequests.Resource;

namespace BLL.Workflow.AppServices.FinancialRequests
{
    /// <summary>
    /// All repository access goes through the unit of work, and nothing is persisted until Commit
    /// is called. Write methods copy LogData from the base class onto the unit of work first. The
    /// base class supplies the helpers used here for resolving signers, delegation, user type names
    /// and sending mail and Firebase messages.
    /// </summary>
    public class LoanRequestAppService : WFCommonRequestFunctions, ILoanRequestAppService
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// The same instance is also passed to the base constructor. Changes staged here and by
        /// base helpers therefore share one Commit.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used only for GetMonthsBetween in the employee and guarantor hiring-period checks.
        /// </summary>
        private readonly IWfCommonAppService _wfCommonAppService;

        public LoanRequestAppService(IUnitOfWork unitOfWork, IMapper mapper, IWfCommonAppService wfCommonAppService) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _wfCommonAppService = wfCommonAppService;
        }

        /// <summary>
        /// Maps the search DTO to the repository's search model and fetches a page. It then
        /// enriches every item with two extra repository queries, so a page of n items costs 2n
        /// further calls. An empty result is reported as NotExistException rather than returned as
        /// an empty page.
        /// </summary>
        public PagingResult<LoanRequestDto> GetAll(RequestSearchDto search)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(search);

            var entities = _unitOfWork.LoanRequestRepo.GetAll(searchModel);
            if (entities.Count == 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var loanRequests = _mapper.Map<PagingResult<LoanRequestDto>>(entities);

            loanRequests.Items.ForEach(p =>
            {
                // HaveAnyApproval is true when any signature has Approved equal to 1 or 2. A
                // missing id is passed to the lookup as 0.
                p.HaveAnyApproval = _unitOfWork.LoanRequestSignatureRepo.GetLoanRequestsSignatures(p.LoanRequestId.GetValueOrDefault()).Any(s => s.Approved == 1 || s.Approved == 2);
                p.TrackCanceledExist = _unitOfWork.LoanRequestRepo.TrackCanceledExist(p.LoanRequestId.GetValueOrDefault());
                // IsEdit is only ever set to true here, for rows created by the searching user.
                // Other rows keep whatever value the mapper gave them.
                if (p.RecordAddBy == search.SrchUserId)
                {
                    p.IsEdit = true;
                }
            });

            return loanRequests;
        }

        /// <summary>
        /// Builds the DTO by hand instead of through the mapper, so that display names can be
        /// localised. Position, section, department and loan type are looked up separately by code,
        /// and each name is picked by the current language. The split details are copied field by
        /// field into new DTOs.
        /// </summary>
        public LoanRequestDto GetDetails(long id)
        {
            var entity = _unitOfWork.LoanRequestRepo.GetDetails(id);

            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Position, section and department are read through ?. below, so a missing lookup
            // yields a null name. The employee and creator navigations, the status and the loan
            // type are dereferenced directly.
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(entity.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(entity.EmployeeCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(entity.EmployeeCodeNavigation.DepartmentCode);
            var loanType = _unitOfWork.LoanTypeRepo.GetById(entity.LoanTypeCode);
            // Mapper result
            var result = new LoanRequestDto
            {
                LoanRequestId = entity.LoanRequestId,
                EmployeeId = entity.EmployeeId,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.EmployeeCodeNavigation.ArabicName : entity.EmployeeCodeNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                AddByName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.CreatedByNavigation.Arabic_Name : entity.CreatedByNavigation.Name,
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? entity.WfRequestStatus.RequestStatusName : entity.WfRequestStatus.RequestStatusNameEn,
                HaveAnyApproval = entity.LoanRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2),
                LoanTypeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? loanType.Arabic_Name : loanType.Name,
                RequestDate = entity.RequestDate,
                RequestDateHijri = entity.RequestDateHijri,
                NumberOfInstallments = entity.NumberOfInstallments,
                LoanAmount = entity.LoanAmount,
                RequestReason = entity.RequestReason,
                RecordAddDate = entity.RecordAddDate,
                HRApprovalComment = entity.HRApprovalComment,
                MainType = entity.MainType,
                RecordAddBy = entity.RecordAddBy,
                LoanRequestSplitDetails = entity.LoanRequestSplitDetails
                .Select(x => new LoanRequestSplitDetailDto
                {
                    LoanRequestId = x.LoanRequestId,
                    LoanPercentage = x.LoanPercentage,
                    CalculateNumber = x.CalculateNumber,
                    IsInstallment = x.IsInstallment,
                    MaxInstallmentsCount = x.MaxInstallmentsCount,
                    InstallmentsCount = x.InstallmentsCount,
                    Period = x.Period,
                    PYear = x.PYear
                }).ToList()
            };


            return result;
        }

        /// <summary>
        /// Remove relies on this repository call returning the request's LoanRequestSignatures,
        /// because it reads them before deleting.
        /// </summary>
        public LoanRequestDto GetById(long id)
        {
            var entity = _unitOfWork.LoanRequestRepo.GetById(id);
            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var loanRequest = _mapper.Map<LoanRequestDto>(entity);

            return loanRequest;
        }

        /// <summary>
        /// Same contract as GetById but uses the repository's GetWithOutSigById query. A missing
        /// request raises NotExistException.
        /// </summary>
        public LoanRequestDto GetWithOutSigById(long id)
        {
            var entity = _unitOfWork.LoanRequestRepo.GetWithOutSigById(id);
            if (entity != null)
            {
                var loanRequest = _mapper.Map<LoanRequestDto>(entity);

                return loanRequest;
            }
            else
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
        }

        /// <summary>
        /// Returns the value of Commit. Deletion is refused with CustomException unless the caller
        /// is the creator and no signature has Approved equal to 1 or 2.
        /// </summary>
        public int Remove(long id, int actionBy)
        {
            // Set before any change so that the Commit below carries the caller's log data.
            _unitOfWork.LogData = LogData;

            var entityFromDB = _unitOfWork.LoanRequestRepo.GetById(id);

            if (entityFromDB == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Can't delete loan request if at least one step took an action or the user is not its creator
            if (entityFromDB.LoanRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2) || entityFromDB.RecordAddBy != actionBy)
            {
                throw new CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }

            _unitOfWork.LoanRequestRepo.Remove(entityFromDB);

            return _unitOfWork.Commit();
        }

        /// <summary>
        /// Entry point for both create and edit, chosen by whether loanRequest.LoanRequestId has a
        /// value. Validation and persistence run inside the try block. Mail is sent only after Add
        /// or Edit has committed.
        /// </summary>
        public async Task SaveLoanRequest(LoanRequestDto loanRequest, long id = 0)
        {

            _unitOfWork.LogData = LogData;

            int actionBy = 0;
            List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();

            try
            {
                // A TrackCode of 0 means none was supplied. The employee's track for the loan
                // request type is then looked up, and a lookup result of 0 raises
                // TrackCodeRequired.
                if (loanRequest.TrackCode == 0)
                {
                    var trackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(loanRequest.EmployeeId, (byte)RequestType.LoanRequest);

                    loanRequest.TrackCode = trackCode != 0 ? trackCode : throw new CustomException(WorkflowCommonRes.TrackCodeRequired);
                }

                // ValidateLoanRequest either returns true or throws, so reaching this block means
                // every rule passed.
                if (ValidateLoanRequest(loanRequest))
                {
                    var isHijri = ApplicationContext.AppConfiguration.IsHijri;

                    // Hijri dates are derived from the Gregorian dates only when the caller left
                    // them empty. Values the caller supplied are kept as given.
                    if (string.IsNullOrEmpty(loanRequest.RequestDateHijri))
                    {
                        loanRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(loanRequest.RequestDate);
                    }
                    if (string.IsNullOrEmpty(loanRequest.AddDateHijri))
                    {
                        loanRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(loanRequest.RecordAddDate);
                    }
                        

                    // The loan type details are loaded here so Add and Edit can decide between the
                    // guarantor path and the track path.
                    var loanTypeDetail = _unitOfWork.LoanTypeRepo.GetLoanTypeDetails(loanRequest.LoanTypeCode);

                    // actionBy becomes the userCode for the mail template's signatory. On edit it
                    // is RecordLastChangeBy, or 0 when that is null. On create it is RecordAddBy.
                    if (loanRequest.LoanRequestId.HasValue)
                    {
                        actionBy = loanRequest.RecordLastChangeBy ?? default(int);

                        lstMailAddresses = Edit(loanRequest, loanTypeDetail);
                    }
                    else
                    {
                        actionBy = loanRequest.RecordAddBy;

                        lstMailAddresses = Add(loanRequest, loanTypeDetail);
                    }

                }

            }
            catch (Exception ex)
            {
                // Every failure in validation or saving reaches the caller as a CustomException
                // carrying only the original message. The original exception type is not kept.
                throw new CustomException(ex.Message.ToString());
            }

            // Runs outside the try block after Add or Edit has committed. An exception here
            // therefore propagates unwrapped, and the saved request stays saved.
            SendMail(loanRequest, actionBy, lstMailAddresses, EmailTemplateCodes.LoanRequest);

        }

        /// <summary>
        /// Creates a new request. The guarantor path is used only when a guarantor is given and the
        /// loan type requires guarantor approval; otherwise signatures come from the track. After
        /// the commit, the generated id is written back into the model so that mail and
        /// notifications reference the stored request.
        /// </summary>
        private List<EmployeeDto> Add(LoanRequestDto model, DAL.Workflow.Entities.BasicData.LoanTypeDetials loanTypeDetail)
        {
            var entity = _mapper.Map<LoanRequestDto, DAL.Workflow.Entities.FinancialRequests.LoanRequest>(model);

            // The entity is staged before its signatures are built, so the request and its
            // signature rows are committed together by the single Commit below.
            _unitOfWork.LoanRequestRepo.Add(entity);

            List<EmployeeDto> lstMailAddresses;
            List<Int32> userIdz;

            if (model.GuarantorCode.HasValue && loanTypeDetail.GuarantorApprovalRequired)
            {
                SaveGuarantorEmployee(entity, true, out lstMailAddresses, out userIdz);
            }
            else
            {
                SaveLoanRequestSignatures(entity, true, out lstMailAddresses, out userIdz);
            }

            _unitOfWork.Commit();
            // The database-generated id is only available after Commit. SaveLoanRequest's later
            // SendMail call reads it from the model.
            model.LoanRequestId = entity.LoanRequestId;

            if (model.IsFromMobile)
            {
                // The first-sign signature id is looked up after the commit, because the signature
                // rows must exist by then.
                var signatureId = _unitOfWork.LoanRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(model.LoanRequestId.GetValueOrDefault());
                var firebaseNotification = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (byte)RequestType.LoanRequest,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)NotificationTemplateCodes.LoanRequestSending,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = model.LoanRequestId.GetValueOrDefault(),
                        SignatureId = signatureId,
                        RequestType = (byte)RequestType.LoanRequest,
                        RequestStatus = (byte)RequestStatus.Started
                    }
                };
                SendFirebaseNotification(model, firebaseNotification);
            }
            return lstMailAddresses;
        }

        /// <summary>
        /// Updates an existing request through the same guarantor-or-track choice as Add, with
        /// isAdd false. On the guarantor path no signatures are rebuilt. On the track path they are
        /// rebuilt only when the delete-and-add configuration flag is on. The recipients are still
        /// returned so the edit mail goes out. No mobile notification is sent on edit.
        /// </summary>
        private List<EmployeeDto> Edit(LoanRequestDto model, DAL.Workflow.Entities.BasicData.LoanTypeDetials loanTypeDetail)
        {
            var entity = _mapper.Map<LoanRequestDto, DAL.Workflow.Entities.FinancialRequests.LoanRequest>(model);

            _unitOfWork.LoanRequestRepo.Edit(entity);

            List<EmployeeDto> lstMailAddresses;
            List<Int32> userIdz;

            if (model.GuarantorCode.HasValue && loanTypeDetail.GuarantorApprovalRequired)
            {
                SaveGuarantorEmployee(entity, false, out lstMailAddresses, out userIdz);
            }
            else
            {
                SaveLoanRequestSignatures(entity, false, out lstMailAddresses, out userIdz);
            }

            _unitOfWork.Commit();

            return lstMailAddresses;
        }

        /// <summary>
        /// Renders the email for a request. It loads the requesting employee's info, the acting
        /// user's security record and that user's employee row. It fetches the template by template
        /// code and the employee's level. It fills the Razor body from GetTemplateFields and
        /// optionally appends the employee's name to the subject.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(LoanRequestDto loanRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(loanRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            SecurityUser securityUser = _unitOfWork.SecurityUserRepo.GetById(userCode);
            // A security user without an employee code is looked up with 0. GetTemplateFields
            // copes with a null employee by using the security user's own names.
            Employee currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            EmailTemplate emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());
            var emailTemplateMap = _mapper.Map<EmailTemplateDto>(emailTemplate);

            var fields = GetTemplateFields(loanRequest, lstMailAddresses, employee, securityUser, currentEmployee);

            emailTemplateMap.Body = emailTemplateMap.Body.RazorParse(fields);

            // An EmployeeName code appends the Arabic name and EmployeeNameEn appends the English
            // name. Any other code leaves item empty, so only a trailing space is added. For
            // example, subject "Loan request" with EmployeeNameEn becomes "Loan request " followed
            // by the English name.
            if (emailTemplateMap.SubjectAppendCode.HasValue)
            {
                var item = string.Empty;

                var appendItemCode = (SubjectAppendItems)emailTemplateMap.SubjectAppendCode.Value;
                switch (appendItemCode)
                {
                    case SubjectAppendItems.EmployeeName:
                        item = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        item = employee.English_Name;
                        break;
                    default:
                        break;
                }

                emailTemplateMap.Subject = emailTemplateMap.Subject + " " + item;
            }

            return emailTemplateMap;
        }

        /// <summary>
        /// Shared by the email and the mobile templates, so both show the same receiver and
        /// signatory text. The receiver depends on the recipient count. More than one gives a fixed
        /// Arabic word paired with "All", exactly one gives that recipient's names, and zero gives
        /// empty strings.
        /// </summary>
        private static LoanRequestFields GetTemplateFields(LoanRequestDto loanRequest, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string userNameArToAdd;
            string userNameEdToAdd;
            if (lstMailAddresses.Count > 1)
            {
                userNameArToAdd = "جميعاً";
                userNameEdToAdd = "All";

            }
            else if (lstMailAddresses.Count == 1)
            {
                userNameArToAdd = lstMailAddresses[0].Arabic_Name;
                userNameEdToAdd = lstMailAddresses[0].English_Name;
            }
            else
            {
                userNameArToAdd = string.Empty;
                userNameEdToAdd = string.Empty;
            }


            LoanRequestFields fields = new LoanRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = loanRequest.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = userNameArToAdd,
                ReceiverUserNameEn = userNameEdToAdd,
                Amount = loanRequest.LoanAmount.ToString(),
                NumberOfInstallment =  loanRequest.NumberOfInstallments.ToString(),
                Notes = loanRequest.RequestReason
            };
            return fields;
        }

        /// <summary>
        /// Bundles the rendered template, recipients, acting user, track and request type for the
        /// base SendRequestMail. RequestId is 0 if the request has no id.
        /// </summary>
        private void SendMail(LoanRequestDto loanRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            var res = new SendCommonMailDto
            {
                EmailTemplateDto = GetEmailTemplateForRequest(loanRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = loanRequest.LoanRequestId.GetValueOrDefault(),
                TrackCode = loanRequest.TrackCode,
                RequestTypeId = (byte)RequestType.LoanRequest
            };

            SendRequestMail(res);
        }

        #region Funcs
        /// <summary>
        /// Runs the business rules in a fixed order and throws a CustomException at the first
        /// failure. It returns true only when all pass. It also mutates the DTO: PYear is cleared
        /// for non-annual types before the DTO is later mapped to an entity.
        /// </summary>
        public bool ValidateLoanRequest(LoanRequestDto loanRequest)
        {
            if (loanRequest.LoanRequestId.HasValue)
            {
                // An edit is allowed only while no signature has Approved equal to 1 or 2,
                // MainType is 0 and the editor (RecordLastChangeBy) is the creator.
                // Convert.ToInt64 is safe here because HasValue was just checked.
                var existingLoanRequest = _unitOfWork.LoanRequestRepo.GetDetails(Convert.ToInt64(loanRequest.LoanRequestId));

                if (existingLoanRequest.LoanRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2) || existingLoanRequest.MainType != 0 || existingLoanRequest.RecordAddBy != loanRequest.RecordLastChangeBy)
                {
                    // Can't edit loan request if at least one step take an action
                    throw new CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }

            // The track, whether supplied or looked up in SaveLoanRequest, must be valid for this
            // employee and the loan request type.
            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(loanRequest.EmployeeId, (byte)RequestType.LoanRequest, loanRequest.TrackCode))
            {
                throw new CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }

            // The loan type, its details, the employee's existing requests and the employee with
            // extended data are loaded once and passed to the later helpers. The extended data
            // supplies StandardNet.
            var loanType = _unitOfWork.LoanTypeRepo.GetById(loanRequest.LoanTypeCode);
            var loanTypeDetail = _unitOfWork.LoanTypeRepo.GetLoanTypeDetails(loanRequest.LoanTypeCode);
            List<LoanRequest> loanRequests = _unitOfWork.LoanRequestRepo.GetEmployeeLoanRequests(loanRequest.EmployeeId);
            var employeeRequests = _mapper.Map<List<LoanRequestDto>>(loanRequests);
            var emp = _unitOfWork.EmployeeRepo.GetByIdWithEmpExtend(loanRequest.EmployeeId);
            // Annual loan types whose details display the month to start deduction must have a
            // Period.
            if (!loanRequest.Period.HasValue && loanType.LoanCategoryCode == (byte)LoanCategoryType.Annual && loanTypeDetail.DisplayMonthToStartLoanDeduct)
            {
                throw new CustomException(LoanRequestRes.MonthToStartLoanDeductRequired);
            }

            if (loanType.LoanCategoryCode != (byte)LoanCategoryType.Annual)
            {
                loanRequest.PYear = null;
            }

            CheckLoanRequestDay(loanRequest);

            // A duplicate is another open main request for the same employee on the same calendar
            // date; see CheckDuplicateLoanRequest.
            if (CheckDuplicateLoanRequest(loanRequest, employeeRequests))
            {
                throw new CustomException(LoanRequestRes.MonthToStartLoanDeductRequired);
            }

            // A missing hiring date becomes DateTime.MinValue before the month count is taken. For
            // example, HiringFromMonthCount 6 against a count of 4 months throws, while a count of
            // 6 passes.
            if (loanTypeDetail.HiringFromMonthCount.HasValue)
            {
                var monthsCountBetweenRequestDateAndEmployeeHiringDate = _wfCommonAppService.GetMonthsBetween(emp.HiringDate.GetValueOrDefault(), DateTime.Now);

                if (loanTypeDetail.HiringFromMonthCount > monthsCountBetweenRequestDateAndEmployeeHiringDate)
                {
                    throw new CustomException(string.Format(LoanRequestRes.MsgEmployeeHiringFromMonthCountNotValid, loanTypeDetail.HiringFromMonthCount.GetValueOrDefault()));
                }
            }

            // Applies the monthly or annual limits. Other categories get no extra checks there.
            CheckLoanRequestByCategoryCode(loanRequest, loanType, loanTypeDetail, emp);

            // Applies only to multi-installment requests on types that forbid going past the
            // contract end.
            CheckContractExpireDate(loanRequest, loanTypeDetail);

            // Split loans on any category other than Default need at least one split detail. A
            // detail is rejected when its Period month is before the current month of the current
            // year. For example, in month 5, Period 3 with PYear equal to this year fails, while
            // Period 3 of next year or Period 5 of this year passes.
            if (loanType.LoanCategoryCode != (int)LoanCategoryType.Default && loanType.IsSplitLoan)
            {
                if (loanRequest.LoanRequestSplitDetails == null || loanRequest.LoanRequestSplitDetails.Count == 0)
                {
                    throw new CustomException(LoanRequestRes.LoanRequestSplitDetailsRequired);
                }
                else
                {
                    foreach (var loanRequestSplitDetail in loanRequest.LoanRequestSplitDetails)
                    {

                        if (loanRequestSplitDetail.Period < DateTime.Now.Month)
                        {
                            if (loanRequestSplitDetail.PYear == DateTime.Now.Year)
                            {
                                throw new CustomException(LoanRequestRes.MonthStartLoanShoudBeEqualOrMoreThanCurrentMonth);
                            }
                        }

                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Has two modes, chosen by the WFSelectLoanRequestDay configuration value. When it is on,
        /// the request date's day must be at least the configured day and its month must equal the
        /// current month; the year is not compared. With day 10, the 12th of this month passes, the
        /// 8th fails and the 15th of another month fails. When it is off, users without the
        /// late-request permission are held to the RequestDateIsValid window.
        /// </summary>
        private void CheckLoanRequestDay(LoanRequestDto loanRequest)
        {
            var SelectLoanRequestDayConfig = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFSelectLoanRequestDay)));
            if (SelectLoanRequestDayConfig)
            {
                // طلب قرض في اليوم المحدد من كل شهر =1
                var requestDate = loanRequest.RequestDate.Date;
                // Both configuration values are read as strings and converted. A value that does
                // not parse makes Convert throw, which SaveLoanRequest wraps in CustomException.
                var dayConfig = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFLoanRequestDay)));
                var requestDay = requestDate.Day;
                var requestMonth = requestDate.Month;
                var errorMsg = string.Format(LoanRequestRes.MsgLoanRequestDayNotValid, dayConfig);
                if (requestDay < dayConfig)
                {
                    throw new CustomException(errorMsg);
                }
                else if (requestDay >= dayConfig)
                {
                    if (requestMonth != DateTime.Now.Month)
                    {
                        throw new CustomException(errorMsg);
                    }
                }
            }
            else
            {
                // The permission is checked for the request's creator (RecordAddBy), not for
                // whoever is saving.
                bool isAdmin = _unitOfWork.WfCommenRepo.CheckAuthorization(loanRequest.RecordAddBy, (int)SecurityPermission.WFUserCanEditLateRequest);
                if (!isAdmin)
                {
                    var requestDate = loanRequest.RequestDate.Date;
                    var dateAdded = DateTime.Now.Date;
                    var requestTypeId = (byte)RequestType.LoanRequest;
                    if (!RequestDateIsValid(requestDate, dateAdded, requestTypeId))
                    {
                        throw new CustomException(ValidationMessageRes.MsgRequestDateNotValid);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the request date against the submit window configured for the request type. A
        /// null or non-positive bound disables that side. With SubmitBeforRequestDate 3, a request
        /// dated the 1st and added on the 5th fails, because the 4th is earlier than the 5th. With
        /// SubmitAfterRequestDate 10, a request added on the 1st and dated the 12th fails, because
        /// the 11th is earlier than the 12th. In effect the date must lie between added minus the
        /// before-days and added plus the after-days.
        /// </summary>
        public bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded, int requestTypeId)
        {
            var setting = _unitOfWork.WfCommenRepo.GetRequestType(requestTypeId);
            if (setting.SubmitBeforRequestDate != null && setting.SubmitBeforRequestDate > 0)
            {
                if (requestDate.AddDays((int)setting.SubmitBeforRequestDate) < dateAdded)
                {
                    return false;
                }
            }
            if (setting.SubmitAfterRequestDate != null && setting.SubmitAfterRequestDate > 0)
            {
                if (dateAdded.AddDays((int)setting.SubmitAfterRequestDate) < requestDate)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the employee's other requests on the same calendar date. When editing, the
        /// request itself is excluded by id; when creating, every request is considered. A request
        /// counts only if its department approval is not Refused, it is not closed (a null Closed
        /// counts as open) and it is a Main request.
        /// </summary>
        private bool CheckDuplicateLoanRequest(LoanRequestDto model, List<LoanRequestDto> employeeRequests)
        {
            return employeeRequests.Count(p => p.EmployeeId == model.EmployeeId && (model.LoanRequestId == null || p.LoanRequestId != model.LoanRequestId)
            && (p.RequestDate.Date == model.RequestDate.Date && p.DepartmentApproval != (byte)RequestStatus.Refused) && p.Closed != true && p.MainType == (byte)RequestObjectionType.Main) > 0;
        }

        /// <summary>
        /// Always returns true; every failure is raised as an exception by the category checks it
        /// calls.
        /// </summary>
        private bool CheckLoanRequestByCategoryCode(LoanRequestDto model, LoanType loanType, LoanTypeDetials loanTypeDetail, Employee emp)
        {
            if (loanType.LoanCategoryCode == (int)LoanCategoryType.Monthly)
            {
                CheckMonthlyLoanRequest(model, loanTypeDetail, emp, loanType);
            }
            else if (loanType.LoanCategoryCode == (int)LoanCategoryType.Annual)
            {
                CheckAnnualLoanRequest(model, loanTypeDetail, emp, loanType);
            }

            return true;
        }

        /// <summary>
        /// Picks the salary base from LoanDependOnCode: TotalSalary, StandardNet, or otherwise the
        /// sum of the listed salary bands. It then applies the monthly rules in order: earliest day
        /// of month, requests per month, requests per year, installment count for non-split loans,
        /// and a percentage cap on the amount. Null limits become 0.
        /// </summary>
        private void CheckMonthlyLoanRequest(LoanRequestDto loanRequest, LoanTypeDetials loanTypeDetail, Employee emp, LoanType loanType)
        {
            double? totalSalaryForEmployee;
            if (loanTypeDetail.LoanDependOnCode == (int)SalaryItemTypes.TotalSalary)
            {
                totalSalaryForEmployee = emp.TotalSalary;
            }
            else if (loanTypeDetail.LoanDependOnCode == (int)SalaryItemTypes.StandardNetSalary)
            {
                totalSalaryForEmployee = emp.EmployeesExtend.StandardNet;
            }
            else
            {
                // SalaryItems is a comma-separated list of band codes, compared as strings against
                // each band's BandCode. For example "1,4" sums ItemValue for bands 1 and 4 only.
                var salaryItems = loanTypeDetail.SalaryItems;
                string[] bandCodes = salaryItems.Split(',');
                totalSalaryForEmployee = _unitOfWork.EmployeeRepo.GetEmployeeSalaryDetails(loanRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage).Where(s => bandCodes.Contains(s.BandCode.ToString())).Select(s => s.ItemValue).Sum();
            }

            var monthlyStartingFrom = loanTypeDetail.LoanMonthlyStartingFrom ?? default(int);
            var loanMonthlyNumberPerMonth = loanTypeDetail.LoanMonthlyNumberPerMonth ?? default(int);
            var maxLoanMonthlyNumberPerYear = loanTypeDetail.MaxLoanMonthlyNumberPerYear ?? default(int);
            var maxNumberForInstallmentsCount = loanTypeDetail.MaxNumberForInstallmentsCount ?? default(int);
            var maximumPercentForlLoanRequest = loanTypeDetail.LoanMonthlyPercentageFromSalary ?? default(int);

            var requestDay = loanRequest.RequestDate;
            // The request date's day of month must be at least LoanMonthlyStartingFrom. For
            // example, with 5, a request on day 3 fails.
            if (requestDay.Day < monthlyStartingFrom)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansMonthlyStartingFrom, monthlyStartingFrom));
            }

            // The current LoanRequestId is passed to the counts, and it is null for a new request.
            if (_unitOfWork.LoanRequestRepo.GetEmployeeLoanMonthlyRequestPerMonth(loanRequest.EmployeeId, loanRequest.RequestDate, loanRequest.LoanRequestId) >= loanMonthlyNumberPerMonth)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansMonthlyNumberPerMonth, loanMonthlyNumberPerMonth));
            }

            if (_unitOfWork.LoanRequestRepo.GetEmployeeLoanMonthlyRequestPerYear(loanRequest.EmployeeId, loanRequest.RequestDate, loanRequest.LoanRequestId) >= maxLoanMonthlyNumberPerYear)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansMonthlyNumberPerYear, maxLoanMonthlyNumberPerYear));
            }

            if (!loanType.IsSplitLoan && loanRequest.NumberOfInstallments > maxNumberForInstallmentsCount)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgNumberForInstallmentsCount, maxNumberForInstallmentsCount));
            }

            // With a salary base of 10000 and a 50 percent cap the limit is 5000, so a 6000
            // request fails. If the salary base is null, the result is null and the lifted
            // comparison below is false.
            var salaryPercentage = (totalSalaryForEmployee * maximumPercentForlLoanRequest) / 100;

            if (loanRequest.LoanAmount > salaryPercentage)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansMonthlyPercentageFromSalary, salaryPercentage));
            }
        }

        /// <summary>
        /// Uses the same salary-base choice as the monthly check. It enforces yearly count,
        /// installment limit, a salary multiple, an absolute cap and an optional percentage cap. It
        /// then applies the guarantor rules: a guarantor is required when the type demands one, the
        /// guarantor must meet a hiring-period minimum and a yearly guarantee count, and the
        /// employee may be barred from borrowing while guaranteeing someone.
        /// </summary>
        private void CheckAnnualLoanRequest(LoanRequestDto loanRequest, LoanTypeDetials loanTypeDetail, Employee emp, LoanType loanType)
        {

            double? totalSalaryForEmployee;
            if (loanTypeDetail.LoanDependOnCode == (int)SalaryItemTypes.TotalSalary)
            {
                totalSalaryForEmployee = emp.TotalSalary;
            }
            else if (loanTypeDetail.LoanDependOnCode == (int)SalaryItemTypes.StandardNetSalary)
            {
                totalSalaryForEmployee = emp.EmployeesExtend.StandardNet;
            }
            else
            {
                var salaryItems = loanTypeDetail.SalaryItems;
                string[] bandCodes = salaryItems.Split(',');
                totalSalaryForEmployee = _unitOfWork.EmployeeRepo.GetEmployeeSalaryDetails(loanRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage).Where(s => bandCodes.Contains(s.BandCode.ToString())).Select(s => s.ItemValue).Sum();
            }

            var loanAnnualNumberPerYear = loanTypeDetail.LoanAnnualNumberPerYear ?? default(int);
            var loanAnnuaNumberInstallments = loanTypeDetail.LoanAnnuaNumberInstallments ?? default(int);
            var loansAnnuaMaximumExceedSalary = loanTypeDetail.LoansAnnuaMaximumExceedSalary ?? default(int);
            var loansAnnuaMaximumExceedAmount = Convert.ToDouble(loanTypeDetail.LoansAnnuaMaximumExceedAmount);
            var loansAnnuaHasGuaranter = loanTypeDetail.HasGuarantor;
            var maximumPercentForlLoanRequest = loanTypeDetail.MaximumLoanpercent;

            if (_unitOfWork.LoanRequestRepo.GetEmployeeLoanAnnualRequestPerYear(loanRequest.EmployeeId, loanRequest.RequestDate, loanRequest.LoanRequestId) >= loanAnnualNumberPerYear)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansAnnualNumberPerYear, loanAnnualNumberPerYear));
            }

            if (!loanType.IsSplitLoan && loanRequest.NumberOfInstallments > loanAnnuaNumberInstallments)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgloansAnnuaNumberOfInstallments, loanAnnuaNumberInstallments));
            }

            // The cap is a multiple of salary, not a percentage. For example, salary 8000 with a
            // multiplier of 3 allows at most 24000, so 25000 fails.
            var loansAnnuaMaximumExceedSalaryMoney = totalSalaryForEmployee * loansAnnuaMaximumExceedSalary;

            if (loanRequest.LoanAmount > loansAnnuaMaximumExceedSalaryMoney)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansAnnuaMaximumExceedSalary, loansAnnuaMaximumExceedSalaryMoney));
            }

            if (loanRequest.LoanAmount > loansAnnuaMaximumExceedAmount)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansAnnuaMaximumExceedSalary, loansAnnuaMaximumExceedAmount));
            }

            // The percentage cap applies only when it works out positive, so a MaximumLoanpercent
            // of 0 turns it off. For example, salary 8000 at 25 percent gives 2000, so 2500 fails.
            var salaryPercentage = (totalSalaryForEmployee * maximumPercentForlLoanRequest) / 100;
            if (loanRequest.LoanAmount > salaryPercentage && salaryPercentage > 0)
            {
                throw new CustomException(string.Format(LoanRequestRes.MsgLoansMonthlyPercentageFromSalary, salaryPercentage));
            }

            if (loanRequest.GuarantorCode == null && loansAnnuaHasGuaranter)
            {
                throw new CustomException(LoanRequestRes.GuarantorRequired);
            }

            // Applies the hiring-period rule to the guarantor's hiring date, in the same way as
            // the employee check in ValidateLoanRequest.
            if (loanRequest.GuarantorCode != null && loanTypeDetail.HiringGuarantorFromMonthCount != null)
            {

                var guarantorEmployee = _unitOfWork.EmployeeRepo.GetById(loanRequest.GuarantorCode ?? default(int));
                var monthsCountBetweenRequestDateAndEmployeeHiringDate = _wfCommonAppService.GetMonthsBetween(guarantorEmployee.HiringDate.GetValueOrDefault(), DateTime.Now);
                if (loanTypeDetail.HiringGuarantorFromMonthCount > monthsCountBetweenRequestDateAndEmployeeHiringDate)
                {
                    throw new CustomException(string.Format(LoanRequestRes.MsgGuarantorHiringFromMonthCountNotValid, loanTypeDetail.HiringGuarantorFromMonthCount ?? default(int)));
                }
            }

            if (loanRequest.GuarantorCode != null && loanTypeDetail.GuaranteeEmployeeCountYear != null)
            {
                // The guarantor's existing annual guarantees are counted, and reaching
                // GuaranteeEmployeeCountYear rejects the request. For example, with a limit of 2
                // and 2 existing guarantees, the request fails.
                var guaranteesAnnualCount = _unitOfWork.LoanRequestRepo.GetGuaranteeLoanAnnualCountPerYear(loanRequest.GuarantorCode ?? default(int));
                if (guaranteesAnnualCount >= (loanTypeDetail.GuaranteeEmployeeCountYear ?? default(int)))
                {
                    throw new CustomException(string.Format(LoanRequestRes.MsgGuaranteeEmployeeCountYear, loanTypeDetail.GuaranteeEmployeeCountYear ?? default(int)));
                }
            }

            // Only checked when the type sets NoLoanDuringGuaranteeEmployee. The repository
            // decides whether the employee is currently a guarantor as of the request date.
            if (loanTypeDetail.NoLoanDuringGuaranteeEmployee && _unitOfWork.LoanRequestRepo.EmployeeIsGuarantee(loanRequest.LoanRequestId, loanRequest.EmployeeId, loanRequest.RequestDate))
            {
                throw new CustomException(LoanRequestRes.MsgEmployeeCantLoanInPeriodGuarantee);
            }
        }

        /// <summary>
        /// Compares months, not exact days. The last installment falls in the request month plus
        /// NumberOfInstallments minus 1. The request fails only when the contract's expiry month
        /// starts before that month. A request in month M with 6 installments ends in M+5. Expiry
        /// anywhere in M+5 passes and expiry in M+4 fails. A null expiry date becomes
        /// DateTime.MaxValue and never fails.
        /// </summary>
        private void CheckContractExpireDate(LoanRequestDto loanRequest, LoanTypeDetials loanTypeDetail)
        {
            if (loanRequest.NumberOfInstallments > 1 && loanTypeDetail.LoanInstallmentsExceedEmployeeContractEnd == false)
            {
                var emp = _unitOfWork.EmployeeRepo.GetById(loanRequest.EmployeeId);

                var ContractExpireDate = emp.ContractExpireDate == null ? DateTime.MaxValue : new DateTime(emp.ContractExpireDate.Value.Year, emp.ContractExpireDate.Value.Month, 1);

                var requestEndDate = loanRequest.RequestDate.AddMonths((int)loanRequest.NumberOfInstallments - 1);
                var requestEndDateStartMonth = new DateTime(requestEndDate.Year, requestEndDate.Month, 1);

                if (ContractExpireDate < requestEndDateStartMonth)
                {
                    throw new CustomException(LoanRequestRes.MsgLoanInstallmentsExceedContractEndDate);
                }
            }
        }

        /// <summary>
        /// Resolves the track's first signer and adds it to the returned recipients, replacing it
        /// with a delegate when a delegation exists. When adding, or when the delete-and-add
        /// configuration flag is on, it builds a Main signature for that step and Minor signatures
        /// for every later step, then saves them on the entity. userIdz is filled from the saved
        /// signatures for the mobile notification.
        /// </summary>
        public List<EmployeeDto> SaveLoanRequestSignatures(DAL.Workflow.Entities.FinancialRequests.LoanRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            var deleteSignatureAndAddInRequestModifiedConfig = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));

            lstMailAddresses = new List<EmployeeDto>();
            userIdz = new List<int>();

            int? employeeId = new int?(entity.EmployeeId);

            DAL.Workflow.Entities.WfTrack track = _unitOfWork.TrackRepo.GetById(entity.TrackCode);

            List<LoanRequestSignature> loanRequestSignatures = new List<LoanRequestSignature>();

            int skippableCounter = 0;

            // The first step is the lowest StepNumber that is not an ApplicationManager step.
            // First() throws if the track has no such step.
            var trackDetail = track.WfTrackDetails.Where(p => p.UserTypeId != (int)Trackers.ApplicationManager).OrderBy(p => p.StepNumber).First();
            int? userType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId);
            var mail = GetEmployeeByUserType(userType, trackDetail.UserTypeId, trackDetail.UserId);
            if (mail == null || mail.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // Delegation is looked up for the first signer's employee code as of the request's add
            // date. A delegate object with UserId 0 is rejected rather than silently used.
            var TargetEmployeeDelegated = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, mail.EmployeeCode, RequestType.LoanRequest, employeeId));
            if (TargetEmployeeDelegated != null && TargetEmployeeDelegated.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // Only the first signer, or that signer's delegate, is returned as a mail recipient.
            // Later signers are not added to the list.
            lstMailAddresses.Add(TargetEmployeeDelegated ?? mail);

            if (isAdd || deleteSignatureAndAddInRequestModifiedConfig)
            {
                var userIdToAdd = TargetEmployeeDelegated?.UserId ?? mail.UserId;

                loanRequestSignatures.Add(new LoanRequestSignature
                {
                    UserId = userIdToAdd,
                    StepNumber = trackDetail.StepNumber, //case delegated inside track use track stepnumber
                    Turn = (int)DAL.Workflow.SignatureTurns.Main,
                    Approved = (byte)RequestStatus.Started,
                    LoanRequestId = entity.LoanRequestId,
                    UserTypeCode = trackDetail.UserTypeId
                });
                // Later steps are those with a higher StepNumber, again excluding
                // ApplicationManager steps.
                var remainingTrackDetails = track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)Trackers.ApplicationManager);
                foreach (var trackDetailItem in remainingTrackDetails)
                {
                    userType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeId, trackDetailItem.UserTypeId, trackDetailItem.UserId);

                    var mailInfo = GetEmployeeByUserType(userType, trackDetailItem.UserTypeId, trackDetailItem.UserId);
                    if (mailInfo == null || mailInfo.UserId == 0)
                    {
                        // An unresolved step aborts the save unless it is marked Skippable. A
                        // skipped step only increments the counter used to renumber the steps
                        // after it.
                        if (!trackDetailItem.Skippable)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetailItem.UserTypeId)));
                        }
                        else
                        {
                            skippableCounter++;
                        }
                    }
                    // A skippable step whose lookup returned null or an object with UserId 0 adds
                    // no signature row.
                    if (mailInfo != null && mailInfo.UserId != 0)
                    {
                        loanRequestSignatures.Add(new LoanRequestSignature
                        {
                            UserId = mailInfo.UserId,
                            StepNumber = trackDetailItem.StepNumber - skippableCounter,
                            Approved = (byte)RequestStatus.Started,
                            Turn = (int)DAL.Workflow.SignatureTurns.Minor,
                            LoanRequestId = entity.LoanRequestId,
                            UserTypeCode = trackDetailItem.UserTypeId
                        });
                    }
                }
            }

            // When no signatures were built, which happens on an edit with the flag off, the
            // entity's existing signatures are left untouched and userIdz stays empty.
            if (loanRequestSignatures.Any())
            {
                entity.LoanRequestSignatures = loanRequestSignatures;
                _unitOfWork.LoanRequestRepo.SaveRequestSignatures(entity);

                // The result is the distinct user ids selected through WhereIf on track.IsOrdered
                // with the StepNumber == 1 predicate. It becomes UserIdz for the mobile
                // notification.
                userIdz = loanRequestSignatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
            }

            return lstMailAddresses;
        }

        /// <summary>
        /// Guarantor-first routing. On add, the guarantor, or the guarantor's delegate, gets a Main
        /// signature at step 0. Every step of the track then gets a Minor signature, including
        /// ApplicationManager steps, with no skipping. Every track signer is also added to the
        /// recipients. On edit, only the guarantor recipient is returned. Any exception inside,
        /// including its own CustomExceptions, is replaced by a CustomException with
        /// MsgGeneralError.
        /// </summary>
        private bool SaveGuarantorEmployee(DAL.Workflow.Entities.FinancialRequests.LoanRequest loanRequest, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            try
            {
                lstMailAddresses = new List<EmployeeDto>();
                userIdz = new List<int>();
                // Get Mail
                var mail = GetEmployeeByUserType(loanRequest.GuarantorCode ?? default(int), 0, 0);
                if (mail == null || mail.UserId == 0)
                {
                    throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, mail.Name));
                }

                // Delegation is looked up for the guarantor's employee code as of the request's
                // add date, on behalf of the requesting employee.
                var TargetEmployeeDelegated = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(loanRequest.RecordAddDate, mail.EmployeeCode, RequestType.LoanRequest, loanRequest.EmployeeId));
                if (TargetEmployeeDelegated != null && TargetEmployeeDelegated.UserId == 0)
                {
                    throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, mail.Name));
                }

                lstMailAddresses.Add(TargetEmployeeDelegated ?? mail);

                if (isAdd)
                {
                    List<LoanRequestSignature> loanRequestSignatures = new List<LoanRequestSignature>();
                    var userIdToAdd = TargetEmployeeDelegated?.UserId ?? mail.UserId;
                    loanRequestSignatures.Add(new LoanRequestSignature
                    {
                        UserId = userIdToAdd,
                        StepNumber = 0,
                        Turn = (int)DAL.Workflow.SignatureTurns.Main,
                        Approved = (byte)RequestStatus.Started,
                        LoanRequestId = loanRequest.LoanRequestId
                    });

                    var track = _unitOfWork.TrackRepo.GetById(loanRequest.TrackCode);
                    // Get other mails in same track
                    foreach (var trackDetail in track.WfTrackDetails)
                    {
                        // Track signers here are resolved with the requesting employee's id as the
                        // first argument, without the GetEmployeeType step used in
                        // SaveLoanRequestSignatures.
                        var userMail = GetEmployeeByUserType(loanRequest.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId);
                        if (userMail == null || userMail.UserId == 0)
                        {
                            throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
                        }

                        loanRequestSignatures.Add(new LoanRequestSignature
                        {
                            UserId = userMail.UserId,
                            StepNumber = trackDetail.StepNumber,
                            Approved = (byte)RequestStatus.Started,
                            Turn = (int)DAL.Workflow.SignatureTurns.Minor,
                            LoanRequestId = loanRequest.LoanRequestId,
                            UserTypeCode = trackDetail.UserTypeId
                        });

                        lstMailAddresses.Add(userMail);
                    }

                    if (loanRequestSignatures.Any())
                    {
                        loanRequest.LoanRequestSignatures = loanRequestSignatures;
                        _unitOfWork.LoanRequestRepo.SaveRequestSignatures(loanRequest);

                        userIdz = loanRequestSignatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserId).Distinct().ToList();
                    }
                }

                return true;
            }
            catch (Exception)
            {
                throw new CustomException(ValidationMessageRes.MsgGeneralError);
            }
        }

        /// <summary>
        /// Cancelling does not change the original request's fields. It inserts a new Cancellation
        /// request copied from it, marks the original as canceled and routes the copy through
        /// SaveLoanRequestSignatures as a new request. After one commit it mails the recipients
        /// with the cancel template, and it also sends a mobile notification when the original came
        /// from mobile.
        /// </summary>
        public void CancelRequest(long id, int actionBy, DateTime actionDate)
        {
            _unitOfWork.LogData = LogData;

            List<EmployeeDto> lstMailAddresses;
            List<Int32> userIdz;

            var entity = _unitOfWork.LoanRequestRepo.GetWithOutSigById(id);

            if (entity == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            bool hasCancelRequest = _unitOfWork.LoanRequestRepo.TrackCanceledExist(id);

            // Can't cancel request if not cancelable
            if (entity.DepartmentApproval != (byte)RequestStatus.Approved || entity.MainType != (byte)RequestObjectionType.Main || entity.RecordAddBy != actionBy || hasCancelRequest)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var mappingEntity = _mapper.Map<LoanRequestDto>(entity);
            var cancelRequest = ResetCancelRequest(mappingEntity, id, actionBy, actionDate);

            // The cancel copy is staged, the original is flagged and the signatures are built
            // before the single Commit, so all of them persist together.
            _unitOfWork.LoanRequestRepo.Add(cancelRequest);
            _unitOfWork.LoanRequestRepo.SetBaseRequestCanceled(id);
            SaveLoanRequestSignatures(cancelRequest, true, out lstMailAddresses, out userIdz);
            _unitOfWork.Commit();

            // Mapping back after the commit gives the DTO the cancel copy's generated id, which
            // the mail and notification use.
            LoanRequestDto loanRequest = _mapper.Map<LoanRequestDto>(cancelRequest);
            SendMail(loanRequest, actionBy, lstMailAddresses, EmailTemplateCodes.LoanRequestCancel);
            if (mappingEntity.IsFromMobile)
            {
                SendNotification(loanRequest, lstMailAddresses, userIdz);
            }

        }

        /// <summary>
        /// Turns a copy of the original's DTO into a new cancellation request. Clearing
        /// LoanRequestId makes it insert as a new row. CancelRequestNumber links it to the original
        /// id. The add date, its Hijri form and the adder come from the cancel action. Both
        /// approval statuses restart at Started, and all other fields keep the original's values.
        /// </summary>
        private DAL.Workflow.Entities.FinancialRequests.LoanRequest ResetCancelRequest(LoanRequestDto dto, long id, int actionBy, DateTime actionDate)
        {
            dto.LoanRequestId = null;
            dto.MainType = (byte)RequestObjectionType.Cancellation;
            dto.Closed = false;
            dto.CancelRequestNumber = id;
            dto.RecordAddDate = actionDate;
            dto.AddDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.RecordAddBy = actionBy;
            dto.DepartmentApproval = (byte)RequestStatus.Started;
            dto.HRApproval = (byte)RequestStatus.Started;
            return _mapper.Map<DAL.Workflow.Entities.FinancialRequests.LoanRequest>(dto);
        }

        /// <summary>
        /// Returns the salary base used for loan limits. It starts from TotalSalary. For Monthly
        /// and Annual types it switches to the sum of the configured salary bands when
        /// LoanDependOnCode is MonthlySalary, or to StandardNet (0 when null) when it is
        /// StandardNetSalary. Any other code keeps TotalSalary.
        /// </summary>
        public double? GetTotalSalaryForEmployee(int loanTypeCode, int employeeId)
        {
            var emp = _unitOfWork.EmployeeRepo.GetByIdWithEmpExtend(employeeId);
            double? totalSalaryForEmployee = emp.TotalSalary;
            var loanType = _unitOfWork.LoanTypeRepo.GetById(loanTypeCode);
            var loanTypeDetail = _unitOfWork.LoanTypeRepo.GetLoanTypeDetails(loanTypeCode);

            if (loanType.LoanCategoryCode == (byte)LoanCategoryType.Monthly || loanType.LoanCategoryCode == (byte)LoanCategoryType.Annual)
            {
                if (loanTypeDetail.LoanDependOnCode == (int)SalaryItemTypes.MonthlySalary)
                {
                    var salaryItems = loanTypeDetail.SalaryItems;
                    string[] bandCodes = salaryItems.Split(',');
                    totalSalaryForEmployee = _unitOfWork.EmployeeRepo.GetEmployeeSalaryDetails(employeeId, ApplicationContext.AppConfiguration.CurrentLanguage).Where(s => bandCodes.Contains(s.BandCode.ToString())).Select(s => s.ItemValue).Sum();
                }
                else if (loanTypeDetail.LoanDependOnCode == (int)SalaryItemTypes.StandardNetSalary)
                {
                    totalSalaryForEmployee = emp.EmployeesExtend.StandardNet ?? default(int);

                }
            }

            return totalSalaryForEmployee;
        }

        #endregion
        /// <summary>
        /// This uses the loan-request signature repository to look up the signature id for a
        /// loan cancellation.
        /// </summary>
        public void SendNotification(LoanRequestDto loanRequestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            // Uses the LoanCancel request type and the cancellation template. CancelRequest calls
            // this only after its commit, so the signature lookup can find the new rows.
            var signatureId = _unitOfWork.LoanRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(loanRequestDto.LoanRequestId.GetValueOrDefault());
            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (byte)RequestType.LoanCancel,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (int)NotificationTemplateCodes.LoanRequestCancellation,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = loanRequestDto.LoanRequestId.GetValueOrDefault(),
                    SignatureId = signatureId,
                    RequestType = (byte)RequestType.LoanCancel,
                    RequestStatus = (byte)RequestStatus.Started
                }
            };
            SendFirebaseNotification(loanRequestDto, firebaseNotification);
        }

        /// <summary>
        /// Fills MobileNotificationTemplate before calling the base overload, which receives the
        /// fully built notification.
        /// </summary>
        private void SendFirebaseNotification(LoanRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// The signatory comes from the request's RecordAddBy, not from a separate acting user. For
        /// a cancellation copy this is the canceller set by ResetCancelRequest. The template is
        /// picked by notification code and request type, and both the English and Arabic bodies are
        /// rendered from the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(LoanRequestDto loanRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(loanRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            SecurityUser securityUser = _unitOfWork.SecurityUserRepo.GetById(loanRequest.RecordAddBy);
            Employee currentEmployee = _unitOfWork.EmployeeRepo.GetById(securityUser.EmployeeCode.GetValueOrDefault());
            MobileNotificationTemplate mobileNotificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileNotificationTemplateMap = _mapper.Map<MobileNotificationTemplateDto>(mobileNotificationTemplate);

            // Reuses the email field builder, so MailingList sets the receiver text exactly as it
            // does for mail.
            var fields = GetTemplateFields(loanRequest, firebaseNotification.MailingList, employee, securityUser, currentEmployee);

            mobileNotificationTemplateMap.Body = mobileNotificationTemplateMap.Body.RazorParse(fields);
            mobileNotificationTemplateMap.Arabic_Body = mobileNotificationTemplateMap.Arabic_Body.RazorParse(fields);

            return mobileNotificationTemplateMap;
        }

    }
}
