/*
 * Carries the details of a new job request keyed by MasterRequestCode: names, job name,
 * responsibilities, section code, and nullable grade, general type and level codes, each paired
 * with a display name and a navigation DTO. Its conditions are a collection of
 * NewJobRequestConditionDto.
 */
using System.Collections.Generic;

namespace Models.Workflow.RecruitRequests.Dto
{
    public class NewJobRequestDto
    {
        public int MasterRequestCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string JobName { get; set; }
        public string Responsibilitie { get; set; }
        public string SectionCode { get; set; }
        public int? EmployeeGradeCode { get; set; }
        public string GradeName { get; set; }
        public byte? GeneralTypeCode { get; set; }
        public string GeneralTypeName { get; set; }
        public byte? LevelCode { get; set; }
        public string LevelName { get; set; }
        public WfMasterRequestDto MasterRequestsCodeNavigation { get; set; }
        public EmployeeGradesDto EmployeeGradeCodeNavigation { get; set; }
        public GeneralTypesDto GeneralTypeCodeNavigation { get; set; }
        public LevelsDto LevelCodeNavigation { get; set; }
        /// <summary>
        /// The collection is not created here and stays null until a caller sets it.
        /// </summary>
        public ICollection<NewJobRequestConditionDto> NewJobRequestConditionNavigations { get; set; }
    }
}
