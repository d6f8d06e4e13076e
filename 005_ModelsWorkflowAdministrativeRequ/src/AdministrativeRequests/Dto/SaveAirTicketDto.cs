/*
 * Three nullable doubles for adult, child and infant amounts; any of them may be null.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class SaveAirTicketDto
    {
        public double? AdultCloseAmount { get; set; }
        public double? ChildCloseAmount { get; set; }
        public double? InfantCloseAmount { get; set; }
    }
}
