/*
 * Holds a renew contract request keyed by MasterRequestCode: the contract code, nullable from and
 * to dates, and navigations to the master request and the contract.
 */
using System;

namespace Models.Workflow.RecruitRequests.Dto
{
    public class RenewContractRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int ContractCode { get; set; }
        /// <summary>
        /// Nothing here checks that ContractFromDate precedes ContractToDate.
        /// </summary>
        public DateTime? ContractFromDate { get; set; }
        public DateTime? ContractToDate { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
        public EmployeesSubContractDto ContractNavigation { get; set; }
    }
}
