/*
 * A master request with its type, optional employee and date, and an optional parent held both as
 * a code and as a nested request of this same type.
 */
using System;

namespace Models.Workflow.ClientRequests
{
    public class WfClientMasterRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int? ParentRequestCode { get; set; }
        public int RequestTypeCode { get; set; }
        public int? EmployeeCode { get; set; }
        public DateTime? RequestDate { get; set; }
        public WfClientMasterRequestDto ParentRequestNavigation { get; set; }
    }
}
