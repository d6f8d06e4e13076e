/*
 * A currency's integer code with its Name and ArabicName.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class CurrencyDto
    {
        public int CurrencyCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
