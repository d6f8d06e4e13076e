/*
 * Gathers, as string constants, the keys of the ConfigParameter table and the SQL text that reads
 * one of them. A caller formats the query with one of these constants and runs it to get that
 * key's ConfigValue. Most keys start with WF, WF-like or Vac prefixes and cover workflow,
 * overtime, penalty, vacation, permission, loan and promotion settings, while a few have no
 * prefix.
 */
namespace DAL.Workflow
{
    /// <summary>
    /// Keys of the ConfigParameter table; each key's value is its own name.
    /// </summary>
    public static class ConfigParametersKeys
    {
        /// <summary>
        /// Format with a key to read that key's ConfigValue.
        /// </summary>
        public const string QueryGetConfigParameterValueByKey = "SELECT ConfigValue FROM ConfigParameter WHERE ConfigKey = '{0}'";
        /// <summary>
        /// The query places {0} inside single quotes, so formatting it with this key yields SELECT
        /// ConfigValue FROM ConfigParameter WHERE ConfigKey = 'WFWorkedAzure', with the key as a
        /// SQL string literal.
        /// </summary>
        public const string WFWorkedAzure = "WFWorkedAzure";
        /// <summary>
        /// The query compares ConfigKey with the value, not the constant's name, so renaming a
        /// constant leaves lookups unchanged while editing its text changes which row is read.
        /// </summary>
        public const string WFAllowDoMultiSignatureForSameRequest = "WFAllowDoMultiSignatureForSameRequest";
        public const string WFAllUserMustApprove = "WFAllUserMustApprove";
        public const string WFCanEditTravelDirection = "WFCanEditTravelDirection";
        /// <summary>
        /// These are const strings, so code built in other assemblies keeps the value it was
        /// compiled with until it is rebuilt.
        /// </summary>
        public const string WFMustRequestBeforeDays = "WFMustRequestBeforeDays";
        public const string WFDeleteSignatureAndAddInRequestModified = "WFDeleteSignatureAndAddInRequestModified";
        public const string WFMinAirTicketOffersCount = "WFMinAirTicketOffersCount";
        public const string AlternateReceiveEmail = "AlternateReceiveEmail";
        /// <summary>
        /// From here through WFOverTimeFinalRequired the keys name overtime settings, several of
        /// them hour counts and limits; the query returns the stored value as it is, and each
        /// caller reads it in its own way.
        /// </summary>
        public const string WFDisplayOverTimeRequestToDate = "WFDisplayOverTimeRequestToDate";
        public const string WFStartPeriodTransaction = "WFStartPeriodTransaction";
        public const string WFIsOvertimeRequestNeedSectionApproval = "WFIsOvertimeRequestNeedSectionApproval";
        public const string WFMonthelyWorkingDays = "WFMonthelyWorkingDays";
        public const string WFDailyWorkingHours = "WFDailyWorkingHours";
        public const string WFMethodOFCalculateOvertime = "WFMethodOFCalculateOvertime";
        public const string WFOverTimeCountPerDay = "WFOverTimeCountPerDay";
        public const string WFChangeOvertimeTrack = "WFChangeOvertimeTrack";
        public const string WFOverTimeHoursCountForChangeTrack = "WFOverTimeHoursCountForChangeTrack";
        public const string WFMinOverTimeHoursCount = "WFMinOverTimeHoursCount";
        public const string WFMaxOverTimeHoursCount = "WFMaxOverTimeHoursCount";
        public const string WFOverTimeNumberShiftHours = "WFOverTimeNumberShiftHours";
        public const string WFPlacementOvertimeFinalHoursToShifthours = "WFPlacementOvertimeFinalHoursToShifthours";
        public const string WFOverTimeFinalRequired = "WFOverTimeFinalRequired";
        /// <summary>
        /// The two penalty keys sit between the overtime and resignation keys;
        /// WFCalculatePenalitesCountForCategory appears further down with the loan and promotion
        /// keys.
        /// </summary>
        public const string WFPenaltyRepeatDuration = "WFPenaltyRepeatDuration";
        public const string WFMaximumPenaltiesPerMonth = "WFMaximumPenaltiesPerMonth";
        public const string WFAddDisclaimerRequestAfterResignationApproval = "WFAddDisclaimerRequestAfterResignationApproval";
        public const string WFAttachmentMandatory = "WFAttachmentMandatory";
        public const string AcademicScholarshipReqIsApplyDuplicate = "AcademicScholarshipReqIsApplyDuplicate";
        /// <summary>
        /// From WFCheckDayOffDependOn through WFShowEstimatedBalance the keys concern vacation,
        /// disclaimer, air ticket and advance settings, mixing WF, Wf and Vac prefixes, so a prefix
        /// alone does not tell the group.
        /// </summary>
        public const string WFCheckDayOffDependOn = "WFCheckDayOffDependOn";
        public const string WFReplacementApprove = "WFReplacementApprove";
        public const string WFVacationReplacementEmployeeRequired = "WFVacationReplacementEmployeeRequired";
        public const string VacCheckEmpHaveFingerprint = "VacCheckEmpHaveFingerprint";
        public const string WFWorkByVacationTracks = "WFWorkByVacationTracks";
        public const string WFAllowMultipleVacationRequest = "WFAllowMultipleVacationRequest";
        public const string VacCheckCalculationWays = "VacCheckCalculationWays";
        public const string VacBalanceCalcPeriod = "VacBalanceCalcPeriod";
        public const string VacOverlappingVacation = "VacOverlappingVacation";
        public const string WFDayoffVacationCode = "WFDayoffVacationCode";
        public const string WFHolidayVacationCode = "WFHolidayVacationCode";
        public const string WFAddSplitDayOffAndHoliday = "WFAddSplitDayOffAndHoliday";
        public const string WFVacationBalanceSource = "WFVacationBalanceSource";
        public const string WFMonthOfEndYear = "WFMonthOfEndYear";
        public const string WFDiscountDayOffAndHolidayFromAnuual = "WFDiscountDayOffAndHolidayFromAnuual";
        public const string VacVacationAboveBalance = "VacVacationAboveBalance";
        public const string VacAboveAnnualBalanceDaysCount = "VacAboveAnnualBalanceDaysCount";
        public const string VacAboveDayoffBalanceDaysCount = "VacAboveDayoffBalanceDaysCount";
        public const string VacAboveHolidayBalanceDaysCount = "VacAboveHolidayBalanceDaysCount";
        public const string WfDisplayVacationsBalanceDependsOnStartEndPeriod = "WfDisplayVacationsBalanceDependsOnStartEndPeriod";
        public const string VacIgnorePlacementVacationBalance = "VacIgnorePlacementVacationBalance";
        public const string VacDayoffBalanceCalcPeriod = "VacDayoffBalanceCalcPeriod";
        public const string VacHolidayBalanceCalcPeriod = "VacHolidayBalanceCalcPeriod";
        public const string VacOtherBalanceCalcPeriod = "VacOtherBalanceCalcPeriod";
        public const string WFShowAnnualBalance = "WFShowAnnualBalance";
        public const string WFShowDayoffBalance = "WFShowDayoffBalance";
        public const string WFShowHolidayBalance = "WFShowHolidayBalance";
        public const string WFVacationMissionNumber = "WFVacationMissionNumber";
        public const string WFHaveDisclaimer = "WFHaveDisclaimer";
        public const string WfVacMaxDaysDisclaimerDate = "WfVacMaxDaysDisclaimerDate";
        public const string WfVacMinDaysDisclaimerDate = "WfVacMinDaysDisclaimerDate";
        public const string WFVacShowOtherBalance = "WFVacShowOtherBalance";
        public const string WFAirTicketRequired = "WFAirTicketRequired";
        public const string WFSalaryAdvanceRequired = "WFSalaryAdvanceRequired";
        public const string WFShowEstimatedBalance = "WFShowEstimatedBalance";
        /// <summary>
        /// The permission keys follow, then loan, promotion, penalty category, finger area and
        /// hierarchy keys.
        /// </summary>
        public const string WFPermissionMissionNo = "WFPermissionMissionNo";
        public const string WFPermissionAllowedExceedMaximumMonth = "WFPermissionAllowedExceedMaximumMonth";
        public const string WFPermissionCalcMinute = "WFPermissionCalcMinute";
        public const string WFPermissionRequestReasonRequired = "WFPermissionRequestReasonRequired";
        public const string WFSelectLoanRequestDay = "WFSelectLoanRequestDay";
        public const string WFLoanRequestDay = "WFLoanRequestDay";
        public const string WFPromotionCheckIsOverBudget = "WFPromotionCheckIsOverBudget";
        public const string WFCalculatePenalitesCountForCategory = "WFCalculatePenalitesCountForCategory";
        public const string CanAddEmployeesForFingerArea = "CanAddEmployeesForFingerArea";
        public const string WFHirarchyTypeRealated = "WFHirarchyTypeRealated";
        /// <summary>
        /// LocationManadatory and RedirectLinkText carry no WF or Vac prefix, yet are read through
        /// the same query as every other key.
        /// </summary>
        public const string LocationManadatory = "LocationManadatory";
        public const string RedirectLinkText = "RedirectLinkText";
    }
}
