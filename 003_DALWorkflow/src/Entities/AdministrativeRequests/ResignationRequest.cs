/*
 * Resignation request for one employee, keyed by ResignationRequestCode. It carries the
 * resignation and posting dates, an optional ResignationReason and comment, department and HR
 * approval fields, and an optional disclaimer track with its own department approval byte.
 * Signatures collect in ResignationRequestSignatures, and creation, modification and an attachment
 * path complete the row.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class ResignationRequest
    {
        public ResignationRequest()
        {
            // A new request starts with an empty signature set, so signatures can be added without
            // a null check.
            ResignationRequestSignatures = new HashSet<ResignationRequestSignature>();
        }

        public int ResignationRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime ResignationDate { get; set; }
        public string ResignationDateHijri { get; set; }
        /// <summary>
        /// PostingDate and its Hijri string are both optional, unlike ResignationDate.
        /// </summary>
        public DateTime? PostingDate { get; set; }
        public string PostingDateHijri { get; set; }
        public int? ResignationReasonCode { get; set; }
        public string Comment { get; set; }
        public int TrackCode { get; set; }
        /// <summary>
        /// DisclaimerTrackCode and DisclaimerDepartmentApproval are nullable while TrackCode and
        /// DepartmentApproval are not, so a request can exist with no disclaimer track at all.
        /// </summary>
        public int? DisclaimerTrackCode { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public string HRApprovalComment { get; set; }
        public DateTime? HrapprovalDate { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public byte? DisclaimerDepartmentApproval { get; set; }
        public int? CancelRequestNumber { get; set; }
        public bool? Closed { get; set; }
        public byte MainType { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string AttachementFilePath { get; set; }

        public virtual Employee EmployeesCodeNavigation { get; set; }
        public virtual SecurityUser CreatorUserNavigation { get; set; }
        public virtual WfRequestStatus DepartmentApprovalStatusNavigation { get; set; }
        public virtual WfRequestStatus HRApprovalStatusNavigation { get; set; }
        public virtual ResignationReason ResignationReasonCodeNavigation { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual ICollection<ResignationRequestSignature> ResignationRequestSignatures { get; set; }
    }
}
