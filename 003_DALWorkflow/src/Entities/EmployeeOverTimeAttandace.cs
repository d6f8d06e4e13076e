/*
 * Overtime attendance data: a flexible-shift flag, WorkMinutes and ShiftWorkingHours doubles, and
 * overTimeFrom and overTimeTo as strings.
 */
namespace DAL.Workflow.Entities
{
    public partial class EmployeeOverTimeAttandace
    {
        public bool ShifFlexible { get; set; }
        public double WorkMinutes { get; set; }
        public double ShiftWorkingHours { get; set; }
        public string overTimeTo { get; set; }
        public string overTimeFrom { get; set; }
    }
}
