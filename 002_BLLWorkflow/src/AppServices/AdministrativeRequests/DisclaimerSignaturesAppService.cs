/*
 * Handles disclaimer signatures attached to resignation and vacation requests: it reads signature
 * lists together with their parent request and signer images, and it records a signer's action.
 * SaveDisclaimerSignature drives the write path. validateSaveSignature checks the comment rules
 * and that the stored signature is this user's pending turn, then copies the request type and code
 * into the DTO. The signature is then saved and committed, a mail is sent, and a Firebase
 * notification is built for the request type, all inside one TransactionScope. On the read and
 * mail paths, any request type other than Resignation is loaded as a combined vacation request.
 * Mail and mobile texts come from stored templates that RazorParse fills with fields from
 * GetTemplateFields.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore.Internal;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.Resource;
using SharedKernel;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using SharedKernel.Global;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Builds on WFCommonRequestFunctions, whose helpers (GetEmployeeByUserType,
    /// SendSignaturedMail, SendFirebaseNotificationSig, the image lookups) carry the shared mail,
    /// notification and image work that the methods below call.
    /// </summary>
    public class DisclaimerSignaturesAppService : WFCommonRequestFunctions, IDisclaimerSignaturesAppService, ILogData, ISendMailData
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public LogData LogData { get; set; }

        /// <summary>
        /// The same unit of work and mapper go to the base class and are also kept here, so this
        /// class and the base helpers read and commit through one unit of work.
        /// </summary>
        public DisclaimerSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Maps the search DTO to the repository's search model and returns the paged result as is.
        /// A page with zero items is turned into a NotExistException rather than returned empty, so
        /// callers must handle the exception for "no results".
        /// </summary>
        public PagingResult<DisclaimerRequestModel> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(searchDto);
            var result = _unitOfWork.DisclaimerRequestSignatureRepo.GetDisclaimerRequestSignaturesByUser(searchModel);
            if (result.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            return result;
        }
        /// <summary>
        /// The signature's RequestTypeId picks the parent request. Resignation loads a
        /// ResignationRequestDto; every other type is read through GetVacationRequestDetails using
        /// the same RequestCode. The navigation that does not apply is set to null, so exactly one
        /// of the two is filled.
        /// </summary>
        public DisclaimerSignatureDto GetDisclaimerSignatureById(int disclaimerRequestSignatureCode)
        {
            var disclaimerEntity = _unitOfWork.DisclaimerRequestSignatureRepo
                .GetDisclaimerSignatureById(disclaimerRequestSignatureCode);
            // Mapping happens before the type check because the branch reads RequestTypeId and
            // RequestCode from the mapped DTO, not from the entity.
            var signatureDto = _mapper.Map<DisclaimerSignatureDto>(disclaimerEntity);
            if (signatureDto.RequestTypeId == (byte)eRequestType.Resignation)
            {
                var entity = _unitOfWork.ResignationRequestRepo.GetById(signatureDto.RequestCode);
                var resignationRequestDto = _mapper.Map<ResignationRequestDto>(entity);
                signatureDto.ResignationRequestNavigation = resignationRequestDto;
                signatureDto.VacationRequestNavigation = null;
            }
            else
            {
                var requestDto = GetVacationRequestDetails(signatureDto.RequestCode);
                signatureDto.VacationRequestNavigation = requestDto;
                signatureDto.ResignationRequestNavigation = null;
            }

            return signatureDto;
        }
        /// <summary>
        /// Loads every signature of one request and attaches the same parent request DTO to each of
        /// them, then fills in each signer's user image.
        /// </summary>
        public async Task<List<DisclaimerSignatureDto>> GetDisclaimerRequestSignatures(int requestCode)
        {
            var entityList = _unitOfWork.DisclaimerRequestSignatureRepo
                .GetDisclaimerRequestSignatures(requestCode);
            var disclaimerRequestSignaturelist = _mapper.Map<List<DisclaimerSignatureDto>>(entityList);
            // A null list or an empty list (FirstOrDefault returns null) both end in
            // NotExistException, so the code below may read the first element.
            if (entityList == null || entityList.FirstOrDefault() == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            // Only the first signature's RequestTypeId decides the branch, and requestCode is used
            // directly as the resignation id or the combined vacation id.
            if (entityList.FirstOrDefault().RequestTypeId == (byte)eRequestType.Resignation)
            {
                var entity = _unitOfWork.ResignationRequestRepo.GetById(requestCode);
                var resignationRequestDto = _mapper.Map<ResignationRequestDto>(entity);
                // One DTO instance is assigned to every signature, so the list shares a single
                // parent request object.
                disclaimerRequestSignaturelist.ForEach(p => p.ResignationRequestNavigation = resignationRequestDto);
                disclaimerRequestSignaturelist.ForEach(p => p.VacationRequestNavigation = null);
            }
            else
            {
                var vacationRequestDto = GetVacationRequestDetails(requestCode);
                disclaimerRequestSignaturelist.ForEach(p => p.VacationRequestNavigation = vacationRequestDto);
                disclaimerRequestSignaturelist.ForEach(p => p.ResignationRequestNavigation = null);

            }

            //Get employee images
            object worksAzure = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(
                Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            // Convert.ToBoolean on the stored config value gives false for null and parses "true"
            // or "false" strings. Other text makes it throw FormatException.
            bool _isAzureWorked = Convert.ToBoolean(worksAzure);
            // When the flag is true, each image comes from the awaited Azure lookup. Otherwise it
            // comes from the synchronous lookup, keyed by the signer's employee code as a string.
            await disclaimerRequestSignaturelist.ForEachAsync(async x =>
            {
                x.SecurityUserNavigation.UserImage
                = _isAzureWorked ? await GetImagesUserAzure(x.SecurityUserNavigation.EmployeeCode.ToString())
                : GetImagesUserNotAzure(x.SecurityUserNavigation.EmployeeCode.ToString());
            });
            if (disclaimerRequestSignaturelist == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            // The filled list is mapped again into a new List of DisclaimerSignatureDto before it
            // is returned.
            return _mapper.Map<List<DisclaimerSignatureDto>>(disclaimerRequestSignaturelist);
        }
        /// <summary>
        /// Builds a CombinedVacationRequestDto by hand from the stored request. It loads the full
        /// vacation type and mission place lists once and matches them in memory for each detail
        /// row. Names follow the current language: Arabic names when it is Arabic, the other name
        /// fields for any other language.
        /// </summary>
        private CombinedVacationRequestDto GetVacationRequestDetails(long id)
        {
            var requestDetails = _unitOfWork.CombinedVacationRequestRepo.GetById(id);
            var vacationTypeList = _unitOfWork.WfCommenRepo.GetVacationType();
            var missionPlace = _unitOfWork.WfCommenRepo.GetMissionPlace();
            // A missing ReplacementEmployeeCode becomes 0 here. The replacement name below is read
            // only when the code is non-null, so the lookup result is used only in that case.
            var replacementEmployee = _unitOfWork.EmployeeRepo.GetById(requestDetails.ReplacementEmployeeCode.GetValueOrDefault());

            var requestDto = _mapper.Map<CombinedVacationRequestDto>(requestDetails);
            // The detail rows are fetched by the request's UnitNumber, not by its id, so every
            // detail sharing that unit number is included.
            var combinedVacationsRequestDetails = _unitOfWork.CombinedVacationRequestRepo.
                CombinedVacationsRequestDetails(requestDetails.UnitNumber);

            // HaveAnyApproval is true when at least one vacation signature has Approved equal to 1
            // or 2. Canceled turns a null into false.
            var result = new CombinedVacationRequestDto
            {
                EmployeeId = requestDetails.EmployeeId,
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == (Languages)SharedKernel.Language.Arabic
                ? requestDetails.EmployeeCodeNavigation.ArabicName
                : requestDetails.EmployeeCodeNavigation.Name,
                AddByName = ApplicationContext.AppConfiguration.CurrentLanguage == (Languages)SharedKernel.Language.Arabic
                ? requestDetails.CreatedByNavigation.Arabic_Name
                : requestDetails.CreatedByNavigation.Name,
                HaveAnyApproval = requestDetails.VacationRequestSignatures.Any(s => s.Approved == 1 || s.Approved == 2),
                AddDate = requestDetails.AddDate,
                AddDateHijri = requestDetails.AddDateHijri,
                Hrapproval = requestDetails.Hrapproval,
                DepartmentApproval = requestDetails.DepartmentApproval,
                HrapprovalDate = requestDetails.HrapprovalDate,
                HrapprovalComment = requestDetails.HrapprovalComment,
                MainType = requestDetails.MainType,
                Status = requestDetails.Status,
                CurrentBalance = requestDetails.CurrentBalance,
                NewBalance = requestDetails.NewBalance,
                HrapprovalDateHijri = requestDetails.HrapprovalDateHijri,
                SalaryAdvanceRequired = requestDetails.SalaryAdvanceRequired,
                AirTicketRequired = requestDetails.AirTicketRequired,
                UnitNumber = requestDetails.UnitNumber,
                IsHaveDisclaimer = requestDetails.IsHaveDisclaimer,
                ReplacementEmployeeCode = requestDetails.ReplacementEmployeeCode,
                DisclaimerSignatureDate = requestDetails.DisclaimerSignatureDate,
                DisclaimerSignatureDateHijri = requestDetails.DisclaimerSignatureDateHijri,
                ReplacementEmployeeName = requestDetails.ReplacementEmployeeCode != null ?
                ApplicationContext.AppConfiguration.CurrentLanguage == (Languages)SharedKernel.Language.Arabic
                ? replacementEmployee.ArabicName
                : replacementEmployee.Name
                : null,
                Comment = requestDetails.Comment,
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == (Languages)SharedKernel.Language.Arabic ?
                requestDetails.WfRequestStatus.RequestStatusName : requestDetails.WfRequestStatus.RequestStatusNameEn,
                Canceled = requestDetails.Canceled.GetValueOrDefault(),
                CombinedVacationsRequestDetails = combinedVacationsRequestDetails.Select(s => new CombinedVacationsRequestDetailDto
                {
                    VacationRequestId = (int)s.VacationRequestId,
                    VacationTypeId = s.VacationTypeId,
                    VacationTypeName = vacationTypeList.Where(p => p.VacationCode == s.VacationTypeId)
                    .Select(p=>ApplicationContext.AppConfiguration.CurrentLanguage == (Languages)SharedKernel.Language.Arabic
                    ? p.Arabic_Name
                    : p.Name).FirstOrDefault(),
                    DaysCount = s.DaysCount,
                    FromDate = s.FromDate,
                    ToDate = s.ToDate,
                    FromDateHijri = s.FromDateHijri,
                    ToDateHijri = s.ToDateHijri,
                    TimeFrom = s.TimeFrom,
                    TimeTo = s.TimeTo,
                    ShowVacationTime = s.ShowVacationTime,
                    MissionPlace = s.MissionPlace,
                    MissionPlaceCode = s.MissionPlaceCode,
                    MissionPlaceName = s.MissionPlaceCode != null ? missionPlace.Where(p=>p.MissionPlaceCode == s.MissionPlaceCode)
                    .Select(p => ApplicationContext.AppConfiguration.CurrentLanguage == (Languages)SharedKernel.Language.Arabic ? p.Arabic_Name
                    : p.Name).FirstOrDefault() : null,
                    PYear = s.Pyear,
                    Period = s.Period,
                }).ToList(),
            };
            // Adds each detail's DaysCount onto the request total. For example, rows of 3 and 2
            // days give 5 when the total starts at zero. Each pass also fills the string copies of
            // MissionPlaceCode and Period on the first detail with the same VacationRequestId.
            foreach (var item in result.CombinedVacationsRequestDetails)
            {
                //Days count calc
                result.DaysCount += item.DaysCount;
                //set MissionPlaceCode As String
                result.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId)
                .MissionPlaceCodeStr = item.MissionPlaceCode.GetValueOrDefault().ToString();
                // A null Period, like a null MissionPlaceCode above, becomes the string "0"
                // through GetValueOrDefault.
                result.CombinedVacationsRequestDetails.FirstOrDefault(p => p.VacationRequestId == item.VacationRequestId)
                .PeriodStr = item.Period.GetValueOrDefault().ToString();
            }
            return result;
        }

        /// <summary>
        /// Records one signer's action and returns the value from SaveDisclaimerSignatures, which
        /// is also used as the next user id. Validation must run first: it rejects invalid actions
        /// and overwrites dto.RequestTypeId and dto.RequestCode from the stored signature, and the
        /// steps below rely on those values.
        /// </summary>
        public int SaveDisclaimerSignature(DisclaimerSignatureDto dto)
        {
            validateSaveSignature(dto);

            long signatureRequestCode = 0;
            // Time and Hijri date are derived from SignatureDate. A signature at 14:05:09 gives
            // "14:05:09". A null SignatureDate falls back to DateTime's default value, which
            // formats as "00:00:00".
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault());
            // Turn is set on the DTO before it is mapped, so the saved entity carries it.
            dto.Turn = 1;
            var userCode = 0;
            // The using declaration keeps the scope open to the end of the method. If anything
            // throws before scope.Complete, including the mail or notification steps, the scope is
            // disposed uncompleted and work enlisted in the ambient transaction is rolled back,
            // even though Commit has already been called.
            using var scope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled);

            var signatureEntity = _mapper.Map<DisclaimerRequestSignature>(dto);
            // The out parameter returns the saved signature's code. It is used below for the step
            // number and as the notification's SignatureId.
            userCode = _unitOfWork.DisclaimerRequestSignatureRepo.
                SaveDisclaimerSignatures(signatureEntity, out signatureRequestCode);
            _unitOfWork.Commit();
            // Mail is sent only after Commit, so SendMail reads the request data as it stands
            // after the save.
            SendMail(dto, userCode);

            //Create signature steps for firebase
            var stepNumber = _unitOfWork.DisclaimerRequestSignatureRepo.GetSignatureStepNumber(signatureRequestCode);

            // Only Resignation and Vacation get a Firebase notification. For any other
            // RequestTypeId the method sends mail only and then completes the scope.
            if (dto.RequestTypeId == (byte)eRequestType.Resignation)
            {
                var entity = _unitOfWork.ResignationRequestRepo.GetById(dto.RequestCode);
                var requestDto = _mapper.Map<ResignationRequestDto>(entity);

                //Send firebase
                var firebaseNotification = new FirebaseNotificationCommenDto()
                {
                    RequestType = (byte)eRequestType.Disclaimer,
                    NextUserId = userCode,
                    AddBy = entity.CreatedBy,
                    EmployeeCode = entity.EmployeeCode,
                    RequestDate = entity.CreationDate,
                    CurrentUserCode = dto.UserCode,
                    NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto()
                    {
                        RequestId = dto.RequestCode,
                        SignatureId = signatureRequestCode,
                        StepNumber = stepNumber,
                        RequestStatus = userCode > 0 ? (byte)eActionStatus.WaitingOthers : dto.Approved,
                        RequestType = (byte)eRequestType.Disclaimer
                    }
                };
                SendFirebaseNotification(requestDto, firebaseNotification);
            }

            if (dto.RequestTypeId == (byte)eRequestType.Vacation)
            {
                // GetVacationRequestDetails already returns a CombinedVacationRequestDto, and the
                // mapper then produces the copy passed to the notification. Unlike the resignation
                // branch, no StepNumber is set on the request data.
                var entity = GetVacationRequestDetails((long)dto.RequestCode);
                var requestDto = _mapper.Map<CombinedVacationRequestDto>(entity);

                //Send firebase
                var firebaseNotification = new FirebaseNotificationCommenDto()
                {
                    RequestType = (byte)eRequestType.Disclaimer,
                    NextUserId = userCode,
                    AddBy = entity.AddBy,
                    EmployeeCode = entity.EmployeeId,
                    RequestDate = entity.AddDate,
                    CurrentUserCode = dto.UserCode,
                    NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto()
                    {
                        RequestId = dto.RequestCode,
                        SignatureId = signatureRequestCode,
                        RequestStatus = userCode > 0 ? (byte)eActionStatus.WaitingOthers : dto.Approved,
                        RequestType = (byte)eRequestType.Disclaimer
                    }
                };
                SendFirebaseNotificationVac(requestDto, firebaseNotification);
            }
            // Complete is reached only after save, mail and notification have all succeeded.
            scope.Complete();
            return userCode;
        }
        /// <summary>
        /// Picks the notification template from the action code: Approve gives
        /// DisclaimerRequestAccept, Reject gives DisclaimerRequestRefuse, and any other value,
        /// including ReturnForAmendment, gives DisclaimerRequestSending.
        /// </summary>
        private int GetNotificationTemplateForRequest(byte Approved)
        {
            if ((byte)eActions.Approve == Approved)
                return (int)NotificationTemplateCodes.DisclaimerRequestAccept;
            else if ((byte)eActions.Reject == Approved)
                return (int)NotificationTemplateCodes.DisclaimerRequestRefuse;
            else
                return (int)NotificationTemplateCodes.DisclaimerRequestSending;
        }

        /// <summary>
        /// Enforces the signing rules in order: comment rules first, then the stored signature's
        /// turn and owner. It then copies the stored request type and code onto the DTO so that the
        /// caller's values for those two fields are never used.
        /// </summary>
        private void validateSaveSignature(DisclaimerSignatureDto dto)
        {
            // A rejection without a comment fails only when the repository check reports the
            // comment as mandatory. A ReturnForAmendment without a comment always fails.
            if (dto.Approved == (byte)eActions.Reject && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory(3))
                {
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
                }
            }
            else if ((byte)dto.Approved == (byte)eActions.ReturnForAmendment && string.IsNullOrEmpty(dto.SignatureComment))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }

            // Check if this signature is valid
            var entity = GetDisclaimerSignatureById(dto.DisclaimerRequestSignatureCode);

            // The turn checks run before the owner check, so a finished or future step reports its
            // turn state even when another user sent the request.
            if (entity.Turn == (byte)eTurn.Done)
            {
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            }
            if (entity.Turn == (byte)eTurn.Future)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            }
            if (entity.UserCode != dto.UserCode)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
            }
            dto.RequestTypeId = entity.RequestTypeId;
            dto.RequestCode = entity.RequestCode;
        }

        /// <summary>
        /// Does nothing unless SendMailData.IsSendMail is set. It resolves the acting user's
        /// employee and the request's employee, creator, disclaimer track code, department approval
        /// and date from the parent request, then hands a Disclaimer-typed SignatureMailDto to
        /// SendSignaturedMail.
        /// </summary>
        private void SendMail(DisclaimerSignatureDto dto, int userCode)
        {
            if (SendMailData.IsSendMail)
            {
                // Get the employee of the user who is acting
                var currentUserEmpType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, dto.UserCode);
                var employee = GetEmployeeByUserType(currentUserEmpType, (int)UserTypes.SpecificUser, dto.UserCode);

                // Get the employee that request is for him
                var requestEmployeeCode = 0;
                int? disclaimerTrackCode;
                byte? disclaimerDepaerimentApproval;
                string disclaimerDate = "";
                var requestCreatedBy = 0;
                // Resignation reads the resignation request and uses its ResignationDate. Every
                // other type reads the combined vacation request and uses its FromDate. Both dates
                // are formatted as yyyy-MM-dd.
                switch (dto.RequestTypeId)
                {
                    case (byte)eRequestType.Resignation:
                        var resignationRequest = _unitOfWork.ResignationRequestRepo.GetById(dto.RequestCode);
                        requestEmployeeCode = resignationRequest.EmployeeCode;
                        disclaimerTrackCode = resignationRequest.DisclaimerTrackCode;
                        disclaimerDate = resignationRequest.ResignationDate.ToString("yyyy-MM-dd");
                        requestCreatedBy = resignationRequest.CreatedBy;
                        disclaimerDepaerimentApproval = resignationRequest.DisclaimerDepartmentApproval;
                        break;

                    default:
                        var vacationRequest = _unitOfWork.CombinedVacationRequestRepo.GetById(dto.RequestCode);
                        requestEmployeeCode = vacationRequest.EmployeeId;
                        disclaimerTrackCode = vacationRequest.DisclaimerTrackCode;
                        requestCreatedBy = vacationRequest.AddBy;
                        disclaimerDepaerimentApproval = vacationRequest.DisclaimerDepartmentApproval;
                        disclaimerDate = vacationRequest.FromDate.ToString("yyyy-MM-dd");
                        break;
                }
                SignatureMailDto mailDto = new SignatureMailDto
                {
                    EmployeeId = requestEmployeeCode,
                    RequestCreatedBy = requestCreatedBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserCode,
                    RequestId = dto.RequestCode,
                    RequestTypeId = (byte)eRequestType.Disclaimer,
                    TrackCode = disclaimerTrackCode.GetValueOrDefault(),
                    Approved = dto.Approved,
                    DepartmentApproval = (int)disclaimerDepaerimentApproval.GetValueOrDefault(),
                    emailTemplate = GetEmailTemplateForRequest(requestEmployeeCode,
                    disclaimerDepaerimentApproval.GetValueOrDefault(), employee, disclaimerDate)
                };
                SendSignaturedMail(mailDto);
            }
        }

        /// <summary>
        /// Chooses the email template by the emptype value together with the request employee's
        /// level code. GeneralManager and SectorDirector each have their own template; Employee and
        /// CadresManager share one. For any other value the template stays a fresh, empty
        /// EmailTemplateDto.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(int employeeCode, byte emptype, EmployeeDto signatoryEmployee, string disclaimerDate, EmployeeDto receiverUser = null)
        {
            EmailTemplateDto template = new EmailTemplateDto();
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            switch (emptype)
            {
                case (byte)eEmployeeType.GeneralManager:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.
                        GetEmailTemplate((int)EmailTemplateCodes.Disc_Emp_For_GM, employee.LevelCode.GetValueOrDefault(), null));
                    break;
                case (byte)eEmployeeType.SectorDirector:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.
                        GetEmailTemplate((int)EmailTemplateCodes.Disc_Emp_For_SD, employee.LevelCode.GetValueOrDefault(), null));
                    break;
                case (byte)eEmployeeType.Employee:
                case (byte)eEmployeeType.CadresManager:
                    template = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.
                        GetEmailTemplate((int)EmailTemplateCodes.Disc_Emp_For_DM, employee.LevelCode.GetValueOrDefault(), null));
                    break;
            }

            var templateFields = GetTemplateFields(signatoryEmployee, disclaimerDate, receiverUser, employee);

            // The body is filled with the field set built from the signatory, the disclaimer date,
            // the optional receiver and the request employee.
            template.Body = template.Body.RazorParse(templateFields);
            // When SubjectAppendCode is set, a space and the employee's Arabic or English name is
            // added to the subject. Any other code appends an empty string, which leaves a
            // trailing space.
            if (template.SubjectAppendCode != null)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)template.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameArabic:
                        subjectAppend = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeName:
                        subjectAppend = employee.English_Name;
                        break;
                };
                template.Subject = template.Subject + " " + subjectAppend;
            }

            return template;
        }
        /// <summary>
        /// Builds the Razor model for both mail and mobile templates. A null signatory or receiver
        /// becomes empty strings; the notification paths always pass a null receiver, so their
        /// receiver fields are empty.
        /// </summary>
        private static DisclaimerRequestFields GetTemplateFields(EmployeeDto signatoryEmployee, string disclaimerDate, EmployeeDto receiverUser, DAL.Workflow.Models.EmployeeInfo employee)
        {
            return new DisclaimerRequestFields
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
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name
            };
        }
        /// <summary>
        /// Fills the mobile template for a resignation request, then sends through the shared
        /// Firebase helper.
        /// </summary>
        private void SendFirebaseNotification(ResignationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);

        }
        /// <summary>
        /// Looks up the template by notification template code and request type, then fills both
        /// the English and the Arabic body. The acting user is the signatory, and the resignation's
        /// ResignationDate is the date field.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(ResignationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var currentUserEmpType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var employee = GetEmployeeByUserType(currentUserEmpType, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var requestEmployee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode,
                ApplicationContext.AppConfiguration.CurrentLanguage);
            var requestDate = requestDto.ResignationDate.ToString("yyyy-MM-dd");

            var mobileTemplateEntity = _unitOfWork.WfCommenRepo
                .GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileNotificationTemplate = _mapper.Map<MobileNotificationTemplateDto>(mobileTemplateEntity);

            var templateFields = GetTemplateFields(employee, requestDate, null, requestEmployee);

            mobileNotificationTemplate.Body = mobileNotificationTemplate.Body.RazorParse(templateFields);
            mobileNotificationTemplate.Arabic_Body = mobileNotificationTemplate.Arabic_Body.RazorParse(templateFields);
            return mobileNotificationTemplate;
        }

        /// <summary>
        /// Vacation counterpart of SendFirebaseNotification, using the overload that takes a
        /// CombinedVacationRequestDto.
        /// </summary>
        private void SendFirebaseNotificationVac(CombinedVacationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }
        /// <summary>
        /// Same steps as the resignation overload, but the date field is the vacation request's
        /// AddDate. The vacation mail path uses FromDate, so the two texts can show different
        /// dates.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(CombinedVacationRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var currentUserEmpType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var employee = GetEmployeeByUserType(currentUserEmpType, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var requestEmployee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId,
                ApplicationContext.AppConfiguration.CurrentLanguage);
            var requestDate = requestDto.AddDate.ToString("yyyy-MM-dd");

            var mobileTemplateEntity = _unitOfWork.WfCommenRepo
                .GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var mobileNotificationTemplate = _mapper.Map<MobileNotificationTemplateDto>(mobileTemplateEntity);

            var templateFields = GetTemplateFields(employee, requestDate, null, requestEmployee);

            mobileNotificationTemplate.Body = mobileNotificationTemplate.Body.RazorParse(templateFields);
            mobileNotificationTemplate.Arabic_Body = mobileNotificationTemplate.Arabic_Body.RazorParse(templateFields);
            return mobileNotificationTemplate;
        }
    }
}
