/*
 * Holds one condition of a new job request, linked by MasterRequestCode, with its category code
 * and name and an IsSelected flag.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class NewJobRequestConditionDto
    {
        public int NewJobRequestConditionCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int ConditionCode { get; set; }
        public string ConditionName { get; set; }
        /// <summary>
        /// Nullable, so a condition can have no category.
        /// </summary>
        public int? ConditionCategoryCode { get; set; }
        public string ConditionCategoryName { get; set; }
        public bool IsSelected { get; set; }
    }
}
