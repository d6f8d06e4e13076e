/*
 * Bundles what a financial payment signing view reads: the master request, the requesting
 * employee's info, earlier signature files of master requests, and flags for whether a comment is
 * mandatory on refusal or on approval.
 */
using System.Collections.Generic;
using Models.Workflow.Models;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class FinancialPaymentReqtCustomDetailsSignDto
    {
        public WfMasterRequestDto RequestDetails { get; set; }
        public EmployeeInfoDto EmployeeInfo { get; set; }
        public List<WfMasterRequestsSignatureFilesDto> PreviousMasterRequestsSignatureFiles { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
    }
}
