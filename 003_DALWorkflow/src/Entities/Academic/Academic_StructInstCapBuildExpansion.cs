/*
 * Links one master request to one activity type through two integer codes.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_StructInstCapBuildExpansion
    {
        public int MasterRequestCode { get; set; }
        public int ActivityTypeCode { get; set; }
    }
}
