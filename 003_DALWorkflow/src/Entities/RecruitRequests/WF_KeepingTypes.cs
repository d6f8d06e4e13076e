/*
 * A keeping type record: integer code with English and Arabic names.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_KeepingTypes
    {
        public int KeepingTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
