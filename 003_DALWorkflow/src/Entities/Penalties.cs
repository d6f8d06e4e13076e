using System;

namespace DAL.Workflow.Entities
{
    /// <summary>A penalty given to an employee (query result).</summary>
    public partial class Penalties
    {
        public short? PenaltyCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime? Date { get; set; }
    }
}
