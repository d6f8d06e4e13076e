/*
 * Records a signatory's decision on a vacation request and tells the affected people, and also
 * serves the read-side queries for that request's signatures, history and settings. SaveSignature
 * validates the action against the stored signature row and saves it through the unit of work. It
 * then sends a Firebase push and, when the request has a disclaimer, creates a disclaimer request
 * and pushes that too. Emails go out only after the final commit. Every mail and push body is
 * built by picking a stored template, filling a fields object with employee and request data, and
 * running RazorParse over the template text.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow._IAppServices.AttendanceRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Shares the unit of work and mapper with the WFCommonRequestFunctions base, which supplies
    /// the employee lookup, image, push and mail-sending helpers used throughout.
    /// </summary>
    public class CombinedVacationsRequestSignatureAppService : WFCommonRequestFunctions, ICombinedVacationsRequestSignatureAppService, ILogData, ISendMailData
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// Used only when an approved signature leads to a disclaimer request; its returned mailing
        /// list drives the extra push and email.
        /// </summary>
        private readonly IDisclaimerRequestAppService _disclaimerRequestAppService;

        /// <summary>
        /// The same unit of work and mapper go to the base class and are kept here too, so both
        /// sides work on one unit of work and one commit.
        /// </summary>
        public CombinedVacationsRequestSignatureAppService(IUnitOfWork unitOfWork, IMapper mapper, IDisclaimerRequestAppService disclaimerRequestAppService) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _disclaimerRequestAppService = disclaimerRequestAppService;
        }
        /// <summary>
        /// Throws a CustomException on the first rule that fails and returns nothing otherwise, so
        /// SaveSignature goes on only when every check passes. The comment checks run first, then
        /// the stored row is loaded and checked for turn and owner.
        /// </summary>
        private void validateSaveSignature(CombinedVacationRequestSignatureDto dto)
        {
            // With an Approved value of 2 and no comment, the throw depends on the repository
            // setting for vacation requests. If that setting says the comment is not mandatory,
            // the empty comment is accepted.
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((int)RequestType.VacationsRequest))
                {
                    throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
                }
            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                // An Approved value of 3 always needs a comment, whatever the repository setting
                // says.
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            else if (dto.Approved == 0)
            {
                // A pending (0) action is refused outright. Because of the else-if chain, this
                // check is reached only when neither comment rule above matched.
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.ApprovedActionCantBePending);
            }

            // A missing id becomes 0 through GetValueOrDefault. GetSignatureById then throws
            // NotExistException when no row maps back, so a bad id fails here rather than at save
            // time.
            CombinedVacationRequestSignatureDto dbVacation = GetSignatureById(dto.VacationRequestSignatureId.GetValueOrDefault());
            // Turn on the stored row decides whether it can be signed. SaveSignature writes Turn =
            // 1 on save, so a row already at 1 has been acted on, and a row at 2 is refused with
            // the not-your-turn message.
            if (dbVacation.Turn == 1)
            {
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.SignatureActionTaken);
            }
            else if (dbVacation.Turn == 2)
            {
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.SignatureNotPendingYourTurn);
            }
            // Even on the right turn, only the user assigned to this signature row may sign it.
            if (dbVacation.UserId != dto.UserId)
            {
                throw new CustomException(Models.Workflow.Resource.WorkflowCommonRes.SignatureNotPendingInThisUser);
            }
        }
        /// <summary>
        /// Returns the code of the next user in the chain as given by the repository save. The
        /// caller and the status logic below treat a value above 0 as "still pending with someone
        /// else". The push is sent before the commit, while the emails are sent after it.
        /// </summary>
        public int SaveSignature(CombinedVacationRequestSignatureDto dto)
        {
            validateSaveSignature(dto);

            // The time part is taken from SignatureDate. A null date becomes DateTime.MinValue, so
            // for example the time would be "00:00:00".
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), 0);
            // Marks this row as acted on, which is the same Turn value validateSaveSignature
            // rejects on any later attempt.
            dto.Turn = 1;
            long VacationRequestSignatureId = 0;
            // The mapping happens after the time, Hijri date and Turn are set, so the entity
            // passed to the repository carries those values.
            var entity = _mapper.Map<VacationRequestSignature>(dto);
            // The repository gives back the next user's code as its return value and the new
            // signature id through the out parameter. Both are used in the push payload below.
            int userCode = _unitOfWork.CombinedVacationsRequestSignatureRepo.SaveSignature(entity, RequestType.VacationsRequest, out VacationRequestSignatureId);

            // The parent request is reloaded after the save. Its AddBy, EmployeeId, AddDate and
            // the disclaimer flags feed the notifications and the disclaimer decision.
            var dbRequest = _unitOfWork.CombinedVacationsRequestSignatureRepo.GetVacationRequestById(dto.VacationRequestId);
            var requestDto = _mapper.Map<CombinedVacationRequestDto>(dbRequest);
            List<EmployeeDto> disclaimerMailingList = new List<EmployeeDto>();


            // The push goes to the next user. When userCode is above 0 the reported status is
            // Pending, otherwise it is the signer's own Approved value. The template code comes
            // from the byte/int overload of GetNotificationTemplateForRequest.
            FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto()
            {
                RequestType = (int)RequestType.VacationsRequest,
                NextUserId = userCode,
                AddBy = dbRequest.AddBy,
                EmployeeCode = dbRequest.EmployeeId,
                RequestDate = dbRequest.AddDate,
                CurrentUserCode = dto.UserId,
                NotificationTemplateCode = GetNotificationTemplateForRequest((byte)dto.Approved, (int)RequestType.VacationsRequest),
                FirebaseRequestDataDto = new FirebaseRequestDataDto()
                {
                    RequestId = dto.VacationRequestId,
                    SignatureId = VacationRequestSignatureId,
                    RequestStatus = userCode > 0 ? (byte)RequestStatus.Pending : (byte)dto.Approved,
                    RequestType = (int)RequestType.VacationsRequest
                }
            };

            // Fills MobileNotificationTemplate from the vacation template before handing the
            // payload to the base SendFirebaseNotificationSig.
            SendFirebaseNotification(requestDto, firebaseNotification);

            // A disclaimer request is raised only when all three flags match: the request has a
            // disclaimer, department approval is the not-immediate-assignment kind, and the main
            // type is without tickets.
            if (dbRequest.IsHaveDisclaimer && dbRequest.DepartmentApproval == (int)DepartmentApprovalFlag.NotImmediateAssignment && dbRequest.MainType == (int)VacationRequestMainType.WithoutTickets)
            {
                DisclaimerRequestDto disclaimerRequestDto = new DisclaimerRequestDto()
                {
                    RequestCode = (int)dbRequest.UnitNumber,
                    CreationDate = dbRequest.AddDate,
                    DisclaimerTrackCode = dbRequest.DisclaimerTrackCode.GetValueOrDefault(),
                    EmployeeCode = dbRequest.EmployeeId
                };

                // Saves the disclaimer keyed by the vacation request's UnitNumber and gets back
                // the employees to notify. That list stays empty outside this branch, which is
                // what later gates the disclaimer email.
                disclaimerMailingList = _disclaimerRequestAppService.SaveDisclaimerRequest(disclaimerRequestDto, RequestType.VacationsRequest);

                // This commit persists the disclaimer request before its first signature id is
                // looked up by request code on the next line.
                _unitOfWork.Commit();

                long DisclaimerRequestSignatureId = _unitOfWork.DisclaimerRequestSignatureRepo.GetSignatureIdForNotificationFirstSign(disclaimerRequestDto.RequestCode);

                // A second push for the disclaimer request, sent to everyone on the disclaimer
                // mailing list (their user ids go into userIdFinal). Its status is always Pending,
                // whatever the signer chose.
                FirebaseNotificationCommenDto firebaseNotificationForDisclaimerSig = new FirebaseNotificationCommenDto()
                {
                    RequestType = (int)RequestType.DisclaimerRequest,
                    NextUserId = userCode,
                    AddBy = dbRequest.AddBy,
                    EmployeeCode = dbRequest.EmployeeId,
                    RequestDate = dbRequest.AddDate,
                    CurrentUserCode = dto.UserId,
                    MailingList = disclaimerMailingList,
                    userIdFinal = disclaimerMailingList.Select(p => p.UserId).ToList(),
                    NotificationTemplateCode = GetNotificationTemplateForRequest((byte)dto.Approved, (int)RequestType.DisclaimerRequest),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto()
                    {
                        RequestId = (long)disclaimerRequestDto.RequestCode,
                        SignatureId = DisclaimerRequestSignatureId,
                        RequestStatus = (byte)RequestStatus.Pending,
                        RequestType = (int)RequestType.DisclaimerRequest
                    }
                };

                // Unlike the vacation push, this path copies the recipient list into UserIdz and
                // sends through the base SendFirebaseNotification.
                SendFirebaseNotificationForDisclaimerSig(disclaimerRequestDto, firebaseNotificationForDisclaimerSig);

            }

            // Commits the vacation signature. When there is no disclaimer this is the only commit,
            // and it happens before any email is sent.
            _unitOfWork.Commit();

            // SendMail checks SendMailData.IsSendMail itself. The disclaimer email below checks
            // the same flag here, because SendEMailForDisclaimer does not.
            SendMail(dto, userCode, requestDto);

            if (disclaimerMailingList.Any() && SendMailData.IsSendMail)
            {
                SendEMailForDisclaimer(dto, disclaimerMailingList);
            }

            return userCode;
        }
        /// <summary>
        /// Builds one SignatureMailDto for the base SendSignaturedMail. emailTemplate reflects the
        /// signer's action. sendingEmailTemplate, a Pending-status template, is built only when a
        /// next user exists (userCode above 0) and is null otherwise.
        /// </summary>
        private void SendMail(CombinedVacationRequestSignatureDto dto, int userCode, CombinedVacationRequestDto vacationRequest)
        {
            if (SendMailData.IsSendMail)
            {

                // Looks up the signer's employee type, then their employee record, so the
                // signatory's names can go into the template fields.
                int? EmployeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)RequestType.CombinedVacationsRequest, dto.UserId, "");
                var signatoryEmployee = GetEmployeeByUserType(EmployeeType, (int)RequestType.CombinedVacationsRequest, dto.UserId);

                SignatureMailDto signatureMail = new SignatureMailDto()
                {
                    EmployeeId = vacationRequest.EmployeeId,
                    RequestCreatedBy = vacationRequest.AddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = vacationRequest.VacationRequestId.GetValueOrDefault(),
                    RequestTypeId = (int)RequestType.VacationsRequest,
                    TrackCode = vacationRequest.TrackCode,
                    Approved = (int)dto.Approved,
                    DepartmentApproval = (int)vacationRequest.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(vacationRequest, (byte)dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(vacationRequest, (byte)RequestStatus.Pending, signatoryEmployee, null) : null
                };
                SendSignaturedMail(signatureMail);
            }
        }
        /// <summary>
        /// Sends a single Pending-status disclaimer email to all employees on the mailing list. It
        /// reloads the vacation request without its signatures to get FromDate, UnitNumber and
        /// DisclaimerTrackCode.
        /// </summary>
        private void SendEMailForDisclaimer(CombinedVacationRequestSignatureDto dto, List<EmployeeDto> disclaimerMailingList)
        {
            int? EmployeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)RequestType.CombinedVacationsRequest, dto.UserId, "");
            var dbRequest = _unitOfWork.CombinedVacationRequestRepo.GetWithOutSigById(dto.VacationRequestId);
            var signatoryEmployee = GetEmployeeByUserType(EmployeeType, (int)RequestType.CombinedVacationsRequest, dto.UserId);
            var combinedVacationRequestDto = _mapper.Map<CombinedVacationRequestDto>(dbRequest);
            // The vacation start date, formatted as yyyy-MM-dd, becomes the disclaimer date shown
            // in the email. The push path instead uses the disclaimer's CreationDate.
            string disclaimerDate = combinedVacationRequestDto.FromDate.ToString("yyyy-MM-dd");


            // RequestId and TrackCode are taken from the disclaimer side (UnitNumber and
            // DisclaimerTrackCode), so the mail is logged against the disclaimer request rather
            // than the vacation request.
            SendCommonMailDto commonMailDto = new SendCommonMailDto()
            {
                EmailTemplateDto = GetEmailTemplateForDisclaimerRequest(combinedVacationRequestDto.EmployeeId, (byte)RequestStatus.Pending, signatoryEmployee, disclaimerDate, disclaimerMailingList),
                ActionBy = dto.UserId,
                lstMailAddresses = disclaimerMailingList,
                RequestId = (long)combinedVacationRequestDto.UnitNumber,
                TrackCode = combinedVacationRequestDto.DisclaimerTrackCode.GetValueOrDefault(),
                RequestTypeId = (int)RequestType.DisclaimerRequest
            };
            SendRequestMail(commonMailDto);
        }
        /// <summary>
        /// Get Template For mail For Disclaimer
        /// </summary>
        /// <param name="disclaimerDate"> the date of sending form or the date of the first disclaimer form for the employee</param>
        /// <param name="lstMailAddresses"> List of receivers </param>
        private EmailTemplateDto GetEmailTemplateForDisclaimerRequest(int employeeCode, byte emptype, EmployeeDto signatoryEmployee, string disclaimerDate, List<EmployeeDto> lstMailAddresses)
        {
            // The template row is chosen by template kind and by the employee's LevelCode, with a
            // null level treated as 0.
            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto template = new EmailTemplateDto();
            DisclaimerRequestFields fields;

            // Pending and Refused share the notify template, Completed uses the approved template,
            // and RefusedFromSignatory uses the refuse template. Any other status leaves the empty
            // EmailTemplateDto created above.
            switch (emptype)
            {
                case (int)RequestStatus.Pending:
                case (int)RequestStatus.Refused:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.NotifyCommenRequestForDisclaimer, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (int)RequestStatus.Completed:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.ApprovedCommenRequestForDisclaimer, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (int)RequestStatus.RefusedFromSignatory:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.RefuseCommenRequestForDisclaimer, employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            fields = GetTemplateFieldsDis(signatoryEmployee, disclaimerDate, lstMailAddresses, employee);

            // Only the body is run through RazorParse. The subject is used as stored, plus the
            // optional name suffix below.
            template.Body = template.Body.RazorParse(fields);

            // When a subject-append code is set, a space and the employee's Arabic or English name
            // are added. Any other code adds only a trailing space, so "Subject" becomes "Subject
            // ".
            if (template.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)template.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.ArabicName:
                        subjectAppend = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishName:
                        subjectAppend = employee.English_Name;
                        break;
                    default:
                        break;
                }
                template.Subject = template.Subject + " " + subjectAppend;
            }

            return template;
        }

        /// <summary>
        /// Gathers the disclaimer template fields. A null signatory gives empty signatory names,
        /// and the receiver names depend on how many recipients there are.
        /// </summary>
        private static DisclaimerRequestFields GetTemplateFieldsDis(EmployeeDto signatoryEmployee, string disclaimerDate, List<EmployeeDto> lstMailAddresses, EmployeeInfo employee)
        {
            GetReceiverUser(lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn);
            return new DisclaimerRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                DisclaimerDate = disclaimerDate,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn
            };
        }

        /// <summary>
        /// With two or more recipients, both receiver names are set to a fixed collective wording.
        /// With exactly one, that person's Arabic and English names are used. A null or empty list
        /// gives empty strings.
        /// </summary>
        private static void GetReceiverUser(List<EmployeeDto> lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn)
        {
            if (lstMailAddresses != null && lstMailAddresses.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else if (lstMailAddresses != null && lstMailAddresses.Count == 1)
            {
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                receiverUserNameAr = string.Empty;
                receiverUserNameEn = string.Empty;
            }
        }

        /// <summary>
        /// Same template selection and subject rule as the disclaimer version, but with the
        /// vacation "without ticket" templates. SaveSignature calls it with the signer's Approved
        /// value and again with Pending for the next signer.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(CombinedVacationRequestDto vacationRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(vacationRequest.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto template = new EmailTemplateDto();
            switch (emptype)
            {
                case (int)RequestStatus.Pending:
                case (int)RequestStatus.Refused:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.NotifyVacationRequestWithoutTicket, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (int)RequestStatus.Completed:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.ApprovedVacationRequestWithoutTicket, employee.LevelCode.GetValueOrDefault()));
                    break;
                case (int)RequestStatus.RefusedFromSignatory:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EnumEmailTemplate.RefuseVacationRequestWithoutTicket, employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            // receiverUser is passed as null by every caller shown, so the receiver names in these
            // fields come out empty.
            var fields = GetTemplateFields(vacationRequest, signatoryEmployee, receiverUser, employee);
            template.Body = template.Body.RazorParse(fields);

            if (template.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)template.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.ArabicName:
                        subjectAppend = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishName:
                        subjectAppend = employee.English_Name;
                        break;
                    default:
                        break;
                }
                template.Subject = template.Subject + " " + subjectAppend;
            }

            return template;
        }

        /// <summary>
        /// All request dates are formatted as yyyy-MM-dd, and DaysCount is turned into a string.
        /// Null signatory or receiver values become empty strings instead of throwing.
        /// </summary>
        private static CombinedVacationsRequestFields GetTemplateFields(CombinedVacationRequestDto vacationRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employee)
        {
            return new CombinedVacationsRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = vacationRequest.AddDate.ToString("yyyy-MM-dd"),
                DaysCount = vacationRequest.DaysCount.ToString(),
                FromDate = vacationRequest.FromDate.ToString("yyyy-MM-dd"),
                ToDate = vacationRequest.ToDate.ToString("yyyy-MM-dd"),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name
            };
        }

        /// <summary>
        /// Maps the search DTO to the repository's search model and returns one page of this user's
        /// signatures.
        /// </summary>
        public PagingResult<CombinedVacationRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(searchDto);
            PagingResult<VacationRequestSignature> requests = _unitOfWork.CombinedVacationsRequestSignatureRepo.GetCombinedVacationsRequestSignatureByUser(searchModel);
            // An empty page throws NotExistException instead of returning an empty result, so
            // callers must handle the exception for "no rows".
            if (requests.Count <= 0)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<PagingResult<CombinedVacationRequestSignatureDto>>(requests);
        }

        /// <summary>
        /// Also used by validateSaveSignature. It throws NotExistException when the repository row
        /// maps to null, so callers never get null back.
        /// </summary>
        public CombinedVacationRequestSignatureDto GetSignatureById(long VacationRequestSignatureId)
        {
            var result = _mapper.Map<CombinedVacationRequestSignatureDto>(_unitOfWork.CombinedVacationsRequestSignatureRepo.GetSignatureById(VacationRequestSignatureId));

            if (result == null)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            return result;
        }

        /// <summary>
        /// Loads all signatures for a request unit. The WFWorkedAzure setting, read as a boolean,
        /// decides where each signer's image comes from.
        /// </summary>
        public async Task<List<CombinedVacationRequestSignatureDto>> GetCombinedVacationsRequestSignature(long unitNumber)
        {
            var dbResult = _unitOfWork.CombinedVacationsRequestSignatureRepo.GetCombinedVacationsRequestSignature(unitNumber);
            object data = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));

            bool _isAzureWorked = Convert.ToBoolean(data);
            // For each row, the linked user's image is loaded by employee code, either from Azure
            // with an await or from the local source, before the list is mapped to DTOs.
            await dbResult.ForEachAsync(async x =>
            {
                x.UserCodeNavigation.UserImage = _isAzureWorked ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString())
                   : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());
            });
            if (dbResult == null)
            {
                throw new NotExistException(Models.Workflow.Resource.ValidationMessageRes.MsgRequestNotExist);
            }
            return _mapper.Map<List<CombinedVacationRequestSignatureDto>>(dbResult);
        }

        /// <summary>
        /// Straight pass-through: the search DTO maps to the model, the repository returns the
        /// history, and the result maps to a list of DTOs.
        /// </summary>
        public List<CombinedVacationRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(requestSearchDto);
            var entity = _unitOfWork.CombinedVacationsRequestSignatureRepo.GetRequestHistory(searchModel);
            var dto = _mapper.Map<List<CombinedVacationRequestDto>>(entity);

            return dto;

        }

        /// <summary>
        /// Reads the vacation-request config category and turns five keys into booleans. Single
        /// throws if any key is missing or appears more than once, and Convert.ToBoolean throws on
        /// a value it cannot parse.
        /// </summary>
        public VacationSignatureConfigParameterDto GetVacationSignatureConfigParameter()
        {
            var configParamter = _unitOfWork.WfCommenRepo.GetConfigParameterByConfigCategory((int)ConfigParametersCategories.VacaionRequests);
            return new VacationSignatureConfigParameterDto()
            {
                AllowMultipleVacationRequest = Convert.ToBoolean(configParamter.Single(p => p.ConfigKey == ConfigParametersKeys.WFAllowMultipleVacationRequest.ToString()).ConfigValue),
                AirTicketRequired = Convert.ToBoolean(configParamter.Single(p => p.ConfigKey == ConfigParametersKeys.WFAirTicketRequired.ToString()).ConfigValue),
                SalaryAdvanceRequired = Convert.ToBoolean(configParamter.Single(p => p.ConfigKey == ConfigParametersKeys.WFSalaryAdvanceRequired.ToString()).ConfigValue),
                HaveDisclaimer = Convert.ToBoolean(configParamter.Single(p => p.ConfigKey == ConfigParametersKeys.WFHaveDisclaimer.ToString()).ConfigValue),
                ShowEstimatedBalance = Convert.ToBoolean(configParamter.Single(p => p.ConfigKey == ConfigParametersKeys.WFShowEstimatedBalance.ToString()).ConfigValue)
            };
        }

        /// <summary>
        /// Picks the push template code from the action and request type. For example, Completed on
        /// a vacation request gives ApprovedNotifyManager, and Completed on a disclaimer request
        /// gives ApprovedForDiclaimerRequstSig.
        /// </summary>
        private static int GetNotificationTemplateForRequest(byte approved, int requestType)
        {
            if ((byte)RequestStatus.Completed == approved)
            {
                return (int)RequestType.DisclaimerRequest == requestType ? (int)NotificationType.ApprovedForDiclaimerRequstSig : (int)NotificationType.ApprovedNotifyManager;
            }
            else if ((byte)RequestStatus.RefusedFromSignatory == approved)
            {
                return (int)RequestType.DisclaimerRequest == requestType ? (int)NotificationType.RefuseForDisclaimerRequstSig : (int)NotificationType.RefuseNotifyManager;
            }
            // Any action other than Completed or RefusedFromSignatory, Pending included, falls
            // through to the plain notify-manager code for that request type.
            return (int)RequestType.DisclaimerRequest == requestType ? (int)NotificationType.NotifyManagerForDisclaimerRequstSig : (int)NotificationType.NotifyManager;
        }

        private void SendFirebaseNotification(CombinedVacationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = this.GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }

        /// <summary>
        /// The recipient ids must be copied into UserIdz before sending, because the payload was
        /// built with them in userIdFinal.
        /// </summary>
        private void SendFirebaseNotificationForDisclaimerSig(DisclaimerRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.UserIdz = firebaseNotification.userIdFinal;
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequestDis(requestDto, firebaseNotification);
            SendFirebaseNotification(firebaseNotification);
        }

        /// <summary>
        /// Builds the vacation push template from the notification code and request type. Both the
        /// English and Arabic bodies are parsed against the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(CombinedVacationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            int? EmployeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)RequestType.CombinedVacationsRequest, firebaseNotification.CurrentUserCode, "");
            var signatoryEmployee = GetEmployeeByUserType(EmployeeType, (int)RequestType.CombinedVacationsRequest, firebaseNotification.CurrentUserCode);
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId, ApplicationContext.AppConfiguration.CurrentLanguage);
            var templateFromDb = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var template = _mapper.Map<MobileNotificationTemplateDto>(templateFromDb);
            var fields = GetTemplateFields(requestDto, signatoryEmployee, null, employee);
            template.Body = template.Body.RazorParse(fields);
            template.Arabic_Body = template.Arabic_Body.RazorParse(fields);
            return template;
        }
        /// <summary>
        /// The disclaimer version uses the disclaimer's CreationDate as the disclaimer date and the
        /// payload's MailingList for the receiver names, so one recipient is named directly and
        /// several get the collective wording.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequestDis(DisclaimerRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            int? EmployeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)RequestType.CombinedVacationsRequest, firebaseNotification.CurrentUserCode, "");
            var signatoryEmployee = GetEmployeeByUserType(EmployeeType, (int)RequestType.CombinedVacationsRequest, firebaseNotification.CurrentUserCode);
            string disclaimerDate = requestDto.CreationDate.ToString("yyyy-MM-dd");

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var templateFromDb = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var template = _mapper.Map<MobileNotificationTemplateDto>(templateFromDb);
            var fields = GetTemplateFieldsDis(signatoryEmployee, disclaimerDate, firebaseNotification.MailingList, employee);
            template.Body = template.Body.RazorParse(fields);
            template.Arabic_Body = template.Arabic_Body.RazorParse(fields);
            return template;
        }
    }
}
