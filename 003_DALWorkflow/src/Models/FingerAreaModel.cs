using System.Collections.Generic;

namespace DAL.Workflow.Models
{
    public class FingerAreaModel
    {
        public int FingerAreaCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string CostCenter { get; set; }
        /// <summary>
        /// SQL text appended after "WHERE EmployeeCode=n" to match the area's employees.
        /// </summary>
        public string AreaConditions { get; set; }
        public List<FingerAreaPointModel> FingerAreaPoints { get; set; }
    }
}
