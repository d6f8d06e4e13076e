/*
 * Maps SecurityUser to the SecurityUser table and ties many users to one employee through
 * EmployeeCode.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SecurityUserConfig : IEntityTypeConfiguration<SecurityUser>
    {
        public void Configure(EntityTypeBuilder<SecurityUser> builder)
        {
            builder.HasKey(e => e.SecurityUserCode);

            builder.ToTable("SecurityUser");

            // The database never generates SecurityUserCode, so callers must set it before
            // inserting a user.
            builder.Property(e => e.SecurityUserCode).ValueGeneratedNever();

            // The employee lists its users in SecurityUsers.
            builder.HasOne(d => d.EmployeeCodeNavigation)
                .WithMany(p => p.SecurityUsers)
                .HasForeignKey(d => d.EmployeeCode);
        }
    }
}
