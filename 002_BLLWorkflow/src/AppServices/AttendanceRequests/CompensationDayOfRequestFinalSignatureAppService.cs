/*
 * Handles the final-signature stage of a compensation-day request.
 * SaveCompensationRequestFinalSignatures turns the request's final-approval track into ordered
 * signature rows: the first signer gets the current turn and later signers wait for theirs.
 * GetFinalSigWithDetails prepares a pending row for display. It reads worked hours from
 * attendance, or assumes a full day, and then either calculates the compensation values or copies
 * them from a signature already done. SaveFinalSignature runs validateSaveSignature, stores the
 * decision and cost center, commits, and then sends mail and a Firebase notification inside one
 * transaction scope. Every step reads and writes through the shared unit of work and mapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AttendanceRequests;
using BLL.Workflow.AppServices.AdministrativeRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AttendanceRequests.Dto;
using Models.Workflow.AttendanceRequests.Resource;
using Models.Workflow.Resource;
using SharedKernel.Global;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using TransactionScope = System.Transactions.TransactionScope;
using WorkflowCommonRes = Models.Workflow.Resource.WorkflowCommonRes;

namespace BLL.Workflow.AppServices.AttendanceRequests
{
    /// <summary>
    /// Helpers called here without a receiver, such as GetEmployeeByUserType, SendSignaturedMail,
    /// SendFirebaseNotificationSig and MapFromEmpDelegation, are inherited from
    /// WFCommonRequestFunctions, which gets the same unit of work and mapper through the base
    /// constructor.
    /// </summary>
    public class CompensationDayOfRequestFinalSignatureAppService : WFCommonRequestFunctions, ICompensationDayOfRequestFinalSignatureAppService
    {
        /// <summary>
        /// Used as the request type in the refused-comment rule lookup, the signature mail and both
        /// request-type fields of the Firebase notification, so all of them point at the same
        /// request type.
        /// </summary>
        private const int CompensationDayRequestTypeId = 22;

        private readonly IMapper _mapper;
        /// <summary>
        /// All repositories and Commit go through this instance, and the same instance is handed to
        /// the base class.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWfCommonAppService _wfCommonAppService;
        /// <summary>
        /// Used only by GetFinalSigWithDetails, to load the full request details shown beside the
        /// signature.
        /// </summary>
        private readonly ICompensationDayOfRequestAppService _compensationDayOfRequestAppService;

        public CompensationDayOfRequestFinalSignatureAppService(
            IUnitOfWork unitOfWork,
            IMapper mapper,
            IWfCommonAppService wfCommonAppService,
            ICompensationDayOfRequestAppService compensationDayOfRequestAppService)
            : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
            _wfCommonAppService = wfCommonAppService;
            _compensationDayOfRequestAppService = compensationDayOfRequestAppService;
        }

        /// <summary>
        /// Throws CustomException on the first rule that fails. The comment rules are checked
        /// first, then the stored row's turn and owner, then the previous signer's day value. It
        /// returns nothing when every check passes.
        /// </summary>
        private void validateSaveSignature(CompensationRequestFinalDayRestSignatureDto dto)
        {
            // A refusal (Approved 2) without a comment is rejected only when the workflow settings
            // make a refusal comment mandatory for this request type. Otherwise it passes.
            if ((dto.Approved == 2) && (string.IsNullOrEmpty(dto.SignatureComment)))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory(CompensationDayRequestTypeId))
                {
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
                }
            }
            else if ((dto.Approved == 3) && (string.IsNullOrEmpty(dto.SignatureComment)))
            {
                // For Approved 3 a comment is always required, whatever the settings say.
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }

            // Turn and owner are read from the stored row, not from the incoming dto, so a client
            // cannot change them.
            var compensationRequestFinalDayRestSignatureDto = GetFinalSignatureById(dto.CompensationRequestFinalDayRestSignatureId);

            // SaveFinalSignature writes Turn 1 when it stores a decision, so this check stops a
            // second save on the same row.
            if (compensationRequestFinalDayRestSignatureDto.Turn == 1)
            {
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            }

            if (compensationRequestFinalDayRestSignatureDto.Turn == (int)SignatureTurn.NextTurn)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            }

            // Only the user the row was assigned to, which may be a delegate chosen when the rows
            // were built, may sign it.
            if (compensationRequestFinalDayRestSignatureDto.UserId != dto.UserId)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
            }

            var previousSignature =
                _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.GetCompensationRequestFinalSignaturePrevious(
                    dto.CompensationRequestFinalDayRestSignatureId);

            // Once an earlier signer has given a positive day value, this signer cannot send zero.
            // For example, a previous value of 1.5 with an incoming 0 throws, while a previous 0
            // with an incoming 0 passes.
            if (previousSignature != null
                && previousSignature.CompensationDayAfterFactor > default(double)
                && dto.CompensationDayAfterFactor == default(double))
            {
                throw new CustomException(CompensationForADayOfRestRequestRes.MsgCompensationDayAfterFactorValidation);
            }
        }

        /// <summary>
        /// Returns the next user id reported by the repository after the save. SendMail and the
        /// Firebase status both use that value to decide whether someone else is now pending.
        /// </summary>
        public int SaveFinalSignature(CompensationRequestFinalDayRestSignatureDto dto)
        {
            validateSaveSignature(dto);
            long currentSignatureId;
            // The allowance type is read from the stored request, not from the dto, before the
            // entity is mapped.
            var allowanceTypeCode =
                _unitOfWork.CompensationDayOfRequestRepo.GetAllowanceTypeCode(dto
                    .CompensationRequestForADayOfRestId);

            // For Balance and Money allowance types, the money, balance and overtime values are
            // cleared so they are not carried into the saved entity. CompensationDayAfterFactor is
            // kept.
            if (allowanceTypeCode == (int)AllowanceType.Balance || allowanceTypeCode == (int)AllowanceType.Money)
            {
                dto.CompensationMoneyAfterFactor = null;
                dto.CompensationBalanceAfterFactor = null;
                dto.CompensationOverTimeAfterFactor = null;
            }

            // A null SignatureDate becomes DateTime.MinValue, so both the time text, for example
            // "00:00:00", and the Hijri date are always filled.
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString(@"HH:mm:ss");

            dto.SignatureDateHijri =
                DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), 0);

            // Marks the row as acted on. This is the value validateSaveSignature checks to reject
            // repeat saves.
            dto.Turn = 1;
            int nextUser = -1;

            // Async flow is enabled so the ambient transaction follows any awaits. The commit,
            // reload, mail and notification all run before Complete. An exception anywhere before
            // Complete disposes the scope without completing it, so enlisted work is not kept.
            using (TransactionScope scope = new TransactionScope(System.Transactions.TransactionScopeAsyncFlowOption.Enabled))
            {
                CompensationRequestFinalDayRestSignature compensationRequestFinalDayRestSignatureEntity =
                    _mapper.Map<CompensationRequestFinalDayRestSignature>(dto);

                // The out parameter returns the id of the stored signature. That id is sent later
                // as SignatureId in the Firebase data.
                nextUser = _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.SaveCompensationRequestFinalSignatures(compensationRequestFinalDayRestSignatureEntity, out currentSignatureId, null);
                // The cost center chosen by the signer is written onto the request itself, not
                // only onto the signature row.
                _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.UpdateCostCenterInRequest(dto.CompensationRequestForADayOfRestId, dto.CostCenter);
                _unitOfWork.Commit();

                // The request is read again after the commit, so the mail and notification are
                // built from the stored state.
                var entity = _unitOfWork.CompensationDayOfRequestRepo.GetById(dto.CompensationRequestForADayOfRestId);
                var dtoRequest = _mapper.Map<CompensationRequestForADayOfRestDto>(entity);
                


                // nextUser is sent as the next track user. When it is positive, a second template
                // is also built for the next signer.
                SendMail(dto, nextUser, dtoRequest);
                //Send Firebase Notification
                FirebaseNotificationCommenDto firebaseNotification = new FirebaseNotificationCommenDto
                {
                    RequestType = CompensationDayRequestTypeId,
                    NextUserId = nextUser,
                    AddBy = entity.RecordAddBy,
                    EmployeeCode = entity.EmployeeCode,
                    RequestDate = entity.RequestDate,
                    CurrentUserCode = dto.UserId,
                    NotificationTemplateCode =
                        GetNotificationTemplateForRequest(dto.Approved),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = dto.CompensationRequestForADayOfRestId,
                        SignatureId = currentSignatureId,
                        RequestStatus = (nextUser > 0 ? (byte)SignatureTurn.CurrentTurn : dto.Approved),
                        RequestType = CompensationDayRequestTypeId
                    }
                };


                // Adds the mobile template before sending. The status set above is CurrentTurn
                // when a next user exists (for example, nextUser 15). Otherwise it is the signer's
                // own decision (for example, 2 when nextUser is 0 or -1).
                SendFirebaseNotification(dtoRequest, firebaseNotification);

                scope.Complete();
            }

            return nextUser;
        }

        /// <summary>
        /// Does nothing unless mail sending is switched on. userCode is the next user returned by
        /// the save.
        /// </summary>
        private void SendMail(CompensationRequestFinalDayRestSignatureDto dto, int userCode, CompensationRequestForADayOfRestDto requestDto)
        {
            //Send Mail
            if (SendMailData.IsSendMail)
            {
                // The signatory is looked up as a Final-type user by the signing user's id, with
                // employee code 0.
                var empType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)AppConstants.UserType.Final, dto.UserId, "");
                EmployeeDto signatoryEmployee = GetEmployeeByUserType(empType, (int)AppConstants.UserType.Final, dto.UserId);

                // emailTemplate follows the signer's decision. sendingEmailTemplate, built with 0,
                // which selects the employee-request template, is added only when a next user
                // exists.
                SignatureMailDto signatureMailDto = new SignatureMailDto
                {
                    EmployeeId = requestDto.EmployeeCode,
                    RequestCreatedBy = requestDto.RecordAddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = requestDto.CompensationRequestForADayOfRestId.GetValueOrDefault(),
                    RequestTypeId = CompensationDayRequestTypeId,
                    TrackCode = requestDto.TrackCode,
                    Approved = (int)dto.Approved,
                    DepartmentApproval = (int)requestDto.FinalApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, signatoryEmployee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, 0, signatoryEmployee, null) : null,
                };
                SendSignaturedMail(signatureMailDto);
            }
        }

        /// <summary>
        /// Despite its name, emptype receives an approval value. 0 and 3 select the
        /// employee-request template, 1 the manager template and 2 the HR-user template. Any other
        /// value leaves a new, empty EmailTemplateDto.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(CompensationRequestForADayOfRestDto compensationRequest, byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            // The requesting employee supplies the template level code, the Razor fields and the
            // name appended to the subject. Text is in the current application language.
            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(compensationRequest.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateDto emailTemplate = new EmailTemplateDto();
            switch (emptype)
            {
                case 0:
                case 3:
                    emailTemplate =
                    _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateKeys.Request_CompensationDay_EmployeeRequest, employee.LevelCode.GetValueOrDefault(), null));
                    break;
                case 1:
                    emailTemplate =
                    _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateKeys.Request_CompensationDay_Manager, employee.LevelCode.GetValueOrDefault(), null));
                    break;
                case 2:
                    emailTemplate =
                    _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateKeys.Request_CompensationDay_HRUser, employee.LevelCode.GetValueOrDefault(), null));
                    break;
                default:
                    break;
            }

            // receiverUser is passed as null by every caller here, so the receiver name fields
            // render as empty strings.
            CompensationRequestDayFields fields = GetTemplateFields(compensationRequest, signatoryEmployee, receiverUser, employee);
            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            // The subject is extended only when the template asks for it. The requester's Arabic
            // or English name is added after a space, and any other code adds only the space.
            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                string subject = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.ArabicName:
                        subject = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishName:
                        subject = employee.English_Name;
                        break;
                    default:
                        break;
                }
                emailTemplate.Subject = emailTemplate.Subject + " " + subject;
            }

            return emailTemplate;
        }

        /// <summary>
        /// Get All Requests Final Signatures By User To Follow Up
        /// </summary>
        /// <param Name="searchDto"></param>
        /// <returns></returns>
        public PagingResult<CompensationRequestFinalDayRestSignatureDto> GetRequestFinalSignaturesByUser(
            RequestSearchDto searchDto)
        {
            var searchModel = _mapper.Map<RequestSearchModel>(searchDto);
            var compensationRequestFinalDayRestSignatures =
                _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.GetCompensationRequestFinalSignaturesByUser(
                    searchModel);

            if (compensationRequestFinalDayRestSignatures.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            return _mapper.Map<PagingResult<CompensationRequestFinalDayRestSignatureDto>>(
                compensationRequestFinalDayRestSignatures);
        }

        /// <summary>
        /// Get Compensation Request Final Signature By ID
        /// </summary>
        /// <param Name="compensationRequestSignatureId"></param>
        /// <returns></returns>
        public CompensationRequestFinalDayRestSignatureDto GetFinalSignatureById(
              long compensationRequestSignatureId)
        {
            var compensationRequestFinalDayRestSignature =
                _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.GetFinalSignatureById(compensationRequestSignatureId);

            return _mapper.Map<CompensationRequestFinalDayRestSignatureDto>(compensationRequestFinalDayRestSignature);
        }

        /// <summary>
        /// Get Compensation Requests Final Signatures
        /// </summary>
        /// <param Name="id"></param>
        /// <returns></returns>
        public async Task<List<CompensationRequestFinalDayRestSignatureDto>> GetCompensationRequestsFinalSignatures(long id)
        {
            var compensationRequestFinalDayRestSignature =
                _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.GetCompensationRequestsFinalSignatures(id);

            // The setting is read once and converted to a boolean, so every signature in the list
            // uses the same image source.
            bool _isAzureWorked = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
            await compensationRequestFinalDayRestSignature.ForEachAsync(async x =>
            {
                x.UserCodeNavigation.UserImage = _isAzureWorked ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString()) : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());

            });
            if (compensationRequestFinalDayRestSignature == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }

            var dto = _mapper.Map<List<CompensationRequestFinalDayRestSignatureDto>>(compensationRequestFinalDayRestSignature);


            return dto;
        }

        /// <summary>
        /// Save Compensation Request Final Signatures
        /// </summary>
        /// <param Name="entity"></param>
        /// <param Name="lstMailAddresses"></param>
        public List<EmployeeDto> SaveCompensationRequestFinalSignatures(CompensationRequestForADayOfRest entity, out List<EmployeeDto> lstMailAddresses)
        {
            lstMailAddresses = new List<EmployeeDto>();
            int? requestEmployeeCode = entity.EmployeeCode;

            #region Track Related
            WfTrack track = _unitOfWork.TrackRepo.GetById(entity.FinalApprovalTrackCode.GetValueOrDefault());

            List<CompensationRequestFinalDayRestSignature> compensationRequestFinalDayRestSignatures = new List<CompensationRequestFinalDayRestSignature>();

            int skippedUserforStepNUmber = 0;

            // The lowest-numbered non-CEO step is the first signer. First() throws when the track
            // has no non-CEO step.
            var trackDetail = track.WfTrackDetails
                .Where(p => p.UserTypeId != (int)AppConstants.UserType.CEO).OrderBy(p => p.StepNumber).First();

            int? emptype1 = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, trackDetail.UserTypeId, trackDetail.UserId, "");
            EmployeeDto final = GetEmployeeByUserType(emptype1, trackDetail.UserTypeId, trackDetail.UserId);

            // The first step is never skipped, even if it is marked skippable. An unresolved first
            // signer always stops the build.
            if (final == null || final.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }
            // Delegation is checked at the request's creation date for the first signer's
            // employee. A delegate found with user id 0 is treated the same as a missing signer.
            EmployeeDto finalReplacement = MapFromEmpDelegation(_unitOfWork.EmployeeDelegationRepo.GetDelegatorUserId(entity.RecordAddDate, final.EmployeeCode, RequestType.CompensationDay,requestEmployeeCode));
            if (finalReplacement != null && finalReplacement.UserId == 0)
            {
                throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(trackDetail.UserTypeId)));
            }

            // The delegate, when present, takes the row and receives the mail in place of the
            // original signer.
            lstMailAddresses.Add(finalReplacement ?? final);
            var userId = finalReplacement?.UserId ?? final.UserId;

            // Only this row starts with CurrentTurn. Every row added in the loop below starts with
            // NextTurn.
            compensationRequestFinalDayRestSignatures.Add(new CompensationRequestFinalDayRestSignature
            {
                UserId = userId,
                StepNumber = trackDetail.StepNumber,
                Turn = (int)SignatureTurn.CurrentTurn,
                Approved = (byte)AppConstants.ExceptionRequestExceptionType.None,
                CompensationRequestForADayOfRestId = entity.CompensationRequestForADayOfRestId
            }
            );

            // Later non-CEO steps are visited in the collection's own order, without sorting. They
            // use the resolved employee directly, with no delegation lookup, and are not added to
            // the mail list.
            foreach (var tDet in track.WfTrackDetails.Where(p => p.StepNumber > trackDetail.StepNumber && p.UserTypeId != (int)AppConstants.UserType.CEO))
            {
                int? emptype = _unitOfWork.EmployeeRepo.GetEmployeeType(entity.EmployeeCode, tDet.UserTypeId, tDet.UserId, "");

                // An unresolved step on a non-skippable step throws. On a skippable step it adds
                // no row and increases the skip count applied to later step numbers.
                EmployeeDto stepEmployee = GetEmployeeByUserType(emptype, tDet.UserTypeId, tDet.UserId);
                // Implement Skip user
                if ((stepEmployee == null || stepEmployee.UserId == 0) && tDet.Skippable == false)
                {
                    throw new CustomException(string.Format(ValidationMessageRes.MsgEmployeeInTrackNotFound, GetUserTypeName(tDet.UserTypeId)));
                }
                else if (stepEmployee == null || stepEmployee.UserId == 0)
                {
                    /*if there is a question in the future about why we add this condition, 
                    these is the answer: 
                    we add skipped User to control and the stepNumber in this case
                                        why??
                    because in case of a request track got an ugly track detail without skiped users or  null , it make an problem
                    let's take an example:
                    suppossing we have 5 users in the request
                    let's call them User1,User2,User3,User4,User5,
                    now the non skipped user is the third user 
                    the ideal usage is like that:
                    the track Detail step number for the 5 users as arranged would be like these:
                    1,2,3,4,5

                    and according to stepNumber, when the request start
                    the third user will be the turn 1 , the others will be turn 2

                    so coming back to the problem:
                    if the track detail orderded like 
                    0,1,1,3,4

                    it's just will make a chaos in the signatures steps!!
                    the CT will be Count + 1 per skip
                    this is the key of this condition*/


                    if (tDet.Skippable == true)
                    {
                        skippedUserforStepNUmber++;
                    }


                }

                // Only a resolved employee with a real user id gets a signature row here.
                if (stepEmployee != null && stepEmployee.UserId != 0)
                {
                    {
                        // Skipped steps seen so far are subtracted from the step number. For
                        // example, with steps 1 to 5 where skippable step 3 is unresolved, steps 4
                        // and 5 are stored as 3 and 4.
                        compensationRequestFinalDayRestSignatures.Add(new CompensationRequestFinalDayRestSignature
                        {
                            UserId = stepEmployee.UserId,
                            StepNumber = tDet.StepNumber - skippedUserforStepNUmber,
                            Approved = (byte)AppConstants.ExceptionRequestExceptionType.None,
                            Turn = (int)SignatureTurn.NextTurn,
                            CompensationRequestForADayOfRestId = entity.CompensationRequestForADayOfRestId
                        });
                    }
                }

            }

            if (compensationRequestFinalDayRestSignatures.Any())
            {
                // All rows are saved through the request repository in a single call, and nothing
                // is committed here.
                _unitOfWork.CompensationDayOfRequestRepo.SaveRequestFinalSignatures(compensationRequestFinalDayRestSignatures);
            }

            return lstMailAddresses;
            #endregion

        }

        /// <summary>
        /// Prepares one pending signature for display. It attaches the request details, the worked
        /// hours and actual times, the four compensation values, the cost center and the cost
        /// center list.
        /// </summary>
        public CompensationRequestFinalDayRestSignatureDto GetFinalSigWithDetails(long finalSigId)
        {

            CompensationRequestFinalDayRestSignatureDto compensationRequestFinalDayRestSignatureDto =
                GetFinalSignatureById(finalSigId);

            long compensationRequestId = compensationRequestFinalDayRestSignatureDto.CompensationRequestForADayOfRestId;


            CompensationRequestForADayOfRestDto compensationRequestDto =
                _compensationDayOfRequestAppService.GetDetails(compensationRequestId);


            //Employee Workminutes from Attendance DB
            Employee employee = _unitOfWork.EmployeeRepo.GetById(compensationRequestDto.EmployeeCode);

            double workFromAttendance;

            double? compensationDayAfterFactor = 0;
            double? compensationBalanceAfterFactor = 0;
            double? compensationMoneyAfterFactor = 0;
            double? compensationOverTimeAfterFactor = 0;

            // The configured daily working hours are used in two places: as the full day for staff
            // outside the attendance machine, and as the threshold for day-type factors.
            int dailyWorkingHours = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFDailyWorkingHours)));

            // Staff outside the attendance machine are credited with a full configured day, and
            // their actual in and out times are left empty.
            if (employee.OutofattendanceMachine.GetValueOrDefault())
            {
                workFromAttendance = dailyWorkingHours;
                compensationRequestFinalDayRestSignatureDto.WorkFromAttandance = workFromAttendance;
                compensationRequestFinalDayRestSignatureDto.AcTimeIn = string.Empty;
                compensationRequestFinalDayRestSignatureDto.AcTimeOut = string.Empty;
            }
            else
            {
                // This configured value is passed to the work-minutes lookup for the request date,
                // which also returns the actual in and out times.
                int StartPeriodTransaction = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction)));

                workFromAttendance = _unitOfWork.EmployeeRepo
                    .GetEmployeeWorkMinutes(compensationRequestDto.EmployeeCode, compensationRequestDto.RequestDate, StartPeriodTransaction, out string timeInActual, out string timeOutActual);

                // The attendance repository returns minutes, so the value is divided by 60
                // (e.g. 450 minutes shows as 7.5 hours), and that hour value is what later
                // goes into the compensation calculation.
                workFromAttendance = workFromAttendance / 60;
                compensationRequestFinalDayRestSignatureDto.WorkFromAttandance = workFromAttendance;
                compensationRequestFinalDayRestSignatureDto.AcTimeIn = timeInActual;
                compensationRequestFinalDayRestSignatureDto.AcTimeOut = timeOutActual;
            }

            // Before any signature is done, the values are calculated fresh. After that, they are
            // copied from the signature the repository reports as done, so later signers see
            // earlier values and not a new calculation.
            bool anySignatureDone = _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.CheckHaveAnySignatureDone(compensationRequestId);

            if (!anySignatureDone)
            {
                // Only the day value is returned. The other three are updated through ref and stay
                // at 0 unless the Money branch sets them.
                compensationDayAfterFactor = CalcCompensationRequestFinal(compensationRequestDto,
                                                                          ref compensationBalanceAfterFactor,
                                                                          ref compensationMoneyAfterFactor,
                                                                          ref compensationOverTimeAfterFactor,
                                                                          dailyWorkingHours, workFromAttendance);
            }

            if (anySignatureDone)
            {
                long compensationRequestSignatureId =
                    _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.GetCodeSignatureDone(compensationRequestId);

                CompensationRequestFinalDayRestSignature compensationRequestSignature =
                    _unitOfWork.CompensationDayOfRequestFinalSignatureRepo.GetFinalSignatureById(
                        compensationRequestSignatureId);

                compensationDayAfterFactor = compensationRequestSignature.CompensationDayAfterFactor;
                compensationBalanceAfterFactor = compensationRequestSignature.CompensationBalanceAfterFactor;
                compensationMoneyAfterFactor = compensationRequestSignature.CompensationMoneyAfterFactor;
                compensationOverTimeAfterFactor = compensationRequestSignature.CompensationOverTimeAfterFactor;
            }

            compensationRequestFinalDayRestSignatureDto.CompensationDayAfterFactor = compensationDayAfterFactor;
            compensationRequestFinalDayRestSignatureDto.CompensationBalanceAfterFactor = compensationBalanceAfterFactor;
            compensationRequestFinalDayRestSignatureDto.CompensationMoneyAfterFactor = compensationMoneyAfterFactor;
            compensationRequestFinalDayRestSignatureDto.CompensationOverTimeAfterFactor = compensationOverTimeAfterFactor;
            compensationRequestFinalDayRestSignatureDto.CompensationRequestForAdayOfRest = compensationRequestDto;
            compensationRequestFinalDayRestSignatureDto.CostCenter = compensationRequestDto.CostCenter;
            compensationRequestFinalDayRestSignatureDto.OutofattendanceMachine = employee.OutofattendanceMachine.GetValueOrDefault();
            // The full cost center list is attached so the signer can choose one, and the
            // request's current cost center is preselected above.
            compensationRequestFinalDayRestSignatureDto.CostCenterListDto = _mapper.Map<List<CostCenterDto>>(_unitOfWork.WfCommenRepo.GetCostCenter());


            return compensationRequestFinalDayRestSignatureDto;
        }

        /// <summary>
        /// Returns the day value and sets the other values through ref. For non-Money allowances, a
        /// minute factor multiplies the hours (7.5 hours times factor 2 gives 15). A day factor
        /// gives Factor only for a full day (7.5 against 8 daily hours gives 0).
        /// </summary>
        private double? CalcCompensationRequestFinal(CompensationRequestForADayOfRestDto compensationRequestDto,
            ref double? compensationBalanceAfterFactor, ref double? compensationMoneyAfterFactor,
            ref double? compensationOverTimeAfterFactor, int dailyWorkingHours, double workFromAttendance)
        {
            double? compensationDayAfterFactor;

            if (compensationRequestDto.AllowanceType != (int)AppConstants.CompensationRequestDayAllowanceType.Money)
            {
                if (compensationRequestDto.FactorTypeCode == (int)AppConstants.CompensationRequestDayFactorTypes.NumberOfMinute)
                {
                    compensationDayAfterFactor = workFromAttendance * compensationRequestDto.Factor;
                }
                else
                {
                    compensationDayAfterFactor = workFromAttendance < dailyWorkingHours
                        ? 0
                        : compensationRequestDto.Factor;
                }
            }
            else
            {
                // Money allowances use the shift linked to the allowance type, which supplies the
                // reference working hours.
                var compensationAllowanceType = _unitOfWork.CompensationAllowanceTypeRepo.GetById(
                    compensationRequestDto.CompensationAllowanceTypeCode
                );
                var dayRestShift = _unitOfWork.WfCommenRepo.GetShiftsType(compensationAllowanceType.ShiftCode.GetValueOrDefault());

                // In this mode, attendance below the shift hours is raised to the shift hours. For
                // example, 6 hours on an 8-hour shift becomes 8.
                if (compensationAllowanceType.WorkingHourExchangeCode ==
                    (int)WorkingHourExchange.OthersortheAttendanceRecord)
                {
                    if (workFromAttendance < dayRestShift.WorkingHours)
                    {
                        workFromAttendance = dayRestShift.WorkingHours.GetValueOrDefault();
                    }
                }

                // In this mode, attendance below the shift hours becomes a share of the shift,
                // rounded to 2 decimals. For example, 6 hours on an 8-hour shift gives 0.75.
                if (compensationAllowanceType.WorkingHourExchangeCode ==
                    (int)WorkingHourExchange.ShiftHourstoExchange)
                {
                    if (workFromAttendance < dayRestShift.WorkingHours)
                    {
                        workFromAttendance = Math.Round(workFromAttendance / dayRestShift.WorkingHours.GetValueOrDefault(), 2);
                    }
                }

                // Balance and money are the adjusted hours multiplied by BalanceFactor and Factor.
                // For example, 0.75 with Factor 100 gives 75.
                compensationDayAfterFactor = workFromAttendance;
                compensationBalanceAfterFactor = workFromAttendance *
                                                 compensationRequestDto.BalanceFactor;
                compensationMoneyAfterFactor = workFromAttendance * compensationRequestDto.Factor;

                // In this mode, a partial day earns no balance, while the money value is kept.
                if (compensationAllowanceType.WorkingHourExchangeCode == (int)WorkingHourExchange.NoHourWillBeExchanged)
                {
                    if (workFromAttendance < dayRestShift.WorkingHours)
                    {
                        compensationBalanceAfterFactor = 0;
                    }
                }

                // Hours above the shift are capped: balance and money become the shift hours,
                // without any factor. For example, 10 hours on an 8-hour shift gives 8 each, plus
                // 2 overtime hours when the type deserves overtime. If WorkingHours is null, every
                // comparison with it is false and no adjustment applies.
                if (workFromAttendance > dayRestShift.WorkingHours)
                {
                    compensationBalanceAfterFactor = dayRestShift.WorkingHours;
                    compensationMoneyAfterFactor = dayRestShift.WorkingHours;
                    if (compensationAllowanceType.DeserveOverTime)
                    {
                        compensationOverTimeAfterFactor = workFromAttendance - dayRestShift.WorkingHours;
                    }
                }




            }

            return compensationDayAfterFactor;
        }



        /// <summary>
        /// Maps the approval value to the notification type. Approved and Rejected have their own
        /// types, and anything else gets the base request notification.
        /// </summary>
        private static int GetNotificationTemplateForRequest(byte Approved)
        {
            if ((int)AppConstants.RequestStatus.Approved == Approved)
            {
                return ((int)AppConstants.WfNotificationType.CompensationDayFinalUserApproveTheRequest);
            }
            else if ((int)AppConstants.RequestStatus.Rejected == Approved)
            {
                return ((int)AppConstants.WfNotificationType.CompensationDayFinalUserRejectTheRequest);
            }

            return ((int)AppConstants.WfNotificationType.BaseRequestNotification);
        }

        /// <summary>
        /// Adds the rendered mobile template to the notification before it is sent.
        /// </summary>
        private void SendFirebaseNotification(CompensationRequestForADayOfRestDto requestDto,
            FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate =
                this.GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            //Send FirebaseNotification
            SendFirebaseNotificationSig(firebaseNotification);
        }

        /// <summary>
        /// The signatory is resolved from the current user as a Final-type user. The template is
        /// chosen by notification type and request type, and its English and Arabic bodies are both
        /// rendered with the same fields.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(
            CompensationRequestForADayOfRestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            int? empType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)AppConstants.UserType.Final, firebaseNotification.CurrentUserCode, "");
            EmployeeDto signatoryEmployee = GetEmployeeByUserType(empType, (int)AppConstants.UserType.Final, firebaseNotification.CurrentUserCode);

            EmployeeInfo employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            var notificationTemplateFromDb = _unitOfWork.WfCommenRepo
                .GetTemplateByNotificationTypeForRequest(
                    firebaseNotification.NotificationTemplateCode,
                    firebaseNotification.RequestType);
            var mobileNotification = _mapper.Map<MobileNotificationTemplateDto>
                (notificationTemplateFromDb);
            var fields = GetTemplateFields(requestDto, signatoryEmployee, null, employee);
            mobileNotification.Body = mobileNotification.Body.RazorParse(fields);
            mobileNotification.Arabic_Body = mobileNotification.Arabic_Body.RazorParse(fields);

            return mobileNotification;
        }

        /// <summary>
        /// A null signatory or receiver gives empty name strings. The request date is written as a
        /// four-digit year, month and day joined by hyphens.
        /// </summary>
        private static CompensationRequestDayFields GetTemplateFields(
            CompensationRequestForADayOfRestDto compensationRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, EmployeeInfo employee)
        {
            return new CompensationRequestDayFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = compensationRequest.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name
            };
        }
    }
}
