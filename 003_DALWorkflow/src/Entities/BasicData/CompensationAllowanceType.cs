/*
 * Defines a compensation allowance type with names, vacation and allowance type bytes, a required
 * factor with its type, an optional balance factor with its type, an overtime flag, and optional
 * shift and exchange codes.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class CompensationAllowanceType
    {
        public int CompensationAllowanceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public byte VacationType { get; set; }
        public int FactorTypeCode { get; set; }
        public double Factor { get; set; }
        public byte AllowanceType { get; set; }
        public double? BalanceFactor { get; set; }
        public int? BalanceFactorTypeCode { get; set; }
        public bool DeserveOverTime { get; set; }
        public int? ShiftCode { get; set; }
        public int? WorkingHourExchangeCode { get; set; }

        public virtual FactorType FactorTypeCodeNavigation { get; set; }
    }
}
