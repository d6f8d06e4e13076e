/*
 * A contract renewal request tied to a master request: contract code, optional ContractFromDate
 * and ContractToDate, an IsDocumented flag, and references to the master request and
 * EmployeesSubContract.
 */
using DAL.Workflow.Entities.BasicData;
using System;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class RenewContractRequest
    {
        public int MasterRequestCode { get; set; }
        public int ContractCode { get; set; }
        public DateTime? ContractFromDate { get; set; }
        public DateTime? ContractToDate { get; set; }
        public bool IsDocumented { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual EmployeesSubContract ContractNavigation { get; set; }
    }
}
