/*
 * Keys vacation balances on EmployeeCode, PYear and Period together, which allows one balance row
 * per employee for each year and period pair.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class VacationsBalancesConfig : IEntityTypeConfiguration<VacationsBalances>
    {
        public void Configure(EntityTypeBuilder<VacationsBalances> builder)
        {
            builder.HasKey(e => new { e.EmployeeCode, e.PYear, e.Period });
        }
    }
}
