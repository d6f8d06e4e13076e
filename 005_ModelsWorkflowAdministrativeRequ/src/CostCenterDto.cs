/*
 * A cost center's Name and Arabic_Name, with no code field.
 */
namespace Models.Workflow
{
    public class CostCenterDto
    {
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
