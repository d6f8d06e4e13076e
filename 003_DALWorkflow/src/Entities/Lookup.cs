/*
 * A lookup entry with two strings, LookupName and LookupNameAr.
 */
namespace DAL.Workflow.Entities
{
    public partial class Lookup
    {
        public string LookupName { get; set; }
        public string LookupNameAr { get; set; }
    }
}
