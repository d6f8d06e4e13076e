/*
 * Lookup row for an air ticket condition, with Name, Arabic_Name and two optional flags.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class AirTicketCondition
    {
        public int AirTicketConditionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public bool? ForReturnTicketOnly { get; set; }
        public bool? ShowInRetrieveRequestReport { get; set; }
    }
}
