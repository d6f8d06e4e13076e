/*
 * Carries one vacation request: employee and track, a date range with optional times, day counts,
 * approval and disclaimer state, balances, replacement employee, attachment and audit fields,
 * detail rows and files. Two balance detail objects sit beside the plain CurrentBalance and
 * NewBalance numbers. Nothing here keeps the objects and the numbers consistent.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class CombinedVacationRequestDto
    {
        public long? VacationRequestId { get; set; }
        public double UnitNumber { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public int TrackCode { get; set; }
        public WfTrackDto TrackCodeNavigation { get; set; }
        public byte VacationTypeId { get; set; }
        public DateTime FromDate { get; set; }
        public string FromDateHijri { get; set; }
        public DateTime ToDate { get; set; }
        public string ToDateHijri { get; set; }
        /// <summary>
        /// The times are nullable, so a request can have dates with no times. ShowVacationTime is a
        /// separate flag that nothing here ties to them.
        /// </summary>
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public bool ShowVacationTime { get; set; }
        public bool IsBridge { get; set; }
        /// <summary>
        /// Nullable, yet it starts at 0, so a new instance reports 0 days until it is set to null
        /// or another value. EffectDaysCount is not nullable and also starts at 0.
        /// </summary>
        public double? DaysCount { get; set; } = 0;
        public double EffectDaysCount { get; set; }
        public string MissionPlace { get; set; }
        public int? MissionPlaceCode { get; set; }
        /// <summary>
        /// Period and Pyear are nullable ints here, while OverTimeRequestDto keeps them as a byte
        /// and a short.
        /// </summary>
        public int? Period { get; set; }
        public int? Pyear { get; set; }
        public byte MainType { get; set; }
        public byte? Status { get; set; }
        public byte DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
        /// <summary>
        /// A non-nullable byte here, unlike the nullable HRApproval of the overtime and penalty
        /// requests, so it can never be absent.
        /// </summary>
        public byte Hrapproval { get; set; }
        public DateTime? HrapprovalDate { get; set; }
        public string HrapprovalDateHijri { get; set; }
        public string HrapprovalComment { get; set; }
        public double? CurrentBalance { get; set; }
        public double? NewBalance { get; set; }
        public bool SalaryAdvanceRequired { get; set; }
        public bool AirTicketRequired { get; set; }
        public bool IsHaveDisclaimer { get; set; }
        public int? DisclaimerTrackCode { get; set; }
        public byte? DisclaimerDepartmentApproval { get; set; }
        public DateTime? DisclaimerSignatureDate { get; set; }
        public string DisclaimerSignatureDateHijri { get; set; }
        public int? ReplacementEmployeeCode { get; set; }
        public string ReplacementEmployeeName { get; set; }
        public string Comment { get; set; }
        public string FileName { get; set; }
        public bool Canceled { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int AddBy { get; set; }
        public string AddByName { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public bool IsFromMobile { get; set; }
        public bool IsEdit { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool TrackCanceledExist { get; set; }
        public int VacationTypeCount { get; set; }
        public VacationBalanceDetailsDto VacationCurrentBalanceDto { get; set; }
        public VacationBalanceDetailsDto VacationEstimatedBalanceDto { get; set; }
        public List<CombinedVacationsRequestDetailDto> CombinedVacationsRequestDetails { get; set; }
        public List<RequestsFileDto> RequestsFiles { get; set; }
    }
}
