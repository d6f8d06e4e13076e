/*
 * Lookup of a location keyed by a byte, with two names.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Location
    {
        public byte LocationCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
