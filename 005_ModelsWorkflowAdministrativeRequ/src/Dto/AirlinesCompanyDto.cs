/*
 * Names an airlines company by its code in two languages; offers refer to it through
 * AirlinesCompanyCode.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public  class AirlinesCompanyDto
    {
        public int AirlinesCompanyCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
