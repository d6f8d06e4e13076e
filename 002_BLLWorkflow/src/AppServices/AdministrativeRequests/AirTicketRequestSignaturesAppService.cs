/*
 * Runs the signing step and the price offers of air ticket requests. SaveSignature checks a
 * signer's decision against comment rules, offer counts and voucher amounts, then stores the
 * signature and commits. After the commit it sends an email and a Firebase push, and both fill
 * their templates from the same field object built by GetTemplateFields. The offer methods add,
 * edit, select, recommend and remove offers. Offer attachments are kept either in Azure storage or
 * in a local branch folder, chosen by a config flag read on every call, under a folder named by
 * the offer code padded to seven digits. All writes go through the shared unit of work and persist
 * only when Commit is called.
 */
namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using AutoMapper;
    using BLL.Workflow.Helper;
    using DAL.Workflow;
    using DAL.Workflow.Entities.AdministrativeRequests;
    using DAL.Workflow.Models;
    using Models.Workflow;
    using Models.Workflow.AdministrativeRequests.Dto;
    using Models.Workflow.AdministrativeRequests.Resource;
    using Models.Workflow.Resource;
    using DALTATO.Exceptions;
    using DALTATO.ExtensionMethods.Paging;
    using _IAppServices;
    using _IAppServices.AdministrativeRequests;

    // ReSharper disable InconsistentNaming
    public class AirTicketRequestSignaturesAppService :
        WFCommonRequestFunctions, IAirTicketRequestSignaturesAppService
    {
        /// <summary> Request type code used to resolve the signatory employee</summary>
        private const int AirTicketEmployeeTypeRequestCode = 15;

        /// <summary> Imapper</summary>
        private readonly IMapper _mapper;

        /// <summary> UnitOfWork</summary>
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The base class receives the same unit of work and mapper. This class also keeps them for
        /// its own repository calls, so changes queued by either side persist on the same Commit.
        /// </summary>
        public AirTicketRequestSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Save air ticket request signature
        /// </summary>
        /// <param name="dto"></param>
        /// <returns>User code</returns>
        public int SaveSignature(AirTicketRequestSignatureDto dto)
        {
            // The time is taken from the time of day of SignatureDate in 24-hour form, for example
            // "14:05:09". A null date becomes the default DateTime, which gives "00:00:00".
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            // The Hijri text comes from the same possibly defaulted date, so the two date forms
            // always agree.
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault());
            // Every save through this method stores turn 1, whatever the dto carried.
            dto.Turn = 1;
            long requestSignatureId = 0;

            // Validation runs before anything is mapped or queued. A thrown CustomException
            // therefore leaves the unit of work untouched. The out flag reports whether the
            // request is a voucher request, which decides the next branch.
            CheckSignatureValidation(dto, out var isVoucher);

            var entity = _mapper.Map<WF_AirTicketRequestSignature>(dto);
            // The repository returns the next signer's user id and, through the out parameter, the
            // id of the stored signature. That id is later used to look up the step number and to
            // fill the push payload.
            var nextUserId = _unitOfWork.AirTicketRequestSignatureRepo.SaveSignature(entity, RequestType.AirTicketRequest, out requestSignatureId);

            if (isVoucher)
            {
                // The voucher amounts and payment period are queued on the request in the same
                // unit of work. They commit together with the signature or not at all.
                updateRequestProp(dto);
            }

            // Commit happens before the request is read back and before any notification. Mail and
            // push therefore go out only after the signature is persisted.
            _unitOfWork.Commit();

            WF_AirTicketRequest AirTicketRequest =
                 _unitOfWork.AirTicketRequestRepo.GetById(dto.AirTicketRequestCode);
            // This mapped request DTO feeds both the email templates and the push template.
            AirTicketRequestDto requestDto = _mapper.Map<AirTicketRequestDto>(AirTicketRequest);
            // Get Step Order number for requestSignatureId
            int stepNumber = _unitOfWork.AirTicketRequestSignatureRepo.GetSignatureStepNumber(requestSignatureId);
            // nextUserId is passed as the mail's next-user code. A value above zero also makes
            // SendMail build a second, pending-style template.
            SendMail(dto, nextUserId, requestDto);
            // RequestStatus reports Pending while another signer follows (nextUserId above zero).
            // Otherwise it reports the signer's own decision. For example, a final approver who
            // approves yields Approved, but a middle approver yields Pending.
            FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto()
            {
                RequestType = (int)RequestType.AirTicketRequest,
                NextUserId = nextUserId,
                AddBy = AirTicketRequest.CreatedBy,
                EmployeeCode = AirTicketRequest.EmployeeCode,
                RequestDate = AirTicketRequest.CreationDate,
                CurrentUserCode = dto.UserCode,
                NotificationTemplateCode = GetNotificationTemplateForRequest(dto.Approved),
                FirebaseRequestDataDto = new FirebaseRequestDataDto()
                {
                    RequestId = (long)dto.AirTicketRequestCode,
                    SignatureId = requestSignatureId,
                    StepNumber = stepNumber,
                    RequestStatus = nextUserId > 0 ? (byte)ReqDepStatus.Pending : dto.Approved,
                    RequestType = (int)RequestType.AirTicketRequest
                }
            };
            SendFirebaseNotification(requestDto, firebaseNotification);
            // Callers get the next signer's id. Here only values above zero are treated as a step
            // still to come.
            return nextUserId;
        }

        /// <summary>
        /// Maps a decision to a push template type: Approved gives RequestApproval and Rejected
        /// gives RequestRejection. Any other value, such as Inverse, falls through to
        /// RequestCreation.
        /// </summary>
        private int GetNotificationTemplateForRequest(byte Approved)
        {
            if ((byte)ReqDepStatus.Approved == Approved)
            {
                return (int)NotificationTemplateTypes.RequestApproval;
            }
            else if ((byte)ReqDepStatus.Rejected == Approved)
            {
                return (int)NotificationTemplateTypes.RequestRejection;
            }
            return (int)NotificationTemplateTypes.RequestCreation;
        }

        /// <summary>
        /// Loads the request without its signatures, overwrites the four voucher fields from the
        /// dto and marks the request edited. Nothing is committed here; SaveSignature commits
        /// afterwards.
        /// </summary>
        private void updateRequestProp(AirTicketRequestSignatureDto dto)
        {
            var AirTicketRequest = _unitOfWork.AirTicketRequestRepo.GetWithOutSigById(dto.AirTicketRequestCode);
            AirTicketRequest.AmountBalance = dto.AmountBalance;
            AirTicketRequest.AmountAgreement = dto.AmountAgreement;
            AirTicketRequest.PaymentPeriod = dto.PaymentPeriod;
            AirTicketRequest.PaymentYear = dto.PaymentYear;
            _unitOfWork.AirTicketRequestRepo.Edit(AirTicketRequest);
        }

        private void CheckSignatureValidation(AirTicketRequestSignatureDto dto, out bool isVoucher)
        {
            // A rejection with no comment fails only when the configuration for this request type
            // makes refusal comments mandatory. Otherwise the rejection passes this step.
            if (dto.Approved == (byte)ReqDepStatus.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory(
                   Convert.ToInt32(RequestType.AirTicketRequest)))
                {

                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
                }
            }
            else if (dto.Approved == (byte)ReqDepStatus.Inverse && string.IsNullOrEmpty(dto.SignatureComment))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            else if (dto.Approved == (byte)ReqDepStatus.Pending)
            {
                throw new CustomException(WorkflowCommonRes.ApprovedActionCantBePending);
            }
            // The result is used only by the final offer check below.
            bool isCheckAuthorization = _unitOfWork.WfCommenRepo.CheckAuthorization(dto.UserCode, (int)AppWfForms.AdmResQuotationsPage);

            // CheckMinimumAirTicketOffers
            var minAirTicketOffersCount = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.
                GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMinAirTicketOffersCount)));
            // The offers already attached to the request are counted so they can be compared with
            // the configured minimum.
            var airTicketOffersCount =
                _unitOfWork.AirTicketOfferRepo.GetAirTicketOfferCount(dto.AirTicketRequestCode);

            // The voucher flag read here is also returned to SaveSignature through the out
            // parameter.
            isVoucher = _unitOfWork.AirTicketRequestRepo.CheckRequestIsVoucher(dto.AirTicketRequestCode);

            // A non-voucher request that is not being rejected needs at least the configured
            // number of offers. For example, with a minimum of 3 and 2 offers, the check throws a
            // message formatted with 3. Rejections skip the count entirely.
            if (!isVoucher && dto.Approved != (byte)ReqDepStatus.Rejected && airTicketOffersCount < minAirTicketOffersCount)
                throw new CustomException(string.Format(AirTicketRequestRes.MsgMinCountOfAirTicketOffers, minAirTicketOffersCount));

            if (isVoucher)
            {
                // On vouchers the agreed amount may not exceed the balance. A balance of 500 with
                // an agreement of 600 throws; equal amounts pass.
                if (dto.AmountBalance < dto.AmountAgreement)
                    throw new CustomException(AirTicketRequestRes.MsgAmountAgreementShouldbeAmountBalance);
            }

            // For non-voucher requests, zero offers with a positive minimum has already thrown
            // above, because 0 is below the minimum. So this check changes the outcome only for
            // voucher requests, and only for users authorised on the quotations page.
            if (isCheckAuthorization &&
                minAirTicketOffersCount > 0 && dto.Approved != (byte)ReqDepStatus.Rejected && airTicketOffersCount == 0)
            {
                throw new CustomException(AirTicketRequestRes.MsgSelectOffer);
            }


        }

        private void SendMail(AirTicketRequestSignatureDto dto, int userCode, AirTicketRequestDto requestDto)
        {
            // Nothing is built or sent unless the global mail flag is on.
            if (SendMailData.IsSendMail)
            {
                // The current signer's employee type, then the employee record itself, are
                // resolved from the signing user's code. The signer's names go into the template
                // fields.
                var dType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, AirTicketEmployeeTypeRequestCode, dto.UserCode, "");
                var signatoryEmployee = GetEmployeeByUserType(dType, AirTicketEmployeeTypeRequestCode, dto.UserCode);

                // emailTemplate reflects the signer's decision. sendingEmailTemplate is built as
                // Pending only when a next signer exists (userCode above zero); otherwise it is
                // null.
                SignatureMailDto model = new SignatureMailDto()
                {
                    EmployeeId = requestDto.EmployeeCode,
                    RequestCreatedBy = requestDto.CreatedBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserCode,
                    RequestId = requestDto.AirTicketRequestCode.GetValueOrDefault(),
                    RequestTypeId = (int)RequestType.AirTicketRequest,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    DepartmentApproval = requestDto.DepartmentApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ?
                        GetEmailTemplateForRequest(requestDto, (byte)ReqDepStatus.Pending, signatoryEmployee, null) : null
                };

                SendSignaturedMail(model);
            }
        }

        /// <summary>
        /// Prepare email of type email template
        /// </summary>
        /// <param name="airTicketRequest"></param>
        /// <param name="emptype"></param>
        /// <param name="signatoryEmployee">Manager/HrManage/Requester</param>
        /// <param name="receiverUser"></param>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForRequest(AirTicketRequestDto airTicketRequest,
            byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            // The requester's details come in the current language, and their LevelCode (0 when
            // null) selects the level-specific template variant.
            var requester = _unitOfWork.EmployeeRepo.GetEmployeeInfo(airTicketRequest.EmployeeCode,
                            ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto emailTemplateDto = new();
            // emptype receives decision values from SendMail, and the cases mix employee-type
            // values with decision values. Requester and Inverse share the requester template, and
            // the Manager and HrManager values pick their own templates.
            switch (emptype)
            {
                case (int)WFCommonEmployeeType.Requester:
                case (byte)ReqDepStatus.Inverse:
                    emailTemplateDto =
                       _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.
                           GetEmailTemplate((int)Templates.RequesterTemplate, requester.LevelCode ?? 0, null));
                    break;
                case (int)WFCommonEmployeeType.Manager:
                    emailTemplateDto =
                       _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.
                           GetEmailTemplate((int)Templates.ManagerTemplate, requester.LevelCode ?? 0, null));
                    break;
                case (int)WFCommonEmployeeType.HrManager:
                    emailTemplateDto =
                       _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate
                       ((int)Templates.HrMangerTemplate, requester.LevelCode ?? 0, null));
                    break;
            }

            // The same field builder feeds the push template, so both channels expose the same
            // placeholders.
            AirTicketRequestFields requestFields = GetTemplateFields(airTicketRequest, signatoryEmployee, receiverUser, requester);
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(requestFields);

            string bodyEmployeeName = string.Empty;
            // When a subject-append code is set, the requester's Arabic or English name is added
            // after the subject with a space, for example "Subject Name". Any other code appends
            // an empty string, which still leaves the trailing space.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.RequesterName:
                        bodyEmployeeName = requester.Arabic_Name;
                        break;
                    case SubjectAppendItems.RequesterEnglishName:
                        bodyEmployeeName = requester.English_Name;
                        break;
                }
                emailTemplateDto.Subject = $"{emailTemplateDto.Subject} {bodyEmployeeName}";
            }
            return emailTemplateDto;
        }

        /// <summary>
        /// An empty result is reported as a NotExistException rather than returned as an empty
        /// page. The check uses the result's Count being zero or less.
        /// </summary>
        public PagingResult<AirTicketRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            RequestSearchModel searchModel = _mapper.Map<RequestSearchModel>(searchDto);
            PagingResult<WF_AirTicketRequestSignature> result = _unitOfWork.AirTicketRequestSignatureRepo.GetAirTicketRequestSignaturesByUser(searchModel);

            if (result.Count <= 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<PagingResult<AirTicketRequestSignatureDto>>(result);
        }

        public AirTicketRequestSignatureDto GetSignatureById(int airTicketRequestSignatureId)
        {
            WF_AirTicketRequestSignature signature =
                _unitOfWork.AirTicketRequestSignatureRepo.GetSignatureById(airTicketRequestSignatureId);

            return _mapper.Map<AirTicketRequestSignatureDto>(signature);
        }

        /// <summary>
        /// Each signature's user image is filled in place on the loaded entities before mapping. It
        /// is read from Azure or from local storage, chosen by the config flag and keyed by the
        /// employee code as text.
        /// </summary>
        public async Task<List<AirTicketRequestSignatureDto>> GetAirTicketRequestsSignatures(int id)
        {
            List<WF_AirTicketRequestSignature> result = _unitOfWork.AirTicketRequestSignatureRepo.GetAirTicketRequestsSignatures(id);
            var isAzureWorked = _unitOfWork.ConfigParametersRepo.
                GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));

            // The flag is parsed once for the whole list, and a null setting reads as false.
            var _isAzureWorked = Convert.ToBoolean(isAzureWorked);
            await result.ForEachAsync(async x => x.UserCodeNavigation.UserImage = _isAzureWorked ?
                await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString())
                   : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString()));

            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            return _mapper.Map<List<AirTicketRequestSignatureDto>>(result);
        }

        public List<AirTicketRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            // The search dto is mapped to the repository's model, and the returned requests are
            // mapped straight back to DTOs.
            RequestSearchModel searchModel = _mapper.Map<RequestSearchModel>(requestSearchDto);
            return _mapper.Map<List<AirTicketRequestDto>>(_unitOfWork.AirTicketRequestSignatureRepo.GetRequestHistory(searchModel));

        }

        /// <summary>
        /// Builds the data for the signing screen. Every request gets the consumed ticket record.
        /// Only voucher requests also get amounts, year and month lookups, and payment defaults.
        /// </summary>
        public AirTicketRequestSignAllCommonDto GetAllCommonAirTicketRequestSign(int airTicketRequestCode)
        {
            AirTicketRequestSignAllCommonDto airTicketRequestSignAllCommonDto = new AirTicketRequestSignAllCommonDto();
            SaveAirTicketDto saveAirTicketDto = GetConsumedAirTicketRequest(airTicketRequestCode);
            airTicketRequestSignAllCommonDto.SaveAirTicketDto = saveAirTicketDto;
            WF_AirTicketRequest wF_AirTicketRequest = _unitOfWork.AirTicketRequestRepo.GetWithOutSigById(airTicketRequestCode);
            if (wF_AirTicketRequest.IsVoucher)
            {
                if (saveAirTicketDto != null)
                {
                    // The balance is the sum of the three close amounts, for example 1200 + 800 +
                    // 150 = 2150. When no consumed record exists, the balance keeps its default.
                    airTicketRequestSignAllCommonDto.AmountBalance = (decimal)(saveAirTicketDto.AdultCloseAmount + saveAirTicketDto.ChildCloseAmount + saveAirTicketDto.InfantCloseAmount);
                }
                // A request with no stored agreement starts with the agreement equal to the
                // balance just computed. A stored agreement wins over it.
                if (wF_AirTicketRequest.AmountAgreement == null)
                {
                    airTicketRequestSignAllCommonDto.AmountAgreement = airTicketRequestSignAllCommonDto.AmountBalance;
                }
                else
                {
                    airTicketRequestSignAllCommonDto.AmountAgreement = wF_AirTicketRequest.AmountAgreement;
                }
                airTicketRequestSignAllCommonDto.YearDto = LookupResources.GetYears();
                airTicketRequestSignAllCommonDto.MonthDto = LookupResources.GetMonths();
                // The payment period and year default to the current UTC month and year, not to
                // the ticket's dates.
                airTicketRequestSignAllCommonDto.PaymentPeriod = (byte?)DateTime.UtcNow.Month;
                airTicketRequestSignAllCommonDto.PaymentYear = (short?)DateTime.UtcNow.Year;

            }

            return airTicketRequestSignAllCommonDto;
        }

        public SaveAirTicketDto GetConsumedAirTicketRequest(int airTicketRequestCode)
        {
            // The year and month come from the ticket start date, taken from the Hijri or
            // Gregorian field according to the app setting. The saved air ticket is looked up for
            // that employee and month.
            WF_AirTicketRequest request = _unitOfWork.AirTicketRequestRepo.GetWithOutSigById(airTicketRequestCode);
            DateUtilities.GetYearMonthFromDate(ApplicationContext.AppConfiguration.IsHijri, request.TicketFromDate,
                request.TicketFromDateHijri, out int year, out int month);
            SaveAirTicket consumedRequest = _unitOfWork.AirTicketRequestRepo.GetSaveAirTicketForEmployee(request.EmployeeCode, year, (byte)month);
            return _mapper.Map<SaveAirTicketDto>(consumedRequest);
        }

        public AirTicketOfferAllCommonDto GetAllCommonAirTicketOffer(int airTicketRequestCode)
        {
            // Airline and company lists are loaded alongside the request details so the offer form
            // opens prefilled.
            AirTicketOfferAllCommonDto airTicketOfferAllCommonDto = new AirTicketOfferAllCommonDto()
            {
                AirlineDto = _mapper.Map<List<AirlineDto>>(_unitOfWork.WfCommenRepo.GetAirline()),
                AirlinesCompanyDto = GetAirlinesCompanies()
            };
            var isArabic = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic;

            var airTicketRequestDetails = _unitOfWork.AirTicketRequestRepo.GetDetails(airTicketRequestCode);
            airTicketOfferAllCommonDto.AdultsCount = airTicketRequestDetails.AdultsCount;
            airTicketOfferAllCommonDto.ChildrensCount = airTicketRequestDetails.ChildrensCount;
            airTicketOfferAllCommonDto.OfferGoingAirlineCode = airTicketRequestDetails.GoingAirlineCodeNavigation.AirlineCode;
            airTicketOfferAllCommonDto.InfantsCount = airTicketRequestDetails.InfantsCount;
            // Names follow the current language. The return airline uses null-conditional access,
            // so a request without one yields a null name instead of failing, while the outbound
            // airline is read directly.
            airTicketOfferAllCommonDto.GoingAirlineName = isArabic ? airTicketRequestDetails.GoingAirlineCodeNavigation.Arabic_Name : airTicketRequestDetails.GoingAirlineCodeNavigation.Name;
            airTicketOfferAllCommonDto.BackAirlineName = isArabic ? airTicketRequestDetails.BackAirlineCodeNavigation?.Arabic_Name : airTicketRequestDetails.BackAirlineCodeNavigation?.Name;
            return airTicketOfferAllCommonDto;
        }

        public List<AirlinesCompanyDto> GetAirlinesCompanies()
        {

            return _mapper.Map<List<AirlinesCompanyDto>>(_unitOfWork.AirTicketRequestSignatureRepo.GetAirlinesCompanies());
        }



        public async Task<AirTicketOfferDto> AirTicketOfferGetById(int id)
        {
            AirTicketOfferDto airTicketOffer = _mapper.Map<AirTicketOfferDto>(_unitOfWork.AirTicketOfferRepo.GetById(id));
            // File contents are fetched only when the offer lists at least one file.
            if (airTicketOffer.WfAirTicketOfferFiles.Count() > 0)
            {
                await GetAttachmentListFiles(airTicketOffer);
            }
            return airTicketOffer;
        }

        public IList<AirTicketOfferDto> AirTicketOfferGetAll()
        {
            // Every stored offer is returned, mapped to DTOs.
            return _mapper.Map<List<AirTicketOfferDto>>(_unitOfWork.AirTicketOfferRepo.GetAll());
        }

        public async Task<int> AirTicketOfferSave(AirTicketOfferDto model, int id = default)
        {
            // The order matters: log data is attached, missing Hijri dates are filled, validation
            // runs, and only then is the offer mapped and queued.
            _unitOfWork.LogData = LogData;
            SetHijriDateIfNull(model);
            CheckAirTiketOfferValidation(model);

            var entity = _mapper.Map<AirTicketOfferDto, WF_AirTicketOffer>(model);
            // An id of 0 (the default) adds a new offer. Any other id edits the offer with that
            // code, overriding whatever code the model carried.
            if (id == default)
            {

                _unitOfWork.AirTicketOfferRepo.Add(entity);

            }
            else
            {
                entity.AirTicketOfferCode = id;
                _unitOfWork.AirTicketOfferRepo.Edit(entity);
            }

            // Commit runs before the attachments are saved, so a new offer already has its
            // generated code. That code names the file folder, for example code 57 gives
            // "0000057".
            var result = _unitOfWork.Commit();
            // The code is copied back because SaveAttachment reads it from the model, not from the
            // entity.
            model.AirTicketOfferCode = entity.AirTicketOfferCode;
            await SaveAttachment(model);
            return result;
        }

        public int AirTicketOfferRecommend(int id, bool isRecommended)
        {
            // Loads the offer, sets its recommended flag, marks it edited and returns the commit
            // result.
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.AirTicketOfferRepo.GetById(id);
            entity.IsRecommended = isRecommended;
            _unitOfWork.AirTicketOfferRepo.Edit(entity);
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// The chosen offer is marked selected and every other offer on the same request is
        /// cleared. After the commit, at most this one offer per request is selected.
        /// </summary>
        public int AirTicketOfferSelect(int id)
        {
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.AirTicketOfferRepo.GetById(id);
            entity.IsSelected = true;
            _unitOfWork.AirTicketOfferRepo.Edit(entity);

            foreach (var item in _unitOfWork.AirTicketOfferRepo.GetAirTicketOfferByAirTicketRequestCode(entity.AirTicketRequestCode).Where(p => p.AirTicketOfferCode != id))
            {
                item.IsSelected = false;
                _unitOfWork.AirTicketOfferRepo.Edit(item);
            }
            return _unitOfWork.Commit();
        }

        private void CheckAirTiketOfferValidation(AirTicketOfferDto model)
        {
            // On a round trip, the return departure may not be earlier than the outbound arrival.
            // Equal times pass.
            if (model.AirTicketConditionCode == (int)AirTicketConditions.RoundTrip
                && model.BackFromDate < model.GoingToDate)
            {
                throw new CustomException(AirTicketRequestRes.BackFromDateGreaterThanGoingToDate);
            }
            // Rejects a second offer from the same airline company on the same request.
            if (CheckDuplicateAirTicketOffer(model))
            {
                throw new CustomException(AirTicketRequestRes.AirTicketOfferValidation);
            }
        }

        /// <summary>
        /// Fills only the Hijri strings that are empty, converting from the matching Gregorian
        /// dates. Outbound dates are always converted, while return dates are converted only when a
        /// return departure exists.
        /// </summary>
        private static void SetHijriDateIfNull(AirTicketOfferDto model)
        {
            if (string.IsNullOrEmpty(model.GoingFromDateHijri))
            {
                model.GoingFromDateHijri = DateUtilities.ConvertDateToHijri(model.GoingFromDate);
            }
            if (string.IsNullOrEmpty(model.GoingToDateHijri))
            {
                model.GoingToDateHijri = DateUtilities.ConvertDateToHijri(model.GoingToDate);
            }
            if (string.IsNullOrEmpty(model.BackFromDateHijri))
            {
                if (model.BackFromDate is not null)
                {
                    model.BackFromDateHijri = DateUtilities.ConvertDateToHijri(model.BackFromDate.GetValueOrDefault());
                }

            }
            if (string.IsNullOrEmpty(model.BackToDateHijri))
            {
                if (model.BackFromDate is not null)
                {
                    model.BackToDateHijri = DateUtilities.ConvertDateToHijri(model.BackToDate.GetValueOrDefault());
                }

            }
        }

        /// <summary>
        /// An offer counts as a duplicate when another offer on the same request, with a different
        /// code, has the same airline company. When editing, the offer's own row is excluded by its
        /// code.
        /// </summary>
        private bool CheckDuplicateAirTicketOffer(AirTicketOfferDto model)
        {
            return _unitOfWork.AirTicketOfferRepo.GetAirTicketOfferByAirTicketRequestCode(model.AirTicketRequestCode)
                .Count(p => p.AirlinesCompanyCode == model.AirlinesCompanyCode && p.AirTicketOfferCode != model.AirTicketOfferCode) > 0;
        }

        public async Task<int> AirTicketOfferRemove(int id)
        {
            // A missing offer throws before anything is removed. The entity is removed, then its
            // attachment folder is deleted, then the change is committed.
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.AirTicketOfferRepo.GetById(id);
            if (entity == null)
                throw new CustomException(AirTicketRequestRes.AirTicketOfferNotExist);

            _unitOfWork.AirTicketOfferRepo.Remove(entity);
            await RemoveAttachment(entity);
            return _unitOfWork.Commit();
        }

        /// <summary>
        /// Returns a reduced DTO carrying only display fields. The company name is chosen by the
        /// current language, and each file is copied with its path and loaded base64 content.
        /// </summary>
        public async Task<AirTicketOfferDto> AirTicketOfferGetDetails(int id)
        {
            AirTicketOfferDto airTicketOffer = _mapper.Map<AirTicketOfferDto>(_unitOfWork.AirTicketOfferRepo.GetById(id));
            if (airTicketOffer.WfAirTicketOfferFiles.Count() > 0)
            {
                await GetAttachmentListFiles(airTicketOffer);
            }
            AirTicketOfferDto result = new AirTicketOfferDto
            {
                GoingFromDate = airTicketOffer.GoingFromDate,
                GoingFromDateHijri = airTicketOffer.GoingFromDateHijri,
                GoingToDate = airTicketOffer.GoingToDate,
                GoingToDateHijri = airTicketOffer.GoingToDateHijri,
                BackFromDate = airTicketOffer.BackFromDate,
                BackFromDateHijri = airTicketOffer.BackFromDateHijri,
                BackToDate = airTicketOffer.BackToDate,
                BackToDateHijri = airTicketOffer.BackToDateHijri,
                AirlinesCompanyName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ?
                airTicketOffer.AirlinesCompanyCodeNavigation.Arabic_Name : airTicketOffer.AirlinesCompanyCodeNavigation.Name,
                AdultPrice = airTicketOffer.AdultPrice,
                ChildPrice = airTicketOffer.ChildPrice,
                InfantPrice = airTicketOffer.InfantPrice,
                Remarks = airTicketOffer.Remarks,
                IsRecommended = airTicketOffer.IsRecommended,
                IsSelected = airTicketOffer.IsSelected
            };
            result.WfAirTicketOfferFiles = airTicketOffer.WfAirTicketOfferFiles.Select(f => new AirTicketOfferFileDto
            {
                AirTicketOfferCode = f.AirTicketOfferCode,
                FilePath = f.FilePath,
                FileBase64 = f.FileBase64,
            }).ToList();
            return result;
        }

        public async Task GetAttachmentListFiles(AirTicketOfferDto airTicketOffer)
        {
            try
            {
                // Does nothing for a missing or empty file list. Otherwise the config flag decides
                // whether contents are read from Azure or from local disk.
                if (airTicketOffer.WfAirTicketOfferFiles?.Any() == true)
                {
                    var isAzureWorked = _unitOfWork.ConfigParametersRepo.
                    GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
                    if (Convert.ToBoolean(isAzureWorked))
                        await GetAttachmentAzureListFiles(
                            airTicketOffer.WfAirTicketOfferFiles, airTicketOffer.AirTicketOfferCode);
                    else
                        GetAttachmentNotAzureListFiles(airTicketOffer);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GetAttachmentAzureListFiles
        /// </summary>
        /// <param name="airTicketOfferFile"></param>
        /// <param name="airTicketOfferCode"></param>
        public async Task GetAttachmentAzureListFiles(List<AirTicketOfferFileDto> airTicketOfferFile,
         int? airTicketOfferCode)
        {
            try
            {
                string workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                // The folder name is the offer code padded to seven digits, for example 42 gives
                // "0000042". A null code gives "0000000".
                string logFolder = airTicketOfferCode.GetValueOrDefault().ToString("0000000");
                AzureStorageManagement _azureStorageManagement = new AzureStorageManagement
                    (AzureServicePlanEnum.Plan1, workFlowFolder, logFolder, nameof(AirTicketRequestRes.AirTicketOffer));

                foreach (var file in airTicketOfferFile)
                {
                    // Each file's base64 content is written back onto the same DTO object, so the
                    // caller sees it without any return value.
                    var buffer = await _azureStorageManagement.ReadFile(file.FilePath);
                    var base64 = Convert.ToBase64String(buffer, 0, buffer.Length);
                    file.FileBase64 = base64;
                }
            }
            catch (Exception)
            {
            }
        }

        private void GetAttachmentNotAzureListFiles(AirTicketOfferDto airTicketOffer)
        {
            LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
            // The local folder is the branch folder, then "/AirTicketOffer/", then the seven-digit
            // padded code. SaveAttachment writes to this same path.
            string destinationPath = ApplicationContext.AppConfiguration.BranchWorkFlowFolder +
                                                     "/AirTicketOffer" + "/" +
                                                     airTicketOffer.AirTicketOfferCode.GetValueOrDefault().ToString("0000000");

            airTicketOffer.WfAirTicketOfferFiles.ForEach(p =>
            {
                // A file path that would resolve outside the offer folder is skipped, and its
                // FileBase64 stays as it was.
                if (!IsInsideFolder(destinationPath, p.FilePath))
                {
                    return;
                }
                var fullFilePath = Path.Combine(destinationPath, p.FilePath);

                var buffer = _localStorageManagement.ReadFile(fullFilePath);
                var base64 = Convert.ToBase64String(buffer, 0, buffer.Length);
                p.FileBase64 = base64;
            });
        }

        private async Task SaveAttachment(AirTicketOfferDto model)
        {
            // A null file list leaves storage untouched.
            if (model.WfAirTicketOfferFiles != null)
            {
                string workFlowFolder, logFolder;
                int intLogFolder;
                var isAzureWorked = _unitOfWork.ConfigParametersRepo.
                    GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
                // The same config flag used for reading decides where files are written.
                if (Convert.ToBoolean(isAzureWorked))
                {
                    workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    intLogFolder = model.AirTicketOfferCode.GetValueOrDefault();
                    logFolder = intLogFolder.ToString("0000000");

                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement
                        (AzureServicePlanEnum.Plan1, workFlowFolder, logFolder, nameof(AirTicketRequestRes.AirTicketOffer));
                    await model.WfAirTicketOfferFiles.ForEachAsync(async p =>
                    {
                        // Only entries with content are uploaded. Listed files without base64 are
                        // left as they already are in storage.
                        if (!string.IsNullOrEmpty(p.FileBase64))
                        {
                            var base64 = Convert.FromBase64String(p.FileBase64);

                            using (MemoryStream ms = new MemoryStream(base64))
                            {
                                await _azureStorageManagement.UploadFile(p.FilePath, ms);
                            }
                        }
                    });
                }
                else
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();

                    string destinationPath = ApplicationContext.AppConfiguration.BranchWorkFlowFolder +
                                                             $"/{nameof(AirTicketRequestRes.AirTicketOffer)}/" +
                                                             model.AirTicketOfferCode.GetValueOrDefault().ToString("0000000");

                    model.WfAirTicketOfferFiles.ForEach(p =>
                    {
                        // A file is written only when it has content and its path stays inside the
                        // offer folder.
                        if (!string.IsNullOrEmpty(p.FileBase64) && IsInsideFolder(destinationPath, p.FilePath))
                        {
                            _localStorageManagement.SaveFile(destinationPath, p.FileBase64, p.FilePath);
                        }
                    });

                    DirectoryInfo di = new DirectoryInfo(destinationPath);
                    // The directory check prevents GetFiles from failing when nothing has ever
                    // been saved for this offer.
                    foreach (System.IO.FileInfo file in di.Exists ? di.GetFiles() : new System.IO.FileInfo[0])
                    {
                        // Any file on disk whose name is not in the submitted list is deleted, so
                        // the local folder mirrors the list. Names must match exactly, including
                        // case.
                        if (!model.WfAirTicketOfferFiles.Where(p => p.FilePath == file.Name).Any())
                        {
                            file.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both paths are resolved to absolute form, so ".." segments and rooted names are
        /// accounted for. The base gets a trailing separator so that a sibling folder such as
        /// "0000042x" does not pass for "0000042". An empty name returns false, and the comparison
        /// is ordinal.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            string basePath = Path.GetFullPath(folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(folder, fileName));
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        private async Task RemoveAttachment(WF_AirTicketOffer entity)
        {
            // The entity is mapped only to check that a file list exists. The whole offer folder
            // is then deleted rather than individual files.
            var model = _mapper.Map<AirTicketOfferDto>(entity);
            if (model.WfAirTicketOfferFiles != null)
            {

                var isAzureWorked = _unitOfWork.ConfigParametersRepo.
                    GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
                if (Convert.ToBoolean(isAzureWorked))
                {
                    string workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    string logFolder = model.AirTicketOfferCode.GetValueOrDefault().ToString("0000000");
                    AzureStorageManagement _azureStorageManagement = new AzureStorageManagement
                        (AzureServicePlanEnum.Plan1, workFlowFolder, logFolder, nameof(AirTicketRequestRes.AirTicketOffer));
                    await _azureStorageManagement.DeleteFolder();
                }
                else 
                {
                    string destinationPath = ApplicationContext.AppConfiguration.BranchWorkFlowFolder +
                                                        "/AirTicketOffer" + "/" +
                                                        entity.AirTicketOfferCode.ToString("0000000");
                    // Deletion is recursive and happens only when the folder exists.
                    if (Directory.Exists(destinationPath))
                    {
                        Directory.Delete(destinationPath, true);
                    }
                }
            }
        }
        private void SendFirebaseNotification(AirTicketRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            // The filled mobile template is attached to the notification before the base class
            // sends it.
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }
        /// <summary>
        /// Prepare MobileNotification of type MobileNotificationTemplateDto
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="firebaseNotification"></param>
        /// <returns></returns>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(AirTicketRequestDto requestDto,
            FirebaseNotificationCommenDto firebaseNotification)
        {
            // Get HrManager Info
            var hrEmployeeType = _unitOfWork.EmployeeRepo.
                        GetEmployeeType(0, AirTicketEmployeeTypeRequestCode, firebaseNotification.CurrentUserCode, "");
            // The signer is resolved the same way as in SendMail, from the current user's code.
            var signatoryEmployee = GetEmployeeByUserType(hrEmployeeType, AirTicketEmployeeTypeRequestCode,
                firebaseNotification.CurrentUserCode);

            var requester = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode,
                            ApplicationContext.AppConfiguration.CurrentLanguage);
            // The template is chosen by the notification type set in SaveSignature and by the
            // request type.
            var template = _unitOfWork.WfCommenRepo.
                GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode,
                firebaseNotification.RequestType);
            var mappedTemplate = _mapper.Map<MobileNotificationTemplateDto>(template);
            AirTicketRequestFields templateFields = GetTemplateFields(requestDto, signatoryEmployee, null, requester);
            // The English and Arabic bodies are both filled from one shared set of fields.
            mappedTemplate.Body = mappedTemplate.Body.RazorParse(templateFields);
            mappedTemplate.Arabic_Body = mappedTemplate.Arabic_Body.RazorParse(templateFields);
            return mappedTemplate;

        }
        /// <summary>
        ///  Create new instance from AirTicketRequestFields
        /// </summary>
        /// <param name="airTicketRequest"></param>
        /// <param name="signatoryEmployee"></param>
        /// <param name="receiverUser"></param>
        /// <param name="requester"></param>
        /// <returns></returns>
        private static AirTicketRequestFields GetTemplateFields(AirTicketRequestDto airTicketRequest,
            EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo requester)
        {
            // Ticket dates are formatted as a four-digit year, then month, then day. A null
            // signatory or receiver gives empty names, and every call in this class passes a null
            // receiver.
            return new AirTicketRequestFields()
            {
                EmployeeName = requester.English_Name,
                EmployeeNameAr = requester.Arabic_Name,
                DepartmentName = requester.DepartmentName,
                DepartmentNameAr = requester.DepartmentNameAr,
                SectionName = requester.SectionName,
                SectionNameAr = requester.SectionNameAr,
                PositionName = requester.PositionName,
                PositionNameAr = requester.PositionNameAr,
                TicketFromDate = airTicketRequest.TicketFromDate.ToString("yyyy-MM-dd"),
                TicketToDate = airTicketRequest.TicketToDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name

            };
        }
    }
}
