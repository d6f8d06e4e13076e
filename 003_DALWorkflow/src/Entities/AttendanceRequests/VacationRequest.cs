/*
 * Represents one vacation request. It holds the employee and track, the vacation type, and a date
 * range with Hijri copies and optional times. It also holds day counts, balance figures,
 * department and HR approval values, disclaimer details, cancellation data and audit fields. The
 * constructor prepares an empty signature set. The virtual references tie the request to its
 * employee, creating user, status and track.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class VacationRequest
    {
        /// <summary>
        /// An empty set here lets signature rows be added to a new request without a null check.
        /// </summary>
        public VacationRequest()
        {
            VacationRequestSignatures = new HashSet<VacationRequestSignature>();
        }

        public long VacationRequestId { get; set; }
        public double UnitNumber { get; set; }
        public int EmployeeId { get; set; }
        public int TrackCode { get; set; }
        public byte VacationTypeId { get; set; }
        public DateTime FromDate { get; set; }
        public string FromDateHijri { get; set; }
        public DateTime ToDate { get; set; }
        public string ToDateHijri { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public bool ShowVacationTime { get; set; }
        /// <summary>
        /// DaysCount is a whole number, while EffectDaysCount and UnitNumber are doubles, so
        /// fractional amounts fit only in those two.
        /// </summary>
        public int DaysCount { get; set; }
        public double EffectDaysCount { get; set; }
        public string MissionPlace { get; set; }
        public int? MissionPlaceCode { get; set; }
        public int? Period { get; set; }
        public int? Pyear { get; set; }
        public byte MainType { get; set; }
        public byte? Status { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte Hrapproval { get; set; }
        public DateTime? HrapprovalDate { get; set; }
        public string HrapprovalDateHijri { get; set; }
        public string HrapprovalComment { get; set; }
        /// <summary>
        /// Both balances are nullable, so an unset balance stays distinct from a balance of zero.
        /// </summary>
        public double? CurrentBalance { get; set; }
        public double? NewBalance { get; set; }
        public bool SalaryAdvanceRequired { get; set; }
        public bool AirTicketRequired { get; set; }
        public bool IsHaveDisclaimer { get; set; }
        /// <summary>
        /// The disclaimer fields are nullable, unlike the main track and approval fields, so a
        /// request can be stored with no disclaimer data at all.
        /// </summary>
        public int? DisclaimerTrackCode { get; set; }
        public byte? DisclaimerDepartmentApproval { get; set; }
        public DateTime? DisclaimerSignatureDate { get; set; }
        public string DisclaimerSignatureDateHijri { get; set; }
        public int? ReplacementEmployeeCode { get; set; }
        public string Comment { get; set; }
        public bool? Canceled { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int AddBy { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public string FileName { get; set; }
        public bool IsBridge { get; set; }

        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual WfRequestStatus WfRequestStatus { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual ICollection<VacationRequestSignature> VacationRequestSignatures { get; set; }
    }
}
