/*
 * A delegation between EmployeeId and DelegatorId running from FromDate to ToDate, with a byte
 * RowStatusCode and its detail rows.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class EmpDelegation
    {
        /// <summary>
        /// Starts the detail set empty, so details can be added to a new delegation without a null
        /// check.
        /// </summary>
        public EmpDelegation()
        {
            EmpDelegationDetails = new HashSet<EmpDelegationDetail>();
        }

        public int DelegationId { get; set; }
        public int EmployeeId { get; set; }
        public int DelegatorId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public byte RowStatusCode { get; set; }

        public virtual Employee DelegatorEmployee { get; set; }
        public virtual ICollection<EmpDelegationDetail> EmpDelegationDetails { get; set; }
    }
}
