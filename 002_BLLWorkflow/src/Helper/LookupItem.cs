/*
 * A code with English and Arabic names, forming one entry of a lookup list.
 */
namespace BLL.Workflow.Helper
{
    public class LookupItem
    {
        public int LookupCode { get; set; }
        public string LookupName { get; set; }
        public string LookupNameAr { get; set; }
    }
}
