/*
 * Records one signer's slot on a client master request: user, user type, step number, turn,
 * approval byte, and optional date and comment.
 */
using System;

namespace DAL.Workflow.Entities
{
    public partial class WfClientMasterRequestsSignature
    {
        /// <summary>
        /// The key is a long here, while WfMasterRequestsSignature uses an int for the same role.
        /// </summary>
        public long MasterRequestSignatureCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int UserCode { get; set; }
        public int UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public int Turn { get; set; }
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureComment { get; set; }

        public virtual WfClientMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
