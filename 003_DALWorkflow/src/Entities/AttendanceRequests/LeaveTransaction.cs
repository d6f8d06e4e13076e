/*
 * Records one leave period for an employee between two dates, with an optional vacation code and a
 * nullable day count.
 */
using System;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class LeaveTransaction
    {
        public long LeaveTransactionId { get; set; }
        public int EmployeeCode { get; set; }
        public byte? VacationCode { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public double? DaysCount { get; set; }
    }
}
