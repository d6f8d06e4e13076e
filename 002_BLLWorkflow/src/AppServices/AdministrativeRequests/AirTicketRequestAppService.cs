/*
 * Runs the air-ticket request workflow: listing, detail views, create, edit, delete and cancel,
 * with validation, approval-signature chains, attachments, e-mail and mobile push notifications.
 * Data access goes through the shared unit of work, and AutoMapper converts between DTOs and the
 * WF_AirTicketRequest entity. Saving validates first, fills Hijri dates and the pay period, then
 * calls Add or Edit. Add and Edit store the entity, build signatures from the employee's track and
 * commit, all inside one transaction scope. The attachment is written and mail is sent only after
 * that scope completes, so the request code used for storage folders is already known.
 */
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AdministrativeRequests.Resource;
using Models.Workflow.Resource;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Application service for air-ticket requests, built on the common workflow helpers in
    /// WFCommonRequestFunctions. The base class supplies LogData, SendRequestMail,
    /// SendFirebaseNotification, GetEmployeeByUserType and the related helpers used below.
    /// </summary>
    public class AirTicketRequestAppService : WFCommonRequestFunctions, _IAppServices.AdministrativeRequests.IAirTicketRequestAppService
    {
        /// <summary>
        /// Kept here as well as in the base class, because the private helpers map between DTOs and
        /// entities directly.
        /// </summary>
        private readonly AutoMapper.IMapper _mapper;
        /// <summary>
        /// The same unit of work given to the base class, so repositories and Commit calls made
        /// here and in the base share one context.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        public AirTicketRequestAppService(IUnitOfWork unitOfWork, AutoMapper.IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        /// <summary>
        /// Returns one page of requests matching the search, with per-row flags added after
        /// mapping. An empty page is not returned: it raises NotExistException instead.
        /// </summary>
        public PagingResult<AirTicketRequestDto> GetAll(RequestSearchDto search)
        {
            // The search DTO is mapped to the repository model; its SrchUserId is reused below to
            // decide which rows the caller may edit.
            var mappedSearch = _mapper.Map<RequestSearchModel>(search);
            var data = _unitOfWork.AirTicketRequestRepo.GetAll(mappedSearch);

            if (data.Count == 0)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var entityResult = _mapper.Map<PagingResult<AirTicketRequestDto>>(data);
            // Each returned item costs two extra repository calls: one checks for an existing
            // cancel request, the other loads its signatures. HaveAnyApproval is true once any
            // signer has approved or rejected. A missing request code is passed on as 0.
            entityResult.Items.ForEach(p =>
            {
                p.TrackCanceledExist = _unitOfWork.AirTicketRequestRepo.TrackCanceledExist(p.AirTicketRequestCode.GetValueOrDefault());
                p.HaveAnyApproval = _unitOfWork.AirTicketRequestSignatureRepo.GetAirTicketRequestsSignatures(p.AirTicketRequestCode.GetValueOrDefault())
                                            .Any(s => s.Approved == (byte)Approvement.Approved || s.Approved == (byte)Approvement.Rejected);
                // IsEdit is only ever set to true here, and only for rows created by the searching
                // user; other rows keep whatever the mapper produced.
                if (p.CreatedBy == mappedSearch.SrchUserId)
                    p.IsEdit = true;
            });

            return entityResult;
        }
        /// <summary>
        /// Builds a display DTO for one request, resolving names in the current UI language and
        /// loading the attachment as base64 when a file name is stored. Throws NotExistException
        /// when the id is unknown.
        /// </summary>
        public async Task<AirTicketRequestDto> GetDetails(int id)
        {
            var itm = _unitOfWork.AirTicketRequestRepo.GetDetails(id);
            if (itm is null)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Position, section and department are looked up by code from the employee navigation.
            // Their names are read with ?. below, so a missing lookup gives a null name rather
            // than an exception.
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(itm.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(itm.EmployeeCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(itm.EmployeeCodeNavigation.DepartmentCode);

            var resignationDto = _mapper.Map<AirTicketRequestDto>(itm);
            if (!string.IsNullOrEmpty(resignationDto.FileName))
            {
                // The WFWorkedAzure config value picks blob storage or the local folder. It must
                // parse with Convert.ToBoolean, or an exception is thrown.
                bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(resignationDto, _isAzureWorked);
            }
            bool _isArabic = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;
            // Only the properties listed here reach the caller, and names are chosen per language.
            // Creator, department-approval and going-airline navigations are read without a null
            // check, so the mapped entity must include them. Condition and back airline may be
            // absent.
            return new AirTicketRequestDto
            {
                AirTicketRequestCode = resignationDto.AirTicketRequestCode,
                EmployeeCode = resignationDto.EmployeeCode,
                EmployeeName = _isArabic ? resignationDto.EmployeeCodeNavigation.Arabic_Name : resignationDto.EmployeeCodeNavigation.Name,
                CreatorName = _isArabic ? resignationDto.CreatedByNavigation.Arabic_Name : resignationDto.CreatedByNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                DepartmentApprovalName = _isArabic ? resignationDto.DepartmentApprovalNavigation.RequestStatusName : resignationDto.DepartmentApprovalNavigation.RequestStatusNameEn,
                HaveAnyApproval = (resignationDto.AirTicketRequestSignatures.Any(s => s.Approved == (byte)Approvement.Approved || s.Approved == (byte)Approvement.Rejected)),
                AirTicketConditionName = _isArabic ? resignationDto.AirTicketConditionCodeNavigation?.Arabic_Name : resignationDto.AirTicketConditionCodeNavigation?.Name,
                GoingAirlineName = _isArabic ? resignationDto.GoingAirlineCodeNavigation.Arabic_Name : resignationDto.GoingAirlineCodeNavigation.Name,
                BackAirlineName = _isArabic ? resignationDto.BackAirlineCodeNavigation?.Arabic_Name : resignationDto.BackAirlineCodeNavigation?.Name,
                TicketFromDate = resignationDto.TicketFromDate,
                TicketFromDateHijri = resignationDto.TicketFromDateHijri,
                CreationDate = resignationDto.CreationDate,
                CreationDateHijri = resignationDto.CreationDateHijri,
                CreatedBy = resignationDto.CreatedBy,
                ChildrensCount = resignationDto.ChildrensCount,
                AdultsCount = resignationDto.AdultsCount,
                InfantsCount = resignationDto.InfantsCount,
                GoingAirlineCode = resignationDto.GoingAirlineCode,
                IsVoucher = resignationDto.IsVoucher,
                AmountAgreement = resignationDto.AmountAgreement,
                Comment = resignationDto.Comment,
                FileBase64 = resignationDto.FileBase64,
                FileName = resignationDto.FileName
            };
        }

        /// <summary>
        /// Like GetDetails but returns the mapped DTO as is, with no language-specific names, plus
        /// the attachment content when a file name exists.
        /// </summary>
        public async Task<AirTicketRequestDto> GetById(int id)
        {
            var entity = _unitOfWork.AirTicketRequestRepo.GetById(id);
            if (entity is null)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var airTicketRequestDto = _mapper.Map<AirTicketRequestDto>(entity);
            if (!string.IsNullOrEmpty(airTicketRequestDto.FileName))
            {
                bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(airTicketRequestDto, _isAzureWorked);
            }

            return airTicketRequestDto;
        }

        /// <summary>
        /// Loads the request through the repository's no-signature query and maps it. No attachment
        /// is read.
        /// </summary>
        public AirTicketRequestDto GetWithOutSigById(int id)
        {
            var entity = _unitOfWork.AirTicketRequestRepo.GetWithOutSigById(id);
            if (entity is null)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<AirTicketRequestDto>(entity);
        }
        /// <summary>
        /// Deletes a request and its attachment and returns the result of Commit. Only the creator
        /// may delete, only while the request is still of type New, and only before any signer has
        /// approved or rejected.
        /// </summary>
        public async Task<int> Remove(int id, int actionBy)
        {
            // Hands the base class's audit data to the unit of work before any change, so the
            // commit below is logged with it.
            _unitOfWork.LogData = LogData;

            var entity = _unitOfWork.AirTicketRequestRepo.GetById(id);
            if (entity is null)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Any single condition blocks deletion. A request with one Approved signature, a
            // canceled-type request, or a call by someone other than the creator all throw the
            // same "has action" message.
            if (entity.AirTicketRequestSignatures.Any(s => s.Approved == (byte)Approvement.Approved || s.Approved == (byte)Approvement.Rejected) || entity.MainType != (byte)MainTypes.New || entity.CreatedBy != actionBy)
            {
                throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.MsgCantDeleteRequestHaveAction);
            }

            // The attachment is removed before the entity is deleted, while its file name and code
            // are still available for building the storage path.
            await RemoveAttachment(entity);

            _unitOfWork.AirTicketRequestRepo.Remove(entity);
            return _unitOfWork.Commit();
        }
        /// <summary>
        /// Creates a request when AirTicketRequestCode is null, and edits it otherwise. Validation,
        /// date filling, persistence and signature creation run in one ambient transaction. Any
        /// exception inside it is rethrown as CustomException, carrying only the original message.
        /// </summary>
        public async Task SaveAirTicketRequest(AirTicketRequestDto airTicketRequest, int id = 0)
        {
            _unitOfWork.LogData = LogData;

            var actionBy = 0;

            var lstMailAddresses = new List<EmployeeDto>();
            try
            {
                // Async flow is enabled so the ambient transaction stays attached if code inside
                // continues on another thread after an await.
                using (var scope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
                {
                    // A track code of 0 means the caller did not choose a track. The employee's
                    // default track for air tickets is fetched, and the request is rejected when
                    // none exists.
                    if (airTicketRequest.TrackCode == 0)
                    {
                        var _trackCode = _unitOfWork.WfCommenRepo.GetEmployeeTrackCode(airTicketRequest.EmployeeCode, (int)RequestType.AirTicket);
                        airTicketRequest.TrackCode = _trackCode == 0
                            ? throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.TrackCodeRequired)
                            : _trackCode;

                    }

                    // ValidateAirTicketRequest either returns true or throws, so this branch runs
                    // every time it returns.
                    if (ValidateAirTicketRequest(airTicketRequest))
                    {

                        // Hijri strings are filled only when the caller left them empty, so
                        // client-supplied Hijri values are kept.
                        if (string.IsNullOrEmpty(airTicketRequest.TicketFromDateHijri))
                        {
                            airTicketRequest.TicketFromDateHijri = DateUtilities.ConvertDateToHijri(airTicketRequest.TicketFromDate);
                        }
                        if (string.IsNullOrEmpty(airTicketRequest.TicketToDateHijri))
                        {
                            airTicketRequest.TicketToDateHijri = DateUtilities.ConvertDateToHijri(airTicketRequest.TicketToDate);
                        }
                        if (string.IsNullOrEmpty(airTicketRequest.CreationDateHijri))
                        {
                            airTicketRequest.CreationDateHijri = DateUtilities.ConvertDateToHijri(airTicketRequest.CreationDate);
                        }
                        // The pay year and period come from the ticket start date, using the
                        // Gregorian calendar or the Hijri string depending on the IsHijri setting.
                        if (!ApplicationContext.AppConfiguration.IsHijri)
                        {
                            airTicketRequest.PYear = (short)airTicketRequest.TicketFromDate.Year;
                            airTicketRequest.Period = (byte)(airTicketRequest.TicketFromDate.Month);
                        }
                        else
                        {
                            // Expects the Hijri string as year/month/day with a four-digit year.
                            // PYear takes the first four characters, and Period takes the text
                            // from index 5 up to the last slash, so both one- and two-digit months
                            // parse.
                            airTicketRequest.PYear = Convert.ToInt16(airTicketRequest.TicketFromDateHijri[..4]);
                            airTicketRequest.Period = Convert.ToByte(airTicketRequest.TicketFromDateHijri.Substring(5, airTicketRequest.TicketFromDateHijri.LastIndexOf("/") - 5));
                        }
                        // actionBy records who acted and is used for the e-mail sender: ModifiedBy
                        // for an edit, or 0 if it is unset, and CreatedBy for a new request.
                        if (airTicketRequest.AirTicketRequestCode.HasValue)
                        {
                            actionBy = airTicketRequest.ModifiedBy.GetValueOrDefault();
                            lstMailAddresses = Edit(airTicketRequest);
                        }
                        else
                        {
                            actionBy = airTicketRequest.CreatedBy;
                            lstMailAddresses = Add(airTicketRequest);
                        }
                    }

                    // If Complete is not reached, for example after a validation exception,
                    // disposing the scope rolls back the commits made by Add or Edit.
                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                throw new DALTATO.Exceptions.CustomException(ex.Message.ToString());
            }

            // The attachment is written outside the transaction. For a new request, Add has
            // already copied the generated code into the DTO, so the storage folder uses the real
            // code.
            if (airTicketRequest.FileName != null)
            {
                await SaveAttachment(airTicketRequest);
            }

            // The same "created to approver" template is used for both create and edit. Recipients
            // are the addresses collected while building signatures.
            SendMail(airTicketRequest, actionBy, lstMailAddresses, EmailTemplateCodes.EmpReqCreatedToApprover);

        }

        /// <summary>
        /// Maps and adds the entity, builds its signature chain, and commits. The generated request
        /// code is then copied back to the DTO. For mobile-originated requests, a push notification
        /// is sent to the first signers who have mobile tokens. Returns the e-mail recipients.
        /// </summary>
        private List<EmployeeDto> Add(AirTicketRequestDto model)
        {
            var entity = _mapper.Map<AirTicketRequestDto, WF_AirTicketRequest>(model);
            _unitOfWork.AirTicketRequestRepo.Add(entity);
            SaveAirTicketRequestSignatures(entity, true, out var lstMailAddresses, out var userIdz);
            _unitOfWork.Commit();
            model.AirTicketRequestCode = entity.AirTicketRequestCode;
            if (model.IsFromMobile)
            {
                // The notification carries the id of the first signature, so the mobile client can
                // open that approval step.
                long signatureId = _unitOfWork.AirTicketRequestSignatureRepo.GetSignatureIdForNotificationFirstSign((long)model.AirTicketRequestCode);
                FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto
                {
                    UserIdz = userIdz,
                    RequestType = (int)RequestType.AirTicket,
                    MailingList = lstMailAddresses,
                    NotificationTemplateCode = (int)EmailTemplateCodes.AirTicketFromMobile,
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = (long)model.AirTicketRequestCode,
                        SignatureId = signatureId,
                        RequestType = (int)RequestType.AirTicket,
                        RequestStatus = (int)RequestStepStatus.RequestNotYetCompleted
                    }
                };
                // userIdz is narrowed to users known to the mobile token repository, without
                // duplicates. No push is sent when that leaves nobody.
                firebaseNotification.UserIdz = _unitOfWork.SecurityUserRepo.GetUsersFromMobileToken(firebaseNotification.UserIdz).Distinct().ToList();
                if (firebaseNotification.UserIdz.Count != 0)
                {
                    SendFirebaseNotification(model, firebaseNotification);
                }
            }
            return lstMailAddresses;
        }

        /// <summary>
        /// Builds the e-mail model and passes it to the base class's SendRequestMail. A request
        /// without a code is sent with RequestId 0.
        /// </summary>
        private void SendMail(AirTicketRequestDto airTicketRequest, int actionBy, List<EmployeeDto> lstMailAddresses, EmailTemplateCodes emailTemplateCodes)
        {
            SendCommonMailDto emailModel = new()
            {
                EmailTemplateDto = GetEmailTemplateForRequest(airTicketRequest, emailTemplateCodes, lstMailAddresses, actionBy),
                ActionBy = actionBy,
                lstMailAddresses = lstMailAddresses,
                RequestId = (long)airTicketRequest.AirTicketRequestCode.GetValueOrDefault(),
                TrackCode = airTicketRequest.TrackCode,
                RequestTypeId = (int)RequestType.AirTicket
            };
            SendRequestMail(emailModel);
        }

        /// <summary>
        /// Maps and updates the entity, then calls SaveAirTicketRequestSignatures with isAdd false.
        /// New signatures are therefore written only when the
        /// WFDeleteSignatureAndAddInRequestModified setting is on. The first approver is still
        /// returned for mail.
        /// </summary>
        private List<EmployeeDto> Edit(AirTicketRequestDto model)
        {
            var entity = _mapper.Map<AirTicketRequestDto, WF_AirTicketRequest>(model);
            _unitOfWork.AirTicketRequestRepo.Edit(entity);
            SaveAirTicketRequestSignatures(entity, false, out var lstMailAddresses, out var userIdz);

            _unitOfWork.Commit();

            return lstMailAddresses;
        }

        /// <summary>
        /// Loads the template for the given code at the employee's level, renders its body with
        /// Razor using the request fields, and may append a value to the subject. userCode is the
        /// acting user, whose employee record, if any, supplies the signatory name.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(AirTicketRequestDto airTicketRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeDto> lstMailAddresses, int userCode)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(airTicketRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var user = _unitOfWork.SecurityUserRepo.GetById(userCode);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(user.EmployeeCode.GetValueOrDefault());

            var template = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault());
            var mappedTemplate = _mapper.Map<EmailTemplateDto>(template);
            AirTicketRequestFields templateFields = GetTemplateFields(airTicketRequest, lstMailAddresses, employee, user, currentEmployee);

            mappedTemplate.Body = mappedTemplate.Body.RazorParse(templateFields);

            if (mappedTemplate.SubjectAppendCode != null)
            {
                var _subjectAppendValue = string.Empty;
                // SubjectAppendCode selects what is appended after a space. RequestNo appends the
                // employee's Arabic name, OtherInfo the English name, and any other value appends
                // only the space.
                switch ((SubjectAppendItems)mappedTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.RequestNo:
                        _subjectAppendValue = employee.Arabic_Name;
                        break;

                    case SubjectAppendItems.OtherInfo:
                        _subjectAppendValue = employee.English_Name;
                        break;

                    default:
                        break;
                }

                mappedTemplate.Subject += " " + _subjectAppendValue;
            }
            return mappedTemplate;
        }

        /// <summary>
        /// Runs every save-time rule and throws CustomException on the first failure. It also
        /// changes the DTO: GoingAirlineCode may be overwritten.
        /// </summary>
        public bool ValidateAirTicketRequest(AirTicketRequestDto airTicketRequest)
        {
            // Edits follow the same lock as deletion, checked against stored data. Nothing may be
            // approved or rejected, the type must be New, and ModifiedBy must equal the original
            // creator.
            if (airTicketRequest.AirTicketRequestCode != null)
            {
                var finalData = _unitOfWork.AirTicketRequestRepo.GetDetails(airTicketRequest.AirTicketRequestCode.GetValueOrDefault());

                if (finalData.AirTicketRequestSignatures.Any(s => s.Approved == (byte)Approvement.Approved || s.Approved == (byte)Approvement.Rejected) ||
                    finalData.MainType != (byte)MainTypes.New ||
                    !(finalData.CreatedBy == airTicketRequest.ModifiedBy))
                {
                    throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.MsgCantEditRequestHaveAction);
                }
            }

            // Date-window checks are skipped when the creator holds the
            // IgnoreCurrentDateValidations operation.
            if (!_unitOfWork.WfCommenRepo.CheckAuthorization(airTicketRequest.CreatedBy, (int)Operations.IgnoreCurrentDateValidations))
            {
                CheckRequestDateIsValid(airTicketRequest);
            }

            // When the WFCanEditTravelDirection setting is false, the client's going airline is
            // replaced with the employee's stored airline, or 0 if none. The saved request then
            // uses that value.
            if (!Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFCanEditTravelDirection))))
            {
                airTicketRequest.GoingAirlineCode = _unitOfWork.AirTicketRequestRepo.GetAirlineEmplyee(airTicketRequest.EmployeeCode).GetValueOrDefault();
            }

            var entity = _mapper.Map<WF_AirTicketRequest>(airTicketRequest);

            // The overlap check runs on a mapped entity, so it sees the airline value set just
            // above.
            if (_unitOfWork.AirTicketRequestRepo.CheckDuplicateAirTicketRequest(entity))
            {
                throw new DALTATO.Exceptions.CustomException(AdministrativeRequestsRes.MsgEmployeeHaveOverlappedRequests);
            }

            // Condition code 7 requires a back airline. Other conditions accept a null back
            // airline.
            if (airTicketRequest.BackAirlineCode == null && airTicketRequest.AirTicketConditionCode == 7)
            {
                throw new DALTATO.Exceptions.CustomException(AdministrativeRequestsRes.BackAirlineRequired);
            }

            // Guards against a track code that was supplied by the client, or resolved earlier,
            // but is not allowed for this employee and request type.
            if (!_unitOfWork.WfCommenRepo.CheckIsValidTrack(airTicketRequest.EmployeeCode, (int)RequestType.AirTicket, airTicketRequest.TrackCode))
            {
                throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.MsgTrackNotValidWithRequestType);
            }

            return true;
        }
        /// <summary>
        /// Checks the ticket start date against today. A positive WFMustRequestBeforeDays setting
        /// takes priority. Otherwise the request-type limits in RequestDateIsValid apply.
        /// </summary>
        private void CheckRequestDateIsValid(AirTicketRequestDto airTicketRequest)
        {
            var requestDate = airTicketRequest.TicketFromDate.Date;
            DateTime dateAdded = DateTime.Now.Date;
            int requestTypeId = (int)RequestType.AirTicket;

            // Convert.ToInt32 turns a null config value into 0, which leads to the request-type
            // check below.
            int submitBeforRequestDate = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMustRequestBeforeDays)));

            if (submitBeforRequestDate > 0)
            {
                // The ticket must be at least this many whole days ahead. With a setting of 5, a
                // ticket 3 days away throws (5 > 3), and one 5 days away passes.
                if (submitBeforRequestDate > (requestDate - dateAdded).TotalDays)
                {
                    throw new DALTATO.Exceptions.CustomException(string.Format(AdministrativeRequestsRes.MsgResignationDateShouldBeBeforDays,
                         submitBeforRequestDate));
                }
            }
            else if (!RequestDateIsValid(requestDate, dateAdded, requestTypeId))
            {
                throw new DALTATO.Exceptions.CustomException(ValidationMessageRes.MsgRequestDateNotValid);
            }
        }
        /// <summary>
        /// Applies the request type's window around today. SubmitBeforRequestDate limits how many
        /// days late a request may be filed, and SubmitAfterRequestDate limits how many days early.
        /// A null or non-positive limit is ignored.
        /// </summary>
        public bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded, int requestTypeId)
        {
            var requestType = _unitOfWork.WfCommenRepo.GetRequestType(requestTypeId);

            if (requestType.SubmitBeforRequestDate.HasValue && requestType.SubmitBeforRequestDate > 0)
            {
                var submitBeforRequestDate = (int)requestType.SubmitBeforRequestDate;
                // With a limit of 3, a request date 4 days ago fails (ago 4 + 3 = 1 day before
                // today), while 3 days ago passes (lands on today).
                if (requestDate.AddDays(submitBeforRequestDate) < dateAdded)
                {
                    return false;
                }
            }

            if (requestType.SubmitAfterRequestDate.HasValue && requestType.SubmitAfterRequestDate > 0)
            {
                var submitAfterRequestDate = (int)requestType.SubmitAfterRequestDate;
                // With a limit of 10, a request date 11 days ahead fails because today + 10 is
                // earlier; 10 days ahead passes.
                if (dateAdded.AddDays(submitAfterRequestDate) < requestDate)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the approval chain from the request's track. The first non-employee step becomes
        /// the current turn, and later steps become next turns. Returns the addresses to notify,
        /// and outputs the user ids to push. The first approver is always resolved and returned,
        /// but signatures are created only when adding or when the delete-and-re-add setting is on.
        /// </summary>
        public List<EmployeeDto> SaveAirTicketRequestSignatures(WF_AirTicketRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, out List<int> userIdz)
        {
            bool deleteAllSignatures = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDeleteSignatureAndAddInRequestModified)));
            lstMailAddresses = new List<EmployeeDto>();
            int appliedEmpCode = entity.EmployeeCode;
            userIdz = new List<int>();

            var trackHeader = _unitOfWork.TrackRepo.GetById(entity.TrackCode);
            var lstSignatures = new List<WF_AirTicketRequestSignature>();

            int skipCount = 0;
            // Employee-type steps are excluded because the requester does not sign. First throws
            // InvalidOperationException when the track has no other steps.
            var trackDetail = trackHeader.WfTrackDetails.Where(p => p.UserTypeId != Convert.ToInt32(UserTypes.Emp))
                              .OrderBy(p => p.StepNumber).First();
            int? orgEmpByType = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId);
            var lineMngMailAddress = GetEmployeeByUserType(orgEmpByType, trackDetail.UserTypeId, trackDetail.UserId);

            // A first approver who cannot be resolved, or has no user account, stops the save with
            // the step's user-type name in the message.
            if (lineMngMailAddress is null || lineMngMailAddress.UserId == 0)
            {
                throw new DALTATO.Exceptions.CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }


            // If the first approver has delegated air-ticket requests on the creation date, the
            // delegate takes their place. A delegate found without a user account raises the same
            // error.
            var empDelegationDto = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.CreationDate, lineMngMailAddress.EmployeeCode, RequestType.AirTicket, appliedEmpCode));
            if (empDelegationDto is not null && empDelegationDto.UserId == 0)
            {
                throw new DALTATO.Exceptions.CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            lstMailAddresses.Add(empDelegationDto ?? lineMngMailAddress);

            // On edits with the setting off, lstSignatures stays empty and the existing signatures
            // are left untouched.
            if (isAdd || deleteAllSignatures)
            {
                int EmpId = empDelegationDto == null ? lineMngMailAddress.UserId : empDelegationDto.UserId;


                lstSignatures.Add(new WF_AirTicketRequestSignature
                {
                    UserCode = EmpId,
                    StepNumber = trackDetail.StepNumber,
                    Turn = (int)Turn.CurrentTurn,
                    Approved = (byte)Approvement.NotAccept,
                    AirTicketRequestCode = entity.AirTicketRequestCode,
                    UserTypeCode = trackDetail.UserTypeId
                });

                // Later steps are taken in the order the track details are held, without sorting.
                // Their step numbers are adjusted by skipCount below.
                var nextTrackDetails = (from p in trackHeader.WfTrackDetails
                                     where p.StepNumber > trackDetail.StepNumber && p.UserTypeId != Convert.ToInt32(UserTypes.Emp)
                                     select p).ToList();

                foreach (var nextTrackDetail in nextTrackDetails)
                {
                    int? orgEmpByTypes = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, nextTrackDetail.UserTypeId, nextTrackDetail.UserId);

                    var nextStepEmployee = GetEmployeeByUserType(orgEmpByTypes, nextTrackDetail.UserTypeId, nextTrackDetail.UserId);

                    // A later step with no resolvable user throws unless it is skippable. A
                    // skipped step increases skipCount, so following steps close the gap.
                    if (nextStepEmployee is null || nextStepEmployee.UserId == 0)
                    {
                        if (!nextTrackDetail.Skippable)
                        {
                            throw new DALTATO.Exceptions.CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(nextTrackDetail.UserTypeId)));
                        }
                        skipCount++;

                    }

                    if (nextStepEmployee is not null && nextStepEmployee.UserId != 0)
                    {
                        lstSignatures.Add(new WF_AirTicketRequestSignature
                        {
                            UserCode = nextStepEmployee.UserId,
                            StepNumber = nextTrackDetail.StepNumber - skipCount,
                            Approved = (byte)Approvement.NotAccept,
                            Turn = (int)Turn.NextTurn,
                            AirTicketRequestCode = entity.AirTicketRequestCode,
                            UserTypeCode = nextTrackDetail.UserTypeId
                        });
                    }
                }
            }

            // The signatures replace the entity's collection and are saved through the repository.
            // The push recipients come from WhereIf with the track's IsOrdered flag and a step-1
            // predicate, deduplicated.
            if (lstSignatures.Any())
            {
                entity.AirTicketRequestSignatures = lstSignatures;
                _unitOfWork.AirTicketRequestRepo.SaveRequestSignatures(entity);
                userIdz = lstSignatures.WhereIf(trackHeader.IsOrdered, p => p.StepNumber == 1)
                    .Select(x => x.UserCode)
                    .Distinct()
                    .ToList();
            }

            return lstMailAddresses;

        }

        /// <summary>
        /// Cancels an approved request by adding a new request of type Canceled that points back to
        /// the original. The original is marked canceled, a fresh signature chain is built for the
        /// new request, and then everything is committed and mail is sent. A request that fails any
        /// precondition is reported as not existing.
        /// </summary>
        public void CancelRequest(int id, int actionBy, DateTime actionDate)
        {
            _unitOfWork.LogData = LogData;

            var entity = _unitOfWork.AirTicketRequestRepo.GetWithOutSigById(id);
            if (entity is null)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            bool trackCanceledExist = _unitOfWork.AirTicketRequestRepo.TrackCanceledExist(id);

            // Cancellation needs department approval, type New, the original creator as caller,
            // and no existing cancel request for this id.
            if (entity.DepartmentApproval != (byte)Approvement.Approved ||
                entity.MainType != (byte)MainTypes.New ||
                entity.CreatedBy != actionBy || trackCanceledExist)
            {
                throw new DALTATO.Exceptions.NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            AirTicketRequestDto airTicketRequest = _mapper.Map<AirTicketRequestDto>(entity);
            // The copy gets a null code, so the repository inserts it as a new row. Its creation
            // data and creator are set to the cancel action.
            WF_AirTicketRequest finlEntity = ResetCancelRequest(airTicketRequest, id, actionBy, actionDate);

            _unitOfWork.AirTicketRequestRepo.Add(finlEntity);

            _unitOfWork.AirTicketRequestRepo.SetBaseRequestCanceled(id);
            // isAdd is true, so signatures are always created for the cancel request, whatever the
            // delete-and-re-add setting.
            SaveAirTicketRequestSignatures(finlEntity, true, out var lstMailAddresses, out var userIdz);

            _unitOfWork.Commit();

            // Mapped after Commit so the mail and notification carry the saved entity's state.
            var airTicketRequestDto = _mapper.Map<AirTicketRequestDto>(finlEntity);
            SendMail(airTicketRequestDto, actionBy, lstMailAddresses, EmailTemplateCodes.RequestCanceled);

            // The push depends on whether the original request came from mobile, not the new
            // cancel record.
            if (entity.IsFromMobile)
            {
                SendNotification(airTicketRequestDto, lstMailAddresses, userIdz);
            }
        }
        /// <summary>
        /// Sends the CancelFromMobile push for a request, pointing at its first signature. Unlike
        /// Add, userIdz is not filtered against mobile tokens here.
        /// </summary>
        public void SendNotification(AirTicketRequestDto airTicketRequestDto, List<EmployeeDto> lstMailAddresses, List<int> userIdz)
        {
            long signatureId = _unitOfWork.AirTicketRequestSignatureRepo.GetSignatureIdForNotificationFirstSign((long)airTicketRequestDto.AirTicketRequestCode.GetValueOrDefault());

            FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto
            {
                UserIdz = userIdz,
                RequestType = (int)RequestType.AirTicket,
                MailingList = lstMailAddresses,
                NotificationTemplateCode = (int)EmailTemplateCodes.CancelFromMobile,
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = (long)airTicketRequestDto.AirTicketRequestCode.GetValueOrDefault(),
                    SignatureId = signatureId,
                    RequestType = (int)RequestType.AirTicket,
                    RequestStatus = (int)RequestStepStatus.RequestNotYetCompleted
                }
            };
            SendFirebaseNotification(airTicketRequestDto, firebaseNotification);
        }
        /// <summary>
        /// Changes the given DTO in place to describe the cancel request, then maps it to a new
        /// entity. Approval is reset to NotAccept and Closed to false, and CancelRequestNumber
        /// keeps the original id.
        /// </summary>
        private WF_AirTicketRequest ResetCancelRequest(AirTicketRequestDto dto, int id, int actionBy, DateTime actionDate)
        {
            dto.AirTicketRequestCode = null;
            dto.MainType = (byte)MainTypes.Canceled;
            dto.Closed = false;
            dto.CancelRequestNumber = id;
            dto.CreationDate = actionDate;
            dto.CreationDateHijri = DateUtilities.ConvertDateToHijri(actionDate);
            dto.CreatedBy = actionBy;
            dto.DepartmentApproval = (byte)Approvement.NotAccept;
            return _mapper.Map<WF_AirTicketRequest>(dto);
        }

        /// <summary>
        /// Fills FileBase64 on the given DTO and returns the same instance. Nothing is loaded when
        /// there is no file name.
        /// </summary>
        public async Task<AirTicketRequestDto> GetAttachment(AirTicketRequestDto airTicketRequest, bool _isAzureWorked)
        {
            if (!string.IsNullOrEmpty(airTicketRequest.FileName))
            {
                airTicketRequest.FileBase64 = _isAzureWorked ?
                    await GetAttachmentAzure(airTicketRequest.AirTicketRequestCode.GetValueOrDefault(), airTicketRequest.FileName) :
                    GetAttachmentNotAzure(airTicketRequest.AirTicketRequestCode.GetValueOrDefault(), airTicketRequest.FileName);
            }
            return airTicketRequest;
        }
        /// <summary>
        /// Reads the file from blob storage under the workflow folder, a seven-digit request folder
        /// and a three-digit type folder; request code 42 gives "0000042". Any failure, including a
        /// missing file, returns an empty string.
        /// </summary>
        private async Task<string> GetAttachmentAzure(int AirTicketRequestCode, string attachementFilePath)
        {
            try
            {
                string workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                string requestFolderName = AirTicketRequestCode.ToString("0000000");
                AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, requestFolderName, ((int)RequestType.AirTicket).ToString("000"));
                byte[] streamFileBytes = await _azureStorageManagement.ReadFile(attachementFilePath);
                string fileBase64 = Convert.ToBase64String(streamFileBytes, 0, streamFileBytes.Length);
                return fileBase64;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads the file from the request's local attachment folder. An empty string is returned
        /// when the name resolves outside that folder or the read yields null.
        /// </summary>
        private string GetAttachmentNotAzure(int airTicketRequestCode, string attachementFilePath)
        {
            LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
            string tempFolder = _localStorageManagement.GetWorkFlowPathAttachment(airTicketRequestCode, RequestType.AirTicket);
            if (!IsInsideFolder(tempFolder, attachementFilePath))
            {
                return string.Empty;
            }
            string filePath = Path.Combine(tempFolder, attachementFilePath);
            byte[] streamFile = _localStorageManagement.ReadFile(filePath);
            string streamFileBase64 = string.Empty;
            if (streamFile != null)
            {
                streamFileBase64 = Convert.ToBase64String(streamFile, 0, streamFile.Length);
            }
            return streamFileBase64;
        }
        /// <summary>
        /// Stores the attachment only when both a file name and base64 content are present. In blob
        /// mode the request folder is deleted first, so each request keeps one attachment. In local
        /// mode a name resolving outside the request folder throws ArgumentException, after the
        /// request has already been committed.
        /// </summary>
        private async Task SaveAttachment(AirTicketRequestDto model)
        {
            if (!string.IsNullOrEmpty(model.FileName) && !string.IsNullOrEmpty(model.FileBase64))
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    string workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    string requestFolderName = model.AirTicketRequestCode.GetValueOrDefault().ToString("0000000");
                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, requestFolderName, ((int)RequestType.AirTicket).ToString("000"));

                    // Convert.FromBase64String throws FormatException on malformed content.
                    MemoryStream stream = new MemoryStream(Convert.FromBase64String(model.FileBase64));

                    await _azureStorageManagement.DeleteFolder();
                    await _azureStorageManagement.UploadFile(model.FileName, stream);
                }
                else
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    var uploadsFolder = _localStorageManagement.GetWorkFlowPathAttachment(model.AirTicketRequestCode ?? 0, RequestType.AirTicket);
                    if (!IsInsideFolder(uploadsFolder, model.FileName))
                    {
                        throw new ArgumentException("Invalid file name.", nameof(model));
                    }
                    _localStorageManagement.SaveFile(uploadsFolder, model.FileBase64, model.FileName);
                }
            }
        }
        /// <summary>
        /// Deletes the stored attachment before the request row is removed. In blob mode the whole
        /// request folder is deleted. In local mode only the named file is deleted, and only if it
        /// lies inside the folder and exists.
        /// </summary>
        private async Task RemoveAttachment(WF_AirTicketRequest entity)
        {
            var requestDto = _mapper.Map<AirTicketRequestDto>(entity);
            if (!string.IsNullOrEmpty(requestDto.FileName))
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    string workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    string requestFolderName = requestDto.AirTicketRequestCode.GetValueOrDefault().ToString("0000000");
                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, requestFolderName, ((int)RequestType.AirTicket).ToString("000"));
                    await _azureStorageManagement.DeleteFolder();
                }
                else
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    var tempFolder = _localStorageManagement.GetWorkFlowPathAttachment(requestDto.AirTicketRequestCode ?? 0, RequestType.AirTicket);
                    var filePath = Path.Combine(tempFolder, requestDto.FileName);
                    if (IsInsideFolder(tempFolder, requestDto.FileName) && File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether fileName, joined to baseFolder, still resolves inside it. Both paths are
        /// made absolute, so "..\" segments are resolved first. An empty base means the current
        /// directory. A rooted fileName replaces the base in Path.Combine and fails unless it
        /// points inside.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fileName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // The trailing separator stops a sibling that shares the prefix from passing. A base
            // ending "req1" does not accept "req10\file". The case-insensitive comparison treats
            // paths differing only in letter case as matching.
            basePath = Path.TrimEndingDirectorySeparator(basePath) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Works out the pay year and month of the ticket start date, in Hijri or Gregorian per
        /// configuration, and returns the employee's saved ticket record for that period.
        /// </summary>
        public SaveAirTicketDto GetConsumedAirTicketRequest(int employeeCode, DateTime ticketFromDate)
        {
            string ticketFromDateHijri = DateUtilities.ConvertDateToHijri(ticketFromDate);
            DateUtilities.GetYearMonthFromDate(ApplicationContext.AppConfiguration.IsHijri,ticketFromDate,ticketFromDateHijri,out int year,out int month);

            SaveAirTicket entity = _unitOfWork.AirTicketRequestRepo.GetSaveAirTicketForEmployee(employeeCode, year, (byte)month);
            return _mapper.Map<SaveAirTicketDto>(entity);
        }

        /// <summary>
        /// Attaches the rendered template to the notification, then sends it through the base
        /// class's overload.
        /// </summary>
        private void SendFirebaseNotification(AirTicketRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// Renders both the English and Arabic bodies. Unlike the e-mail template, the signatory
        /// here is the request's creator, and the template is chosen by notification code and
        /// request type.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(AirTicketRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var user = _unitOfWork.SecurityUserRepo.GetById(requestDto.CreatedBy);
            var currentEmployee = _unitOfWork.EmployeeRepo.GetById(user.EmployeeCode.GetValueOrDefault());

            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mappedTemplate = _mapper.Map<MobileNotificationTemplateDto>(template);
            AirTicketRequestFields templateFields = GetTemplateFields(requestDto, firebaseNotification.MailingList, employee, user, currentEmployee);

            mappedTemplate.Body = mappedTemplate.Body.RazorParse(templateFields);
            mappedTemplate.Arabic_Body = mappedTemplate.Arabic_Body.RazorParse(templateFields);
            return mappedTemplate;
        }

        /// <summary>
        /// Builds the Razor model shared by the mail and push templates. Dates are formatted
        /// yyyy-MM-dd. The signatory falls back to the security user's names when the user has no
        /// employee record.
        /// </summary>
        private static AirTicketRequestFields GetTemplateFields(AirTicketRequestDto airTicketRequest, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee, SecurityUser securityUser, Employee currentEmployee)
        {
            string ReceiverUserNameAr;
            string ReceiverUserNameEn;

            // With several recipients the greeting is a fixed "All" and its Arabic counterpart.
            // With one it is that person's names. With none both are empty.
            if (lstMailAddresses.Count > 1)
            {
                ReceiverUserNameAr = "جميعاً";
                ReceiverUserNameEn = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                ReceiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                ReceiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                ReceiverUserNameAr = string.Empty;
                ReceiverUserNameEn = string.Empty;
            }

            return new AirTicketRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                TicketFromDate = airTicketRequest.TicketFromDate.ToString("yyyy-MM-dd"),
                TicketToDate = airTicketRequest.TicketToDate.ToString("yyyy-MM-dd"),
                SignatoryName = currentEmployee != null ? currentEmployee.Name : securityUser.Name,
                SignatoryNameAr = currentEmployee != null ? currentEmployee.ArabicName : securityUser.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn
            };

        }
    }
}
