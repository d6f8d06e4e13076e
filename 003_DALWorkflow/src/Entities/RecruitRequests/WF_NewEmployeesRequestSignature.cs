/*
 * One signature step on a new employees request: UserCode, optional user type, step number, byte
 * turn and approval, a comment, and optional date, Hijri date and time. It references the request
 * and the SecurityUser. Both codes are longs, matching the request's own long key.
 */
using System;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewEmployeesRequestSignature
    {
        public long NewEmployeesRequestSignatureCode { get; set; }
        public long NewEmployeesRequestCode { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public byte Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public TimeSpan? SignatureTime { get; set; }

        public virtual WF_NewEmployeesRequest NewEmployeesRequestCodeNavigations { get; set; }
        public virtual SecurityUser SecurityUserCodeNavigations { get; set; }
    }
}
