/*
 * An overtime type: its names, a double Factor, an optional time window held as two nullable
 * TimeSpans, and an hourly salary value.
 */
using System;

namespace Models.Workflow.BasicData.Dto
{
    public class OverTimeTypeDto
    {
        public int OvertimeTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public double Factor { get; set; }
        public TimeSpan? FromTime { get; set; }
        public TimeSpan? ToTime { get; set; }
        public double SalaryForHour { get; set; }
    }
}
