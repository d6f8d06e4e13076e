/*
 * Records a signer's decision on a penalty request and reads a request's signatures and history.
 * SaveSignature drives the write path. validateSaveSignature first checks the comment rules and
 * that the stored signature is pending with the caller. For users allowed to edit penalty rates,
 * the request's days are then checked against a monthly cap, using the period from DtBeginDate and
 * the total from GetPenalitesDaysCountPerMonth. After that the signature is saved, mail is sent,
 * the unit of work is committed, and only then is a Firebase notification built for the next step.
 * Mail and mobile texts are both filled from one PenaltyRequestFields object built by
 * GetTemplateFields.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using DALTATO.Exceptions;
using Models.Workflow.Resource;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Signature service for penalty requests; the mail, image, employee and Firebase helpers it
    /// calls come from the WFCommonRequestFunctions base, which gets the same unit of work and
    /// mapper.
    /// </summary>
    public class PenaltyRequestSignaturesAppService : WFCommonRequestFunctions, IPenaltyRequestSignaturesAppService
    {
        private readonly IMapper _mapper;
        /// <summary>
        /// The same instance is handed to the base constructor, so this class and the base helpers
        /// work through one unit of work and one Commit.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public PenaltyRequestSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Loads a request's signatures and fills each signer's UserImage, keyed by the signer's
        /// employee code as a string. The WFWorkedAzure config value picks the Azure lookup when it
        /// converts to true, for example "true" or "True"; otherwise the non-Azure lookup is used.
        /// </summary>
        public async System.Threading.Tasks.Task<List<PenaltyRequestSignatureDto>> GetPenaltyRequestSignature(int id)
        {
            var result = _unitOfWork.PenaltyRequestSignaturesRepo.GetPenaltyRequestSignature(id);

            object worked = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            bool _isAzureWorked = Convert.ToBoolean(worked);

            await result.ForEachAsync(async x => x.SecurityUserNavigation.UserImage = _isAzureWorked ? await GetImagesUserAzure(x.SecurityUserNavigation.EmployeeCode.ToString()) : GetImagesUserNotAzure(x.SecurityUserNavigation.EmployeeCode.ToString()));

            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // The mapped list carries the images set above, because they were written onto the
            // same entities before mapping.
            return _mapper.Map<List<PenaltyRequestSignatureDto>>(result);
        }

        /// <summary>
        /// The search DTO is mapped to the repository's RequestSearchModel, and the returned
        /// requests are mapped back to PenaltyRequestDto.
        /// </summary>
        public List<PenaltyRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var result = _unitOfWork.PenaltyRequestSignaturesRepo.GetRequestHistory(_mapper.Map<RequestSearchModel>(requestSearchDto));
            return _mapper.Map<List<PenaltyRequestDto>>(result);
        }

        /// <summary>
        /// Returns the paged signatures for a user; an empty result raises NotExistException
        /// instead of returning a page with no items.
        /// </summary>
        public PagingResult<PenaltyRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var search = _mapper.Map<RequestSearchModel>(searchDto);
            var result = _unitOfWork.PenaltyRequestSignaturesRepo.GetPenaltyRequestSignatureByUser(search);

            if (result.Count <= 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<PagingResult<PenaltyRequestSignatureDto>>(result);
        }

        public PenaltyRequestSignatureDto GetSignatureById(int PenaltyRequestSignatureCode)
        {
            var result = _unitOfWork.PenaltyRequestSignaturesRepo.GetSignatureById(PenaltyRequestSignatureCode);
            return _mapper.Map<PenaltyRequestSignatureDto>(result);
        }

        /// <summary>
        /// Runs before any save. Approved 2 with no comment fails only when the penalty request
        /// type is configured to require a refusal comment. Approved 3 with no comment always
        /// fails.
        /// </summary>
        private void validateSaveSignature(PenaltyRequestSignatureDto dto)
        {
            if (dto.Approved == 2 && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory(Convert.ToInt32(RequestType.PenaltyRequest))) //13
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if (dto.Approved == 3 && string.IsNullOrEmpty(dto.SignatureComment))
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);


            // The turn and owner checks read the stored signature, not the values sent in dto.
            // Turn 1 and Turn 2 both block the save, and the stored UserCode must equal
            // dto.UserCode.
            var curSig = GetSignatureById(dto.PenaltyRequestSignatureCode);
            if (curSig.Turn == 1) //Action taken
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            if (curSig.Turn == 2) //No your turn		    
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            if (curSig.UserCode != dto.UserCode) //No your turn		    
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);

        }

        /// <summary>
        /// Saves one signature and returns the repository's next-user value. A value above 0 means
        /// another signer is pending: it selects the Wait status and the extra mail template below.
        /// </summary>
        public int SaveSignature(PenaltyRequestSignatureDto dto)
        {
            validateSaveSignature(dto);
            // Time and Hijri date both derive from SignatureDate; a null date becomes
            // DateTime.MinValue, so the time is "00:00:00".
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault());
            // Turn 1 marks this signature as acted on, so a second save of it fails in
            // validateSaveSignature.
            dto.Turn = 1;

            // Only users holding the EditPenaltyRate function reach the recalculation; other
            // signers save without touching the request's days.
            if (_unitOfWork.WfCommenRepo.CheckAuthorization(dto.UserCode, (int)Functions.EditPenaltyRate))
            {
                var request = _unitOfWork.PenaltyRequestRepo.GetDetails(dto.PenaltyRequestCode);

                // When no days are sent, the request's current repeat, days and value are copied
                // in, so the cap check still runs on the request's own days.
                if (dto.DiscountByDay == null)
                {
                    dto.PenaltyRepeat = request.PenaltyRepeat;
                    dto.DiscountByDay = request.DiscountByDay;
                    dto.DiscountByValue = request.DiscountByValue;
                }

                decimal discountByDayMonth;
                decimal discountByDayNextMonth;
                // Example with a cap of 5: 3 days already in the period plus 4 new gives 7, so 2
                // days stay in this period and 2 move to the next month.
                bool exceedMaxPenalty = CheckExceedMaximumPenaltiesPerMonth(request.PenaltyRequestCode, request.EmployeeCode, dto.DiscountByDay.GetValueOrDefault(), out discountByDayMonth, out discountByDayNextMonth);
                if (exceedMaxPenalty)
                {
                    request.DiscountByDay = discountByDayMonth;
                    request.MovePenaltyToNextMonth = true;
                    request.DiscountByDayNextMonth = discountByDayNextMonth;
                }
                else
                {
                    // Under the cap, the signer's days and value replace the request's, and any
                    // earlier move to the next month is cleared to 0.
                    request.DiscountByDay = dto.DiscountByDay;
                    request.DiscountByValue = dto.DiscountByValue;
                    request.MovePenaltyToNextMonth = false;
                    request.DiscountByDayNextMonth = 0;
                }

                // The edited request is only staged here; it is followed by the Commit below.
                _unitOfWork.PenaltyRequestRepo.Edit(request);
            }

            long nextSignatureId = 0;
            var signature = _mapper.Map<PenaltyRequestSignature>(dto);
            // nextSignatureId comes back through the out parameter. It later gives the step number
            // and the notification's SignatureId.
            var next = _unitOfWork.PenaltyRequestSignaturesRepo.SaveSignature(signature, RequestType.PenaltyRequest, out nextSignatureId);
            var penaltyRequest = _unitOfWork.PenaltyRequestRepo.GetById(dto.PenaltyRequestCode);
            PenaltyRequestDto _penaltyRequest = _mapper.Map<PenaltyRequestDto>(penaltyRequest);
            // SendMail runs before Commit and reads next to decide whether a template for the
            // pending signer is also built.
            SendMail(dto, next, _penaltyRequest);
            _unitOfWork.Commit();

            // Read after Commit, using the id returned by the save.
            int stepNumber = _unitOfWork.PenaltyRequestSignaturesRepo.GetSignatureStepNumber(nextSignatureId);
            // The status is Wait while another signer remains (next > 0); otherwise it is this
            // signature's own Approved value. The template code comes from the byte overload of
            // GetNotificationTemplateForRequest.
            var firebaseNotification = new FirebaseNotificationCommenDto
            {
                RequestType = (int)RequestType.PenaltyRequest,
                NextUserId = next,
                AddBy = penaltyRequest.CreatedBy,
                EmployeeCode = penaltyRequest.EmployeeCode,
                RequestDate = penaltyRequest.CreationDate,
                CurrentUserCode = dto.UserCode,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = dto.PenaltyRequestCode,
                    SignatureId = nextSignatureId,
                    StepNumber = stepNumber,
                    RequestStatus = (next > 0 ? (byte)SignatureApprove.Wait : dto.Approved),
                    RequestType = (int)RequestType.PenaltyRequest
                }
            };
            // Runs after Commit, so the notification is only built once the signature and request
            // edits have been committed.
            SendFirebaseNotification(_penaltyRequest, firebaseNotification);
            return next;
        }

        /// <summary>
        /// Get starting period date to end period date
        /// </summary>
        /// <param name="dtEndDate">End period date</param>
        /// <returns>Start period date</returns>
        private DateTime DtBeginDate(out DateTime dtEndDate)
        {
            // The start day of the pay period comes from the WFStartPeriodTransaction config
            // value, converted to int.
            object perperiodmonth = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction));
            var PERPERIODMONTH = Convert.ToInt32(perperiodmonth);
            DateTime dtBeginDate;
            // Uses the local clock through DateTime.Now, so the period depends on the server's
            // date.
            var day = Convert.ToInt32(DateTime.Now.Day);
            // A start day later than today means the period began last month. For example, with
            // start day 25 on 10 March, the period runs 25 Feb to 25 Mar. On 26 March the else
            // branch gives 25 Mar to 25 Apr.
            if (PERPERIODMONTH > day)
            {
                // A start day past the end of last month is taken as that month's last day.
                dtBeginDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);
                dtBeginDate = dtBeginDate.AddDays(Math.Min(PERPERIODMONTH, DateTime.DaysInMonth(dtBeginDate.Year, dtBeginDate.Month)) - 1);
                dtEndDate = dtBeginDate.AddMonths(1);
            }
            else
            {
                // The configured day is used as-is here, so it has to be a valid day of the
                // current month.
                dtBeginDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, PERPERIODMONTH);
                dtEndDate = dtBeginDate.AddMonths(1);
            }

            return dtBeginDate;
        }

        /// <summary>
        /// Sums DiscountByDay over the employee's other requests dated in the current period.
        /// penaltyRequestCode is excluded so the request being signed is not counted again when the
        /// caller adds its new days.
        /// </summary>
        public decimal GetPenalitesDaysCountPerMonth(int employeeCode, int penaltyRequestCode)
        {
            var beginDate = DtBeginDate(out DateTime endDate);
            var beginDateF = beginDate.Date;
            var endDateF = endDate.Date;

            // The end is exclusive, so a penalty dated on the boundary day counts only in the
            // period it starts. Closed requests are left out; Closed null counts as open.
            decimal? result = _unitOfWork.PenaltyRequestRepo.GetAll().Where(p => p.PenaltyRequestCode != penaltyRequestCode && p.EmployeeCode == employeeCode && p.PenaltyDate >= beginDateF && p.PenaltyDate < endDateF && p.Closed != true).Select(p => p.DiscountByDay).Sum();

            // A null sum is returned as 0.
            return result ?? 0;
        }

        /// <summary>
        ///Check exceed the maximum Penalties/month
        /// </summary>
        private bool CheckExceedMaximumPenaltiesPerMonth(int penaltyRequestCode, int employeeCode, decimal discountByDay, out decimal discountByDayMonth, out decimal discountByDayNextMonth)
        {
            discountByDayMonth = 0;
            discountByDayNextMonth = 0;
            // The monthly cap comes from the WFMaximumPenaltiesPerMonth config value, converted to
            // int.
            var parameterValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMaximumPenaltiesPerMonth));
            var maximumPenaltiesPerMonth = Convert.ToInt32(parameterValue);
            var penaltiesDaysPerMonth = GetPenalitesDaysCountPerMonth(employeeCode, penaltyRequestCode) + discountByDay;
            // A total strictly below the cap returns false and leaves both out values at 0. A
            // total equal to the cap falls through: 0 days move, all days stay, and false is
            // returned.
            if (maximumPenaltiesPerMonth > penaltiesDaysPerMonth)
                return false;

            // The overflow is limited to the new days. For example, with a cap of 5, 6 days
            // already counted and 2 new, the total is 8 and the overflow of 3 is limited to 2, so
            // 0 days stay and 2 move.
            discountByDayNextMonth = Math.Min(penaltiesDaysPerMonth - maximumPenaltiesPerMonth, discountByDay);
            // At most the new penalty's days move, so this value does not go negative.
            discountByDayMonth = discountByDay - discountByDayNextMonth;
            return penaltiesDaysPerMonth > maximumPenaltiesPerMonth;
        }

        /// <summary>
        /// Does nothing when SendMailData.IsSendMail is off. The signatory is dto.UserCode, looked
        /// up as a SpecificUser. The first template is chosen with dto.Approved as its selector.
        /// The second, for the pending signer, is built with selector 0, and only when userCode is
        /// above 0.
        /// </summary>
        private void SendMail(PenaltyRequestSignatureDto dto, int userCode, PenaltyRequestDto requestDto)
        {
            if (!SendMailData.IsSendMail)
                return;

            var signatoryType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, dto.UserCode, "");
            EmployeeDto signatoryEmployee = GetEmployeeByUserType(signatoryType, (int)UserTypes.SpecificUser, dto.UserCode);

            var signatureModel = new SignatureMailDto
            {
                EmployeeId = requestDto.EmployeeCode,
                RequestCreatedBy = requestDto.CreatedBy,
                NextUserTrackCode = userCode,
                UserId = dto.UserCode,
                RequestId = requestDto.PenaltyRequestCode.GetValueOrDefault(),
                RequestTypeId = (int)RequestType.PenaltyRequest,
                TrackCode = requestDto.TrackCode,
                Approved = dto.Approved,
                DepartmentApproval = requestDto.DepartmentApproval,
                emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, 0, signatoryEmployee, null) : null
            };
            SendSignaturedMail(signatureModel);
        }

        /// <summary>
        /// Picks an email template by the MailEmployeeType value in emptype, at the employee's
        /// level, which is 0 when there is none. Signatory and ReceiverOfRequest share one
        /// template. When no case matches, the empty EmailTemplateDto created above is kept.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(PenaltyRequestDto penaltyRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(penaltyRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto comNotification = new EmailTemplateDto();

            switch (emptype)
            {
                case ((byte)MailEmployeeType.Signatory):
                case ((byte)MailEmployeeType.ReceiverOfRequest):
                    comNotification = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.PenaltyRequestSignaturedByEmp, employee.LevelCode.GetValueOrDefault(), null));
                    break;
                case ((byte)MailEmployeeType.EmployeeCreatedRequest):
                    comNotification = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.PenaltyRequestSignaturedByMGR, employee.LevelCode.GetValueOrDefault(), null));
                    break;
                case ((byte)MailEmployeeType.Pending):
                    comNotification = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.PenaltyRequestSignaturedByMGRRejected, employee.LevelCode.GetValueOrDefault(), null));
                    break;
            }

            var penaltyRequestFields = GetTemplateFields(penaltyRequest, signatoryEmployee, receiverUser, employee);

            // The body is rendered with the request, signatory, receiver and employee fields from
            // GetTemplateFields.
            comNotification.Body = comNotification.Body.RazorParse(penaltyRequestFields);
            // A subject append code adds a space and the employee's Arabic or English name. Any
            // other code value appends only the space.
            if (comNotification.SubjectAppendCode != null)
            {
                string employeeName = string.Empty;
                switch ((SubjectAppendItems)comNotification.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeArName:
                        employeeName = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeEnName:
                        employeeName = employee.English_Name;
                        break;
                }
                comNotification.Subject = comNotification.Subject + " " + employeeName;
            }

            return comNotification;
        }

        /// <summary>
        /// Approved maps to the accept template and Rejected to the refuse template; every other
        /// value, Wait included, gets the sending template.
        /// </summary>
        private int GetNotificationTemplateForRequest(byte Approved)
        {
            if (SignatureApprove.Approved == (SignatureApprove)Approved)
                return (int)NotificationTemplateCodes.PenaltyRequestAccept;

            if (SignatureApprove.Rejected == (SignatureApprove)Approved)
                return (int)NotificationTemplateCodes.PenaltyRequestRefuse;

            return (int)NotificationTemplateCodes.PenaltyRequestSending;
        }

        /// <summary>
        /// Fills the mobile template on the notification, then hands it to the base class sender.
        /// </summary>
        private void SendFirebaseNotification(PenaltyRequestDto penaltyRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(penaltyRequest, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }

        /// <summary>
        /// Uses CurrentUserCode as the signatory and no receiver, so the receiver name fields come
        /// out empty. The template is found by notification code and request type. Both the English
        /// Body and Arabic_Body are rendered with the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(PenaltyRequestDto penaltyRequest, FirebaseNotificationCommenDto firebaseNotification)
        {
            var signatoryType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode, "");
            EmployeeDto signatoryEmployee = GetEmployeeByUserType(signatoryType, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(penaltyRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);

            MobileNotificationTemplateDto comNotification = _mapper.Map<MobileNotificationTemplateDto>(template);
            var penaltyRequestFields = GetTemplateFields(penaltyRequest, signatoryEmployee, null, employee);

            comNotification.Body = comNotification.Body.RazorParse(penaltyRequestFields);
            comNotification.Arabic_Body = comNotification.Arabic_Body.RazorParse(penaltyRequestFields);
            return comNotification;
        }

        /// <summary>
        /// A null signatory or receiver gives empty names, while employee is read directly and must
        /// not be null. PenaltyDate is written as yyyy-MM-dd.
        /// </summary>
        private static PenaltyRequestFields GetTemplateFields(PenaltyRequestDto penaltyRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, DAL.Workflow.Models.EmployeeInfo employee)
        {
            return new PenaltyRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                PenaltyDate = penaltyRequest.PenaltyDate.ToString("yyyy-MM-dd"),
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
            };
        }
    }
}
