/*
 * Mirrors the core fields of WfMasterRequest: request type, employee, track, parent, main type,
 * dates, creator and modifier, approval byte and cancel flag. Unlike it, it has no detail
 * navigations, only its own signatures and files and a parent link to another client request.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class WfClientMasterRequest
    {
        public WfClientMasterRequest()
        {
            // Both sets start empty so signatures and files can be added to a new instance without
            // a null check; ParentRequestNavigation starts null.
            WfClientMasterRequestsSignatures = new HashSet<WfClientMasterRequestsSignature>();
            WfClientMasterRequestsFiles = new HashSet<WfClientMasterRequestsFile>();
        }

        public int MasterRequestCode { get; set; }
        public int RequestTypeCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int TrackCode { get; set; }
        public int? ParentRequestCode { get; set; }
        public int MainType { get; set; }
        /// <summary>
        /// RequestDate and CreationDate are separate values that nothing here derives from each
        /// other, and unlike WfMasterRequest there are no Hijri strings beside them.
        /// </summary>
        public DateTime RequestDate { get; set; }
        public DateTime CreationDate { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public byte DepartmentApproval { get; set; }
        public bool? Canceled { get; set; }

        public virtual WfClientMasterRequest ParentRequestNavigation { get; set; }
        public virtual ICollection<WfClientMasterRequestsSignature> WfClientMasterRequestsSignatures { get; set; }
        public virtual ICollection<WfClientMasterRequestsFile> WfClientMasterRequestsFiles { get; set; }
    }
}
