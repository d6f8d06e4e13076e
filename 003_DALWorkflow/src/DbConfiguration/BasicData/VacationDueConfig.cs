/*
 * Maps VacationDue with a key of employee and year, and declares 156 nullable double properties by
 * name, thirteen column families times months 1 to 12, which repository code reads by string name.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class VacationDueConfig : IEntityTypeConfiguration<VacationDue>
    {
        public void Configure(EntityTypeBuilder<VacationDue> builder)
        {
            builder.HasKey(e => new { e.EmployeeCode, e.Year });

            // Monthly columns Name1..Name12, read by name through the change tracker.
            foreach (var name in new[] { "AnnualBalance", "Annual", "ConsumeAnnual", "DiscountAnnual", "DayoffBalance", "Dayoff", "ConsumeDayoff", "DiscountDayoff", "HolidayBalance", "FourthBalance", "Fourth", "ConsumeFourth", "DiscountFourth" })
            {
                for (int month = 1; month <= 12; month++)
                {
                    // "ConsumeDayoff" with month 3 gives ConsumeDayoff3; no column name is set, so
                    // the property names must match the table's columns.
                    builder.Property<double?>(name + month);
                }
            }
        }
    }
}
