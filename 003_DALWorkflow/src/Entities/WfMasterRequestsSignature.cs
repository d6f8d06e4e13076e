/*
 * Records one signing slot on a master request: the signing security user and user type, step
 * number, turn, approval byte, recommend-only flag, an optional Gregorian date with a Hijri
 * string, a comment and any attached files.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class WfMasterRequestsSignature
    {
        public WfMasterRequestsSignature()
        {
            // The files set starts empty so attachments can be added to a new signature without a
            // null check.
            MasterRequestsSignatureFiles = new HashSet<MasterRequestsSignatureFile>();
        }

        public int MasterRequestSignatureCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int UserCode { get; set; }
        public int UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public int Turn { get; set; }
        /// <summary>
        /// Approved is a byte and IsRecommandOnly a bool, so a new instance starts at 0 and false.
        /// </summary>
        public byte Approved { get; set; }
        public bool IsRecommandOnly { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureComment { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual SecurityUser UserCodeNavigation { get; set; }
        public virtual ICollection<MasterRequestsSignatureFile> MasterRequestsSignatureFiles { get; set; }
    }
}
