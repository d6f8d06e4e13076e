/*
 * Sets the EF Core primary key of Academic_CommitteeAuthorization, applied by WorkflowContext's
 * assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CommitteeAuthorizationConfig : IEntityTypeConfiguration<Academic_CommitteeAuthorization>
    {
        public void Configure(EntityTypeBuilder<Academic_CommitteeAuthorization> builder)
        {
            // EF's Id naming convention would not pick CommitteeAuthorizationCode as the key.
            builder.HasKey(e => e.CommitteeAuthorizationCode);
        }
    }
}
