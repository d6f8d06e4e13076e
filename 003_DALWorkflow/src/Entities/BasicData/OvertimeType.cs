/*
 * Defines an overtime type with an optional time window, a required factor and two names.
 */
using System;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class OvertimeType
    {
        public int OvertimeTypeCode { get; set; }
        public TimeSpan? FromTime { get; set; }
        public TimeSpan? ToTime { get; set; }
        public double Factor { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
