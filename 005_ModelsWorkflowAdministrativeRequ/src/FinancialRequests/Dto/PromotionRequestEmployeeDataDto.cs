/*
 * The current data of an employee for a promotion request: name, then level, section, position and
 * location as code and name pairs, a list of penalty categories with counts, and a list of
 * SalaryItemDto items. Neither list has an initializer.
 */
using System.Collections.Generic;
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class PromotionRequestEmployeeDataDto
    {
        public int EmployeeCode { get; set; }
        public string Name { get; set; }
        public byte? LevelCode { get; set; }
        public string LevelName { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public string PositionCode { get; set; }
        public string PositionName { get; set; }
        public byte? LocationCode { get; set; }
        public string LocationName { get; set; }
        public List<PromotionPenaltyCategoryDto> PromotionPenaltyCategoryDto { get; set; }
        public List<SalaryItemDto> SalaryItemDto { get; set; }
    }
}
