/*
 * Bundles a bonus request's master request data, employee info, earlier signature files, and two
 * flags for mandatory comments on refusal and on approval.
 */
using System.Collections.Generic;
using Models.Workflow.Models;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class BonusRequestCustomDetailsSignDto
    {
        public WfMasterRequestDto RequestDetails { get; set; }
        public EmployeeInfoDto EmployeeInfo { get; set; }
        public List<WfMasterRequestsSignatureFilesDto> PreviousMasterRequestsSignatureFiles { get; set; }
        public bool SignatureRefusedCommentMandatory { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
    }
}
