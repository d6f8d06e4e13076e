/*
 * Lookup of a fingerprint type with names and a maximum number of requests in a month.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class FingerPrintType
    {
        public int FingerPrintTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int RequestMaxNumberInMonth { get; set; }
    }
}
