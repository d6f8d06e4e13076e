/*
 * Represents one signatory's step on a day-of-rest compensation request, together with the values
 * recorded at that step: compensation amounts after a factor, a cost center, attendance work and
 * in and out times, and a machine flag. It links back to its request and to the signing user, and
 * carries a list of cost centers alongside the single CostCenter string.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class CompensationRequestFinalDayRestSignatureDto
    {
        public long CompensationRequestFinalDayRestSignatureId { get; set; }
        public long CompensationRequestForADayOfRestId { get; set; }
        public int UserId { get; set; }
        public byte Approved { get; set; }
        public byte Turn { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        /// <summary>
        /// Each of the four after-factor values is nullable, so any of them may be absent on its
        /// own.
        /// </summary>
        public double? CompensationDayAfterFactor { get; set; }
        public double? CompensationBalanceAfterFactor { get; set; }
        public double? CompensationMoneyAfterFactor { get; set; }
        public double? CompensationOverTimeAfterFactor { get; set; }
        public string CostCenter { get; set; }
        public double WorkFromAttandance { get; set; }
        public string AcTimeIn { get; set; }
        public string AcTimeOut { get; set; }
        public bool OutofattendanceMachine { get; set; }
        public SecurityUserDto UserCodeNavigation { get; set; }
        public CompensationRequestForADayOfRestDto CompensationRequestForAdayOfRest { get; set; }
        public List<CostCenterDto> CostCenterListDto { get; set; }
    }
}
