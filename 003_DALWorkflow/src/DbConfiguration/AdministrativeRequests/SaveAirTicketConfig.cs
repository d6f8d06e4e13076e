/*
 * Gives SaveAirTicket a composite key of EmployeeCode, PYear and Period, so only one row can exist
 * for each employee, year and period combination.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SaveAirTicketConfig : IEntityTypeConfiguration<SaveAirTicket>
    {
        public void Configure(EntityTypeBuilder<SaveAirTicket> builder)
        {
            builder.HasKey(e => new { e.EmployeeCode, e.PYear, e.Period });
        }
    }
}
