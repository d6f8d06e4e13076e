
/*
 * Stores adult, child and infant close amounts as optional doubles, per EmployeeCode, PYear and
 * Period.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class SaveAirTicket
    {
        public int EmployeeCode { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public double? AdultCloseAmount { get; set; }
        public double? ChildCloseAmount { get; set; }
        public double? InfantCloseAmount { get; set; }
    }
}
