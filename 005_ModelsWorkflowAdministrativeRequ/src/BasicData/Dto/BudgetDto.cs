/*
 * Holds three integer counts: Budget1, Actual and VacanciesCount.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class BudgetDto
    {
        public int Budget1 { get; set; }
        public int Actual { get; set; }
        public int VacanciesCount { get; set; }
    }
}
