/*
 * Entity Framework Core mapping for Employee in the Employees table, keyed by EmployeeCode.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmployeeConfig : IEntityTypeConfiguration<Employee>
    {
        public void Configure(EntityTypeBuilder<Employee> builder)
        {
            builder.HasKey(e => e.EmployeeCode);

            builder.ToTable("Employees");

            // EF Core will not expect the database to generate EmployeeCode on insert, so the code
            // must be set before saving.
            builder.Property(e => e.EmployeeCode).ValueGeneratedNever();

            // The ArabicName property is mapped to the Arabic_Name column.
            builder.Property(e => e.ArabicName).HasColumnName("Arabic_Name");

            // SectionCode links each employee to a section through SectionCodeNavigation; the
            // section has no employee collection.
            builder.HasOne(d => d.SectionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.SectionCode);
        }
    }
}
