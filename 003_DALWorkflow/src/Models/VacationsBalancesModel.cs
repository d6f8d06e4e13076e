namespace DAL.Workflow.Models
{
    /// <summary>
    /// An employee's vacation balance for one period (month) of a year.
    /// </summary>
    public class VacationsBalancesModel
    {
        public int PYear { get; set; }
        public int Period { get; set; }
        public double? TAnnual { get; set; }
    }
}
