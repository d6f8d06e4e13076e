/*
 * Handles the final-signature step of overtime requests: listing and fetching signatures, building
 * the review screen for one signature, and saving a signer's decision. GetFinalSigWithDetails
 * gathers the request, the attendance-derived overtime window, the shift, and any vacation or
 * permission the request depends on, then proposes actual minutes. SaveOverTimeFinalSignature
 * validates the decision against the stored signature row and configured hour limits. It then
 * saves the signature and cost center, commits, and sends mail and a Firebase notification inside
 * one transaction scope. Mail and notification bodies are filled by rendering templates with the
 * same OverTimeRequestFields data.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.BasicData;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.AdministrativeRequests.Resource;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.Resource;
using DALTATO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    /// <summary>
    /// Inherits shared workflow helpers (employee lookup, image loading, mail and Firebase sending)
    /// from WFCommonRequestFunctions and implements the overtime final-signature service contract.
    /// </summary>
    public class OverTimeRequestFinalSignaturesAppService : WFCommonRequestFunctions, IOverTimeRequestFinalSignaturesAppService, ILogData, ISendMailData
    {
        /// <summary>
        /// Also handed to the base class; used here for entity/DTO mapping in both directions.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Same unit of work the base class receives, so repository calls and Commit here share one
        /// context.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public OverTimeRequestFinalSignaturesAppService(IUnitOfWork unitOfWork, IMapper mapper)
            : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Maps the search DTO to the data-layer search model, runs the paged query, and throws
        /// NotExistException when the result's Count is zero instead of returning an empty page.
        /// </summary>
        public DALTATO.ExtensionMethods.Paging.PagingResult<OverTimeRequestFinalSignatureDto> GetOverTimeRequestFinalSignaturesByUser(RequestSearchDto searchDto)
        {
            DAL.Workflow.Models.RequestSearchModel requestSearchModel = _mapper.Map<DAL.Workflow.Models.RequestSearchModel>(searchDto);
            DALTATO.ExtensionMethods.Paging.PagingResult<OverTimeRequestFinalSignature> result = _unitOfWork.OverTimeRequestFinalSignatureRepo.GetOverTimeRequestFinalSignaturesByUser(requestSearchModel);
            if (result.Count <= 0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            return _mapper.Map<DALTATO.ExtensionMethods.Paging.PagingResult<OverTimeRequestFinalSignatureDto>>(result);
        }

        /// <summary>
        /// Throws NotExistException when no row matches the id; validateSaveSignature depends on
        /// this throw when a signature id is unknown.
        /// </summary>
        public OverTimeRequestFinalSignatureDto GetFinalSignatureById(long overTimeRequestFinalSignatureCode)
        {
            OverTimeRequestFinalSignature finalSignature = _unitOfWork.OverTimeRequestFinalSignatureRepo.GetFinalSignatureById(overTimeRequestFinalSignatureCode);
            if (finalSignature == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            return _mapper.Map<OverTimeRequestFinalSignatureDto>(finalSignature);
        }
        
        /// <summary>
        /// Loads every final signature for the given id and sets each signer's user image from the
        /// signer's employee code. The WFWorkedAzure config flag chooses between the Azure and the
        /// non-Azure image source.
        /// </summary>
        public async Task<List<OverTimeRequestFinalSignatureDto>> GetOverTimeRequestsFinalSignatures(long id)
        {
            var result = _unitOfWork.OverTimeRequestFinalSignatureRepo.GetOverTimeRequestsFinalSignatures(id);
            object configValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            bool _isAzureWorked = Convert.ToBoolean(configValue);
            await result.ForEachAsync(async x =>
            {
                x.UserCodeNavigation.UserImage = _isAzureWorked == true ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString()) : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());
            });

            if (result == null)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            return _mapper.Map<List<OverTimeRequestFinalSignatureDto>>(result);
        }

        /// <summary>
        /// Builds the review data for one final signature. It loads the request, takes the
        /// employee's attendance overtime window for the request date, splits minutes into morning
        /// and evening for type 11, and resolves the shift and the localized type name. It
        /// overrides the minutes when the request depends on something other than attendance.
        /// Finally it proposes actual minutes, reusing stored values once any signature on the
        /// request is done.
        /// </summary>
        public OverTimeFinalSigDetailsDto GetFinalSigWithDetails(long finalSigId)
        {
            OverTimeRequestFinalSignature finalSigSaved = _unitOfWork.OverTimeRequestFinalSignatureRepo.GetFinalSignatureById(finalSigId);
            long overTimeRequestId = finalSigSaved.OverTimeRequestId;
            OverTimeRequestDto overTimeRequest = _mapper.Map<OverTimeRequestDto>(_unitOfWork.OverTimeRequestRepo.GetDetails(overTimeRequestId));
            OverTimeFinalSigDetailsDto finalSigDetailsDto = new OverTimeFinalSigDetailsDto
            {
                OverTimeRequest = overTimeRequest,
                OverTimeDependOnName = GetOvertimeDependOnType(overTimeRequest.DependOn),
            };

            // WFStartPeriodTransaction is converted to int and passed to both attendance queries
            // below.
            object configValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFStartPeriodTransaction));
            double attendanceOverMinutesEvening = 0;
            double attendanceOverMinutesMorning = 0;
            double overMinutesEvening = 0;
            double overMinutesMorning = 0;
            int ShiftCode = 0;
            string overTimeTo = string.Empty;
            string overTimeFrom = string.Empty;
            // Returns the attendance overtime start as a string and gives back the end time and
            // the employee's shift code through out parameters; these strings feed the
            // morning/evening split and the depend-on check.
            overTimeFrom = _unitOfWork.EmployeeRepo.GetEmployeeOverTimeMinutes(overTimeRequest.EmployeeId, overTimeRequest.RequestDate, Convert.ToInt32(configValue), out overTimeTo, out ShiftCode);
            

            // The morning/evening split runs only for overtime type code 11; for other types all
            // four split values stay 0.
            if (overTimeRequest.OvertimeTypeCode == 11)
            {
                CalcOverTimeMorningAndEvening(overTimeRequest, ref attendanceOverMinutesEvening, ref attendanceOverMinutesMorning, out overMinutesEvening,out overMinutesMorning, overTimeTo, overTimeFrom);
            }

            // Gives empty strings when ShiftCode is 0 or less, so shiftToTime may be empty when
            // passed to CheckOverTimeDependOn.
            GetShiftDetails(ShiftCode, out string ShiftName, out string shiftFromTime, out string shiftToTime);

            // Picks the English Name unless the current language is Arabic; GetById is called in
            // both branches with OvertimeTypeCode, or 0 when that code is null.
            finalSigDetailsDto.OvertimeTypeName =  DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage != Languages.Arabic ? _unitOfWork.OverTimeTypeRepo.GetById(overTimeRequest.OvertimeTypeCode.GetValueOrDefault()).Name : _unitOfWork.OverTimeTypeRepo.GetById(overTimeRequest.OvertimeTypeCode.GetValueOrDefault()).Arabic_Name;
            finalSigDetailsDto.ShiftName = ShiftName;
            finalSigDetailsDto.ShiftFromTime = shiftFromTime;
            finalSigDetailsDto.ShiftToTime = shiftToTime;
            finalSigDetailsDto.OverTimeFromAttandance = overTimeFrom;
            finalSigDetailsDto.OverTimeToAttandance = overTimeTo;
            finalSigDetailsDto.OverMinutesEvening = overMinutesEvening;
            finalSigDetailsDto.OverMinutesMorning = overMinutesMorning;
            finalSigDetailsDto.AttandanceOverMinutesEvening = attendanceOverMinutesEvening;
            finalSigDetailsDto.AttandanceOverMinutesMorning = attendanceOverMinutesMorning;
            // Attendance-based total overtime minutes for the request date; CheckOverTimeDependOn
            // may replace this value.
            double overMinutes = _unitOfWork.EmployeeRepo.GetEmployeeOverMinutes(overTimeRequest.EmployeeId, overTimeRequest.RequestDate, Convert.ToInt32(configValue));
            string msgOverTimeDependOn = null;
            string dependOnTimeFrom = string.Empty;
            string dependOnTimeTo = string.Empty;

            // Attendance-based requests keep the attendance minutes; any other DependOn value goes
            // through CheckOverTimeDependOn, which may overwrite the times, minutes and message.
            if (overTimeRequest.DependOn != (byte)OverTimeDependOn.DependOnAttendance)
            {
                CheckOverTimeDependOn(overTimeRequest, ref overTimeTo, ref overTimeFrom, ref overMinutes, ref msgOverTimeDependOn,
                    ref dependOnTimeFrom, ref dependOnTimeTo, shiftToTime);
            }

            finalSigDetailsDto.OverMinutes = overMinutes;
            finalSigDetailsDto.MsgOverTimeDependOn = msgOverTimeDependOn;
            finalSigDetailsDto.DependOnTimeFrom = dependOnTimeFrom;
            finalSigDetailsDto.DependOnTimeTo = dependOnTimeTo;
            // Proposed evening value is the smaller of the attendance and requested evening
            // minutes, e.g. attendance 40, requested 60 gives 40; the next line does the same for
            // morning.
            double? AttendanceOverMinutesMorningRider = attendanceOverMinutesEvening < overMinutesEvening ? attendanceOverMinutesEvening : overMinutesEvening;
            double? AttendanceOverMinutesEveningRider = attendanceOverMinutesMorning < overMinutesMorning ? attendanceOverMinutesMorning : overMinutesMorning;
            double? actualMinutes;
            // Once any signature on the request is done, the stored values on this signature row
            // are shown instead of recomputed ones, so earlier edits are kept.
            if (_unitOfWork.OverTimeRequestFinalSignatureRepo.CheckHaveAnySignatureDone(overTimeRequestId))
            {
                actualMinutes = finalSigSaved.ActualMinutes;
                AttendanceOverMinutesMorningRider = finalSigSaved.ActualMinutesEvening;
                AttendanceOverMinutesEveningRider = finalSigSaved.ActualMinutesMorning;
            }
            else
            {
                // No signature done yet: propose the smaller of attendance minutes and requested
                // minutes, e.g. attendance 150 and requested 120 gives 120.
                actualMinutes = (overMinutes < overTimeRequest.MinutesCount) ? overMinutes : overTimeRequest.MinutesCount;
            }
            
            // The ActualMinutesEvening/Morning properties receive the evening and morning values
            // chosen above, in the same pairing as the stored-value branch.
            OverTimeRequestFinalSignatureDto overTimeFinalSigDto = new OverTimeRequestFinalSignatureDto()
            {
                OverTimeRequestFinalSignatureId = finalSigId,
                OverTimeRequestId = overTimeRequestId,
                ActualMinutes = actualMinutes,
                ActualMinutesEvening = AttendanceOverMinutesMorningRider,
                ActualMinutesMorning = AttendanceOverMinutesEveningRider,
            };
            finalSigDetailsDto.OverTimeRequestFinalSignature = overTimeFinalSigDto;

            return finalSigDetailsDto;
        }

        /// <summary>
        /// Splits the requested window into morning (face time) and evening (waiting time) minutes,
        /// then does the same for the attendance window when both attendance times are present.
        /// When a request marked next day spans both days, the part after the evening type's
        /// FromTime is added to the morning span. When the span check holds on the current day, the
        /// morning span becomes the whole evening type window.
        /// </summary>
        private void CalcOverTimeMorningAndEvening(OverTimeRequestDto overTimeRequest, ref double attendanceOverMinutesEvening, ref double attendanceOverMinutesMorning, out double overMinutesEvening, out double overMinutesMorning, string overTimeTo, string overTimeFrom)
        {
            TimeSpan? waitingTime;
            // GetTimeMorning returns the morning span and gives the evening span through
            // waitingTime.
            TimeSpan? faceTime = _unitOfWork.OverTimeTypeRepo.GetTimeMorning(overTimeRequest.TimeFrom, overTimeRequest.TimeTo, out waitingTime);
            bool isRequestSpanCurrentAndNextDay = _unitOfWork.OverTimeTypeRepo.CheckFromAndToTimeMorning(overTimeRequest.TimeFrom, overTimeRequest.TimeTo);
            bool isAttendanceSpanCurrentAndNextDay = _unitOfWork.OverTimeTypeRepo.CheckFromAndToTimeEvening(overTimeRequest.TimeFrom, overTimeRequest.TimeTo, out bool isCurrentDay);
            // Overtime type with id 8 supplies the FromTime/ToTime bounds used in both span
            // adjustments below.
            DAL.Workflow.Entities.BasicData.OvertimeType eveningOverTimeType = _unitOfWork.OverTimeTypeRepo.GetById(8);
            if (overTimeRequest.IsNextDay && isRequestSpanCurrentAndNextDay)
            {
                var beforeTime = faceTime;
                var afterTime = (overTimeRequest.TimeTo - eveningOverTimeType.FromTime);
                faceTime = beforeTime + afterTime;
            }
            else if (isCurrentDay&& isAttendanceSpanCurrentAndNextDay)
            {
                var endTime = eveningOverTimeType.ToTime;
                var startTime = eveningOverTimeType.FromTime;
                faceTime = endTime - startTime;
            }
                // Null spans become 0 minutes; values are rounded to whole minutes, e.g. 1h 29m
                // 40s gives 90.
                overMinutesEvening = waitingTime != null ? Math.Round(((TimeSpan)waitingTime).TotalMinutes) : 0;
                overMinutesMorning = faceTime != null ? Math.Round(((TimeSpan)faceTime).TotalMinutes) : 0;
                // Attendance minutes are computed only when both attendance strings are non-empty;
                // otherwise the ref values keep what the caller passed (0 from
                // GetFinalSigWithDetails).
                if (!string.IsNullOrEmpty(overTimeFrom)&& !string.IsNullOrEmpty(overTimeTo))
                {
                    TimeSpan? attendanceWaitingTime;
                    // The attendance strings are parsed with TimeSpan.Parse, so they must be in a
                    // time format it accepts.
                    TimeSpan? attendanceFaceTime = _unitOfWork.OverTimeTypeRepo.GetTimeMorning(TimeSpan.Parse(overTimeFrom), TimeSpan.Parse(overTimeTo), out attendanceWaitingTime);
                isRequestSpanCurrentAndNextDay = _unitOfWork.OverTimeTypeRepo.CheckFromAndToTimeMorning(TimeSpan.Parse(overTimeFrom), TimeSpan.Parse(overTimeTo));
                isAttendanceSpanCurrentAndNextDay = _unitOfWork.OverTimeTypeRepo.CheckFromAndToTimeEvening(TimeSpan.Parse(overTimeFrom), TimeSpan.Parse(overTimeTo), out isCurrentDay);
                // The day-span flags are recomputed for the attendance window, but IsNextDay still
                // comes from the request.
                if (overTimeRequest.IsNextDay && isRequestSpanCurrentAndNextDay)
                {
                    var beforeTime = attendanceFaceTime;
                    var afterTime = (TimeSpan.Parse(overTimeTo) - eveningOverTimeType.FromTime);
                    attendanceFaceTime = beforeTime + afterTime;
                }
                else if (isCurrentDay && isAttendanceSpanCurrentAndNextDay)
                {
                    var endTime = eveningOverTimeType.ToTime;
                    var startTime = eveningOverTimeType.FromTime;
                    attendanceFaceTime = endTime - startTime;
                }
                attendanceOverMinutesEvening = Math.Round(attendanceWaitingTime.GetValueOrDefault().TotalMinutes);
                attendanceOverMinutesMorning = Math.Round(attendanceFaceTime.GetValueOrDefault().TotalMinutes);
            }
        }
        
        /// <summary>
        /// Replaces the attendance-based window with one taken from a vacation-by-time or a mission
        /// permission, as DependOn selects. If the needed record is missing, only the message is
        /// set and the other ref values keep their earlier contents. Any other DependOn value
        /// changes nothing.
        /// </summary>
        private void CheckOverTimeDependOn(OverTimeRequestDto overTimeRequest, ref string overTimeTo, ref string overTimeFrom, ref double overMinutes,
            ref string msgOverTimeDependOn, ref string dependOnTimeFrom, ref string dependOnTimeTo, string shiftToTimeStr)
        {
            if (overTimeRequest.DependOn == (byte)OverTimeDependOn.DependOnVacationTime)
            {
                // Looks for a time-based vacation between RequestDate and RequestDateTo, using the
                // default date when RequestDateTo is null.
                var vacationRequest = _unitOfWork.CombinedVacationRequestRepo.CheckIfEmpHaveVacationByTime(overTimeRequest.EmployeeId,
                    overTimeRequest.RequestDate, overTimeRequest.RequestDateTo.GetValueOrDefault());
                if (vacationRequest == null)
                {
                    msgOverTimeDependOn = OverTimeRequestRes.MsgEmpDontHaveVacationByTime;
                    return;
                }
                overTimeFrom = vacationRequest.TimeFrom.ToString();
                overTimeTo = vacationRequest.TimeTo.ToString();
                // Minutes are the vacation's length, e.g. 13:00 to 15:30 gives 150; a null time
                // counts as 00:00.
                overMinutes = vacationRequest.TimeTo.GetValueOrDefault().TotalMinutes - vacationRequest.TimeFrom.GetValueOrDefault().TotalMinutes;
            }
            else if (overTimeRequest.DependOn == (byte)OverTimeDependOn.DependOnMissionPermission)
            {
                var PermissionReques = _unitOfWork.PermissionRequestRepo.checkIfEmpHavePermissionsRequest(overTimeRequest.EmployeeId, overTimeRequest.RequestDate);
                if (PermissionReques == null)
                {
                    msgOverTimeDependOn = OverTimeRequestRes.MsgEmpDontHavePermissionsRequest;
                    return;
                }
                // The full permission span is reported separately, and the overtime window is
                // reset before deciding how much of the permission counts.
                dependOnTimeFrom = PermissionReques.TimeFrom.ToString();
                dependOnTimeTo = PermissionReques.TimeTo.ToString();
                overTimeFrom = string.Empty;
                overTimeTo = string.Empty;
                overMinutes = 0;

                TimeSpan shiftToTime = new TimeSpan();
                // Permission that straddles the shift end counts only from the shift end, e.g.
                // shift ends 16:00, permission 14:00–18:00 gives 120 minutes.
                if (!string.IsNullOrEmpty(shiftToTimeStr)
                    && TimeSpan.TryParse(shiftToTimeStr, out shiftToTime)
                    && shiftToTime > PermissionReques.TimeFrom
                    && shiftToTime < PermissionReques.TimeTo)
                {
                    overTimeFrom = shiftToTime.ToString();
                    overTimeTo = PermissionReques.TimeTo.ToString();
                    overMinutes = PermissionReques.TimeTo.TotalMinutes - shiftToTime.TotalMinutes;
                }
                else if (PermissionReques.TimeFrom >= shiftToTime)
                {
                    overTimeFrom = PermissionReques.TimeFrom.ToString();
                    overTimeTo = PermissionReques.TimeTo.ToString();
                    overMinutes = PermissionReques.TimeTo.TotalMinutes - PermissionReques.TimeFrom.TotalMinutes;
                }
            }
        }

        /// <summary>
        /// Outputs are preset to empty strings so callers always get non-null values, even when
        /// ShiftCode is 0 or less and no lookup runs.
        /// </summary>
        private void GetShiftDetails(int ShiftCode, out string ShiftName,out string shiftFromTime, out string shiftToTime)
        {
            ShiftName = string.Empty;
            shiftFromTime = string.Empty;
            shiftToTime = string.Empty;

            if (ShiftCode > 0)
            {
                var shiftTypeEntity = _unitOfWork.WfCommenRepo.GetShiftsType(ShiftCode);
                ShiftName = DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? shiftTypeEntity.Arabic_Name : shiftTypeEntity.Name;
                shiftFromTime = shiftTypeEntity.ShiftTimeFrom;
                shiftToTime = shiftTypeEntity.ShiftTimeTo;
            }
        }
        
        /// <summary>
        /// Returns the localized name of the depend-on lookup entry whose code matches.
        /// </summary>
        public string GetOvertimeDependOnType(int lookupCode)
        {
            var lookup = LookupResources.GetOvertimeDependOnType().Where(p => p.LookupCode == lookupCode).FirstOrDefault();
            return lookup.LookupName;
        }

        
        /// <summary>
        /// Validates the decision, stamps time, Hijri date and Turn 1, then saves within a
        /// TransactionScope with async flow enabled. It updates the request's cost center and
        /// effect, commits, sends mail and a Firebase notification, and returns the next signer's
        /// user id.
        /// </summary>
        public int SaveOverTimeFinalSignature(OverTimeRequestFinalSignatureDto dto)
        {
            validateSaveSignature(dto);
            // 24-hour time of the signature date, e.g. 14:05:09; a null date gives 00:00:00.
            dto.SignatureTime = dto.SignatureDate.GetValueOrDefault().ToString("HH:mm:ss");
            dto.SignatureDateHijri = DateUtilities.ConvertDateToHijri(dto.SignatureDate.GetValueOrDefault(), 0);
            dto.Turn = 1;
             
            var NextUserId = 0;
            using (var transactionScope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeAsyncFlowOption.Enabled))
            {
                OverTimeRequestFinalSignature entity = _mapper.Map<OverTimeRequestFinalSignature>(dto);
                // The repository returns the next signer's user id; it is used for mail,
                // notification status and as the return value.
                NextUserId = _unitOfWork.OverTimeRequestFinalSignatureRepo.SaveOverTimeFinalSignatures(entity);
                _unitOfWork.OverTimeRequestFinalSignatureRepo.UpdateCostCenterInRequest(dto.OverTimeRequestId, dto.CostCenter,dto.OvertimeEffectCode);

                // Commit runs before the mail and notification steps, which reload the request
                // through the unit of work.
                _unitOfWork.Commit();
                
                var overTimeRequestEntity = _unitOfWork.OverTimeRequestRepo.GetById(dto.OverTimeRequestId);
                var requestDto = _mapper.Map<OverTimeRequestDto>(overTimeRequestEntity);
                SendMail(dto, NextUserId, requestDto);
                
                var firebaseNotification = new FirebaseNotificationCommenDto()
                {
                    RequestType = (int)RequestType.Overtime,
                    NextUserId = NextUserId,                    
                    AddBy = overTimeRequestEntity.RecordAddBy,
                    EmployeeCode = overTimeRequestEntity.EmployeeId,
                    RequestDate = overTimeRequestEntity.RequestDate,
                    CurrentUserCode = dto.UserId,
                    NotificationTemplateCode=GetNotificationTemplateForRequest(dto.Approved),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = dto.OverTimeRequestId,
                        SignatureId = _unitOfWork.OverTimeRequestFinalSignatureRepo.GetAll(dto.OverTimeRequestId).Where(p => p.UserId == NextUserId && p.Turn == 0).Select(p => p.OverTimeRequestFinalSignatureId).FirstOrDefault(),
                        RequestStatus = NextUserId > 0 ? (byte)Approved.pending : dto.Approved,
                        RequestType = (int)RequestType.Overtime
                    }
                };                
                SendFirebaseNotification(requestDto, firebaseNotification);
                // Complete is called only after mail and notification; if anything before it
                // throws, disposing the scope without Complete rolls back work enlisted in it.
                transactionScope.Complete();
                
            }           
            return NextUserId;
        }
        /// <summary>
        /// Confirmation maps to SignConfirmation and Refuse to SignRefuse; any other decision value
        /// falls through to SignInverse.
        /// </summary>
        private int GetNotificationTemplateForRequest(byte Approved)
        {
            if ((int)RequestSignatures.Confirmation== (int)Approved)
                return (int)DAL.Workflow.NotificationTemplate.SignConfirmation;
            else if ((int)RequestSignatures.Refuse == (int)Approved)
                return (int)DAL.Workflow.NotificationTemplate.SignRefuse;
            return (int)DAL.Workflow.NotificationTemplate.SignInverse;
        }
        /// <summary>
        /// Rejects a decision before saving. A refusal without comment fails only when the overtime
        /// request type makes that comment mandatory, and an inverse without comment always fails.
        /// The stored signature must exist, be pending, and belong to the submitting user.
        /// Non-refusals must also meet the configured hour limits.
        /// </summary>
        private void validateSaveSignature(OverTimeRequestFinalSignatureDto dto)
        {            
            if ((int)RequestSignatures.Refuse == dto.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory((int)RequestType.Overtime))
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            else if ((int)RequestSignatures.Inverse == dto.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            }
            
            // GetFinalSignatureById throws NotExistException when the id is missing or null
            // (looked up as 0).
            OverTimeRequestFinalSignatureDto overTimeFinalSigDto = GetFinalSignatureById(dto.OverTimeRequestFinalSignatureId.GetValueOrDefault());
            if ((int)OverTimeSignatureSteps.Closed == overTimeFinalSigDto.Turn)
            {
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);
            }
            else if ((int)OverTimeSignatureSteps.NotPending == overTimeFinalSigDto.Turn)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);
            }
            if (overTimeFinalSigDto.UserId != dto.UserId)
            {
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
            }

            //Validate Number Of Hours                    
            int MinHours = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMinOverTimeHoursCount)));
            double MaxHours = Convert.ToDouble(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFMaxOverTimeHoursCount)));
            double OverTimeNumberShiftHours = Convert.ToDouble(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFOverTimeNumberShiftHours)));                       
            // ActualMinutes wins when set; otherwise morning plus evening, but only if both are
            // set, e.g. 60 and 45 give 105. If either is missing the total is null and counts as 0
            // hours below.
            double? actualMinutes = dto.ActualMinutes != null ? dto.ActualMinutes : ((dto.ActualMinutesMorning!=null&&dto.ActualMinutesEvening!=null)?dto.ActualMinutesMorning + dto.ActualMinutesEvening : null);
            // Minutes to hours rounded to two decimals, e.g. 135 gives 2.25.
            double ActualHoursCount = Math.Round(actualMinutes.GetValueOrDefault() / 60, 2);
            bool IsPlacementOvertimeFinalHoursToShifthours = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFPlacementOvertimeFinalHoursToShifthours)));
            // Refusals skip every hour check, so a refused signature may carry any minutes.
            if ((int)RequestSignatures.Refuse != dto.Approved)
            {
                // MinHours is an integer, so with MinHours 2, 1.99 hours is rejected and 2.00
                // passes; the maximum check is strict too, so exactly MaxHours passes.
                if (ActualHoursCount < MinHours)
                {
                    throw new CustomException(OverTimeRequestRes.MsgActualMinuteValidation);
                }
                else if (ActualHoursCount > MaxHours)
                {
                    throw new CustomException(string.Format(OverTimeRequestRes.OverTimeRequired, MaxHours));
                }

                // Paid and TiredTime effects must also reach WFOverTimeNumberShiftHours, e.g. 8
                // configured rejects 7.5 hours.
                if (dto.OvertimeEffectCode == (int)OverTimeEffect.Paid || dto.OvertimeEffectCode == (int)OverTimeEffect.TiredTime)
                {
                    if (ActualHoursCount < OverTimeNumberShiftHours)
                    {
                        throw new CustomException(string.Format(OverTimeRequestRes.OvertimeHoursShouldBeMoreThanOrEqualOverTimeShiftHours, OverTimeNumberShiftHours));
                    }
                }
            }
        }

        /// <summary>
        /// Sends nothing unless SendMailData.IsSendMail is set. It resolves the signer's employee
        /// record, builds the main template by passing the decision as the template selector, and
        /// adds a second template for the next signer only when userCode is above 0.
        /// </summary>
        private void SendMail(OverTimeRequestFinalSignatureDto dto, int userCode, OverTimeRequestDto requestDto)
        {
            if (SendMailData.IsSendMail)
            {
                var empType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, dto.UserId);
                var employee = base.GetEmployeeByUserType(empType, (int)UserTypes.SpecificUser, dto.UserId);
                SignatureMailDto signatureMailDto = new SignatureMailDto()
                {
                    EmployeeId = requestDto.EmployeeId,
                    RequestCreatedBy = requestDto.RecordAddBy,
                    NextUserTrackCode = userCode,
                    UserId = dto.UserId,
                    RequestId = requestDto.OverTimeRequestId.GetValueOrDefault(),
                    RequestTypeId = (int)RequestType.Overtime,
                    TrackCode = requestDto.TrackCode,
                    Approved = dto.Approved,
                    DepartmentApproval = requestDto.FinalApproval,
                    emailTemplate = GetEmailTemplateForRequest(requestDto, dto.Approved, employee, null),
                    sendingEmailTemplate = userCode > 0 ? GetEmailTemplateForRequest(requestDto, (int)EmailInfoFor.Employee, employee, null) : null
                };
                base.SendSignaturedMail(signatureMailDto);
            }
        }

        /// <summary>
        /// Chooses a template code from emptype and loads it for the request employee's level,
        /// using level 0 when none is set. It renders the body with the request fields and may
        /// append the employee's name to the subject. Employee and Supervisor share one template; a
        /// value matching no case leaves the new empty DTO.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRequest(OverTimeRequestDto overTimeRequest, Byte emptype, EmployeeDto signatoryEmployee, EmployeeDto receiverUser)
        {
            var employee = _unitOfWork.EmployeeRepo.GetEmployeeInfo(overTimeRequest.EmployeeId, DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateDto emailTemplateDto = new EmailTemplateDto();
            switch (emptype)
            {
                case (int)EmailInfoFor.Employee:
                case (int)EmailInfoFor.Supervisor:
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.SignOvertimeEmployee, (byte?)employee.LevelCode.GetValueOrDefault()));
                    break;
                case (int)EmailInfoFor.Sender:
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.SignOvertimeRequest, (byte?)employee.LevelCode.GetValueOrDefault()));
                    break;
                case (int)EmailInfoFor.Receiver:
                    emailTemplateDto = _mapper.Map<EmailTemplateDto>(_unitOfWork.WfCommenRepo.GetEmailTemplate((int)EmailTemplateCodes.SignOvertimeRequestDM, (byte?)employee.LevelCode.GetValueOrDefault()));
                    break;
            }

            var data = GetTemplateFields(overTimeRequest, signatoryEmployee, receiverUser, employee);
            // The body is a Razor template rendered against the OverTimeRequestFields built above.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(data);

            // An append code adds a space plus the Arabic or English employee name; any other code
            // leaves SubjectAppend empty, so only a space is added.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                string SubjectAppend = string.Empty;
                switch (emailTemplateDto.SubjectAppendCode.Value)
                {
                    case (int)SubjectAppendItems.EmployeeName:
                        SubjectAppend = employee.Arabic_Name;
                        break;
                    case (int)SubjectAppendItems.EmployeeNameEn:
                        SubjectAppend = employee.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + SubjectAppend;
            }
            return emailTemplateDto;
        }

        /// <summary>
        /// The mobile template must be set before SendFirebaseNotificationSig, which sends the
        /// notification object as given.
        /// </summary>
        private void SendFirebaseNotification(OverTimeRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.MobileNotificationTemplate = GetNotificationTemplateForRequest(requestDto, firebaseNotification);
            SendFirebaseNotificationSig(firebaseNotification);
        }

        /// <summary>
        /// Uses the current signer as the signatory and the request employee for the other fields.
        /// It loads the template by notification code and request type, then renders both the
        /// English and Arabic bodies with the same data.
        /// </summary>
        private MobileNotificationTemplateDto GetNotificationTemplateForRequest(OverTimeRequestDto requestDto, FirebaseNotificationCommenDto firebaseNotification)
        {
            var empType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var employee = base.GetEmployeeByUserType(empType, (int)UserTypes.SpecificUser, firebaseNotification.CurrentUserCode);
            var employeeEntity = _unitOfWork.EmployeeRepo.GetEmployeeInfo(requestDto.EmployeeId, DAL.Workflow.ApplicationContext.AppConfiguration.CurrentLanguage);
            var entity = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var response = _mapper.Map<MobileNotificationTemplateDto>(entity);
            var data = GetTemplateFields(requestDto, employee, null, employeeEntity);            
            response.Body = response.Body.RazorParse(data);
            response.Arabic_Body = response.Arabic_Body.RazorParse(data);

            return response;
        }
        /// <summary>
        /// Flattens request and employee data into the Razor model. Null signatory or receiver give
        /// empty names, and the request date is formatted as yyyy-MM-dd, e.g. 2024-03-07.
        /// </summary>
        private static OverTimeRequestFields GetTemplateFields(OverTimeRequestDto overTimeRequest, EmployeeDto signatoryEmployee, EmployeeDto receiverUser, DAL.Workflow.Models.EmployeeInfo employee)
        {
            return new OverTimeRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = overTimeRequest.RequestDate.ToString("yyyy-MM-dd"),
                TotalMinutes = overTimeRequest.MinutesCount,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUser == null ? string.Empty : receiverUser.Arabic_Name,
                ReceiverUserNameEn = receiverUser == null ? string.Empty : receiverUser.English_Name,
            };
        }
    }

}
