/*
 * Maps SecurityUserEmployee to SecurityUserEmployees with a composite key, so each user and
 * employee pair can appear only once.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SecurityUserEmployeeConfig : IEntityTypeConfiguration<SecurityUserEmployee>
    {
        public void Configure(EntityTypeBuilder<SecurityUserEmployee> builder)
        {
            // The order of properties here sets the key's column order.
            builder.HasKey(e => new { e.SecurityUserCode, e.EmployeeCode });

            builder.ToTable("SecurityUserEmployees");
        }
    }
}
