/*
 * A maintenance type lookup row: its code, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class MaintenanceTypeDto
    {
        public int MaintenanceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
