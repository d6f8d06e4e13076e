/*
 * Air ticket request for one employee, keyed by AirTicketRequestCode. It records the ticket date
 * range, ticket condition, going and optional back airlines, passenger counts by age group,
 * voucher and amount fields, payment period, and creation and modification data. TrackCode selects
 * the approval WfTrack, and DepartmentApproval holds the department stage. Linked rows sit in
 * three collections: approval signatures, airline offers, and other requests that point back here
 * through their CancelRequestNumber.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class WF_AirTicketRequest
    {
        public WF_AirTicketRequest()
        {
            // All three collections start empty, so a new request can take signatures, offers and
            // linked requests without null checks.
            AirTicketRequestSignatures = new HashSet<WF_AirTicketRequestSignature>();
            AirTicketOffers = new HashSet<WF_AirTicketOffer>();
            InverseCancelRequestNumberNavigation = new HashSet<WF_AirTicketRequest>();
        }

        public int AirTicketRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime TicketFromDate { get; set; }
        public string TicketFromDateHijri { get; set; }
        public DateTime TicketToDate { get; set; }
        public string TicketToDateHijri { get; set; }
        public string Comment { get; set; }
        public int TrackCode { get; set; }
        public byte DepartmentApproval { get; set; }
        /// <summary>
        /// CancelRequestNumber refers to another WF_AirTicketRequest through
        /// CancelRequestNumberNavigation, and that request lists this one in its
        /// InverseCancelRequestNumberNavigation; null means there is no such link.
        /// </summary>
        public int? CancelRequestNumber { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public bool? Closed { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public byte MainType { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public int AirTicketConditionCode { get; set; }
        public int GoingAirlineCode { get; set; }
        public int? BackAirlineCode { get; set; }
        /// <summary>
        /// The three counts are plain ints with no range check here, so zero children or infants
        /// can be stored.
        /// </summary>
        public int AdultsCount { get; set; }
        public int ChildrensCount { get; set; }
        public int InfantsCount { get; set; }
        public bool IsVoucher { get; set; }
        public decimal? AmountBalance { get; set; }
        public decimal? AmountAgreement { get; set; }
        /// <summary>
        /// PaymentPeriod and PaymentYear are optional and separate from the required PYear and
        /// Period above.
        /// </summary>
        public byte? PaymentPeriod { get; set; }
        public short? PaymentYear { get; set; }
        public double? UnitVacationNumber { get; set; }
        public bool IsFromMobile { get; set; }
        public string FileName { get; set; }

        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual WfRequestStatus DepartmentApprovalNavigation { get; set; }
        public virtual SecurityUser ModifiedByNavigation { get; set; }
        public virtual WF_AirTicketRequest CancelRequestNumberNavigation { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual AirTicketCondition AirTicketConditionCodeNavigation { get; set; }
        public virtual Airlines GoingAirlineCodeNavigation { get; set; }
        public virtual Airlines BackAirlineCodeNavigation { get; set; }
        public virtual ICollection<WF_AirTicketRequestSignature> AirTicketRequestSignatures { get; set; }
        public virtual ICollection<WF_AirTicketOffer> AirTicketOffers { get; set; }
        public virtual ICollection<WF_AirTicketRequest> InverseCancelRequestNumberNavigation { get; set; }
    }
}
