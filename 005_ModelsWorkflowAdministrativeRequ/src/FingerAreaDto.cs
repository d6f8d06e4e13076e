/*
 * A finger area's integer code with its Name and Arabic_Name.
 */
namespace Models.Workflow
{
    public class FingerAreaDto
    {
        public int FingerAreaCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
