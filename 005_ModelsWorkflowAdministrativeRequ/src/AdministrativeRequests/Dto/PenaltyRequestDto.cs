/*
 * Carries one penalty request: the employee and penalty codes, date and repeat count, day and
 * value discounts for this month and the next, approval state, audit fields, display names and its
 * signatures. The class holds no logic, so discounts and approvals are stored exactly as given.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class PenaltyRequestDto
    {
        /// <summary>
        /// A nullable long here, while PenaltyRequestSignatureDto holds PenaltyRequestCode as a
        /// non-nullable long.
        /// </summary>
        public long? PenaltyRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public int PenaltyCode { get; set; }
        public DateTime PenaltyDate { get; set; }
        public string PenaltyDateHijri { get; set; }
        public int PenaltyRepeat { get; set; }
        /// <summary>
        /// Discounts are nullable decimals, so an unset discount is null rather than zero. The
        /// next-month pair sits beside MovePenaltyToNextMonth, which is itself nullable.
        /// </summary>
        public decimal? DiscountByDay { get; set; }
        public decimal? DiscountByValue { get; set; }
        public bool? MovePenaltyToNextMonth { get; set; }
        public decimal? DiscountByDayNextMonth { get; set; }
        public decimal? DiscountByValueNextMonth { get; set; }
        public string Comment { get; set; }
        public int TrackCode { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public string HRApprovalComment { get; set; }
        public DateTime? HRApprovalDate { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public long? CancelRequestNumber { get; set; }
        public bool? Closed { get; set; }
        public byte MainType { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public bool IsFromMobile { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public string CreatorName { get; set; }
        public string PenaltyName { get; set; }
        public string DepartmentApprovalName { get; set; }
        public string HRApprovalName { get; set; }
        /// <summary>
        /// These flags default to false. TrackIsOrdered appears here but not on the overtime or
        /// resignation requests.
        /// </summary>
        public bool HaveAnyApproval { get; set; }
        public bool IsEdit { get; set; }
        public bool TrackIsOrdered { get; set; }
        public bool TrackCanceledExist { get; set; }
        public ICollection<PenaltyRequestSignatureDto> WFPenaltyRequestSignature { get; set; }
    }
}
