/*
 * Entity Framework Core mapping for EmployeesExtend in the EmployeesExtend table, adding a
 * one-to-one extension to Employee.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmployeesExtendConfig : IEntityTypeConfiguration<EmployeesExtend>
    {
        public void Configure(EntityTypeBuilder<EmployeesExtend> builder)
        {
            builder.HasKey(e => e.EmployeeExtendCode);

            builder.ToTable("EmployeesExtend");

            // EmployeeExtendCode is both the key and the foreign key, so an extension row shares
            // its code with exactly one employee, and the employee reaches it through
            // EmployeesExtend.
            builder.HasOne(d => d.EmployeeExtendCodeNavigation)
                .WithOne(p => p.EmployeesExtend)
                .HasForeignKey<EmployeesExtend>(d => d.EmployeeExtendCode);
        }
    }
}
