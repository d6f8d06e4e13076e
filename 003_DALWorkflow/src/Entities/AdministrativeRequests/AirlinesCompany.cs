
/*
 * Lookup row for an airline company: integer code with Name and Arabic_Name, referenced by air
 * ticket offers.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class AirlinesCompany
    {
        public int AirlinesCompanyCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
