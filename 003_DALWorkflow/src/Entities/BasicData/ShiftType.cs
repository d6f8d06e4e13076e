/*
 * Defines a shift with names, start and end times stored as strings, and optional working hours.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class ShiftType
    {
        public int ShiftCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string ShiftTimeFrom { get; set; }
        public string ShiftTimeTo { get; set; }
        public double? WorkingHours { get; set; }
    }
}
