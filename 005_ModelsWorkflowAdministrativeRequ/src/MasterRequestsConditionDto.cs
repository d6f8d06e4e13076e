namespace Models.Workflow
{
    /// <summary>
    /// A position condition of a request, with its names and whether the request selected it.
    /// </summary>
    public class MasterRequestsConditionDto
    {
        public int MasterRequestConditionCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int PositionConditionCode { get; set; }
        public int? ConditionCategoryCode { get; set; }
        public string ConditionName { get; set; }
        public string ConditionCategoryName { get; set; }
        public bool IsMandatory { get; set; }
        public bool IsSelected { get; set; }
    }
}
