/*
 * Entity Framework Core mapping for SecurityPrivilege that uses SecurityPrivilegeCode as the
 * primary key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SecurityPrivilegeConfig : IEntityTypeConfiguration<SecurityPrivilege>
    {
        public void Configure(EntityTypeBuilder<SecurityPrivilege> builder)
        {
            builder.HasKey(e => e.SecurityPrivilegeCode);
        }
    }
}
