/*
 * Penalty raised against one employee and routed through an approval track. It holds which penalty
 * from PenaltiesList applies, its date and repeat count, day-based or value-based discounts for
 * the current month and optionally the next, department and HR approval fields, cancel and closed
 * flags, and creation data. Approvals are recorded as PenaltyRequestSignature rows in the
 * WFPenaltyRequestSignature collection.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class PenaltyRequest
    {
        public PenaltyRequest()
        {
            // A new request starts with an empty signature set, so signatures can be added without
            // a null check.
            WFPenaltyRequestSignature = new HashSet<PenaltyRequestSignature>();
        }

        public int PenaltyRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public short PenaltyCode { get; set; }
        public DateTime PenaltyDate { get; set; }
        public string PenaltyDateHijri { get; set; }
        public int PenaltyRepeat { get; set; }
        public decimal? DiscountByDay { get; set; }
        public decimal? DiscountByValue { get; set; }
        /// <summary>
        /// MovePenaltyToNextMonth is nullable and sits beside the two NextMonth discounts; this
        /// class does not check that those are set only when it is true.
        /// </summary>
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

        public virtual Employee EmployeesCodeNavigation { get; set; }
        public virtual SecurityUser CreatorUserNavigation { get; set; }
        public virtual WfRequestStatus DepartmentApprovalStatusNavigation { get; set; }
        public virtual WfRequestStatus HRApprovalStatusNavigation { get; set; }
        public virtual PenaltiesList PenaltiesListNavigation { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual ICollection<PenaltyRequestSignature> WFPenaltyRequestSignature { get; set; }
    }
}
