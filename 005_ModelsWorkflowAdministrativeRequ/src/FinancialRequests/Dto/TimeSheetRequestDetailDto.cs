/*
 * Links a master request to one monthly effect type by their codes.
 */
namespace Models.Workflow.FinancialRequests.Dto
{
    public class TimeSheetRequestDetailDto
    {
        public int MasterRequestCode { get; set; }
        public int MonthlyEffectTypeCode { get; set; }
    }
}
