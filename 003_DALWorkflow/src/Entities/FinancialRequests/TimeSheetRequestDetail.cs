/*
 * A time sheet detail pairing a MasterRequestCode with a MonthlyEffectTypeCode and the master
 * request reference.
 */
namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class TimeSheetRequestDetail
    {
        public int MasterRequestCode { get; set; }
        public int MonthlyEffectTypeCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
