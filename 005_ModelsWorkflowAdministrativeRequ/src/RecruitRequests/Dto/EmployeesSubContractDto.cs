/*
 * A subcontract's integer code with Name and ArabicName. AssignmentRequestDto holds one as
 * ContractNavigation.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class EmployeesSubContractDto
    {
        public int SubContractCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
