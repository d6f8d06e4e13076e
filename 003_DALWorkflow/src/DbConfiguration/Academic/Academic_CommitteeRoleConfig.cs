/*
 * Sets the EF Core primary key of Academic_CommitteeRole, applied by WorkflowContext's assembly
 * scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CommitteeRoleConfig : IEntityTypeConfiguration<Academic_CommitteeRole>
    {
        public void Configure(EntityTypeBuilder<Academic_CommitteeRole> builder)
        {
            // EF's Id naming convention would not pick CommitteeRoleCode as the key.
            builder.HasKey(e => e.CommitteeRoleCode);
        }
    }
}
