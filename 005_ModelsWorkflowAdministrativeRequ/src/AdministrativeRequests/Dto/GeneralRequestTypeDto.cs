/*
 * A general request type entry with English and Arabic names.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class GeneralRequestTypeDto
    {
        public int GeneralRequestTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
