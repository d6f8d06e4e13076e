
/*
 * Lookup row for a general request type: integer code with Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class GeneralRequestType
    {
        public int GeneralRequestTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
