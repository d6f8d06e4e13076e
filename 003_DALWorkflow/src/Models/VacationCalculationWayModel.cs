/*
 * Carries two optional month counts; either may be null.
 */
namespace DAL.Workflow.Models
{
    public class VacationCalculationWayModel
    {
        public int? Months1 { get; set; }
        public int? Months2 { get; set; }
    }
}
