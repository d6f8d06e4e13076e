/*
 * Holds one social care detail per type and level: the due value, the employee percentage and the
 * maximum installments count.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class SocialCareTypeDetials
    {
        public int SocialCareTypeDetialCode { get; set; }
        public int SocialCareTypeCode { get; set; }
        public byte LevelCode { get; set; }
        public double DueValue { get; set; }
        public double EmployeePercentage { get; set; }
        public int MaxInstallmentsCount { get; set; }
    }
}
