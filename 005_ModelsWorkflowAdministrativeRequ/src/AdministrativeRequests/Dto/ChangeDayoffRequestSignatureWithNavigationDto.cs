/*
 * Adds navigation fields to a dayoff signature: the signing user and the parent request.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ChangeDayoffRequestSignatureWithNavigationDto : ChangeDayoffRequestSignatureDto
    {
        public SecurityUserDto SecurityUser { get; set; }
        public ChangeDayoffRequestDto WF_ChangeDayoffRequest { get; set; }
    }
}
